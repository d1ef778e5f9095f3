/*
 * Runs the home screen as a step-by-step state machine that shows one-time guides and notices
 * before reaching an idle state, where button taps become navigation requests. Initialize picks a
 * partner character, loads textures and voice, sets up the banner list and raid-book icon, and
 * starts an asynchronous banner fetch; its completion filters and sorts the banners. UI click
 * handlers only set flags, which ST_Idle reads on the next UpdateOutside call. The GoTo states are
 * read by the owner through the IsClick accessors and the selected area and place IDs.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * ホーム画面
 */
public class SeqHome : _BaseSeqSubMap
{
	/// <summary>
	/// Public prefab path, presumably loaded by the owner of this screen; nothing in this class
	/// reads it.
	/// </summary>
	public const string kResPath = "2D_WC/Prefab/Map/Home/Panel_Home";

	/// <summary>
	/// Effect prefab placed under the city effect parent when IsAnySubRelaterQuest finds a
	/// qualifying character; kResPathEffectReleaseRaidBook is created by CoEfReleaseRaidBook on the
	/// raid-book icon.
	/// </summary>
	private const string kResPathSubrelaterEffect = "2D_WC/Prefab/Map/Home/Panel_effect_NewRewriter";
	private const string kResPathEffectReleaseRaidBook = "2D_WC/Prefab/Map/Home/PanelEffectBtnRelease";

	/// <summary>
	/// Threshold between the two chain-story notices. A count of 1 to 3 gets the named list from
	/// ST_EfChainStoryFew_Enter; 4 or more gets the generic text from ST_EfChainStoryMany_Enter.
	/// </summary>
	private const int kEfChainStoryFewCriteria = 3;

	/// <summary>
	/// State values for the effect sequence, the idle loop, the modal dialogs and the navigation
	/// requests. The GoTo values with no handler added in Awake are still set as targets, and the
	/// IsClick accessors report them to the caller.
	/// </summary>
	public enum State
    {
		None,

		EfFirstDesc,			//!< 初回説明
		EfPotentialAbility,		//!< 開花説明
		EfSubrelater,			//!< サブリライター
		EfChainStoryFew,		//!< 新規チェインストーリ少
		EfChainStoryMany,		//!< 新規チェインストーリ多
		GreatBattleOutOfTerm,	//!< グレートバトル期間
		EfGreatBattle,			//!< グレートバトル演出
		EfResumeGreatBtl,		//!< グレートバトル再開の確認
		EfEntryGreatBtl,		//!< グレートバトル突入の確認
		EfReleaseRaidBook,		//!< 手帳アイコン解放演出
        Idle,

		MissionDetail,
		WebView,

		GoToPresent,
		GoToSearch,
		GoToRaid,
        GoToRaidBook,
        GoToSubjugation,
		GoToPast,
		GoToTimeDrive,
		GoToChainStory,
        GotoGreatBattle,
        GoToOtherScene,

		End,
	};
    // Inspector
    [SerializeField]
    private TextureController _texCtrPartner;
	[SerializeField]
	private HomeBannerScrollView _newsScrollView;
	[SerializeField]
	private TextureController _texCtrBG;
	[SerializeField]
	private GameObject _goNullMainStory;
	[SerializeField]
	private HomeRaidBookIcon _raidBookIcon;
	/// <summary>
	/// Seconds CoEfReleaseRaidBook waits before it creates the release effect on the raid-book
	/// icon.
	/// </summary>
	[SerializeField]
	private float _efReleaseRaidBookDuration = 1.0f;

	// 状態
	private static int s_lastChooseRaidInfoTime = -1;
	/// <summary>
	/// Both static fields outlive any single SeqHome instance and start at -1. FindRaidBannerInfo
	/// uses them to keep the same raid banner until an event starts or ends after the last pick.
	/// </summary>
	private static int s_lastChooseRaidInfoID = -1;

	// Work
	private PanelMissionDetail _missionDetail;
	private HomeGreatBattleDialog _greatBtlDialog;
	private PanelWebDialog _webDialog;
	private PanelGreatBattleResumption _greatBtlResumeDialog;
	private MapQuestInvalidDialog _questInvalidDialog;
	
	/// <summary>
	/// Flags set by the click and web-view callbacks and read by ST_Idle or ST_WebView. ResetFlg
	/// clears all of them whenever a state is entered.
	/// </summary>
	private bool _onDoneWebView;
	private bool _onClickBanner;
	private bool _onClickMainStory;
	private bool _onClickMission;
	private bool _onClickPresent;
	private bool _onClickRaidBook;
	private bool _onClickSearch;
	private bool _onClickTimeDrive;
	
    /// <summary>
    /// Filled through ref by GetMainQuestAreaAndPlaceID when the main story is chosen; read by the
    /// owner through GetSelectedPlaceID and GetSelectedPastID.
    /// </summary>
    private int _selectedPlaceID;
	private BannerInfo _selectedBannerInfo;
	private int _selectedAreaID;
	
	/// <summary>
	/// Created in Awake and only advanced from UpdateOutside, so Initialize and the accessors need
	/// Awake to have run first.
	/// </summary>
	private StateMachine<State> _stateMachine;
	
	/** タイプ取得. */
	override public Type _type { get { return Type.Home; } }

	// Accesser
	public bool IsClickSearch()	{ return _stateMachine.CurrentState == State.GoToSearch; }
	public bool IsClickTimeDrive() { return _stateMachine.CurrentState == State.GoToTimeDrive; }
	public bool IsClickRaid() { return _stateMachine.CurrentState == State.GoToRaid; }
    public bool IsClickedRaidBook() { return _stateMachine.CurrentState == State.GoToRaidBook; }
    public bool IsClickSubjugation() { return _stateMachine.CurrentState == State.GoToSubjugation; }
    public bool IsClickPast() { return _stateMachine.CurrentState == State.GoToPast; }
	public bool IsClickChainStory() { return _stateMachine.CurrentState == State.GoToChainStory; }
    public bool IsClickGreatBattle() { return _stateMachine.CurrentState == State.GotoGreatBattle; }

    /// <summary>
    /// Returns the main-quest area ID, not a separate past ID.
    /// </summary>
    public int GetSelectedPastID()	{ return _selectedAreaID; }
	public int GetSelectedPlaceID()	{ return _selectedPlaceID; }
    
