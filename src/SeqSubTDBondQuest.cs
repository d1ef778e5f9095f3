/*
 * Runs the bond quest list screen as a sub-sequence driven from outside. Awake builds a state
 * machine starting in Idle, and the owner ticks it with UpdateOutside. The owner must call
 * SetCacheAndCallback before Enter, because Init reads the cache at once. UI callbacks only raise
 * flags; each state's update polls them, and ResetFlg clears them whenever a state is entered. The
 * usual path runs from Idle to Confirm, then to PreBattle directly or through LackofAP, and
 * finally to ToBondQuest or ToParty. Those end states have no handlers here and are read by the
 * owner through the query methods. The saved mode in DataManager.localMap and the static scroll
 * offset carry the screen's state across a battle or a party edit.
 */
using UnityEngine;
using System.Collections;

public class SeqSubTDBondQuest : BaseObject
{
	private const string kResPathSort = "2D_WC/Prefab/Map/TimeDrive/TDBondQuestSort";

	[SerializeField] TDBondQuestScrollView _bondQuestScrollView;
	[SerializeField] GameObject _goSortBtn;
	[SerializeField] UIPanel _panelNoQuest;
	[SerializeField] UIPanel _panelNoFilteredQuest;

	GameObject[] _goChildren;
	
	DispTDBondQuestCache _bondQuestCache;
	TDBondQuestConfirm _bondQuestConfirm;
	PanelSortCard _sortWindow;
	DispTDBondQuestInfo _selectedBondQuestinfo;
	int _selectedBondQuestNeedAP;

	bool _needRefreshSort;
	LocalDataMap.TDBondQuestMode _timeDriveBondQuestMode;

	int _subState;
	bool _onClickBondQuestElem;
	bool _onClickSort;

	bool _onCloseSortWindow;

	StateMachine<State> _statemachine;
	SeqSubMapQuestDetail _seqsubQuestDetail;
	SeqSubMapQuestValidation _seqsubAPCheck;
	SeqSubMapSelectHelperAndParty _seqsubPreBattle;
	
	bool _inited;
	System.Action<string, TransitionType> _reqChangeSeqCallback;
	System.Action<MapTransitionDesc> _reqTransitionCallback;

	enum State
	{
		Idle,

		// クエスト
		Confirm,
		Detail,
		Sort,

		// クエスト開始時
		LackofAP,
		PreBattle,

		// 戦闘終了演出
		BattleResult,
		
		// 到達したら即遷移
		ToParty,
		ToBondQuest,
		ToOther,
	}

	/// <summary>
	/// Static so the scroll offset saved on leaving Idle survives this object being rebuilt after
	/// battle or party editing; Init reads it back.
	/// </summary>
	static float s_localXWhenSelect = 0f;

	#region query
	/// <summary>
	/// ToBondQuest, ToParty and ToOther are end states set through SetNextStateImmediate;
	/// IsClickBondQuest and IsClickBattle both test ToBondQuest.
	/// </summary>
	public bool IsClickBondQuest() { return (_statemachine.CurrentState == State.ToBondQuest); }
	public bool IsClickBattle() { return (_statemachine.CurrentState == State.ToBondQuest); }
	public bool IsClickParty() { return (_statemachine.CurrentState == State.ToParty); }
	public bool IsIdle() { return (_statemachine.CurrentState == State.Idle); }
	#endregion

	public void SetCacheAndCallback(DispTDBondQuestCache cache,
		System.Action<string, TransitionType> reqCallback,
		System.Action<MapTransitionDesc> transitionCallback)
	{
		this._bondQuestCache = cache;
		this._reqChangeSeqCallback = reqCallback;
		this._reqTransitionCallback = transitionCallback;
	}

