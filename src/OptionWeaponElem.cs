/// <summary>
/// One grid cell. It shows an owned weapon's icon with clicks enabled, or a blank icon with no
/// click handler.
/// </summary>
public class OptionWeaponElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Option/Weapon/OptionWeaponElem";

	[UnityEngine.SerializeField] TextureController _texCtr = null;
	[UnityEngine.SerializeField] UIEventTrigger _uiEvTrigger = null;

	private DispOwnedWeapon _diInfoCache;
	private EventDelegate _cachedEvDelegate = null;
	private System.Action<DispOwnedWeapon> _onClickCallback = null;

	public void Init(System.Action<DispOwnedWeapon> callback)
	{
		_onClickCallback = callback;
	}

	public void Refresh(DispOwnedWeapon diInfo)
	{
		_diInfoCache = diInfo;
		if(diInfo._owned)
		{
			SetTex(diInfo._wid);
			EnableBtn(true);
		}
		else
		{
			SetTexEmpty();
			EnableBtn(false);
		}
	}


	private void Awake()
	{
		_cachedEvDelegate = new EventDelegate(OnClickElem);
	}

	private void SetTex(int id)
	{
		if (_texCtr != null)
		{
			string strTexFile = TextureManager.GetWeaponIconFileName(id);
			TextureManager.LoadWeaponIconTexture(strTexFile);
			_texCtr.LoadWaitAndSet(strTexFile, null);
		}
	}

	private void SetTexEmpty()
	{
		if (_texCtr != null)
		{
			UnityEngine.Texture tex = WidgetUtil.ResLoad<UnityEngine.Texture>("2D_WC/Texture/Weapon/weapon_icon_blank");
			_texCtr.SetMainTexture(tex);
		}
	}

	private void EnableBtn(bool b)
	{
		if (_uiEvTrigger != null)
		{
			if( b )
			{
				// Clear runs on every unowned refresh, and the cached delegate is added on an
				// owned one only if not already present. The delegate is built once in Awake so
				// the same instance is added each time.
				if (!_uiEvTrigger.onClick.Contains(_cachedEvDelegate))
				{
					_uiEvTrigger.onClick.Add(_cachedEvDelegate);
				}
			}
			else
			{
				_uiEvTrigger.onClick.Clear();
			}
		}
	}

	private void OnClickElem()
	{
		if (_onClickCallback != null)
		{
			_onClickCallback(_diInfoCache);
		}
	}
}
