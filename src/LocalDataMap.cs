/*
 * Keeps per-screen navigation state for the map and quest screens: a mode for each feature, the
 * selected event, cached display objects, a snapshot from the last search, and the raid book page,
 * scroll and sort. Raid, daily battle and subjugation each have two setters. The ID setter marks
 * _eventUseParam as EventID and drops that feature's cached display object. The display setter
 * marks it as EventDisp, keeps the object and copies its ID. These features, war mode and
 * ClearTimeDrive all write the shared _selectedEventID, so the last call wins. Clear runs every
 * section reset, and each reset can also be called alone.
 */
using System.Collections.Generic;

public class LocalDataMap : BaseLocalData
{
    /// <summary>
    /// Public and settable from outside, and no Clear* method resets it, so it keeps its value
    /// across Clear.
    /// </summary>
    public bool _flgForceGetAvailableEvent { get; set; }

    #region 検索のための過去情報
    //旧情報
    public bool[] _searchOldPlaceStateArr;
    public CharaInfo _searchOldPartner { get; private set;}
    public CharaInfo _searchOldPlayer { get; private set;}
    public int _searchOldECubeTotal { get; private set;}
    /// <summary>
    /// Reset to null by both SetSearchOldInfo* calls, so SetSearchAppendedCharaInfo must come after
    /// them to survive.
    /// </summary>
    public CharaInfo _searchAppendedCharaInfo;
    #endregion

    #region クエスト選択のために利用するローカルデータ
    /// <summary>
    /// -1 means no quest is selected; ClearPast restores that value.
    /// </summary>
    public int _pastOldSelectedIdx { get; private set; }
    public List<DispQuestInfo> _pastOldDiQuestInfoList { get; private set; }
    /// <summary>
    /// Tells readers whether to use _selectedEventID (EventID) or the cached display object
    /// (EventDisp). Raid, daily battle and subjugation setters all overwrite it.
    /// </summary>
    public EventUseParam _eventUseParam { get; private set; }
    public DispRaid _oldDispRaidDetail { get; private set; }
    /// <summary>
    /// Shared by raid, daily battle, subjugation and war, and reset to 0 only by ClearTimeDrive,
    /// not by ClearRaid or the other feature resets.
    /// </summary>
    public int _selectedEventID { get; private set; }
    public SubjugationSetting _oldDispSubjuSetting { get; private set; }
    public DailyBattleSetting _oldDispDailyBtlSetting { get; private set; }

    //チェインストーリー用に追加
    public EventUseParam _chainStoryUseParam { get; private set; }
    public int _selectedChainStoryID { get; private set; }
    public DispChainStory _oldDispChainStory { get; private set; }
    /// <summary>
    /// Created once in the constructor and emptied in place by ClearChainStory, which assumes it
    /// has not been set to null.
    /// </summary>
    public List<int> _needChainUnlockEffectList { get; set; }
    public bool _needEfReleaseRaidBook { get; set; }
    #endregion

    #region イベント数取得
    public PastMode _pastMode { get; private set; }
    public SearchMode _searchMode { get; private set; }
    public RaidMode _raidMode { get; private set; }
    public SubjuMode _subjuMode { get; private set; }
    public WarMode _warMode { get; private set; }
    public DailyBtlMode _dailyBtlMode { get; private set; }
    public ChainStoryMode _chainStoryMode { get; private set; }
    #endregion

    #region タイム・ドライブ　階層選択
    public DispSearchSelectPartner _searchPartner;
    public PanelMissionDetail.TabType _selectedMissionTab;
    public SeqTimeDrive.PageType _selectedTDType;
    /// <summary>
    /// Starts at 1, and ClearTimeDrive restores 1 rather than 0.
    /// </summary>
    public int _tdLastSelectedAreaID = 1;
    public TDBondQuestMode _tdBondQuestMode { get; private set; }
    public DispTDEventInfo.EventType _tdEventDefaultEvent { get; private set; }
    #endregion