	public void Init()
	{
		// Runs once per instance; later Enter calls only show the screen again.
		if (_inited) return;
		_inited = true;

		float x = 0f;
		LocalDataMap.TDBondQuestMode mode = DataManager.localMap._tdBondQuestMode;
		// The saved scroll offset is restored only when coming back from battle or party
		// selection; every other mode starts at offset 0.
		if ((mode == LocalDataMap.TDBondQuestMode.Battle) || (mode == LocalDataMap.TDBondQuestMode.SelectParty))
		{
			x = s_localXWhenSelect;
		}
		_bondQuestScrollView.cachedGameObject.SetActive(true);
		RefreshBondQuestScrollView(x);

		// The empty-list panel depends on the unfiltered total, so it shows only when the player
		// has no bond quests at all.
		if (_panelNoQuest != null) _panelNoQuest.enabled = (_bondQuestCache._bondQuestTotal == 0);
		if (_panelNoFilteredQuest != null) _panelNoFilteredQuest.enabled = false;

		switch (DataManager.localMap._tdBondQuestMode)
		{
		case LocalDataMap.TDBondQuestMode.TimeDrive:
		case LocalDataMap.TDBondQuestMode.Battle:
		case LocalDataMap.TDBondQuestMode.MainMenu:
			_statemachine.SetNextState(State.Idle);
			break;
		// Coming back from the party screen reopens party selection directly instead of the list.
		case LocalDataMap.TDBondQuestMode.SelectParty:
			_statemachine.SetNextState(State.PreBattle);
			break;
		default:
			_statemachine.SetNextState(State.Idle);
			break;
		}
	}

	void RefreshBondQuestScrollView(float localX)
	{
		// The scroll view is reset before new content is pushed, and ForceScroll runs after
		// Refresh so the offset applies to the rebuilt list.
		_bondQuestScrollView.ResetScrollViewToZero();
		// The sort index and filter flags are stored per list type, so the choices made in the
		// sort window for TimeDriveBondQuest are used here.
		int sortType = PartyManager.GetCardSortIndex(PartyManager.ListType.TimeDriveBondQuest);
		int[] filter = PartyManager.GetCardFilterFlag(PartyManager.ListType.TimeDriveBondQuest);
		_bondQuestCache.Sort(sortType, filter);

		var sortList = _bondQuestCache.GetSortedList();
		_bondQuestScrollView.Refresh(sortList);

		_bondQuestScrollView.ForceScroll(localX); // RefreshBondQuestScrollView()/ResetScrollViewToZero()/ScrollView.Refresh()
	}

	public bool IsNeedEffect()
	{
		string lastSeqName = SequenceManager.GetLastSequenceName();

		// The effect is needed only after one of these five sequences, while the saved mode is
		// still Battle, and not after a loss on a quest costing 1 AP or less.
		if (lastSeqName != "Battle" && lastSeqName != "BattleResult" && lastSeqName != "Event"
			&& lastSeqName != "Reward"
			&& lastSeqName != "EffectHeroQuestClear") return false;

		LocalDataMap localMap = DataManager.localMap;
		if (localMap._tdBondQuestMode != LocalDataMap.TDBondQuestMode.Battle) return false;

		daQuest quest = DataManager.quest;
		if (quest._lastPlayedQuestResult == MapConstants.MapBattleResult.Lose
			&& quest.lastPlayedQuest._qd.stamina <= 1) return false;

		return true;
	}

	public IEnumerator CoEffect()
	{
		LocalDataMap localMap = DataManager.localMap;
		// Resetting the mode to TimeDrive first makes IsNeedEffect return false afterwards, so the
		// effect plays once per battle.
		localMap.SetTimeDriveBondQuestMode(LocalDataMap.TDBondQuestMode.TimeDrive);

		MapConstants.MapBattleResult result = DataManager.quest._lastPlayedQuestResult;
		// Only Win and Lose start an effect; any other result ends the coroutine without one.
		if (result == MapConstants.MapBattleResult.Win)
		{
			yield return StartCoroutine(CoBattleEffect());
		}
		else if(result == MapConstants.MapBattleResult.Lose)
		{
			yield return StartCoroutine(CoEffectBattleLose());
		}
	}

	IEnumerator CoEffectBattleLose()
	{
		// After a loss, the player is offered recovery of the quest's AP cost; the screen then
		// returns to Idle.
		QuestProgressInfo qpi = DataManager.quest.lastPlayedQuest;
		int stamina = qpi._qd.stamina;

		// 敗北APリカバリ
		yield return StartCoroutine(MapUtil.CoConfirmBattleRetireCureAP(stamina));
		
		_statemachine.SetNextState(State.Idle);
	}
	
