/*
 * Shows the detail panel for a single weapon in one of two modes. SetInfoByIdx takes an owned
 * weapon by its index and shows the lock and recycle buttons. SetInfoByID takes a weapon by its
 * master ID, hides those buttons and turns off scrolling. Both modes fill the labels from
 * DataManager and WeaponManager, rebuild the ability and profile items under _uiTable, and start a
 * coroutine that polls until the card texture can be applied. Lock, recycle and exit actions go
 * out through the InitDesc callbacks given to Initialize, and _bConnect blocks repeated requests
 * until Reset or the next SetInfo call clears it.
 */
using UnityEngine;
using System.Collections;
using System;

public class PanelWeaponInfo : MonoBehaviour
{
	/// <summary>
	/// Parent object for the ability box and profile item; ResetListPosition calls Reposition on it
	/// to lay them out.
	/// </summary>
	public UITable	_uiTable;
	public UIScrollView	_scView;
	public UITexture	_texture;
	public UISprite		_typeIcon;
	public UISprite		_rarity;				// 武器レアスプライト
	public UISprite		_lockBtnSpr;
	public UISprite		_lockLabelSpr;
	public UISprite		_recycleBtnSpr;
	public UILabel		_typeTxt;
	public UILabel		_nameTxt;
	public UILabel		_atkTxt;				// 攻撃力
	public UILabel		_atkRangeTxt;			// 攻撃範囲
	public UILabel		_atkIntervalTxt;		// 隙
	public UILabel		_recycleBtnTxt;
	public GameObject	_objBtnRecycle;
	public GameObject	_objBtnRecycleBG;
	public GameObject	_objBtnLock;
	public GameObject	_objBtnExit;
	public GameObject	_objConfirm;

	private CardAbilityListBox		_abilityListBox;
	private ProfileListItem			_profileListItem;
	private int			_weaponID;
	/// <summary>
	/// Index of the owned weapon that the lock and recycle callbacks receive; SetInfoByID sets it
	/// to -1.
	/// </summary>
	private long		_weaponIdx;
	private IEnumerator	_coLoadTexture;
	/// <summary>
	/// Set when a lock, unlock or recycle callback fires; clicks are then ignored until Reset or a
	/// SetInfo call clears it.
	/// </summary>
	private bool		_bConnect;
	private bool		_bLock;				// ロック状態
	private bool		_bRecipeExist;		// レシピが存在しているか
	/// <summary>
	/// Name of the texture currently shown or loading, compared against the new name so the same
	/// texture is not reloaded; StopCoroutines empties it so an interrupted load starts again.
	/// </summary>
	private string		_texName;
	private InitDesc	_initDesc	= null;