    #region レイド図鑑
    public SeqRaidBook.PageType _previousRaidBookPage { get; private set; }
    public float _raidBookScrollBarValue { get; private set; }
    public PanelSortRaidBook.ButtonStatus _raidBookSortButtonStatus { get; private set; }
    #endregion

    public LocalDataMap()
    {
        // Only this list is built here; every other reference field starts as null.
        _needChainUnlockEffectList = new List<int>();
    }

    /// <summary>
    /// _flgForceGetAvailableEvent, _warMode and _selectedMissionTab are not touched by any of these
    /// calls and keep their values.
    /// </summary>
    public override void Clear()
    {
        ClearChainStory();
        ClearDailyBattle();
        ClearHome();
        ClearPast();
        ClearRaid();
        ClearRaidBook();
        ClearSearch();
        ClearSubjugation();
        ClearTimeDrive();
        ClearTimeDriveBondQuest();
        ClearTimeDriveEvent();
    }

    public void ClearChainStory()
    {
        _chainStoryMode = ChainStoryMode.None;
        _chainStoryUseParam = EventUseParam.None;
        _selectedChainStoryID = 0;
        _oldDispChainStory = null;
        _needChainUnlockEffectList.Clear();
    }


    public void ClearDailyBattle()
    {
        _dailyBtlMode = DailyBtlMode.None;
        _oldDispDailyBtlSetting = null;
    }

    public void ClearHome()
    {
        _needEfReleaseRaidBook = false;
    }

    public void ClearPast()
    {
        _pastMode = PastMode.None;
        // -1 rather than 0, so index 0 stays a real selection.
        _pastOldSelectedIdx = -1;
        _pastOldDiQuestInfoList = null;
    }

    public void ClearRaid()
    {
        _raidMode = RaidMode.None;
        _eventUseParam = EventUseParam.None;
        _oldDispRaidDetail = null;
    }

    public void ClearRaidBook()
    {
        // Undecieded is the reset page; the single-argument SetRaidBookInfo overload can replace
        // it without touching scroll or sort.
        _previousRaidBookPage = SeqRaidBook.PageType.Undecieded;
        _raidBookScrollBarValue = 0.0f;
        _raidBookSortButtonStatus = null;
    }

    /// <summary>
    /// レイド図鑑のスクロールバー値をリセットする。
    /// </summary>
    public void ClearRaidBookScrollBarValue()
    {
        _raidBookScrollBarValue = 0.0f;
    }

    public void ClearSearch()
    {
        _searchOldPartner = null;
        _searchOldPlayer = null;
        _searchOldECubeTotal = 0;
        _searchOldPlaceStateArr = null;
        _searchAppendedCharaInfo = null;
        _searchMode = SearchMode.None;
        _searchPartner = null;
    }

    public void ClearSubjugation()
    {
        _subjuMode = SubjuMode.None;
        _oldDispSubjuSetting = null;
    }

    public void ClearTimeDrive()
    {
        // Era is the page shown after a reset, not the enum's first value by necessity.
        _selectedTDType = SeqTimeDrive.PageType.Era;
        _tdLastSelectedAreaID = 1;
        _selectedEventID = 0;
    }

    public void ClearTimeDriveBondQuest()
    {
        _tdBondQuestMode = TDBondQuestMode.None;
    }

    public void ClearTimeDriveEvent()
    {
        _tdEventDefaultEvent = DispTDEventInfo.EventType.Raid;
    }

    public void SetChainStoryMode(ChainStoryMode mode, int storyID)
    {
        _chainStoryMode = mode;
        // The ID form drops any cached display object, so readers must look the story up by
        // _selectedChainStoryID.
        _chainStoryUseParam = EventUseParam.EventID;
        _selectedChainStoryID = storyID;
        _oldDispChainStory = null;
    }

    public void SetChainStoryModeAndPreQuestInfo(ChainStoryMode mode, DispChainStory diChainStory)
    {
        // A null display object leaves all chain story state unchanged, including the previous
        // mode.
        if (diChainStory == null)
            return;

        _chainStoryMode = mode;
        _chainStoryUseParam = EventUseParam.EventDisp;
        _selectedChainStoryID = diChainStory._storyID;
        _oldDispChainStory = diChainStory;
    }