    /** 
     * 初期化.
     */
    public override void Initialize( System.Action callback )
    {
        // Starts the field BGM and marks the shared map UI as being on the home screen before any
        // content is built.
        Sound.BGM.Play( "BGM_FIELD_01", 0.0f );
		MapCommonInterface.ProcEnter( MapCommonInterface.ProcState.Home );

		// Setting both to area 1 means the shared current area and the time drive's remembered
		// area start from 1 each time home opens.
		SeqMap._currentAreaID = 1;
		DataManager.localMap.SetTimeDriveLastSelectedAreaID( 1 );
		
		/// ランダムでリライターを取ってくる
		CharaInfo[] charaInfoArr	= DataManager.user.player.chara;
        // Random.Range with int arguments excludes the upper bound, so this yields a valid index
        // from 0 to Length-1 as the fallback partner.
        int i = Random.Range(0, charaInfoArr.Length);
		CharaInfo initCharaInfo		= charaInfoArr[i];
		{
			// A saved avatar ID replaces the random pick only if it is greater than 1 and
			// FindIndex finds it in the owned list. For example, a saved 5 that is not owned gives
			// -1, and the random character is kept.
			int avatarCharaId	= MapLocalSave.GetInt( MapLocalSave.Key.MapAvatarCharaID );
			if ( avatarCharaId > 1 )
			{
				int avatarIdx	= System.Array.FindIndex( charaInfoArr, (p)=>p.ID==avatarCharaId );
				if ( avatarIdx >= 0 && avatarIdx < charaInfoArr.Length )
				{
					initCharaInfo	= charaInfoArr[avatarIdx];
				}
			}
		}
		int charaID			= initCharaInfo.ID;

		// The comment widget is optional and gets the chosen character's ID, its lv as friendship
		// level, and its discount_place as invite place.
		if ( HomeCommonInterface._liveCharaComment != null ) {
			MapLiveCharaComment.InitDesc initDesc	= new MapLiveCharaComment.InitDesc();
			initDesc._cid			= charaID;
			initDesc._friendshipLV	= initCharaInfo.lv;
			initDesc._invitePlaceID	= initCharaInfo.discount_place;
			initDesc._mode			= MapLiveCharaComment.Mode.Home;

			HomeCommonInterface._liveCharaComment.Init( initDesc );
		}
		// Each texture is requested from TextureManager before LoadWaitAndSet is called with the
		// same file name.
		if ( _texCtrPartner != null ) {
			string longFileName	= TextureManager.GetLiveLongFileName( charaID );
			TextureManager.LoadLiveLongTexture( longFileName );
			_texCtrPartner.LoadWaitAndSet( longFileName );
		}
		if ( _texCtrBG != null ) {
			int eventIdx			= 9;
			string bgFileName		= TextureManager.GetEventBGFileName( eventIdx );
			TextureManager.LoadEventBGTexture( bgFileName );
			_texCtrBG.LoadWaitAndSet( bgFileName );
		}
		
		Sound.Voice.LoadVoice( charaID );
		
		// お知らせ横
		{
			// Banner clicks go only to OnClickBanner, which stores the banner for ST_Idle instead
			// of acting at once.
			HomeBannerScrollView.InitDesc initDesc = new HomeBannerScrollView.InitDesc();
			initDesc._onClickCallback = OnClickBanner;
			_newsScrollView.Init( initDesc );
		}
		
		// デイリーミッションアイコンの更新が遅れがちなので念のため画面作成時に更新
		if ( HomeCommonInterface._dailyMissionIcon != null ) {
			HomeCommonInterface._dailyMissionIcon.Refresh();
		}
		
		// Ａボタン
		var mainQuestExist = DataManager.quest.DoExistMainQuest();
		// The main-story button container is shown only while a main quest exists.
		WidgetUtil.SafeSetActive( _goNullMainStory, mainQuestExist );
		
		// 手帳アイコンの表示状態更新(演出後に表示を遅らす場合があるので演出前にチェック)
		if ( DataManager.localMap._needEfReleaseRaidBook ) {
			// While the release effect is pending, the icon is refreshed as unplayable with zero
			// quests and locked. CoEfReleaseRaidBook later calls RefreshRaidBookIcon to show the
			// real values after its delay.
			_raidBookIcon.Refresh( false, 0, false );	// 演出前なので非アクティブ
		} else {
			RefreshRaidBookIcon();
		}

		// The limited-event icon and the sub-rewriter effect are each created only when the city
		// effect parent exists.
		if ( IsNeedKizunaLimited() )
		{
			GameObject goMainEfParentForCity	= HomeCommonInterface._goMainEfParentForCity;
			if ( goMainEfParentForCity != null )
			{
				HomeKizunaLimitedIcon icon	= WidgetUtil.Create<HomeKizunaLimitedIcon>( "2D_WC/Prefab/Map/Home/Panel_effect_Event", goMainEfParentForCity );
				icon.Refresh();
			}
		}

		if ( IsAnySubRelaterQuest() )
		{
			GameObject goMainEfParentForCity	= HomeCommonInterface._goMainEfParentForCity;
			if ( goMainEfParentForCity != null )
			{
				WidgetUtil.Create<Transform>( kResPathSubrelaterEffect, goMainEfParentForCity );
			}
		}

		// The banner list arrives asynchronously through OnFinishedGetEventBanner, which may run
		// after the state machine has already moved on.
		DataManager.accessor.getEventBanner( OnFinishedGetEventBanner );

		// チュートリアル中はイベントなしで処理を進める
		if ( SequenceManager.IsTutorial() ) {
			// Tutorial sessions jump straight to Idle and skip every effect state. Otherwise the
			// sequence starts at EfFirstDesc.
			_stateMachine.SetNextStateImmediate( State.Idle );
		} else {
			_stateMachine.SetNextState( State.EfFirstDesc );
		}

		// The callback fires before the banner fetch completes, so the caller cannot rely on the
		// banner list being filled.
		callback.Invoke();
	}

	// 手帳アイコンの表示状態更新
	void RefreshRaidBookIcon()
	{
		// Reads the raid playability, the count of uncleared raid quests and the unlock flag, and
		// passes all three to the icon in that order.
		bool raidPlayable = MapUtil.IsRaidPlayableAsMain();
		int unclearedQuestCnt = DataManager.user.CalcAvailableRaidTotal();
		bool unlocked = DataManager.raid.IsAnyUnlock();
		_raidBookIcon.Refresh( raidPlayable, unclearedQuestCnt, unlocked );
	}
	
    /**
     * エフェクしかしない場合（再生中はMainの更新が行われない）はtrueを返す。
     */
    public override bool IsNeedEffect() { return false; }
	
	/// <summary>
	/// Shows or hides the whole home object.
	/// </summary>
	public void SetActiveImpl( bool b )
	{
		cachedGameObject.SetActive( b );
	}

	#region - State -
#region - Unity Messages -
	/// <summary>
	/// Registers Enter, Update and Exit handlers per state and starts at None; Initialize later
	/// picks the first real state.
	/// </summary>
	void Awake()
	{
        // A nonzero refresh interval adds the MapTmpAPIObserver component to this object.
        if (DataManager.gameinfo.TmpDataRefreshInterval != 0)
        {
            cachedGameObject.AddComponent<MapTmpAPIObserver>();
        }

		_stateMachine = new StateMachine<State>( State.None, "SeqHome" );
		_stateMachine.Add( State.EfFirstDesc,			ST_EfFirstDesc_Enter				);
		_stateMachine.Add( State.EfPotentialAbility,	ST_EfPotentialAbility_Enter			);
		_stateMachine.Add( State.EfSubrelater,			ST_EfSubrelater_Enter				);
		_stateMachine.Add( State.EfChainStoryFew,		ST_EfChainStoryFew_Enter			);
		_stateMachine.Add( State.EfChainStoryMany,		ST_EfChainStoryMany_Enter			);
		_stateMachine.Add( State.GreatBattleOutOfTerm,	ST_GreatBattleOutOfTerm_Enter		);
		_stateMachine.Add( State.EfGreatBattle,			ST_EfGreatBattle_Enter, ST_EfGreatBattle, ST_EfGreatBattle_Exit );
		_stateMachine.Add( State.EfResumeGreatBtl,		ST_ConfirmResumeGreatBtl_Enter, ST_ConfirmResumeGreatBtl );
		_stateMachine.Add( State.EfEntryGreatBtl,		ST_EntryGreatBtl_Enter, ST_EntryGreatBtl );
		_stateMachine.Add( State.EfReleaseRaidBook,		ST_EfReleaseRaidBook_Enter			);
		_stateMachine.Add( State.Idle,					ST_Idle_Enter, ST_Idle );
		_stateMachine.Add( State.MissionDetail,			ST_MissionDetail_Enter, ST_MissionDetail, ST_MissionDetail_Exit );
		_stateMachine.Add( State.WebView,				ST_WebView_Enter, ST_WebView, ST_WebView_Exit );
		_stateMachine.Add( State.GoToSearch,			ST_GotoSearch_Enter					);
		_stateMachine.Add( State.GoToPast,				ST_GotoPast_Enter					);
	}
	
	/// <summary>
	/// The owner must call this every frame; the machine does not update itself.
	/// </summary>
	public override void UpdateOutside()
	{
		_stateMachine.Update();
	}
#endregion - Unity Messages -