	IEnumerator CoBattleEffect()
	{
		// 条件確認
		QuestProgressInfo play = DataManager.quest.lastPlayedQuest;
		// The story counts as finished only when the next step reaches the chapter count, e.g.
		// step 1 of 3 chapters gives 2 < 3 and skips the effects.
		if (play.stepCurrent + 1 < play._qd.chapter_cnt)	//抜けたストーリーを完走したか
		{
			_statemachine.SetNextState(State.Idle);
			yield break;
		}

		// 演出 (通常報酬は報酬画面で表示)
		QDAppendSkill appSkill = play._qd.append_skill;
		// The ability effect plays only when the skill's index lies inside the hero's ability
		// array; otherwise the created effect object is left in place and not played.
		if (appSkill != null)
		{
			TDEffectRevenantNewAbility effect = WidgetUtil.Create<TDEffectRevenantNewAbility>("2D_WC/Prefab/Map/TimeDrive/Panel_Map_Get_RevAbility", this.cachedGameObject);
			if(effect != null)
			{
				heroCharaParameter heroParam = DataManager.hero.get(appSkill.cid);
				if (heroParam != null && heroParam.ability_id != null && 0 <= appSkill.idx && appSkill.idx < heroParam.ability_id.Length )
				{
					int abilityID = heroParam.ability_id[appSkill.idx];
					abilityParameter param = DataManager.ability.GetAbility(abilityID);

					effect.RefreshAndPlay(param, appSkill.cid);
					while (!effect.IsDone())
					{
						yield return null;
			        }

					WcUtil.SafeDestroyGameObject<TDEffectRevenantNewAbility>(ref effect);
				}
			}
		}
		
		// The treasure box animation and then the item panel are each awaited and destroyed before
		// the next one starts, both at depth 50.
		ItemDetail reward = DataManager.quest._lastCompletedReward;
		if (reward != null)
		{
			ItemTreasureBox treasurebox = ItemTreasureBox.Create(cachedGameObject);
			treasurebox.SetDepth(50);
			treasurebox.Initialize(reward, true, true, false);
			while (!treasurebox.IsAnimationEnd()) { yield return null; }
			WcUtil.SafeDestroyGameObject<ItemTreasureBox>(ref treasurebox);
		}

		if (reward != null)
		{
			PanelGetItem getItem = PanelGetItem.Create(cachedGameObject);
			getItem.SetDepth(50);
			getItem.Refresh(reward, PanelGetItem.MsgType.HeroQuest, false);
			getItem.PlayEffect();
			while (!getItem.IsEffectEnd()) { yield return null; }
			WcUtil.SafeDestroyGameObject<PanelGetItem>(ref getItem);
		}
	}
	
	public void Visible(bool b)
	{
		_goSortBtn.SetActive(b);
		EnableChildren(b);
	}
	public void Enter()
	{
		// Clears any pending re-sort from an earlier visit so Idle does not refresh until the sort
		// window reports a change.
		_needRefreshSort = false;
		Visible(true);
		Init();

		// Turns the shared scroll counter off while this screen is shown.
		TimeDriveCommonInterface.SetActiveScrollCounter(false);
	}

	public void Exit()
	{
		Visible(false);
	}

	void EnableChildren(bool b)
	{
		// Toggles only the children captured in Awake; entries that are null or were added later
		// are not touched.
		if (_goChildren != null)
		{
			for(var i = 0; i < _goChildren.Length; i++)
			{
				var go = _goChildren[i];
				if(go != null)
				{
					go.SetActive(b);
				}
			}
		}
	}

