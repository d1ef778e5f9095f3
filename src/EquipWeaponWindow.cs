/*
 * Popup that shows one of a card's weapon slots: the name colored by its best ability rarity, the
 * type, attack, interval, range, icon and ability rows. SetInfo stores the card and slot, restyles
 * the slot buttons, and then fills in the details from that slot's weapon data. Clicking another
 * slot button runs SetInfo again with that slot and sends the slot to the owner object. Initialize
 * must run first so Owner and the close callback are set; without an owner, slot clicks still
 * refresh the window but send no message.
 */
using System;
using UnityEngine;

public class EquipWeaponWindow : PartyBasePopupWindow
{
	[Serializable]
	public class _AbilityInfo
	{
		public GameObject obj;

		public GameObject effect;

		public UILabel inst;

		public UISprite icon;
	}

	[Serializable]
	public class _BtnWeapon
	{
		public UILabel title;

		public UISprite sprite;

		public Collider collider;

		public UIEventTrigger evTrigger;
	}

	private const string kResPath = "2D_WC/Prefab/Party/EquipWeaponWindow";

	public UILabel _nameTxt;

	public UILabel _typeTxt;

	public UILabel _atkTxt;

	public UILabel _atkIntervalTxt;

	public UILabel _atkRangeTxt;

	public WeaponIcon _weaponIcon;

	/// <summary>
	/// Each entry is one ability row; rows past the weapon's ability count are hidden.
	/// </summary>
	public _AbilityInfo[] _abilityInfo;

	/// <summary>
	/// Awake wires indices 0 to 2, so this array needs at least three entries.
	/// </summary>
	public _BtnWeapon[] _btnWeapon;

	private int _activeSlot;

	private CardInfo _cardInfo;

	public static EquipWeaponWindow Create(GameObject objParent)
	{
		GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return gameObject.GetComponent<EquipWeaponWindow>();
	}

	private void Awake()
	{
		_btnWeapon[0].evTrigger.onClick.Add(new EventDelegate(EventClickWeapon01));
		_btnWeapon[1].evTrigger.onClick.Add(new EventDelegate(EventClickWeapon02));
		_btnWeapon[2].evTrigger.onClick.Add(new EventDelegate(EventClickWeapon03));
	}

	public void Initialize(GameObject owner, Action onClickCloseCB)
	{
		InitWindow(owner, onClickCloseCB);
	}

	public void SetInfo(CardInfo cardInfo, int activeSlot)
	{
		_activeSlot = activeSlot;
		_cardInfo = cardInfo;
		SetActiveBtn(_cardInfo, _activeSlot);
		CardInfo.WeaponData[] equipWeaponList = _cardInfo.GetEquipWeaponList();
		// SetActiveWeaponInfo returns early on a null entry, which leaves the previous weapon's
		// details on screen.
		SetActiveWeaponInfo(equipWeaponList[_activeSlot], _activeSlot);
	}

	private void ChangeActive(int activeSlot)
	{
		SetInfo(_cardInfo, activeSlot);
	}

	private void SetActiveBtn(CardInfo info, int activeSlot)
	{
		for (int i = 0; i < _btnWeapon.Length; i++)
		{
			if (i == activeSlot)
			{
				_btnWeapon[i].sprite.spriteName = "pat_btn_base_act02";
			}
			else
			{
				_btnWeapon[i].sprite.spriteName = "pat_btn_base_noact_02";
			}
			// A slot whose wid is zero or less shows Empty and has its collider turned off, so it
			// cannot be chosen. The loop reads info.weapons at every button index.
			if (info.weapons[i].wid <= 0)
			{
				_btnWeapon[i].collider.enabled = false;
				_btnWeapon[i].title.text = "Empty";
				continue;
			}
			_btnWeapon[i].collider.enabled = true;
			// Button labels count from 1, so slot index 0 reads as weapon 1.
			_btnWeapon[i].title.text = "武器 " + (i + 1);
		}
	}

	private void SetActiveWeaponInfo(CardInfo.WeaponData weaponData, int slot)
	{
		if (weaponData == null)
		{
			return;
		}
		weaponParameter weaponParameter2 = DataManager.weapon.get(weaponData.wid);
		_weaponIcon.Initialize(null, slot, weaponData.wid, true, true);
		_weaponIcon.SetTouchEnable(false);
		_atkIntervalTxt.text = WeaponManager.GetAtkIntervalText(weaponData.wid);
		_atkRangeTxt.text = WeaponManager.GetAtkRangeText(weaponData.wid);
		_typeTxt.text = weaponParameter2.type.GetTypeSting();
		for (int i = 0; i < _abilityInfo.Length; i++)
		{
			// A row is shown only when the weapon has an ability at this index and the ability
			// lookup succeeds.
			if (weaponData.abilities != null && i < weaponData.abilities.Length)
			{
				abilityParameter ability = DataManager.ability.GetAbility(weaponData.abilities[i]);
				if (ability != null)
				{
					_abilityInfo[i].obj.SetActive(true);
					_abilityInfo[i].inst.text = WeaponManager.GetWeaponAbilityInst(weaponData.abilities[i]);
					_abilityInfo[i].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(ability, true, false, false);
					// For a max-rarity ability, the effect is shown and its alpha tween restarts
					// from the beginning on every refresh.
					if (ability.rarity.IsRarityMax())
					{
						_abilityInfo[i].effect.SetActive(true);
						TweenAlpha component = _abilityInfo[i].effect.GetComponent<TweenAlpha>();
						component.ResetToBeginning();
						component.PlayForward();
					}
					else
					{
						_abilityInfo[i].effect.SetActive(false);
					}
				}
				else
				{
					_abilityInfo[i].obj.SetActive(false);
				}
			}
			else
			{
				_abilityInfo[i].obj.SetActive(false);
			}
		}
		if (weaponParameter2 != null)
		{
			int weaponAbilityRarityMax = WeaponManager.GetWeaponAbilityRarityMax(weaponData.abilities);
			// The name is wrapped in the color code of the highest ability rarity and closed with
			// "[-]", which ends the NGUI color block.
			_nameTxt.text = weaponAbilityRarityMax.GetColorCode() + weaponParameter2.name + "[-]";
			_atkTxt.text = weaponParameter2.ap.ToString();
		}
	}

	private void EventClickWeapon01()
	{
		// Clicking the slot that is already active does nothing: no refresh, no sound and no
		// message.
		if (_activeSlot != 0)
		{
			ChangeActive(0);
			ChangeModel(0);
		}
	}

	private void EventClickWeapon02()
	{
		if (_activeSlot != 1)
		{
			ChangeActive(1);
			ChangeModel(1);
		}
	}

	private void EventClickWeapon03()
	{
		if (_activeSlot != 2)
		{
			ChangeActive(2);
			ChangeModel(2);
		}
	}

	private void ChangeModel(int slot)
	{
		if (Owner != null)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			// SendMessage calls RecvMsgTemporaryChange on the owner's components, passing the slot
			// index.
			Owner.SendMessage("RecvMsgTemporaryChange", slot);
		}
	}
}