	/// <summary>
	/// Called on entering each state so a tap recorded during an earlier state is not acted on by a
	/// later ST_Idle poll.
	/// </summary>
	private void ResetFlg()
	{
		_onDoneWebView			= false;
		_onClickBanner			= false;
		_onClickMainStory		= false;
		_onClickMission			= false;
		_onClickPresent			= false;
		_onClickRaidBook		= false;
		_onClickSearch			= false;
		_onClickTimeDrive		= false;
	}
	
	/// <summary>
	/// False whenever the main quest is in area 1; otherwise true if any entry of _limitedQuestList
	/// passes CheckHoldingLimitedQuest.
	/// </summary>
	bool IsNeedKizunaLimited()
	{
		// Returns early, so the limited list is not checked for area 1.
		if ( DataManager.quest.GetMainQuestAreaID() == 1 ) return false;

		List<QuestCurrent> questList	= DataManager.quest._limitedQuestList;
		foreach ( QuestCurrent questCur in questList )
		{
			if ( MapUtil.CheckHoldingLimitedQuest( questCur.id ) ) return true;
		}
		
		return false;
	}

	/// <summary>
	/// Calling this has a side effect: the first qualifying character is saved as shown, so a
	/// second call for that character returns false.
	/// </summary>
	bool IsNeedConfirmSubRelater()
	{
		return IsNeedConfirmSubRelaterImpl( true );
	}
	bool IsAnySubRelaterQuest()
	{
		return IsNeedConfirmSubRelaterImpl( false );
	}
	/// <summary>
	/// Scans live characters for the first one that is a sub character, is not in the player's own
	/// list, and has a matching live quest. With bCheckLocalSave set, characters already marked are
	/// skipped, and the found one is marked and saved before returning true. Without it, any match
	/// returns true and nothing is saved.
	/// </summary>
	bool IsNeedConfirmSubRelaterImpl( bool bCheckLocalSave )
	{
		daQuest daQuest					= DataManager.quest;
		liveCharaParameter[] liveInfo	= DataManager.live.liveinfo;
		PlayerInfo playerInfo			= DataManager.user.player;
		foreach ( liveCharaParameter live in liveInfo )
		{
			// サブリライター以外はスルー
			if ( !live.IsSubChara() ) continue;
			
			// マイリライター入りしてるならスルー
			CharaInfo charaInfo		= playerInfo.GetCharaInfoByID( live.cid );
			// A non-null CharaInfo means the player already owns this character.
			if ( charaInfo != null ) continue;

			// 特定条件を満たした行動中のクエストがないならスルー
			if ( !daQuest.DoExistMeetLiveQuest( live.cid ) ) continue;
			
			// 確認するかのローカルセーブ
			if ( bCheckLocalSave )
			{
				if ( MapLocalSave.IsDoneEffectInviteSubRelater( live.cid ) ) continue;
				MapLocalSave.SetEffectInviteSubRelaterDone( live.cid );
				MapLocalSave.Save();
			}

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// True until the client flag for the search-first guide is set.
	/// </summary>
	bool IsNeedFirstDesc()
	{
		return ! DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_SEARCHFIRST_GUIDE );
	}
	/// <summary>
	/// Menu buttons stay disabled from here until ST_Idle_Enter enables them again.
	/// </summary>
	void ST_EfFirstDesc_Enter()
	{
		ResetFlg();
		MapCommonInterface.EnableColMenuBtn( false );

		// With no guide needed, the no-argument SetNextStateImmediate leaves the following state
		// to StateMachine.
		if ( !IsNeedFirstDesc() )
		{
			_stateMachine.SetNextStateImmediate();
			return;
		}

		// The two guides are chained: the tutorial-end guide opens only from the search guide's
		// close callback, and the state advances only after both have closed.
		FirstDesc.ShowFirstDesc( ()=> {
			FirstDesc.ShowFirstDesc( ()=> {
				_stateMachine.SetNextStateImmediate();
			}, eFirstDescID.TUTORIALEND_GUIDE );
		}, eFirstDescID.SEARCH_FIRST_GUIDE );
	}
	
	/// <summary>
	/// Shows the potential guide once if its client flag is unset, then advances through the
	/// dialog's close callback.
	/// </summary>
	void ST_EfPotentialAbility_Enter()
	{
		ResetFlg();
		if ( !IsNeedPotentialAbilityGuide() )
		{
			_stateMachine.SetNextStateImmediate();
			return;
		}

		FirstDesc.ShowFirstDesc( ()=> {
			_stateMachine.SetNextStateImmediate();
		}, eFirstDescID.POTENTIAL_GUIDE );
	}
	
	/// <summary>
	/// Tutorial sessions never show this guide, whatever the flag says.
	/// </summary>
	bool IsNeedPotentialAbilityGuide()
	{
		if ( SequenceManager.IsTutorial() )	{ return false; }
		return ! DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_POTENTIAL_GUIDE );
	}

	/// <summary>
	/// Relies on IsNeedConfirmSubRelater marking the character, so this notice appears once per
	/// character across sessions.
	/// </summary>
	void ST_EfSubrelater_Enter()
	{
		ResetFlg();
		if ( !IsNeedConfirmSubRelater() )
		{
			_stateMachine.SetNextStateImmediate();
			return;
		}
		// The dialog result is ignored; any close advances the state.
		InfoWindow.Show(
			(bool sel)=> {
				_stateMachine.SetNextState();
			}, PanelCommonDialog.TitleType.TextOnly, "[ff66ff]■新たなリライター登場！？■[-]", "「CITY」をチェックしてみよう！", "OK", null
		);
	}
	/// <summary>
	/// Counts chain stories in gaChainStoryInfoList that the local save has not marked as shown.
	/// Duplicate story IDs in the list are each counted.
	/// </summary>
	int CalcNewChainStoryTotal()
	{
		int total	= 0;

		List<GameChainStoryInfo> chainStoryInfoList = DataManager.chainStory.gaChainStoryInfoList;
		foreach ( GameChainStoryInfo chainStoryInfo in chainStoryInfoList )
		{
			int storyID	= chainStoryInfo.story_id;

			// すでに見せているならスルー
			if ( MapLocalSave.IsDoneEffectNewChainStory( storyID ) ) continue;

			total++;
		}
		
		return total;
	}

	/// <summary>
	/// Covers 1 to kEfChainStoryFewCriteria new stories. For example, with 2 new stories both names
	/// are listed and marked, so ST_EfChainStoryMany_Enter later counts 0 and skips.
	/// </summary>
	void ST_EfChainStoryFew_Enter()
	{
		ResetFlg();
		int total	= CalcNewChainStoryTotal();

		// 登場してないか、多すぎるなら飛ばす
		if ( total < 1 || kEfChainStoryFewCriteria < total )
		{
			// Zero or more than three new stories skip this notice. With 5 stories nothing is
			// marked here, so the many-story state still sees all 5.
			_stateMachine.SetNextStateImmediate();
			return;
		}
		
		// Each unmarked story is marked before its master data is looked up, so a story without
		// master data is still marked but left out of the list.
		string text	= "チェインストーリーが追加されました。";
		List<GameChainStoryInfo> chainStoryInfoList = DataManager.chainStory.gaChainStoryInfoList;
		foreach ( GameChainStoryInfo chainStoryInfo in chainStoryInfoList )
		{
			int storyID	= chainStoryInfo.story_id;

			// すでに見せているならスルー
			if ( MapLocalSave.IsDoneEffectNewChainStory( storyID ) ) continue;
			MapLocalSave.SetEffectNewChainStoryDone( storyID );

			MstChainStoryInfo mstDat	= DataManager.chainStory.FindMstData( storyID );
			if ( mstDat == null ) continue;
			
			text	= text + "\n「" + mstDat.name + "」";
		}
		// A single Save after the loop stores every mark made above.
		MapLocalSave.Save();

		InfoWindow.Show(
			(bool sel)=> {
				_stateMachine.SetNextState();
			}, PanelCommonDialog.TitleType.None, null, text, "OK", null
		);
	}

