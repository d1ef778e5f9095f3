/*
 * Runs the daily battle map screen. Initialize starts CoInit, which may fetch event data from the
 * server, resolves the current DailyBattleSetting from LocalDataMap, fills the detail panel and
 * difficulty list, and picks the first state. A StateMachine over State, built in Awake and
 * stepped whenever UpdateOutside is called, then handles idle input, quest detail, stamina checks,
 * party selection, a web page and end-of-event notices. Button and list callbacks only set flags
 * and the selected eneset, which ST_Idle reads on a later update. OnChangeScene stores a
 * DailyBtlMode so the next CoInit knows how the screen was left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeqDailyBattle : _BaseSeqSubMap
{
	public const string kResPath = "2D_WC/Prefab/Map/DailyBattle/Panel_DailyBattle";

	#region Member Variable
	[SerializeField] RaidDifficultScrollView	_difficultScrollView;
	[SerializeField] DailyBattleDetail			_dailyBattleDetail;
	[SerializeField] GameObject					_goBackRoot;
	/// <summary>
	/// Objects toggled together by SetActiveImpl: hidden during party selection and in the Empty
	/// state, shown again when PreBattle exits; null entries are skipped.
	/// </summary>
	[SerializeField] GameObject[]				_goNullArr;

	StateMachine<State>				_statemachine;
	SeqSubMapQuestDetail			_seqsubQuestDetail;
	SeqSubMapQuestValidation		_seqsubAPCheck;
	SeqSubMapSelectHelperAndParty	_seqsubPreBattle;

	PanelWebDialog m_webDialog;
	/// <summary>
	/// Set by OnClickDifficult or OnClickDetail; the Idle stamina check, Detail and LackofAP all
	/// read it, so those paths depend on a list row having been clicked first.
	/// </summary>
	EventEnesetInfo	_selectedEneset;
	/// <summary>
	/// Setting of the event on screen; it is null until CoInit resolves it, and OnChangeScene
	/// writes no mode while it is null.
	/// </summary>
	DailyBattleSetting _curDailyBtlSetting;

	/// <summary>
	/// Created in Awake and destroyed in OnDestroy.
	/// </summary>
	UnityEngine.Object _goTimeDriveBG;

	/// <summary>
	/// 0 means the current state may still act; Idle and LackofAP increment it once a fade has
	/// started, so later updates during the fade do nothing. ResetFlg sets it back to 0.
	/// </summary>
	int		_subState;
	/// <summary>
	/// Input flags set by callbacks and consumed by the state handlers; every registered state's
	/// enter handler calls ResetFlg, so a click made in one state is not replayed in the next.
	/// </summary>
	bool	_onDoneWebview;
	bool	_onClickInfo;
	bool	_onClickBack;
	bool	_onClickDifficult;
	bool _onClickDetail;
	#endregion

	enum RetCodeDisp
	{
		Success = 0,
		ErrUnknown,											//!< 不明
		ErrEventFinished,									//!< すでにイベント開催期間を終了しています
	}

	/// <summary>
	/// None, the Goto states and DebugEffectResult get no handlers in Awake, so entering them only
	/// changes CurrentState; IsClickHome and IsClickBack expose two of them.
	/// </summary>
	enum State
	{
		None = 0,

		FirstDesc,												//!< 初回説明する？

		Idle,
		Detail,													//!< クエスト詳細表示中
		LackofAP,												//!< AP確認
		PreBattle,												//!< バトル準備中
		WebView,												//!< WebViewを表示中

		ConfirmEventEnd,										//!< 期間終了通知
		ConfirmNoEvent,											//!< 期間終了してない通知

		GotoBack,												//!< 前のシーンへ
		GotoBattle,												//!< バトルへ
		GotoHome,												//!< ホームに戻る
		GotoParty,												//!< パーティ編成へ
		GotoWeapon,												//!< 武器強化へ
		GotoOther,												//!< その他のシーンへ

		Empty,													//!< 空

		DebugEffectResult,
	};

	public override Type _type { get { return Type.DailyBattle; } }

	/// <summary>
	/// Returns at once; callback runs when CoInit ends, including on each early exit, after a first
	/// state has been chosen.
	/// </summary>
	public override void Initialize(Action callback)
	{
		StartCoroutine(CoInit(callback));
	}

	// 初期化
	IEnumerator CoInit(Action callback)
	{
		Sound.BGM.Play("BGM_EVENT_field", 0.0f);
		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.DailyBattle);

		LocalDataMap.DailyBtlMode state = DataManager.localMap._dailyBtlMode;
		// SelectParty and any other mode skip the fetch and use the data DataManager already
		// holds.
		bool bNeedHttpGet =
			state == LocalDataMap.DailyBtlMode.HomeBanner ||
			state == LocalDataMap.DailyBtlMode.TimeDrive ||
			state == LocalDataMap.DailyBtlMode.MainMenu ||
			state == LocalDataMap.DailyBtlMode.Battle
			;

		LocalDataMap localMap = DataManager.localMap;
		LocalDataMap.EventUseParam useType = localMap._eventUseParam;
		if(bNeedHttpGet)
		{
			// The event id comes from the selected event or the last displayed setting; any other
			// EventUseParam goes to Empty, where only going home is possible.
			int eventID = 0;
			if(useType == LocalDataMap.EventUseParam.EventID){
				eventID = localMap._selectedEventID;
			}
			else if(useType == LocalDataMap.EventUseParam.EventDisp){
				eventID = localMap._oldDispDailyBtlSetting.id;
			}
			else{
				// 不正な画面遷移
				_statemachine.SetNextState(State.Empty);
				callback();
				yield break;
			}

			bool bDone = false;
			bool bError = false;

			// The this == null check keeps the callback from touching a destroyed component; the
			// loop below polls once per frame until one flag is set.
			DataManager.accessor.GetDailyBattleInfo((result) =>
			{
				if(this == null)
					return;
				if(result == DP_RESULT.OK){
					bDone = true;
				}
				else{
					bError = true;
				}
			}, eventID);

			while(bDone == false && bError == false){
				yield return null;
			}
			
			if(bError){
				// 不正な画面遷移とみなす
				SystemWindow.SetErrorWindow(null, Message.Get(Message.Error.Unknown), "OK", null);
				_statemachine.SetNextState(State.Empty);
				callback();
				yield break;
			}
		}

		// EventDisp reuses the stored setting as is; EventID looks the event up again, and if it
		// is gone the screen goes to ConfirmEventEnd, which shows the finished notice and then
		// GotoBack.
		_curDailyBtlSetting = null;
		if(useType == LocalDataMap.EventUseParam.EventDisp){
			_curDailyBtlSetting = localMap._oldDispDailyBtlSetting;
		}
		else if(useType == LocalDataMap.EventUseParam.EventID){
			_curDailyBtlSetting = DataManager.dailyBattle.FindSetting(localMap._selectedEventID);
			if(_curDailyBtlSetting == null){
				// 不正な画面遷移とみなす
				_statemachine.SetNextState(State.ConfirmEventEnd);
				callback();
				yield break;
			}
		}
		else{
			// 不正な画面遷移とみなす
			_statemachine.SetNextState(State.Empty);
			callback();
			yield break;
		}
		// Catches a null stored setting from the EventDisp branch.
		if(_curDailyBtlSetting == null){
			// 不正な画面遷移とみなす
			_statemachine.SetNextState(State.Empty);
			callback();
			yield break;
		}

		RefreshUI(_curDailyBtlSetting);

		// SetupUIToPreBattle creates the party sub-component on first use, so the PreBattle enter
		// handler that follows reuses it.
		switch(DataManager.localMap._dailyBtlMode)
		{
		case LocalDataMap.DailyBtlMode.HomeBanner:
		case LocalDataMap.DailyBtlMode.TimeDrive:
		case LocalDataMap.DailyBtlMode.MainMenu:
			SetNextStateToIdle();
			break;

		case LocalDataMap.DailyBtlMode.SelectParty:
			SetupUIToPreBattle();
			_statemachine.SetNextState(State.PreBattle);
			break;

		case LocalDataMap.DailyBtlMode.Battle:
			SetNextStateToIdle();
			break;

		default:
			// TimeDriveと同じ扱い
			SetNextStateToIdle();
			break;
		};
		callback();
	}


	// 何もステートがセットされてないとき(InitialEffect始まる前)に、Idle　にステートセット
	void SetNextStateToIdle()
	{
		if(DataManager.dailyBattle.IsAnyActiveDailyBattle() == false){
			_statemachine.SetNextState(State.ConfirmNoEvent);
			return;
		}
		if(IsNeedFirstDesc(_curDailyBtlSetting)){
			_statemachine.SetNextState(State.FirstDesc);
			return;
		}
		_statemachine.SetNextState(State.Idle);
	}

	// エフェクト再生が必要かどうか
	public override bool IsNeedEffect()
	{
		string lastSequenceName = SequenceManager.GetLastSequenceName();
		if(!lastSequenceName.Equals("Battle") && !lastSequenceName.Equals("BattleResult") && !lastSequenceName.Equals("Reward"))
			return false;

		// P_DAILY_BATTLEIDLE の分岐に進むまでは処理しなかったらエフェクトしない
		if(DataManager.localMap._dailyBtlMode != LocalDataMap.DailyBtlMode.Battle)
			return false;

		daDailyBattle dailyBattle = DataManager.dailyBattle;
		if(dailyBattle._lastPlayedDailyBattleResult == MapConstants.MapBattleResult.Lose)
		{
			// 最後のプレイが負けたとき、行動力が1(回復を使用していないとき)ならエフェクトしない
			// (IDLから戻ったときは最後に挑んだクエストのスタミナ情報は行動力1にするため、行動力が1の時はエフェクトしない)
			EventEnesetInfo enesetinfo = dailyBattle.GetLastPlayedEnesetInfo();
			if(enesetinfo != null && enesetinfo.stamina <= 1)
				return false;
		}
		return true;
	}

	// クエストの結果に合わせて演出を再生する
	public override void InitialEffect(Action callback)
	{
		StartCoroutine(CoEffect(callback));
	}
	
	/// <summary>
	/// A win plays the rank-up and reward effects, and a loss offers AP recovery; each of these
	/// sub-coroutines sets the next state itself. For any other result, no state is set here.
	/// </summary>
	IEnumerator CoEffect(Action callback)
	{
		daDailyBattle dailyBattle = DataManager.dailyBattle;
		if(dailyBattle._lastPlayedDailyBattleResult == MapConstants.MapBattleResult.Win)
		{
			yield return StartCoroutine(CoEffectResult());
		}
		else if(dailyBattle._lastPlayedDailyBattleResult == MapConstants.MapBattleResult.Lose)
		{
			yield return StartCoroutine(CoEffectBattleLose());
		}
		
		callback();
	}

	#region Public

	public bool IsClickHome()
	{
		return _statemachine.CurrentState == State.GotoHome;
	}

	public bool IsClickBack()
	{
		return _statemachine.CurrentState == State.GotoBack;
	}
	#endregion

	/// <summary>
	/// A null reference is ignored, so this panel can work without a back button root.
	/// </summary>
	void EnableExitBtn(bool b)
	{
		if(_goBackRoot != null)
		{
			_goBackRoot.SetActive(b);
		}
	}

	void SetActiveImpl(bool b)
	{
		if(_goNullArr == null)
			return;
		foreach(GameObject go in _goNullArr)
		{
			if(go == null)
				continue;
			go.SetActive(b);
		}
	}

	/// <summary>
	/// The window callback moves to nextState whatever ret is, so every way of closing the window
	/// leads to the same state.
	/// </summary>
	void ShowInfoWindow(string sz, State nextState)
	{
		InfoWindow.Show(delegate(bool ret) {
			_statemachine.SetNextState(nextState);
		},
		PanelCommonDialog.TitleType.None, null, sz, "OK", null, true, true,
		PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	#region unity
	void Awake()
	{
		_goTimeDriveBG = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_sys_time_drive_select");

		// FSM
		_statemachine = new StateMachine<State>(State.None, "SeqDailyBattle");
		
		// States added with null update or exit handlers do nothing per frame; FirstDesc and the
		// Confirm states change state only from a coroutine or a window callback.
		_statemachine.Add(State.FirstDesc,		new Action(ST_FirstDesc_Enter), null, null);
		_statemachine.Add(State.Idle,			new Action(ST_Idle_Enter), new Action(ST_Idle), new Action(ST_Idle_Exit));
		_statemachine.Add(State.Detail,			new Action(ST_Detail_Enter), new Action(ST_Detail), new Action(ST_Detail_Exit));
		_statemachine.Add(State.LackofAP,		new Action(ST_LackofAP_Enter), new Action(ST_LackofAP), null);
		_statemachine.Add(State.PreBattle,		new Action(ST_PreBattle_Enter), new Action(ST_PreBattle), new Action(ST_PreBattle_Exit));
		_statemachine.Add(State.WebView,		new Action(ST_WebView_Enter), new Action(ST_WebView), new Action(ST_WebView_Exit));

		_statemachine.Add(State.ConfirmEventEnd,	new Action(ST_ConfirmEventEnd_Enter), null, null);
		_statemachine.Add(State.ConfirmNoEvent,		new Action(ST_ConfirmNoEvent_Enter), null, null);

		_statemachine.Add(State.Empty,			new Action(ST_Empty_Enter), new Action(ST_Empty), null);

	}

	protected void Start ()
	{
		// The handler is removed in OnDestroy so a destroyed panel is not called on later scene
		// changes.
		SequenceManager._onChangeSequence += OnChangeScene;

		RaidDifficultScrollView.InitDesc initDesc;
		initDesc = new RaidDifficultScrollView.InitDesc();
		initDesc._eventMode = EventDifficultElemSwitch.Mode.Subjugation;
		initDesc._onClickElem = OnClickDifficult;
		initDesc._onClickDetail = OnClickDetail;
		_difficultScrollView.Init(initDesc);
	}

	void OnDestroy ()
	{
		SequenceManager._onChangeSequence -= OnChangeScene;
		WcUtil.SafeDestroy(ref _goTimeDriveBG);

		if(_seqsubQuestDetail != null)
		{
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// Records how the screen was left so CoInit can restore it. Leaving for Party from GotoParty
	/// gives SelectParty, which reopens party selection. Event or Battle gives Battle, which
	/// refetches and may play the effect. Anything else gives MainMenu.
	/// </summary>
	void OnChangeScene(string next, string prev)
	{
		if(_curDailyBtlSetting == null)
			return;

		if (next == "Party" && _statemachine.CurrentState == State.GotoParty)
		{
			DataManager.localMap.SetDailyBtlMode(LocalDataMap.DailyBtlMode.SelectParty, _curDailyBtlSetting);
		}
		else if(next == "Event" || next == "Battle")
		{
			DataManager.localMap.SetDailyBtlMode(LocalDataMap.DailyBtlMode.Battle, _curDailyBtlSetting);
		}
		else
		{
			DataManager.localMap.SetDailyBtlMode(LocalDataMap.DailyBtlMode.MainMenu, _curDailyBtlSetting);
		}
	}
	#endregion

	#region FSM

	public override void UpdateOutside ()
	{
		_statemachine.Update();
	}
	
	void ResetFlg()
	{
		_subState = 0;
		_onDoneWebview = false;
		_onClickInfo = false;
		_onClickBack = false;
		_onClickDifficult = false;
		_onClickDetail = false;
	}

	/// <summary>
	/// Battle and SelectParty return the stored setting; other modes look up the selected event id
	/// and return null if it is not found.
	/// </summary>
	DailyBattleSetting FindDispInfo(LocalDataMap.DailyBtlMode mode)
	{
		LocalDataMap localMap = DataManager.localMap;
		if(mode == LocalDataMap.DailyBtlMode.Battle ||
			mode == LocalDataMap.DailyBtlMode.SelectParty)
		{
			DailyBattleSetting setting = localMap._oldDispDailyBtlSetting;
			return setting;
		}

		DailyBattleSetting src = null;
		int eventid = DataManager.localMap._selectedEventID;
		int currentTime = DataManager.getServerTime();

		src = DataManager.dailyBattle.FindSetting(eventid);
		if(src == null)
		{
			return null;
		}
		return src;
	}

	void RefreshUI(DailyBattleSetting setting)
	{
		// A null setting leaves the panel and list untouched.
		if(setting == null)
			return;

		if(_dailyBattleDetail != null)
		{		
			_dailyBattleDetail.Refresh(setting);
		}

		if(_difficultScrollView != null)
		{
			EventEnesetInfo[] enesetList = setting.eneset_list;
			_difficultScrollView.Refresh(enesetList, setting.clear_type, MapType.DailyBattle, false, true, true);
		}
	}


	bool IsNeedFirstDesc(DailyBattleSetting setting)
	{
		return IsNeedFirstDescSubjuChip(setting) || IsNeedFirstDescSubjuMoney(setting);
	}

	bool IsNeedFirstDescSubjuMoney(DailyBattleSetting setting)
	{
		PlayerInfo player = DataManager.user.player;
		return setting != null &&
			   setting.sub_type == DailyBattleSetting.SubType.Money &&
			   player.CheckClientFlag(USER_FLAGS.READ_DAILYMONEY_GUIDE) == false;
	}
	bool IsNeedFirstDescSubjuChip(DailyBattleSetting setting)
	{

		PlayerInfo player = DataManager.user.player;
		return setting != null &&
			setting.sub_type == DailyBattleSetting.SubType.Chip &&
			player.CheckClientFlag(USER_FLAGS.READ_DAILYCHIP_GUIDE) == false;
	}


	/// <summary>
	/// This state is entered only when IsNeedFirstDesc held, so one branch runs; the chip guide is
	/// checked before the money guide.
	/// </summary>
	void ST_FirstDesc_Enter()
	{
		ResetFlg();

		DailyBattleSetting setting = _curDailyBtlSetting;
		if(IsNeedFirstDescSubjuChip(setting)){
			StartCoroutine(CoFirstDesc(eFirstDescID.DAILY_CHIP_GUIDE));
			return;
		}
		else if(IsNeedFirstDescSubjuMoney(setting)){
			StartCoroutine(CoFirstDesc(eFirstDescID.DAILY_MONEY_GUIDE));
			return;
		}
	}

	/// <summary>
	/// Waits for the guide to close, then goes to Idle.
	/// </summary>
	IEnumerator CoFirstDesc(eFirstDescID e)
	{
		bool bDone = false;
		FirstDesc.ShowFirstDesc(() =>{
			if(this == null)
				return;
			bDone = true;
		}, e, null, true);

		while(bDone == false)
			yield return null;

		_statemachine.SetNextState(State.Idle);
	}

	/// <summary>
	/// Offers AP recovery sized by the last quest's stamina, then returns to Idle; without eneset
	/// info it goes straight to Idle.
	/// </summary>
	IEnumerator CoEffectBattleLose()
	{
		EventEnesetInfo currentEneset = DataManager.dailyBattle.GetLastPlayedEnesetInfo();
		if(currentEneset != null)
		{
			int stamina = currentEneset.stamina;
			yield return StartCoroutine(MapUtil.CoConfirmBattleRetireCureAP(stamina));
		}
		_statemachine.SetNextState(State.Idle);
	}

	/// <summary>
	/// Finds the pre-battle record for the played difficulty in the setting stored before the
	/// battle, then plays a rank-up if the earned rank beats it. Next it shows the reward box and
	/// the item gained, and finally either reloads the setting or shows the event-end notice.
	/// </summary>
	IEnumerator CoEffectResult()
	{
		SequenceManager.FinishTransition();
		DailyBattleSetting oldDiInfo = DataManager.localMap._oldDispDailyBtlSetting;
		int lastPlayedDifficulty = DataManager.dailyBattle._lastPlayedDailyBattleDifficulty;
		EventEnesetInfo[] oldEnesetArr = oldDiInfo.eneset_list;
		EventEnesetInfo oldEnesetInfo = null;
		foreach(EventEnesetInfo eneset in oldEnesetArr)
		{
			if(eneset == null)
				continue;
			if(eneset.difficulty == lastPlayedDifficulty)
			{
				oldEnesetInfo = eneset;
				break;
			}
		}
		
		daBattleEarning earning = DataManager.battle.earning;
		QuestCurrent.Rank curResultRank = earning.resultRank;
		// Ranks compare by enum order, so the rank-up plays only when the new rank is strictly
		// higher than the stored one.
		if(curResultRank > oldEnesetInfo.result_rank)
		{
			int selectedIdx = DataManager.dailyBattle.FindLastPlayedEnesetInfoIdx();
			if(selectedIdx >= 0){
				yield return StartCoroutine(CoEffectFreeRankup(selectedIdx, curResultRank));
			}
		}

		ItemDetail compReward = DataManager.battle.earning.quest_reward;
		if(compReward != null)
		{
			ItemTreasureBox treasurebox = ItemTreasureBox.Create(cachedGameObject);
			treasurebox.SetDepth(50);

			// 報酬を獲得する前に宝箱していしていたら、報酬は獲得できていないから
			// 宝箱アイテムの情報を、boxにして表示しておく
			ItemDetail dummyItem = new ItemDetail();
			dummyItem.id = compReward.id;
			dummyItem.treasure = oldEnesetInfo.reward_data.box;
			dummyItem.type = compReward.type;
			dummyItem.val = compReward.val;
			treasurebox.Initialize(dummyItem, true, true, false);
			while(treasurebox.IsAnimationEnd() == false)
			{
				yield return null;
			}
			WcUtil.SafeDestroyGameObject(ref treasurebox);

			PanelGetItem efGetItem = PanelGetItem.Create(gameObject);
			efGetItem.SetDepth(50);
			efGetItem.Refresh(compReward, PanelGetItem.MsgType.DailyBattle, false);
			efGetItem.PlayEffect();
			while(efGetItem.IsEffectEnd() == false)
			{
				yield return null;
			}

			WcUtil.SafeDestroyGameObject(ref efGetItem);
		}

		daDailyBattle dailyBtl = DataManager.dailyBattle;
		if(dailyBtl.IsAnyActiveDailyBattle())
		{
			// The setting is reloaded by id so the list shows the updated ranks.
			_curDailyBtlSetting = DataManager.dailyBattle.FindSetting(_curDailyBtlSetting.id);
			RefreshUI(_curDailyBtlSetting);
			_statemachine.SetNextState(State.Idle);
		}
		else
		{
			_statemachine.SetNextState(State.ConfirmEventEnd);
		}
	}

	/// <summary>
	/// Waits for the row's effect to finish, then writes the rank into the row so it stays after
	/// the effect object is destroyed.
	/// </summary>
	IEnumerator CoEffectFreeRankup(int selectedIdx, QuestCurrent.Rank curRank)
	{
		RaidDifficultScrollView questScrollView = _difficultScrollView;
		questScrollView.PlayEffectRankup(selectedIdx, curRank);
		while(questScrollView.IsDoneEffectRankup(selectedIdx) == false)
		{
			yield return null;
		}
		questScrollView.DestroyEffectRankup();
		questScrollView.SetResultRank(selectedIdx, curRank);
	}

	/// <summary>
	/// Re-enables the exit button and the list buttons; ST_Idle_Exit disables the list again so
	/// rows cannot be pressed in other states.
	/// </summary>
	void ST_Idle_Enter()
	{
		ResetFlg();
		EnableExitBtn(true);
		SequenceManager.FinishTransition();
		if(_difficultScrollView != null)
		{
			_difficultScrollView.EnableBtnAll(true);
		}
	}

	void ST_Idle_Exit()
	{
		if(_difficultScrollView != null)
		{
			_difficultScrollView.EnableBtnAll(false);
		}
	}

	/// <summary>
	/// Checks input in priority order (home, back including Android back, detail, difficulty, info)
	/// and acts on at most one per update.
	/// </summary>
	void ST_Idle()
	{
		if(_subState != 0)
			return;

		if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}

		if(_onClickBack || SequenceManager.IsAndroidBack())
		{
			// Stores DailyBattle as the time-drive event mode before going back.
			DataManager.localMap.SetTimeDriveEventMode(DispTDEventInfo.EventType.DailyBattle);
			_statemachine.SetNextStateImmediate(State.GotoBack);
			return;
		}

		if(_onClickDetail){
			_statemachine.SetNextStateImmediate(State.Detail);
			return;
		}

		if(_onClickDifficult)
		{
			_subState++;
			// Enough stamina fades into PreBattle, which is set only in the fade callback;
			// otherwise LackofAP opens with no fade.
			bool isEnableHA =  MapUtil.CanPlayQuest(_selectedEneset.stamina);
			if(isEnableHA)
			{
				SequenceManager.StartTransition(TransitionType.FadeWait, () => {
					_statemachine.SetNextState(State.PreBattle);
				});
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.LackofAP);
			}
			return;
		}

		if(_onClickInfo)
		{
			_statemachine.SetNextStateImmediate(State.WebView);
			return;
		}
	}

	void ST_Detail_Enter()
	{
		ResetFlg();

		// Drop items are read at index 0 of the selected eneset.
		QDDropItem[] dropItems = _selectedEneset.GetDropItemArr(0);
		SeqSubMapQuestDetail.InitDesc desc;
		desc = new SeqSubMapQuestDetail.InitDesc();
		desc._goParent = cachedTransform.parent.gameObject;
		desc._visibleUICallback = VisibleUIWhenRecommendWindow;
		desc._reqChangeSeqCallback = ChangeSequence;
		_seqsubQuestDetail = new SeqSubMapQuestDetail(desc);
		_seqsubQuestDetail.RefreshAndBringin(_selectedEneset.bonus_text_list, dropItems, _selectedEneset.score, _selectedEneset.disp_ability_ids);
	}

	void VisibleUIWhenRecommendWindow(bool b)
	{
		MapCommonInterface.VisibleUI(b, b, false);
	}

	/// <summary>
	/// The sub-view is deleted on exit; OnDestroy deletes it too if the panel is destroyed while
	/// Detail is still active.
	/// </summary>
	void ST_Detail_Exit()
	{
		if(_seqsubQuestDetail != null)
		{
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// A request for another scene is checked before home and before close.
	/// </summary>
	void ST_Detail()
	{
		_seqsubQuestDetail.UpdateOutside();

		if(_seqsubQuestDetail.DidRequestOtherScene()){
			_statemachine.SetNextStateImmediate(State.GotoOther);
			return;
		}

		if(MapCommonInterface.DidClickedGoHome()){
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}

		if(_seqsubQuestDetail.IsDone()){
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}

	}

	void ST_LackofAP_Enter()
	{
		ResetFlg();
		// The component is added once and then reused on later entries; both callbacks go to
		// ChangeSequence.
		if(_seqsubAPCheck == null)
		{
			_seqsubAPCheck = gameObject.AddComponent<SeqSubMapQuestValidation>();
		}
		// 念のため
		_seqsubAPCheck.ProcEnter(_selectedEneset.stamina, ChangeSequence, ChangeSequence);
	}

	void ST_LackofAP()
	{
		if(_subState != 0)
			return;

		_seqsubAPCheck.UpdateOutside();

		if(_seqsubAPCheck.DidRequestOtherScene())
		{
			_statemachine.SetNextStateImmediate(State.GotoOther);
		}
		else if(_seqsubAPCheck.IsCancel())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_seqsubAPCheck.IsEnd())
		{
			// Once stamina is resolved, _subState blocks repeats while the fade into PreBattle
			// runs.
			_subState++;
			SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				_statemachine.SetNextStateImmediate(State.PreBattle);
			});
		}
	}

	void ST_PreBattle_Enter()
	{
		ResetFlg();
		SetupUIToPreBattle();
	}

	/// <summary>
	/// Hides the exit button, the common UI and _goNullArr. ST_PreBattle_Exit shows the last two
	/// again, and Idle's enter restores the exit button.
	/// </summary>
	void SetupUIToPreBattle()
	{
		EnableExitBtn(false);

		if(_seqsubPreBattle == null)
		{
			// ヘルパー・パーティ選択.
			SeqSubMapSelectHelperAndParty.InitDesc desc;
			desc = new SeqSubMapSelectHelperAndParty.InitDesc();
			desc._goNull = gameObject;
			_seqsubPreBattle = gameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
			_seqsubPreBattle.Init(desc);
		}
		
		MapCommonInterface.VisibleUI(false, false, false);
		SetActiveImpl(false);

		_seqsubPreBattle.ProcEnter(false);
	}

	void ST_PreBattle_Exit()
	{
		_seqsubPreBattle.ProcExit();
		SetActiveImpl(true);
		MapCommonInterface.VisibleUI(true, true, false);
	}

	void ST_PreBattle()
	{
		// 待機タイマーの更新など
		_seqsubPreBattle.UpdateOutside();

		LocalDataMap localMap = DataManager.localMap;

		// Any sub-component error, including an event that has already ended, leads to GotoBack.
		if(_seqsubPreBattle.IsError()){
			if(_seqsubPreBattle._httpResultCode == DP_RESULT.ERR_DAILY_BATTLE_EVENT_FINISHED){
				// すでにイベント終了
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
			else{
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
			return;
		}

		if(_seqsubPreBattle.IsExit())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_seqsubPreBattle.IsPartyDecide())
		{
			_statemachine.SetNextStateImmediate(State.GotoBattle);
			ChangeSequenceToBattleOrEvent(0);
		}
		else if(_seqsubPreBattle.IsPartyConfig())
		{
			// The state is set before ChangeSequence so that OnChangeScene, which checks for
			// GotoParty, can record SelectParty.
			SeqParty._mode = SeqParty.Mode.Party;
			_statemachine.SetNextStateImmediate(State.GotoParty);
			ChangeSequence("Party");
		}
	}


	void ST_WebView_Enter()
	{
		ResetFlg();

		m_webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		m_webDialog._title = null;
		m_webDialog._url = DataManager.accessor.getWebURL(WebConstants.URL.EventIndexRevenant);
		// Only sets a flag; ST_WebView reads it on the next update and moves to Idle, whose exit
		// handler for WebView destroys the dialog.
		m_webDialog._doneCallback = ()=>
		{
			_onDoneWebview = true;
		};
		m_webDialog.CreateAndBringin();
	}
	void ST_WebView_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref m_webDialog);
	}

	void ST_WebView()
	{
		m_webDialog.UpdateOutside();

		if(_onDoneWebview){
			_statemachine.SetNextStateImmediate(State.Idle);
		}
	}

	/// <summary>
	/// Both notices end in GotoBack once the window is closed.
	/// </summary>
	void ST_ConfirmEventEnd_Enter()
	{
		ResetFlg();
		ShowInfoWindow(Message.Get(Message.GameInfo.EventFinished), State.GotoBack);
	}

	void ST_ConfirmNoEvent_Enter()
	{
		ResetFlg();
		ShowInfoWindow(Message.Get(Message.GameInfo.NoEvent), State.GotoBack);
	}

	/// <summary>
	/// Hides the panel objects; ST_Empty then allows nothing but going home.
	/// </summary>
	void ST_Empty_Enter()
	{
		ResetFlg();
		SetActiveImpl(false);
	}

	void ST_Empty()
	{
		// ホーム遷移のみ可能
		if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}
	}
	#endregion

	/// <summary>
	/// Also hands the eneset and event id to the party-selection component before ST_Idle acts on
	/// the flag.
	/// </summary>
	void OnClickDifficult(EventEnesetInfo eneset)
	{
		_onClickDifficult = true;
		_selectedEneset = eneset;

		DailyBattleSetting setting = _curDailyBtlSetting;
		int eventID = setting.id;
		SeqSubMapSelectHelperAndParty.SetSelectedDailyBattleEneset(_selectedEneset, eventID);
	}

	void OnClickDetail(EventEnesetInfo eneset)
	{
		_onClickDetail = true;
		_selectedEneset = eneset;
	}

	#region button
	/// <summary>
	/// Only sets a flag; ST_Idle acts on it, and other states ignore it until ResetFlg clears it.
	/// </summary>
	public void OnClickBack()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickBack = true;
	}
	public void OnClickInfo()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickInfo = true;
	}
	#endregion
}
