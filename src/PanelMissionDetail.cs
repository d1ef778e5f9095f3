/*
 * Shows the daily, normal and special mission lists in three scroll views switched by tabs, and
 * lets the player claim one reward or every cleared reward of a tab while claim and new-mission
 * animations play. A StateMachine drives everything: the owner calls Create, then Enter with a
 * tab, then UpdateOutside every frame, and polls IsClose or IsTransition. UI callbacks only raise
 * _onClick flags, which the current state's update reads and ResetFlg clears on each state entry.
 * A claim runs HttpGetReward or HttpGetAllReward, then the server callback, EffectComplete,
 * SlideoutPlate and ConfirmReward, and then, for new normal missions, ScrollAuto, SlideinPlate and
 * EffectNewMission, before returning to _oldState. RefreshMissionData rebuilds all lists and
 * cleared-ID lists from DataManager.mission.
 */
using System.Collections.Generic;

using UnityEngine;

public class PanelMissionDetail : BaseObject
{
	/// <summary>
	/// The daily and special "complete" labels are shown only when the matching list is empty after
	/// a refresh; the normal tab has no such label.
	/// </summary>
	[SerializeField] private GameObject _goCompLabel;
	[SerializeField] private GameObject _goSpecialCompLabel;

	/// <summary>
	/// Full-screen button that is active only during animation states, so a tap sets _onClickScreen
	/// and skips the running animation; Awake hides it.
	/// </summary>
	[SerializeField] private GameObject		_goScreenBtn = null;

	/// <summary>
	/// Background sprite whose name SelectTab picks from s_bgNameArr using the tab index.
	/// </summary>
	[SerializeField]	private UISprite _spriteBg;
	[SerializeField] private MapMissionDetailScrollView _scrollViewMissionDaily;
	[SerializeField] private MapMissionDetailScrollView _scrollViewMissionNormal;
	[SerializeField] private MapMissionDetailScrollView _scrollViewMissionSpecial;
	/// <summary>
	/// Tab buttons indexed by TabType value (Reset fills 0 daily, 1 normal, 2 special);
	/// RefreshMissionData enables or disables the SpecialMission entry.
	/// </summary>
	[SerializeField] private MapMissionTab[] _btnArr;
	/// <summary>
	/// When false, the next NormalMission entry skips rebuilding its scroll view once, so plates
	/// just slid in keep their place; that entry sets it back to true.
	/// </summary>
	private bool _needRefreshNormalScView = true;

	/// <summary>
	/// Its value drives the scroll position during ScrollAuto, and its `to` is also the final y
	/// used when an animation is skipped.
	/// </summary>
	[SerializeField] private NGUITweenNumeric _twNumForAutoScroll;

	[SerializeField] private NGUIButtonColorRecursive _allRewardBtn;

	/// <summary>
	/// Set by UI callbacks and read by the next state update; ResetFlg clears them on every state
	/// entry, so clicks made before a state begins are dropped.
	/// </summary>
	private bool _onClickScreen	= false;
	private bool _onClickClose	= false;
	private bool _onClickTab	= false;
	private bool _onClickElem	= false;
	private bool _onClickGO	= false;

	public enum TabType
	{
		DailyMission = 0,
		NormalMission,
		SpecialMission,
		Max,
	}
	/// <summary>
	/// OnClickTab overwrites this before ProcTab checks it, and ST_Close_Enter stores it in
	/// DataManager.localMap._selectedMissionTab.
	/// </summary>
	private TabType _selectedTabIdx = TabType.DailyMission;
	/// <summary>
	/// Set by element and GO clicks; used as the single reward ID and to look up transition
	/// parameters.
	/// </summary>
	private int _selectedMissionID = 0;

	enum State
	{
		None =0,
		DailyMission,
		NormalMission,
		SpecialMission,
		HttpGetReward,
		HttpGetAllReward,
		Transition,
		EffectComplete,
		SlideoutPlate,
		ConfirmReward,
		ScrollAuto,
		SlideinPlate,
		EffectNewMission,
		Close,
	}
	/// <summary>
	/// Tab state to return to after a claim; set by the list states before a reward request, and it
	/// picks which cleared list, refresh and return state the reward states use.
	/// </summary>
	private State _oldState = State.None;

	/// <summary>
	/// Rebuilt by RefreshMissionData and sorted with CompareMission before being given to the
	/// scroll views.
	/// </summary>
	private readonly List<GameMissionInfo> _dailyMissionInfoList = new List<GameMissionInfo>();
	private readonly List<GameMissionInfo> _normalMissionInfoList = new List<GameMissionInfo>();
	private readonly List<GameMissionInfo> _specialMissionInfoList = new List<GameMissionInfo>();

	/// <summary>
	/// Scroll-view indices of the plates being claimed: one from OnClickMissionElem, or every
	/// cleared plate from ST_HttpGetAllReward_Enter.
	/// </summary>
	private List<int> _selectedElemIdx = null;
	/// <summary>
	/// Scroll-view indices of missions that appeared after a normal-tab claim; filled in
	/// ST_ConfirmReward_Enter.
	/// </summary>
	private List<int> _newMissionElemIdx = null;
	private MapMissionDetailScrollView _activeScrollViewMission = null;
	private int _curRewardIdx = 0;
	/// <summary>
	/// Rewards returned by the server, used to build the reward dialog message.
	/// </summary>
	private ItemDetail[] _rewardItemArr = null;

	private StateMachine<State>	_stateMachine = null;
    private const string kResPath	= "2D_WC/Prefab/Map/Mission/Panel_Map_MissionDetail";
	private static readonly string[] s_bgNameArr = new []{"map_tab_base_02","map_tab_base_03","map_tab_base_04"};
	private const int kToggleDepthOffset = 10;

