/*
 * Builds and runs a three-page raid book screen: Beginner, Soon and All. CoInit fetches the
 * available-event list (when the user data asks for it) and the raid list, builds the pages from
 * banner and icon info, restores the saved page and scroll position or picks a default, then
 * queues the Portal state. After that, the owner drives the state machine through UpdateOutside.
 * Button callbacks only set the flags _onClickBackBtn and _reservedNextPageType, which the page
 * states read each update; every page switch goes back through Portal. Banner clicks and the
 * Android back key jump straight to GoToHome or GoToRaid, which outside code polls with IsGoToHome
 * and IsGoToRaid.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class SeqRaidBook : _BaseSeqSubMap, UnityEngine.EventSystems.IEventSystemHandler, IRaidBookMessageTarget
{
	public const string kResPath = "2D_WC/Prefab/Map/RaidBook/Panel_RaidBook";

	/// <summary>
	/// CheckError sets NothingAll or NothingForBeginner, and ProcessOnClickBanner sets
	/// ClickScheduleOutRaid. DisplayError switches to Displayed after showing a window, so later
	/// page entries do not show it again.
	/// </summary>
	private enum Error
	{
		None,
		NothingAll,
		NothingForBeginner,
		ClickScheduleOutRaid,
		Displayed
	}
	/// <summary>
	/// Awake registers handlers only for Portal, Tutorial and the three page states. GoToHome and
	/// GoToRaid are read back through IsGoToHome and IsGoToRaid.
	/// </summary>
	private enum State
	{
		None,
		Portal,
		Tutorial,
		PageBeginner,
		PageSoon,
		PageAll,
		GoToHome,
		GoToRaid
	}
	/// <summary>
	/// Beginner, Soon and All (0 to 2) match the indexes Awake uses for _buttons and _pages, and
	/// ChangePage loops up to Max. Undecieded means no page is chosen or saved.
	/// </summary>
	public enum PageType
	{
		Undecieded = -1,
		Beginner,
		Soon,
		All,
		Max
	}

	public PageType currentPageType { get { return _currentPageType;} }
	public override _BaseSeqSubMap.Type _type { get { return _BaseSeqSubMap.Type.RaidBook; } }

	/// <summary>
	/// Awake reads indexes 0, 1 and 2 of both arrays as Beginner, Soon and All, so each array needs
	/// at least three entries in that order.
	/// </summary>
	[SerializeField] private GameObject[] _buttons;
	[SerializeField] private GameObject[] _pages;

	[SerializeField] private GameObject _buttonCursor;
	[SerializeField] private GameObject _iconRaidCounter;
	[SerializeField] private UILabel _labelRaidCounter;

	StateMachine<State> _statemachine;
	Error _error;
	/// <summary>
	/// Input flag set by OnClickBackBtn and consumed by the Portal and page update handlers;
	/// ResetFlg clears it together with _reservedNextPageType.
	/// </summary>
	bool _onClickBackBtn;
	/// <summary>
	/// Assigned only in CoInit's branch where no page was saved; when a saved page is restored it
	/// keeps its default false.
	/// </summary>
	bool _isDoneExperienced;

	PageType _currentPageType = PageType.Undecieded;
	PageType _reservedNextPageType = PageType.Undecieded;
	Dictionary<PageType, GameObject> _mapButtons = new Dictionary<PageType, GameObject>();
	Dictionary<PageType, GameObject> _mapPages = new Dictionary<PageType, GameObject>();


	//==========================
	public override void Initialize( Action callback )
	{
		// Returns at once; callback runs only after both server requests finish and the pages are
		// built.
		StartCoroutine( CoInit( callback ) );
	}


	private IEnumerator CoInit( Action callback )
	{
		//BGM
		Sound.BGM.Play( "BGM_EVENT_field" );

		// After a fresh event fetch, the saved raid book scroll value is cleared before the pages
		// are built and the saved page is restored.
		bool bNeedGetEvent = DataManager.user.IsNeedUpdateAvailableEventList();
		if( bNeedGetEvent )
		{
			yield return StartCoroutine( CoHttpGetAvailableEvent() );
			DataManager.localMap.ClearRaidBookScrollBarValue();
		}

		// The raid list is requested every time. A failed request still ends the wait once its
		// error window is closed, so the pages are built either way.
		yield return StartCoroutine( CoHttpGetRaidList() );

		CreatePages();
		UpdateRaidTotal();

		// A saved page is reserved and its saved scroll value is applied to that page. Otherwise
		// players who have finished the raid book experience start on Soon, and the others start
		// on Beginner.
		PageType previousPageType = DataManager.localMap._previousRaidBookPage;
		if( previousPageType != PageType.Undecieded )
		{
			_reservedNextPageType = previousPageType;
			SetScrolBarValue( _reservedNextPageType, DataManager.localMap._raidBookScrollBarValue );
		}
		else
		{
			_isDoneExperienced = MapLocalSave.IsDoneRaidBookExperience();
			if( _isDoneExperienced )
			{
				_reservedNextPageType = SeqRaidBook.PageType.Soon;
			}
			else
			{
				_reservedNextPageType = SeqRaidBook.PageType.Beginner;
			}
		}

		// Runs after CreatePages because it reads each page's isEmpty.
		CheckError();

		//最初にmap.csのUpdate()が呼ばれていてページが作られるより前にこのStart（Initialize）が呼ばれるので、
		//map.csで直接アクティブ非アクティブにしてしまうと嘘みたいな見た目のことになるので、ここでまた落としておく
		int count = 0;
		while( count < _pages.Length )
		{
			_pages[count].SetActive( false );
			count += 1;
		}
		
		// The machine was created in the None state. Portal is queued here, and the caller's
		// callback runs one frame later.
		_statemachine.SetNextState( State.Portal );
		yield return null;
		callback();
	}


	/// <summary>
	/// Waits until the request succeeds or its error window is closed; failures are not retried.
	/// The this == null check uses Unity's overloaded comparison to skip a destroyed component.
	/// </summary>
	private IEnumerator CoHttpGetAvailableEvent()
	{
		bool bDone = false;

		DataManager.accessor.GetAvailableEvent( ( DP_RESULT result ) =>
		{
			if( this == null ){ return; }
			if( result == DP_RESULT.OK ){ bDone = true; return;}
			string msg = Message.Get( Message.Error.Unknown );
			SystemWindow.SetErrorWindow( ( bool res ) => { bDone = true; }, msg, "OK", null );
		});

		yield return new WaitWhile(() => (bDone == false));
	}


	/// <summary>
	/// Same wait pattern as CoHttpGetAvailableEvent, for the raid list.
	/// </summary>
	private IEnumerator CoHttpGetRaidList()
	{
		bool isDone = false;
		DataManager.accessor.GetRaidList( ( DP_RESULT result ) =>
		{
			if( this == null ){ return; }
			if( result == DP_RESULT.OK ){ isDone = true; return;}
			string msg = Message.Get( Message.Error.Unknown );
			SystemWindow.SetErrorWindow( ( bool res ) => { isDone = true; }, msg, "OK", null );
		});

		yield return new WaitWhile(()=>( isDone == false ));
	}


	public override bool IsNeedEffect()
	{
		return false;
	}


	/// <summary>
	/// The state machine advances only when the owner calls this; the null check covers calls made
	/// before Awake has created it.
	/// </summary>
	public override void UpdateOutside()
	{
		if( _statemachine != null ){ _statemachine.Update(); }
	}


	private void ResetFlg()
	{
		_onClickBackBtn = false;
		_reservedNextPageType = PageType.Undecieded;
	}


	/// <summary>
	/// Undecieded or Max map to None, which ST_Portal_Update replaces with PageSoon.
	/// </summary>
	private State CheckNextTransition( PageType nextPageType )
	{
		if( nextPageType == PageType.Beginner )		{ return State.PageBeginner; }
		if( nextPageType == PageType.Soon )			{ return State.PageSoon; }
		if( nextPageType == PageType.All )			{ return State.PageAll; }

		return State.None;
	}


	#region ページ生成関連
	/// <summary>
	/// The cutoff is midnight three days after the current server date. For example, a server time
	/// of 15:30 on day D becomes the string for day D+3 at 00:00, which is parsed back and turned
	/// into Unix time.
	/// </summary>
	private void CreatePages()
	{
		PlayerInfo player = DataManager.user.player;
		int serverTime = DataManager.getServerTime();
		DateTime after3Day = DataManager.getDateTime( serverTime ).AddDays( 3 );
		string startStr = after3Day.ToString( "yyyy/MM/dd 00:00:00" );
		DateTime startTime = DateTime.ParseExact( startStr, "yyyy/MM/dd HH:mm:ss", null );
		int start = DataManager.getUnixTime( startTime );

		// The list is sorted by start time ascending, then by raid id. InitializePageForSoon's day
		// grouping depends on this order, because it compares each banner only with the first
		// banner of the current group.
		List<DispRaidBookBannerInfo> allBannerInfo = DispRaidBookBannerInfoUtil.CreateBannerInfoList( start, cachedGameObject );
		allBannerInfo.Sort( ( x, y ) =>
		{
			int sort = x._start - y._start;
			if( sort == 0 ){ sort = x._raidId - y._raidId; }

			return sort;
		});

		InitializePageForBeginner( allBannerInfo );
		InitializePageForSoon( allBannerInfo );

		List<DispRaidBookBannerInfo> allRaidIcon = DispRaidBookBannerInfoUtil.CreateIconInfoList( cachedGameObject );
		InitializePageForAll( allRaidIcon );

	}


	/// <summary>
	/// Keeps banners that are being held, have rarity 4 and have their raid condition cleared. It
	/// sorts them with SortBannerInfoForOpening and keeps the first two; for example, five matches
	/// become two.
	/// </summary>
	private void InitializePageForBeginner( List<DispRaidBookBannerInfo> infos )
	{
		List<DispRaidBookBannerInfo> beginnerForRaid = new List<DispRaidBookBannerInfo>();
		for( int i = 0; i < infos.Count; ++i )
		{
			DispRaidBookBannerInfo info = infos[i];
			if( info.IsHolding() == false ){ continue; }
			if( info._rarity != 4 ){ continue; }
			if( info.IsClearedRaidCondition() == false ){ continue; }

			beginnerForRaid.Add( info );
		}
		beginnerForRaid = SortBannerInfoForOpening( beginnerForRaid );
		// Works on its own list, so trimming here leaves the shared infos list untouched for
		// InitializePageForSoon.
		if( 2 < beginnerForRaid.Count ){ beginnerForRaid.RemoveRange( 2, beginnerForRaid.Count - 2 ); }

		RaidBookPageBeginner pageBeginner = GetPage( PageType.Beginner ) as RaidBookPageBeginner;
		pageBeginner.Initialize( cachedGameObject, RaidBookPage.PageStructure.TableUnit );
		pageBeginner.AddUnit( beginnerForRaid );
		pageBeginner.AddUnit();
		pageBeginner.UpdateWidgetColliders( 15 );
		pageBeginner.uiTable.Reposition();
		pageBeginner.uiScrollView.ResetPosition();
	}


	private void InitializePageForSoon( List<DispRaidBookBannerInfo> infos )
	{
		#region 同じ日にスタートするやつをグルーピング
		// Consecutive banners with the same start month and day share a group. For example, starts
		// on day 1, day 1 and day 2 give groups of sizes 2 and 1. The year is not compared.
		List<List<DispRaidBookBannerInfo>> groups = new List<List<DispRaidBookBannerInfo>>();
		if( 0 < infos.Count )
		{
			int groupIndex = 0;
			groups.Add( new List<DispRaidBookBannerInfo>() );
			groups[groupIndex].Add( infos[0] );

			for( int i = 1; i < infos.Count; ++i )
			{ 
				DispRaidBookBannerInfo info = infos[i];

				bool isSameDay = ( groups[groupIndex][0]._startMonth == info._startMonth ) &&
								( groups[groupIndex][0]._startDay == info._startDay );
				if( isSameDay )
				{ 
					groups[groupIndex].Add( info );
				}
				else
				{ 
					groupIndex += 1;
					groups.Add( new List<DispRaidBookBannerInfo>() );
					groups[groupIndex].Add( info );
				}
			}
		}
		#endregion


		#region グループ内を開催中に寄せて再配列
		// Inside each group, opening banners come first and the rest follow; both halves are
		// ordered with SortBannerInfoForOpening.
		for( int i = 0; i < groups.Count; ++i )
		{
			List<DispRaidBookBannerInfo> opening = new List<DispRaidBookBannerInfo>();
			List<DispRaidBookBannerInfo> closed = new List<DispRaidBookBannerInfo>();
			for( int j = 0; j < groups[i].Count; ++j )
			{
				if( groups[i][j]._openStatus.IsOpening() )	{ opening.Add( groups[i][j] ); }
				else										{ closed.Add( groups[i][j] ); }
			}

			opening = SortBannerInfoForOpening( opening );
			closed = SortBannerInfoForOpening( closed );
			groups[i].Clear();
			groups[i].AddRange( opening );
			groups[i].AddRange( closed );
		}
		#endregion


		// Each day group becomes one unit on the Soon page, in start order.
		RaidBookPageSoon pageSoon = GetPage( PageType.Soon ) as RaidBookPageSoon;
		pageSoon.Initialize( cachedGameObject, RaidBookPage.PageStructure.TableUnit );
		for( int i = 0; i < groups.Count; ++i )
		{ 
			pageSoon.AddUnit( groups[i] );
		}
		pageSoon.UpdateWidgetColliders( 35 );
		pageSoon.uiTable.Reposition();
		pageSoon.uiScrollView.ResetPosition();
	}


	/// <summary>
	/// The All page takes the separate icon list as given and lays it out as a grid rather than a
	/// table.
	/// </summary>
	private void InitializePageForAll( List<DispRaidBookBannerInfo> infos )
	{
		RaidBookPageAll pageAll = GetPage( PageType.All ) as RaidBookPageAll;
		pageAll.Initialize( cachedGameObject, RaidBookPage.PageStructure.Grid );
		pageAll.AddIcon( infos );
		pageAll.uiScrollView.ResetPosition();
	}
	#endregion	//ページ生成関連



	/// <summary>
	/// The counter badge is shown only when the available raid total is positive; zero or less
	/// hides it.
	/// </summary>
	private void UpdateRaidTotal()
	{
		int total = DataManager.user.CalcAvailableRaidTotal();
		if( 0 < total )
		{
			_labelRaidCounter.text = total.ToString();
			_iconRaidCounter.SetActive( true );
		}
		else
		{
			_iconRaidCounter.SetActive( false );
		}
	}


	/// <summary>
	/// An empty Soon page takes precedence. The Beginner page is checked only when Soon has
	/// content, and a missing page is treated as not empty.
	/// </summary>
	private void CheckError()
	{
		_error = Error.None;
		RaidBookPageSoon soon = GetPage( PageType.Soon ) as RaidBookPageSoon;
		if( soon != null && soon.isEmpty )	{ _error = Error.NothingAll; }

		if( _error == Error.None )
		{
			RaidBookPageBeginner beginner = GetPage( PageType.Beginner ) as RaidBookPageBeginner;
			if( beginner != null && beginner.isEmpty )	{ _error = Error.NothingForBeginner; }
		}
	}


	/// <summary>
	/// NothingAll shows on the first page entered. NothingForBeginner stays pending until the
	/// Beginner page is current. Closing the ClickScheduleOutRaid window sends the machine to
	/// GoToHome.
	/// </summary>
	private void DisplayError()
	{
		switch( _error )
		{
		case Error.NothingAll:
			{
				Action<bool> callback = ( bool res ) => {};
				string text = Message.Get( Message.GameInfo.RaidBookSoonNoBanner );
				SystemWindow.SetErrorWindow( callback, text, "OK", null );

				_error = Error.Displayed;
			}
			break;
		case Error.NothingForBeginner:
			if( _currentPageType == PageType.Beginner )
			{
				Action<bool> callback = ( bool res ) => {};
				string text = Message.Get( Message.GameInfo.RaidBookBeginnerNoBanner );
				SystemWindow.SetErrorWindow( callback, text, "OK", null );

				_error = Error.Displayed;
			}
			break;
		case Error.ClickScheduleOutRaid:
			{
				Action<bool> callback = ( bool res ) =>
				{
					_statemachine.SetNextStateImmediate( State.GoToHome );
				};
				string text = Message.Get( Message.GameInfo.RaidBookScheduleOut );
				SystemWindow.SetErrorWindow( callback, text, "OK", null );

				_error = Error.Displayed;
			}
			break;
		default:
			break;
		}
	}


	#region Callback
	/// <summary>
	/// pageType must be Beginner, Soon or All, because the button lookup has no fallback. It moves
	/// the cursor to that page's button, activates only the matching page, then stores the page,
	/// its scroll value and the All page's sort status in localMap.
	/// </summary>
	private void ChangePage( PageType pageType )
	{
		GameObject button = _mapButtons.GetValue<PageType, GameObject>( pageType );
		_buttonCursor.transform.localPosition = button.transform.localPosition;
		if( _buttonCursor.activeSelf == false )
		{
			_buttonCursor.SetActive( true );
		}

		for( int i = 0; i < (int)PageType.Max; ++i )
		{
			bool isPageActive = false;
			if( i == (int)pageType ){ isPageActive = true; }

			GameObject content = _mapPages.GetValue<PageType, GameObject>( (PageType)i, null );
			if( content != null && content.activeSelf != isPageActive )
			{
				content.SetActive( isPageActive );
			}
		}

		_currentPageType = pageType;
		DataManager.localMap.SetRaidBookInfo( currentPageType, GetCurrentPageScrollBarValue(), GetSortButtonStatus() );
	}


	/// <summary>
	/// Returns null when the page type has no mapped object or the object has no RaidBookPage
	/// component.
	/// </summary>
	private RaidBookPage GetPage( PageType pageType )
	{
		RaidBookPage page = null;
		GameObject content = _mapPages.GetValue<PageType, GameObject>( pageType, null );
		if( content != null ){ page = content.GetComponent<RaidBookPage>(); }

		return page;
	}


	/// <summary>
	/// Spends the user's fragment total on swap items in order until one costs more than what
	/// remains. For example, a total of 10 with requirements 3, 4 and 5 gives 2 (7 left, then 3
	/// left, then 5 is more than 3). A null userFragmentInfo gives 0.
	/// </summary>
	private int GetSwapCount( RaidUserFragmentInfo userFragmentInfo, RaidFragment fragmentInfo )
	{
		int swapCount = 0;
		if( userFragmentInfo != null )
		{
			int remain = userFragmentInfo.total_cnt;
			for( int i = 0; i < fragmentInfo.swap_item.Length; ++i )
			{
				int require = fragmentInfo.swap_item[i].require_cnt;
				if( remain < require ){ break; }

				remain -= require;
				swapCount += 1;
			}
		}

		return swapCount;
	}


	/// <summary>
	/// Only sets a flag; the current state's next update reads it and leaves for GoToHome.
	/// </summary>
	public void OnClickBackBtn()
	{
		Sound.SE.PlaySE( "SE_CANCEL" );
		_onClickBackBtn = true;
	}


	/// <summary>
	/// Only reserves the page; the current page's update routes through Portal when it differs from
	/// the current one.
	/// </summary>
	public void OnClickBeginnerBtn()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_reservedNextPageType = PageType.Beginner;
	}


	public void OnClickSoonBtn()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_reservedNextPageType = PageType.Soon;
	}


	public void OnClickAllBtn()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_reservedNextPageType = PageType.All;
	}
	#endregion	//Callback



	/// <summary>
	/// Clicking a banner on the Soon page before the experience was marked done records it as done.
	/// An unavailable raid shows the schedule-out window, whose close goes home; otherwise the
	/// machine moves to GoToRaid immediately.
	/// </summary>
	public void ProcessOnClickBanner( bool isAvailable )
	{
		if( _currentPageType == PageType.Soon && _isDoneExperienced == false )
		{
			MapLocalSave.SetRaidBookExperienceDone();
		}

		if( isAvailable == false )
		{
			_error = Error.ClickScheduleOutRaid;
			DisplayError();
			return;
		}

		_statemachine.SetNextStateImmediate( State.GoToRaid );
	}


	/// <summary>
	/// Moves to GoToHome at once from whatever state is current.
	/// </summary>
	public void ProcessOnAndroidBack()
	{
		_statemachine.SetNextStateImmediate( State.GoToHome );
	}

	#region 状態確認
	public bool IsGoToHome()
	{
		return  ( _statemachine.CurrentState == State.GoToHome );
	}


	public bool IsGoToRaid()
	{
		return ( _statemachine.CurrentState == State.GoToRaid );
	}
	#endregion



	#region スクロールバー
	/// <summary>
	/// Returns 0 when no current page resolves, for example before the first ChangePage.
	/// </summary>
	public float GetCurrentPageScrollBarValue()
	{
		float value = 0.0f;

		RaidBookPage page = GetPage( _currentPageType );
		if( page != null ){ value = page.scrollBarValue; }

		return value;
	}


	private void SetScrolBarValue( PageType pageType, float value )
	{
		RaidBookPage page = GetPage( pageType );
		if( page != null ){ page.scrollBarValue = value; }
	}
	#endregion



	#region ソート
	/// <summary>
	/// Reads the All page directly, so that page must exist when this is called.
	/// </summary>
	public PanelSortRaidBook.ButtonStatus GetSortButtonStatus()
	{
		RaidBookPageAll pageAll = GetPage( PageType.All ) as RaidBookPageAll;
		return pageAll.sortButtonStatus;
	}
	#endregion




	#region ST_ 関数
	private void ST_Portal_Enter()
	{
	}


	/// <summary>
	/// The unread-guide tutorial comes first, then the home request (saving page info first), then
	/// routing to the reserved page, which defaults to Soon.
	/// </summary>
	private void ST_Portal_Update()
	{
		// ガイド未読の場合　初回チュートリアル
		if( DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_RAID_GUIDE ) == false )
		{
			_statemachine.SetNextState( State.Tutorial );
			return;
		}

		if( _onClickBackBtn || MapCommonInterface.DidClickedGoHome() )
		{
			DataManager.localMap.SetRaidBookInfo( currentPageType, GetCurrentPageScrollBarValue(), GetSortButtonStatus() );
			_statemachine.SetNextStateImmediate( State.GoToHome);
			return;
		}

		State nextState = CheckNextTransition( _reservedNextPageType );
		if( nextState == State.None ){ nextState = State.PageSoon; }
		_statemachine.SetNextState( nextState );
	}


	private void ST_Portal_Exit()
	{
	}


	private void ST_Tutorial_Enter()
	{
		StartCoroutine( CoFirstDesc() );
	}


	/// <summary>
	/// Waits for the guide to close, then returns to Portal, which checks the guide flag again
	/// before routing to a page.
	/// </summary>
	private IEnumerator CoFirstDesc()
	{
		bool _bGoNext = false;

		FirstDesc.ShowFirstDesc( () =>
		{
			if( this == null ){ return; }
			_bGoNext = true;
		}, eFirstDescID.RAID_GUIDE, null, true );

		while( !_bGoNext ){ yield return null; }

		_statemachine.SetNextState( State.Portal );
	}


	private void ST_Tutorial_Update()
	{
	}


	private void ST_Tutorial_Exit()
	{
	}

	/// <summary>
	/// Page Enter handlers clear the flags that brought the machine here, so the reservation that
	/// caused the switch is not acted on twice.
	/// </summary>
	private void ST_PageBeginner_Enter()
	{
		ResetFlg();
		ChangePage( PageType.Beginner );
		DisplayError();
	}


	/// <summary>
	/// Reserving a different page returns to Portal, which enters that page. Otherwise ResetFlg
	/// runs every frame, so pressing the button of the page already shown has no effect.
	/// </summary>
	private void ST_PageBeginner_Update()
	{
		if( _onClickBackBtn || MapCommonInterface.DidClickedGoHome() )
		{
			DataManager.localMap.SetRaidBookInfo( currentPageType, GetCurrentPageScrollBarValue(), GetSortButtonStatus() );
			_statemachine.SetNextStateImmediate( State.GoToHome);
			return;
		}

		if( _reservedNextPageType == PageType.Soon || _reservedNextPageType == PageType.All )
		{
			_statemachine.SetNextState( State.Portal );
		}
		else
		{ 
			ResetFlg();
		}

	}
	private void ST_PageSoon_Enter()
	{
		ResetFlg();
		ChangePage( PageType.Soon );
		DisplayError();
	}


	private void ST_PageSoon_Update()
	{
		if( _onClickBackBtn || MapCommonInterface.DidClickedGoHome() )
		{
			DataManager.localMap.SetRaidBookInfo( currentPageType, GetCurrentPageScrollBarValue(), GetSortButtonStatus() );
			_statemachine.SetNextStateImmediate( State.GoToHome);
			return;
		}

		if( _reservedNextPageType == PageType.Beginner || _reservedNextPageType == PageType.All )
		{
			_statemachine.SetNextState( State.Portal );
		}
		else
		{ 
			ResetFlg();
		}
	}


	private void ST_PageAll_Enter()
	{
		ResetFlg();
		ChangePage( PageType.All );
		DisplayError();
	}


	private void ST_PageAll_Update()
	{
		if( _onClickBackBtn || MapCommonInterface.DidClickedGoHome() )
		{
			DataManager.localMap.SetRaidBookInfo( currentPageType, GetCurrentPageScrollBarValue(), GetSortButtonStatus() );
			_statemachine.SetNextStateImmediate( State.GoToHome);
			return;
		}

		if( _reservedNextPageType == PageType.Beginner || _reservedNextPageType == PageType.Soon )
		{
			_statemachine.SetNextState( State.Portal );
		}
		else
		{ 
			ResetFlg();
		}
	}
	#endregion	//ST_ 関数



	#region ソート関連
	/// <summary>
	/// Sorts in place and returns the same list. The order is raid type descending, rarity
	/// descending, end ascending, start ascending, then raid id ascending.
	/// </summary>
	private List<DispRaidBookBannerInfo> SortBannerInfoForOpening( List<DispRaidBookBannerInfo> list )
	{
		list.Sort( ( x, y ) =>
		{
			int sort = y._raidType - x._raidType;
			if( sort == 0 )
			{ 
				sort = y._rarity - x._rarity;
				if( sort == 0 )
				{ 
					sort = x._end - y._end;
					if( sort == 0 )
					{ 
						sort = x._start - y._start;
						if( sort == 0 )
						{ 
							sort = x._raidId - y._raidId;
						}
					}
				}
			}

			return sort;
		});

		return list;
	}


	/// <summary>
	/// Same keys as SortBannerInfoForOpening, except that start is compared before end.
	/// </summary>
	private List<DispRaidBookBannerInfo> SortBannerInfoForClosed( List<DispRaidBookBannerInfo> list )
	{ 
		list.Sort( ( x, y ) =>
		{
			int sort = y._raidType - x._raidType;
			if( sort == 0 )
			{ 
				sort = y._rarity - x._rarity;
				if( sort == 0 )
				{ 
					sort = x._start - y._start;
					if( sort == 0 )
					{ 
						sort = x._end - y._end;
						if( sort == 0 )
						{ 
							sort = x._raidId - y._raidId;
						}
					}
				}
			}

			return sort;
		});

		return list;
	}
	#endregion



	/// <summary>
	/// Returns null when the raid has no setting or condition, when the condition is already
	/// cleared, or when the episode is not found. The verbatim @"\n" removes literal backslash-n
	/// pairs, not newlines, from the main episode name.
	/// </summary>
	private string GetRaidConditionStr( int raidId )
	{
		RaidSettingSimple raidSetting = DataManager.raid.FindRaidSettingSimple( raidId );
		if( raidSetting == null ){ return null; }
		if( raidSetting.condition_data == null ){ return null; }

		bool isCleared = MapUtil.CheckClearedRaidCondition( raidId );
		if( isCleared ){ return null; }


		int quest_id = raidSetting.condition_data.quest_id;
		daEpisode daEp = DataManager.episode;
		EpisodeDesc epDesc = daEp.getEpisodeDesc( quest_id );
		if( epDesc == null ){ return null; }
		EpisodeInfo epInfo = daEp.getMainEpisodeInfo( epDesc.index );
		string parentStory = epInfo.name.Replace( @"\n", string.Empty );


		return string.Format( "{0}{1}話クリアで開放！", parentStory, epDesc._story );
	}


	#region Unity C_ 関数
	/// <summary>
	/// Fills the page and button maps that every later lookup depends on. It creates the effect
	/// object that OnDestroy releases, hides the cursor and raid counter until ChangePage and
	/// UpdateRaidTotal show them, and registers the state handlers; the page states have no exit
	/// handler.
	/// </summary>
	private void Awake()
	{
		_mapButtons.Add( PageType.Beginner, _buttons[0] );
		_mapButtons.Add( PageType.Soon, _buttons[1] );
		_mapButtons.Add( PageType.All, _buttons[2] );

		_mapPages.Add( PageType.Beginner, _pages[0] );
		_mapPages.Add( PageType.Soon, _pages[1] );
		_mapPages.Add( PageType.All, _pages[2] );

		_goTimeDriveBG = WidgetUtil.Create( "Effect_WC/Prefab/Event/ee_sys_time_drive_select" );

		_buttonCursor.SetActive( false );
		_iconRaidCounter.SetActive( false );

		MapCommonInterface.VisibleUI( true, true, false );

		_statemachine = new StateMachine<State>( State.None, "SeqRaidBook" );
		_statemachine.Add( State.Portal,		ST_Portal_Enter,		ST_Portal_Update,		ST_Portal_Exit );
		_statemachine.Add( State.Tutorial,		ST_Tutorial_Enter,		ST_Tutorial_Update,		ST_Tutorial_Exit );
		_statemachine.Add( State.PageBeginner,	ST_PageBeginner_Enter,	ST_PageBeginner_Update,	null );
		_statemachine.Add( State.PageSoon,		ST_PageSoon_Enter,		ST_PageSoon_Update,		null );
		_statemachine.Add( State.PageAll,		ST_PageAll_Enter,		ST_PageAll_Update,		null );
	}


	private void Start()
	{
	}


	private void OnDestroy()
	{
		WcUtil.SafeDestroy( ref _goTimeDriveBG );
	}
	#endregion


	/// <summary>
	/// Created in Awake and released with WcUtil.SafeDestroy in OnDestroy.
	/// </summary>
	UnityEngine.Object _goTimeDriveBG = null;
}
