/*
 * Runs the subjugation event screen as a state machine. CoInit fetches the subjugation list and
 * picks the SubjugationSetting to show from the local map data. It then refreshes the detail panel
 * and the difficulty list and chooses a starting state. UpdateOutside ticks the machine each
 * frame. UI callbacks only raise flags, which the per-state update methods read to move between
 * Idle, Detail, LackofAP and PreBattle. The Goto* states have no handlers; they act as results
 * that IsClickHome/IsClickBack report and that OnChangeScene turns into the mode stored for the
 * next visit.
 */
using System;
using System.Collections;
using UnityEngine;

public class SeqSubjugation : _BaseSeqSubMap
{
	public const string kResPath = "2D_WC/Prefab/Map/Subjugation/Panel_Subjugation";

	[SerializeField]
	private RaidDifficultScrollView _difficultScrollView;

	[SerializeField]
	private SubjugationDetail _subjugationDetail;

	[SerializeField]
	private GameObject _goBackRoot;

	/// <summary>
	/// Objects toggled together by SetActiveImpl; hidden in pre-battle and Empty, shown again when
	/// pre-battle exits. Null entries are skipped.
	/// </summary>
	[SerializeField]
	private GameObject[] _goNullArr;

    private PanelWebDialog _webDialog;

    /// <summary>
    /// Set by OnClickDifficult or OnClickDetail before their flag is read; the Detail and LackofAP
    /// enter handlers read it, so they rely on one of those clicks having happened.
    /// </summary>
    private EventEnesetInfo _selectedEneset;

    /// <summary>
    /// The event currently shown. While it is null, OnChangeScene leaves the stored mode untouched.
    /// </summary>
    private SubjugationSetting _curSubjuSetting;

	private UnityEngine.Object _goTimeDriveBG;

	/// <summary>
	/// 0 while the current state still reacts to input; raised once a fade transition is started so
	/// later frames don't start it again. Cleared by ResetFlg on each state entry.
	/// </summary>
	private int _subState;

	/// <summary>
	/// Click flags set by the UI callbacks and consumed by ST_Idle; clicks made in other states
	/// stay set only until the next ResetFlg.
	/// </summary>
	private bool _onClickInfo;

	private bool _onClickBack;

	private bool _onClickDifficult;

	private bool _onClickDetail;

	private StateMachine<SeqSubjugation.State> _statemachine;

	private SeqSubMapQuestDetail _seqsubQuestDetail;

	private SeqSubMapQuestValidation _seqsubAPCheck;

	private SeqSubMapSelectHelperAndParty _seqsubPreBattle;

	public override _BaseSeqSubMap.Type _type
	{
		get
		{
			return _BaseSeqSubMap.Type.Subjugation;
		}
	}

	public override void Initialize(Action callback)
	{
		StartCoroutine(CoInit(callback));
	}