	/// <summary>
	/// Runs only above the threshold. It marks every unmarked story without naming them, so with 5
	/// new stories all 5 are saved as shown and the generic text appears.
	/// </summary>
	void ST_EfChainStoryMany_Enter()
	{
		ResetFlg();
		int total	= CalcNewChainStoryTotal();

		// 登場してないか、少ないなら飛ばす
		if ( total <= kEfChainStoryFewCriteria )
		{
			// This covers zero as well, because any total of kEfChainStoryFewCriteria or less
			// skips.
			_stateMachine.SetNextStateImmediate();
			return;
		}

		List<GameChainStoryInfo> chainStoryInfoList = DataManager.chainStory.gaChainStoryInfoList;
		foreach ( GameChainStoryInfo chainStoryInfo in chainStoryInfoList )
		{
			int storyID	= chainStoryInfo.story_id;

			// すでに見せているならスルー
			if ( MapLocalSave.IsDoneEffectNewChainStory( storyID ) ) continue;
			MapLocalSave.SetEffectNewChainStoryDone( storyID );
		}
		MapLocalSave.Save();

		string text	= "複数のチェインストーリーが追加されました。\n※詳細はTIMEDRIVE画面にて確認できます。";

		InfoWindow.Show(
			(bool sel)=> {
				_stateMachine.SetNextState();
			}, PanelCommonDialog.TitleType.None, null, text, "OK", null
		);
	}

	/// <summary>
	/// A false CheckTerm result goes to the state StateMachine picks by default; a true result
	/// jumps directly to the raid-book release step.
	/// </summary>
	void ST_GreatBattleOutOfTerm_Enter()
    {
        if ( ! GreatBattle.Errors.GetInstance().CheckTerm() ) {
            _stateMachine.SetNextState();
        } else {
            _stateMachine.SetNextState( State.EfReleaseRaidBook );
        }
    }

    /// <summary>
    /// needEffectGreatBattleTicket is cleared before the dialog is created, so the ticket dialog
    /// appears at most once per set of that flag.
    /// </summary>
    void ST_EfGreatBattle_Enter()
    {
        ResetFlg();

        if ( ! GreatBattle.MetaDataManager.GetInstance().needEffectGreatBattleTicket )
        {
            _stateMachine.SetNextStateImmediate();
            return;
        }

        GreatBattle.MetaDataManager.GetInstance().needEffectGreatBattleTicket = false;

        _greatBtlDialog = WidgetUtil.Create<HomeGreatBattleDialog>( "2D_WC/Prefab/Map/Home/HomeGreatBattleDialog", cachedGameObject );
        _greatBtlDialog.Refresh();
    }

	/// <summary>
	/// SafeDestroyGameObject takes the field by ref, so the dialog reference is handled in the same
	/// call.
	/// </summary>
	void ST_EfGreatBattle_Exit()
	{
		WcUtil.SafeDestroyGameObject( ref _greatBtlDialog );
	}
	
	/// <summary>
	/// Drives the dialog's update from here and leaves the state as soon as IsDone reports true.
	/// </summary>
	void ST_EfGreatBattle()
	{
		_greatBtlDialog.UpdateOutside();
		if ( ! _greatBtlDialog.IsDone() ) return;
		_stateMachine.SetNextStateImmediate();
	}

    /// <summary>
    /// Offers to resume a great battle from lastResponse. It is skipped when the response is
    /// invalid, difficulty_current is negative, or resumeConfirm is already true.
    /// </summary>
    void ST_ConfirmResumeGreatBtl_Enter()
    {
		ResetFlg();

        GreatBattle.MetaDataManager.ResponseData resData = GreatBattle.MetaDataManager.GetInstance().lastResponse;
        bool needConfirm = GreatBattle.MetaDataManager.GetInstance().resumeConfirm;

        // 前回データが無い、挑戦情報無い、再開確認既済の時はスキップ
        if ( ( ! resData.IsValid() ) || ( resData.difficulty_current < 0 ) || needConfirm ) {
            _stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
            return;
        }

        // Setting resumeConfirm before the dialog opens means this prompt is not offered again on
        // a later entry, whatever the player answers.
        GreatBattle.MetaDataManager.GetInstance().resumeConfirm = true;

        // With zero dice the prompt is skipped and the flow goes to the raid-book release step.
        int num = GreatBattle.MetaDataManager.GetInstance().GetDiceCount( resData.greatbattle_id );

        // ダイス所持0で再開強制は一応対応
        if ( num == 0 ) {
            _stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
            return;
        }

        GreatBattle.MasterData.Difficulty difficulty = DataManager.greatBattle.GetDifficultyInfo(
                resData.greatbattle_id, resData.difficulty_current );

        // The dialog shows the current difficulty, current and maximum battle level, and dice
        // count. The callback picks the next state before destroying the dialog through the ref
        // field.
        _greatBtlResumeDialog = WidgetUtil.Create<PanelGreatBattleResumption>( "2D_WC/Prefab/Map/GreatBattle/GreatBattle_Dialog_Resumption" );
        _greatBtlResumeDialog.Show(
            resData.difficulty_current,
            resData.battle_lv_current, difficulty.battle_lv_max,
            num,
            ( bool sel )=> {
                if ( sel ) {
                    _stateMachine.SetNextStateImmediate( State.EfEntryGreatBtl );
                } else {
                    _stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
                }
                WcUtil.SafeDestroyGameObject<PanelGreatBattleResumption>( ref _greatBtlResumeDialog );
            } );
    }

    /// <summary>
    /// The Android back key dismisses the resume dialog like a "no" answer, but only while the
    /// dialog still exists.
    /// </summary>
    void ST_ConfirmResumeGreatBtl()
	{
		if ( SequenceManager.IsAndroidBack( false ) )
		{
			if ( _greatBtlResumeDialog != null ) {
				_stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
				WcUtil.SafeDestroyGameObject<PanelGreatBattleResumption>( ref _greatBtlResumeDialog );
			}
			return;
		}
	}

	/// <summary>
	/// A true CheckTerm aborts the entry. Card limits are checked before weapon limits, and each
	/// failing check shows a warning and leaves the state unchanged until that warning's callback
	/// moves it.
	/// </summary>
	void ST_EntryGreatBtl_Enter()
	{
        if ( GreatBattle.Errors.GetInstance().CheckTerm() ) {
            _stateMachine.SetNextStateImmediate(State.EfReleaseRaidBook);
            return;
        }

        // When the owned total reaches the config limit, the dialog offering the party screen
        // appears. Otherwise the generic quest-invalid dialog opens with the card-over message.
        if ( ! MapUtil.CanPlayQuestByCard() )
        {
            int num = DataManager.user.player.ownedCardTotal;
            int limit = (int)DataManager.config.card_limit;
            if ( num >= limit ) {
                ShowWarningCardLimit();
            } else {
                ShowWarningAnyOver( Message.GameInfo.QuestCardOver );
            }
            return;
        }

        if ( ! MapUtil.CanPlayQuestByWeapon() )
        {
            int num = DataManager.user.player.ownedWeaponTotal;
            int limit = (int)DataManager.config.weapon_limit;
            if ( num >= limit ) {
                ShowWarningWeaponLimit();
            } else {
                ShowWarningAnyOver( Message.GameInfo.QuestWeaponOver );
            }
            return;
        }

        // The scene change happens only in the briefing's initialize callback, after the chosen
        // difficulty's data has been stored in MetaDataManager for the next sequence.
        GreatBattleBriefing model = new GreatBattleBriefing();
        model.Initialize( () =>
        {
            // メタデータの保持はここ
            int diffIdx = model.currentDifficultyIndex;
            // Indexes GetInfos with the model's currentDifficultyIndex, so that index must lie
            // within the returned collection.
            GreatBattleBriefing.Info info = model.GetInfos()[ diffIdx ];
            GreatBattle.MetaDataManager.GetInstance().SetData( new GreatBattle.MetaDataManager.Data()
                {
                    title = model.title,
                    mainImg = model.mainImg,
                    infoImg = model.infoImg,
                    difficultyData = new GreatBattle.MetaDataManager.DifficultyData() {
                        difficulty = info.difficulty,
                        battleLevelChange = info.battleLevelChange,
                        battleLevelStart = info.battleLevelStart,
                        battleLevelMax = info.battleLevelMax
                    }
                }
             );

            ChangeSequence( "GreatBattle", TransitionType.FadeWait );
        } );
    }