	/// <summary>
	/// Snapshot of the mission list taken just before a reward request, compared with the list
	/// after it to find added missions.
	/// </summary>
	GameMissionInfo[] _oldMissionInfoArr = null;

	/// <summary>
	/// Missions present after a claim but absent from the snapshot; the same list is cleared and
	/// refilled on each full run of CheckLastAddedMissionInfos.
	/// </summary>
	private readonly List<GameMissionInfo> _lastAddedMissionInfoList = new List<GameMissionInfo>();

	/// <summary>
	/// Called from ST_Transition_Enter without a null check, so the owner must assign it before a
	/// GO click reaches Transition.
	/// </summary>
	public System.Action<MapTransitionDesc> _onTransitionCallback	{ private get; set; }

	private bool _onClickAllReward = false;
	/// <summary>
	/// Missions claimed by the current request (1 for a single claim); passed with the rewards to
	/// build the dialog message.
	/// </summary>
	private int _allRewardMissionNum = 0;
    
    /// <summary>
    /// IDs of finished, unclaimed missions per tab; their counts enable the all-reward button and
    /// their contents become the all-reward request.
    /// </summary>
    private List<int> _dailyClearIds  = null;
	private List<int> _normalClearIds = null;
	private List<int> _specialClearIds = null;
	//================================================================

	// 生成
	public static PanelMissionDetail Create(GameObject goParent)
	{
		// Instantiates the prefab under goParent and returns the panel component of the new
		// instance.
		GameObject go = NGUITools.AddChild(goParent, Resources.Load(kResPath) as GameObject);

		return go.GetComponent<PanelMissionDetail>();
	}
	/// <summary>
	/// Maps a tab to its list state, falling back to daily for any other value; it uses
	/// _stateMachine, so Awake must have run.
	/// </summary>
	public void Enter(TabType firstTab)
	{
		var firstTabType = TabType.DailyMission;
		var firstState = State.None;
		switch(firstTab)
		{
			case TabType.DailyMission:
				firstTabType = TabType.DailyMission;
				firstState = State.DailyMission;
				break;

			case TabType.NormalMission:
				firstTabType = TabType.NormalMission;
				firstState = State.NormalMission;
				break;

			case TabType.SpecialMission:
				firstTabType = TabType.SpecialMission;
				firstState = State.SpecialMission;
				break;

			default:
				firstTabType = TabType.DailyMission;
				firstState = State.DailyMission;
				break;
		}

		_selectedTabIdx = firstTabType;
		SelectTab((int)firstTabType);
		// The machine starts in None, which has no handlers, so nothing runs until this sets the
		// first list state and UpdateOutside is called.
		_stateMachine.SetNextState(firstState);
	}
	
	public bool IsClose()
	{
		// Close has only an enter handler and nothing leaves it, so once reached this stays true.
		return _stateMachine.CurrentState == State.Close;
	}

	public bool IsTransition()
	{
		// Reached after a GO click; ST_Transition_Enter has already called _onTransitionCallback.
		return _stateMachine.CurrentState == State.Transition;
	}

	private void EnableScreenBtn( bool b)
	{
		if( _goScreenBtn != null)
		{
			_goScreenBtn.SetActive(b);
		}
	}

	//---------------------------------------------

	private void Awake()
	{
		// States given only an enter handler stay put until a server or dialog callback sets the
		// next state.
		_stateMachine = new StateMachine<State>(State.None, "SeqMission(PanelMissionDetail)");
		_stateMachine.Add(State.None, null, null, null);
		_stateMachine.Add(State.DailyMission, ST_DailyMission_Enter, ST_DailyMission, ST_DailyMission_Exit);
		_stateMachine.Add(State.NormalMission, ST_NormalMission_Enter, ST_NormalMission, ST_NormalMission_Exit);
		_stateMachine.Add(State.SpecialMission, ST_SpecialMission_Enter, ST_SpecialMission, ST_SpecialMission_Exit);
		_stateMachine.Add(State.HttpGetReward, ST_HttpGetReward_Enter, null, null);
		_stateMachine.Add(State.HttpGetAllReward, ST_HttpGetAllReward_Enter, null, null);
		_stateMachine.Add(State.Transition, ST_Transition_Enter, null, null);
		_stateMachine.Add(State.EffectComplete, ST_EffectComplete_Enter, ST_EffectComplete, ST_EffectComplete_Exit);
		_stateMachine.Add(State.SlideoutPlate, ST_SlideoutPlate_Enter, ST_SlideoutPlate, ST_SlideoutPlate_Exit);
		_stateMachine.Add(State.ConfirmReward, ST_ConfirmReward_Enter, null, null);
		_stateMachine.Add(State.ScrollAuto, ST_ScrollAuto_Enter, ST_ScrollAuto, ST_ScrollAuto_Exit);
		_stateMachine.Add(State.SlideinPlate, ST_SlideinPlate_Enter, ST_SlideinPlate, ST_SlideinPlate_Exit);
		_stateMachine.Add(State.EffectNewMission, ST_EffectNewMission_Enter, ST_EffectNewMission, ST_EffectNewMission_Exit);
		_stateMachine.Add(State.Close, ST_Close_Enter, null, null);
		
		EnableScreenBtn(false);

		// Each scroll view routes element and GO clicks back to this panel.
		InitMissionScrollView(_scrollViewMissionNormal);
		InitMissionScrollView(_scrollViewMissionDaily);
		InitMissionScrollView(_scrollViewMissionSpecial);

		_selectedElemIdx = new List<int>();
		_newMissionElemIdx = new List<int>();
		
		_dailyClearIds = new List<int>();
		_normalClearIds = new List<int>();
		_specialClearIds = new List<int>();

		// Builds the cleared-ID lists now so the all-reward button can reflect the tab saved at
		// the last close, before Enter runs.
		RefreshMissionData();

		var tabType = DataManager.localMap._selectedMissionTab;
		if(tabType == TabType.DailyMission)
		{
			EnableAllRewardBtn(_dailyClearIds.Count > 0);
		}
		else if(tabType == TabType.NormalMission)
		{
			EnableAllRewardBtn(_normalClearIds.Count > 0);
		}
		else if(tabType == TabType.SpecialMission)
		{
			EnableAllRewardBtn(_specialClearIds.Count > 0);
		}
	}

