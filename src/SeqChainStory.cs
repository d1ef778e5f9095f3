/*
 * Runs the chain story map screen. CoInit reads master data and fetches the unlock conditions of
 * the next locked quest. It then builds a DispChainStory (quest list, clear count, selected index)
 * and RefreshUI draws it into the scroll view and main view. A StateMachine<State>, ticked by
 * UpdateOutside, handles input through click flags that UI callbacks set and ST_Idle consumes;
 * each sub-panel is built in its state's enter handler and torn down in its exit handler. After a
 * battle, drama or time-limited map, InitialEffect compares an earlier DispChainStory with a fresh
 * one to play step, reward, unlock and completion effects, then returns to Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SeqChainStory : _BaseSeqSubMap
{
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/Panel_ChainStory";

	// イベントへのエフェクト
	private const string kResPathChainComplete = "2D_WC/Prefab/Map/ChainStory/EfScEffectChainFinish";
	/// <summary>
	/// Prefab paths for the unlock effect placed over a quest element (CoEffectUnlock) and for the
	/// full-chain completion effect (CoEffectChainComplete); both are created under
	/// cachedGameObject and destroyed once IsDone reports true.
	/// </summary>
	private const string kResPathEfQuestUnlock	= "2D_WC/Prefab/Map/ChainStory/ChainQuestUnLocked";
	
	/// <summary>
	/// Scroll list of quest elements; most effect coroutines check it for null and skip their
	/// animation when it is missing, but CoEffectScrollNextPlateToCenter and
	/// CoEffectSpecialRewardIconDark use it directly.
	/// </summary>
	[SerializeField] private ChainQuestScrollView _chainQuestScrollView;
	/// <summary>
	/// UI roots that SetActiveImpl shows or hides together; Reset fills it with the five anchor and
	/// background children, and null entries are skipped.
	/// </summary>
	[SerializeField] private GameObject[] _goNullArr;
	/// <summary>
	/// Header view showing clear progress, background and summary; RefreshUI and CoEffectQuestClear
	/// skip it when null.
	/// </summary>
	[SerializeField] private ChainStoryMainView _mainView;

	/// <summary>
	/// Dialogs created by the enter handlers of their states; the condition and reward panels are
	/// destroyed on exit, while the hero window is destroyed and the SP effect window only hidden.
	/// </summary>
	private ChainQuestConditionNormal _conditionNormal;
	private ChainRewardDialog _rewardDialog;
	private PanelRevenantInfo _heroDetailWindow;
	private MapSpEffectWindow _spEffectWindow;

	/// <summary>
	/// Built once in CoInit for this story; RefreshUI uses its list length to enable the SP effect
	/// indicator and ST_ConfirmSpEffect_Enter passes the list to the window.
	/// </summary>
	private DispMapSpEffectRevenantCache _diSpEffectRevenantCache;

	// 全部で必要な情報
	private DispChainStory _diChainStory;
	/// <summary>
	/// Raid chosen from the condition panel; read by the caller through GetSelectedRaidID once the
	/// state reaches GotoRaid.
	/// </summary>
	private int _selectedRaidID;
	private int _selectedHeroID;

	// 選択されたElemの情報
	private DispChainQuestInfo _selectedDispInfo;	
	/// <summary>
	/// Raised by ST_Idle and ST_LackofAP once they start an action, so later frames in the same
	/// state ignore input; ResetFlg in the next state's enter clears it back to 0.
	/// </summary>
	private int _substate;
	/// <summary>
	/// Set by OnClickBack and also by the hero detail and SP effect windows' close callbacks, so
	/// its meaning depends on the current state.
	/// </summary>
	private bool _onClickBack;
	private bool _onClickDetail;
	private bool _onClickCondition;
	private bool _onClickElem;
	private bool _onClickSpEffect;
	private bool _onClickSpReward;
	private StateMachine<State> _statemachine;
	/// <summary>
	/// Stays null unless CoHttpGetFinishedConditions receives a response for a still-locked quest;
	/// passed to DispChainQuestInfoCache as-is.
	/// </summary>
	private GameFinishedCondition[] _gaFinishedCondArr;
	/// <summary>
	/// Source of the quest element list for CreateDispChainStory and RefreshUIToLatest; built in
	/// CoInit after the finished conditions are known.
	/// </summary>
	private DispChainQuestInfoCache _dispInfoCache;
	/// <summary>
	/// Helper sequences: the quest detail one is rebuilt on each entry and deleted on exit, while
	/// the AP check and party selection ones are added as components once and reused.
	/// </summary>
	private	SeqSubMapQuestDetail _seqsubQuestDetail;
	private SeqSubMapQuestValidation _seqsubAPCheck;
	private SeqSubMapSelectHelperAndParty _seqsubPreBattle;

	//演出数値
	[SerializeField] private float _waitDurationEffectUnlock = 1.0f;
	/// <summary>
	/// Delay before CoEffectUnlock's background UI rebuild runs, so the rebuild does not disturb
	/// the unlock animation.
	/// </summary>
	[SerializeField] private float _refreshUIDuration = 1.0f;
	/// <summary>
	/// Seconds passed to StartAutoScroll when centring the next plate after a special reward.
	/// </summary>
	[SerializeField] private float _autoScrollTime = 0.5f;

    /// <summary>
    /// Only the states registered in Awake have handlers; the Goto states have none and act as end
    /// markers that the IsClick methods and the caller read after a scene change has been
    /// requested.
    /// </summary>
    enum State
	{
		None = 0,
		Idle,
		Exception,
		
		QuestDetail, 			//クエスト詳細表示
		LackofAP,				//APが足りないので回復アイテムを選択Window表示

		PreBattle, 				//クエスト挑戦前

		ConfirmDrama,			//演出が始まる確認
		HttpEntryQuest,			//演出へのHttp通信

		//開放条件パネル表示
		ConfirmUnlockConditionsNml,//通常の開放条件

		//ヒーロー詳細
		HeroDetail,				//召喚士詳細

		//通常の開放条件
		ConfirmNotPlayableAsMain,	//メインストーリー進行による開放条件
		ConfirmNotClearCondition,	//各クエストクリアによる開放条件

		//ReWard表示
		ConfirmSpecialReward,	//特別routeで貰えるReward
		
		ConfirmEventEnd,		//イベントが終了している
		
		ConfirmSpEffect,		//SPエフェクターリスト表示

		GotoBack, 				//戻る
		GotoBattle, 			//バトル画面へGoto
		GotoHome,				//ホーム画面
		
		GotoParty, 				//パーティ画面
		GotoRaid,				//Raid画面へ
		GotoOther, 				//他の画面へ
	}

    //	初期化に使うProperty
	public override _BaseSeqSubMap.Type _type { get { return _BaseSeqSubMap.Type.ChainStory; } }

	/// <summary>
	/// True once the machine has entered GotoHome, which happens from Idle, detail, condition,
	/// reward, SP effect or exception states when the common home button is clicked.
	/// </summary>
	public bool IsClickHome()
	{
    	return _statemachine.CurrentState == State.GotoHome;
	}
    
	public bool IsClickBack()
	{
    	return _statemachine.CurrentState == State.GotoBack;
	}
    
	public bool IsClickRaid()
	{
    	return _statemachine.CurrentState == State.GotoRaid;
	}

	/// <summary>
	/// Only meaningful after ST_ConfirmUnlockConditionsNml has moved to GotoRaid; before that it
	/// holds 0 or a raid from an earlier pick.
	/// </summary>
	public int GetSelectedRaidID()
	{
    	return _selectedRaidID;
	}

	/// <summary>
	/// Returns at once; the callback fires when CoInit finishes, and on the opening-drama path it
	/// is never called because a scene change takes over.
	/// </summary>
	public override void Initialize(System.Action callback)
	{
		StartCoroutine( CoInit( callback ) );
	}
	
	/// <summary>
	/// Order matters: finished conditions must be fetched before _dispInfoCache is built, and the
	/// cache must exist before CreateDispChainStory reads it; the state chosen at the end depends
	/// on how the screen was entered.
	/// </summary>
	IEnumerator CoInit(System.Action endCallback)
	{
		//ChainStory(BG)のBGMを再生開始
		Sound.BGM.Play("BGM_EVENT_field", 0.0f);

		// localMap is read once here; later reads of the same fields go through
		// DataManager.localMap directly.
		LocalDataMap localMap = DataManager.localMap;
		//使うChainStoryのStoryIDを決定
		int storyID = DataManager.localMap._selectedChainStoryID;

		//SPエフェクトの情報を作る
		_diSpEffectRevenantCache = new DispMapSpEffectRevenantCache();
		// Built before any early exit so _diSpEffectRevenantCache is set on all paths that reach
		// RefreshUI or the SP effect window.
		_diSpEffectRevenantCache.Create(
			DispTDEventInfo.EventType.ChainStory
			,storyID
			);
		
		//振ってきた連鎖IDのマスターデータを取る
		MstChainStoryInfo mstChainInfo = DataManager.chainStory.FindMstData(storyID);
		// With no master data the callback runs without choosing a state, so the machine keeps the
		// state it was given in Awake.
		if(mstChainInfo == null)
		{
			endCallback();
			yield break;
		}
		
		// === Shrot Cut Even End
		if(localMap._chainStoryUseParam == LocalDataMap.EventUseParam.EventID
			&& !mstChainInfo.IsHolding()
		) {
			// Entered by event ID after the event has stopped holding: skip all loading and show
			// the event-ended message, which then leads to GotoBack.
			_statemachine.SetNextState(State.ConfirmEventEnd);
			endCallback();
			yield break;
		}

		// === Shrot Cut Op
		//オープニングがひつようなら Initializeを中止して、オープニングに移行
		if(mstChainInfo.DoExistOpening())
		{
			// An opening quest that is still current means the opening has not been played, so the
			// screen hands off to the opening drama instead of building the list.
			QuestCurrent qc = DataManager.quest.findCurrent( mstChainInfo.opening_id );
			if(qc != null)
			{
				//Op
				yield return StartCoroutine( CoHttpDramaOP( qc.id, storyID ) );
				// endCallback is not called on this path; CoHttpDramaOP either changes to the
				// Event sequence or shows an error window that leads to the time-limited map.
				yield break;
			}
		}
		
		// 必要な情報を収集
		yield return StartCoroutine(CoHttpGetFinishedConditions(mstChainInfo));
		// _gaFinishedCondArr may still be null here when the next quest is already unlocked or the
		// episode data is missing.
		_dispInfoCache = new DispChainQuestInfoCache(storyID, _gaFinishedCondArr);
		
		#region 基本情報を取得
		DispChainStory diChainStory = null;
		LocalDataMap.EventUseParam useParamType = localMap._chainStoryUseParam;
		// Entry by event ID always builds fresh display data from the cache and current clear
		// count.
		if(useParamType == LocalDataMap.EventUseParam.EventID)
		{
			diChainStory = CreateDispChainStory(storyID, mstChainInfo.type);
			
			LocalDataMap.ChainStoryMode chainStoryMode = DataManager.localMap._chainStoryMode;
			
			// 演出あり TimeDriveモードからの入場
			if(chainStoryMode == LocalDataMap.ChainStoryMode.TimeDrive 
				&& IsNeedUnlockEffect(diChainStory)
			) {
				//ロック前に情報を戻す 選択されたQuestの情報のみ演出に必要
				diChainStory = diChainStory.DeepCopy();
				
				// The copy re-locks the selected quest and clears its condition flags and step, so
				// the screen first shows it locked and CoEffect's TimeDrive branch can animate it
				// opening against a freshly built DispChainStory.
				DispChainQuestInfo diQuestInfo = diChainStory._diChainInfoList[ diChainStory._selectedIdx ];
				diQuestInfo._lock = true;
				diQuestInfo._conditionClearArr = new bool[ diQuestInfo._conditionArr.Length ];
				diQuestInfo._stepNow = 0;
			}
		}
		else if(useParamType == LocalDataMap.EventUseParam.EventDisp)
		{
			LocalDataMap.ChainStoryMode chainStoryMode = DataManager.localMap._chainStoryMode;
			// EventDisp reuses saved display data so effects can run from the pre-battle or
			// pre-drama state to the new one.
			MapConstants.MapBattleResult result = DataManager.quest._lastPlayedQuestResult;
			
			//戦闘から帰ってきて、戦闘に負けているとき
			if( chainStoryMode == LocalDataMap.ChainStoryMode.Battle
				&& result == MapConstants.MapBattleResult.Lose
			) {
				// After a loss there is no progress to animate, so the current state is shown
				// directly.
				diChainStory = CreateDispChainStory(storyID, mstChainInfo.type);
			}
			else
			{
				// Saved snapshot from before the battle or drama; may be null, which the check
				// below turns into Exception.
				diChainStory = DataManager.localMap._oldDispChainStory;
			}
		}
		else
		{
			// Any use-param value other than EventID or EventDisp is treated as an error state
			// with only home and back available.
			_statemachine.SetNextState(State.Exception);
			endCallback();
			yield break;
		}
		
		//基本情報 Exception
		_diChainStory = diChainStory;
		
		// _diChainStory is assigned before this check, so on the exception path it is null and
		// later code that reads it must not run.
		if(diChainStory == null)
		{
			_statemachine.SetNextState(State.Exception);
			endCallback();
			yield break;
		}
		#endregion
	
		//選択された情報を取る Exception
		_selectedDispInfo = null;
		{
			// Guards against an out-of-range selected index from a saved snapshot;
			// _selectedDispInfo stays null if the index is outside the list.
			int selectedIdx				= diChainStory._selectedIdx;
			List<DispChainQuestInfo> diInfoList = diChainStory._diChainInfoList;
			if(0 <= selectedIdx && selectedIdx < diInfoList.Count)
			{
				_selectedDispInfo = diInfoList[ selectedIdx ];
			}
		}
		
		//UI更新
		MstChainStoryBGInfo mstChainBGInfo = DataManager.chainStoryBG.FindMstData(storyID);
		// Draws the list focused on the selected index; on the TimeDrive effect path this draws
		// the re-locked copy.
		RefreshUI( diChainStory, mstChainInfo, diChainStory._selectedIdx, mstChainBGInfo );
		
		// Jump状態
		LocalDataMap.ChainStoryMode mode = DataManager.localMap._chainStoryMode;
		// Entry from party selection resumes the pre-battle party screen; every other mode, known
		// or not, starts in Idle.
		switch(mode)
		{
			case LocalDataMap.ChainStoryMode.HomeBanner: 	//ホーム画面のバナーから入場
			case LocalDataMap.ChainStoryMode.TimeDrive:  	//時限からの入場 LocalDataMap.EventUseParam.EventID)
			case LocalDataMap.ChainStoryMode.MainMenu:  	//ショートカットなし ChainStoryListから入場する場合
				_statemachine.SetNextState(State.Idle);		//ここで初期化が終了
			break;
			
			// Returning from the party editor reopens the helper-and-party screen for the quest
			// chosen before leaving.
			case LocalDataMap.ChainStoryMode.SelectParty:	//バトル前のパーティ選択からの入場 LocalDataMap.EventUseParam.EventID)
				_statemachine.SetNextState(State.PreBattle);
			break;
			
			case LocalDataMap.ChainStoryMode.Battle: // バトルからの入場
			case LocalDataMap.ChainStoryMode.Drama:  // ドラマからの入場
				_statemachine.SetNextState(State.Idle);
			break;
			
			default:
				_statemachine.SetNextState(State.Idle);
			break;
		}
		
		// Reached only when the display data was built; the next state has already been requested
		// above.
		endCallback();
	}
	
	/// <summary>
	/// Builds a new DispChainStory from the current cache and server-side clear count; used both
	/// for the initial screen and as the "new" side of effect comparisons.
	/// </summary>
	DispChainStory CreateDispChainStory(int storyID, QuestType type)
	{
		//DispChainStory取得(これが連鎖情報)
		DispChainStory diChainStory 		= new DispChainStory();
		
		//List<> row.1 ==========
		List<DispChainQuestInfo> diInfoList = _dispInfoCache.GetDispInfoList();
		diChainStory._diChainInfoList 	= diInfoList;
		
		//row.2 ==========
		int clearCnt 					= DataManager.chainStory.FindClearCnt(storyID);
		diChainStory._clearCnt 			= clearCnt;
		
		//row.3 ==========
		diChainStory._storyID			= storyID;
		diChainStory._type 				= type; // チェーンイベント or コラボ
		
		//row.4
		diChainStory._selectedIdx = GuessSelectedIdx(diChainStory);
		
		return diChainStory;
	}
	
	/// <summary>
	/// Picks the list index of the quest the player should play next, falling back to 0 whenever
	/// data is missing or the chain is fully cleared.
	/// </summary>
	int GuessSelectedIdx(DispChainStory diChainStory)
	{
		if(diChainStory == null)
		{
			return 0;
		}
		
		List<DispChainQuestInfo> diInfoList = diChainStory._diChainInfoList;
		if(diInfoList == null)
		{
			return 0;
		}
		
		EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo( diChainStory._storyID, diChainStory._type);
		if(epiInfo == null)
		{
			return 0;
		}
		
		int[] qidArr = epiInfo.quest;
		if(qidArr == null)
		{
			return 0;
		}
		
		int clearCnt = diChainStory._clearCnt;
		// Example: with episode quests [101, 102, 103] and clearCnt 1, the next quest is 102; with
		// clearCnt 3 every quest is cleared, the index falls outside the array and 0 is returned.
		if(clearCnt < 0 || qidArr.Length <= clearCnt)
		{
			return 0;
		}
		
		int curQuestID = qidArr[ clearCnt ];
		// Matches by quest ID rather than by position, because the display list order is not
		// assumed to follow the episode's quest array; a missing match falls back to 0.
		int idx = diInfoList.FindIndex(p=>p!=null && p._questID == curQuestID);
		if(idx == -1)
		{
			idx = 0;
		}
		
		return idx;
	}

	// 演出を呼ぶ
	IEnumerator CoHttpDramaOP(int qid, int storyID)
	{
		// Sends the entry request for the opening quest and polls the callback's flag each frame,
		// so the coroutine resumes only after the server has answered.
		bool bDone = false;
		DP_RESULT result = DP_RESULT.OK;
		DataManager.accessor.EntryQuest((res, msg) =>
		{
			result = res;
			bDone = true;
		}
		, qid, storyID);
		// No timeout is applied; the loop relies on EntryQuest always calling back.
		while(!bDone)
		{
			yield return null;
		}
		
		daDrama drama = DataManager.drama;
		// A successful response without drama data is treated like an unknown error so the error
		// branch runs.
		if(drama == null)
		{
			result = DP_RESULT.ERR_UNKNOWN;
		}
		
		// The mode is set to Drama before the scene change so that, on return, CoInit and CoEffect
		// treat the entry as coming back from a drama.
		if(result == DP_RESULT.OK)
		{
			SeqEvent.SetDramaInfo(drama.dramaID, drama.chapter, drama, storyID);
			DataManager.localMap.SetChainStoryMode(LocalDataMap.ChainStoryMode.Drama, storyID);
			ChangeSequence("Event", TransitionType.FadeWait);
		}
		else
		{
			// Quest reset and event-not-arrived results get their own messages; any other failure
			// shows the generic unknown error.
			string errmsg = null;
			if(result == DP_RESULT.ERR_REFRESH_QUEST_DATA)
			{
				errmsg = Message.Get(Message.Error.QuestReset);
			}
			else
			if(result == DP_RESULT.ERR_QUEST_NOT_ARRIVAL)
			{
				errmsg = Message.Get(Message.GameInfo.EventFinished);
			}
			else
			{
				errmsg = Message.Get(Message.Error.Unknown);
			}
				
			// Whichever message is shown, closing the window leaves for the time-limited map
			// rather than staying on this screen.
			SystemWindow.SetErrorWindow(
				(b)=>{ ChangeSequenceToTimeDrive(storyID); }
				,errmsg
				,"OK"
				,null
			);
		}
	}

	/// <summary>
	/// Builds a transition to the Map scene in TimeDrive mode and passes a parameter derived from
	/// the story's quest type.
	/// </summary>
	void ChangeSequenceToTimeDrive(int storyID)
	{
		MapTransitionDesc desc 	= new MapTransitionDesc();
		desc._sceneName			= "Map";
		desc._mapType			= MapType.TimeDrive;
		
		MstChainStoryInfo mstInfo = DataManager.chainStory.FindMstData(storyID);
		QuestType type		= mstInfo.type;
		
		// Chain maps to 1, ChainCollabo and ChainEvent map to 3, and any other type also maps to
		// 1.
		int param = 0;
		if(type == QuestType.Chain)				param = 1;
		else if(type == QuestType.ChainCollabo || type == QuestType.ChainEvent)	param = 3;
		else param = 1;
		
		desc._param2			= param;
	
		ChangeSequence( desc );
	}
	
	/// <summary>
	/// Requests unlock conditions only for the quest at index clearCnt of the episode, i.e. the
	/// next one in the chain, and only when that quest is not yet current.
	/// </summary>
	IEnumerator CoHttpGetFinishedConditions(MstChainStoryInfo mstInfo)
	{
		int storyID = mstInfo.story_id;
		EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo(storyID, mstInfo.type);
		if(epiInfo == null)
		{
			yield break;
		}
		
		int[] qidArr = epiInfo.quest;
		if(qidArr == null)
		{
			yield break;
		}
		
		int clearCnt = DataManager.chainStory.FindClearCnt(storyID);
		if(clearCnt < 0 || qidArr.Length <= clearCnt)
		{
			yield break;
		}
		
		int qid = qidArr[ clearCnt ];
    	// A current entry means the quest is already unlocked, so no conditions are needed and
    	// _gaFinishedCondArr is left untouched.
    	QuestCurrent qc = DataManager.quest.findCurrent( qid );
		if(qc != null)
		{
			//Already unlocked
			yield break;
		}
		
		bool bDone = false;
		// The result code is ignored; whatever array the callback delivers, including null, is
		// stored for DispChainQuestInfoCache.
		DataManager.accessor.GetQuestFinishedConditions((res, gaFinishedCondArr)=>
		{
			_gaFinishedCondArr = gaFinishedCondArr;
			bDone = true;
		}, qid);
		while(!bDone)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Redraws both views from a DispChainStory; focusIdx is centred immediately, and the scroll
	/// view's callbacks are rebound on every call.
	/// </summary>
	void RefreshUI(DispChainStory diChainStory, MstChainStoryInfo mstChainInfo, int focusIdx, MstChainStoryBGInfo mstChainBGInfo)
	{
		if(diChainStory == null)
		{
			return;
		}
		
		int clearCnt = diChainStory._clearCnt;
		
		// Each Init call passes fresh click callbacks, which is how element, detail and condition
		// taps reach the _onClick flags.
		if(_chainQuestScrollView != null)
		{
			ChainQuestScrollView.InitDesc	 initDesc;
			initDesc					= new ChainQuestScrollView.InitDesc();
			initDesc._onClickElem	 	= OnClickElem;
			initDesc._onClickDetail		= OnClickDetail;
			initDesc._onClickCondition	= OnClickCondition;
			
			_chainQuestScrollView.Init(initDesc);
			
			MstChainStorySpecialReward[] spRewardArr = null;
			bool doExsistOpen = false;
			if(mstChainInfo != null)
			{
				spRewardArr = mstChainInfo.special_reward;
				doExsistOpen = mstChainInfo.DoExistOpening();
			}
			
			// clearCnt and the opening flag are passed alongside the list so the scroll view can
			// mark cleared elements and special reward positions.
			_chainQuestScrollView.Refresh( diChainStory._diChainInfoList, spRewardArr, clearCnt, doExsistOpen );
			
			//中央合わせ
			_chainQuestScrollView.FocusQuestElemImmidiately( focusIdx );
		}
		
		if(_mainView != null)
		{
			// questTotal is the episode's quest count, 0 when episode data is missing; together
			// with clearCnt it drives the progress display.
			EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo(mstChainInfo.story_id, mstChainInfo.type);
			int questTotal		= 0;
			if(epiInfo != null && epiInfo.quest != null)
			{
				questTotal 	= epiInfo.quest.Length;
			}
			
			// The SP effect indicator is enabled when the cache holds at least one entry.
			bool effectFlg = 1 <= _diSpEffectRevenantCache._diList.Count;
			_mainView.RefershUI(
				clearCnt
				,questTotal
				,mstChainInfo
				,mstChainBGInfo
				,effectFlg
				);
		}
	}
	
	// 各タイミングで演出を再生するかしないか
	public override bool IsNeedEffect()
	{
		// Decides whether InitialEffect should run. Drama entries always play, battle entries play
		// unless the battle was lost with stamina 1 or less, time-limited map entries play only
		// when an unlock for this story is pending, and all other modes play nothing.
		string lastSeqName = SequenceManager.GetLastSequenceName();
    	LocalDataMap.ChainStoryMode chainStoryMode = DataManager.localMap._chainStoryMode;
    	
    	// 演出画面から戻ってきたとき
    	if(chainStoryMode == LocalDataMap.ChainStoryMode.Drama)
    	{
    		return true;
    	}
    	
    	//バトルから戻ってきたとき
    	if(chainStoryMode == LocalDataMap.ChainStoryMode.Battle)
    	{
    		// The stamina check uses the last played quest's digest.
    		daQuest dq = DataManager.quest;
    		QuestDigest digest = dq.lastPlayedQuest._qd;
    		
    		// 敗北
    		if(dq._lastPlayedQuestResult == MapConstants.MapBattleResult.Lose
    		   && digest.stamina <= 1)
    		{
    			//APが足りない場合は演出中止
    			return false;
    		}
    		
    		return true;
    	}
    	
    	//TimeDriveから戻ってきたとき
		if(chainStoryMode == LocalDataMap.ChainStoryMode.TimeDrive)
    	{
    		// Uses the display data built in CoInit, which on this path is the re-locked copy.
    		return IsNeedUnlockEffect( _diChainStory );
    	}
    	
    	//演出なしのパターン
    	if (chainStoryMode == LocalDataMap.ChainStoryMode.SelectParty)
    	{
    		return false;
    	}
    	
    	return false;
    }
    
    /// <summary>
    /// True when any quest ID in the shared pending-unlock list belongs to this story's episode.
    /// Example: pending [205, 310] against episode quests [301, 310, 320] matches 310 and returns
    /// true.
    /// </summary>
    bool IsNeedUnlockEffect(DispChainStory diChainStory)
    {
    	List<int> qidList = DataManager.localMap._needChainUnlockEffectList;
    	if(qidList.Count == 0)
    	{
    		return false;
    	}
    	
    	EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo( diChainStory._storyID, diChainStory._type);
    	int[] gameQidArr = epiInfo.quest;
    	
    	// Nested scan over both lists; stops at the first match.
    	foreach(int qid in qidList)
    	{
    		foreach(int gameQid in gameQidArr)
    		{
    			if(gameQid == qid)
				{
					return true;
				}
    		}
    	}
    	
    	return false;
    }

    /// <summary>
    /// Returns at once; the callback fires when CoEffect finishes all its effects.
    /// </summary>
    public override void InitialEffect(System.Action callback)
    {
    	StartCoroutine( CoEffect(callback) );
	}
	
	/// <summary>
	/// True when the last played quest is this story's opening quest, so the drama just finished
	/// was the opening.
	/// </summary>
	bool IsEffectOP()
	{
		int storyID = DataManager.localMap._selectedChainStoryID;
		MstChainStoryInfo mstInfo = DataManager.chainStory.FindMstData(storyID);
		QuestProgressInfo qpi =  DataManager.quest.lastPlayedQuest;
				
		return qpi != null && mstInfo != null && qpi.quest_id == mstInfo.opening_id;
		
	}
	
	/// <summary>
	/// True when the last played quest is of drama kind; false when either the progress info or its
	/// digest is missing.
	/// </summary>
	bool IsEffectDramaOnly()
	{
		QuestProgressInfo qpi =  DataManager.quest.lastPlayedQuest;
		return qpi != null && qpi._qd != null && qpi._qd.kind_prm == QuestKindPrm.Drama;
	}
	
	/// <summary>
	/// Toggles every non-null root in _goNullArr; a null array makes the call a no-op.
	/// </summary>
	void SetActiveImpl(bool b)
	{
		if(_goNullArr == null)
		{
			return;
		}
		
		foreach(GameObject go in _goNullArr )
		{
			if(go == null)
			{
				continue;
			}
			
			go.SetActive(b);
		}
	}	

	/// <summary>
	/// Passed to the quest detail sub-sequence so it can hide this screen's roots and the common
	/// map UI while it is shown.
	/// </summary>
	void VisibleAllUI(bool b)
	{
		SetActiveImpl(b);

		MapCommonInterface.VisibleUI(b,b,false);
	}

	//	ここからState Mathine ==================================
	void Awake()
	{
		// Registers enter, update and exit handlers for each interactive state; a null slot means
		// the state has no per-frame or exit work, and dialog callbacks move it on instead.
		_statemachine = new StateMachine<State>(State.Idle, "SeqChainStory");
		_statemachine.Add(State.Idle,		ST_Idle_Enter, ST_Idle, null);
		_statemachine.Add(State.Exception,	ST_Exception_Enter, ST_Exception, null);
		_statemachine.Add(State.QuestDetail,ST_Detail_Enter, ST_Detail, ST_Detail_Exit);
		_statemachine.Add(State.LackofAP,	ST_LackofAP_Enter,   ST_LackofAP, null);
		_statemachine.Add(State.PreBattle,  ST_PreBattle_Enter,   ST_PreBattle, ST_PreBattle_Exit);
		_statemachine.Add(State.ConfirmDrama,  ST_ConfirmDrama_Enter, null, null);
		_statemachine.Add(State.HttpEntryQuest,ST_HttpDrama_Enter, null, null);
		_statemachine.Add(State.ConfirmUnlockConditionsNml, ST_ConfirmUnlockConditionsNml_Enter, ST_ConfirmUnlockConditionsNml, ST_ConfirmUnlockConditionsNml_Exit);
		_statemachine.Add(State.HeroDetail, ST_HeroDetail_Enter, ST_HeroDetail, ST_HeroDetail_Exit);		
		_statemachine.Add(State.ConfirmNotPlayableAsMain, ST_ConfirmNotPlayableAsMain_Enter, null, null);
		_statemachine.Add(State.ConfirmNotClearCondition, ST_ConfirmNotClearedCondition_Enter, null, null);
		_statemachine.Add(State.ConfirmSpecialReward, ST_ConfirmSpecialReward_Enter, ST_ConfirmSpecialReward, ST_ConfirmSpecialReward_Exit);
		_statemachine.Add(State.ConfirmSpEffect, ST_ConfirmSpEffect_Enter, ST_ConfirmSpEffect, ST_ConfirmSpEffect_Exit);
		_statemachine.Add(State.ConfirmEventEnd,  ST_ConfirmEventEnd_Enter, null, null);
	}

	/// <summary>
	/// Called by the owner every frame; all state handlers and transitions run from here.
	/// </summary>
	public override void UpdateOutside()
	{
		_statemachine.Update();
	}

	/// <summary>
	/// Clears every pending click so a tap made in one state is not acted on after moving to
	/// another.
	/// </summary>
	void ResetFlg()
	{
		_substate = 0;
		
		_onClickBack = false;
		_onClickDetail = false;
		_onClickCondition = false;
		_onClickElem = false;
		_onClickSpEffect = false;
		_onClickSpReward = false;
	}

	/// <summary>
	/// Entering Idle also ends any scene transition fade that was waiting for this screen.
	/// </summary>
	void ST_Idle_Enter()
	{ 
		ResetFlg();
		SequenceManager.FinishTransition();
	}
	/// <summary>
	/// Handles one input per frame in a fixed priority: home, back, element, condition, detail, SP
	/// effect, special reward.
	/// </summary>
	void ST_Idle()
	{
		// Once an element or condition click has been handled, Idle ignores all input until a
		// later state's enter calls ResetFlg.
		if(_substate != 0)
		{
			return;
		}
		
		// The common home button is checked before local flags so it wins over any pending click.
		if(MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}
		
		// The Android back flag is cleared before leaving so the next screen does not see the same
		// press.
		if(_onClickBack || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate( State.GotoBack );
		}
		else if(_onClickElem)
		{
			// Element taps only act on open, unlocked quests; other taps still raise _substate.
			_substate++;
			DispChainQuestInfo.State state = _selectedDispInfo._state;
			// Quests with a battle go through a black fade into the party screen; quests without
			// one go straight to the drama confirmation; too little AP opens the recovery flow
			// instead.
			if(state == DispChainQuestInfo.State.Open && !_selectedDispInfo._lock)
			{
				bool canPlay = MapUtil.CanPlayQuest(_selectedDispInfo._stamina);
				if(canPlay)
				{
					if(_selectedDispInfo._hasBattle)
					{
						// PreBattle is requested from the fade callback, so the state changes only
						// after the fade finishes, while _substate keeps Idle from reacting
						// meanwhile.
						SequenceManager.StartTransition(TransitionType.FadeWait, ()=> _statemachine.SetNextState(State.PreBattle), FaderType.Black);
					}
					else 
					{
						_statemachine.SetNextStateImmediate(State.ConfirmDrama);
					}
				}
				else
				{
					// MapUtil.CanPlayQuest returned false for the quest's stamina cost.
					_statemachine.SetNextStateImmediate(State.LackofAP);
				}
			}
		}
		else if(_onClickCondition)
		{
			// Condition taps open the unlock condition panel only for open quests that are still
			// locked.
			_substate++;
			DispChainQuestInfo.State state = _selectedDispInfo._state;
			if(state == DispChainQuestInfo.State.Open && _selectedDispInfo._lock)
			{
				_statemachine.SetNextStateImmediate(State.ConfirmUnlockConditionsNml);
			}
		}
		else if(_onClickDetail)
		{
			// Detail and SP effect taps do not raise _substate; the state change itself stops Idle
			// from running again.
			_statemachine.SetNextStateImmediate(State.QuestDetail);
		}
		else if(_onClickSpEffect)
		{
			_statemachine.SetNextStateImmediate(State.ConfirmSpEffect);
		}
		else if(_onClickSpReward)
		{
			_statemachine.SetNextStateImmediate(State.ConfirmSpecialReward);
		}
	}
	
	/// <summary>
	/// Builds a fresh detail sub-sequence each entry, parented to this object's parent, and fills
	/// it with the selected quest's digest and current data.
	/// </summary>
	void ST_Detail_Enter()
	{
		ResetFlg();
		
		SeqSubMapQuestDetail.InitDesc desc;
		desc																= new SeqSubMapQuestDetail.InitDesc();
		desc._goParent 														= cachedTransform.parent.gameObject;
		desc._visibleUICallback												= VisibleAllUI;
		desc._reqChangeSeqCallback											= ChangeSequence;
		
		_seqsubQuestDetail = new SeqSubMapQuestDetail( desc );
		
		int questID 					= _selectedDispInfo._questID;
		daQuest dq						= DataManager.quest;
		QuestDigest 		questDigest = dq.findDigest(questID);
		QuestCurrent 		questCurr 	= dq.findCurrent(questID);
		
		_seqsubQuestDetail.RefreshAndBringin( questDigest, questCurr );
	}
	/// <summary>
	/// Deletes the sub-sequence so the next entry starts from a new one.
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
	/// The sub-sequence is updated before its flags are read, so requests it raises this frame are
	/// seen at once.
	/// </summary>
	void ST_Detail()
	{
		_seqsubQuestDetail.UpdateOutside();
		
		if(_seqsubQuestDetail.DidRequestOtherScene())
		{
			_statemachine.SetNextStateImmediate(State.GotoOther);
		}
		else if(MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
		}
		else if(_seqsubQuestDetail.IsDone())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
	}
	
	/// <summary>
	/// Starts the AP recovery check for the selected quest's stamina cost; scene change requests
	/// from inside it go through ChangeSequence.
	/// </summary>
	void ST_LackofAP_Enter()
	{
		ResetFlg();
		
		if(_seqsubAPCheck == null)
		{
			// Added once and reused on later visits.
			_seqsubAPCheck = gameObject.AddComponent<SeqSubMapQuestValidation>();
		}
		
		_seqsubAPCheck.ProcEnter(
			_selectedDispInfo._stamina	
			,ChangeSequence
			,ChangeSequence
			);
	}
	
	/// <summary>
	/// After the check ends, _substate stops this handler from starting the next step a second
	/// time.
	/// </summary>
	void ST_LackofAP()
	{
		if(_substate != 0)
		{
			return;
		}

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
			// Continues the same way as an Idle element tap: battle quests fade into PreBattle,
			// others go to the drama confirmation.
			_substate++;
			if(_selectedDispInfo._hasBattle)
			{
				SequenceManager.StartTransition(TransitionType.FadeWait, ()=> _statemachine.SetNextStateImmediate(State.PreBattle), FaderType.Black);
			}
			else
			{
				_statemachine.SetNextStateImmediate( State.ConfirmDrama );
			}
		}
	}
	
	/// <summary>
	/// Clears flags and opens the helper-and-party screen for the selected quest.
	/// </summary>
	void ST_PreBattle_Enter()
	{ 	
		ResetFlg();
		
		SetupUIToPreBattle();
	}
	
	/// <summary>
	/// The party helper component is created on first use and reused afterwards.
	/// </summary>
	void SetupUIToPreBattle()
	{
		if(_seqsubPreBattle == null)
		{
			SeqSubMapSelectHelperAndParty.InitDesc desc;
			desc = new SeqSubMapSelectHelperAndParty.InitDesc();
			desc._goNull = gameObject;
			
			_seqsubPreBattle = gameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
			_seqsubPreBattle.Init(desc);
		}
		
		// Hides the user info panel and this screen's roots so only the party screen shows;
		// ST_PreBattle_Exit restores both.
		WidgetUtil.SafeSetActive(MapCommonInterface._panelUserInfo, false);
		
		SetActiveImpl(false);
		
		DispChainQuestInfo diQuestInfo = _selectedDispInfo;
		QuestProgressInfo qpi = DataManager.quest.getDigestProgress(diQuestInfo._questID);
		// The quest digest and story ID are handed to the party screen before ProcEnter so it
		// opens on the right quest.
		SeqSubMapSelectHelperAndParty.SetSelectedQuestDigest(qpi, _diChainStory._storyID);
		
		_seqsubPreBattle.ProcEnter(false);
	}
	
	/// <summary>
	/// Reverses SetupUIToPreBattle: closes the party screen and shows the hidden UI again.
	/// </summary>
	void ST_PreBattle_Exit()
	{
		_seqsubPreBattle.ProcExit();
			
		SetActiveImpl(true);
		
		WidgetUtil.SafeSetActive(MapCommonInterface._panelUserInfo, true);
	}
	
	/// <summary>
	/// Checks the party screen's outcome each frame after updating it, in the order error, exit,
	/// party decided, party config.
	/// </summary>
	void ST_PreBattle()
	{
		_seqsubPreBattle.UpdateOutside();
		LocalDataMap localMap = DataManager.localMap;
        
		// Every HTTP error result leads back out of this screen.
		if(_seqsubPreBattle.IsError())
		{
			DP_RESULT res = _seqsubPreBattle._httpResultCode;
			
			//HTTP
			if(res == DP_RESULT.ERR_REFRESH_QUEST_DATA
				|| res == DP_RESULT.ERR_QUEST_NOT_ARRIVAL)
			{
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
		}
		//戻る
		else if(_seqsubPreBattle.IsExit())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		//Paryty決定
		else if(_seqsubPreBattle.IsPartyDecide())
		{
			// The mode and a snapshot of the current display data are saved before the battle
			// starts, so the return trip knows it came from battle.
			SetChainStoryModeAndPreBattleInfo(LocalDataMap.ChainStoryMode.Battle);
			
			_statemachine.SetNextStateImmediate(State.GotoBattle);
			
			// The state is already GotoBattle when the scene change is requested, so no handler
			// runs for it afterwards.
			ChangeSequenceToBattleOrEvent(_diChainStory._storyID);
		}
		else if(_seqsubPreBattle.IsPartyConfig()) 
		{
			//パーティ編成
			localMap.SetChainStoryMode(LocalDataMap.ChainStoryMode.SelectParty, localMap._selectedChainStoryID);
			
			//Partyに必要な情報
			if(_diChainStory != null)
			{
				// Static fields tell the party editor which event it was opened from; they are set
				// only when display data exists.
				SeqParty._EventType = DispTDEventInfo.EventType.ChainStory;
				SeqParty._EventID = _diChainStory._storyID;
			}
			
			SeqParty._mode			= SeqParty.Mode.Party;

			_statemachine.SetNextStateImmediate(State.GotoParty);
			// Mode SelectParty makes CoInit reopen PreBattle when the party editor returns here.
			ChangeSequence("Party", TransitionType.FadeWait);
		}
	}	
	
	/// <summary>
	/// Hands LocalDataMap the given mode and a DeepCopy of the current display data, so later
	/// rebuilds of _diChainStory do not feed into what is saved.
	/// </summary>
	void SetChainStoryModeAndPreBattleInfo(LocalDataMap.ChainStoryMode mode)
	{
		LocalDataMap localMap = DataManager.localMap;		
		localMap.SetChainStoryModeAndPreQuestInfo( mode, _diChainStory.DeepCopy() );
	}
	
	/// <summary>
	/// Asks for confirmation before a drama-only quest; yes sends the entry request and no returns
	/// to Idle.
	/// </summary>
	void ST_ConfirmDrama_Enter()
	{
		ResetFlg();
		string msg = Message.Get(Message.GameInfo.ChainStoryConfirmDrama);
		
		//演出開始前に確認
		InfoWindow.Show(
			(bool ret)=>
			{ 
				if(ret) { _statemachine.SetNextState(State.HttpEntryQuest);	}
				else	{ _statemachine.SetNextState(State.Idle); }
			}
			, PanelCommonDialog.TitleType.None
			, null
			, msg
			, "はい", "いいえ");
	}
	
	/// <summary>
	/// The answer arrives asynchronously in OnEntryQuestDone; no update handler is registered, so
	/// the state waits for that callback.
	/// </summary>
	void ST_HttpDrama_Enter()
	{
		ResetFlg();
		DataAccessor dm = DataManager.accessor;
		dm.EntryQuest(OnEntryQuestDone, _selectedDispInfo._questID,  _diChainStory._storyID);
	}

	/// <summary>
	/// Handles the drama entry response: success moves to the Event scene, known errors show a
	/// message and go back, and other errors show a message and return to the title.
	/// </summary>
	void OnEntryQuestDone(DP_RESULT result, string msg)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// response after teardown is dropped.
		if(this == null)
		{
			return; //Destroy or Reset
		}
		
		if(result == DP_RESULT.OK)
		{
			// A success without drama data returns to Idle instead of changing scenes.
			daDrama drama = DataManager.drama;
			if(drama == null)
			{
				_statemachine.SetNextState(State.Idle);
				return;
			}
			
			// GotoOther is set first so nothing else runs while the snapshot is saved with mode
			// Drama and the Event scene loads.
			_statemachine.SetNextStateImmediate(State.GotoOther);
			SeqEvent.SetDramaInfo(drama.dramaID, drama.chapter, drama, _diChainStory._storyID);
			SetChainStoryModeAndPreBattleInfo(LocalDataMap.ChainStoryMode.Drama);
			ChangeSequence("Event", TransitionType.FadeWait);
		}
		else if(result == DP_RESULT.ERR_REFRESH_QUEST_DATA)
		{
			// Quest reset and event-not-arrived results show their message, then leave the screen
			// through GotoBack once the window closes.
			SystemWindow.SetErrorWindow(_=>_statemachine.SetNextState(State.GotoBack), Message.Get(Message.Error.QuestReset), "OK", null);	
		}
		else if(result == DP_RESULT.ERR_QUEST_NOT_ARRIVAL)
		{
			SystemWindow.SetErrorWindow(_=>_statemachine.SetNextState(State.GotoBack), Message.Get(Message.GameInfo.EventFinished), "OK", null);	
		}
		else
		{
			string errorMsg = Message.Get(Message.Error.Unknown);
			// Unrecognised errors send the player to the TitleTop sequence after the window
			// closes.
			SystemWindow.SetErrorWindow((res) => ChangeSequence("TitleTop", TransitionType.Fade) ,errorMsg ,"OK" ,null);
		}
	}

	/// <summary>
	/// Creates the condition panel and fills it with the selected quest's conditions and their
	/// cleared flags.
	/// </summary>
	void ST_ConfirmUnlockConditionsNml_Enter()
	{
		ResetFlg();
		_conditionNormal = WidgetUtil.Create<ChainQuestConditionNormal> ( "2D_WC/Prefab/Map/ChainStory/ChainQuestConditionNormal", cachedGameObject);
		_conditionNormal.Refersh( _selectedDispInfo._conditionArr, _selectedDispInfo._conditionClearArr );	
	}
	/// <summary>
	/// Destroying the panel on exit means each return to this state, from hero detail or a message,
	/// builds it again.
	/// </summary>
	void ST_ConfirmUnlockConditionsNml_Exit()
	{
		WcUtil.SafeDestroyGameObject<ChainQuestConditionNormal>(ref _conditionNormal);
	}
	
	/// <summary>
	/// Checks home, Android back and close, then the raid and hero links on the panel, in that
	/// order.
	/// </summary>
	void ST_ConfirmUnlockConditionsNml()
	{
		if(MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
		}
		else if(SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_conditionNormal.IsClickedClose())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_conditionNormal.IsClickedGoRaid())
		{
			// Raids must first be playable from main story progress; otherwise a message is shown
			// and the panel reopens.
			if(!MapUtil.IsRaidPlayableAsMain())
			{
				_statemachine.SetNextStateImmediate(State.ConfirmNotPlayableAsMain);
				return;
			}

			// The raid ID is stored before the condition check so GetSelectedRaidID returns it
			// once GotoRaid is reached.
			_selectedRaidID = _conditionNormal.GetRaidID();
			if(MapUtil.CheckClearedRaidCondition(_selectedRaidID))
			{
				_statemachine.SetNextStateImmediate(State.GotoRaid);
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.ConfirmNotClearCondition);
			}
		}
		else if(_conditionNormal.IsClickedCondition())
		{
			// Tapping a condition opens the hero detail for the hero that condition names.
			_selectedHeroID = _conditionNormal.GetHeroID();
			_statemachine.SetNextStateImmediate(State.HeroDetail);
		}
	}

	/// <summary>
	/// Opens the hero detail window for _selectedHeroID and hides every other UI layer behind it.
	/// </summary>
	void ST_HeroDetail_Enter()
	{
		ResetFlg();

		// === Open  
		if(_heroDetailWindow == null)
		{
			// The window's exit callback sets _onClickBack, which ST_HeroDetail uses to return to
			// the condition panel.
			_heroDetailWindow = WidgetUtil.Create<PanelRevenantInfo> ( "2D_WC/Prefab/Party/Panel_RevenantInfo", cachedGameObject);
			
			PanelRevenantInfo.InitDesc initDesc;
			initDesc 									= new PanelRevenantInfo.InitDesc();
			initDesc._camera 							= MapCommonInterface._cameraGUI;
			initDesc._partyManager 						= null;
			initDesc._onClickExitCB						= RecvMsgExitRevenantInfo;
			initDesc._btnEnable 						= false;
			_heroDetailWindow.InitRevenantInfo(initDesc);
			
			// Ownership decides how SetInfoByID shows the hero.
			bool isCard = DataManager.user.player.IsOwnedCard(_selectedHeroID);
			_heroDetailWindow.SetInfoByID(CardType.Chara, _selectedHeroID, isCard);
		}
		
		// Both this screen's roots and the common map UI are hidden; ST_HeroDetail_Exit shows them
		// again.
		SetActiveImpl(false);

		MapCommonInterface.VisibleUI(
			false
			,false
			,false
			);
	}
	/// <summary>
	/// Bridges the window's exit button to the state machine through the shared back flag.
	/// </summary>
	void RecvMsgExitRevenantInfo()
	{
		_onClickBack = true;
	}
	/// <summary>
	/// The window is destroyed, so the next visit builds a new one for the hero chosen then.
	/// </summary>
	void ST_HeroDetail_Exit()
	{
		if(_heroDetailWindow != null)
		{
			WcUtil.SafeDestroyGameObject<PanelRevenantInfo>(ref _heroDetailWindow);
		}
		
		MapCommonInterface.VisibleUI(
			true
			,true
			,false
			);

		SetActiveImpl(true);
	}

	/// <summary>
	/// Both back paths return to the condition panel rather than Idle.
	/// </summary>
	void ST_HeroDetail()
	{
		if(SequenceManager.IsAndroidBack(false))
		{
		    SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.ConfirmUnlockConditionsNml);
		}
		else if(_onClickBack)
		{
			_statemachine.SetNextStateImmediate(State.ConfirmUnlockConditionsNml);
		}
	}
	
	
	/// <summary>
	/// Shows a single OK dialog and moves to nextState whatever the result; used for the messages
	/// that return to the condition panel or leave the screen.
	/// </summary>
	void ShowInfoWindow(string msg, State nextState)
	{
		InfoWindow.Show(
			(bool ret)=>{ _statemachine.SetNextState( nextState ); }
			, PanelCommonDialog.TitleType.None
			, null
			, msg
			, "OK", null);
	}
	
	/// <summary>
	/// Shown when the raid link is used before raids are playable; closing returns to the condition
	/// panel.
	/// </summary>
	void ST_ConfirmNotPlayableAsMain_Enter()
	{
		ResetFlg();
		string msg = "襲来が開放されていません。\nメインストーリーを進めてください";
		ShowInfoWindow(msg, State.ConfirmUnlockConditionsNml);
	}
	/// <summary>
	/// Shown when the raid's own unlock condition is not met; closing returns to the condition
	/// panel.
	/// </summary>
	void ST_ConfirmNotClearedCondition_Enter()
	{
		ResetFlg();
		string msg = "襲来の開放条件を満たしていません";
		ShowInfoWindow(msg, State.ConfirmUnlockConditionsNml);
	}
	
	/// <summary>
	/// Builds the special reward dialog from the story's master data, including whether an opening
	/// exists and the story's unit value.
	/// </summary>
	void ST_ConfirmSpecialReward_Enter()
	{
		ResetFlg();
		_rewardDialog = WidgetUtil.Create<ChainRewardDialog> ( "2D_WC/Prefab/Map/ChainStory/ChainRewardDialog", cachedGameObject);
		
		int storyID = DataManager.localMap._selectedChainStoryID;
		MstChainStoryInfo mstInfo 					= DataManager.chainStory.FindMstData(storyID);
		MstChainStorySpecialReward[] spRewardArr 	= mstInfo.special_reward;
		
		// Master data is looked up again by the selected story ID rather than taken from
		// _diChainStory.
		_rewardDialog.Refresh(spRewardArr, mstInfo.DoExistOpening(), mstInfo.unit);
	}
	void ST_ConfirmSpecialReward_Exit()
	{
		WcUtil.SafeDestroyGameObject<ChainRewardDialog>(ref _rewardDialog);
	}	
	
	/// <summary>
	/// Home, Android back or the dialog's close button end this state; the exit handler destroys
	/// the dialog.
	/// </summary>
	void ST_ConfirmSpecialReward()
	{
		if(MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
		}
		else if(SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_rewardDialog.IsClickedClose())
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
	}
	
	/// <summary>
	/// The window is built and filled once, then kept; later visits only show it again.
	/// </summary>
	void ST_ConfirmSpEffect_Enter()
	{
		ResetFlg();
		
		// The close callback reuses _onClickBack, which ST_ConfirmSpEffect turns into a return to
		// Idle.
		if(_spEffectWindow == null)
		{
			_spEffectWindow = WidgetUtil.Create<MapSpEffectWindow> ( "2D_WC/Prefab/Common/SpEffectWindow", cachedGameObject);
			
			MapSpEffectWindow.InitDesc initDesc;
			initDesc 					= new MapSpEffectWindow.InitDesc();
			initDesc._closeClbk 		= ()=>{_onClickBack = true;};
			_spEffectWindow.Init(initDesc);
			
			string titleTexName = TextureManager.GetChainStoryTitleFileName( _diChainStory._storyID );
			_spEffectWindow.Refresh( titleTexName, _diSpEffectRevenantCache._diList);
		}
		
		// Shown on every entry, including the first, after creation.
		_spEffectWindow.cachedGameObject.SetActive(true);
	}
	
	/// <summary>
	/// Only hides the window, so its content from the first visit is kept.
	/// </summary>
	void ST_ConfirmSpEffect_Exit()
	{
		_spEffectWindow.cachedGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Back has priority over home in this state.
	/// </summary>
	void ST_ConfirmSpEffect()
	{
		if(SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if(_onClickBack)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
		}
		else if (MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
		}
	}
	
	/// <summary>
	/// Hides this screen's roots, then shows the event-ended message whose OK leads to GotoBack.
	/// </summary>
	void ST_ConfirmEventEnd_Enter()
	{
		ResetFlg();
		SetActiveImpl(false);
		
		string msg = Message.Get(Message.GameInfo.EventFinished);
		ShowInfoWindow(msg, State.GotoBack);
	}
	
	/// <summary>
	/// Hides the screen's roots; only home and back respond in ST_Exception.
	/// </summary>
	void ST_Exception_Enter()
	{
		ResetFlg();
		SetActiveImpl(false);
	}
	
	/// <summary>
	/// Same home and back handling as Idle, without any list interaction.
	/// </summary>
	void ST_Exception()
	{
		if(MapCommonInterface.DidClickedGoHome())
		{
			_statemachine.SetNextStateImmediate(State.GotoHome);
		}
		else if(_onClickBack || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate( State.GotoBack );
		}
	}
	
	//	ここからClick Event Trigger ==================================
	void OnClickBack()
	{
		// Button handlers only play a sound and set a flag; the active state decides what the flag
		// means on its next update.
		Sound.SE.PlaySE("SE_CANCEL", null);
		_onClickBack = true;
	}
	
	void OnClickSpReward()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		_onClickSpReward = true;
	}
	
	void OnClickSpEffect()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		_onClickSpEffect = true;
	}
	
	/// <summary>
	/// Element callbacks from the scroll view record which quest was tapped along with the flag; no
	/// sound is played here.
	/// </summary>
	void OnClickElem(DispChainQuestInfo diInfo)
	{
		_onClickElem 		= true;
		_selectedDispInfo 	= diInfo;
	}
	
	void OnClickDetail(DispChainQuestInfo diInfo)
	{
		_onClickDetail 		= true;
		_selectedDispInfo 	= diInfo;
	}
	
	void OnClickCondition(DispChainQuestInfo diInfo)
	{
		_onClickCondition 	= true;
		_selectedDispInfo 	= diInfo;
	}
	
	//	ここから Effect ==================================
	IEnumerator CoEffect(System.Action callback)
	{
		// Plays the entry effect for the current mode, then resets the mode to TimeDrive so a
		// later entry does not replay it.
		LocalDataMap localMap = DataManager.localMap;
				
		int storyID			= localMap._selectedChainStoryID;
		MstChainStoryInfo mstChainInfo	= DataManager.chainStory.FindMstData(storyID);
		
		EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo(storyID, mstChainInfo.type);
		int[] qidArr = epiInfo.quest;
		
		// Every quest of this story is removed from the shared pending-unlock list first, so the
		// unlock effect plays at most once per pending entry.
		List<int> needChainUnlockEffectList = localMap._needChainUnlockEffectList;
		foreach(int qid in qidArr)
		{
			needChainUnlockEffectList.Remove(qid);
		}
		
		// Only Drama, Battle and TimeDrive modes play anything; other modes fall through to the
		// mode reset.
		LocalDataMap.ChainStoryMode mode = DataManager.localMap._chainStoryMode;
		
		//Drama
		if(mode == LocalDataMap.ChainStoryMode.Drama)
		{
			//OPの場合
			if(IsEffectOP())
			{
				// The opening drama has no list change to animate, only its completion reward and
				// the next state.
				yield return StartCoroutine( CoEffectOP(mstChainInfo) );
			}
			else // OP以外
			{			
				// Touch stays disabled around the comparison effect; CoEffectBattleWin re-enables
				// it only while reward panels are open.
				MapCommonInterface.DisableTouch();
					
				// The saved snapshot is the "before" state and a freshly built DispChainStory the
				// "after" state; if either is missing nothing plays and the state is left as it
				// was.
				DispChainStory oldDiChainStory 	= localMap._oldDispChainStory;
				DispChainStory newDiChainStory	= CreateDispChainStory(storyID, mstChainInfo.type);
				if(oldDiChainStory != null && newDiChainStory != null)
				{
					MstChainStoryBGInfo mstChainBGInfo	= DataManager.chainStoryBG.FindMstData(storyID);
					
					yield return StartCoroutine( CoEffectBattleWin(oldDiChainStory, newDiChainStory, mstChainInfo, mstChainBGInfo) );
				}
					
				MapCommonInterface.EnableTouch();
			}
		}
		//Battle
		else if(mode == LocalDataMap.ChainStoryMode.Battle)
		{
			// Wins play the comparison effect only when IsNeedBattleWinEffect agrees; losses show
			// the AP recovery prompt; other results play nothing.
			MapConstants.MapBattleResult res = DataManager.quest._lastPlayedQuestResult;
			//Win
			if(MapConstants.MapBattleResult.Win == res)
			{
				DispChainStory oldDiChainStory 	= localMap._oldDispChainStory;
				DispChainStory newDiChainStory	= CreateDispChainStory(storyID, mstChainInfo.type);
				
				//このタイミングでは、まだローカルの情報は古い
				if(oldDiChainStory != null && newDiChainStory != null && IsNeedBattleWinEffect( mstChainInfo, oldDiChainStory, newDiChainStory ) )
				{
					// Touch is disabled only when an effect will actually run.
					MapCommonInterface.DisableTouch();
					
					MstChainStoryBGInfo mstChainBGInfo	= DataManager.chainStoryBG.FindMstData(storyID);
					
					yield return StartCoroutine( CoEffectBattleWin(oldDiChainStory, newDiChainStory, mstChainInfo, mstChainBGInfo) );
						
					MapCommonInterface.EnableTouch();
				}
			}
			//Lose
			else if(MapConstants.MapBattleResult.Lose == res)
			{
				// CoEffectBattleLose also chooses the next state.
				yield return StartCoroutine( CoEffectBattleLose(mstChainInfo) );
			}
		}
		//Unlockの場合
		else if(mode == LocalDataMap.ChainStoryMode.TimeDrive)
		{
			// The "before" state is the re-locked copy built in CoInit, so the unlock effect shows
			// the selected quest opening.
			MapCommonInterface.DisableTouch();
			// Uses _diChainStory from CoInit instead of the saved snapshot, unlike the Drama and
			// Battle branches.
			DispChainStory oldDiChainStory 	= _diChainStory;
			DispChainStory newDiChainStory	= CreateDispChainStory(storyID, mstChainInfo.type);
				
			if(oldDiChainStory != null && newDiChainStory != null)
			{
				MstChainStoryBGInfo mstChainBGInfo	= DataManager.chainStoryBG.FindMstData(storyID);
				yield return StartCoroutine( CoEffectUnlockWhenTimeDriveMode(oldDiChainStory, newDiChainStory, mstChainInfo, mstChainBGInfo) );
			}
			
			MapCommonInterface.EnableTouch();
		}
		
		//Local情報を copyして保持させる
		localMap.SetChainStoryMode( LocalDataMap.ChainStoryMode.TimeDrive, localMap._selectedChainStoryID );

		// Called after the mode has been reset to TimeDrive above, whether or not an effect
		// played.
		callback();
	}
	
	/// <summary>
	/// Non-repeatable chains always animate a win; repeatable ones only when the clear count rose.
	/// Example: old 2, new 3 animates; replaying with old 3, new 3 does not.
	/// </summary>
	bool IsNeedBattleWinEffect( 
		MstChainStoryInfo mstChainInfo, DispChainStory oldDiChainStory, DispChainStory curDiChainStory)
	{
		//いろんなパターンがあるため・・・個別に対応
		if(!mstChainInfo.quest_repeat)//リピート不可
		{
			return true;
		}
		
		// Clear counts come from the saved snapshot and the fresh rebuild respectively.
		int oldClearCnt = oldDiChainStory._clearCnt;
		int curClearCnt = curDiChainStory._clearCnt;
		
		return oldClearCnt < curClearCnt;
	}
	
	/// <summary>
	/// Wraps CoEffectBattleWin with touch disabled and the background info looked up from the story
	/// ID.
	/// </summary>
	IEnumerator CoEffectMain(MstChainStoryInfo mstChainInfo, DispChainStory oldDiChainStory, DispChainStory newDiChainStory)
	{
		MapCommonInterface.DisableTouch();
		if(oldDiChainStory != null && newDiChainStory != null)
		{
			int storyID = mstChainInfo.story_id;

			MstChainStoryBGInfo mstChainBGInfo	= DataManager.chainStoryBG.FindMstData(storyID);
			
			yield return StartCoroutine( CoEffectBattleWin(oldDiChainStory, newDiChainStory, mstChainInfo, mstChainBGInfo) );
		}
		MapCommonInterface.EnableTouch();
	}
	
	/// <summary>
	/// Offers AP recovery for the lost quest's stamina cost, then picks Idle or the event-ended
	/// message.
	/// </summary>
	IEnumerator CoEffectBattleLose(MstChainStoryInfo mstChainInfo) 
	{
		QuestProgressInfo qpi =  DataManager.quest.lastPlayedQuest;
		int stamina = qpi._qd.stamina;
		yield return StartCoroutine( MapUtil.CoConfirmBattleRetireCureAP(stamina) );

		SetNextStateAfterResult(mstChainInfo);
	}

	/// <summary>
	/// Touch is enabled first so the reward panels can be tapped through; a missing reward skips
	/// straight to the next state.
	/// </summary>
	IEnumerator CoEffectOP(MstChainStoryInfo mstChainInfo)
	{
		MapCommonInterface.EnableTouch();
		
		ItemDetail complatedReward = DataManager.quest._lastCompletedReward;
		if(complatedReward != null)
		{
			yield return StartCoroutine(CoEffectTreasureOpen( complatedReward ));
			yield return StartCoroutine(CoEffectItemGet( complatedReward, PanelGetItem.MsgType.Unknown));
		}
		
		SetNextStateAfterResult(mstChainInfo);
	}
	
	//解放 
	IEnumerator CoEffectUnlockWhenTimeDriveMode(DispChainStory oldDiChainStory, DispChainStory newDiChainStory,  MstChainStoryInfo mstChainInfo, MstChainStoryBGInfo mstChainBGInfo)
	{
		// Waits before the unlock so the screen settles first.
		yield return new WaitForSeconds( _waitDurationEffectUnlock );
		
		// The quest unlocked and the one focused afterwards are both the selected index of the
		// re-locked copy.
		int unlockIdx 		= oldDiChainStory._selectedIdx;
		int focusIdx		= oldDiChainStory._selectedIdx;
		
		yield return StartCoroutine( CoEffectUnlock(_chainQuestScrollView, oldDiChainStory, newDiChainStory, unlockIdx, mstChainInfo, mstChainBGInfo, focusIdx));

		TransitionToIdle(mstChainInfo);
	}
	
	//解放 - (戦闘・クリア) 
	IEnumerator CoEffectBattleWin(DispChainStory oldDiChainStory, DispChainStory newDiChainStory, MstChainStoryInfo mstChainInfo, MstChainStoryBGInfo mstChainBGInfo)
	{
		// Both snapshots must have a valid selected element, because the old one is indexed
		// directly below.
		if(!IsValid(oldDiChainStory))
		{
			yield break;
		}
		if(!IsValid(newDiChainStory))
		{
			yield break;
		}
		
		// 変数を局所化
		int oldSelectedIdx 						= oldDiChainStory._selectedIdx;
		List<DispChainQuestInfo> oldDiInfoList 	= oldDiChainStory._diChainInfoList;
		
		int oldClearCnt							= oldDiChainStory._clearCnt;
		
		// The quest just played is the old snapshot's selected element; battle quests first open
		// one mask step through CoEffectStep.
		DispChainQuestInfo oldDiQuestInfo 		= oldDiInfoList[oldSelectedIdx];
		
		// 段階的に演出する場合
		if(oldDiQuestInfo._hasBattle)
		{
			// マスクを一段階開ける演出
			yield return StartCoroutine( CoEffectStep(oldSelectedIdx, oldDiInfoList) );
			
			//次のStepがある場合
			if(oldDiQuestInfo.CurrentChapter() + 1 < oldDiQuestInfo._chapterTotal)
			{
				// DBを最新の情報に更新する
				RefreshUIToLatest( mstChainInfo, oldSelectedIdx, mstChainBGInfo);
				
				// Idleに戻す
				TransitionToIdle( mstChainInfo );
				// Stops here when chapters remain. Example: with _chapterTotal 3, CurrentChapter 0
				// gives 1 < 3 so only the step plays; at CurrentChapter 2, 3 < 3 is false and the
				// clear rewards follow.
				yield break;
			}
		}
		
		// === 報酬表示 
		ItemDetail complatedReward = DataManager.quest._lastCompletedReward;
		// The quest's completion reward, if any, is shown with touch enabled, then the clear
		// effect plays with touch disabled again.
		if(complatedReward != null)
		{
			// ここまで Effectなしで移行 ========
			MapCommonInterface.EnableTouch();
			// ここから Effect ==========

			yield return StartCoroutine( CoEffectTreasureOpen( complatedReward ) );
			yield return StartCoroutine( CoEffectItemGet( complatedReward, PanelGetItem.MsgType.Unknown ) );

			// Touch is disabled again before the non-interactive quest clear effect.
			MapCommonInterface.DisableTouch();

			// Crossfades from the old clear count so the background and summary advance by one.
			yield return StartCoroutine( CoEffectQuestClear(oldSelectedIdx, oldClearCnt, mstChainInfo, mstChainBGInfo) );
		}
		
		// === 特別報酬の演出 無い場合スルー
		ItemDetail spReward = GetSpecialReward(oldClearCnt + 1, mstChainInfo);

		// The special reward is the one keyed to the clear count just reached. Example:
		// oldClearCnt 4 looks for an entry with clear_cnt 5.
		if(spReward != null)
		{
			//ここまで Effectなしで移行 ==========
			MapCommonInterface.EnableTouch();
			//ここから Effect ==========

			yield return StartCoroutine( CoEffectTreasureOpen(spReward) );
			yield return StartCoroutine( CoEffectItemGet(spReward, PanelGetItem.MsgType.ChainStorySpBonus ) );
		
			//ここまで Effectあり
			//ここから Effect なしで移行 ==========
			MapCommonInterface.DisableTouch();	

			// Marks the matching special reward element as received after its panels close.
			yield return StartCoroutine( CoEffectGotSpecialReward(oldClearCnt+1, mstChainInfo) );

		}
		
		// === 全部クリア
		int questTotal		= 0;
		// The total comes from the episode's quest array, 0 if the episode is missing.
		EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo(mstChainInfo.story_id, mstChainInfo.type);
		if(epiInfo != null && epiInfo.quest != null)
		{
			questTotal 	= epiInfo.quest.Length;
		}
		
		// Reaching the total plays the completion effect and redraws; otherwise the next quest is
		// revealed.
		if(newDiChainStory._clearCnt >= questTotal)
		{
			yield return StartCoroutine( CoEffectChainComplete() );
			RefreshUIToLatest( mstChainInfo, oldSelectedIdx, mstChainBGInfo);
		}
		else // 次の段階へ
		{
			// ここまで Effectなしで移行 ========
			MapCommonInterface.DisableTouch();
			// ここから Effect ==========
		
			// === 次の中央にスクロールさせる
			if(spReward != null)
			{
				// Only with a special reward is the list scrolled to the next plate, at index old
				// selected + 1.
				int targetIdx = oldDiChainStory._selectedIdx + 1;
				yield return StartCoroutine( CoEffectScrollNextPlateToCenter(_chainQuestScrollView, targetIdx, _autoScrollTime) );
			}
			
			// === リワードで指定する箱を明ける
			yield return StartCoroutine( CoEffectBreakMask(_chainQuestScrollView, oldDiChainStory));
			
			// === 次ののQuestを解放する
			int unlockIdx 		= oldDiChainStory._selectedIdx + 1;
			// Focus follows the new selected index when a special reward was shown, and stays on
			// the old one otherwise.
			int focusIdx		= (spReward != null) ? newDiChainStory._selectedIdx : oldDiChainStory._selectedIdx;
			yield return StartCoroutine( CoEffectUnlock(_chainQuestScrollView, oldDiChainStory, newDiChainStory, unlockIdx, mstChainInfo, mstChainBGInfo, focusIdx));
		}
		
		// Every path through the win effect that is not cut short by an invalid snapshot ends
		// here, choosing Idle or the event-ended message and re-enabling touch.
		TransitionToIdle( mstChainInfo );
	}
	
	/// <summary>
	/// Valid means non-null, with a list, a selected index inside it and a non-null element at that
	/// index.
	/// </summary>
	bool IsValid(DispChainStory diInfo)
	{
		if(diInfo == null)
		{
			return false;
		}

		if(diInfo._diChainInfoList == null)
		{
			return false;
		}

		if(diInfo._selectedIdx < 0 || diInfo._diChainInfoList.Count <= diInfo._selectedIdx)
		{
			return false;
		}

		if(diInfo._diChainInfoList[ diInfo._selectedIdx ] == null)
		{
			return false;
		}
		
		return true;
	}
		
	/// <summary>
	/// Replaces _diChainStory with data rebuilt from the cache and the current clear count, the
	/// same fields CreateDispChainStory sets, and redraws focused on focusIdx.
	/// </summary>
	void RefreshUIToLatest(MstChainStoryInfo mstChainInfo, int focusIdx, MstChainStoryBGInfo mstChainBGInfo)
	{
		// DBを最新にする
		// diList  	演出は ただのAnimationとする(IncrementChainProgressで既読にするため必要が無くなった)
		// Highligh 演出は ただのAnimationとする(IncrementChainProgressで既読にするため必要が無くなった)
		_diChainStory = new DispChainStory();
		List<DispChainQuestInfo> diInfoList = _dispInfoCache.GetDispInfoList();
		_diChainStory._diChainInfoList 	= diInfoList;
		
		_diChainStory._clearCnt 		= DataManager.chainStory.FindClearCnt(mstChainInfo.story_id);
		_diChainStory._storyID			= mstChainInfo.story_id;
		_diChainStory._type 			= mstChainInfo.type; // チェーンイベント or コラボ
		_diChainStory._selectedIdx 		= GuessSelectedIdx(_diChainStory);
		
		RefreshUI(_diChainStory, mstChainInfo, focusIdx, mstChainBGInfo ) ;
	}
	
	/// <summary>
	/// The next state is requested before touch is re-enabled.
	/// </summary>
	void TransitionToIdle(MstChainStoryInfo mstChainInfo)
	{
		SetNextStateAfterResult( mstChainInfo );
		MapCommonInterface.EnableTouch();
	}
	
	/// <summary>
	/// Goes to Idle while the event is still holding and to the event-ended message once it has
	/// stopped.
	/// </summary>
	void SetNextStateAfterResult(MstChainStoryInfo mstChainInfo)
	{
		State nextState = State.Idle;
		if(!mstChainInfo.IsHolding())
		{
			nextState	= State.ConfirmEventEnd;
		}
		
		_statemachine.SetNextState(nextState);
	}


	/// <summary>
	/// Plays one mask step on the element, waits for it, removes it, then advances that element's
	/// chain progress.
	/// </summary>
	IEnumerator CoEffectStep(int selectedIdx, List<DispChainQuestInfo> list)
	{
		if(_chainQuestScrollView == null)
		{
			yield break;
		}
		
		_chainQuestScrollView.PlayEffectStepStory(selectedIdx);
		while(!_chainQuestScrollView.IsDoneEffectStepStory(selectedIdx))
		{
			yield return null;
		}
		_chainQuestScrollView.DestroyEffectStepStory(selectedIdx);
		// Advancing progress here keeps the element in step with the server without a full redraw.
		_chainQuestScrollView.IncrementChainProgress( selectedIdx );
	}

	//Reward Get Effect =======
	IEnumerator CoEffectTreasureOpen(ItemDetail complatedReward)
	{
		// Shows the reward box at depth 50 and waits for its animation before destroying it.
		ItemTreasureBox treasurebox = ItemTreasureBox.Create(cachedGameObject);
		treasurebox.SetDepth(50);
		treasurebox.Initialize( complatedReward, true, true, false );
		
		while(!treasurebox.IsAnimationEnd())
		{
			yield return null;
		}
		
		WcUtil.SafeDestroyGameObject<ItemTreasureBox>(ref treasurebox);
	}
	
	//Piece/Revenent GetText ======
	IEnumerator CoEffectItemGet(ItemDetail complatedReward, PanelGetItem.MsgType msgType)
	{		
		// Shows the item get panel with the given message type and waits for its effect before
		// destroying it.
		PanelGetItem getItem = PanelGetItem.Create(cachedGameObject);
		getItem.SetDepth(50);
		getItem.Refresh(complatedReward, msgType, false);
		getItem.PlayEffect();
		
		while(!getItem.IsEffectEnd())
		{
			yield return null;
		}
		
		WcUtil.SafeDestroyGameObject<PanelGetItem>(ref getItem);
	}
	
	//Drama Preview終了後の演出 クリア済みQuestのBG開放演出 大見出し / クリアできるQuestが2回目以降 ======
	IEnumerator CoEffectQuestClear(int selectedIdx, int oldClearCnt, MstChainStoryInfo mstChainInfo, MstChainStoryBGInfo mstChainBGInfo)
	{
		
		// === MainView
		if(_mainView != null)
		{
			// The crossfades are started but not awaited; only the element's clear effect below is
			// waited on.
			_mainView.PlayBGCrossFade(oldClearCnt, mstChainBGInfo);
			_mainView.PlaySummaryCrossFade(oldClearCnt, mstChainInfo);
		}
		
		// === QuestElemView
		if(_chainQuestScrollView == null)
		{
			yield break;
		}
		
		// Waits for the clear effect on the element, removes it, then redraws that element as
		// cleared.
		_chainQuestScrollView.PlayEffectQuestClear( selectedIdx );
		while(! _chainQuestScrollView.IsDoneEffectQuestClear( selectedIdx ) )
		{
			yield return null;
		}
		_chainQuestScrollView.DestroyEffectQuestClear( selectedIdx );
		
		// Skipped entirely when the scroll view is missing.
		_chainQuestScrollView.RefeshClearQuestElem( selectedIdx  );

	}

	//Special Reward Eeffect ======
	//特殊報酬 
	ItemDetail GetSpecialReward(int cleareCnt, MstChainStoryInfo mstChainInfo)
	{
		// Returns the first non-null special reward whose clear_cnt equals the given count, as an
		// ItemDetail, or null when none matches.
		if(mstChainInfo == null)
		{
			return null;
		}
		
		MstChainStorySpecialReward[] spRewardArr = mstChainInfo.special_reward;
		if(spRewardArr == null)
		{
			return null;
		}
		
		// Entries are scanned in array order, so a duplicate clear_cnt yields the earliest one.
		foreach(MstChainStorySpecialReward spReward in spRewardArr)
		{
			if(spReward == null)
			{
				continue;
			}
			if(spReward.clear_cnt != cleareCnt)
			{
				continue;
			}
			
			// Copies id, type, value and box into the form the treasure and item panels take.
			return new ItemDetail
			{
				id   	= spReward.id
				,type 	= spReward.type
				,val 	= spReward.val
				,treasure = spReward.box
			};
		}
		
		return null;
	}
	
	/// <summary>
	/// Plays the received effect on the special reward element matching the count, using the same
	/// first-match rule as GetSpecialReward.
	/// </summary>
	IEnumerator CoEffectGotSpecialReward(int cleareCnt, MstChainStoryInfo mstChainInfo)
	{
		if(_chainQuestScrollView == null)
		{
			yield break;
		}
		
		if(mstChainInfo == null)
		{
			yield break;
		}
		
		MstChainStorySpecialReward[] spRewardArr = mstChainInfo.special_reward;
		if(spRewardArr == null)
		{
			yield break;
		}
		
		// The index is the position in the master array, which the scroll view uses to locate the
		// special reward element.
		int idx = System.Array.FindIndex(spRewardArr, p=>p != null && p.clear_cnt == cleareCnt);
		if(idx == -1)
		{
			yield break;
		}
		
		// Started without waiting, so the icon darkens 0.8 seconds in while the received effect is
		// still playing.
		StartCoroutine( CoEffectSpecialRewardIconDark(0.8f, idx) );
		
		_chainQuestScrollView.PlayEffectGotSpecialReward(idx);
		while(!_chainQuestScrollView.IsDoneEffectGotSpecialReward(idx))
		{
			yield return null;
		}
		_chainQuestScrollView.DestroyEffectGotSpecialReward(idx);
		
		_chainQuestScrollView.RefeshClearSpecialRewardElem(idx);
	}
	
	/// <summary>
	/// Darkens the special reward icon after waitTime seconds.
	/// </summary>
	IEnumerator CoEffectSpecialRewardIconDark(float waitTime, int idx)
	{
		yield return new WaitForSeconds(waitTime);
		_chainQuestScrollView.RefreshIconDarkInSpRewardElem(idx);
	}

	//============
	IEnumerator CoEffectScrollNextPlateToCenter(ChainQuestScrollView scrollview, int idx, float d)
	{
		// Drives the auto scroll by hand, passing each frame's deltaTime until the scroll view
		// reports it is done.
		scrollview.StartAutoScroll(idx, d);
		while(!scrollview.IsDoneAutoScroll())
		{
			scrollview.UpdateAutoScroll(Time.deltaTime);
			yield return null;
		}
	}
	
	//マスクを開く演出
	IEnumerator CoEffectBreakMask(ChainQuestScrollView scrollview, DispChainStory oldDiChainStory)
	{
		// Opens the mask on the element after the one just played, and waits for it without
		// destroying it afterwards.
		if(scrollview == null)
		{
			yield break;
		}
		if(oldDiChainStory == null)
		{
			yield break;
		}
		
		// Index old selected + 1, the same element that CoEffectUnlock unlocks next.
		int breakmaskIdx = oldDiChainStory._selectedIdx + 1;
		scrollview.PlayEffectOpen(breakmaskIdx);
		while(!scrollview.IsDoneEffectOpen(breakmaskIdx))
		{
			yield return null;
		}
	}
	
	//Quest解放演出
	IEnumerator CoEffectUnlock(ChainQuestScrollView scrollview, DispChainStory oldDiChainStory, DispChainStory newDiChainStory, int unlockIdx,
		MstChainStoryInfo mstChaininfo, MstChainStoryBGInfo mstChianBGInfo, int focusIdxWhenRefresh)
	{
		//解放演出の妨げにならないよう UI更新は遅延させる
		StartCoroutine( CoRefreshUI(_refreshUIDuration, mstChaininfo, focusIdxWhenRefresh, mstChianBGInfo) );

		// A delayed UI rebuild is started first and not awaited, so it still runs
		// _refreshUIDuration seconds later even when this coroutine exits early on missing info.
		DispChainQuestInfo oldDiInfo = oldDiChainStory.GetDiChainQuestInfo(unlockIdx);
		DispChainQuestInfo newDiInfo = newDiChainStory.GetDiChainQuestInfo(unlockIdx);		
		if(oldDiInfo == null)
		{
			yield break;
		}
		if(newDiInfo == null)
		{
			yield break;
		}

		MapCommonEffect questUnlockEffect = WidgetUtil.Create<MapCommonEffect> ( kResPathEfQuestUnlock, cachedGameObject);
		Sound.SE.PlaySE("SE_CHAIN_OPEN", null);
		// The effect is placed at the unlocked element's world position before waiting for it to
		// finish.
		questUnlockEffect.cachedTransform.position = scrollview.GetElemWorldPosition( unlockIdx );
		
		while(!questUnlockEffect.IsDone())
		{
			yield return null;
		}
		
		WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref questUnlockEffect);
	}

	IEnumerator CoRefreshUI(float waitDuration, MstChainStoryInfo mstChainInfo, int focusIdx, MstChainStoryBGInfo mstChainBGInfo)
	{
		// Waits and then rebuilds _diChainStory and redraws; runs independently of the coroutine
		// that started it.
		yield return new WaitForSeconds(waitDuration);
		RefreshUIToLatest(mstChainInfo, focusIdx, mstChainBGInfo );
	}

	// グレート演出
	IEnumerator CoEffectChainComplete()
	{
		// Hides this screen's roots and the common UI for the completion effect, then shows both
		// again once it finishes.
		SetActiveImpl( false );
		MapCommonInterface.VisibleUI(
			false
			,false
			,false
			);
		
		MapCommonEffect cmnEffect = WidgetUtil.Create<MapCommonEffect>(kResPathChainComplete, cachedGameObject);
		while(!cmnEffect.IsDone())
		{
			yield return null;
		}
		WcUtil.SafeDestroyGameObject<MapCommonEffect>(ref cmnEffect);
		
		MapCommonInterface.VisibleUI(
			true
			,true
			,false
			);
		SetActiveImpl( true );
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; it fills the
	/// serialized references and binds button clicks.
	/// </summary>
	void Reset()
	{
		_chainQuestScrollView	= FindObjectOfType<ChainQuestScrollView>();
		
		// The five roots listed here are the ones SetActiveImpl toggles.
		_goNullArr				= new GameObject[5];
		_goNullArr[0] 			= WidgetUtil.FindChildGameObject( cachedGameObject, "anchor_R");
		_goNullArr[1]			= WidgetUtil.FindChildGameObject( cachedGameObject, "anchor_L");					
		_goNullArr[2]			= WidgetUtil.FindChildGameObject( cachedGameObject, "anchor_TR");
		_goNullArr[3]			= WidgetUtil.FindChildGameObject( cachedGameObject, "anchor_TL");
		_goNullArr[4]			= WidgetUtil.FindChildGameObject( cachedGameObject, "Panel_BG");
		
		_mainView				= FindObjectOfType<ChainStoryMainView>();
		
		//	StateMachine Idle用のButton
		GameObject btnBack 			= WidgetUtil.FindChildGameObject( cachedGameObject, "btnBack");
		// ClearAndSetClick replaces any existing click handlers, so each button calls only its
		// handler here.
		RegisterEventTrigger.ClearAndSetClick( btnBack, new EventDelegate(OnClickBack) );
		
		GameObject btnSpecialReward 		= WidgetUtil.FindChildGameObject( cachedGameObject, "btnInfo");
		RegisterEventTrigger.ClearAndSetClick( btnSpecialReward, new EventDelegate(OnClickSpReward) );
	
		GameObject btnSpEffect				= WidgetUtil.FindChildGameObject( cachedGameObject, "btnSpEffect");
		RegisterEventTrigger.ClearAndSetClick( btnSpEffect, new EventDelegate(OnClickSpEffect) );
	}
}