    public void SetPastMode(PastMode mode)
    {
        _pastMode = mode;
    }

    public void SetPastModeAndPreBattleInfo(List<DispQuestInfo> diInfoList, int selectedIdx)
    {
        // Storing a quest list always switches past mode to Battle, whatever mode was set before.
        _pastMode = PastMode.Battle;
        _pastOldSelectedIdx = selectedIdx;
        _pastOldDiQuestInfoList = diInfoList;
    }

    public void SetPastSelectedQuestIdx(int idx)
    {
        _pastOldSelectedIdx = idx;
    }

    public void SetSearchMode(SearchMode mode)
    {
        _searchMode = mode;
    }

    public void SetSearchOldInfo(CharaInfo oldPartner, CharaInfo oldPlayer, bool[] placeArr, int oldECubeTotal, DispSearchSelectPartner partner)
    {
        // The appended character is dropped before the new snapshot is stored.
        _searchAppendedCharaInfo = null;
        _searchOldPartner = oldPartner;
        _searchOldPlayer = oldPlayer;
        _searchOldECubeTotal = oldECubeTotal;
        _searchOldPlaceStateArr = placeArr;
        _searchPartner = partner;
    }

    /// <summary>
    /// Wipes the snapshot as ClearSearch does but keeps the given partner and leaves _searchMode as
    /// it was.
    /// </summary>
    public void SetSearchOldInfoUnknown(DispSearchSelectPartner partner)
    {
        _searchAppendedCharaInfo = null;
        _searchOldPartner = null;
        _searchOldPlayer = null;
        _searchOldECubeTotal = 0;
        _searchOldPlaceStateArr = null;
        _searchPartner = partner;
    }

    public void SetSearchAppendedCharaInfo(CharaInfo info)
    {
        _searchAppendedCharaInfo = info;
    }

    /// <summary>
    /// With raidID left at its default, _selectedEventID becomes 0 and overwrites any ID from
    /// another feature.
    /// </summary>
    public void SetRaidMode(RaidMode mode, int raidID = 0)
    {
        _raidMode = mode;
        _eventUseParam = EventUseParam.EventID;
        _oldDispRaidDetail = null;
        _selectedEventID = raidID;
    }

    public void SetRaidMode(RaidMode mode, DispRaid diInfo)
    {
        _raidMode = mode;
        _eventUseParam = EventUseParam.EventDisp;
        _oldDispRaidDetail = diInfo;
        // If diInfo or its setting is null, _selectedEventID keeps its previous value, possibly
        // from another feature, while _eventUseParam still says EventDisp.
        if (diInfo != null && diInfo.setting != null)
        {
            _selectedEventID = diInfo.setting.raid_id;
        }
    }

    /// <summary>
    /// Updates only the page; scroll value and sort status stay as they were.
    /// </summary>
    public void SetRaidBookInfo(SeqRaidBook.PageType pageType)
    {
        _previousRaidBookPage = pageType;
    }

    public void SetRaidBookInfo(SeqRaidBook.PageType pageType, float value, PanelSortRaidBook.ButtonStatus buttonStatus)
    {
        _previousRaidBookPage = pageType;
        _raidBookScrollBarValue = value;
        if (buttonStatus != null)
        {
            // Stores buttonStatus.Clone() instead of the caller's instance; null clears the stored
            // status.
            _raidBookSortButtonStatus = buttonStatus.Clone();
        }
        else
        {
            _raidBookSortButtonStatus = null;
        }
    }

    /// <summary>
    /// Same pattern as the raid ID overload; for example SetDailyBtlMode(m) sets _selectedEventID
    /// to 0.
    /// </summary>
    public void SetDailyBtlMode(DailyBtlMode s, int dailyBtlID = 0)
    {
        _dailyBtlMode = s;
        _eventUseParam = EventUseParam.EventID;
        _oldDispDailyBtlSetting = null;
        _selectedEventID = dailyBtlID;
    }

