/*
 * Confirmation popup that compares the hero card currently set (slot 0) with the card that would
 * replace it (slot 1). Initialize stores the callbacks and party manager. SetInfo fills both slots
 * through SetHeroInfo, then calls CalcDiff, which rewrites the slot 1 texts as before/after
 * differences outside party edit mode. A scale tween drives showing and hiding, and the Yes
 * callback receives the idx of the slot 1 card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RevenantConfirmWindow : MonoBehaviour
{
	private const string kResPath = "2D_WC/Prefab/Party/RevenantChangeWindow";

	#region Classes
	/// <summary>
	/// Setup bundle for Initialize; outside edit mode CalcDiff reads the party manager, so it must
	/// be set before SetInfo.
	/// </summary>
	public class InitDesc
	{
		public PartyManager _partyMgr;
		public Action<long> _onClickYesCB;
		public Action _onClickNoCB;
	};

	[System.Serializable]
	public class _AbilityInfo 
	{
		public UISprite _icon;
		public UILabel _nameTxt;
	};
	[System.Serializable]
	public class _HeroInfo : System.Object
	{
		public CardIcon _icon;
		public UILabel _nameTxt;
		public UILabel _lvTxt;
		public UILabel _lvMaxTxt;
		public UILabel _costTxt;
		public UILabel _atkTxt;
		public UILabel _hpTxt;
		public UILabel _totalPowerTxt;
		/// <summary>
		/// Indexed by ability type minus one; slot i starts with the default sprite of AbilityType
		/// i + 1.
		/// </summary>
		public _AbilityInfo[] _ability;

		/// <summary>
		/// Values computed by SetHeroInfo and reused by CalcDiff to build the difference strings.
		/// </summary>
		[HideInInspector]
		public CardInfo _cardInfo;
		[HideInInspector]
		public JobType _jobType;
		[HideInInspector]
		public int _power;
		[HideInInspector]
		public int _cost;
		[HideInInspector]
		public int _atk;
		[HideInInspector]
		public int _hp;
	};
	#endregion

	#region Editor members
	public  UILabel 		_confirmTxt;
	public  UILabel 		_addCostTxt;
	public  UILabel 		_addHpTxt;
	public  UILabel 		_addAtkTxt;
	public  UILabel 		_addPowerTxt;
	public 	TweenScale		_twScale;
	public  GameObject 		_objBtnOK;
	public 	UIEventTrigger 	_evTriggerYes;
	public 	UIEventTrigger 	_evTriggerNo;
	/// <summary>
	/// Two entries: index 0 is the card before the change, index 1 the card after.
	/// </summary>
	public 	_HeroInfo[] 	_heroInfo;
	#endregion

	#region MonoBehaviour
	public static RevenantConfirmWindow 	Create(GameObject objParent)
	{
		var go = NGUITools.AddChild (objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return go.GetComponent<RevenantConfirmWindow> ();
	}

	/// <summary>
	/// Wires the buttons and rewinds the tween so the window starts at its begin scale until
	/// SetInfo plays it forward.
	/// </summary>
	void		Awake()
	{
		_evTriggerYes.onClick.Add(new EventDelegate(new EventDelegate.Callback(EventClickYes)));
		_evTriggerNo.onClick.Add(new EventDelegate(new EventDelegate.Callback(EventClickNo)));

		_twScale.ResetToBeginning ();
	}
	#endregion

	#region Private members
	private InitDesc	_initDesc;
	#endregion

	#region Public methods
	public void 		Initialize(InitDesc desc)
	{
		_initDesc 	= desc;
	}

	/// <summary>
	/// Order matters: both slots must be filled before CalcDiff, which reads their power, attack,
	/// hp and cost.
	/// </summary>
	public void			SetInfo(CardInfo before, CardInfo after, CharaInfo chara, string charaName, int totalPower)
	{
		SetHeroInfo(before, chara, 0);
		SetHeroInfo(after,  chara, 1);
		CalcDiff(totalPower);

		if (charaName.IsNullOrEmpty()) {
			_confirmTxt.text = "このレブナントをセットします。よろしいですか？";
		} else {
			_confirmTxt.text = "このレブナントを" + charaName + "にセットします。よろしいですか？";
				
		}

		_twScale.PlayForward();
		BringIn ();
	}

	/// <summary>
	/// Fills one slot. A null card blanks it with dashes and zeros. Otherwise values come from the
	/// hero parameter table, and attack and hp are scaled by the matching percentage.
	/// </summary>
	private void SetHeroInfo(CardInfo card, CharaInfo chara, int idx)
	{
		_HeroInfo info = _heroInfo[idx];

		int hp = 0;
		int atk = 0;
		int matching = 0;

		BattleParam.GetHeroHPATK( card, ref hp, ref atk );

		// Every slot is first hidden and reset to its default sprite, so nothing from a previous
		// SetInfo remains.
		for (int i = 0; i < info._ability.Length; ++i) {
			info._ability[i]._icon.gameObject.SetActive(false);
			info._ability[i]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(
				(AbilityType)(i + 1), 
				true,
				true,
				0
			);
			info._ability[i]._nameTxt.gameObject.SetActive(false);
		}
		
		if (card == null) {
			info._cardInfo = null;
			info._icon.Initialize(-1);
			info._lvTxt.text = "--";
			info._lvMaxTxt.text = "--";
			info._atk = 0;
			info._atkTxt.text = "---";
			info._hp = 0;
			info._hpTxt.text = "---";
			info._cost = 0;
			info._costTxt.text = "--";
			info._nameTxt.text = string.Empty;
			info._power = 0;
		} else {

			heroCharaParameter heroParam = DataManager.hero.get(card.ID);
			if (heroParam != null) {
				info._cost = heroParam.cost;
				info._costTxt.text = heroParam.cost.ToString();
				info._nameTxt.text = heroParam.name;
				info._jobType = (JobType)heroParam.job_type;
				info._power = BattleParam.GetTotalPower(card, chara, (JobType)heroParam.job_type, 1f);

				// matching acts as a percentage; it stays 0 when heroParam is null, so attack and
				// hp below then show 0.
				matching = BattleParam.GetMatching(chara, (JobType)heroParam.job_type, heroParam.cid);

				abilityParameter abl = null;
				for (int i = 0; i < heroParam.ability_id.Length; i++) {
					// The guard compares the ability_id index, not the slot that gets written; the
					// slot comes from ability_type.
					if (info._ability.Length > i) {
						abl = DataManager.ability.GetAbility(heroParam.ability_id[i]);
						if (abl != null) {
							switch (abl.ability_type) {
							case AbilityType.Attack:
							case AbilityType.Field:
							case AbilityType.Action:
							case AbilityType.Musou:	// 覚醒してなくても最初から開放
								// Unlocking only changes the sprite; the icon is shown either way,
								// keeping the default sprite when locked.
								if(PartyAbilityExt.IsUnlocked(card.idx, card.ID, abl.ability_id )){
									info._ability[(int)abl.ability_type - 1]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(card.CanAwakening(), abl, true, false, false);
								}

								if (abl.ability_type == AbilityType.Musou) {
									info._ability[(int)abl.ability_type - 1]._nameTxt.gameObject.SetActive(true);
								}

								info._ability[(int)abl.ability_type - 1]._icon.gameObject.SetActive(true);
								break;
							case AbilityType.Always:
								break;
							}
						}
					}
				}

				// Potential abilities with a level above 0 also show their type's slot and
				// override its sprite.
				if (card.potentialLv != null) {
					for (int i = 0; i < card.potentialLv.Length; i++) {
						if (card.potentialLv[i] > 0) {
							abl = card.GetPotentialAbility(i);
							if (abl != null) {
								switch (abl.ability_type) {
								case AbilityType.Attack:
								case AbilityType.Field:
								case AbilityType.Action:
								case AbilityType.Musou:	// 覚醒してなくても最初から開放
									info._ability[(int)abl.ability_type - 1]._icon.gameObject.SetActive(true);
									info._ability[(int)abl.ability_type - 1]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(card.CanAwakening(), abl, true, false, false);
									break;
								default:
									break;
								}
							}
						}
					}
				}
			}
			info._cardInfo = card;
			info._icon.Initialize(card.ID);
			info._lvTxt.text = card.lv.ToString();
			info._lvMaxTxt.text = PartyLevelUtil.GetColoredStringLvMax(card);
			// Integer percentage scaling: atk 2000 with matching 85 gives 1700.
			info._atk = atk * matching / 100;
			info._atkTxt.text = info._atk.ToString();
			info._hp = hp * matching / 100;
			info._hpTxt.text = info._hp.ToString();

			// In party edit mode the hp text is replaced by current/max values that include
			// ability effects.
			if (GreatBattle.TransitionManager.GetInstance().isEditParty){
				var bridge = GreatBattle.PartyDataBridge.GetInstance();
				var status = bridge.GetCharacterStatus( info._cardInfo.idx );

				// 相殺前のアビリティ効果実数と増加割合を算出する
				int effectHp = 0, effectAtk = 0;
				float ratioHp = 1f, ratioAtk = 1f;
				BattleParam.GetEffectHPATK( info._cardInfo, ref effectHp, ref ratioHp, ref effectAtk, ref ratioAtk );

				// With hp 800, max 1000, effectHp 200 and ratioHp 1.1 this gives 1100 and 1320;
				// with matching 100 the text reads 1100/1320.
				int finalHp = (int)( (status.hp + effectHp)*ratioHp );		// 現在体力
				int maxHp = (int)( (status.maxHp + effectHp)*ratioHp );		// 最大体力
				float hpRatio = (float)finalHp/(float)maxHp;

				int viewHp = finalHp * matching / 100;
				// Keeps a living hero from showing 0; finalHp 1 with matching 50 rounds down to 0
				// and is raised to 1.
				if( finalHp > 0 && viewHp <= 0 ){ viewHp = 1; }

				maxHp = maxHp * matching / 100;
				info._hpTxt.text =  viewHp.ToString() + "/" + maxHp.ToString();
			}
		}
	}

	/// <summary>
	/// Edit mode shows each slot's own power. Otherwise slot 0 shows the party total and slot 1 the
	/// total after the change, and slot 1 also gets attack, hp and cost difference strings against
	/// slot 0.
	/// </summary>
	private void		CalcDiff(int totalPower)
	{
		if (GreatBattle.TransitionManager.GetInstance().isEditParty) {
			_heroInfo[0]._totalPowerTxt.text = _heroInfo[0]._power.ToString();
			_heroInfo[1]._totalPowerTxt.text = _heroInfo[1]._power.ToString();
		} else {
			_heroInfo[0]._totalPowerTxt.text = totalPower.ToString();
			int partyNo		= _initDesc._partyMgr.GetChangePartyNo();
			int power 		= _heroInfo[1]._power - _heroInfo[0]._power;

			List<PartyManager.MemberData> partyMember = _initDesc._partyMgr.GetPartyMember(partyNo);
			PartyManager.MemberData targetMember = null;

			if (_heroInfo[1]._cardInfo != null) {
				// Looks up the incoming card among the members of the party being changed, matched
				// by card idx.
				targetMember = partyMember.Find(p => ((p._cardInfo != null) && (p._cardInfo.idx == _heroInfo[1]._cardInfo.idx)));
			}

			if (targetMember != null && targetMember._charaInfo != null) {
				// 置換前と置換後の差分で増減したパワー値を算出する
				int before = BattleParam.GetTotalPower(_heroInfo[1]._cardInfo, targetMember._charaInfo, _heroInfo[1]._jobType, 1f);
				int after = BattleParam.GetTotalPower(_heroInfo[0]._cardInfo, targetMember._charaInfo, _heroInfo[0]._jobType, 1f);

				// With a power difference of 300, before 1200 and after 1000 the result is 300 +
				// (1000 - 1200) = 100.
				power += (after - before);
			}

			_heroInfo[1]._totalPowerTxt.text = CreateDiffString(totalPower, totalPower + power);
			_heroInfo[1]._atkTxt.text 		= CreateDiffString(_heroInfo[0]._atk, _heroInfo[1]._atk);
			_heroInfo[1]._hpTxt.text 		= CreateDiffString(_heroInfo[0]._hp, _heroInfo[1]._hp);
			_heroInfo[1]._costTxt.text 		= CreateDiffString(_heroInfo[0]._cost, _heroInfo[1]._cost);
		}
	}

	/// <summary>
	/// Returns dst followed by a coloured signed difference; src 100 and dst 130 give 130, the add
	/// colour tag and (+30), while equal values give (±0).
	/// </summary>
	private string CreateDiffString(int src, int dst)
	{
		int diff = (dst - src);
		string res = dst.ToString();

		if (diff > 0) {
			res += PartyConstants.kColStrParamAdd + "(+" + diff.ToString() + ")[/c][-]";
		} else if(diff < 0) {
			res += PartyConstants.kColStrParamSub + "(" + diff.ToString() + ")[/c][-]";
		} else {
			res += "(±0)";
		}
		return res;
	}

	public void 		BringIn()
	{
		_twScale.PlayForward();
	}

	/// <summary>
	/// Plays the tween backwards and deactivates the GameObject through Hide once it finishes.
	/// </summary>
	public void 		Dismiss()
	{
		_twScale.SetOnFinished(new EventDelegate.Callback(Hide));
		_twScale.PlayReverse();
	}
	#endregion

	#region Private methods
	private void 		Hide()
	{
		_twScale.RemoveOnFinished(new EventDelegate(new EventDelegate.Callback(Hide)));
		gameObject.SetActive(false);
	}
	#endregion

	#region Event methods
	/// <summary>
	/// Passes the idx of the slot 1 card, the one being set.
	/// </summary>
	private void		EventClickYes()
	{
		if (_initDesc != null && _initDesc._onClickYesCB != null) {
			_initDesc._onClickYesCB.Invoke( _heroInfo[1]._cardInfo.idx );
		} 
	}
	private void		EventClickNo()
	{
		if (_initDesc != null && _initDesc._onClickNoCB != null) {
			_initDesc._onClickNoCB.Invoke();
		} 
	}
	#endregion

	#region Public methods
	/// <summary>
	/// True once the forward tween has reached its end.
	/// </summary>
	public  bool 		IsOpened()
	{
		return _twScale.tweenFactor >= 1.0f;
	}
	public  GameObject	GetBtnOK()
	{
		return _objBtnOK;
	}
	#endregion
}