    /// <summary>
    /// The back key first closes an open InfoWindow, otherwise the quest-invalid dialog. Either
    /// case returns to the raid-book release step; with neither open, the key does nothing.
    /// </summary>
    void ST_EntryGreatBtl()
    {
		if ( SequenceManager.IsAndroidBack( false ) )
		{
			if ( InfoWindow.IsShow() )
			{
				InfoWindow.Hide();
				_stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
				return;
			}
			
			if ( _questInvalidDialog != null )
			{
				WcUtil.SafeDestroyGameObject( ref _questInvalidDialog );
				_stateMachine.SetNextStateImmediate( State.EfReleaseRaidBook );
				return;
			}
			
			return;
		}
    }

	// カード・武器所持数上限にかかったときの文言関連
	void ShowWarningCardLimit()
	{
		// "Yes" goes to the Party sequence with parameter 1; "no" resumes the home flow at the
		// raid-book release step.
		InfoWindow.Show(
			( bool sel ) =>
			{
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so the callback does nothing once this object is gone.
				if ( this == null ) { return; }		// 試せないので安全策

				if( sel ) {
					ChangeSequence( "Party", 1, TransitionType.FadeWait );
				} else {
					_stateMachine.SetNextState( State.EfReleaseRaidBook );
				}
			}, PanelCommonDialog.TitleType.None, null, Message.Get( Message.GameInfo.QuestCardLimit ), "合成/売却", "いいえ",
		    true, true,
		    PanelCommonDialog.WindowType.Type04 );
	}
	/// <summary>
	/// Works like ShowWarningCardLimit, but "yes" goes to the Weapon sequence with parameter 2.
	/// </summary>
	void ShowWarningWeaponLimit()
	{
		InfoWindow.Show(
			( bool sel ) =>
			{
				if ( this == null ) { return; }	// 試せないので安全策

				if( sel ) {
					ChangeSequence( "Weapon", 2, TransitionType.FadeWait );
				} else {
					_stateMachine.SetNextState( State.EfReleaseRaidBook );
				}
			},  PanelCommonDialog.TitleType.None, null, Message.Get( Message.GameInfo.QuestWeaponLimit ), "武器", "いいえ",
		    true, true,
		    PanelCommonDialog.WindowType.Type04 );
	}
	/// <summary>
	/// Opens a three-choice dialog. Index 0 returns to the raid-book release step, index 1 opens
	/// Party with parameter 3 or Weapon with parameter 2 depending on msgKey, and index 2 opens the
	/// Shop.
	/// </summary>
	void ShowWarningAnyOver( Message.GameInfo msgKey )
	{
		_questInvalidDialog = WidgetUtil.Create<MapQuestInvalidDialog>( "2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog", cachedGameObject );

		string title = Message.Get( msgKey );
		string toSell = Message.Get( Message.GameInfo.ToSell );
		string toShop = Message.Get( Message.GameInfo.ToShop );

		_questInvalidDialog.Bringin( title, "いいえ", toSell, toShop,
			(int idx) =>
			{
				switch ( idx )
				{
				case 0:	// いいえ
					_stateMachine.SetNextState( State.EfReleaseRaidBook );
					break;
				case 1: 	// スペースシップへ
					if ( msgKey == Message.GameInfo.QuestCardOver ) {
						ChangeSequence( "Party", 3, TransitionType.Fade );
					} else if ( msgKey == Message.GameInfo.QuestWeaponOver ) {
						ChangeSequence( "Weapon", 2, TransitionType.FadeWait );
					}
					break;
				case 2:	// ショップへ
					ChangeSequence( "Shop", 0, TransitionType.Fade );
					break;
				default:
					break;
				}
				// Runs for every index, including unknown ones, so the dialog is always destroyed
				// after any choice.
				WcUtil.SafeDestroyGameObject( ref _questInvalidDialog );
			} );
	}

	/// <summary>
	/// Without a pending release effect the flow goes straight to Idle. Otherwise the coroutine
	/// runs and moves to Idle itself when it finishes.
	/// </summary>
	void ST_EfReleaseRaidBook_Enter()
	{
		ResetFlg();

		if ( !DataManager.localMap._needEfReleaseRaidBook )
		{
			_stateMachine.SetNextStateImmediate( State.Idle );
			return;
		}

		// 解放演出
		var coroutine	= CoEfReleaseRaidBook();
		StartCoroutine( coroutine );
	}

	System.Collections.IEnumerator CoEfReleaseRaidBook()
	{
		// The flag is cleared first, so a later entry to this state or a later Initialize does not
		// play the effect again.
		DataManager.localMap._needEfReleaseRaidBook = false;

		yield return new WaitForSeconds( _efReleaseRaidBookDuration );

		// The effect is created as a child of the icon, and the icon is refreshed right after so
		// it appears with its real values.
		var efRelease = WidgetUtil.Create<MapCommonEffect>( kResPathEffectReleaseRaidBook, _raidBookIcon.cachedGameObject );

		// 有効
		RefreshRaidBookIcon();

		// Polls once per frame until the effect reports done, then destroys it before going to
		// Idle.
		while ( !efRelease.IsDone() )
		{
			yield return null;
		}

		WcUtil.SafeDestroyGameObject( ref efRelease );

		_stateMachine.SetNextState( State.Idle );
	}
	
	/// <summary>
	/// Entering Idle enables the menu buttons, disabled in ST_EfFirstDesc_Enter, and ends the
	/// screen transition; IsReady becomes true from here.
	/// </summary>
	void ST_Idle_Enter()
	{
		ResetFlg();
		MapCommonInterface.EnableColMenuBtn( true );
		SequenceManager.FinishTransition();
	}

	/// <summary>
	/// Handles at most one input per frame in this order: back key, main story, raid book, search,
	/// time drive, present, mission, banner. Each branch returns after it acts.
	/// </summary>
	void ST_Idle()
	{
		if ( MapCommonInterface.DidClickedGoHome() )
		{
			MapCommonInterface.ResetGoHomeFlg();
		}

		// The Android back key sets GoToOtherScene and changes to TitleTop with a fade.
		if ( SequenceManager.IsAndroidBack( false ) ) {
			_stateMachine.SetNextStateImmediate( State.GoToOtherScene );
			ChangeSequence( "TitleTop", TransitionType.Fade );
			return;
		}
		
		// Aボタン
		if ( _onClickMainStory )
		{
			// Main quests in area 1 go to Search; any other area goes to Past, with
			// _selectedAreaID and _selectedPlaceID filled for the owner. With no main quest, no
			// state is set.
			daQuest questData	= DataManager.quest;
			if ( questData.DoExistMainQuest() )
			{
				questData.GetMainQuestAreaAndPlaceID( ref _selectedAreaID, ref _selectedPlaceID );
				if ( _selectedAreaID == 1 )
				{
					_stateMachine.SetNextStateImmediate( State.GoToSearch );
				}
				else
				{
					_stateMachine.SetNextStateImmediate( State.GoToPast );
				}
			}
			return;
		}
		
		// 手帳ボタン
		if ( _onClickRaidBook )
		{
			// The scroll position is cleared each time so the raid book opens at the top.
			DataManager.localMap.ClearRaidBookScrollBarValue();	// スクロール位置は開くたび上にに戻す
			_stateMachine.SetNextStateImmediate( State.GoToRaidBook );
			return;
		}

		// ＣＩＴＹ
		if ( _onClickSearch )
		{
			_stateMachine.SetNextStateImmediate( State.GoToSearch );
			return;
		}

		// TIMEDRIVE
		if ( _onClickTimeDrive )
		{
			TutorialManager.MapTapGUI();
			_stateMachine.SetNextStateImmediate( State.GoToTimeDrive );
			return;
		}

		// プレゼントボタン
		if ( _onClickPresent )
		{
			// During the tutorial, tapping present only reports the tap to TutorialManager; no
			// navigation happens.
			if ( SequenceManager.IsTutorial() ) {	// チュートリアルでは押せないようにしておく
				TutorialManager.MapTapGUI();
			} else {
				_stateMachine.SetNextStateImmediate( State.GoToPresent );
				ChangeSequence( "Present", TransitionType.Fade );	// FadeWaitだと「今受け取るプレゼント.」が見れないのでFadeにしておく
			}
			return;
		}
		
		// ミッションボタン
		if ( _onClickMission )
		{
			_stateMachine.SetNextStateImmediate( State.MissionDetail );
			return;
		}
		
		// バナー
		if ( _onClickBanner )
		{
			// The banner flag is cleared here because ProcTransitionByBanner may leave the state
			// at Idle, such as for an unknown type or a closed great battle.
			_onClickBanner	= false;
			ProcTransitionByBanner( _selectedBannerInfo );
			return;
		}
	}
	
