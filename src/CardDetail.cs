/*
 * Shows a detail sub-window for one party member's card, listing its equipped weapons per slot and
 * the abilities of the primary weapon. Initialize supplies the owner and PartyManager, SetInfo
 * loads a member and records its primary slot, and BringIn and Dismiss slide the window with the
 * tween. Tapping a slot that holds a weapon goes through EventClickWeapon to ChangePrimary, which
 * moves the primary highlight and refreshes the abilities through SetAbilityInfo. SaveChangeWeapon
 * compares the slot chosen now with the one recorded by SetInfo, and writes and queues the change
 * only when they differ.
 */
using UnityEngine;
using System;

//==============================
//! @class CardDetail.cs
//! @brief カード選択時のサブウィンドウ
//==============================
public class CardDetail : MonoBehaviour
{

	/// <summary>
	/// One weapon slot's widgets; state and frame are shown only on the primary slot.
	/// </summary>
	[Serializable]
	public class _EquipWeapon
	{
		public WeaponIcon	icon;		//! 武器アイコン
		public UILabel		atk;		//! 武器のATK表示用ラべル
		public UILabel		state;
		public UISprite		frame;
	}

	// UI.
	public _EquipWeapon[]	_equipWeapon;		//! 武器所持欄のUIスロット
	
	/// <summary>
	/// One ability row; obj is hidden for rows that have no ability to show.
	/// </summary>
	[Serializable]
	public class _Ability
	{
		public	GameObject	obj;
		public	UISprite	icon;
		public	UILabel		name;
	}
	
	public _Ability[]		_weaponAbility;
	public Collider			_colliderCover;		//! 背景タップ用のコライダー
	public UIEventTrigger	_evTriggerCover;	//! 背景タップ用のイベントトリガー
	public UIEventTrigger	_evTriggerWeapon01;	//! 武器アイコンタップ用のイベントトリガー
	public UIEventTrigger	_evTriggerWeapon02;	//! 武器アイコンタップ用のイベントトリガー
	public UIEventTrigger	_evTriggerWeapon03;	//! 武器アイコンタップ用のイベントトリガー

	public UITweener		_tweenPos;			//! カード内容欄を動かす用のトゥイーナー


	/// <summary>
	/// Slot currently marked primary; taps change it, and SaveChangeWeapon compares it with
	/// _orgPrimarySlot.
	/// </summary>
	private int				_primarySlot = -1;

	private GameObject		_owner;				//! 親(SeqPartyCardsから受け取る)
	
	private PartyManager	_partyManager;
	
	private PartyManager.MemberData	_memData;

	/// <summary>
	/// Primary slot as loaded by SetInfo; a save happens only when _primarySlot no longer matches
	/// it.
	/// </summary>
	private int				_orgPrimarySlot = -1;

	/// <summary>
	/// Set only when card info is present; BringIn and Dismiss do nothing while it is false.
	/// </summary>
	private bool			_bValid;

    // Use this for initialization
    void Awake()
	{
		// The cover collider stays off until BringIn, so background taps register only while the
		// window is open.
		_colliderCover.enabled = false;
		_evTriggerCover.onClick.Add(new EventDelegate(EventClickCover));
		_evTriggerWeapon01.onClick.Add(new EventDelegate(EventClickWeapon01));
		_evTriggerWeapon02.onClick.Add(new EventDelegate(EventClickWeapon02));
		_evTriggerWeapon03.onClick.Add(new EventDelegate(EventClickWeapon03));
	}


	//! CardDetailの初期化
	public void Initialize(GameObject owner, PartyManager partyManager)
	{
		_owner			= owner;
		_partyManager	= partyManager;
	}


	//! カード詳細の情報を更新
	public void SetInfo(PartyManager.MemberData memData)
	{

		// カード情報更新時はカード内容詳細画面を初期状態に戻しておく
		_tweenPos.PlayReverse();

		// SetAbilityInfo reads _memData, so it must be assigned before the slot loop below calls
		// it.
		_memData = memData;
		
		_bValid = false;

		if( memData != null && memData._cardInfo != null )
		{
			_bValid = true;

			for(int i = 0; i < _equipWeapon.Length; i++)
			{
				int		WId = -1;
				string	ATK = string.Empty;
				bool	bPrimary = false;
	
				// For example, primary_widx 1 marks slot 1 as primary and leaves slots 0 and 2
				// unmarked.
				bPrimary = (memData._cardInfo.primary_widx == i);

				if( bPrimary == true )
				{
					_primarySlot = i;
					_orgPrimarySlot = i;
	
					SetAbilityInfo(i);
				}

				CardInfo.WeaponData		WeaponData = memData._cardInfo.GetWeapon(i);
				
				// An empty slot keeps WId -1 and an empty ATK label.
				if( WeaponData != null )
				{
					WId = WeaponData.wid;

					weaponParameter pWeapon = DataManager.weapon.get(WId);
					if( pWeapon != null ) ATK = "ATK +" + pWeapon.ap;
				}

				_equipWeapon[i].icon.Initialize(null, i, WId, bPrimary, false);
				// Icon touch is off; taps arrive through the _evTriggerWeapon triggers wired in
				// Awake instead.
				_equipWeapon[i].icon.SetTouchEnable(false);

				_equipWeapon[i].state.gameObject.SetActive(bPrimary);
				_equipWeapon[i].frame.gameObject.SetActive(bPrimary);

				_equipWeapon[i].atk.text = ATK;

			}
		}
		
	}

