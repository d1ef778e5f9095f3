/*
 * Runs the time-drive map screen, a tabbed view of four pages (era, chain story, bond quest,
 * event) driven by a state machine that ticks from UpdateOutside. Initialize starts CoInit, which
 * builds the page caches and fetches event counts when the user data asks for them. CoInit then
 * shows only the page saved in DataManager.localMap and calls back. Tab and home buttons only set
 * flags, and each page update reads them through CheckCommonTransition. A click on a page element
 * writes its target into localMap and moves to one of the To states, which the owning sequence
 * polls through IsGotoHome, IsChangeAge and the IsClicked queries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeqTimeDrive : _BaseSeqSubMap {
	/// <summary>
	/// Tab pages in tab order. SelectTab uses each value as the index into _tabButtonArr and
	/// _goTabBtnEffectArr, and Max is the tab count rather than a page.
	/// </summary>
	public enum PageType {
		Era,			// 時代
		ChainStory,		// チェインストーリー 
		BondQuest,		// 絆クエスト 
		Event,			// イベント 
		Max,
	}

	/// <summary>
	/// Only the four page states get handlers in Awake. ChangeAge and the To states have none here
	/// and act as exits that outer code reads through the query methods.
	/// </summary>
	private enum State {
		None,			// ステートなし 
		Era,			// 時代 
		ChainStory,		// チェインストーリー 
		BondQuest,		// 絆クエスト 
		Event,			// イベント 
		ChangeAge,		// 時代変更 

		ToParty,		// パーティ編成へ 
		ToBondQuest,	// 絆クエへ 
		ToHome,			// HOMEへ 
		ToRaid,			// レイドへ 
		ToSubjugation,	// 討伐戦へ 
		ToDailyBattle,	// デイリーバトルへ 
		ToGreatBattle,	// 大型へ 
		ToChainStory,	// チェインストーリーへ 
	}

	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/Panel_TimeDrive";
	private const string kResPathTabBtnEffect = "2D_WC/Prefab/Map/TimeDrive/TDEffectTabBtn";

	private const int kTabActive   = 0;
	private const int kTabDeactive = 1;

	[SerializeField]			private SeqSubTDEra				_seqsubEra;
	[SerializeField]			private SeqSubTDChainStory		_seqsubChainStory;
	[SerializeField]			private SeqSubTDBondQuest		_seqsubBondQuest;
	[SerializeField]			private SeqSubTDEvent			_seqsubEvent;
	[SerializeField]			private Collider[]				_tabButtonArr;

	[SerializeField]			private PanelQuestCounter		_questCnt4ChainStory;
	[SerializeField]			private PanelQuestCounter		_questCnt4BondQuest;
	/// <summary>
	/// One highlight effect per tab, built in Awake as a child of the matching collider and shown
	/// only for the selected tab.
	/// </summary>
	private GameObject[]		_goTabBtnEffectArr;

	/// <summary>
	/// Copied from the era page when an era element is clicked, just before the state moves to
	/// ChangeAge, so the owner can read it once IsChangeAge is true.
	/// </summary>
	public int _selectedAreaID	{ get; private set; }

	private DispTDChainStoryCache _chainStoryCache;
	private DispTDBondQuestCache _bondQuestCache;

	private StateMachine<State> _statemachine = new StateMachine<State>(State.None, "SeqTimeDrive");
	/// <summary>
	/// Background effect created in Awake and destroyed in OnDestroy.
	/// </summary>
	private Object				_goTimeDriveBG;

	/// <summary>
	/// Set by the button callbacks and read on the next page update. Each page Enter clears them
	/// all through ResetFlg, so a click from the previous page does not carry over.
	/// </summary>
	bool						_onClickHome;
	bool						_onClickTopEra;
	bool						_onClickTopChainStory;
	bool						_onClickTopBondQuest;
	bool						_onClickTopEvent;


	public	override	_BaseSeqSubMap.Type	_type						{ get { return _BaseSeqSubMap.Type.TimeDrive; } }


	//----------------------------------------------------------------
	// 初期化 
	//----------------------------------------------------------------
	public override	void	Initialize( System.Action callback )	{
		// The work runs as a coroutine, and the callback fires only at the end of CoInit, after
		// the start page is shown.
		StartCoroutine( CoInit( callback ) );
	}

	private IEnumerator		CoInit( System.Action callback )		{

		// ■BGMを変更 
		Sound.BGM.Play( "BGM_EVENT_field" );

		// 過去回想の種類をタイムドライブへ変更 
		LocalDataMap	localMap	= DataManager.localMap;
		// localMap may be null here; the start page then falls back to Era below.
		if ( localMap != null ) {
			localMap.SetPastMode( LocalDataMap.PastMode.TimeDrive );
		}

		// マップ共通インターフェースを呼ぶ前に開始したい 
		MapCommonInterface.ProcEnter( MapCommonInterface.ProcState.TimeDrive );

		// データキャッシュを作る 
		// キャッシュは待つ必要がないので、作った直後にシーケンスへセットする。コールバックを呼ばせないように。 
		// キャッシュはここで作る。シーケンスを渡さないと生成できない。 
		{
			// ●～の物語 
			_chainStoryCache	= new DispTDChainStoryCache();
			// Caches are built before the one-frame wait and handed over at once, so the tab
			// counters show totals taken from the fresh caches.
			if ( _seqsubChainStory != null ) {
				_seqsubChainStory.SetCache( _chainStoryCache );
			}

			if ( _questCnt4ChainStory != null ) {
				_questCnt4ChainStory.SetNum( _chainStoryCache._playingChainStoryTotal );
			}
		}

		{
			// 絆クエに登場する人 
			_bondQuestCache		= new DispTDBondQuestCache();
			if ( _seqsubBondQuest != null ) {
				// The bond quest page receives both ChangeSequence overloads as callbacks, one
				// taking a name and transition type and one taking a MapTransitionDesc.
				_seqsubBondQuest.SetCacheAndCallback( _bondQuestCache,
														new System.Action<string, TransitionType>( this.ChangeSequence ),
																new System.Action<MapTransitionDesc>( this.ChangeSequence ) );
			}

			if ( _questCnt4BondQuest != null ) {
				_questCnt4BondQuest.SetNum( _bondQuestCache._bondQuestTotal );
			}
		}
	
		// ■初フレームを確定するために1フレーム待つ 
		yield return null;

		// ■それぞれの表示処理(一応visibleを消しておく)
		if ( _seqsubEra != null ) {
			// All four pages are hidden first; only the start page is made visible and initialised
			// in the switch below.
			_seqsubEra.Visible( false );
		}
		if ( _seqsubChainStory != null ) {
			_seqsubChainStory.Visible( false );
		}
		if ( _seqsubBondQuest != null ) {
			_seqsubBondQuest.Visible( false );
		}
		if ( _seqsubEvent != null ) {
			_seqsubEvent.Visible( false );
		}

		// ■各ボタン上に表示する、現在開催中の各種イベント開催数を取得(デイリーバトル以外はAvailableイベント情報から取得する) 
		TimeDriveCommonInterface.ClearEventCount();
		// The server request runs only when the user data reports the event list needs updating.
		// Either way, RefreshEventCount recounts after the earlier ClearEventCount.
		bool	bNeedGetEvent = DataManager.user.IsNeedUpdateAvailableEventList();
		if ( bNeedGetEvent )	{
			yield return StartCoroutine( CoHttpGetAvailableEvent() );
		}
		TimeDriveCommonInterface.RefreshEventCount();

		// ■ステート(表示はやらずに、開始ステートを変えるだけ)
		PageType type = ( localMap != null ) ? localMap._selectedTDType : PageType.Era;
		// Shows and initialises only the saved page and picks the matching start state. Only the
		// event page waits for its own CoInit coroutine before going on. A saved value of Max
		// matches no case and leaves the state at None.
		switch ( type ) {
		case PageType.Era:
			if ( _seqsubEra != null ) {
				_seqsubEra.Visible( true );
				_seqsubEra.Init();
			}
			_statemachine.SetNextState( State.Era );
			break;

		case PageType.ChainStory:
			if ( _seqsubChainStory != null ) {
				_seqsubChainStory.Visible( true );
				_seqsubChainStory.Init();
			}
			_statemachine.SetNextState( State.ChainStory );
			break;

		case PageType.BondQuest:
			if ( _seqsubBondQuest != null ) {
				_seqsubBondQuest.Visible( true );
				_seqsubBondQuest.Init();
			}
			_statemachine.SetNextState( State.BondQuest );
			break;

		case PageType.Event:
			if ( _seqsubEvent != null ) {
				_seqsubEvent.Visible( true );
				yield return StartCoroutine( _seqsubEvent.CoInit() );
			}
			_statemachine.SetNextState( State.Event );
			break;
		}

		// チュートリアル 
		if ( SequenceManager.IsTutorial() ) {
			TutorialTimeDrive	comp	= GetComponent<TutorialTimeDrive>();
			if ( comp != null ) {
				comp.DisableAll( TutorialTimeDrive.Mode.Home2Past );
			}
		}

		// 終了 
		callback();
	}


	/// <summary>
	/// Turns the callback-based GetAvailableEvent request into a coroutine by polling bDone each
	/// frame. On failure an error window is shown and the wait ends only when it is closed, so
	/// CoInit then goes on to count events anyway.
	/// </summary>
	private IEnumerator		CoHttpGetAvailableEvent()	{

		bool	bDone	= false;

		DataManager.accessor.GetAvailableEvent(
			( DP_RESULT result )=>{
				// Unity's overloaded equality makes this true once the object is destroyed, so a
				// response that arrives after that changes nothing.
				if ( this == null ) {
					return;
				}
				if ( result == DP_RESULT.OK ) {
					bDone	= true;
				} else {
					string	str	= Message.Get( Message.Error.DungeonEntryFail );
					SystemWindow.SetErrorWindow(
						delegate( bool res )
						{
							bDone	= true;
						},
						str, "OK" );
				}
				return;
			}
		);

		// 同期 
		while ( !bDone ) {
			yield return null;
		}
	}


	//----------------------------------------------------------------
	// エフェクト付きの初期化 
	//----------------------------------------------------------------
	public override bool	IsNeedEffect()							{
		// Only the bond quest page can ask for the opening effect; every other page answers false.
		PageType	curPageType	= DataManager.localMap._selectedTDType;
		if ( curPageType == PageType.BondQuest ) {
			return _seqsubBondQuest.IsNeedEffect();
		}
		return false;
	}

	public override void	InitialEffect( System.Action callback )	{
		StartCoroutine( CoEffect( callback ) );
	}

	/// <summary>
	/// The callback runs before the bond quest effect plays, so the caller is released at once and
	/// the effect finishes afterwards.
	/// </summary>
	private IEnumerator		CoEffect( System.Action callback )		{

		// 開始 
		callback();

		yield return StartCoroutine( _seqsubBondQuest.CoEffect() );
	}


	// Subメソッド 
	public bool		IsGotoHome()								{ 
		// Each query is true only while the machine sits in that exit state; this is how the
		// owning sequence learns which exit was chosen.
		return ( _statemachine.CurrentState == State.ToHome );
	}
	public bool		IsChangeAge()								{
		return ( _statemachine.CurrentState == State.ChangeAge );
	}
	public bool		IsClickedRaid()								{
		return ( _statemachine.CurrentState == State.ToRaid );
	}
	public bool		IsClickedSubjugation()						{
		return ( _statemachine.CurrentState == State.ToSubjugation );
	}
	public bool		IsClickedDailyBattle()						{
		return ( _statemachine.CurrentState == State.ToDailyBattle );
	}
	public bool		IsClickedGreatBattle()						{
		return ( _statemachine.CurrentState == State.ToGreatBattle );
	}
	public bool		IsClickedChainStory()						{
		return ( _statemachine.CurrentState == State.ToChainStory );
	}


	//----------------------------------------------------------------
	// MonoBehaviourメソッド 
	//----------------------------------------------------------------
	private void	Awake()										{
		// Creates one effect per tab collider, each starting hidden; SelectTab later shows just
		// the current one.
		_goTabBtnEffectArr	= new GameObject[_tabButtonArr.Length];
		for ( int i = 0; i < _tabButtonArr.Length; i++ ) {
			Collider	collider	= _tabButtonArr[i];
			Transform	tfTabBtnEffect	= WidgetUtil.Create<Transform>( kResPathTabBtnEffect, collider.gameObject );
			_goTabBtnEffectArr[i]	= tfTabBtnEffect.gameObject;
			tfTabBtnEffect.gameObject.SetActive( false );
		}

		_goTimeDriveBG		= WidgetUtil.Create( "Effect_WC/Prefab/Event/ee_sys_time_drive_select" );

		// Each page state registers its Enter, per-frame update and Exit handlers.
		_statemachine.Add( State.Era,			ST_Era_Enter,			ST_Era,				ST_Era_Exit );
		_statemachine.Add( State.ChainStory,	ST_ChainStory_Enter,	ST_ChainStory,		ST_ChainStory_Exit );
		_statemachine.Add( State.BondQuest,		ST_BondQuest_Enter,		ST_BondQuest,		ST_BondQuest_Exit );
		_statemachine.Add( State.Event,			ST_Event_Enter,			ST_Event,			ST_Event_Exit );
	}


	private void	OnDestroy()									{
		WcUtil.SafeDestroy( ref _goTimeDriveBG );


		// Only a home exit resets the bond quest page mode to the normal time-drive mode; other
		// exits keep the mode as it was.
		State		curstate = _statemachine.CurrentState;
		if ( curstate == State.ToHome ) {
			// タイムドライブを離れる時は絆クエの簡易モードはリセットする 
			DataManager.localMap.SetTimeDriveBondQuestMode( LocalDataMap.TDBondQuestMode.TimeDrive );
		}

	}

	public override void UpdateOutside() {
		// The outer sequence must call this every frame, since all page input and transitions run
		// only from here.
		_statemachine.Update();
	}


	//----------------------------------------------------------------
	// ステート API 
	//----------------------------------------------------------------

	//================================================================
	// 関数 
	//================================================================
	void	ResetFlg()									{
		_onClickHome			= false;
		_onClickTopEra			= false;
		_onClickTopChainStory	= false;
		_onClickTopBondQuest	= false;
		_onClickTopEvent		= false;
	}

	/// <summary>
	/// The shared map home button wins over any tab. Tabs are then checked in page order, and the
	/// current page's own tab flag is ignored. Example: on the ChainStory page with the Era and
	/// Event flags both set, Era is returned. None means stay.
	/// </summary>
	State CheckCommonTransition( PageType curPageType )	{
		if ( MapCommonInterface.DidClickedGoHome() ) {
			return State.ToHome;
		}

		// ボタン操作 
		if ( curPageType != PageType.Era && _onClickTopEra ) {
			return State.Era;
		}
		if ( curPageType != PageType.ChainStory && _onClickTopChainStory ) {
			return State.ChainStory;
		}
		if ( curPageType != PageType.BondQuest && _onClickTopBondQuest ) {
			return State.BondQuest;
		}
		if ( curPageType != PageType.Event && _onClickTopEvent ) {
			return State.Event;
		}

		return State.None;
	}


	//================================================================
	// 時代 
	//================================================================
	void	ST_Era_Enter()									{
		// Every page Enter follows the same order: clear the flags, record the page in localMap,
		// enter the page, then highlight its tab.
		ResetFlg();

		DataManager.localMap.SetTimeDrivePage( PageType.Era );

		_seqsubEra.Enter();

		SelectTab( PageType.Era );
	}

	void	ST_Era_Exit()									{
		_seqsubEra.Exit();
	}

	/// <summary>
	/// Checks in order: home or Android back, then tab transitions, then an element click. The era
	/// page itself updates only when none of these fired.
	/// </summary>
	void	ST_Era()										{
		// キャンセル 
		if ( _onClickHome || SequenceManager.IsAndroidBack() ) {
			// ここではシーケンスチェンジせず、OnDestroyでチェックする 
			_statemachine.SetNextStateImmediate( State.ToHome );
			return;
		}

		// 共通変更要素 
		State	commonState = CheckCommonTransition( PageType.Era );
		if ( commonState != State.None ) {
			_statemachine.SetNextStateImmediate( commonState );
			return;
		}

		if ( _seqsubEra.IsClickedEraElem() ) {
			_selectedAreaID	= _seqsubEra._selectedAreaID;
			_statemachine.SetNextStateImmediate( State.ChangeAge );

			// 成功 
			TutorialManager.MapTapGUI();
			return;
		}
		

		// ぐるぐる 
		_seqsubEra.UpdateOutside();
	}


	//================================================================
	// チェインストーリー 
	//================================================================
	void	ST_ChainStory_Enter()								{
		ResetFlg();

		DataManager.localMap.SetTimeDrivePage( PageType.ChainStory );

		_seqsubChainStory.Enter();

		SelectTab( PageType.ChainStory );
	}

	void	ST_ChainStory_Exit()									{
		_seqsubChainStory.Exit();
	}

	/// <summary>
	/// Unlike the era page, the chain story page updates before its click is checked, and the click
	/// counts only after the cancel and tab checks pass.
	/// </summary>
	void	ST_ChainStory()											{
		// キャンセル 
		if ( _onClickHome || SequenceManager.IsAndroidBack() ) {
			// ここではシーケンスチェンジせず、OnDestroyでチェックする 
			_statemachine.SetNextStateImmediate( State.ToHome );
			return;
		}

		// 共通変更要素 
		State	commonState = CheckCommonTransition( PageType.ChainStory );
		if ( commonState != State.None ) {
			_statemachine.SetNextStateImmediate( commonState );
			return;
		}

		_seqsubChainStory.UpdateOutside();

		if ( _seqsubChainStory.IsClickedChainElem() ) {
			int	storyID	= _seqsubChainStory._selectedStoryID;

			// シーケンスへデータ渡し 
			DataManager.localMap.SetChainStoryMode( LocalDataMap.ChainStoryMode.TimeDrive, storyID );

			// チェインストーリー進行ステートへ 
			_statemachine.SetNextStateImmediate( State.ToChainStory );
			return;
		}
	}



	//================================================================
	// 絆クエ 
	//================================================================
	void	ST_BondQuest_Enter()								{
		ResetFlg();

		LocalDataMap	localMap = DataManager.localMap;
		localMap.SetTimeDrivePage( PageType.BondQuest );

		_seqsubBondQuest.Enter();

		SelectTab( PageType.BondQuest );
	}

	void	ST_BondQuest_Exit()									{
		_seqsubBondQuest.Exit();
	}

	/// <summary>
	/// The page updates first, and home or back counts only while the page is idle, so the page
	/// handles back itself while its own panel is open.
	/// </summary>
	void	ST_BondQuest()										{
		_seqsubBondQuest.UpdateOutside();

		// 絆クエ個別UIが開いている時はクリックではなくキャンセルで閉じる 
		if ( _seqsubBondQuest.IsIdle() ) {
			// キャンセル 
			if ( _onClickHome || SequenceManager.IsAndroidBack() ) {
				// ここではシーケンスチェンジせず、OnDestroyでチェックする 
				_statemachine.SetNextStateImmediate( State.ToHome );
				return;
			}
		}

		// 共通変更要素 
		State	commonState = CheckCommonTransition( PageType.BondQuest );
		if ( commonState != State.None ) {
			_statemachine.SetNextStateImmediate( commonState );
			return;
		}

		// Unlike the other exits, these two also call the sequence-change helpers here rather than
		// leaving the change to outer code.
		if ( _seqsubBondQuest.IsClickBondQuest() ) {
			// 絆クエ進行ステートへ 
			_statemachine.SetNextStateImmediate( State.ToBondQuest );
			ChangeSequenceToBattleOrEvent();
			return;
		}
		if ( _seqsubBondQuest.IsClickParty() ) {
			// パーティ編成へシーケンスチェンジ(戻る時にはタイムドライブへ戻ってくる)
			_statemachine.SetNextStateImmediate( State.ToParty );
			ChangeSequenceToParty( SeqParty.Mode.Party );
			return;
		}
	}


	//================================================================
	// イベント 
	//================================================================
	void	ST_Event_Enter()								{
		ResetFlg();

		LocalDataMap	localMap = DataManager.localMap;
		localMap.SetTimeDrivePage( PageType.Event );

		SelectTab( PageType.Event );

		_seqsubEvent.Enter();
	}

	void	ST_Event_Exit()									{
		_seqsubEvent.Exit();
	}

	/// <summary>
	/// Follows the same order as the bond quest page, with IsReady gating the home and back checks.
	/// </summary>
	void	ST_Event()										{
		_seqsubEvent.UpdateOutside();

		// イベント個別UIが開いている時はクリックではなくキャンセルで閉じる 
		if ( _seqsubEvent.IsReady() ) {
			// キャンセル 
			if ( _onClickHome || SequenceManager.IsAndroidBack() ) {
				// ここではシーケンスチェンジせず、OnDestroyでチェックする 
				_statemachine.SetNextStateImmediate( State.ToHome );
				return;
			}
		}

		// 共通変更要素 
		State	commonState = CheckCommonTransition( PageType.Event );
		if ( commonState != State.None ) {
			_statemachine.SetNextStateImmediate( commonState );
			return;
		}

		if ( _seqsubEvent.IsClickedEventElem() ) {
			DispTDEventInfo	info	= _seqsubEvent._selectedEventInfo;
			// A click with no selected info is ignored and the page stays as it is.
			if ( info == null ) {
				return;
			}

			// Every listed type except GreatBattle first writes its unique key into localMap in
			// TimeDrive mode, then moves to the matching To state. A type not listed leaves the
			// state unchanged.
			switch ( info._evType ) {
			case DispTDEventInfo.EventType.DailyBattle:
				// シーケンスへデータ渡し 
				int	eventID	= info._uniqueKey;
				DataManager.localMap.SetDailyBtlMode( LocalDataMap.DailyBtlMode.TimeDrive, eventID );

				// イベント進行ステートへ 
				_statemachine.SetNextStateImmediate( State.ToDailyBattle );
				break;

			case DispTDEventInfo.EventType.Raid:
				// シーケンスへデータ渡し 
				int	raidID	= info._uniqueKey;
				DataManager.localMap.SetRaidMode( LocalDataMap.RaidMode.TimeDrive, raidID );

				// レイド進行ステートへ 
				_statemachine.SetNextStateImmediate( State.ToRaid );
				break;

			case DispTDEventInfo.EventType.Subjugation:
				// シーケンスへデータ渡し 
				int	subjuID	= info._uniqueKey;
				DataManager.localMap.SetSubjudationMode( LocalDataMap.SubjuMode.TimeDrive, subjuID );

				// 討伐戦進行ステートへ 
				_statemachine.SetNextStateImmediate( State.ToSubjugation );
				break;

			case DispTDEventInfo.EventType.GreatBattle:
				// 大型進行ステートへ 
				_statemachine.SetNextStateImmediate( State.ToGreatBattle );
				break;

			case DispTDEventInfo.EventType.ChainStory:
				// シーケンスへデータ渡し 
				int	chainStoryID	= info._uniqueKey;
				DataManager.localMap.SetChainStoryMode( LocalDataMap.ChainStoryMode.TimeDrive, chainStoryID );

				// チェインストーリー進行ステートへ 
				_statemachine.SetNextStateImmediate( State.ToChainStory );
				break;
			}
			return;
		}
	}



	//================================================================
	// グラフィック(タブ) 
	//================================================================
	void	SelectTab( PageType type )							{

		// Disables the selected tab's collider so it can't be pressed again and shows its effect;
		// every other tab is enabled with its effect hidden. The loop runs PageType.Max times, so
		// both arrays must be ordered like PageType.
		if ( _tabButtonArr == null ) {
			return;
		}
		if ( _goTabBtnEffectArr == null ) {
			return;
		}

		int	num	= (int) PageType.Max;
		for ( int i = 0; i < num; i++ ) {
			if ( i == (int)type ) {
				_tabButtonArr[i].enabled	= false;
				WidgetUtil.SafeSetActive( _goTabBtnEffectArr[i], true );
			} else {
				_tabButtonArr[i].enabled	= true;
				WidgetUtil.SafeSetActive( _goTabBtnEffectArr[i], false );
			}
		}
	}



	//================================================================
	// ボタンコールバック 
	//================================================================

	//----------------------------------------------------------------
	// ●～の時代 
	//----------------------------------------------------------------
	public void OnClickTopEra()													{
		// Tab callbacks only play a sound and set a flag; the page switch happens on the next
		// update through CheckCommonTransition.
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickTopEra				= true;
	}

	//----------------------------------------------------------------
	// ●～の物語 
	//----------------------------------------------------------------
	public void OnClickTopChainStory()											{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickTopChainStory		= true;
	}

	//----------------------------------------------------------------
	// ●～の絆クエスト 
	//----------------------------------------------------------------
	public void OnClickTopBondQuest()											{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickTopBondQuest		= true;
		// Picking this tab resets the bond quest mode even before the page switches, the same
		// reset OnDestroy does on a home exit.
		DataManager.localMap.SetTimeDriveBondQuestMode( LocalDataMap.TDBondQuestMode.TimeDrive ); // 通常モード 
	}

	//----------------------------------------------------------------
	// ●～のイベント 
	//----------------------------------------------------------------
	public void OnClickTopEvent()												{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickTopEvent			= true;
	}

	//----------------------------------------------------------------
	// HOME 
	//----------------------------------------------------------------
	public void OnClickHome()													{
		Sound.SE.PlaySE( "SE_CANCEL" );
		// This flag is read directly by the page updates, apart from the shared map home button
		// that CheckCommonTransition checks.
		_onClickHome				= true;
	}




	// ボタン操作可能な状態か？ 
	public bool		IsReady()													{
		// True only on the era page; the other pages, ChangeAge and the exits all report not
		// ready.
		return ( _statemachine.CurrentState == State.Era );
	}

	// チュートリアルで使用する。具体的にはエリアIDを指定したTDEraElemへティーチングさせたい 
	public TDEraElem	GetPanel( int areaId )					{
		// Returns null when no era page is attached; otherwise returns whatever the era page finds
		// for that area ID.
		if ( _seqsubEra != null ) {
			return _seqsubEra.GetPanel( areaId );
		}
		return null;
	}


}