	/// <summary>
	/// The panel is created only if none exists, then opened on the tab saved in localMap.
	/// </summary>
	void ST_MissionDetail_Enter()
	{
		ResetFlg();
		
		// ミッションを開く
		if ( _missionDetail == null )
		{
			// The panel uses ChangeSequence as its transition callback, so scene changes it
			// requests go through this screen.
			_missionDetail	= PanelMissionDetail.Create( cachedGameObject );
			_missionDetail._onTransitionCallback	= ChangeSequence;

		}
		// Exit always destroys the panel, so each entry builds a fresh one.
		PanelMissionDetail.TabType tabType	= DataManager.localMap._selectedMissionTab;
		_missionDetail.Enter( tabType );
	}
	/// <summary>
	/// Destroys the panel's game object and clears the field so the next Enter creates a new panel.
	/// </summary>
	void ST_MissionDetail_Exit()
	{
		if ( _missionDetail != null )
		{
			Destroy( _missionDetail.cachedGameObject );
			_missionDetail	= null;
		}
	}
	
	/// <summary>
	/// Forwards updates to the panel and returns to Idle once it reports closed.
	/// </summary>
	void ST_MissionDetail()
	{
		_missionDetail.UpdateOutside();
		if ( _missionDetail.IsClose() ) {
			_stateMachine.SetNextStateImmediate( State.Idle );
			return;
		}
	}
	
	/// <summary>
	/// Records in localMap that search was opened from home before the owner reads GoToSearch.
	/// </summary>
	void ST_GotoSearch_Enter()
	{
		ResetFlg();
		DataManager.localMap.SetSearchMode( LocalDataMap.SearchMode.Home );
	}
	/// <summary>
	/// Records in localMap that the past screen was opened from a home banner.
	/// </summary>
	void ST_GotoPast_Enter()
	{
		ResetFlg();
		DataManager.localMap.SetPastMode( LocalDataMap.PastMode.HomeBanner );
	}
	
	/// <summary>
	/// The user-info panel stays untouchable until ST_WebView_Exit. The URL comes from the selected
	/// banner's param, so this state needs _selectedBannerInfo set.
	/// </summary>
	void ST_WebView_Enter()
	{
		ResetFlg();
		
		// ユーザー情報ボタンを触れなくしておく
		MapCommonInterface._panelUserInfo.SetTouchEnable( false );
		
		_webDialog				= WidgetUtil.Create<PanelWebDialog>( "2D_WC/Prefab/Common/Panel_Web" );
		_webDialog.name			= "Panel_Web";
		_webDialog._title		= "INFORMATION";
		// getWebURL receives the stored banner's param.
		_webDialog._url			= DataManager.accessor.getWebURL( _selectedBannerInfo.param );
		_webDialog._doneCallback = () => {
			_onDoneWebView	= true;
		};
		
		_webDialog.CreateAndBringin();
	}
	/// <summary>
	/// Re-enables touch on the user-info panel before destroying the web dialog.
	/// </summary>
	void ST_WebView_Exit()
	{
		MapCommonInterface._panelUserInfo.SetTouchEnable( true );
		WcUtil.SafeDestroyGameObject( ref _webDialog );
	}
	/// <summary>
	/// The done callback only sets _onDoneWebView; this poll performs the return to Idle.
	/// </summary>
	void ST_WebView()
	{
		_webDialog.UpdateOutside();
		if ( _onDoneWebView ) {
			_stateMachine.SetNextStateImmediate( State.Idle );
			return;
		}
	}
#endregion - State -

	/// <summary>
	/// Maps a banner type to a navigation state. A null banner, an unknown type, a main banner with
	/// no main quest, or a great battle outside its open period leaves the state unchanged.
	/// </summary>
	void ProcTransitionByBanner( BannerInfo info )
	{
		if ( info == null ) { return; }
		
		LocalDataMap ldm	= DataManager.localMap;
		switch ( info.type )
		{
		case BannerType.GachaPickup:
		case BannerType.Gacha:	// ガチャへ
			{
				int gachaID		= 0;
				// The lottery parameter is set only when param parses as an integer, but the
				// Lottery scene is opened either way.
				if ( int.TryParse( info.param, out gachaID ) ) {
					LotteryGlobalParam.SetTransitionParam( LotteryGlobalParam.TransitionType.HomeInfoBanner, GachaInfo.LotteryType.Event, gachaID );
				}
				
				// The state is set to GoToOtherScene before ChangeSequence.
				_stateMachine.SetNextStateImmediate( State.GoToOtherScene );
				ChangeSequence( "Lottery", TransitionType.Fade );
			}
			break;
		case BannerType.Main:	// ストーリーへ
			{
				daQuest questData	= DataManager.quest;
				if ( questData.DoExistMainQuest() )
				{
					questData.GetMainQuestAreaAndPlaceID( ref _selectedAreaID, ref _selectedPlaceID );
					if ( _selectedAreaID == 1 )
					{
						_stateMachine.SetNextStateImmediate( State.GoToSearch );
					}
					else
					{
						_stateMachine.SetNextStateImmediate( State.GoToPast );
					}
				}
			}
			break;
		case BannerType.Raid:	// レイドへ
			{
				int eventID	= 0;
				// A param that fails to parse leaves eventID at 0, and 0 is passed to SetRaidMode;
				// the subjugation and chain-story cases handle parsing the same way.
				int.TryParse( info.param, out eventID );
				ldm.SetRaidMode( LocalDataMap.RaidMode.HomeBanner, eventID );
				_stateMachine.SetNextStateImmediate( State.GoToRaid );
			}
			break;
		case BannerType.Subjugation:	// 討伐へ
			{
				int eventID	= 0;
				int.TryParse( info.param, out eventID );
				
				ldm.SetSubjudationMode( LocalDataMap.SubjuMode.HomeBanner, eventID );
				_stateMachine.SetNextStateImmediate( State.GoToSubjugation );
			}
			break;
        case BannerType.GrandBattle: // グランドバトルへ
            {
                int greatbattle_id = 0;
                int.TryParse( info.param, out greatbattle_id );
                GreatBattle.MasterData.Setting setting = DataManager.greatBattle.GetSetting( greatbattle_id );
                // Enters GotoGreatBattle only if settings exist for the parsed ID and
                // DataManager.IsOpen accepts their start and end.
                if ( setting != null &&  DataManager.IsOpen( setting.start, setting.end ) ) {
                    _stateMachine.SetNextStateImmediate( State.GotoGreatBattle );
                }
            }
            break;
		case BannerType.StartDash:	// webview
        case BannerType.Beginner:
			_stateMachine.SetNextStateImmediate( State.WebView );
			break;
		case BannerType.JUMP_SCENE:
			_stateMachine.SetNextStateImmediate( State.GoToOtherScene );
			// For JUMP_SCENE the banner's param is used directly as the scene name.
			ChangeSequence( info.param, TransitionType.Fade );
			break;
		case BannerType.ChainStory:
			{
				int chainStoryID	= 0;
				// Sets both the chain-story mode with the parsed ID and the time drive page before
				// requesting GoToTimeDrive.
				int.TryParse( info.param, out chainStoryID );
				ldm.SetChainStoryMode( LocalDataMap.ChainStoryMode.HomeBanner, chainStoryID );
				ldm.SetTimeDrivePage( SeqTimeDrive.PageType.ChainStory );
				_stateMachine.SetNextStateImmediate( State.GoToTimeDrive );
			}
			break;
		case BannerType.EventStory:
		case BannerType.SeasonStory:
			{
				ldm.SetTimeDrivePage( SeqTimeDrive.PageType.Event );
				_stateMachine.SetNextStateImmediate( State.GoToTimeDrive );
			}
			break;
		case BannerType.InfoApp:
			_stateMachine.SetNextStateImmediate( State.WebView );
			break;
		// Unhandled banner types do nothing.
		default:
			break;
		}
	}

