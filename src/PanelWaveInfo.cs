/*
 * Shows the current and final wave numbers as digit sprites, with slide-in and slide-out clips. In
 * plays the in clip and Out plays the out clip once. IsFinish tells when the out clip has ended.
 * The _in flag also selects the sprite set, normal or "_s_", used by SetNumSprite.
 */
using UnityEngine;

public class PanelWaveInfo : MonoBehaviour 
{
	[SerializeField]	private	GameObject	_nullKeta10;
	[SerializeField]	private	GameObject	_nullKeta1;
	[SerializeField]	private	UISprite	_waveNum;
	[SerializeField]	private	UISprite	_waveMax;
	[SerializeField]	private	UISprite	_waveNum_keta10;
	[SerializeField]	private	UISprite	_waveNum_keta1;
	[SerializeField]	private	UISprite	_waveMax_keta10;
	[SerializeField]	private	UISprite	_waveMax_keta1;

	private Animation	_myAnim;
	bool				_in;

	public static PanelWaveInfo Create(GameObject parent)
	{
		const string PREFAB = "2D_WC/Prefab/Battle/Panel_WaveInfo";
		GameObject obj	= NGUITools.AddChild(parent, ResourceManager.Instance.Load(PREFAB) as GameObject);
		obj.name		= "WaveInfo";
		return obj.GetComponent<PanelWaveInfo>();
	}

	public void In(int waveNow, int waveMax)
	{
		// _in is set before SetWaveNum so the digits use the normal sprites and are made
		// pixel-perfect. _myAnim is only assigned here, so In must run before Out or IsFinish.
		_in		= true;
		_myAnim	= GetComponent<Animation>();

		SetWaveNum(waveNow, waveMax);
		_myAnim.Play("WaveInfo_In");
	}

	public void Out()
	{
		if (_in)
		{
			_in	= false;
			_myAnim.Play("WaveInfo_Out");
		}
	}

	/// <summary>
	/// Stays false while shown. It becomes true only after Out has run and its clip has ended.
	/// </summary>
	public bool IsFinish()
	{
		return (_in == false && !_myAnim.isPlaying);
	}

	/// <summary>
	/// 現在のWaveと最終Wave表示の更新
	/// </summary>
	public void SetWaveNum(int waveNow, int waveMax)
	{
		// 桁数確認
		if (waveMax >= 10)
		{
			_nullKeta1.SetActive(false);
			_nullKeta10.SetActive(true);
			SetWaveNumKeta10(waveNow, waveMax);
		}
		else
		{
			_nullKeta1.SetActive(true);
			_nullKeta10.SetActive(false);
			SetNumSprite(_waveNum, waveNow);
			SetNumSprite(_waveMax, waveMax);
		}
	}

	private void SetWaveNumKeta10(int waveNow, int waveMax)
	{
		// For example, wave 7 of 12 hides the now-tens sprite and shows 7, while the max shows 1
		// and 2.
		bool flag = (waveNow >= 10);
		_waveNum_keta10.enabled = flag;
		SetNumSprite(_waveNum_keta10, waveNow / 10);
		SetNumSprite(_waveNum_keta1, waveNow % 10);
		
		SetNumSprite(_waveMax_keta10, waveMax / 10);
		SetNumSprite(_waveMax_keta1, waveMax % 10);
	}

	/// <summary>
	/// Any value of 10 or more shows as 0. Formatting the digit with D1 gives names such as
	/// "btl_wave_num_7".
	/// </summary>
	private void SetNumSprite(UISprite sprite, int num)
	{
		// 10以上ならば0を代入
		if (10 <= num)	num = 0;
		// 表示イン時はノーマルスプライト
        string spriteName = null;
		if (_in)
		{
			spriteName = string.Format("btl_wave_num_{0:D1}", num);
		}
		else
		{
			spriteName = string.Format("btl_wave_num_s_{0:D1}", num);
		}
		sprite.spriteName = spriteName;

		if (_in)
		{
			// フォントサイズを初期サイズに設定
			sprite.MakePixelPerfect();
		}
	}
}