	void Awake()
	{
		Transform xform = this.transform;
		// Child objects are captured once here, before the confirm, sort and effect widgets are
		// created under this object.
		_goChildren = new GameObject[xform.childCount];
		for(int i = 0; i < xform.childCount; i++)
		{
			_goChildren[i] = xform.GetChild(i).gameObject;
		}

		// Clicks on list elements go to OnClickBondQuestElem, which only raises a flag for
		// ST_Idle.
		TDBondQuestScrollView.InitDesc d = new TDBondQuestScrollView.InitDesc();
		d._onClickElem = this.OnClickBondQuestElem;
		_bondQuestScrollView.Init(d);

		// LackofAP has no exit handler, and BattleResult has no update; the To... states are not
		// registered.
		_statemachine = new StateMachine<State>(State.Idle, "SeqSubTDBondQuest");
		_statemachine.Add(State.Idle, this.ST_Idle_Enter, this.ST_Idle, this.ST_Idle_Exit);
		_statemachine.Add(State.Confirm, this.ST_Confirm_Enter, this.ST_Confirm, this.ST_Confirm_Exit);
		_statemachine.Add(State.Detail, ST_Detail_Enter,ST_Detail, this.ST_Detail_Exit);
		_statemachine.Add(State.Sort, ST_Sort_Enter,ST_Sort, this.ST_Sort_Exit);
		_statemachine.Add(State.LackofAP, ST_LackofAP_Enter, ST_LackofAP);
		_statemachine.Add(State.PreBattle, ST_PreBattle_Enter, ST_PreBattle, ST_PreBattle_Exit);
		_statemachine.Add(State.BattleResult, ST_BattleResult_Enter, null, ST_BattleResult_Exit);
	}
	
	public void UpdateOutside()
	{
		// The state machine advances only when the owner calls this.
		_statemachine.Update();
	}

	void ResetFlg()
	{
		// Called on entering each state so that clicks made in the previous state do not trigger
		// transitions in the new one.
		_subState = 0;
		_onClickBondQuestElem = false;
		_onClickSort = false;
		_onCloseSortWindow = false;
	}

	#region ST_Idle
	void ST_Idle_Enter()
	{
		ResetFlg();
		TimeDriveCommonInterface.SetActiveUIAll(true);
		_bondQuestScrollView.cachedGameObject.SetActive(true);
		// The list is re-sorted only after the sort window closed with a change, and it then
		// scrolls back to offset 0.
		if (_needRefreshSort)
		{
			_needRefreshSort = false;
			RefreshBondQuestScrollView(0f);
		}

		_bondQuestScrollView.ResetFlg();	// ST_Confirm等から戻ってきた時の遷移停止フラグリセット
		// Shows the filtered-empty panel only when quests exist but the current filter leaves
		// none.
		if (_panelNoFilteredQuest != null) _panelNoFilteredQuest.enabled = (_bondQuestCache._bondQuestTotal >= 1) && (_bondQuestCache._filteredBondQuestTotal == 0);

		// Entering Idle ends the screen transition in progress, such as the fade used on entry.
		SequenceManager.FinishTransition();
	}
	void ST_Idle_Exit()
	{
		// The scroll offset is saved on every exit from Idle; Init restores it only in Battle or
		// SelectParty mode.
		s_localXWhenSelect = _bondQuestScrollView.GetCurrentScrollViewLocalX();
	}

	void ST_Idle()
	{
		// An element click takes priority over the sort button within the same frame.
		if (_onClickBondQuestElem)
		{
			_statemachine.SetNextStateImmediate(State.Confirm);
			return;
		}
		if (_onClickSort)
		{
			_statemachine.SetNextStateImmediate(State.Sort);
			return;
		}
	}
	#endregion

	#region ST_Confirm
	void ST_Confirm_Enter()
	{
		ResetFlg();
		TimeDriveCommonInterface.SetActiveUIAll(true);
		_bondQuestScrollView.cachedGameObject.SetActive(true);

		_bondQuestConfirm = WidgetUtil.Create<TDBondQuestConfirm>("2D_WC/Prefab/Map/TimeDrive/TDBondQuestConfirm", gameObject);
		// The selected quest's AP cost is kept for the AP check and the LackofAP state, and its
		// digest is handed to the party selection sub-sequence before PreBattle starts.
		QuestProgressInfo info = DataManager.quest.getDigestProgress(_selectedBondQuestinfo._qid);
		_selectedBondQuestNeedAP = info._qd.stamina;
		SeqSubMapSelectHelperAndParty.SetSelectedQuestDigest(info);
		_bondQuestConfirm.Refresh(_selectedBondQuestinfo._heroParam, info);
	}