	/** バナー押された. */
	void OnClickBanner( BannerInfo info )
	{
		// The banner is stored and acted on by ST_Idle, so a click during an effect state is
		// dropped when the next state's ResetFlg runs.
		_onClickBanner		= true;
		_selectedBannerInfo	= info;
	}

	/** メインストーリー押された. */
	void OnClickMainStory()
	{
		// Each click handler plays the same touch sound and sets one flag for ST_Idle.
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickMainStory	= true;
	}

	/** ミッション押された. */
	void OnClickMission()
	{
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickMission	= true;
	}

	/** プレゼント押された. */
	void OnClickPresent()
	{
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickPresent	= true;
	}

	/** イベント押された. */
	void OnClickRaidBook()
	{
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickRaidBook	= true;
	}

	/** ＣＩＴＹ押された. */
	void OnClickSearch()
	{
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		
		_onClickSearch	= true;
	}

	/** TIMEDRIVE押された. */
	void OnClickTimeDrive()
	{
		Sound.SE
			.PlaySE( "SE_HANYOU_TOUCH_04" );
		
		_onClickTimeDrive	= true;
	}

	/** 動作準備完了状態ならtrueを返す. */
	public bool IsReady()
	{
		// True only while in Idle.
		return _stateMachine.CurrentState == State.Idle;
	}
	
#region - Reset -
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. It fills the inspector
	/// fields from child paths and scene-wide searches, and rebinds each button's click to its
	/// handler, clearing any earlier bindings.
	/// </summary>
	void Reset()
	{
		// Inspector高速作成
		_texCtrPartner			= WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "PanelPartner/Texture" );
		_newsScrollView			= WidgetUtil.FindChildByPath<HomeBannerScrollView>( cachedTransform, "anchor_Left/PanelNewsList" );
		_texCtrBG				= WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_BG/Texture" );
		
		// GameObject.Find and FindObjectOfType search the whole open scene, not just this object's
		// children.
		_goNullMainStory		= GameObject.Find( "PanelBtnMainStory" );
		
		// メインストーリーボタン
		GameObject obj			= GameObject.Find( "btnMainStory" );
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickMainStory ) );

		_raidBookIcon			= Object.FindObjectOfType<HomeRaidBookIcon>();
				
		// デイリーミッションボタン
		obj						= GameObject.Find("null_btn_daily");
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickMission ) );

		// プレゼントボタン
		obj						= GameObject.Find("null_btn_present");
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickPresent ) );

		// 手帳ボタン
		obj						= GameObject.Find("SpriteBtnRaid");
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickRaidBook ) );

		// ＣＩＴＹボタン
		obj						= GameObject.Find("SpriteBtnCity");
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickSearch ) );

		// TIMEDRIVEボタン
		obj						= GameObject.Find("btnTimeDrive");
		RegisterEventTrigger.ClearAndSetClick( obj, new EventDelegate( this.OnClickTimeDrive ) );
	}