	void InitMissionScrollView(MapMissionDetailScrollView scrollview)
	{
		MapMissionDetailScrollView.InitDesc desc = new MapMissionDetailScrollView.InitDesc();
		desc._onClickElem = OnClickMissionElem;
		desc._onClickGO = OnClickMissionGO;
		scrollview.Init(desc);		
	}

	void Start()
	{
		// All views start hidden; each list state's enter shows its own view.
		_scrollViewMissionDaily.SetActiveImpl(false);
		_scrollViewMissionNormal.SetActiveImpl(false);
		_scrollViewMissionSpecial.SetActiveImpl(false);
	}
	
	/// <summary>
	/// The panel has no Update of its own; the owner must call this every frame to advance the
	/// state machine.
	/// </summary>
	public void UpdateOutside()
	{
		_stateMachine.Update();
	}
	
	void ResetFlg()
	{
		_onClickGO = false;
		_onClickScreen = false;
		_onClickClose = false;
		_onClickTab = false;
		_onClickElem = false;
		_onClickAllReward = false;
	}

	/// <summary>
	/// Goes straight to Close from any list state; returning true tells the caller to skip other
	/// input this frame.
	/// </summary>
	bool CheckAndroidBackKey()
	{
		if(SequenceManager.IsAndroidBack() == false)
		{
			return false;
		}
		
		_stateMachine.SetNextStateImmediate( State.Close );

		return true;
	}

	/// <summary>
	/// Handles a pending tab click; ignoreTab is the current tab. Example: on Normal, clicking
	/// Daily enters DailyMission, sets the button from the daily count and returns true so the
	/// caller hides the normal view. Clicking the current tab plays the cannot-touch sound, clears
	/// the flag and returns false.
	/// </summary>
	bool ProcTab( TabType ignoreTab)
	{
		if( _onClickTab)
		{
			// Runs before the checks, so the highlight and background follow _selectedTabIdx even
			// when the click is rejected.
			SelectTab((int)_selectedTabIdx);
			if( _selectedTabIdx == TabType.DailyMission && ignoreTab != TabType.DailyMission )
			{
				// HUD音出力
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				_stateMachine.SetNextStateImmediate( State.DailyMission );
				
				EnableAllRewardBtn(_dailyClearIds.Count > 0);
				return true;
			}
			else if( _selectedTabIdx == TabType.NormalMission && ignoreTab != TabType.NormalMission )
			{
				// HUD音出力
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				_stateMachine.SetNextStateImmediate( State.NormalMission );

				EnableAllRewardBtn(_normalClearIds.Count > 0);
				return true;
			}
			else if( _selectedTabIdx == TabType.SpecialMission && ignoreTab != TabType.SpecialMission )
			{
				// HUD音出力
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				_stateMachine.SetNextStateImmediate( State.SpecialMission );

				EnableAllRewardBtn(_specialClearIds.Count > 0);
				return true;
			}
			else
			{
				// 押下できない音を出力する
				Sound.SE.PlaySE("SE_CANNOT_TOUCH");
				_onClickTab = false;
			}
		}		
		return false;
	}
	
	//---------------------------------------------
	// ST
	private void ST_DailyMission_Enter()
	{
		ResetFlg();
		
		_scrollViewMissionDaily.SetActiveImpl(true);
		_activeScrollViewMission = _scrollViewMissionDaily;

		// The lists are rebuilt from DataManager on each entry, so results of a claim show up on
		// return.
		RefreshDailyMissionData();

		EnableAllRewardBtn(_dailyClearIds.Count > 0);

		_scrollViewMissionDaily.EnableButtonAll(true);
	}

	/// <summary>
	/// Rebuilds all three lists, then sorts and shows only the daily one, with the complete label
	/// when it is empty.
	/// </summary>
	private void RefreshDailyMissionData()
	{		
		RefreshMissionData();
		EnableAllRewardBtn(_dailyClearIds.Count > 0);

		_dailyMissionInfoList.Sort(CompareMission);
		_scrollViewMissionDaily.Refresh(_dailyMissionInfoList);

		_goCompLabel.SetActive( _dailyMissionInfoList.Count <= 0 );
	}