	void ST_Confirm_Exit()
	{
		if(_bondQuestConfirm != null)
		{
			NGUITools.Destroy(_bondQuestConfirm.cachedGameObject);
			_bondQuestConfirm = null;
		}
	}
	
	void ST_Confirm()
	{
		// Once a choice is made, _subState stays non-zero, so later frames ignore input while the
		// fade runs.
		if (_subState != 0) return;

		if (_bondQuestConfirm.IsClickExit() || _bondQuestConfirm.IsClickNo() || SequenceManager.IsAndroidBack())
		{
			_subState++;
			// Consumes the Android back press so that no other handler acts on it.
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}

		if (_bondQuestConfirm.IsClickYes())
		{
			_subState++;
			
			bool canPlay = MapUtil.CanPlayQuest(_selectedBondQuestNeedAP);
			if (canPlay)
			{
				// On Yes, the move to PreBattle waits for the black fade to finish, so the state
				// stays Confirm during the fade.
				SequenceManager.StartTransition(TransitionType.FadeWait, () =>
				{
					_statemachine.SetNextState(State.PreBattle);
				}, FaderType.Black);
			}
			else
			{
				// Lacking AP moves straight to the validation state, which may still continue to
				// PreBattle.
				_statemachine.SetNextStateImmediate(State.LackofAP);
			}
			return;
		}
		
		// Opening the detail view does not raise _subState, so Confirm accepts input again when
		// Detail returns to it.
		if (_bondQuestConfirm.IsClickDetail())
		{
			_statemachine.SetNextStateImmediate(State.Detail);
			return;
		}
	}
	#endregion

	#region ST_Detail
	void ST_Detail_Enter()
	{
		ResetFlg();
		// The common UI and the list are hidden while the detail view covers the screen; entering
		// Idle or Confirm shows them again.
		TimeDriveCommonInterface.SetActiveUIAll(false);
		_bondQuestScrollView.cachedGameObject.SetActive(false);

		int qid = _selectedBondQuestinfo._qid;
		QuestDigest digest = DataManager.quest.findDigest(qid);
		QuestCurrent current = DataManager.quest.findCurrent(qid);

		SeqSubMapQuestDetail.InitDesc d = new SeqSubMapQuestDetail.InitDesc();
		d._goParent = this.cachedGameObject;
		d._visibleUICallback = this.VisibleUIWhenRecommendWindow;
		d._reqChangeSeqCallback = _reqChangeSeqCallback;
		
		// A new detail sub-sequence is built on every entry; its exit drops the reference.
		_seqsubQuestDetail = new SeqSubMapQuestDetail(d);
		_seqsubQuestDetail.RefreshAndBringin(digest, current);
	}

	/// <summary>
	/// The detail view's recommendation window toggles the first two map UI groups together and
	/// keeps the third one hidden.
	/// </summary>
	void VisibleUIWhenRecommendWindow(bool b)
	{
		MapCommonInterface.VisibleUI(b, b, false);
	}
	
	void ST_Detail_Exit()
	{
		_seqsubQuestDetail = null;
	}
	
	void ST_Detail()
	{
		_seqsubQuestDetail.UpdateOutside();
		// A request for another scene is checked before IsDone, so it wins when both are true.
		if (_seqsubQuestDetail.DidRequestOtherScene())
		{
			_statemachine.SetNextStateImmediate(State.ToOther);
			return;
		}
		if (_seqsubQuestDetail.IsDone())
		{
			_statemachine.SetNextStateImmediate(State.Confirm);
			return;
		}
	}
	#endregion

	#region ST_Sort
	void ST_Sort_Enter()
	{
		ResetFlg();
		
		// The window is created under this object, and ST_Sort waits for CloseCardSortPanelCB to
		// raise _onCloseSortWindow.
		_sortWindow = WidgetUtil.Create<PanelSortCard>(kResPathSort, gameObject);
		_sortWindow.Initialize(gameObject);
		_sortWindow.SetInfo(PartyManager.ListType.TimeDriveBondQuest);
	}
	void ST_Sort_Exit()
	{
		if(_sortWindow != null)
		{
			Object.Destroy(_sortWindow.gameObject);
			_sortWindow = null;
		}
	}
	void ST_Sort()
	{
		if (_onCloseSortWindow)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}
	#endregion