#endregion - Reset -

	/// <summary>
	/// Wraps a scene name, an integer parameter stored in _param2, and a transition type into a
	/// MapTransitionDesc for the base ChangeSequence.
	/// </summary>
	void ChangeSequence( string nextScene, int param0, TransitionType type )
	{
		MapTransitionDesc trasDesc	= new MapTransitionDesc();
		trasDesc._sceneName			= nextScene;
		trasDesc._param2			= param0;
		trasDesc._trasType			= type;
		ChangeSequence( trasDesc );
	}

	/// <summary>
	/// Completes the banner request started in Initialize. On success it refreshes the main menu,
	/// keeps banners that pass the type, holding and showable checks, sorts them, and fills the
	/// scroll view.
	/// </summary>
	void OnFinishedGetEventBanner(DP_RESULT res)
	{
		// The response can arrive after this object is destroyed; Unity's null comparison catches
		// that case.
		if (this == null) { return; }		// 試せないので安全策

		// Any result other than OK returns before the menu or list is touched.
		if (res != DP_RESULT.OK) return;

		// The main menu is refreshed before the null checks on the banner and event arrays, so it
		// updates even when one of them is missing.
		MapCommonInterface._mainMenu.Refresh();

		BannerInfo[] bannerArr = DataManager.gameinfo.banner;
		if (bannerArr == null){ return; }

		AvailableEventInfo[] availableEventInfoArr	= DataManager.user.eventList;
		if (availableEventInfoArr == null) { return; }
        
		// Banners are checked in order: allowed type, holding now, then IsBannerShowable. A banner
		// must pass all three to be listed.
		List<BannerInfo> activeEventList = new List<BannerInfo>();
		foreach ( BannerInfo bannerInfo in bannerArr )
		{
			if (bannerInfo == null) { continue; }
			
			// ホームに表示を許可されていないバナータイプ
			if ( !IsAvailableBannerType( bannerInfo.type ) ) continue;

			// 現在時間に表示期間が重なっていないイベントならスルー
			if ( !bannerInfo.IsHolding() ) continue;
			
			// バナーからも消えてしまい見れなくなるのはまずいのでストーリーは例外
			if ( !IsBannerShowable( bannerInfo.type ) ) continue;
			
			activeEventList.Add( bannerInfo );
		}
		
		// Sorts by type value ascending; ties are broken by the rules below.
		activeEventList.Sort( delegate( BannerInfo x, BannerInfo y )
            {
				// バナータイプ別に昇順
				int diff = (int)x.type - (int)y.type;
				// Gacha and info banners sort by start time, newest first. For start 100 and 200,
				// diff = 200 - 100 = 100, so the 200 banner comes first.
				if (diff == 0)
				{
					// バナータイプがガチャ、お知らせの場合は開始時間で降順
					if ( x.type == BannerType.GachaPickup || x.type == BannerType.Gacha || x.type == BannerType.InfoApp )
					{
						diff = y.start - x.start;
					}
					// それ以外はイベントID降順
					else
					{
						// Other types compare param as event IDs in descending order, but only
						// when both parse. Otherwise diff stays 0 and the ID rule decides.
						int iX=0, iY=0;
						var xOk = int.TryParse(x.param, out iX);
						var yOk = int.TryParse(y.param, out iY);
						if (xOk && yOk)
						{
							diff = iY - iX;
						}
					}

					// 同じ時間ならID昇順
					if ( diff == 0 ) {
						// A final tie is broken by banner id ascending, which keeps the order
						// fixed for equal keys.
						diff = x.id - y.id;
					}
				}
                return diff;
            });
			
		BannerInfo[] bannerInfoArr = activeEventList.ToArray();

		// The list is filled at once; the raid effect waits in CoPlayRaidEffect.
		_newsScrollView.Refresh( bannerInfoArr );
		
		// 多すぎると読み込みが重くて一時停止したように見えるので演出出すのが終わったら表示する
		StartCoroutine( CoPlayRaidEffect() );
	}

	/// <summary>
	/// Info, beginner and gacha banners are always showable, and main banners need a main quest.
	/// For any other type, the banner shows when no main quest exists, or when the main quest ID is
	/// greater than 10012201; equal to 10012201 hides it.
	/// </summary>
	bool IsBannerShowable( BannerType type )
	{
		// 個別に表示して良いかのチェック
		if (type == BannerType.InfoApp
		||	type == BannerType.Beginner
		||	type == BannerType.GachaPickup
		||	type == BannerType.Gacha)
		{
			return true;
		}
		
		if ( type == BannerType.Main )
		{
			return DataManager.quest.DoExistMainQuest();
		}
		
		// メインストーリー完了間近ならバナーアイコン自体を消す
		if ( !DataManager.quest.DoExistMainQuest() ) return true;
		
		int mainQuestID	= DataManager.quest.GetMainQuestID();
		return ( mainQuestID > 10012201 );
	}
	
	/// <summary>
	/// Main, raid, subjugation and JUMP_SCENE types are excluded from the home list; every other
	/// type is allowed.
	/// </summary>
	bool IsAvailableBannerType( BannerType type )
	{
		// 見せちゃいけないのはスルー
		bool ret	= true;

		switch ( type )
		{
		case BannerType.Main:
		case BannerType.Raid:
		case BannerType.Subjugation:
		case BannerType.JUMP_SCENE:
			ret = false;
			break;
		default:
			break;
		}
		
		return ret;
	}
		
	/// <summary>
	/// Polls once per frame until the state is EfSubrelater or Idle, then plays the banner list's
	/// raid effect once.
	/// </summary>
	System.Collections.IEnumerator CoPlayRaidEffect()
	{
		while ( true )
		{
			State state	= _stateMachine.CurrentState;
			if ( state == State.EfSubrelater || state == State.Idle )
			{
				break;
			}
			
			yield return null;
		}
		
		_newsScrollView.PlayRaidEffectIfNeed();
	}
	
	/// <summary>
	/// True when the banner is a subjugation banner whose param parses as an event ID and some
	/// available subjugation event with that ID is holding at the current server time. Null inputs
	/// or an unparsable param give false.
	/// </summary>
	bool IsSubjugationActive( BannerInfo bannerInfo, AvailableEventInfo[] availableEventInfoArr )
	{
		if ( bannerInfo == null ) { return false; }
		if ( bannerInfo.type != BannerType.Subjugation ) { return false; }
		if ( availableEventInfoArr == null ) { return false; }

		int curTime	= DataManager.getServerTime();
		int eventID = 0;
		if ( !int.TryParse(bannerInfo.param, out eventID) )
		{
			return false;
		}
		bool isSubjugationActive =
			System.Linq.Enumerable.Any<AvailableEventInfo>( availableEventInfoArr, ( p ) => p != null && p.type == AvailableEventInfo.Type.Subjugation && p.id == eventID && p.IsHolding( curTime ) );
		return isSubjugationActive;
	}

	/// <summary>
	/// Picks one raid banner. Each holding raid banner with a parseable param and cleared raid
	/// condition gets its matching raid events. A new random pick happens only when some event
	/// started or ended between the last pick time and now; otherwise the last pick is reused.
	/// </summary>
	BannerInfo FindRaidBannerInfo( BannerInfo[] bannerArr, AvailableEventInfo[] availableEventInfoArr )
	{
		if ( bannerArr == null ) { return null; }
		if ( availableEventInfoArr == null ) { return null; }
		
		int curTime				= DataManager.getServerTime();
		// Indexed like bannerArr; entries for banners that fail a check stay null and are skipped
		// later.
		AvailableEventInfo[][] availableEventInfoArrArr = new AvailableEventInfo[ bannerArr.Length ][];
		for ( int i = 0; i < bannerArr.Length; i++ )
		{
			BannerInfo bannerInfo	= bannerArr[i];
			if ( bannerInfo == null ) { continue; }
			if ( bannerInfo.type != BannerType.Raid ) { continue; }
			if ( !bannerInfo.IsHolding() ) { continue; }
			
			int eventID	= 0;
			if ( !int.TryParse( bannerInfo.param, out eventID ) ) { continue; }
			
			// レイドそのものが開放されていないならスルー
			if ( !MapUtil.CheckClearedRaidCondition(eventID) ) { continue; }
			
			AvailableEventInfo[] availableEventInfoArr2	= System.Array.FindAll<AvailableEventInfo>(
				availableEventInfoArr, ( p ) => ( p != null && p.type == AvailableEventInfo.Type.Raid && p.id == eventID ) );
			availableEventInfoArrArr[i] = availableEventInfoArr2;
		}

		// 前回選んだ時間以降にイベントの開始・終了があれば新たに選出、それ以外はID固定
		int lastChooseRaidInfoTime	= s_lastChooseRaidInfoTime;
		// Starting from time -1, any event with start between -1 and now sets this on the first
		// call. A pick at time 500 is kept until an event's start or end falls in 500 to now.
		bool isFixBannerID			= false;
		foreach ( var availableEventInfoArr3 in availableEventInfoArrArr )
		{
			if ( availableEventInfoArr3 == null ) { continue; }
			foreach ( var availableEventInfo in availableEventInfoArr3 )
			{
				if (availableEventInfo == null)
				{ continue; }

				// Both bounds are inclusive, so an event starting exactly at the last pick time
				// also triggers a new draw.
				if (	lastChooseRaidInfoTime <= availableEventInfo.start && availableEventInfo.start <= curTime 
					||	lastChooseRaidInfoTime <= availableEventInfo.end   && availableEventInfo.end <= curTime )
				{
					isFixBannerID	= true;
					break;
				}
			}
		}
		
		// When a new draw happens, the previously chosen banner is excluded, so the draw moves to
		// a different banner if any other one is active.
		int raidBannerID			= s_lastChooseRaidInfoID;
		if ( isFixBannerID )
		{
			// The pick time is updated on every draw, even when no candidate is found.
			s_lastChooseRaidInfoTime	= DataManager.getServerTime();
			List<BannerInfo> activeList = new List<BannerInfo>();
			for ( int i = 0; i < bannerArr.Length; i++ )
			{
				BannerInfo bannerInfo	= bannerArr[i];
				if ( bannerInfo == null ) { continue; }
				// Only banners with at least one of their raid events holding now join the draw.
				if ( bannerInfo.id == raidBannerID ) { continue; }
				if ( bannerInfo.type != BannerType.Raid ) { continue; }
				if ( !bannerInfo.IsHolding() ) { continue; }
				
				AvailableEventInfo[] availableEventInfoArr4 = availableEventInfoArrArr[i];
				if ( availableEventInfoArr4 == null ) { continue; }
				foreach ( var availableEventInfo4 in availableEventInfoArr4 )
				{
					if ( availableEventInfo4 == null ) { continue; }
					if ( !availableEventInfo4.IsHolding( curTime ) ) { continue; }

					activeList.Add( bannerInfo );
					break;
				}
			}

			if ( activeList.Count >= 1 )
			{
				// Uniform pick over the candidates; the upper bound of Random.Range for ints is
				// exclusive.
				int chooseNum			= Random.Range( 0, activeList.Count );
				BannerInfo bannerInfo	= activeList[ chooseNum ];

				// 1回でも実際に表示した場合はクリアされるまで固定
				s_lastChooseRaidInfoID	= bannerInfo.id;
				return bannerInfo;
			}

			// With no candidates, the stored ID is reset to -1 and null is returned.
			s_lastChooseRaidInfoID	= -1;
			return null;
		}
		else if ( s_lastChooseRaidInfoID != -1 )
		{
			// Reuses the stored ID; null comes back when that banner is no longer in the array.
			BannerInfo bannerInfo	= System.Array.Find<BannerInfo>( bannerArr, (p)=>p.id == raidBannerID );
			return bannerInfo;
		}
		
		return null;
	}
}