	private void Awake()
	{
		_texName	= string.Empty;
		_abilityListBox = null;
		_profileListItem = null;

		RegisterEventTrigger.SetClick(_objBtnRecycle,	new EventDelegate(EventClickRecycle));
		RegisterEventTrigger.SetClick(_objBtnLock,		new EventDelegate(EventClickLock));
		RegisterEventTrigger.SetClick(_objBtnExit,		new EventDelegate(EventClickExit));
	}

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
	}

	/// <summary>
	/// Returns true only when a back press was handled by running the exit action; it returns false
	/// when there was no back press or a tutorial is running.
	/// </summary>
	public bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack())
		{
			return false;
		}

		if (TutorialManager.IsTutorial())
		{
			return false;
		}
		
		EventClickExit();
		return true;
	}

	/// <summary>
	/// Destroys both list items so the next SetInfo call builds fresh ones under _uiTable.
	/// </summary>
	private void ListItemReset()
	{
		if (_abilityListBox != null)
		{
			NGUITools.Destroy(_abilityListBox.gameObject);
			_abilityListBox = null;
		}
		if (_profileListItem != null)
		{
			NGUITools.Destroy(_profileListItem.gameObject);
			_profileListItem = null;
		}
	}
	public void SetInfoByIdx(long Idx, bool bLockEnable)
	{
		// Stopping first matters: if a texture load was still running, StopCoroutines clears
		// _texName so the name check below loads the texture again.
		StopCoroutines();
		ListItemReset();

		_weaponIdx = Idx;
		_bConnect  = false;
		_scView.enabled = true;
		_objBtnRecycle.SetActive( true );
		_objBtnRecycleBG.SetActive( true );

		WeaponInfo info = DataManager.user.player.GetWeapon( Idx );
		if ( info == null )
		{
			// For an unknown index the method stops here, after the items are cleared and the
			// recycle button is shown, and no labels are updated.
			return;
		}

		var weaponParam = DataManager.weapon.get( info.ID );
		if ( weaponParam != null )
		{
			_nameTxt.text = weaponParam.name;
			_atkTxt.text = weaponParam.ap.ToString();
			_typeTxt.text = weaponParam.type.GetTypeSting();

		}
		weaponRecycleParameter recycleRecipe = DataManager.weapon.getRecycle( info.ID );
		_bRecipeExist = ( recycleRecipe != null );
		_weaponID = info.ID;
		_bLock = info.locked;

		string texName = TextureManager.GetWeaponCardFileName(_weaponID);
		// The default texture stays on screen while the coroutine waits for the new one; if the
		// name is unchanged, the texture already applied is kept.
		if (!texName.Equals(_texName))
		{
			PartyTextureUtil.Default(_texture);
			_texName = texName;

			// すでに読み込み済みかチェック
			if (TextureManager.Exists(_texName) == false)
			{
				TextureManager.LoadWeaponCardTexture(_texName);
			}
			_coLoadTexture = LoadWeaponCardTexture();
			StartCoroutine( _coLoadTexture );
		}

		// レアリティ	高レア以外は非表示
		_rarity.gameObject.SetActive( false );

		_atkIntervalTxt.text = WeaponManager.GetAtkIntervalText( _weaponID );
		_atkRangeTxt.text = WeaponManager.GetAtkRangeText( _weaponID );
		SetLockBtnStatus( _bLock, bLockEnable );
		// Recycle is enabled only for an unlocked weapon that has a recycle recipe; a locked
		// weapon gets a greyed button with its collider off.
		SetRecycleBtnStatus(!_bLock && _bRecipeExist);

		SetAbilityData( info );
		SetProfileData( info.ID );

		ResetListPosition();
	}

	public void SetInfoByID(int id)
	{
		StopCoroutines();
		ListItemReset();

		// -1 marks that no owned instance is shown, so the lock and recycle paths have no real
		// index to send.
		_weaponIdx	= -1;
		_weaponID	= id;
		_bConnect	= false;
		_bLock		= false;
		_bRecipeExist = false;

		_objBtnLock.SetActive( false );
		_objBtnRecycle.SetActive( false );
		_objBtnRecycleBG.SetActive( false );

		var weaponParam = DataManager.weapon.get( id );
		if ( weaponParam != null )
		{
			_nameTxt.text = weaponParam.name;
			_atkTxt.text = weaponParam.ap.ToString();
		}

		string texName = TextureManager.GetWeaponCardFileName(_weaponID);
		if (!texName.Equals(_texName))
		{
			PartyTextureUtil.Default(_texture);
			_texName = texName;

			// すでに読み込み済みかチェック
			if (TextureManager.Exists(_texName) == false)
			{
				TextureManager.LoadWeaponCardTexture(_texName);
			}
			_coLoadTexture = LoadWeaponCardTexture();
			StartCoroutine( _coLoadTexture );
		}

		// レアリティ	高レア以外は非表示
		_rarity.gameObject.SetActive( false );

		_atkIntervalTxt.text = WeaponManager.GetAtkIntervalText( _weaponID );
		_atkRangeTxt.text = WeaponManager.GetAtkRangeText( _weaponID );

		SetProfileData( id );

		ResetListPosition();

		// Disables scrolling in this mode; SetInfoByIdx turns it back on.
		_scView.enabled = false;
	}


	/// <summary>
	/// Shows the ability box only when ValidAbility finds an ability; otherwise it hides any
	/// existing box instead of destroying it.
	/// </summary>
	private void SetAbilityData(WeaponInfo info)
	{
		if (!ValidAbility(info))
		{
			if (_abilityListBox != null)
			{
				_abilityListBox.gameObject.SetActive(false);
			}
			return;
		}

		if (_abilityListBox == null)
		{
			_abilityListBox = CardAbilityListBox.Create(_uiTable.gameObject);
		}

		CardAbilityListBox.InitDesc desc = new CardAbilityListBox.InitDesc();
		desc._weaponInfo = info;
		_abilityListBox.gameObject.SetActive(true);
		_abilityListBox.InitializeWeapon(desc);
	}

	/// <summary>
	/// True when any ability entry is above zero. For example, [0, 0, 3] gives index 2 and returns
	/// true, while a null, empty or all-zero array leaves -1 and returns false.
	/// </summary>
	private bool ValidAbility(WeaponInfo info)
	{
		int index = -1;
		if (info != null && info.abilities != null && 0 < info.abilities.Length)
		{
			index = Array.FindIndex(info.abilities, p => { return 0 < p; });
		}

		return (0 <= index);
	}

	/// <summary>
	/// Creates the profile item on first use and reuses it after that.
	/// </summary>
	private void SetProfileData(int weaponId)
	{
		if (_profileListItem == null)
		{
			_profileListItem = ProfileListItem.Create(_uiTable.gameObject);
		}

		_profileListItem.SetWeaponInfo(weaponId);
	}

	/// <summary>
	/// Repositions the table first so the bounds include the new items. Moving by the negated local
	/// position brings the view back to its origin; for example, (0, 120, 0) becomes a move of (0,
	/// -120, 0).
	/// </summary>
	private void ResetListPosition()
	{
		_uiTable.Reposition();
		_scView.DisableSpring();
		_scView.ResetPosition();

		Vector3	pos	= _scView.transform.localPosition;
		pos *= -1;
		_scView.MoveRelative(pos);
	}
	
	/// <summary>
	/// Retries ApplyTo every frame until it returns true, then clears the handle so that a later
	/// StopCoroutines does not empty _texName.
	/// </summary>
	private IEnumerator LoadWeaponCardTexture()
	{
		bool exists = false;
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_texture, _texName);
			yield return null;
		}
		_coLoadTexture = null;
		yield return null;
	}

	private void StopCoroutines()
	{
		if (_coLoadTexture != null)
		{
			StopCoroutine(_coLoadTexture);
			_coLoadTexture = null;
			_texName = string.Empty;
		}
	}

	private void  OnDestroy()
	{

	}


	// リサイクルボタンのステータス
	private void SetRecycleBtnStatus(bool flag)
	{
		// Enabled uses white with a blue outline, disabled uses grey tones, and the collider
		// follows the flag so a disabled button cannot be clicked.
		if(flag)
		{
			_recycleBtnSpr.color = PartyConstants.kColorWhite;
			_recycleBtnTxt.color = PartyConstants.kColorWhite;
			_recycleBtnTxt.effectColor = PartyConstants.kColorOutlineBlue;
		}
		else
		{
			_recycleBtnSpr.color = PartyConstants.kColorGray50;
			_recycleBtnTxt.color = PartyConstants.kColorGray75;
			_recycleBtnTxt.effectColor = PartyConstants.kColorGray25;
		}

		_objBtnRecycle.GetComponent<Collider>().enabled = flag;
	}


	// ロックボタンのステータス
	private void SetLockBtnStatus(bool flag, bool enable)
	{
		if (enable)
		{
			_objBtnLock.SetActive(true);
			_lockBtnSpr.spriteName = flag ? "pat_icon_rock_00" : "pat_icon_rock_01";
			_lockLabelSpr.gameObject.SetActive(!flag);
		}
		else
		{
			_objBtnLock.SetActive(false);
		}
	}

	/// <summary>
	/// Clears _bConnect so the next lock or recycle click is accepted again.
	/// </summary>
	public void Reset()
	{
		_bConnect = false;
	}


	private void EventClickRecycle()
	{
	}

	/// <summary>
	/// Calls the unlock callback when the weapon is locked and the lock callback when it is not.
	/// _bConnect is set only when the matching callback exists.
	/// </summary>
	private void EventClickLock()
	{
		if (_bConnect)
		{
			return;
		}

		if (_initDesc != null)
		{
			if (_bLock == true && _initDesc._reqWeaponUnLockCB != null)
			{
				_bConnect = true;
				_initDesc._reqWeaponUnLockCB(_weaponIdx);
			}
			else if (_bLock == false && _initDesc._reqWeaponLockCB != null)
			{
				_bConnect = true;
				_initDesc._reqWeaponLockCB(_weaponIdx);
			}

		}
	}

	private void EventClickExit()
	{
		if (_initDesc != null && _initDesc._onClickExitCB != null)
		{
			_initDesc._onClickExitCB();
		}
	}

	private void OnClickAbilityIconCB(int id, bool unlocked)
	{
	}


	/// <summary>
	/// Uses the same _bConnect guard as the lock click, so only one request is pending at a time.
	/// </summary>
	private void RecvMsgMakeConfirmYes()
	{
		if (_bConnect)
		{
            return;
		}

		if (_initDesc != null && _initDesc._reqWeaponRecycleCB != null)
		{
			_bConnect = true;
			_initDesc._reqWeaponRecycleCB(_weaponIdx);
		}
	}

	private void RecvMsgMakeConfirmNo()
	{
		Sound.SE.PlaySE("SE_CANCEL");
	}


	private void RecvMsgCloseWindow()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		RecvMsgMakeConfirmNo();
	}

	public bool IsEndFadeIn()
	{
		// Reports only whether the object is active; no fade state is checked.
		return gameObject.activeSelf;
	}

	public GameObject GetExitBtn()
	{
		return _objBtnExit;
	}

	/// <summary>
	/// Callbacks supplied by the owner; any of them may be null, and the matching click then does
	/// nothing.
	/// </summary>
	public class InitDesc
	{
		public Action			_onClickExitCB		= null;
		public Action<long>		_reqWeaponLockCB	= null;
		public Action<long>		_reqWeaponUnLockCB	= null;
		public Action<long>		_reqWeaponRecycleCB	= null;
	}
}