	void ST_LackofAP_Enter()
	{
		ResetFlg();

		// The validation component is added on first use and reused on later entries.
		if (_seqsubAPCheck == null) _seqsubAPCheck = gameObject.AddComponent<SeqSubMapQuestValidation>();
		_seqsubAPCheck.ProcEnter(_selectedBondQuestNeedAP, _reqChangeSeqCallback, _reqTransitionCallback);
	}

	void ST_LackofAP()
	{
		// After IsEnd has sent the state to PreBattle, _subState blocks further updates of the
		// validation.
		if (_subState != 0) return;

		_seqsubAPCheck.UpdateOutside();

		if (_seqsubAPCheck.IsCancel())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if (_seqsubAPCheck.IsEnd())
		{
			_subState++;
			_statemachine.SetNextStateImmediate(State.PreBattle);
		}

	}

	void ST_PreBattle_Enter()
	{
		ResetFlg();
		TimeDriveCommonInterface.SetActiveUIAll(false);
		_bondQuestScrollView.cachedGameObject.SetActive(false);

		// The party selection component is created and initialised once, then re-entered on each
		// visit.
		if (_seqsubPreBattle == null)
		{
			SeqSubMapSelectHelperAndParty.InitDesc d = new SeqSubMapSelectHelperAndParty.InitDesc();
			d._goNull = this.gameObject;
			_seqsubPreBattle = gameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
			_seqsubPreBattle.Init(d);
		}

		_seqsubPreBattle.ProcEnter(false);
	}

	void ST_PreBattle_Exit()
	{
		// Restores the common UI and the user info panel hidden during party selection before its
		// own exit runs.
		TimeDriveCommonInterface.SetActiveUIAll(true);
		WidgetUtil.SafeSetActive(MapCommonInterface._panelUserInfo, true);
		_seqsubPreBattle.ProcExit();
	}

	void ST_PreBattle()
	{
		//パーティ選択。シーケンスクエストメニュー内でパーティを編成する際に利用
		_seqsubPreBattle.UpdateOutside();
		// Backing out returns to the list; the local map mode stays as it was.
		bool bBack = _seqsubPreBattle.IsExit();
		if (bBack)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
		if (_seqsubPreBattle.IsPartyDecide())
		{
			// Saving the Battle mode makes the next Init restore the scroll offset and lets
			// IsNeedEffect play the result effect.
			DataManager.localMap.SetTimeDriveBondQuestMode(LocalDataMap.TDBondQuestMode.Battle);
			_statemachine.SetNextStateImmediate(State.ToBondQuest);
			return;
		}
		if (_seqsubPreBattle.IsPartyConfig())
		{
			// Saving SelectParty makes Init reopen PreBattle when the player returns from the
			// party screen.
			DataManager.localMap.SetTimeDriveBondQuestMode(LocalDataMap.TDBondQuestMode.SelectParty);
			_statemachine.SetNextStateImmediate(State.ToParty);
			return;
		}
	}

	void ST_BattleResult_Enter()
	{
		ResetFlg();

		// Plays the completion effects without waiting here; leaving this state clears the saved
		// bond quest data from the local map.
		StartCoroutine(CoBattleEffect());
	}

	void ST_BattleResult_Exit()
	{
		DataManager.localMap.ClearTimeDriveBondQuest();
	}

	void OnClickBondQuestElem(DispTDBondQuestInfo info)
	{
		// The flag is read in ST_Idle; the info is used by Confirm and Detail to find the quest.
		_onClickBondQuestElem = true;
		_selectedBondQuestinfo = info;
	}
	
	void CloseCardSortPanelCB(bool change)
	{
		// The change flag decides whether ST_Idle_Enter re-sorts the list with the newly saved
		// settings.
		_onCloseSortWindow = true;
		_needRefreshSort = change;
	}

	public void OnClickSort()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		// ST_Idle reads this flag on its next update and opens the sort window.
		_onClickSort = true;
	}
}
