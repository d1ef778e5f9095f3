/*
 * Shows one weapon's icon on a party screen. Initialize stores the click callback, slot and weapon
 * id, then SetTexture either shows the shared blank icon for ids of zero or less or reads the
 * weapon's name and asks the base icon class to load its texture. LoadIconFinished marks the load
 * done. Taps on the trigger go to the stored callback with this icon.
 */
using System;
using UnityEngine;

public class WeaponIcon : PartyBaseIcon
{

	public UILabel _nameTxt;
	public Collider _collider;
	public UIEventTrigger _evTriggerIcon;
	private Action<WeaponIcon> _onClickIconCallBack;

	private bool _bPrimary;

	private bool _bVisible;
	private bool _bLoadDone;

	private int _slot;

	//武器ID
	private int _wid;

	//武器の名前
	private string _weaponName;

	public bool IsLoadDone
	{
		get
		{
			return this._bLoadDone;
		}
	}

	public int Slot
	{
		get
		{
			return this._slot;
		}
	}

	public int Wid
	{
		get
		{
			return this._wid;
		}
	}

	public string WeaponName
	{
		get
		{
			return this._weaponName;
		}
	}

	private void Awake()
	{
		this._evTriggerIcon.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.EventClickIcon)));
		this._nameTxt.gameObject.SetActive(false);
	}

	public void Initialize(Action<WeaponIcon> onClickIconCB, int slot, int wid, bool primary, bool loadTex = true)
	{
		this._onClickIconCallBack = onClickIconCB;
		this._slot = slot;
		this._wid = wid;
		this._bPrimary = primary;
		// Cleared so that SetTexture loads again for the new id instead of stopping early on the
		// previous load.
		this._bLoadDone = false;
		if (loadTex)
		{
			this.SetTexture();
		}
	}

	public void SetTexture()
	{
		// An inactive icon returns before _bLoadDone is set, so a later SetTexture or LoadResume
		// can still load it.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this._iconTexture.gameObject.SetActive(true);
		if (this._bLoadDone)
		{
			return;
		}
		if (this._wid <= 0)
		{
			this._wid = 0;
			PartyTextureUtil.Default(this._iconTexture, TextureManager.GetBlankIconTex(), null);
			this._texName = "blank";
			this._bLoadDone = true;
			return;
		}
		weaponParameter weaponParameter = DataManager.weapon.get(this._wid);
		// An id missing from the weapon table requests no texture, and _bLoadDone stays false.
		if (weaponParameter == null)
		{
			return;
		}
		this._weaponName = weaponParameter.name;
		this.RequestLoadTexture(this._wid, PartyBaseIcon.IconType.Weapon);
	}

	public void LoadResume()
	{
		if (this._wid > 0)
		{
			this.RequestLoadTexture(this._wid, PartyBaseIcon.IconType.Weapon);
		}
	}

	override protected void LoadIconFinished()
	{
		_bLoadDone = true;
	}

	public void SetTouchEnable(bool flag)
	{
		this._collider.enabled = flag;
	}

	public void SetVisible(bool flag)
	{
		this._iconTexture.gameObject.SetActive(flag);
		this._collider.enabled = flag;
	}

	private void EventClickIcon()
	{
		if (this._onClickIconCallBack != null)
		{
			this._onClickIconCallBack(this);
		}
	}
}
