/*
 * Drives one row of the owned-weapon list. Initialize or Refresh reads the player's weapon by
 * index through SetInfo, which fills the labels and ability slots and starts a polling coroutine
 * for the long texture. Press, release and drag-out events from the trigger, together with
 * UpdateOutside, which the owner must call every frame, turn touches into click or long-tap
 * messages sent to the owner object. SetMultipleChoiceEnable switches the row into a
 * sell-selection mode, where SwitchSelected toggles selection and ChangeColor greys the row out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponListItem : MonoBehaviour
{
    [Serializable]
    public class _AbilityInfo
    {
        public GameObject obj;

        public GameObject effect;

        public UILabel inst;

        public UISprite icon;

        [HideInInspector]
        public int group;
    }

	public UITexture _weaponTex;
	public UISprite _weaponLock;
	public UISprite _weaponTypeBase;
	public UILabel _weaponName;
	public UILabel _weaponAtk;
	public UILabel _weaponType;

	public GameObject _objTagNotSelect;
	public GameObject _objTagSelected;
	public GameObject _objTagRemove;

	public GameObject _objAbilityInfo;
	public _AbilityInfo[] _abilityInfo;

	public GameObject _nullSaleInfo;

	public UIEventTrigger _evTrigger;
	GameObject _owner;
	long _idx;
	int _id;
	string _name;
	bool _bSelected;
	bool _bRare;
	bool _bDisable;
	bool _bLock;
	bool _bTouchEnable;
	bool _bMultipleChoiceEnable;
	bool _bSellEnable;
	bool _bPress;
	/// <summary>
	/// Seconds the current press has been held, advanced only in UpdateOutside.
	/// </summary>
	float _tapCounter;

	/// <summary>
	/// An empty string means no texture has been requested yet, which SetTexture treats as "nothing
	/// to resume".
	/// </summary>
	string _texName;
	Vector3 _pressStartPos;
	Transform _myTrans;
	IEnumerator _coLoadWeapon;
	CardSaleInformation _saleInfo;
	WeaponInfo _weaponInfo;
	bool _bLoadDone;

	public long Idx
	{
		get
		{
			return this._idx;
		}
	}

	public int ID
	{
		get
		{
			return this._id;
		}
	}

	public string Name
	{
		get
		{
			return this._name;
		}
	}

	public int SellGold
	{
		get
		{
			// Stays 0 until SetMultipleChoiceEnable(true) has created the sale information child.
			return (!(this._saleInfo == null)) ? this._saleInfo.PriceVal : 0;
		}
	}

	public bool IsSelected
	{
		get
		{
			return this._bSelected;
		}
	}

	public bool IsRare
	{
		get
		{
			return this._bRare;
		}
	}

	public bool IsDisable
	{
		get
		{
			return this._bDisable;
		}
	}

	public bool IsLocked
	{
		get
		{
			return this._bLock;
		}
	}

	private void Awake()
	{
		this._texName = string.Empty;
		this._evTrigger.onPress.Add(new EventDelegate(new EventDelegate.Callback(this.EventPressWeapon)));
		this._evTrigger.onRelease.Add(new EventDelegate(new EventDelegate.Callback(this.EventReleaseWeapon)));
		this._evTrigger.onDragOut.Add(new EventDelegate(new EventDelegate.Callback(this.EventDragOutWeapon)));
		this._myTrans = base.transform;
	}

	public void Initialize(GameObject owner, long idx, bool bLoadTex)
	{
		this._owner = owner;
		this._idx = idx;
		this._name = string.Empty;
		this._bTouchEnable = true;
		this._bSellEnable = true;
		this._bDisable = false;
		this._objTagNotSelect.SetActive(false);
		this._objTagSelected.SetActive(false);
		this._objTagRemove.SetActive(false);
		// Initialize resets touch, sell and tag state; Refresh only reloads the data and keeps
		// those flags.
		this.DispAbilityInfo(false);
		this.SetInfo(this._idx, bLoadTex);
	}

	public void Refresh(long idx)
	{
		this._idx = idx;
		this.SetInfo(this._idx, true);
	}

	private void SetInfo(long idx, bool bLoadTex)
	{
		// A load still running for the previous weapon is stopped first, so it cannot apply its
		// texture after the row has been reused.
		this.StopCoroutines();
		this._nullSaleInfo.SetActive(false);
		this._weaponInfo = DataManager.user.player.GetWeapon(idx);
		if (this._weaponInfo == null)
		{
			// On a missing weapon or parameter, the method returns with the previous labels, id
			// and lock still shown.
			return;
		}
		this.SetAbilityIcon(this._weaponInfo);
		weaponParameter weaponParameter = DataManager.weapon.get(this._weaponInfo.ID);
		if (weaponParameter == null)
		{
			return;
		}
		this._id = this._weaponInfo.ID;
		this._bLock = this._weaponInfo.locked;
		this._name = weaponParameter.name;
		this._weaponName.text = weaponParameter.name;
		this._weaponAtk.text = weaponParameter.ap.ToString();
		this._weaponType.text = WeaponTypeExt.GetTypeSting(weaponParameter.type);
		this._bRare = this._weaponInfo.IsRare();
		this._bPress = false;
		if (bLoadTex)
		{
			this.SetTexture();
		}
		else
		{
			// When the load is deferred, the texture is reset and the name cleared, so a later
			// SetTexture treats the name as new and starts a fresh load.
			PartyTextureUtil.Default(this._weaponTex, null, null);
			this._texName = string.Empty;
		}
		if (this._bLock)
		{
			this._weaponLock.gameObject.SetActive(true);
		}
		else
		{
			this._weaponLock.gameObject.SetActive(false);
		}
	}

	//アイコンのロード
	private IEnumerator LoadWeaponTexture()
	{
		bool exists = false;
		// ApplyTo is polled once per frame until the texture is available, and only then is the
		// load marked done.
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(this._weaponTex, this._texName);
			yield return null;
		}
		this._bLoadDone = true;
		yield return null;
	}

	private void StopCoroutines()
	{
		if (this._coLoadWeapon != null)
		{
			base.StopCoroutine(this._coLoadWeapon);
		}
	}

	public void SetTexture()
	{
		// Rows that are inactive or have no valid id are skipped, and a later call can start the
		// load.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (this._id <= 0)
		{
			return;
		}
		string weaponLongFileName = TextureManager.GetWeaponLongFileName(this._id);
		if (!weaponLongFileName.Equals(this._texName))
		{
			this._bLoadDone = false;
			this._texName = weaponLongFileName;
			// The texture load is requested only when TextureManager does not already hold it.
			// Either way the coroutine waits for it.
			if (!TextureManager.Exists(this._texName))
			{
				TextureManager.LoadWeaponLongTexture(this._texName);
			}
			this._coLoadWeapon = this.LoadWeaponTexture();
			base.StartCoroutine(this._coLoadWeapon);
		}
		else if (!this._bLoadDone && this._texName.Length > 0)
		{
			if (!TextureManager.Exists(this._texName))
			{
				TextureManager.LoadWeaponLongTexture(this._texName);
			}
			base.StartCoroutine(this._coLoadWeapon);
		}
	}

	private void SetAbilityIcon(WeaponInfo info)
	{
		int num = 0;
		if (info.abilities != null)
		{
			int[] array = info.abilities;
			for (int i = 0; i < array.Length; i++)
			{
				int num2 = array[i];
				if (num2 > 0)
				{
					num++;
				}
			}
		}
		// Ability slots are filled from the end, so the visible ones line up at the back. For
		// example, with abilities {5, 9, 0}, num is 2 and num3 is 1: slot 0 is hidden, slot 1
		// reads abilities[0] = 5 and slot 2 reads abilities[1] = 9.
		int num3 = 3 - num;
		abilityParameter ability = null;
		for (int j = 0; j < this._abilityInfo.Length; j++)
		{
			this._abilityInfo[j].group = 0;
			if (j < num3)
			{
				this._abilityInfo[j].obj.SetActive(false);
			}
			else
			{
				int num4 = j - num3;
				ability = DataManager.ability.GetAbility(info.abilities[num4]);
				this._abilityInfo[j].obj.SetActive(true);
				this._abilityInfo[j].effect.SetActive(false);
				this._abilityInfo[j].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(ability, true, false, false);
				this._abilityInfo[j].icon.MarkAsChanged();
				if (ability != null)
				{
					this._abilityInfo[j].inst.text = ability.rarity.GetColorCode() + ability.name + "[-]";
					// The slot's group is the ability_group of the ability whose id equals this
					// ability's ability_group.
					abilityParameter ability2 = DataManager.ability.GetAbility(ability.ability_group);
					if (ability2 != null)
					{
						this._abilityInfo[j].group = ability2.ability_group;
					}
				}
			}
		}
	}

	public void SetDisable(bool flag)
	{
		this._bDisable = flag;
		// A disabled row is hidden outright, and while hidden SetTexture does nothing because of
		// the activeInHierarchy check.
		base.gameObject.SetActive(!flag);
	}

	public void SetEquipStatus(bool flag)
	{
		// Only a locked weapon gets the "not selectable" tag and grey tint when flag is true. In
		// every other case both tags are hidden.
		if (this._bLock && flag)
		{
			this._objTagSelected.SetActive(false);
			this._objTagNotSelect.SetActive(true);
			this.ChangeColor(PartyConstants.kColorGray30);
		}
		else
		{
			this._objTagSelected.SetActive(false);
			this._objTagNotSelect.SetActive(false);
		}
	}

	public void DispAbilityInfo(bool flag)
	{
		this._objAbilityInfo.SetActive(flag);
	}

	private bool IsTapValid()
	{
		bool result = true;
		Vector3 position = base.transform.position;
		// The row's world position is compared, not the finger. If the list has scrolled more than
		// 0.1 units since the press, the touch counts as a drag, not a tap.
		float magnitude = (position - this._pressStartPos).magnitude;
		if (magnitude > 0.1f)
		{
			result = false;
		}
		return result;
	}

	public void CheckMatchAbility(List<int> abilityGroup)
	{
		for (int i = 0; i < this._abilityInfo.Length; i++)
		{
			// Any slot whose group is in the list restarts its highlight tween from the beginning.
			// Slots left at group 0 match only if the list contains 0.
			if (abilityGroup.Contains(this._abilityInfo[i].group))
			{
				this._abilityInfo[i].effect.SetActive(true);
				UITweener component = this._abilityInfo[i].effect.GetComponent<UITweener>();
				if (component)
				{
					component.ResetToBeginning();
				}
			}
		}
	}

	public void UpdateOutside()
	{
		if (this._bPress)
		{
			if (!this.IsTapValid())
			{
				this._bPress = false;
				this._tapCounter = 0f;
				return;
			}
			// After more than 0.5 s held in place, one long-tap is sent and the press is cleared.
			// The release that follows then sends nothing, because _bPress is false and the
			// counter is 0.
			if (this._tapCounter > 0.5f)
			{
				this._owner.SendMessage("RecvMsgLongTapWeapon", this);
				this._bPress = false;
				this._tapCounter = 0f;
				return;
			}
			this._tapCounter += Time.deltaTime;
		}
	}

	private void EventPressWeapon()
	{
		if (!this._bPress && this._owner != null)
		{
			this._pressStartPos = base.transform.position;
			this._bPress = true;
			this._tapCounter = 0f;
		}
	}

	private void EventReleaseWeapon()
	{
		// A release that still counts as a tap sends a long-tap if the counter passed 0.5 s.
		// Otherwise it sends a click, but only when the press started on this row and touch is
		// enabled. The press ends in every case.
		if (this.IsTapValid())
		{
			if (this._tapCounter > 0.5f)
			{
				this._owner.SendMessage("RecvMsgLongTapWeapon", this);
			}
			else if (this._bPress && this._bTouchEnable)
			{
				this._owner.SendMessage("RecvMsgClickWeapon", this);
			}
		}
		this._bPress = false;
	}

	private void EventDragOutWeapon()
	{
		this._bPress = false;
		this._tapCounter = 0f;
	}

	public float GetLocalPositionX()
	{
		return this._myTrans.localPosition.x;
	}

	private void SetSaleInformation(WeaponInfo info)
	{
		if (this._saleInfo == null)
		{
			// The sale information prefab is added under _nullSaleInfo only once, then reused with
			// the current weapon on later calls.
			GameObject gameObject = NGUITools.AddChild(this._nullSaleInfo, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/SaleInformation") as GameObject);
			this._saleInfo = gameObject.GetComponent<CardSaleInformation>();
		}
		this._saleInfo.Initialize(info);
	}

	public void SetMultipleChoiceEnable(bool flag)
	{
		this._bMultipleChoiceEnable = flag;
		if (!this._bMultipleChoiceEnable)
		{
			this._nullSaleInfo.SetActive(false);
			this._bSelected = false;
			this._bTouchEnable = true;
			this._objTagNotSelect.SetActive(false);
			this._objTagSelected.SetActive(false);
			this._objTagRemove.SetActive(false);
			this.ChangeColor(PartyConstants.kColorWhite);
		}
		else
		{
			this._nullSaleInfo.SetActive(true);
			this.SetSaleInformation(this._weaponInfo);
			// Checked in order: a weapon already in the manager's sell list shows as selected. A
			// row that cannot be sold, or a locked one, turns multiple choice and touch off and
			// shows the "not selectable" tag. Any other row is plain and selectable.
			if (SingletonMonoBehaviour<WeaponManager>.Instance.IsSellingCard(this._idx))
			{
				this._bSelected = true;
				this._bTouchEnable = true;
				this._objTagSelected.SetActive(true);
				this.ChangeColor(PartyConstants.kColorGray30);
			}
			else if (!this._bSellEnable)
			{
				this._bMultipleChoiceEnable = false;
				this._bSelected = false;
				this._bTouchEnable = false;
				this._objTagNotSelect.SetActive(true);
				this._objTagSelected.SetActive(false);
				this.ChangeColor(PartyConstants.kColorGray30);
			}
			else if (this._bLock)
			{
				this._bMultipleChoiceEnable = false;
				this._bSelected = false;
				this._bTouchEnable = false;
				this._objTagNotSelect.SetActive(true);
				this._objTagSelected.SetActive(false);
				this.ChangeColor(PartyConstants.kColorGray30);
			}
			else
			{
				this._bSelected = false;
				this._bTouchEnable = true;
				this._objTagNotSelect.SetActive(false);
				this._objTagSelected.SetActive(false);
				this.ChangeColor(PartyConstants.kColorWhite);
			}
		}
	}

	public bool SwitchSelected()
	{
		// Toggles only while multiple choice is on, and returns the resulting state. Rows blocked
		// by SetMultipleChoiceEnable return false unchanged.
		if (this._bMultipleChoiceEnable)
		{
			if (this._bSelected)
			{
				this._bSelected = false;
				this._objTagSelected.SetActive(false);
				this.ChangeColor(PartyConstants.kColorWhite);
			}
			else
			{
				this._bSelected = true;
				this._objTagSelected.SetActive(true);
				this.ChangeColor(PartyConstants.kColorGray30);
			}
		}
		return this._bSelected;
	}

	private void ChangeColor(Color col)
	{
		// Tints the texture, name, type label and type base. The attack label and lock sprite keep
		// their colours.
		this._weaponTex.color = col;
		this._weaponName.color = col;
		this._weaponType.color = col;
		this._weaponTypeBase.color = col;
	}
}