	/// <summary>
	/// Disabling the plate buttons on exit keeps plates from being clicked during claim animations.
	/// </summary>
	private void ST_DailyMission_Exit()
	{
		_scrollViewMissionDaily.EnableButtonAll(false);
	}
	/// <summary>
	/// Only one input is handled per frame, in priority order: back key, close, element,
	/// all-reward, GO, tab.
	/// </summary>
	private void ST_DailyMission()
	{
		if(CheckAndroidBackKey())
		{
			return;
		}

		if( _onClickClose)
		{
			_stateMachine.SetNextStateImmediate( State.Close );
		}
		else if( _onClickElem )
		{
			// Remembers the tab so the reward states know which list to claim from and where to
			// return.
			_oldState = State.DailyMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetReward );
		}
		else if( _onClickAllReward)
		{
			_oldState = State.DailyMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetAllReward );
		}
		else if(_onClickGO)
		{
			_stateMachine.SetNextStateImmediate( State.Transition );
		}
		else if( ProcTab( TabType.DailyMission) )
		{
			_scrollViewMissionDaily.SetActiveImpl(false);
		}
	}

	private void ST_NormalMission_Enter()
	{
		ResetFlg();

		_scrollViewMissionNormal.SetActiveImpl(true);
		_activeScrollViewMission = _scrollViewMissionNormal;

		// Skipped once after a new-mission animation so the slid-in plates are not rebuilt.
		if( _needRefreshNormalScView)
		{
			RefreshNormalMissionData();
		}
		else
		{
			_needRefreshNormalScView = true;
		}

		_scrollViewMissionNormal.EnableButtonAll(true);
	}
	
	/// <summary>
	/// Same as the daily refresh but for the normal list.
	/// </summary>
	private void RefreshNormalMissionData()
	{
		
		RefreshMissionData();
		EnableAllRewardBtn(_normalClearIds.Count > 0);
		
		_normalMissionInfoList.Sort(CompareMission);
		_scrollViewMissionNormal.Refresh(_normalMissionInfoList);
	}

	private void ST_NormalMission_Exit()
	{
		_scrollViewMissionNormal.EnableButtonAll(false);
	}
	
	/// <summary>
	/// Same input priority as the daily update, returning to NormalMission after claims.
	/// </summary>
	private void ST_NormalMission()
	{
		if(CheckAndroidBackKey())
		{
			return;
		}

		if( _onClickClose)
		{
			_stateMachine.SetNextStateImmediate( State.Close );
		}
		else if( _onClickElem )
		{
			_oldState = State.NormalMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetReward );
		}
		else if( _onClickAllReward)
		{
			_oldState = State.NormalMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetAllReward );
		}
		else if(_onClickGO)
		{
			_stateMachine.SetNextStateImmediate( State.Transition );
		}
		else if( ProcTab( TabType.NormalMission) )
		{
			_scrollViewMissionNormal.SetActiveImpl(false);
		}
	}

	private void ST_SpecialMission_Enter()
	{
		ResetFlg();

		_scrollViewMissionSpecial.SetActiveImpl(true);
		_activeScrollViewMission = _scrollViewMissionSpecial;

		RefreshSpecialMissionData();
		
		_scrollViewMissionSpecial.EnableButtonAll(true);
	}
	
	/// <summary>
	/// Same as the daily refresh but for the special list, with its own complete label.
	/// </summary>
	private void RefreshSpecialMissionData()
	{
		
		RefreshMissionData();
		EnableAllRewardBtn(_specialClearIds.Count > 0);
		
		_specialMissionInfoList.Sort(CompareMission);
		_scrollViewMissionSpecial.Refresh(_specialMissionInfoList);

		_goSpecialCompLabel.SetActive( _specialMissionInfoList.Count <= 0 );
	}

	private void ST_SpecialMission_Exit()
	{
		_scrollViewMissionSpecial.EnableButtonAll(false);
	}
	
	/// <summary>
	/// Same input priority as the daily update, returning to SpecialMission after claims.
	/// </summary>
	private void ST_SpecialMission()
	{
		if(CheckAndroidBackKey())
		{
			return;
		}

		if( _onClickClose)
		{
			_stateMachine.SetNextStateImmediate( State.Close );
		}
		else if( _onClickElem )
		{
			_oldState = State.SpecialMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetReward );
		}
		else if( _onClickAllReward)
		{
			_oldState = State.SpecialMission;
			_stateMachine.SetNextStateImmediate( State.HttpGetAllReward );
		}
		else if(_onClickGO)
		{
			_stateMachine.SetNextStateImmediate( State.Transition );
		}
		else if( ProcTab( TabType.SpecialMission) )
		{
			_scrollViewMissionSpecial.SetActiveImpl(false);
		}
	}

	/// <summary>
	/// Sends every cleared ID of the _oldState tab in one request and maps each ID to its index in
	/// the active scroll view for the animations. Example: daily cleared IDs {101, 205} send both,
	/// set _allRewardMissionNum to 2 and fill two indices.
	/// </summary>
	private void ST_HttpGetAllReward_Enter()
	{
		ResetFlg();
		_curRewardIdx = 0;
		_allRewardMissionNum = 0;

		if( _oldState == State.DailyMission)
		{
			SendMissionReward( _dailyClearIds.ToArray() );
			
			_allRewardMissionNum = _dailyClearIds.Count;
			
			_selectedElemIdx.Clear();
			foreach(int missionID in _dailyClearIds)
			{
				_selectedElemIdx.Add( _activeScrollViewMission.GetIndexByMissionID(missionID));
			}
		}
		else if( _oldState == State.NormalMission)
		{
			SendMissionReward( _normalClearIds.ToArray() );
			
			_allRewardMissionNum = _normalClearIds.Count;
			
			_selectedElemIdx.Clear();
			foreach(int missionID in _normalClearIds)
			{
				_selectedElemIdx.Add( _activeScrollViewMission.GetIndexByMissionID(missionID));
			}
		}
		else if( _oldState == State.SpecialMission)
		{
			SendMissionReward( _specialClearIds.ToArray() );
			
			_allRewardMissionNum = _specialClearIds.Count;
			
			_selectedElemIdx.Clear();
			foreach(int missionID in _specialClearIds)
			{
				_selectedElemIdx.Add( _activeScrollViewMission.GetIndexByMissionID(missionID));
			}
		}
	}

	/// <summary>
	/// _selectedElemIdx was filled by OnClickMissionElem, so only the request is built here.
	/// </summary>
	private void ST_HttpGetReward_Enter()
	{
		ResetFlg();
		_curRewardIdx = 0;

		int[] reward = new int[1];
		reward[0] = _selectedMissionID;
		
		SendMissionReward( reward);

		_allRewardMissionNum = 1;
	}

	/// <summary>
	/// Snapshots the mission list, shows the progress icon and requests the rewards. On OK it
	/// records added missions, refreshes the home mission icon and goes to EffectComplete, or back
	/// to _oldState when rewards is null. On failure it opens an error window that returns to
	/// _oldState when closed.
	/// </summary>
	private void SendMissionReward( int[] missionIDs)
	{
		_oldMissionInfoArr = DataManager.mission._gaMissionInfoList.ToArray();

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.missionReward(
			delegate (DP_RESULT result, ItemDetail[] rewards)
			{
				SequenceManager.ShowProgressIcon(false);
				// Unity's == reports a destroyed component as null, so a response arriving after
				// the panel is destroyed is ignored.
				if( this == null)
				{
					return;
				}

				if( result == DP_RESULT.OK)
				{
					CheckLastAddedMissionInfos(DataManager.mission._gaMissionInfoList.ToArray());

					// ミッションアイコンをリフレッシュする
					if (HomeCommonInterface._dailyMissionIcon != null)
					{
						HomeCommonInterface._dailyMissionIcon.Refresh();
					}

					_rewardItemArr = rewards;
					if( rewards != null)
					{
						_stateMachine.SetNextState( State.EffectComplete);
					}
					else
					{
						_stateMachine.SetNextState( _oldState);
					}
				}
				else
				{
		            // エラー窓開く		
					SystemWindow.SetErrorWindow(
						(bool ret) =>
						{
							_stateMachine.SetNextState( _oldState);
						}
						, Message.Get(Message.Error.MissionRewardFail)
						, "OK");
				}
			}
			, missionIDs);
	}

	/// <summary>
	/// Collects the entries of newMissionInfoArr whose mission_id is absent from the snapshot.
	/// Example: old IDs {1, 2}, new {2, 3} gives {3}. If either array is null it returns null and
	/// the list keeps its earlier contents.
	/// </summary>
	public List<GameMissionInfo> CheckLastAddedMissionInfos(GameMissionInfo[] newMissionInfoArr)
	{
		if( newMissionInfoArr == null)
		{
			return null;
		}
		if( _oldMissionInfoArr == null)
		{
			return null;
		}

		_lastAddedMissionInfoList.Clear();
		foreach( var info in newMissionInfoArr)
		{
			var gaInfo = info;
			bool b = System.Array.Exists( _oldMissionInfoArr, p => p.mission_id == gaInfo.mission_id );
			if( !b )
			{
				_lastAddedMissionInfoList.Add( gaInfo );
			}
		}
		
		return _lastAddedMissionInfoList;
	}

	/// <summary>
	/// Builds the transition from the four master params of the selected mission; for the Map scene
	/// it also sets the local map mode for Past, Search or TimeDrive, and other map types leave it
	/// unchanged.
	/// </summary>
	private void ST_Transition_Enter()
	{
		ResetFlg();
		
		MstMissionInfo mstInfo = DataManager.mission.FindDataByMstID(_selectedMissionID);
	
		// Home画面への遷移は特別な処理はない
		// ここでセットしているのはクエスト報酬受取後にくるミッション報酬と共通部分なので
		MapTransitionDesc desc = new MapTransitionDesc();
		desc.SetFromServerMissionData(mstInfo.param0, mstInfo.param1, mstInfo.param2, mstInfo.param3);

		LocalDataMap localData = DataManager.localMap;
		if( desc._sceneName == "Map")
		{
			switch( desc._mapType)
			{
				case MapType.Past:
					localData.SetPastMode( LocalDataMap.PastMode.Mission);
					break;
				case MapType.Search:
					localData.SetSearchMode( LocalDataMap.SearchMode.Home);
					break;
				case MapType.TimeDrive:
					localData.SetTimeDriveBondQuestMode( LocalDataMap.TDBondQuestMode.Mission);
					break;
			}
		}
		
		_onTransitionCallback(desc);
	}

	/// <summary>
	/// Plays the complete effect on every selected plate and shows the screen button so a tap can
	/// skip.
	/// </summary>
	private void ST_EffectComplete_Enter()
	{
		ResetFlg();

		foreach( var idx in _selectedElemIdx)
		{
			_activeScrollViewMission.PlayEffectComplete(idx);
		}

		EnableScreenBtn( true);
	}

	private void ST_EffectComplete_Exit()
	{
		EnableScreenBtn( false);
	}

	/// <summary>
	/// A tap skips slide-out and goes straight to ConfirmReward; otherwise it waits until every
	/// selected plate's effect has ended.
	/// </summary>
	private void ST_EffectComplete()
	{
		if( _onClickScreen)
		{
			ProcSkipToReward();
			_stateMachine.SetNextStateImmediate(State.ConfirmReward);
			return;
		}

		var isEnd = true;
		foreach( var idx in _selectedElemIdx)
		{
			if( !_activeScrollViewMission.IsEndEffectComplete( idx))
			{
				isEnd = false;
			}
		}
		
		if( isEnd)
		{
			_stateMachine.SetNextStateImmediate( State.SlideoutPlate );
		}
	}

	/// <summary>
	/// Slides each claimed plate out, skippable through the screen button.
	/// </summary>
	private void ST_SlideoutPlate_Enter()
	{
		ResetFlg();
		
		foreach( var idx in _selectedElemIdx)
		{
			_activeScrollViewMission.SlideoutElem(idx);
		}

		EnableScreenBtn( true);
	}
	
	private void ST_SlideoutPlate_Exit()
	{
		EnableScreenBtn( false);
	}

	/// <summary>
	/// Same skip and wait pattern as EffectComplete, but tracks the slide-out.
	/// </summary>
	private void ST_SlideoutPlate()
	{
		if( _onClickScreen)
		{
			ProcSkipToReward();
			_stateMachine.SetNextStateImmediate(State.ConfirmReward);
			return;
		}

		var isEnd = true;
		foreach( var idx in _selectedElemIdx)
		{
			if( !_activeScrollViewMission.IsEndSlideoutElem( idx))
			{
				isEnd = false;
			}
		}
		
		if( isEnd)
		{
			_stateMachine.SetNextStateImmediate( State.ConfirmReward );
		}
	}

	/// <summary>
	/// Puts each claimed plate at its slid-out end position so ConfirmReward can reset it.
	/// </summary>
	void ProcSkipToReward()
	{
		foreach( var idx in _selectedElemIdx)
		{
			_activeScrollViewMission.SlideoutElemImmidiately(idx);
		}
	}
	
	/// <summary>
	/// Shows the reward dialog, then resets the claimed plates and refreshes the _oldState list.
	/// For the normal tab it also finds each added mission's index in the refreshed view and
	/// readies its plate with PreSlideinElem. The dialog callback reads those indices to choose the
	/// next state.
	/// </summary>
	private void ST_ConfirmReward_Enter()
	{
		ResetFlg();

		var align = ItemDetailParam.GetRewardAlignMessage( _rewardItemArr, _allRewardMissionNum);
		AlignWindow.Show( delegate(bool ret){
				bool isExistNewMission = IsExistNewMission();
				if(_oldState == State.NormalMission && isExistNewMission )
				{
					// Example: first new mission at index 3 gives 3 >= 2, so the view scrolls
					// first; at index 0 or 1 it slides in directly, with the tween target set to
					// the current y so a skip keeps the view where it is.
					bool isUpperSide = ( _newMissionElemIdx[0] >= 2);
					if( isUpperSide)
					{
						_stateMachine.SetNextStateImmediate( State.ScrollAuto );
					}
					else
					{
						_twNumForAutoScroll.to = (int)_activeScrollViewMission._localPosition.y;
						_stateMachine.SetNextStateImmediate( State.SlideinPlate);
					}
				}
				else
				{
					// Daily, special, or normal claims with no added mission go back to the tab.
					_stateMachine.SetNextState( _oldState );
				}
			}, PanelCommonDialog.TitleType.None, null, align.message, "OK", null, align.param, true, true, PanelCommonDialog.WindowType.Type04
			);
		
		foreach(int idx in _selectedElemIdx)
		{
			_activeScrollViewMission.ResetSlideoutElem(idx);
		}

		if( _oldState == State.DailyMission)
		{
			RefreshDailyMissionData();
		}
		else if( _oldState == State.NormalMission )
		{
			RefreshNormalMissionData();

			bool isExistNewMission = IsExistNewMission();
			if(isExistNewMission)
			{
				_newMissionElemIdx.Clear();
				foreach(var info in _lastAddedMissionInfoList)
				{
					var idx = _activeScrollViewMission.GetIndexByMissionID( info.mission_id);
					_newMissionElemIdx.Add( idx );
					_activeScrollViewMission.PreSlideinElem( idx );
				}
			}
		}
		else if( _oldState == State.SpecialMission )
		{
			RefreshSpecialMissionData();
		}
	}

	/// <summary>
	/// True when the last completed claim added at least one mission.
	/// </summary>
	private bool IsExistNewMission()
	{
		return _lastAddedMissionInfoList.Count >= 1;
	}

	/// <summary>
	/// Tweens from 0 to the negated target y of the first new plate minus 180, over one second.
	/// Example: GetTargetLocalY returning -500 gives to = 500 - 180 = 320.
	/// </summary>
	private void ST_ScrollAuto_Enter()
	{
		ResetFlg();

		_twNumForAutoScroll.from = 0;

		_twNumForAutoScroll.to = (int)(-_activeScrollViewMission.GetTargetLocalY( _newMissionElemIdx[0])) - 180;
		_twNumForAutoScroll.duration = 1f;

		_twNumForAutoScroll.ResetToBeginning();
		_twNumForAutoScroll.PlayForward();

		EnableScreenBtn( true );
	}

	private void ST_ScrollAuto_Exit()
	{
		EnableScreenBtn( false );
	}

	/// <summary>
	/// Each frame moves the view to the tween value; a tap jumps to the end, slides the plates in
	/// at once and returns to the tab without a rebuild.
	/// </summary>
	private void ST_ScrollAuto()
	{
		if( _onClickScreen)
		{
			_activeScrollViewMission.MoveTo( new Vector3( _activeScrollViewMission._localPosition.x, _twNumForAutoScroll.to, 0f) );
			foreach(int idx in _newMissionElemIdx)
			{
				_activeScrollViewMission.SlideinElemImmidiately( idx);
			}
			
			_needRefreshNormalScView = false;

			_stateMachine.SetNextStateImmediate( _oldState);
		}
		else
		{
			var y = _twNumForAutoScroll.value;
			_activeScrollViewMission.MoveTo( new Vector3( _activeScrollViewMission._localPosition.x, y, 0f) );

			// Moves on only when the tween has finished and the state's Time is at least 2.
			if( _twNumForAutoScroll.tweenFactor >= 1f && _stateMachine.Time >= 2 )
			{
				_stateMachine.SetNextStateImmediate( State.SlideinPlate );
			}
		}


	}

	/// <summary>
	/// Starts the slide-in of every added plate; the screen button allows skipping.
	/// </summary>
	private void ST_SlideinPlate_Enter()
	{
		ResetFlg();

		foreach( var idx in _newMissionElemIdx)
		{
			_activeScrollViewMission.SlideinElem(idx);
		}

		EnableScreenBtn( true);
	}
	
	private void ST_SlideinPlate_Exit()
	{
		EnableScreenBtn( false);
	}

	/// <summary>
	/// A tap jumps to the finished layout and returns to the tab; otherwise it waits for every
	/// slide-in before the new-mission effect.
	/// </summary>
	private void ST_SlideinPlate()
	{
		if( _onClickScreen)
		{
			ProcSkipToNewMissionList();
			_stateMachine.SetNextStateImmediate(_oldState);
			return;
		}

		var isEnd = true;
		foreach( var idx in _newMissionElemIdx)
		{
			if( !_activeScrollViewMission.IsEndSlidein( idx))
			{
				isEnd = false;
			}
		}

		if( isEnd)
		{
			_stateMachine.SetNextStateImmediate( State.EffectNewMission );
		}
	}


	/// <summary>
	/// Plays the new-mission effect on each added plate.
	/// </summary>
	private void ST_EffectNewMission_Enter()
	{
		ResetFlg();
		
		foreach( var idx in _newMissionElemIdx)
		{
			_activeScrollViewMission.PlayEffectNewMission(idx);
		}
		
		EnableScreenBtn( true);
	}

	/// <summary>
	/// Destroying the effect on exit removes it whether it ended or was skipped.
	/// </summary>
	private void ST_EffectNewMission_Exit()
	{
		EnableScreenBtn( false);
		_activeScrollViewMission.DestroyEffectNewMission();
	}

	/// <summary>
	/// When the effect ends it returns to the tab and blocks the one rebuild that would reset the
	/// plates.
	/// </summary>
	private void ST_EffectNewMission()
	{
		if( _onClickScreen)
		{
			ProcSkipToNewMissionList();
			_stateMachine.SetNextStateImmediate(_oldState);
			return;
		}

		if( _activeScrollViewMission.IsEndEffectNewMission() )
		{
			_needRefreshNormalScView = false;
			_stateMachine.SetNextStateImmediate( _oldState );
			return;
		}
	}

	/// <summary>
	/// Scrolls to the tween target, finishes every slide-in at once and blocks the next normal-list
	/// rebuild.
	/// </summary>
	void ProcSkipToNewMissionList()
	{
		_activeScrollViewMission.MoveTo( new Vector3( _activeScrollViewMission._localPosition.x, _twNumForAutoScroll.to, 0f) );
		foreach(int idx in _newMissionElemIdx)
		{
			_activeScrollViewMission.SlideinElemImmidiately( idx);
		}

		_needRefreshNormalScView = false;
	}

	/// <summary>
	/// The stored tab is read again in Awake the next time the panel is created.
	/// </summary>
	private void ST_Close_Enter()
	{
		ResetFlg();
		DataManager.localMap._selectedMissionTab = (TabType)_selectedTabIdx;
	}

	//---------------------------------------------


	private void SelectTab(int idx)
	{
		_spriteBg.spriteName = s_bgNameArr[idx];
		for(int i=0;i<_btnArr.Length;i++)
		{
			MapMissionTab setting = _btnArr[i];
			setting.SetSelected(i == idx);
		}
	}

	/// <summary>
	/// Only records the click; ProcTab in the next list-state update checks and acts on it.
	/// </summary>
	private void OnClickTab(int idx)
	{
		_onClickTab = true;
		_selectedTabIdx = (TabType)idx;
	}

	private void OnClickClose()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickClose = true;
	}

	public void OnClickScreenBtn()
	{
		_onClickScreen = true;
	}

	/// <summary>
	/// The index comes from the view active at click time and is what the claim animations use.
	/// </summary>
	private void OnClickMissionElem(int missionID)
	{
		_onClickElem = true;
		_selectedMissionID = missionID;

		_selectedElemIdx.Clear();
		_selectedElemIdx.Add( _activeScrollViewMission.GetIndexByMissionID(missionID));
	}

	private void OnClickMissionGO(int missionID)
	{
		_onClickGO = true;
		_selectedMissionID = missionID;
	}

	/// <summary>
	/// When presentCnt is 175 or more, a confirmation dialog appears first and the claim flag is
	/// set only if the player answers OK.
	/// </summary>
	public void OnClickAllReward()
	{
		// HUD音出力
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        // プレゼントボックスに空きがあるか
        var presentCount = DataManager.user.player.presentCnt;
        if (presentCount >= 175)
        {
            InfoWindow.Show(
            (bool ret) =>
            {
                if (ret == true)
                {
                    _onClickAllReward = true;
                }
            }
            , PanelCommonDialog.TitleType.None, null, "プレゼントボックス内のアイテム数が\n上限に近づいています。\n[FF0000]上限を超えると古いものから削除されます。[-]\n報酬を受け取りますか？", "OK", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
            );
        }
        else
        {
			_onClickAllReward = true;
		}
	}

	private void OnClickTabDaily()
	{
		// HUD音出力
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		
		OnClickTab((int)TabType.DailyMission);
	}

	private void OnClickTabNormal()
	{
		// HUD音出力
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		OnClickTab((int)TabType.NormalMission);
	}
	
	private void OnClickTabSpecial()
	{
		// HUD音出力
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		OnClickTab((int)TabType.SpecialMission);
	}

	/// <summary>
	/// Finished missions come first, then earlier end_time, then lower mission_id. Example: two
	/// unfinished missions with equal end_time and IDs 7 and 3 sort 3 first.
	/// </summary>
	private static int CompareMission( GameMissionInfo a, GameMissionInfo b)
	{
		if( a.IsFinish() && !b.IsFinish())
		{
			return -1;
		}
		else if( !a.IsFinish() && b.IsFinish() )
		{
			return 1;
		}

		var num = a.end_time.CompareTo(b.end_time);
		if( num != 0)
		{
			return num;
		}

		return a.mission_id.CompareTo(b.mission_id);
	}

	private void EnableAllRewardBtn( bool flag)
	{
		_allRewardBtn.isEnabled = flag;
	}

	/// <summary>
	/// Clears and rebuilds all lists, leaving them empty when mission data is missing. Claimed
	/// missions are skipped. Daily missions appear only inside their time window, normal missions
	/// always, and finished special missions always, otherwise only inside their window. Every
	/// finished mission that is listed also goes into its tab's cleared IDs.
	/// </summary>
	private void RefreshMissionData()
	{
		_dailyClearIds.Clear();
		_normalClearIds.Clear();
		_specialClearIds.Clear();
		
		_dailyMissionInfoList.Clear();
		_normalMissionInfoList.Clear();
		_specialMissionInfoList.Clear();

		daMission dataMission = DataManager.mission;
		if( dataMission == null)
		{
			return;
		}
		
		var gameMissionInfo = dataMission._gaMissionInfoList;
		if( gameMissionInfo == null )
		{
			return;
		}

		// Time windows are inclusive at both start_time and end_time.
		int server_time = DataManager.getServerTime();

		foreach( var info in gameMissionInfo)
		{
			if( info.IsGotReward())
			{
				continue;
			}
			//受取済みは排除する

			MstMissionInfo missionInfo = dataMission.FindDataByMstID(info.mission_id);
			if( missionInfo.IsDailyMission())
			{
				if(info.start_time <= server_time && server_time <= info.end_time)
				{
					_dailyMissionInfoList.Add( info);
					
					if(info.IsFinish())
					{
						_dailyClearIds.Add( info.mission_id);
					}
				}
			}
			else if( missionInfo.IsNormalMission())
			{
				_normalMissionInfoList.Add( info);
				
				if(info.IsFinish())
				{
					_normalClearIds.Add( info.mission_id);
				}
			}
			else if ( missionInfo.IsSpecialMission())
			{
				if( info.IsFinish())
				{
					_specialMissionInfoList.Add( info);
					_specialClearIds.Add( info.mission_id);
				} 
				else if( info.start_time <= server_time && server_time <= info.end_time)
				{
					_specialMissionInfoList.Add( info);
				}
			}
		}

		// Reached only when data exists; the special tab is enabled only if at least one special
		// mission is listed.
		MapMissionTab tab = _btnArr[(int)TabType.SpecialMission];
		tab.EnableTab( _specialMissionInfoList.Count >= 1 );
	}

	//--------------

	private void Reset()
	{
		_goCompLabel = WidgetUtil.FindChildGameObject(cachedGameObject, "CompLabel");
		_goSpecialCompLabel = WidgetUtil.FindChildGameObject(cachedGameObject, "SpecialCompLabel");
		_goScreenBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "PanelScreenBtn");

		_twNumForAutoScroll = WidgetUtil.GetComponentWarn<NGUITweenNumeric>(this);

		GameObject closeGo = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_btn_close");
		RegisterEventTrigger.SetClick(closeGo, new EventDelegate(OnClickClose));
		
		_scrollViewMissionNormal = WidgetUtil.FindChildByPath<MapMissionDetailScrollView>(	cachedTransform, "null_normalMission");
		_scrollViewMissionDaily = WidgetUtil.FindChildByPath<MapMissionDetailScrollView>(	cachedTransform, "null_dailyMission");
		
		_scrollViewMissionSpecial = WidgetUtil.FindChildByPath<MapMissionDetailScrollView>(	cachedTransform, "null_specialMission");

		_spriteBg = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "PanelBg/Sprite_infobg");

		// Filled in TabType order so _btnArr[(int)TabType] finds the right tab.
		_btnArr = new MapMissionTab[3];
		MapMissionTab ms0 = WidgetUtil.FindChildByPath<MapMissionTab>(cachedTransform, "PanelBg/null_tab/tabDailyMission");
		_btnArr[0] = ms0;
		RegisterEventTrigger.ClearAndSetClick( ms0.gameObject, new EventDelegate(OnClickTabDaily));
		
		MapMissionTab ms1 = WidgetUtil.FindChildByPath<MapMissionTab>(cachedTransform, "PanelBg/null_tab/tabNormalMission");
		_btnArr[1] = ms1;
		RegisterEventTrigger.ClearAndSetClick( ms1.gameObject, new EventDelegate(OnClickTabNormal));
		
		MapMissionTab ms2 = WidgetUtil.FindChildByPath<MapMissionTab>(cachedTransform, "PanelBg/null_tab/tabSpecialMission");
		_btnArr[2] = ms2;
		RegisterEventTrigger.ClearAndSetClick( ms2.gameObject, new EventDelegate(OnClickTabSpecial));

		//-----------

		_allRewardBtn = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive>(cachedTransform, "PanelBg/null_tab/btnGetAll");
	}

}