	/// <summary>
	/// Every exit path calls callback, so the caller is never left waiting even when the screen
	/// ends in Empty or ConfirmEventEnd.
	/// </summary>
	private IEnumerator CoInit(Action callback)
	{
		Sound.BGM.Play("BGM_EVENT_field", 0f);
		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.Subjugation);
		bool bDone = false;
		bool bError = false;
		// The this == null test uses Unity's destroyed-object comparison, so a reply arriving
		// after the screen is gone changes nothing.
		DataManager.accessor.GetSubjugationList(delegate(DP_RESULT result)
		{
			if (this == null)
			{
				return;
			}
			if (result == DP_RESULT.OK)
			{
				bDone = true;
			}
			else
			{
				bError = true;
			}
		});
		// Polls once per frame until the server callback sets one of the two flags.
		while (!bDone && !bError)
		{
			yield return null;
		}
		if (bError)
		{
			// On any server failure a generic error is shown and the screen parks in Empty, where
			// only the home button works.
			SystemWindow.SetErrorWindow(null, Message.Get(Message.Error.Unknown), "OK", null);
			_statemachine.SetNextState(SeqSubjugation.State.Empty);
			callback();
			yield break;
		}
		LocalDataMap localMap = DataManager.localMap;
		// EventDisp reuses the setting shown last time; EventID looks the selected event up and
		// may end the screen early; any other value goes straight to Empty.
		LocalDataMap.EventUseParam useType = localMap._eventUseParam;
		_curSubjuSetting = null;
		if (useType == LocalDataMap.EventUseParam.EventDisp)
		{
			_curSubjuSetting = localMap._oldDispSubjuSetting;
		}
		else if (useType == LocalDataMap.EventUseParam.EventID)
		{
			SeqSubjugation.RetCodeDisp retCode = InitFindDispInfo(out _curSubjuSetting, localMap._selectedEventID);
			if (retCode == SeqSubjugation.RetCodeDisp.ErrEventFinished)
			{
				_statemachine.SetNextState(SeqSubjugation.State.ConfirmEventEnd);
				callback();
				yield break;
			}
			if (retCode == SeqSubjugation.RetCodeDisp.ErrUnknown)
			{
				_statemachine.SetNextState(SeqSubjugation.State.Empty);
				callback();
				yield break;
			}
		}
		else
		{
			_statemachine.SetNextState(SeqSubjugation.State.Empty);
			callback();
			yield break;
		}
		// The EventDisp path can hand back a null stored setting, which also ends in Empty.
		if (_curSubjuSetting == null)
		{
			_statemachine.SetNextState(SeqSubjugation.State.Empty);
			callback();
			yield break;
		}
		RefreshUI(_curSubjuSetting);
		// SelectParty (stored by OnChangeScene when leaving for the Party screen) resumes directly
		// in pre-battle; every other mode goes through the no-event and guide checks of
		// SetNextStateToIdle.
		switch (DataManager.localMap._subjuMode)
		{
		case LocalDataMap.SubjuMode.HomeBanner:
		case LocalDataMap.SubjuMode.TimeDrive:
		case LocalDataMap.SubjuMode.MainMenu:
			SetNextStateToIdle();
			break;
		case LocalDataMap.SubjuMode.SelectParty:
			SetupUIToPreBattle();
			_statemachine.SetNextState(SeqSubjugation.State.PreBattle);
			break;
		case LocalDataMap.SubjuMode.Battle:
			SetNextStateToIdle();
			break;
		default:
			SetNextStateToIdle();
			break;
		}
		callback();
		yield break;
	}

	/// <summary>
	/// Returns ErrUnknown when the ID has no setting, and ErrEventFinished when it exists but is
	/// not holding (setting is still assigned then); otherwise Success.
	/// </summary>
	private SeqSubjugation.RetCodeDisp InitFindDispInfo(out SubjugationSetting setting, int subjuID)
	{
		setting = DataManager.subjugation.FindSetting(subjuID);
		if (setting == null)
		{
			return SeqSubjugation.RetCodeDisp.ErrUnknown;
		}
		if (!setting.IsHolding())
		{
			return SeqSubjugation.RetCodeDisp.ErrEventFinished;
		}
		return SeqSubjugation.RetCodeDisp.Success;
	}

	/// <summary>
	/// True only when returning from Battle, BattleResult or Reward with the mode set to Battle.
	/// After a loss it is false when the quest cost is at most 1. Example: a lost quest with
	/// stamina 1 gives false; with stamina 10 it gives true.
	/// </summary>
	public override bool IsNeedEffect()
	{
		string lastSequenceName = SequenceManager.GetLastSequenceName();
		if (lastSequenceName != "Battle" && lastSequenceName != "BattleResult" && lastSequenceName != "Reward")
		{
			return false;
		}
		if (DataManager.localMap._subjuMode != LocalDataMap.SubjuMode.Battle)
		{
			return false;
		}
		daSubjugation subjugation = DataManager.subjugation;
		if (subjugation._lastPlayedSubjugationResult == MapConstants.MapBattleResult.Lose)
		{
			EventEnesetInfo lastPlayedEnesetInfo = subjugation.GetLastPlayedEnesetInfo();
			if (lastPlayedEnesetInfo != null)
			{
				if (lastPlayedEnesetInfo.stamina <= 1)
				{
					return false;
				}
			}
		}
		return true;
	}

	public override void InitialEffect(Action callback)
	{
		StartCoroutine(CoEffect(callback));
	}

	/// <summary>
	/// A None result runs the reward and rank-up effect, Lose runs the retire/AP prompt, and any
	/// other result goes straight to the callback.
	/// </summary>
	private IEnumerator CoEffect(Action callback)
	{
		MapConstants.MapBattleResult result = DataManager.subjugation._lastPlayedSubjugationResult;
		if (result != MapConstants.MapBattleResult.None)
		{
			if (result == MapConstants.MapBattleResult.Lose)
			{
				yield return StartCoroutine(CoEffectBattleLose());
			}
		}
		else
		{
			yield return StartCoroutine(CoEffectResult());
		}
		callback();
		yield break;
	}

	/// <summary>
	/// GotoHome is reached from ST_Idle, ST_Detail and ST_Empty when the shared home button was
	/// clicked.
	/// </summary>
	public bool IsClickHome()
	{
		return _statemachine.CurrentState == SeqSubjugation.State.GotoHome;
	}

	public bool IsClickBack()
	{
		return _statemachine.CurrentState == SeqSubjugation.State.GotoBack;
	}

	private void EnableExitBtn(bool b)
	{
		if (_goBackRoot != null)
		{
			_goBackRoot.SetActive(b);
		}
	}

	private void SetActiveImpl(bool b)
	{
		if (_goNullArr == null)
		{
			return;
		}
		GameObject[] goNullArr = _goNullArr;
		for (int i = 0; i < goNullArr.Length; i++)
		{
			GameObject goNull = goNullArr[i];
			if (!(goNull == null))
			{
				goNull.SetActive(b);
			}
		}
	}

	/// <summary>
	/// The state changes only when the one-button window is closed, not when it opens.
	/// </summary>
	private void ShowInfoWindow(string sz, SeqSubjugation.State nextState)
	{
		InfoWindow.Show(delegate(bool ret)
		{
			_statemachine.SetNextState(nextState);
		}, PanelCommonDialog.TitleType.None, null, sz, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	/// <summary>
	/// Registers every handled state before Start or Initialize can set states. The time-drive
	/// effect created here is destroyed in OnDestroy.
	/// </summary>
	private void Awake()
	{
		_goTimeDriveBG = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_sys_time_drive_select");
		_statemachine = new StateMachine<SeqSubjugation.State>(SeqSubjugation.State.None, "SeqSubjugation");
		_statemachine.Add(SeqSubjugation.State.FirstDesc, new Action(ST_FirstDesc_Enter));
		_statemachine.Add(SeqSubjugation.State.Idle, new Action(ST_Idle_Enter), new Action(ST_Idle), new Action(ST_Idle_Exit));
		_statemachine.Add(SeqSubjugation.State.Detail, new Action(ST_Detail_Enter), new Action(ST_Detail), new Action(ST_Detail_Exit));
		_statemachine.Add(SeqSubjugation.State.LackofAP, new Action(ST_LackofAP_Enter), new Action(ST_LackofAP));
		_statemachine.Add(SeqSubjugation.State.PreBattle, new Action(ST_PreBattle_Enter), new Action(ST_PreBattle), new Action(ST_PreBattle_Exit));
		_statemachine.Add(SeqSubjugation.State.WebView, new Action(ST_WebView_Enter));
		_statemachine.Add(SeqSubjugation.State.ConfirmEventEnd, new Action(ST_ConfirmEventEnd_Enter));
		_statemachine.Add(SeqSubjugation.State.ConfirmNoEvent, new Action(ST_ConfirmNoEvent_Enter));
		_statemachine.Add(SeqSubjugation.State.Empty, new Action(ST_Empty_Enter), new Action(ST_Empty));
	}

	/// <summary>
	/// Subscribes to sequence changes so the mode to resume in is recorded before this screen is
	/// left; OnDestroy removes the handler.
	/// </summary>
	private void Start()
	{
		SequenceManager._onChangeSequence += OnChangeScene;
		RaidDifficultScrollView.InitDesc arg = new RaidDifficultScrollView.InitDesc();
		arg._eventMode = EventDifficultElemSwitch.Mode.Subjugation;
		arg._onClickElem = new Action<EventEnesetInfo>(OnClickDifficult);
		arg._onClickDetail = new Action<EventEnesetInfo>(OnClickDetail);
		_difficultScrollView.Init(arg);
	}

	private void OnDestroy()
	{
		SequenceManager._onChangeSequence -= OnChangeScene;
		WcUtil.SafeDestroy<UnityEngine.Object>(ref _goTimeDriveBG);
		if (_seqsubQuestDetail != null)
		{
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// Records where to resume on return. Party is recorded only when leaving through GotoParty
	/// (resume in pre-battle). Event or Battle records Battle, which IsNeedEffect requires.
	/// Anything else records MainMenu.
	/// </summary>
	private void OnChangeScene(string next, string prev)
	{
		if (_curSubjuSetting == null)
		{
			return;
		}
		if (next == "Party" && _statemachine.CurrentState == SeqSubjugation.State.GotoParty)
		{
			DataManager.localMap.SetSubjudationMode(LocalDataMap.SubjuMode.SelectParty, _curSubjuSetting);
		}
		else if (next == "Event" || next == "Battle")
		{
			DataManager.localMap.SetSubjudationMode(LocalDataMap.SubjuMode.Battle, _curSubjuSetting);
		}
		else
		{
			DataManager.localMap.SetSubjudationMode(LocalDataMap.SubjuMode.MainMenu, _curSubjuSetting);
		}
	}

	public override void UpdateOutside()
	{
		_statemachine.Update();
	}

	/// <summary>
	/// Called by every registered enter handler, so flags and _subState never carry from one state
	/// into the next.
	/// </summary>
	private void ResetFlg()
	{
		_subState = 0;
		_onClickInfo = false;
		_onClickBack = false;
		_onClickDifficult = false;
		_onClickDetail = false;
	}

	/// <summary>
	/// Checked in this order: no active event at all gives ConfirmNoEvent, an unread guide gives
	/// FirstDesc, and otherwise Idle.
	/// </summary>
	private void SetNextStateToIdle()
	{
		if (!DataManager.subjugation.IsAnyActiveSubjuSetting())
		{
			_statemachine.SetNextState(SeqSubjugation.State.ConfirmNoEvent);
		}
		else if (IsNeedFirstDesc(_curSubjuSetting))
		{
			_statemachine.SetNextState(SeqSubjugation.State.FirstDesc);
		}
		else
		{
			_statemachine.SetNextState(SeqSubjugation.State.Idle);
		}
	}

	/// <summary>
	/// Battle and SelectParty reuse the last displayed setting. Otherwise the lookup uses server
	/// time: by the selected event ID, or the active raid setting when the ID is 0. CoEffectResult
	/// passes None, so it always does the lookup.
	/// </summary>
	private SubjugationSetting FindDispInfo(LocalDataMap.SubjuMode mode)
	{
		LocalDataMap localMap = DataManager.localMap;
		if (mode == LocalDataMap.SubjuMode.Battle || mode == LocalDataMap.SubjuMode.SelectParty)
		{
			SubjugationSetting oldDispSubjuSetting = localMap._oldDispSubjuSetting;
			return oldDispSubjuSetting;
		}
		SubjugationSetting subjugationSetting = null;
		int selectedEventID = DataManager.localMap._selectedEventID;
		int serverTime = DataManager.getServerTime();
		if (selectedEventID != 0)
		{
			subjugationSetting = DataManager.subjugation.FindActiveSubjuSetting(selectedEventID, serverTime);
		}
		else
		{
			subjugationSetting = DataManager.subjugation.FindActiveRaidSetting(serverTime);
		}
		if (subjugationSetting == null)
		{
			return null;
		}
		return subjugationSetting;
	}

	private void RefreshUI(SubjugationSetting setting)
	{
		if (setting == null)
		{
			return;
		}
		if (_subjugationDetail != null)
		{
			_subjugationDetail.Refresh(setting);
		}
		if (_difficultScrollView != null)
		{
			// Only the setting's eneset list and clear type feed the difficulty list; the other
			// arguments are fixed for this screen.
			_difficultScrollView.Refresh(setting.eneset_list, setting.clear_type, MapType.Subjugation, false, true, true);
		}
	}

	private bool IsNeedFirstDesc(SubjugationSetting setting)
	{
		// Exp settings need the chip guide and Money settings need the money guide, each only
		// while its client flag is unset.
		return IsNeedFirstDescSubjuChip(setting) || IsNeedFirstDescSubjuMoney(setting);
	}

	private bool IsNeedFirstDescSubjuMoney(SubjugationSetting setting)
	{
		return setting != null && setting.sub_type == SubjugationSetting.SubType.Money && !(DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_EVENTMONEY_GUIDE));
	}

	private bool IsNeedFirstDescSubjuChip(SubjugationSetting setting)
	{
		return setting != null && setting.sub_type == SubjugationSetting.SubType.Exp && !(DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_EVENTCHIP_GUIDE));
	}

	/// <summary>
	/// Mirrors IsNeedFirstDesc with the chip guide checked first; SetNextStateToIdle enters this
	/// state only when one of the two applies.
	/// </summary>
	private void ST_FirstDesc_Enter()
	{
		ResetFlg();
		SubjugationSetting curSubjuSetting = _curSubjuSetting;
		if (IsNeedFirstDescSubjuChip(curSubjuSetting))
		{
			StartCoroutine(CoFirstDesc(eFirstDescID.EVENT_CHIP_GUIDE));
		}
		else if (IsNeedFirstDescSubjuMoney(curSubjuSetting))
		{
			StartCoroutine(CoFirstDesc(eFirstDescID.EVENT_MONEY_GUIDE));
		}
	}

	/// <summary>
	/// Waits until the guide is closed, then moves to Idle.
	/// </summary>
	private IEnumerator CoFirstDesc(eFirstDescID e)
	{
		bool bDone = false;
		FirstDesc.ShowFirstDesc(delegate
		{
			if (this == null)
			{
				return;
			}
			bDone = true;
		}, e, null, true);
		while (!bDone)
		{
			yield return null;
		}
		_statemachine.SetNextState(SeqSubjugation.State.Idle);
		yield break;
	}

	private void ST_EffectResult_Enter()
	{
		ResetFlg();
		StartCoroutine(CoEffectResult());
	}

	/// <summary>
	/// Prompts with the lost quest's stamina and returns to Idle afterwards; with no quest info it
	/// goes to Idle at once.
	/// </summary>
	private IEnumerator CoEffectBattleLose()
	{
		EventEnesetInfo enesetInfo = DataManager.subjugation.GetLastPlayedEnesetInfo();
		if (enesetInfo == null)
		{
			_statemachine.SetNextState(SeqSubjugation.State.Idle);
			yield break;
		}
		int stamina = enesetInfo.stamina;
		yield return StartCoroutine(MapUtil.CoConfirmBattleRetireCureAP(stamina));
		_statemachine.SetNextState(SeqSubjugation.State.Idle);
		yield break;
	}

	/// <summary>
	/// Finds the eneset of the last played difficulty in the previously shown setting. If the
	/// earned rank beats its stored rank, a rank-up plays on that row. If a quest reward was
	/// earned, the treasure box opens and then the get-item panel plays. Finally it returns to Idle
	/// with fresh data, or ends the event.
	/// </summary>
	private IEnumerator CoEffectResult()
	{
		SequenceManager.FinishTransition();
		SubjugationSetting oldDiInfo = DataManager.localMap._oldDispSubjuSetting;
		int lastPlayedDifficulty = DataManager.subjugation._lastPlayedSubjugationDifficulty;
		EventEnesetInfo[] oldEnesetArr = oldDiInfo.eneset_list;
		EventEnesetInfo oldEnesetInfo = null;
		foreach (EventEnesetInfo eneset in oldEnesetArr)
		{
			if (eneset != null)
			{
				if (eneset.difficulty == lastPlayedDifficulty)
				{
					oldEnesetInfo = eneset;
					break;
				}
			}
		}
		daBattleEarning earning = DataManager.battle.earning;
		QuestCurrent.Rank curResultRank = earning.resultRank;
		// Ranks are compared by their enum order.
		if (curResultRank > oldEnesetInfo.result_rank)
		{
			int selectedIdx = DataManager.subjugation.FindLastPlayedEnesetInfoIdx();
			if (selectedIdx >= 0)
			{
				yield return StartCoroutine(CoEffectFreeRankup(selectedIdx, curResultRank));
			}
		}
		ItemDetail compReward = DataManager.battle.earning.quest_reward;
		if (compReward != null)
		{
			ItemTreasureBox treasurebox = ItemTreasureBox.Create(cachedGameObject);
			treasurebox.SetDepth(50);
			// A separate item is built so the box graphic comes from the eneset's reward data
			// while id, type and value come from the earned reward.
			ItemDetail dummyItem = new ItemDetail();
			dummyItem.id = compReward.id;
			dummyItem.treasure = oldEnesetInfo.reward_data.box;
			dummyItem.type = compReward.type;
			dummyItem.val = compReward.val;
			treasurebox.Initialize(dummyItem, true, true, false);
			while (!treasurebox.IsAnimationEnd())
			{
				yield return null;
			}
			WcUtil.SafeDestroyGameObject<ItemTreasureBox>(ref treasurebox);
			PanelGetItem efGetItem = PanelGetItem.Create(gameObject);
			efGetItem.SetDepth(50);
			efGetItem.Refresh(compReward, PanelGetItem.MsgType.Subjugation, false);
			efGetItem.PlayEffect();
			while (!efGetItem.IsEffectEnd())
			{
				yield return null;
			}
			WcUtil.SafeDestroyGameObject<PanelGetItem>(ref efGetItem);
		}
		// While the event still holds, the setting is looked up again so the list shows the new
		// results; otherwise the player is told the event ended.
		if (_curSubjuSetting.IsHolding(DataManager.getServerTime()))
		{
			_curSubjuSetting = FindDispInfo(LocalDataMap.SubjuMode.None);
			RefreshUI(_curSubjuSetting);
			_statemachine.SetNextState(SeqSubjugation.State.Idle);
		}
		else
		{
			_statemachine.SetNextState(SeqSubjugation.State.ConfirmEventEnd);
		}
		yield break;
	}

	/// <summary>
	/// The row's rank is set only after the effect is done and destroyed, so the new rank appears
	/// when the animation ends.
	/// </summary>
	private IEnumerator CoEffectFreeRankup(int selectedIdx, QuestCurrent.Rank curRank)
	{
		RaidDifficultScrollView questScrollView = _difficultScrollView;
		questScrollView.PlayEffectRankup(selectedIdx, curRank);
		while (!questScrollView.IsDoneEffectRankup(selectedIdx))
		{
			yield return null;
		}
		questScrollView.DestroyEffectRankup();
		questScrollView.SetResultRank(selectedIdx, curRank);
		yield break;
	}

	/// <summary>
	/// Buttons are enabled only while Idle; ST_Idle_Exit disables the list again so it can't be
	/// clicked in other states.
	/// </summary>
	private void ST_Idle_Enter()
	{
		ResetFlg();
		EnableExitBtn(true);
		SequenceManager.FinishTransition();
		if (_difficultScrollView != null)
		{
			_difficultScrollView.EnableBtnAll(true);
		}
	}

	private void ST_Idle_Exit()
	{
		if (_difficultScrollView != null)
		{
			_difficultScrollView.EnableBtnAll(false);
		}
	}

	/// <summary>
	/// Handles one input per frame in priority order: home, back (including the Android back key),
	/// detail, difficulty, info.
	/// </summary>
	private void ST_Idle()
	{
		if (_subState != 0)
		{
			return;
		}
		if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoHome);
			return;
		}
		if (_onClickBack || SequenceManager.IsAndroidBack(false))
		{
			// Stores the time-drive event mode before leaving through GotoBack.
			DataManager.localMap.SetTimeDriveEventMode(DispTDEventInfo.EventType.Subjugation);
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoBack);
			return;
		}
		if (_onClickDetail)
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.Detail);
			return;
		}
		if (_onClickDifficult)
		{
			// Blocks ST_Idle while the fade runs; PreBattle is entered from the fade callback.
			// When the quest's stamina can't be paid, LackofAP opens instead.
			_subState++;
			if (MapUtil.CanPlayQuest(_selectedEneset.stamina))
			{
				SequenceManager.StartTransition(TransitionType.FadeWait, delegate()
				{
					_statemachine.SetNextState(SeqSubjugation.State.PreBattle);
				}, FaderType.Black);
			}
			else
			{
				_statemachine.SetNextStateImmediate(SeqSubjugation.State.LackofAP);
			}
			return;
		}
		if (_onClickInfo)
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.WebView);
			return;
		}
	}

	/// <summary>
	/// A new quest-detail view is built on each entry under this panel's parent, and ST_Detail_Exit
	/// deletes it.
	/// </summary>
	private void ST_Detail_Enter()
	{
		ResetFlg();
		QDDropItem[] dropItemArr = _selectedEneset.GetDropItemArr(0);
		SeqSubMapQuestDetail.InitDesc arg = new SeqSubMapQuestDetail.InitDesc();
		arg._goParent = cachedTransform.parent.gameObject;
		arg._visibleUICallback = new Action<bool>(VisibleUIWhenRecommendWindow);
		arg._reqChangeSeqCallback = new Action<string, TransitionType>(ChangeSequence);
		_seqsubQuestDetail = new SeqSubMapQuestDetail(arg);
		_seqsubQuestDetail.RefreshAndBringin(_selectedEneset.bonus_text_list, dropItemArr, _selectedEneset.score, _selectedEneset.disp_ability_ids);
	}

	private void VisibleUIWhenRecommendWindow(bool b)
	{
		MapCommonInterface.VisibleUI(b, b, false);
	}

	private void ST_Detail_Exit()
	{
		if (_seqsubQuestDetail != null)
		{
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// Another scene requested from the detail view gives GotoOther, home gives GotoHome, and
	/// closing the view returns to Idle.
	/// </summary>
	private void ST_Detail()
	{
		_seqsubQuestDetail.UpdateOutside();
		if (_seqsubQuestDetail.DidRequestOtherScene())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoOther);
			return;
		}
		if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoHome);
			return;
		}
		if (_seqsubQuestDetail.IsDone())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.Idle);
		}
	}

	private void ST_LackofAP_Enter()
	{
		ResetFlg();
		if (_seqsubAPCheck == null)
		{
			// Added once and reused on later entries.
			_seqsubAPCheck = base.gameObject.AddComponent<SeqSubMapQuestValidation>();
		}
		_seqsubAPCheck.ProcEnter(_selectedEneset.stamina, new Action<string, TransitionType>(ChangeSequence), new Action<MapTransitionDesc>(ChangeSequence));
	}

	/// <summary>
	/// Cancel returns to Idle. On IsEnd a fade starts and PreBattle is entered from its callback;
	/// _subState keeps this from repeating during the fade.
	/// </summary>
	private void ST_LackofAP()
	{
		if (_subState != 0)
		{
			return;
		}
		_seqsubAPCheck.UpdateOutside();
		if (_seqsubAPCheck.DidRequestOtherScene())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoOther);
			return;
		}
		if (_seqsubAPCheck.IsCancel())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.Idle);
			return;
		}
		if (_seqsubAPCheck.IsEnd())
		{
			_subState++;
			SequenceManager.StartTransition(TransitionType.FadeWait, delegate()
			{
				_statemachine.SetNextStateImmediate(SeqSubjugation.State.PreBattle);
			}, FaderType.Black);
			return;
		}
	}

	private void ST_PreBattle_Enter()
	{
		ResetFlg();
		SetupUIToPreBattle();
	}

	/// <summary>
	/// CoInit calls this directly when resuming in SelectParty, because setting the state there
	/// still runs ST_PreBattle_Enter. The party helper component is created once. The exit button,
	/// the common UI and _goNullArr are hidden while party selection is shown.
	/// </summary>
	private void SetupUIToPreBattle()
	{
		EnableExitBtn(false);
		if (_seqsubPreBattle == null)
		{
			SeqSubMapSelectHelperAndParty.InitDesc arg = new SeqSubMapSelectHelperAndParty.InitDesc();
			arg._goNull = base.gameObject;
			_seqsubPreBattle = base.gameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
			_seqsubPreBattle.Init(arg);
		}
		MapCommonInterface.VisibleUI(false, false, false);
		SetActiveImpl(false);
		_seqsubPreBattle.ProcEnter(false);
	}

	/// <summary>
	/// Undoes the hiding done by SetupUIToPreBattle.
	/// </summary>
	private void ST_PreBattle_Exit()
	{
		_seqsubPreBattle.ProcExit();
		SetActiveImpl(true);
		MapCommonInterface.VisibleUI(true, true, false);
	}

	/// <summary>
	/// Any helper error leaves through GotoBack, exit returns to Idle, and a decided party goes to
	/// battle.
	/// </summary>
	private void ST_PreBattle()
	{
		_seqsubPreBattle.UpdateOutside();
		if (_seqsubPreBattle.IsError())
		{
			if (_seqsubPreBattle._httpResultCode == DP_RESULT.ERR_SUBJU_EVENT_FINISHED)
			{
				_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoBack);
			}
			else
			{
				_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoBack);
			}
			return;
		}
		if (_seqsubPreBattle.IsExit())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.Idle);
			return;
		}
		if (_seqsubPreBattle.IsPartyDecide())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoBattle);
			ChangeSequenceToBattleOrEvent(0);
			return;
		}
		if (_seqsubPreBattle.IsPartyConfig())
		{
			// GotoParty is set before the sequence change so OnChangeScene sees it and records
			// SelectParty for the return.
			SeqParty._mode = SeqParty.Mode.Party;
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoParty);
			ChangeSequence("Party", TransitionType.FadeWait);
			return;
		}
	}

	private void ST_WebView_Enter()
	{
		ResetFlg();
    }

	/// <summary>
	/// Both confirm states show a message and leave through GotoBack once it is closed.
	/// </summary>
	private void ST_ConfirmEventEnd_Enter()
	{
		ResetFlg();
		ShowInfoWindow(Message.Get(Message.GameInfo.EventFinished), SeqSubjugation.State.GotoBack);
	}

	private void ST_ConfirmNoEvent_Enter()
	{
		ResetFlg();
		ShowInfoWindow(Message.Get(Message.GameInfo.NoEvent), SeqSubjugation.State.GotoBack);
	}

	/// <summary>
	/// Hides the panel contents; in this state only the home button responds.
	/// </summary>
	private void ST_Empty_Enter()
	{
		ResetFlg();
		SetActiveImpl(false);
	}

	private void ST_Empty()
	{
		if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(SeqSubjugation.State.GotoHome);
			return;
		}
	}

	/// <summary>
	/// Also hands the eneset and event ID to the party helper, which reads them in pre-battle.
	/// </summary>
	private void OnClickDifficult(EventEnesetInfo eneset)
	{
		_onClickDifficult = true;
		_selectedEneset = eneset;
		SubjugationSetting curSubjuSetting = _curSubjuSetting;
		int subjugation_id = curSubjuSetting.subjugation_id;
		SeqSubMapSelectHelperAndParty.SetSelectedSubjugationEneset(_selectedEneset, subjugation_id);
	}

	private void OnClickDetail(EventEnesetInfo eneset)
	{
		_onClickDetail = true;
		_selectedEneset = eneset;
	}

	/// <summary>
	/// Only raises a flag; it acts only if ST_Idle reads it before the next state entry clears it.
	/// </summary>
	public void OnClickBack()
	{
		Sound.SE.PlaySE("SE_CANCEL", null);
		_onClickBack = true;
	}

	public void OnClickInfo()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		_onClickInfo = true;
	}

	private enum RetCodeDisp
	{
		Success,
		ErrUnknown,
		ErrEventFinished
	}

	/// <summary>
	/// GotoBack, GotoBattle, GotoHome, GotoParty, GotoWeapon, GotoOther and DebugEffectResult have
	/// no handlers registered in Awake.
	/// </summary>
	private enum State
	{
		None,
		FirstDesc,
		Idle,
		Detail,
        LackofAP,
        PreBattle,
        WebView,
        ConfirmEventEnd,
        ConfirmNoEvent,
        GotoBack,
		GotoBattle,
        GotoHome,
        GotoParty,
        GotoWeapon,
		GotoOther,
        Empty,
        DebugEffectResult,
    }
}