	//============================================
	//! 外部から各武器アイコンの画像を更新するためのルーチン
	//! @brief: 武器強化後に必要  
	//============================================
	public void SetWeaponTex()
	{
		foreach(_EquipWeapon equipWeapon in _equipWeapon)
		{
			equipWeapon.icon.SetTexture();
		}
	}

	//! カード内容詳細表示
	public void BringIn()
	{
		if( _bValid == true )
		{
			gameObject.SetActive(true);
	
			_colliderCover.enabled = true;
	
			_tweenPos.PlayForward();
		}
	}


	//! カード内容詳細を閉じる
	public void Dismiss()
	{
		if( _bValid == true )
		{
			_colliderCover.enabled = false;
	
			_tweenPos.PlayReverse();
		}
	}

	//! 武器アイコンタップで、武器選択状態の更新
	public void ChangePrimary(int primarySlot)
	{
		_primarySlot = primarySlot;

		SetAbilityInfo(primarySlot);

		for(int i = 0; i < _equipWeapon.Length; i++)
		{
			bool	bPrimary = (primarySlot == i);

			_equipWeapon[i].state.gameObject.SetActive(bPrimary);
			_equipWeapon[i].frame.gameObject.SetActive(bPrimary);
		}
		
	}

	//! 武器選択状態のアビリティを表示
	public void SetAbilityInfo(int primarySlot)
	{
		// Relies on _memData set by SetInfo.
		CardInfo.WeaponData		WeaponData = _memData._cardInfo.GetWeapon(primarySlot);
		
		if( WeaponData != null )
		{
			int		nWeaponAbilityNum = 0;

			abilityParameter pWeaponAbility = null;
			
			if( WeaponData.abilities != null )
			{
				// Entries of zero or below count as empty and are left out of the count.
				int[] abilities = System.Array.FindAll<int>(WeaponData.abilities, (num) => num > 0);

				if( abilities != null )
				{
					nWeaponAbilityNum = abilities.Length;
				}
			}
			
			// 武器アビリティ数に合わせてアビリティ表示を整える。
			// 覚える順とスロット順の関係上、後ろ詰め表示にする
			int		WeaponAbilityStart = 3 - nWeaponAbilityNum;

			// Abilities are bottom-aligned: with 3 rows and one ability, the start is 3-1=2, so
			// rows 0 and 1 are hidden and row 2 shows abilities[0].
			for(int i = 0; i < _weaponAbility.Length; i++)
			{
				if( i < WeaponAbilityStart )
				{
					_weaponAbility[i].obj.SetActive(false);
				}
				else
				{
					int nIndex = i - WeaponAbilityStart;

					pWeaponAbility = DataManager.ability.GetAbility(WeaponData.abilities[nIndex]);

					_weaponAbility[i].obj.SetActive(true);

					_weaponAbility[i].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(pWeaponAbility, false, false, false);

					if( pWeaponAbility != null ) _weaponAbility[i].name.text = pWeaponAbility.name;
				}
			}
		}
		
	}
	


	//! 背景タップ
	void EventClickCover()
	{
		// Notifies the owner given to Initialize; nothing happens before Initialize.
		if( _owner != null ) _owner.SendMessage("RecvMsgClickDetailCover");
	}

	//! 武器タップ
	void OnClickWeapon(WeaponIcon icon)
	{
		if( icon.Wid > 0 )
		{
			if( icon.Slot != _primarySlot )
			{
				ChangePrimary(icon.Slot);
			}
		}
	}
	void EventClickWeapon01()
	{
		EventClickWeapon(0);
	}
	void EventClickWeapon02()
	{
		EventClickWeapon(1);
	}
	void EventClickWeapon03()
	{
		EventClickWeapon(2);
	}
	void EventClickWeapon(int slot)
	{
		// Only a slot that holds a weapon (Wid > 0) can become primary; tapping the current
		// primary slot redraws it and plays the sound again.
		if( _equipWeapon[slot] != null &&
			_equipWeapon[slot].icon != null &&
			_equipWeapon[slot].icon.Wid > 0 )
		{
			ChangePrimary(slot);

			Sound.SE.PlaySE(PartyConstants.kSeTouch, null);
		}
	}
	

	//! 装備武器に変更があった場合は、保存を行う
	public void SaveChangeWeapon()
	{
		// Writes the new primary index to the card info and queues the card's idx with that slot
		// in the PartyManager change list.
		if( _orgPrimarySlot != _primarySlot &&
			_memData != null &&  _memData._cardInfo != null )
		{
			_memData._cardInfo.primary_widx = _primarySlot;
			
			_partyManager.AddWeaponChangeList(_memData._cardInfo.idx, _primarySlot);
		}
	}

}
