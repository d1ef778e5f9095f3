/*
 * Lists the user's available events and the chain collabo or chain event stories now running, in
 * one sorted scroll view. A state machine drives the screen, and UpdateOutside advances it. Enter
 * switches to Init, which fetches the event list from the server when needed, rebuilds the list,
 * then moves to Idle. In Idle, selecting an element that is still running leads to ToEvent, which
 * the owner checks through IsClickedEventElem. An element that has ended shows a dialog and then
 * runs Init again. The schedule button opens a web dialog. Exit and OnDestroy save the selected
 * event type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SeqSubTDEvent : BaseObject
{
	/// <summary>
	/// Set by Idle when an element is selected. The owner reads it once IsClickedEventElem is true.
	/// </summary>
	public DispTDEventInfo _selectedEventInfo { get; private set; }
	List<DispTDEventInfo> _diInfoList = new List<DispTDEventInfo>();
	[SerializeField]
	ScrollViewWithAutoScroll _autoScrollCtr;
	[SerializeField]
	TDEventScrollView _eventScrollView;
	[SerializeField]
	UIPanel _panelArrow;

	[SerializeField]
	BoxCollider[] _colArrowArr;

	[SerializeField]
	UIPanel _panelNoEvent;

	[SerializeField]
	GameObject[] _goChildren;
	PanelWebDialog _webDialog;
	/// <summary>
	/// Set to nonzero once Idle has handled a selection, so later Idle ticks ignore input until
	/// ResetFlg clears it.
	/// </summary>
	int _substate;
	bool _onDoneWebview;
	bool _onClickWebview;
	enum State
	{
		None,
		Init,
		Idle,
		ToEvent,
		Webview,
		ConfirmTimeover,
	}

	StateMachine<State> _statemachine;
	bool _inited = false;

	public bool IsClickedEventElem()
	{
		return _statemachine.CurrentState == State.ToEvent;
	}

	public bool IsReady()
	{
		return _statemachine.CurrentState == State.Idle;
	}

	public IEnumerator CoInit()
	{
		// When the user data reports the list as stale, it is fetched first and the view is
		// rebuilt. Otherwise the view is built only on the first call.
		bool bNeedGet = DataManager.user.IsNeedUpdateAvailableEventList();
		if (bNeedGet)
		{
			yield return StartCoroutine(CoHttp());
		}

		if (!_inited || bNeedGet)
		{
			_inited = true;
			CreateEventScrollView();
		}
	}

	private IEnumerator CoHttp()
	{
		bool bDone = false;

		DataManager.accessor.GetAvailableEvent(
			(DP_RESULT result) =>
			{
				if (this == null)
				{
					// 通信終了前にこの要素を含むフレームワークが破棄された
					return;
				}
				if (result == DP_RESULT.OK)
				{
					bDone = true;
				}
				else
				{
					string message = Message.Get(Message.Error.Unknown);
					// When the request fails, closing the error window also ends the wait. CoInit
					// then rebuilds from the event list already held.
					SystemWindow.SetErrorWindow((bool bRes) => { bDone = true; }, message);
				}
			}
		);

		// Checks the flag once per frame until the request callback or the error window sets it.
		while (bDone == false)
		{
			yield return null;
		}
	}

	public void Visible(bool b)
	{
		if (_goChildren != null)
		{
			for (int i = 0; i < _goChildren.Length; ++i)
			{
				GameObject go = _goChildren[i];
				if (go != null)
				{
					go.SetActive(b);
				}
			}
		}
	}

	public void Enter()
	{
		Visible(true);
		_statemachine.SetNextState(State.Init);
		// On the first Enter this count is still zero. CreateEventScrollView sets the counter
		// again after the list is built.
		TimeDriveCommonInterface.ActivateAndInitScrollCounter(_autoScrollCtr.GetSelectedIdx(), _diInfoList.Count);

		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;
		_autoScrollCtr._eventCenterCallback += TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	public void Exit()
	{
		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;

		SaveLastSelectedEventType();
		Visible(false);
		// Also closes any web dialog left open when the screen is left.
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	void SaveLastSelectedEventType()
	{
		int selectedIdx = this._autoScrollCtr.GetSelectedIdx();
		// The bounds check covers an empty list and the case where nothing has been built before
		// Exit or OnDestroy.
		if (0 <= selectedIdx && selectedIdx < _diInfoList.Count)
		{
			var di = _diInfoList[selectedIdx];
			DataManager.localMap.SetTimeDriveEventMode(di._evType);
		}
	}

	void VisibleAndEnableArrow(bool b)
	{
		if (_panelArrow != null)
		{
			_panelArrow.enabled = b;
		}

		if (_colArrowArr != null)
		{
			foreach (BoxCollider col in _colArrowArr)
			{
				if (col == null)
				{
					continue;
				}

				col.enabled = b;
			}
		}
	}

	void Awake()
	{
		this._statemachine = new StateMachine<State>(State.None, "SeqSubTDEvent");
		// Init and ConfirmTimeover register only an enter handler. The coroutine or the dialog
		// callback moves them to the next state.
		this._statemachine.Add(State.Init, ST_Init_Enter, null, null);
		this._statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, null);
		this._statemachine.Add(State.Webview, ST_Webview_Enter, ST_Webview, ST_Webview_Exit);
		this._statemachine.Add(State.ConfirmTimeover, ST_ConfirmTimeover_Enter, null, null);
		VisibleAndEnableArrow(false);
	}

	void OnDestroy()
	{
		SaveLastSelectedEventType();
	}

	public void UpdateOutside()
	{
		_statemachine.Update();
	}

	void ResetFlg()
	{
		_substate = 0;
		_onDoneWebview = false;
		_onClickWebview = false;
	}

	void ST_Init_Enter()
	{
		ResetFlg();
		StartCoroutine(CoInitInside());
	}

	private IEnumerator CoInitInside()
	{
		yield return StartCoroutine(CoInit());
		_statemachine.SetNextState(State.Idle);
	}
	
	void CreateEventScrollView()
	{
		TimeDriveCommonInterface.RefreshEventCount();
		AvailableEventInfo[] eventInfos = DataManager.user.eventList;
		_diInfoList.Clear();
		int now = DataManager.getServerTime();
		if (eventInfos != null)
		{
			for (int i = 0; i < eventInfos.Length; ++i)
			{
				AvailableEventInfo info = eventInfos[i];
				// Skips events that are not running at the current server time, and events whose
				// type is None.
				if (!info.IsHolding(now) || info.type == AvailableEventInfo.Type.None)
				{
					continue;
				}

				DispTDEventInfo di = new DispTDEventInfo();
				// A direct numeric cast, so each value of AvailableEventInfo.Type maps to the
				// EventType with the same number.
				di._evType = (DispTDEventInfo.EventType)info.type;
				di._banner = info.banner;
				di._start = info.start;
				di._end = info.end;
				di._uniqueKey = info.id;
				di._raidCondition = GetRaidConditionStr(info);
				di._questType = QuestType.None;
				di._chainStoryCategory = MstChainStoryInfo.Category.None;
				// GreatBattle gets 1. Other server events get 100 plus their position, so the
				// third one (i = 2) gets 102. Sorting therefore puts GreatBattle first, then chain
				// stories, then the remaining events in server order.
				di._priority = (di._evType == DispTDEventInfo.EventType.GreatBattle) ? 1 : (100 + i);
				_diInfoList.Add(di);
			}
		}


		var chainStory = DataManager.chainStory;
		var mgrEp = DataManager.episode;
		MstChainStoryInfo[] chainStoryInfos = DataManager.chainStory.chainstoryinfo;
		foreach (MstChainStoryInfo info in chainStoryInfos)
		{
			if (info == null)
			{
				continue;
			}
			if ((info.type != QuestType.ChainCollabo) && (info.type != QuestType.ChainEvent))
			{
				continue;
			}
			if (!info.IsHolding())
			{
				continue;
			}

			DispTDEventInfo di = new DispTDEventInfo();
			di._evType = DispTDEventInfo.EventType.ChainStory;
			di._banner = TextureManager.GetChainStoryBannerFileName(info.story_id);
			di._start = info.start;
			di._end = info.CalcEndTimeStampForDisplay(DataManager.getServerTime());
			di._uniqueKey = info.story_id;
			di._questType = info.type;
			di._chainStoryCategory = info.category;

			int clearcnt = chainStory.FindClearCnt(info.story_id);
			EpisodeInfo epinfo = mgrEp.FindChainStoryEpisodeInfo(info.story_id, info.type);
			if (epinfo != null)
			{
				if (epinfo.quest != null)
				{
					// Cleared means the clear count has reached the number of quests: 5 quests
					// with a clear count of 5 is cleared. The flag keeps its default when the
					// episode or its quests are missing.
					di._isCleared = (clearcnt >= epinfo.quest.Length);
				}
			}

			int priority = 4;
			// Collabo stories get 2 and event stories get 3, so collabo stories sort ahead of
			// event stories.
			if (di._questType == QuestType.ChainCollabo)
			{
				priority = 2;
			}
			else if (di._questType == QuestType.ChainEvent)
			{
				priority = 3;
			}
			di._priority = priority;
			_diInfoList.Add(di);
		}

		_diInfoList.Sort(CompareDispTDEventInfo);

		_eventScrollView.Refresh(_diInfoList);
		if (_panelNoEvent != null)
		{
			_panelNoEvent.enabled = (_diInfoList.Count == 0);
		}

		bool isCenterFound = _diInfoList.Count >= 2;
		VisibleAndEnableArrow(isCenterFound);

		LocalDataMap map = DataManager.localMap;
		DispTDEventInfo.EventType defaultEventType = map._tdEventDefaultEvent;
		// The stored type decides whether the chain story ID or the event ID is compared. The
		// match checks both type and key, because keys from the two sources can be equal.
		int defaultID = (defaultEventType == DispTDEventInfo.EventType.ChainStory) ? map._selectedChainStoryID : map._selectedEventID;
		int selectedIndex = _diInfoList.FindIndex((p) =>
		{
			return p._evType == defaultEventType && p._uniqueKey == defaultID;
		});
		if (selectedIndex == -1)
		{
			selectedIndex = 0;
		}
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.ForceSelect(selectedIndex);
		}

		TimeDriveCommonInterface.ActivateAndInitScrollCounter(_autoScrollCtr.GetSelectedIdx(), _diInfoList.Count);
		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;
		_autoScrollCtr._eventCenterCallback += TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	// 並べ替え
	int CompareDispTDEventInfo(DispTDEventInfo a, DispTDEventInfo b)
	{
		// 表示優先順位で並べ替える
		if (a._priority != b._priority)
		{
			// Entries are ordered by priority, then by chain story category, then by unique key.
			// Two chain events with priority 3 and the same category are placed in order of story
			// ID.
			return a._priority.CompareTo(b._priority);
		}

		// クエストカテゴリ（メインストリーム、他）で並べ替える
		if (a._chainStoryCategory != b._chainStoryCategory)
		{
			return ((int)a._chainStoryCategory).CompareTo((int)b._chainStoryCategory);
		}

		// 最後にストーリーIDで並べ替える
		return a._uniqueKey.CompareTo(b._uniqueKey);
	}

	string GetRaidConditionStr(AvailableEventInfo info)
	{
		// Only raid events have a condition, returned when the raid setting for the event has an
		// uncleared one.
		if ((info.type != AvailableEventInfo.Type.Raid))
		{
			return null;
		}

		RaidSettingSimple raidInfo = DataManager.raid.FindRaidSettingSimple(info.id);
		if (raidInfo == null)
		{
			return null;
		}

		if (raidInfo.condition_data == null)
		{
			return null;
		}

		bool isClearCondition = MapUtil.CheckClearedRaidCondition(info.id);
		if (isClearCondition)
		{
			return null;
		}

		int episodeId = raidInfo.condition_data.quest_id;
		daEpisode mgrEp = DataManager.episode;
		EpisodeDesc epdesc = mgrEp.getEpisodeDesc(episodeId);
		if (epdesc == null)
		{
			return null;
		}
		EpisodeInfo epinfo = mgrEp.getMainEpisodeInfo(epdesc.index);
		// Removes literal backslash-n sequences from the episode name, then combines the name and
		// the story number into the condition message.
		string exStoryName = epinfo.name.Replace("\\n", string.Empty);
		return string.Format("{0}{1}話クリアで開放！", exStoryName, epdesc._story);
	}

	void ST_Idle_Enter()
	{
		ResetFlg();
	}

	void ST_Idle()
	{
		if (_substate != 0)
		{
			return;
		}

		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.UpdateOutside();
			if (_autoScrollCtr.IsSelected())
			{
				int selectedIdx = _autoScrollCtr.GetSelectedIdx();
				_selectedEventInfo = _diInfoList[selectedIdx];

				// Marks this selection as handled before the state changes, so a later Idle tick
				// does not act on it again.
				++_substate;
				if (_selectedEventInfo.IsHolding())
				{
					_statemachine.SetNextStateImmediate(State.ToEvent);
				}
				else
				{
					_statemachine.SetNextStateImmediate(State.ConfirmTimeover);
				}
				return;
			}
		}

		// The web view request is checked only when no element was selected on this tick.
		if (_onClickWebview)
		{
			_statemachine.SetNextStateImmediate(State.Webview);
			return;
		}
	}

	void ST_Webview_Enter()
	{
		ResetFlg();
		// Touch on the user info panel stays off while the web dialog is open. Leaving the Webview
		// state turns it back on and destroys the dialog.
		MapCommonInterface._panelUserInfo.SetTouchEnable(false);
		_webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title = "INFORMATION";
		_webDialog._url = DataManager.accessor.getWebURL(WebConstants.URL.EventSchedule);
		_webDialog._doneCallback = () =>
		{
			_onDoneWebview = true;
		};
		_webDialog.CreateAndBringin();
	}

	void ST_Webview_Exit()
	{
		MapCommonInterface._panelUserInfo.SetTouchEnable(true);
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	void ST_Webview()
	{
		_webDialog.UpdateOutside();

		if (_onDoneWebview)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	void ST_ConfirmTimeover_Enter()
	{
		ResetFlg();
		InfoWindow.Show(
			(bool ret) =>
			{
				// Clearing _inited and the controller's flags makes Init rebuild the list from
				// fresh data, which drops the ended event.
				_inited = false;
				_autoScrollCtr.ResetFlg();
				_statemachine.SetNextState(State.Init);
			},
			PanelCommonDialog.TitleType.None,
			null,
			"このイベントは終了してしまいました。",
			"OK");
	}

	void OnClickWebView()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		// Idle reads this flag on a later tick and opens the web dialog.
		_onClickWebview = true;
	}
	#region EDITOR
	void Reset()
	{
		_eventScrollView = WidgetUtil.FindChildByPath<TDEventScrollView>(this.cachedTransform, "Panel_EventScrollView");
		_autoScrollCtr = WidgetUtil.FindChildByPath<ScrollViewWithAutoScroll>(this.cachedTransform, "Panel_EventScrollView");
		_panelArrow = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "Ancher_EventArrow/Panel_EventOther");
		_colArrowArr = _panelArrow.cachedGameObject.GetComponentsInChildren<BoxCollider>(true);
		_panelNoEvent = WidgetUtil.FindChildByPath<UIPanel>(this.cachedTransform, "Panel_NoEvent");

		_goChildren = new GameObject[4]
		{
			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Panel_EventScrollView"),
			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Panel_EventOther"),
			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Panel_NoEvent"),

			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Panel_btnEventSchedule"),
		};
		GameObject goBtnToWeb = WidgetUtil.FindChildGameObject(this.cachedGameObject, "btnEventSchedule");
		// The editor reset also links the schedule button's click to OnClickWebView.
		RegisterEventTrigger.ClearAndSetClick(goBtnToWeb, new EventDelegate(OnClickWebView));
	}
	#endregion EDITOR
}