    public void SetDailyBtlMode(DailyBtlMode s, DailyBattleSetting setting)
    {
        _dailyBtlMode = s;
        _eventUseParam = EventUseParam.EventDisp;
        _oldDispDailyBtlSetting = setting;
        // A null setting leaves _selectedEventID unchanged, as in the raid display overload.
        if (setting != null)
        {
            _selectedEventID = setting.id;
        }
    }

    /// <summary>
    /// Same pattern as the raid ID overload, but for subjugation mode and setting.
    /// </summary>
    public void SetSubjudationMode(SubjuMode s, int subjuID = 0)
    {
        _subjuMode = s;
        _eventUseParam = EventUseParam.EventID;
        _oldDispSubjuSetting = null;
        _selectedEventID = subjuID;
    }

    public void SetSubjudationMode(SubjuMode s, SubjugationSetting setting)
    {
        _subjuMode = s;
        _eventUseParam = EventUseParam.EventDisp;
        _oldDispSubjuSetting = setting;
        if (setting != null)
        {
            _selectedEventID = setting.subjugation_id;
        }
    }

    /// <summary>
    /// Unlike the other event modes, war sets no _eventUseParam and drops no cached display; it
    /// only writes the mode and the shared ID.
    /// </summary>
    public void SetWarMode(WarMode s, int subjuID = 0)
    {
        _warMode = s;
        _selectedEventID = subjuID;
    }

    public void SetTimeDrivePage(SeqTimeDrive.PageType t)
    { 
        _selectedTDType = t;
    }

    public void SetTimeDriveLastSelectedAreaID(int areaID)
    {
        _tdLastSelectedAreaID = areaID;
    }

    public void SetTimeDriveBondQuestMode(TDBondQuestMode s)
    {
        _tdBondQuestMode = s;
    }

    public void SetTimeDriveEventMode(DispTDEventInfo.EventType s)
    {
        _tdEventDefaultEvent = s;
    }

    /// <summary>
    /// None is what ClearRaid and ClearChainStory restore; chain story keeps its own copy in
    /// _chainStoryUseParam.
    /// </summary>
    public enum EventUseParam
    { 
        None,
        EventID,
        EventDisp,
    }

    /// <summary>
    /// None is the value ClearPast restores; SetPastModeAndPreBattleInfo always picks Battle.
    /// </summary>
    public enum PastMode
    {
		None,
        HomeBanner,
        Mission,
        Search,
        TimeDrive,
        SelectParty,
        Battle,
        Reward,
        MainMenu,
		LotteryOpen,
    }

    public enum SearchMode
    {
        None,
        Home,
        DramaResult,
        Mission,
        Past,
        MainMenu,
        Party,
    }

    /// <summary>
    /// None is the value ClearRaid restores; any other value comes only from the SetRaidMode
    /// overloads.
    /// </summary>
    public enum RaidMode
    {
        None,
        ChainStory,
        HomeBanner,
        TimeDrive,
        SelectParty,
        Battle,
        Recommend,
        Reward,
        MainMenu,
        RaidBook,
    }

    public enum SubjuMode
    {
        None,
        HomeBanner,
        TimeDrive,
        SelectParty,
        Battle,
        Reward,
        MainMenu,
    }

    /// <summary>
    /// No Clear* method resets this mode to None; only SetWarMode writes it.
    /// </summary>
    public enum WarMode
    {
        None,
        HomeBanner,
        TimeDrive,
        SelectParty,
        Battle,
        Reward,
        MainMenu,
    }

    public enum DailyBtlMode
    {
        None,
        HomeBanner,
        TimeDrive,
        SelectParty,
        Battle,
        Reward,
        MainMenu
    }

    public enum ChainStoryMode
    {
        None,
        HomeBanner,
        TimeDrive,
        SelectParty,
        Battle,
        Drama,
        MainMenu
    }

    /// <summary>
    /// None is the value ClearTimeDriveBondQuest restores.
    /// </summary>
    public enum TDBondQuestMode
    {
        None,
        TimeDrive,
        SelectParty,
        Battle,
        MainMenu,
        Mission,
    }
}
