/*
 * Runs the map screen as a state machine that builds one sub-map sequence at a time (Home, Past,
 * Search, TimeDrive, Raid and others), waits for it to initialize and play its opening effect,
 * shows pending notifications, then polls it every frame in Main for navigation requests. Button
 * callbacks and sub-map callbacks only raise flags or store a MapTransitionDesc. The per-state
 * update methods read those flags in a fixed priority and then either switch state directly or
 * start a fade that sets the static map type and re-enters Initialize. Moving between area 1 and
 * another era can first play a time-leap effect state. Public Tutorial and Get methods let the
 * tutorial query progress and find UI objects inside the current sub-map.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>SeqMapのstaticな変数置き場. プレイヤー進行等でリセットするかどうか考えて使ってください.</summary>
public partial class SeqMap : MonoBehaviour
{
	public static bool s_showDebugInfo = false;

	/// <summary>条件分岐して初期化・TopMapからの遷移を制御する.</summary>
	private enum State
	{
		None = 0,
		/// <summary>初期化</summary>
		Initialize, 
		/// <summary>初期演出</summary>
		InitialEffect,

		/// <summary>保留データ関係演出</summary>
		Notify, 
		/// <summary>絆ストーリー更新確認</summary>
		ConfirmReloadWhenChainStory, 

		/// <summary>通常</summary>
		Main,
		/// <summary>プレイヤー情報詳細</summary>
		PlayerInfoDetail,

		/// <summary>探索情報確認</summary>
		SearchTicketInfo,
		/// <summary>襲来スキップ情報確認</summary>
		SkipTicketInfo,
		/// <summary>プレミアム会案内</summary>
		PremiumInfo,

		/// <summary>メニュー</summary>
		Menu, 

		/// <summary>
		/// TDMoveToPast and TDMoveToHome play the time-leap effect before the Past or Home map is
		/// built; TDMoveToHome is served by the ST_TDMoveToPresent handlers.
		/// </summary>
		TDMoveToPast,
		TDMoveToHome,

		/// <summary>画面遷移用のフェードアウト</summary>
		Fadeout, 
		/// <summary>別画面に遷移</summary>
		OtherScene,
		End,
	}

	[SerializeField]
	private GameObject	_goNull;	// 各種ウィジェットのルートになる

	[SerializeField]
	MapNotify			_notify;	// プレイヤー情報通知などのハンドラ

	// 現在のメインシーケンス
	_BaseSeqSubMap		_activeSeq;
	/// <summary>
	/// Time-leap effect widget that exists only between a TDMoveTo state's Enter and Exit; each
	/// Exit destroys it.
	/// </summary>
	GadgetEffectTimeleap _effectTimeleap;

	/// <summary>
	/// Created on entering PlayerInfoDetail and destroyed on leaving it, so each visit builds a
	/// fresh panel.
	/// </summary>
	PanelPlayerInfoDetail	_playerInfoDetail;

	/// <summary>
	/// Assigned in Start only when a tutorial is running; OnTapMenu reads it only in that same
	/// case.
	/// </summary>
	SeqMapTutorial		_mapTutorial;

	/// <summary>
	/// Pending scene or map change, set by OnTransition, OnChangeSequence or the chain-story reload
	/// dialog, and read by whichever state acts on _onChangeSeq or _onChangeMapSeq.
	/// </summary>
	MapTransitionDesc _transitionDesc = null;

	/// <summary>
	/// Click flags raised by the user-info panel callbacks wired in Start and consumed by ST_Main;
	/// ResetFlg clears them on entering most states so a click made in another state does not fire
	/// later.
	/// </summary>
	bool _onClickPlayerInfo = false;
	bool _onClickSearchTicket = false;
	bool _onClickSkipTicket = false;
	bool _onClickPremium = false;

	bool _onClickMenu = false;
	/// <summary>
	/// _onChangeSeq means leave for another scene, _onChangeMapSeq means rebuild this map with
	/// another MapType; OnTransition chooses between them by scene name.
	/// </summary>
	bool _onChangeSeq = false;
	bool _onChangeMapSeq = false;
	/// <summary>
	/// Set by the notifier's day-proceed event while a ChainStory map is in Notify; decides whether
	/// Notify ends in ConfirmReloadWhenChainStory or Main.
	/// </summary>
	bool _onNeedReloadChainStory = false;

	StateMachine<State> _stateMachine;

	/// <summary>
	/// True while Initialize reuses the current SeqPast instance to move to another past area
	/// instead of destroying and recreating it.
	/// </summary>
	bool _transPastToPast = false;

	void Awake()
	{
		// Fadeout, End and None get no handlers here; Fadeout is used by
		// StartTransitionAndSetState only as a holding state until the fade callback requests
		// Initialize.
		_stateMachine = new StateMachine<State>(State.Initialize, "SeqMap");
		_stateMachine.Add(State.Initialize,		ST_Initialize_Enter,	ST_Initialize);
		_stateMachine.Add(State.InitialEffect,	ST_InitialEffect_Enter,	ST_InitialEffect);
		_stateMachine.Add(State.Notify,			ST_Notify_Enter,		ST_Notify,	ST_Notify_Exit);
		_stateMachine.Add(State.ConfirmReloadWhenChainStory,	ST_ConfirmReloadWhenChainStory_Enter);
		_stateMachine.Add(State.Main,			ST_Main_Enter,			ST_Main);
		_stateMachine.Add(State.PlayerInfoDetail,	ST_PlayerInfoDetail_Enter, ST_PlayerInfoDetail, ST_PlayerInfoDetail_Exit);
		_stateMachine.Add(State.SearchTicketInfo,	ST_SearchTicketInfo_Enter);
		_stateMachine.Add(State.SkipTicketInfo,		ST_SkipTicketInfo_Enter);
		_stateMachine.Add(State.PremiumInfo,		ST_PremiumInfo_Enter);
		_stateMachine.Add(State.Menu,			ST_Menu_Enter,			ST_Menu,	ST_Menu_Exit);

		_stateMachine.Add(State.TDMoveToPast,		ST_TDMoveToPast_Enter,		ST_TDMoveToPast,		ST_TDMoveToPast_Exit);
		_stateMachine.Add(State.TDMoveToHome,		ST_TDMoveToPresent_Enter,		ST_TDMoveToPresent,		ST_TDMoveToPresent_Exit);
		_stateMachine.Add(State.OtherScene,		ST_OtherScene_Enter);
	}

	void Start()
	{
		// Refreshes quest map data and the shared user info before the first sub-map is built,
		// then wires the user-info panel buttons to the click flags polled in ST_Main.
		DataManager.quest.updateMap();

		MapCommonInterface.RefreshUserInfo();

		MapCommonInterface.Init();
		var userInfo = MapCommonInterface._panelUserInfo;
		var desc = new PanelUserInfo.InitDesc();
		desc._onClickCallback = () => { _onClickPlayerInfo = true; };
		desc._onClickSearchCallback = () => { _onClickSearchTicket = true; };
		desc._onClickSkipCallback = () => { _onClickSkipTicket = true; };
		desc._onClickPremiumCallback = () => { _onClickPremium = true; };
		userInfo.Init(desc);

		// 初回はmap動画再生
		if(SequenceManager.IsTutorial()) {
			// The tutorial component must sit on the same GameObject; it then drives progress
			// through the Tutorial query methods and OnTapMenu.
			_mapTutorial = GetComponent<SeqMapTutorial>();
			_mapTutorial.StartTutorial(this);
		}
	}

	/// <summary>ゲーム終了時</summary>
	void OnDestroy()
	{
		// Clears cached resources only when the ResourceManager singleton still exists, then saves
		// local map data.
		if(SingletonMonoBehaviour<ResourceManager>.Exists()) {
			SingletonMonoBehaviour<ResourceManager>.Instance.Clear();
		}

		MapLocalSave.Save();
		UIDrawCall.ReleaseInactive();
	}

	void OnApplicationPause( bool pause )
	{
		if(!pause) {
		}
	}

	/// <summary>
	/// Every map switch goes through here: jump to Fadeout at once, let SequenceManager fade with
	/// the given color (white by default, used only after the time-leap effect), and in the fade
	/// callback store the next MapType and request Initialize, which builds the new sub-map from
	/// _currentMapType.
	/// </summary>
	void StartTransitionAndSetState(MapType next, FaderType fader = FaderType.White)
	{
		_stateMachine.SetNextStateImmediate(State.Fadeout);
		SequenceManager.StartTransition(
			TransitionType.FadeWait,
			() => { _currentMapType = next; _stateMachine.SetNextState(State.Initialize); }, fader);
	}

	void Update()
	{
		// While the transition state equals the enum's default value, the state machine is not
		// ticked, so every state handler pauses for that phase.
		var transState = SequenceManager.GetTransitionState();
		if(transState == default(LoadingTransition.TransitionState)) {
			return;
		}

		_stateMachine.Update();
	}

	/// <summary>
	/// Called on entering most states so that only input raised while the current state is active
	/// gets acted on.
	/// </summary>
	void ResetFlg()
	{
		_onClickMenu = false;

		_onClickPlayerInfo = false;
		_onClickSearchTicket = false;
		_onClickSkipTicket = false;
		_onClickPremium = false;

		_onChangeSeq = false;
		_onChangeMapSeq = false;
		_onNeedReloadChainStory = false;

		// フラグ残ったまま戻ると右寄せボタンが機能しなくなるので外すタイミング
		if (!PanelWebDialog._show) {
			SequenceManager.SetAndroidBack(false);
		}
	}

	void ST_Initialize_Enter()
	{
		// Dropping flags and the menu's go-home flag here discards any request left over from the
		// previous map.
		ResetFlg();
		MapCommonInterface.ResetGoHomeFlg();

		Initialize();
	}

	/// <summary>初期化</summary>
	void Initialize()
	{
		// Past-to-past case: when the current SeqPast asks for another past area, the target area
		// and place are read from SeqPast's statics and the instance is kept; the switch below
		// then creates nothing for MapType.Past and the same object is initialized again.
		_transPastToPast = false;

		if(_activeSeq != null) {
			if(_activeSeq._type == _BaseSeqSubMap.Type.Past) {
				SeqPast past = (SeqPast)_activeSeq;
				if(past.IsGotoAnotherPast())
				{
					_currentAreaID = SeqPast.NextAreaID;
					_currentPlaceID = SeqPast.NextPlaceID;
					_transPastToPast = true;
				}
			}

			if( !_transPastToPast ) {
				// PreDestroy lets the old sub-map clean up before its GameObject is destroyed.
				_activeSeq.PreDestroy();
				WcUtil.SafeDestroyGameObject(ref _activeSeq);
			}
		}

		// Each sub-map is created from its prefab under _goNull; an unlisted MapType falls back to
		// Home.
		switch(_currentMapType) {
			case MapType.Home:		
				_activeSeq = WidgetUtil.Create<SeqHome>("2D_WC/Prefab/Map/Home/Panel_Home", _goNull); 
				break;
			case MapType.ChainStory:
				_activeSeq = WidgetUtil.Create<SeqChainStory>("2D_WC/Prefab/Map/ChainStory/Panel_ChainStory", _goNull);
				break;
			case MapType.DailyBattle:
				_activeSeq = WidgetUtil.Create<SeqDailyBattle>("2D_WC/Prefab/Map/DailyBattle/Panel_DailyBattle", _goNull);
				break;
			case MapType.Search:
				_activeSeq = WidgetUtil.Create<SeqSearch>("2D_WC/Prefab/Map/Search/Panel_Search", _goNull);
				break;
			case MapType.Past:		
				if (!_transPastToPast) {
					_activeSeq = SeqPast.Create(_goNull);
				}
				break;
			case MapType.Raid:
				_activeSeq = WidgetUtil.Create<SeqRaid>("2D_WC/Prefab/Map/Raid/Panel_Raid", _goNull);
				break;
			case MapType.RaidBook:
				_activeSeq = WidgetUtil.Create<SeqRaidBook>("2D_WC/Prefab/Map/RaidBook/Panel_RaidBook", _goNull);
				break;
			case MapType.Subjugation:
				_activeSeq = WidgetUtil.Create<SeqSubjugation>("2D_WC/Prefab/Map/Subjugation/Panel_Subjugation", _goNull);
				break;
			case MapType.TimeDrive:
				_activeSeq = WidgetUtil.Create<SeqTimeDrive>("2D_WC/Prefab/Map/TimeDrive/Panel_TimeDrive", _goNull);
				break;
			case MapType.GreatBattle:
				_activeSeq = WidgetUtil.Create<SeqGreatBattleBriefing>("2D_WC/Prefab/Map/GreatBattle/Panel_GreatBattle", _goNull);
				break;
			default:				
				_activeSeq = WidgetUtil.Create<SeqHome>("2D_WC/Prefab/Map/Home/Panel_Home", _goNull); 
				break;
		}

		// Callbacks are reassigned on every Initialize, the reused SeqPast included, so they
		// always point at this SeqMap.
		_activeSeq._onChangeSeqCallback = OnChangeSequence;
		_activeSeq._onTransitionCallback = OnTransition;

		// The state machine leaves Initialize and the loading transition is finished only from the
		// sub-map's ready callback, so neither happens before the new map is built.
		_activeSeq.Initialize(
			() => {
				_stateMachine.SetNextState();

				SequenceManager.FinishTransition();
			});
	}

	void ST_Initialize()
	{
		// A sub-map may request a scene or map change while it is still initializing; those
		// requests are honoured here.
		if(_onChangeSeq) {
			_stateMachine.SetNextStateImmediate(State.OtherScene);
			return;
		}

		if(_onChangeMapSeq) {
			_transitionDesc.PreTransitionMap();
			StartTransitionAndSetState(_transitionDesc._mapType, FaderType.Black);
			return;
		}
	}

	void ST_InitialEffect_Enter()
	{
		// With no opening effect the state advances at once; otherwise it advances only from the
		// effect's completion callback.
		if(_activeSeq.IsNeedEffect() == false) {
			_stateMachine.SetNextState();
			return;
		}
		_activeSeq.InitialEffect(
			() => {
				_stateMachine.SetNextState();
				return;
			});
	}

	void ST_InitialEffect()
	{
		// Only a scene change is honoured during the opening effect; a map change request waits
		// for Notify or Main.
		if(_onChangeSeq) {
			_stateMachine.SetNextStateImmediate(State.OtherScene);
			return;
		}
	}

	void ST_Notify_Enter()
	{
		ResetFlg();

		// The menu button is disabled while notifications run. Only for ChainStory is the
		// day-proceed event subscribed, and the Exit handler unsubscribes under the same type
		// check, which requires _activeSeq to stay the same between the two.
		MapCommonInterface.EnableColMenuBtn(false);
		if (_activeSeq._type == _BaseSeqSubMap.Type.ChainStory) {
			_notify._eventDayProceed += OnDayProceedWhenChainStory;
		}

		// Notifications can request a transition through OnTransition like sub-maps do.
		_notify.StartCheck(OnTransition);
	}

	void ST_Notify_Exit()
	{
		if (_activeSeq._type == _BaseSeqSubMap.Type.ChainStory) {
			_notify._eventDayProceed -= OnDayProceedWhenChainStory;
		}

		MapCommonInterface.EnableColMenuBtn(true);
	}

	/// <summary>絆ストーリー通知シーケンスチェック中に日付進行したので再度リロードが必要</summary>
	void OnDayProceedWhenChainStory()
	{
		_onNeedReloadChainStory = true;
	}

	void ST_Notify()
	{
		if(_onChangeSeq) {
			_stateMachine.SetNextStateImmediate(State.OtherScene);
			return;
		}

		if(_onChangeMapSeq) {
			_transitionDesc.PreTransitionMap();
			StartTransitionAndSetState(_transitionDesc._mapType, FaderType.Black);
			return;
		}

		// Once the notifier ends, a day change seen during a ChainStory check routes to the reload
		// confirmation instead of Main.
		if(_notify.IsEnd()) {
			if(_onNeedReloadChainStory) {
				_stateMachine.SetNextStateImmediate(State.ConfirmReloadWhenChainStory);
			} else {
				_stateMachine.SetNextStateImmediate(State.Main);
			}
			return;
		}
	}

	void ST_ConfirmReloadWhenChainStory_Enter()
	{
		ResetFlg();

		// One-button dialog; whatever the result, its callback forces a fresh ChainStory map
		// through a Map-scene transition.
		InfoWindow.Show(
			(bool ret) => {
				// 絆ストーリーの期間切れ→エリア消滅
				// 時系列から選択しているクエストの場合は「出来事」へ選択変更してリロード
				LocalDataMap localMap = DataManager.localMap;
				if (localMap._chainStoryMode == LocalDataMap.ChainStoryMode.SelectParty) {
					var selID = localMap._selectedChainStoryID;
					localMap.SetChainStoryMode(
						LocalDataMap.ChainStoryMode.TimeDrive,
						selID);
				}

				// The description is built here because no OnTransition call supplied one;
				// PreTransitionMap still runs before the fade as in the other map changes.
				_transitionDesc = new MapTransitionDesc();
				_transitionDesc._sceneName = "Map";
				_transitionDesc._mapType = MapType.ChainStory;

				_transitionDesc.PreTransitionMap();
				StartTransitionAndSetState(_transitionDesc._mapType, FaderType.Black);
			},
			PanelCommonDialog.TitleType.None, null,
			Message.Get(Message.GameInfo.QuestResetAfterDayProceed),
			"OK", null, true, true, PanelCommonDialog.WindowType.Type04);
	}

	void ST_Main_Enter()
	{
		ResetFlg();
	}

	void ST_Main()
	{
		// The sub-map is ticked first so flags it raises this frame are seen below. Checks run in
		// fixed priority: scene change, map change, menu, player info, search ticket, skip ticket,
		// premium, then navigation for the sub-map type; the first hit acts and returns.
		_activeSeq.UpdateOutside();
		if(_onChangeSeq) {
			_stateMachine.SetNextStateImmediate(State.OtherScene);
			return;
		}

		if(_onChangeMapSeq) {
			_transitionDesc.PreTransitionMap();
			StartTransitionAndSetState(_transitionDesc._mapType, FaderType.Black);
			return;
		}

		if(_onClickMenu) {
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_stateMachine.SetNextStateImmediate(State.Menu);
			return;
		}

		if(_onClickPlayerInfo)
		{
			_stateMachine.SetNextStateImmediate(State.PlayerInfoDetail);
			return;
		}

		if(_onClickSearchTicket)
		{
			_stateMachine.SetNextStateImmediate(State.SearchTicketInfo);
			return;
		}

		if(_onClickSkipTicket)
		{
			_stateMachine.SetNextStateImmediate(State.SkipTicketInfo);
			return;
		}

		if(_onClickPremium)
		{
			_stateMachine.SetNextStateImmediate(State.PremiumInfo);
			return;
		}

		// Each helper casts _activeSeq to the class matching _type; a type without a case does
		// nothing.
		switch(_activeSeq._type) {
			case _BaseSeqSubMap.Type.ChainStory:
				ST_MainChainStory();
				break;

			case _BaseSeqSubMap.Type.DailyBattle:
				ST_MainDailyBattle();
				break;

			case _BaseSeqSubMap.Type.Home:
				ST_MainHome();
				break;

			case _BaseSeqSubMap.Type.Past:
				ST_MainPast();
				break;

			case _BaseSeqSubMap.Type.Raid:
				ST_MainRaid();
				break;

			case _BaseSeqSubMap.Type.Search:
				ST_MainSearch();
				break;

			case _BaseSeqSubMap.Type.RaidBook:
				ST_MainRaidBook();
				break;

			case _BaseSeqSubMap.Type.Subjugation:
				ST_MainSubjugation();
				break;

			case _BaseSeqSubMap.Type.TimeDrive:
				ST_MainTimeDrive();
				break;

			case _BaseSeqSubMap.Type.GreatBattle:
				ST_MainGreatBattle();
				break;
		}
	}


	void ST_MainChainStory()
	{
		var seq = (SeqChainStory)_activeSeq;
		// 遷移するか
		if(seq.IsClickHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsClickBack()) {
			// Back returns to TimeDrive on a page chosen from the chain story's master data:
			// QuestType.Chain opens the ChainStory page, any other type the Event page, and a
			// missing record keeps the ChainStory default.
			var page = SeqTimeDrive.PageType.ChainStory;

			var chainStoryID = DataManager.localMap._selectedChainStoryID;
			var chainStoryInfo = DataManager.chainStory.FindMstData(chainStoryID);
			if(chainStoryInfo != null) {
				var type = chainStoryInfo.type;
				if(type == QuestType.Chain) {
					page = SeqTimeDrive.PageType.ChainStory;
				} else {
					page = SeqTimeDrive.PageType.Event;
				}
			}
			DataManager.localMap.SetTimeDrivePage(page);

			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black);
			return;
		}

		if(seq.IsClickRaid()) {
			// Stores the selected raid with ChainStory raid mode in local map data before
			// switching to the Raid map.
			DataManager.localMap.SetRaidMode(LocalDataMap.RaidMode.ChainStory, seq.GetSelectedRaidID());
			StartTransitionAndSetState(MapType.Raid, FaderType.Black);
			return;
		}
	}

	void ST_MainDailyBattle()
	{
		var seq = (SeqDailyBattle)_activeSeq;
		// 遷移するか
		if(seq.IsClickHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsClickBack()) {
			DataManager.localMap.SetTimeDrivePage(SeqTimeDrive.PageType.Event);

			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black);
			return;
		}
	}

	void ST_MainHome()
	{
		var seq = (SeqHome)_activeSeq;
		if(seq.IsClickTimeDrive()) {
			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black); return;
		}

		if(seq.IsClickSearch()) {
			StartTransitionAndSetState(MapType.Search, FaderType.Black); return;
		}

		if(seq.IsClickedRaidBook()) {
			StartTransitionAndSetState(MapType.RaidBook, FaderType.Black); return;
		}

		if(seq.IsClickRaid()) {
			StartTransitionAndSetState(MapType.Raid, FaderType.Black); 
			return;
		}

		if(seq.IsClickChainStory()) {
			StartTransitionAndSetState(MapType.ChainStory, FaderType.Black);
			return;
		}

		if(seq.IsClickSubjugation()) {
			StartTransitionAndSetState(MapType.Subjugation, FaderType.Black); return;
		}

		if (seq.IsClickGreatBattle())
		{
			StartTransitionAndSetState(MapType.GreatBattle, FaderType.Black); return;
		}

		if(seq.IsClickPast()) {
			// The chosen area and place go into the static IDs before the fade starts.
			_currentAreaID = seq.GetSelectedPastID();
			_currentPlaceID = seq.GetSelectedPlaceID();
			StartTransitionAndSetState(MapType.Past, FaderType.Black); 
			return;
		}
	}

	void ST_MainPast()
	{
		var seq = (SeqPast)_activeSeq;
		// 遷移するか
		if(seq.IsGotoTimeDrive()) {
			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black); return;
		}

		if(seq.IsGotoSearch()) {
			StartTransitionAndSetState(MapType.Search, FaderType.Black); return;
		}

		if(seq.IsGotoHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		// If IsGotoAnotherPast is still true when Initialize runs, the current SeqPast is kept and
		// re-initialized instead of recreated.
		if(seq.IsGotoAnotherPast()) {
			StartTransitionAndSetState(MapType.Past, FaderType.Black); return;
		}

	}

	void ST_MainRaid()
	{
		var seq = (SeqRaid)_activeSeq;
		// 遷移するか
		if(seq.IsClickHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); 
			return;
		}

		if(seq.IsClickBack()) {
			StartTransitionAndSetState(MapType.RaidBook, FaderType.Black);
			return;
		}
	}

	void ST_MainSearch()
	{
		var seq = (SeqSearch)_activeSeq;
		if(seq.IsGotoHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsGotoPast()) {
			StartTransitionAndSetState(MapType.Past, FaderType.Black); return;
		}
	}

	void ST_MainRaidBook()
	{
		var seq = (SeqRaidBook)_activeSeq;
		// 遷移するか
		if(seq.IsGoToHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsGoToRaid()) {
			StartTransitionAndSetState(MapType.Raid, FaderType.Black); return;
		}
	}

	void ST_MainSubjugation()
	{
		var seq = (SeqSubjugation)_activeSeq;
		// 遷移するか
		if(seq.IsClickHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsClickBack()) {
			DataManager.localMap.SetTimeDrivePage(SeqTimeDrive.PageType.Event);
			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black); return;
		}
	}

	void ST_MainTimeDrive()
	{
		var seq = (SeqTimeDrive)_activeSeq;

		if(seq.IsGotoHome()) {
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if(seq.IsChangeAge()) {
			// Area 1 pairs with Home. From area 1, picking 1 fades to Home and any other area
			// plays the time-leap to it; from another area, picking 1 plays the effect back home,
			// picking the current area fades straight into Past, and any other plays the effect.
			// Example: current 3, picked 7 sets _currentAreaID to 7 and enters TDMoveToPast.
			if( _currentAreaID == 1 ) {
				int next = seq._selectedAreaID;
				if(next == 1) {
					StartTransitionAndSetState(MapType.Home, FaderType.Black);
				} else {
					_currentAreaID = next;
					_stateMachine.SetNextStateImmediate(State.TDMoveToPast);
				}
			} else {
				int now = _currentAreaID;
				int next = seq._selectedAreaID;
				if(next == 1) {
					_stateMachine.SetNextStateImmediate(State.TDMoveToHome);
				} else if(next == now) {
					StartTransitionAndSetState(MapType.Past, FaderType.Black);
				} else {
					_currentAreaID = next;
					_stateMachine.SetNextStateImmediate(State.TDMoveToPast);
				}
			}
			return;
		
		}

		if(seq.IsClickedRaid()) {
			StartTransitionAndSetState(MapType.Raid, FaderType.Black); return;
		}

		if(seq.IsClickedDailyBattle()) {
			StartTransitionAndSetState(MapType.DailyBattle, FaderType.Black); return;
		}

		if(seq.IsClickedSubjugation()) {
			StartTransitionAndSetState(MapType.Subjugation, FaderType.Black); return;
		}

		if (seq.IsClickedGreatBattle())
		{
			StartTransitionAndSetState(MapType.GreatBattle, FaderType.Black); return;
		}

		if (seq.IsClickedChainStory()) {
			StartTransitionAndSetState(MapType.ChainStory, FaderType.Black); return;
		}
	}

	void ST_MainGreatBattle()
	{
		var seq = (SeqGreatBattleBriefing)_activeSeq;

		if (seq.IsGotoHome())
		{
			StartTransitionAndSetState(MapType.Home, FaderType.Black); return;
		}

		if (seq.IsClickBack())
		{
			StartTransitionAndSetState(MapType.TimeDrive, FaderType.Black);
			return;
		}
	}

	void ST_Menu_Enter()
	{
		ResetFlg();

		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			// The menu opens with OnTransition as its callback, so menu entries raise the same map
			// or scene flags as sub-maps do.
			menu.Bringin(OnTransition);
		}
	}

	void ST_Menu_Exit()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			menu.Dismiss();
		}
	}

	void ST_Menu()
	{
		// The menu closes back to Main on a second menu tap, Android back or its go-home button;
		// the Exit handler dismisses it.
		MapCommonInterface._mainMenu.UpdateOutside();

		if(_onChangeSeq) {
			_stateMachine.SetNextStateImmediate(State.OtherScene);
			return;
		}

		if(_onChangeMapSeq) {
			_transitionDesc.PreTransitionMap();
			StartTransitionAndSetState(_transitionDesc._mapType, FaderType.Black);
			return;
		}

		// _onClickMenu was cleared on entering Menu, so this is a fresh tap made while the menu is
		// open.
		if(_onClickMenu || SequenceManager.IsAndroidBack()) {
			Sound.SE.PlaySE("SE_CANCEL");
			_stateMachine.SetNextStateImmediate(State.Main);
			return;
		}

		if(MapCommonInterface.DidClickedGoHome()) {
			_stateMachine.SetNextStateImmediate(State.Main);
			return;
		}
	}

	void ST_PlayerInfoDetail_Enter()
	{
		ResetFlg();
		// Parent is the shared widget root; the panel is destroyed in the Exit handler, so this
		// null check creates it on every visit.
		if(_playerInfoDetail == null) {
			var parent = _goNull;
			_playerInfoDetail = PanelPlayerInfoDetail.Create(parent);
		}
		_playerInfoDetail.Bringin();
	}

	void ST_PlayerInfoDetail_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _playerInfoDetail);
	}

	void ST_PlayerInfoDetail()
	{
		// The panel decides when it closes; this state only waits for that.
		if(_playerInfoDetail.IsEnd()) {
			_stateMachine.SetNextStateImmediate(State.Main);
			return;
		}
	}

	void ST_SearchTicketInfo_Enter()
	{
		ResetFlg();

		// Static info dialog; closing it in any way returns straight to Main.
		HomeInfoWindow.Show(
			(bool ret)=>
			{
				_stateMachine.SetNextStateImmediate(State.Main);
			},
			PanelCommonDialog.TitleType.TextOnly,
			"探索チケット",
			"CITYを探索する際に必要なアイテムです。\nCITY探索では、行動を共にしたリライターとの\n絆ストーリーを読むことができます。",
			"OK", null, true, true, PanelCommonDialog.WindowType.TypeHome);
	}

	
	void ST_SkipTicketInfo_Enter()
	{
		ResetFlg();

		HomeInfoWindow.Show(
			(bool ret)=>
			{
				_stateMachine.SetNextStateImmediate(State.Main);
			},
			PanelCommonDialog.TitleType.TextOnly,
			"襲来スキップ",
			"「襲来」にてバトルをスキップする際に必要なアイテムです。\n1度でもSランクを獲得したクエストで使用できます。",
			"OK", null, true, true, PanelCommonDialog.WindowType.TypeHome);
	}

	void ST_PremiumInfo_Enter()
	{
		ResetFlg();

		// A coroutine is used so the web dialog can be pumped every frame outside the state
		// machine's own update.
		StartCoroutine(CoShowWebView());
	}

	/// <summary>
	/// Opens the monthly billing info web page and pumps the dialog each frame until its done or
	/// transition callback fires; either way the dialog is destroyed and the state returns to Main.
	/// </summary>
	IEnumerator CoShowWebView()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		PanelWebDialog webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");

		webDialog.name = "Panel_Web";

		bool onDone = false;
		MapTransitionDesc transDesc = null;

		webDialog._title = "INFORMATION";
		webDialog._url = DataManager.accessor.getWebURL(WebConstants.URL.MonthlyBillingInfo);
		webDialog._doneCallback = () => { onDone = true; transDesc = null; };
		webDialog._transitionCallback = (MapTransitionDesc desc) => { onDone = true; transDesc = desc; };

		webDialog.CreateAndBringin();
		while(onDone == false) {
			webDialog.UpdateOutside();

			yield return null;
		}

		WcUtil.SafeDestroyGameObject(ref webDialog);

		_stateMachine.SetNextStateImmediate(State.Main);
	}

	// 時空ゲート to パスト
	void ST_TDMoveToPast_Enter()
	{
		// The sub-map is destroyed before the effect so only the time-leap widget is shown;
		// ProcEnter here pairs with ProcExit in the Exit handler.
		if(_activeSeq != null) {
			WcUtil.SafeDestroyGameObject(ref _activeSeq);
		}

		ResetFlg();

		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.Timeleap);

		//後は任せた！！
		_effectTimeleap = WidgetUtil.Create<GadgetEffectTimeleap>("2D_WC/Prefab/Map/Panel_Map_Timeleap", _goNull);

		int yearCur = _currentAreaID;
		daAreaInfo area = DataManager.map.getArea(yearCur);

		// Asset bundle loading for the target past map is requested while the effect plays.
		MapUtil.LoadRequestAssetbundlePastMap(yearCur);

		// Start year for the effect is the first non-empty of: the main quest year when the main
		// quest is in this area, the last played year saved locally, then the area's master
		// start_year.
		string startYearText = null;
		{
			var quest = DataManager.quest;
			if(quest.GetMainQuestAreaID() == yearCur) {
				startYearText = quest.GetMainQuestYear();
			}

			if(startYearText.IsNullOrEmpty()) {
				startYearText = MapLocalSave.GetLastPlayedYear(yearCur);
			}

			if(startYearText.IsNullOrEmpty()) {
				startYearText = area.start_year;
			}
		}

		// An optional BC or AD prefix is stripped and BC clears isAD. Example: "BC300" gives 300
		// with isAD false; "AD1600" and "1600" give 1600 with isAD true. If parsing fails,
		// TryParse leaves startYearInt at 0.
		bool isAD = true;
		if(startYearText.StartsWith("BC")) {
			isAD = false;
			startYearText = startYearText.Substring(2);
		} else if(startYearText.StartsWith("AD")) {
			startYearText = startYearText.Substring(2);
		}

		int startYearInt = 0;
		if(int.TryParse(startYearText, out startYearInt) == false) {
			// data error
		}

		_effectTimeleap.PlayEffect(startYearInt, isAD);
	}

	void ST_TDMoveToPast_Exit()
	{
		MapCommonInterface.ProcExit(MapCommonInterface.ProcState.Timeleap);
		WcUtil.SafeDestroyGameObject(ref _effectTimeleap);

	}

	void ST_TDMoveToPast()
	{
		// The effect is ticked here each frame; once it reports the end, the default white fade
		// leads into Initialize for the Past map at _currentAreaID.
		_effectTimeleap.UpdateOutside();

		if(_effectTimeleap.IsEnd()) {
			StartTransitionAndSetState(MapType.Past);
		}
	}

	void ST_TDMoveToPresent_Enter()
	{
		if(_activeSeq != null) {
			WcUtil.SafeDestroyGameObject(ref _activeSeq);
		}

		ResetFlg();

		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.Timeleap);

		_effectTimeleap = WidgetUtil.Create<GadgetEffectTimeleap>("2D_WC/Prefab/Map/Panel_Map_Timeleap", _goNull);

		// The trip back always shows area 1's start year as AD.
		daAreaInfo area = DataManager.map.getArea(1);

		int startYearInt = 1999;
		if(int.TryParse(area.start_year, out startYearInt) == false) {
			// data error
		}

		_effectTimeleap.PlayEffect(startYearInt, true);
	}

	void ST_TDMoveToPresent_Exit()
	{
		MapCommonInterface.ProcExit(MapCommonInterface.ProcState.Timeleap);

		WcUtil.SafeDestroyGameObject(ref _effectTimeleap);
	}

	void ST_TDMoveToPresent()
	{
		_effectTimeleap.UpdateOutside();

		if(_effectTimeleap.IsEnd()) {
			StartTransitionAndSetState(MapType.Home);
		}
	}

	void ST_OtherScene_Enter()
	{
		ResetFlg();

		// PreChangeSequence runs before SequenceManager switches to the stored scene with the
		// stored transition type.
		_transitionDesc.PreChangeSequence();
		SequenceManager.ChangeSequence(_transitionDesc._sceneName, _transitionDesc._trasType);
	}

	/// <summary>
	/// Sub-map callback for a plain scene change; only scene name and transition type are filled
	/// in.
	/// </summary>
	void OnChangeSequence(string nextScene, TransitionType transType)
	{
		_onChangeSeq = true;
		var desc = new MapTransitionDesc();
		desc._sceneName = nextScene;
		desc._trasType = transType;
		_transitionDesc = desc;
	}

	/// <summary>
	/// Shared by sub-maps, notifications and the menu: a desc whose scene is "Map" rebuilds this
	/// map with desc._mapType, any other scene is left for.
	/// </summary>
	void OnTransition(MapTransitionDesc desc)
	{
		if(desc._sceneName == "Map") {
			_onChangeMapSeq = true;
		} else {
			_onChangeSeq = true;
		}

		_transitionDesc = desc;
	}

	/// <summary>
	/// Public entry for the menu button; in tutorial mode the tutorial is also told about the tap.
	/// </summary>
	public void OnTapMenu()
	{
		_onClickMenu = true;
		if(SequenceManager.IsTutorial()) {
			_mapTutorial.OnTapGUI();
		}
	}

	/// <summary>
	/// Tutorial queries check _activeSeq's type before casting and return false when another
	/// sub-map, or none, is active.
	/// </summary>
	public bool TutorialIsEndGadgetDriveFadein()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.TimeDrive) {
			var seemap = (SeqTimeDrive)_activeSeq;
			return seemap.IsReady();
		}

		return false;
	}

	public bool TutorialIsEndTimeDrive2PastEffect()
	{
		// True only when the Past sub-map is active and the machine is in Main, so a map still
		// initializing, playing effects or showing notifications does not count.
		return (_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past && _stateMachine.CurrentState == State.Main);
	}

	public bool TutorialIsEndTimeDrive2HomeEffect()
	{
		return (_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Home && _stateMachine.CurrentState == State.Main);
	}

	//過去についた.ぷっぷっがぷっぷっよりあとなのでステートIDを弄らずこんな感じ...
	public bool TutorialIsEndPastMapFadeIn()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsReady();
		}
	
		return false;
	}
	public bool TutorialIsEndHomeFadeIn()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Home) {
			var seq = (SeqHome)_activeSeq;
			return seq.IsReady();
		}
	
		return false;
	}
	

	public bool TutorialIsEndQuestListFadeIn()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsEndQuestListFadeIn();
		}

		return false;
	}


	public bool TutorialIsEndPastHelperListFadeIn()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsEndHelperListFadeIn();
		}

		return false;
	}

	public bool TutorialIsStartClearBonus()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsStartClearBonus();
		}

		return false;
	}


	public bool TutorialIsEndClearBonus()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsEndClearBonus();
		}

		return false;
	}


	public bool TutorialIsEndTreasureBox()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsEndOpenTreasureBox();
		}

		return false;
	}

	public bool TutorialIsEndBossBattleOpen()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.IsEndOpenBossBattle();
		}

		return false;
	}

	public bool TutorialIsEndMenuOpen()
	{
		if(MapCommonInterface._mainMenu != null) {
			return MapCommonInterface._mainMenu.IsEndOpen();
		}

		return false;
	}

	/// <summary>
	/// The Get methods hand UI objects to the tutorial and return null when the matching sub-map or
	/// menu does not exist.
	/// </summary>
	public GameObject GetSearchElem(DispSearchPlaceInfoWithQuest.Type findType, bool isQuest)
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Search) {
			var seq = (SeqSearch)_activeSeq;
			return seq.GetSearchElem(findType, isQuest);
		}

		return null;
	}

	public GameObject GetSearchConfirmOK()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Search) {
			var seq = (SeqSearch)_activeSeq;
			return seq.GetSearchConfirmOK();
		}

		return null;
	}

	public GameObject GetSearchStopBtn()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Search) {
			var seq = (SeqSearch)_activeSeq;
			return seq.GetSearchStopBtn();
		}

		return null;
	}

	public GameObject GetMenuBtn()
	{
		return MapCommonInterface._menuBtn;
	}

	public GameObject GetPresentBtn()
	{
		return HomeCommonInterface._btnPresent;
	}

	public UIButton GetMenuHomeBtn()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			return menu.GetMenuHomeBtn();
		}

		return null;
	}

	public UIButton GetMenuPartyBtn()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			return menu.GetMenuPartyBtn();
		}

		return null;
	}

	public UIButton GetMenuWeaponBtn()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			return menu.GetMenuWeaponBtn();
		}

		return null;
	}

	public UIButton GetMenuGachaBtn()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			return menu.GetMenuGachaBtn();
		}

		return null;
	}

	public UIButton GetMenuExchangeBtn()
	{
		var menu = MapCommonInterface._mainMenu;
		if(menu != null) {
			return menu.GetMenuExchangeBtn();
		}

		return null;
	}

	public UIPanel GetGadgetPanel()
	{
		// Reads the static button only when the HomeCommonInterface singleton instance exists.
		if(SingletonMonoBehaviour<HomeCommonInterface>.Instance != null) {
			var obj = HomeCommonInterface._btnTimeDrive;
			if(obj != null) {
				return obj.GetComponent<UIPanel>();
			}
		}

		return null;
	}

	public TDEraElem GetTimeDriveAgePanel(int areaId)
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.TimeDrive)
		{
			var seq =(SeqTimeDrive) _activeSeq;
			return seq.GetPanel(areaId);
		}

		return null;	
	}

	public GameObject GetSearchBtn() {
		return HomeCommonInterface._btnSearch;
	}

	public GameObject GetPastMapExit() {
		return PastCommonInterface._goBack;
	}

	public PastPlaceIcon GetLandmarkIcon(int id)
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.GetLandmarkIcon(id);
		}

		return null;
	}

	public MapQuestListElem GetPastQuestListItem(int index)
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.GetQuestListItem(index);
		}

		return null;
	}

	public GameObject GetPastQuestListExitObject()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.GetQuestListExitObject();
		}

		return null;
	}


	public GameObject GetPastHelperListPanel()
	{
		if(_activeSeq != null && _activeSeq._type == _BaseSeqSubMap.Type.Past) {
			var seq = (SeqPast)_activeSeq;
			return seq.GetHelperListPanel();
		}

		return null;
	}
}
