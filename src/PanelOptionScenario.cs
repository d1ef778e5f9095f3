/*
 * Drives the scenario-replay option panel as a frame-driven state machine. It starts with an
 * optional user-progress fetch, then shows a category list. The chosen category opens a story view
 * listing episodes with their progress, and a picked quest fetches its drama data and replays it.
 * When the replay ends, or the fetch fails, control returns to the view that started it. The
 * caller makes the panel with Create, starts it with Bringin, calls UpdateOutside every frame and
 * polls IsEnd. UI callbacks only set click flags and selected ids, which the per-frame state
 * handlers then read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelOptionScenario : PanelOptionBase
{
	public const string kAnimIn = "OptionScenarioCategoryList_IN";

	public const string kAnimOut = "OptionScenarioCategoryList_OUT";

	public const string kAnimPanelIn = "OptionScenario_IN";

	/// <summary>
	/// Same literal that GetQuestTitleStr returns for quests still hidden from the player.
	/// </summary>
	private const string kUnknownStr = "？？？";

	[SerializeField]
	private OptionScenarioTopCategoryList _categoryList;

	/// <summary>
	/// Set by Bringin and cleared on first use, so the progress request is sent at most once per
	/// Bringin call.
	/// </summary>
	private bool _needHttpUserProgress;

	/// <summary>
	/// Quest id from the last story-element click; it is read when the drama data is fetched and
	/// when the replay starts.
	/// </summary>
	private int _selectedQuestID;

	/// <summary>
	/// Index into s_topCategoryInfoArr from the last category click.
	/// </summary>
	private int _selectedIndex;

	/// <summary>
	/// Click flags are set by UI callbacks and cleared by ResetFlg at every state entry, so a click
	/// that caused one transition is not acted on again in the next state.
	/// </summary>
	private bool _onClickCancel;

	private bool _onClickSelect;

	private StateMachine<State> _stateMachine;

	private OptionScenarioViewMain _mainStoryView;

	/// <summary>
	/// One view object is shared by every category except Main, so only one of these lists exists
	/// at a time.
	/// </summary>
	private OptionScenarioViewEvent _eventStoryView;

	/// <summary>
	/// The idle state to go back to after a drama replay or a failed drama fetch.
	/// </summary>
	private State _stateBeforeHttpDrama;

	private List<daDrama> _mstDramaList;

	private DP_RESULT _resultCode;

	/// <summary>
	/// Replay sequence reused across selections; it gets a new quest id and drama list on each
	/// entry to Drama.
	/// </summary>
	private SeqSubDramaReplay _seqsubDramaReplay = new SeqSubDramaReplay();

	private const string kResPath = "2D_WC/Prefab/Option/Scenario/PanelOptionScenario";

	/// <summary>
	/// Row order here is the order shown in the category list, and _selectedIndex indexes it. Rows
	/// with enable false, or with QuestType.None, are always shown disabled by CheckQuestEnabled.
	/// </summary>
	private static readonly TopCategoryInfo[] s_topCategoryInfoArr = new TopCategoryInfo[]
	{
		new TopCategoryInfo("メイン", true, State.MainIdle, QuestType.Main, "opt_gui_btn_00_00_01"),
		new TopCategoryInfo("チェイン", true, State.ChainIdle, QuestType.Chain, "opt_gui_btn_00_00_04"),
		new TopCategoryInfo("？？？", false, State.GreatIdle, QuestType.None, "opt_gui_btn_00_00_03"),
		new TopCategoryInfo("？？？", false, State.GreatIdle, QuestType.None, "opt_gui_btn_00_00_03"),
		new TopCategoryInfo("大決戦", true, State.GreatIdle, QuestType.GreatBattle, "opt_gui_btn_00_00_06"),
		new TopCategoryInfo("CITYイベント", true, State.LimitedIdle, QuestType.Limited, "opt_gui_btn_00_00_10"),
		new TopCategoryInfo("コラボ", true, State.ChainCollaboIdle, QuestType.ChainCollabo, "opt_gui_btn_00_00_07"),
		new TopCategoryInfo("イベント", true, State.ChainEventIdle, QuestType.ChainEvent, "opt_gui_btn_00_00_09")
	};

	/// <summary>
	/// Loads the panel prefab and adds it as a child of goParent; Unity then runs Awake, which
	/// builds the state machine before Bringin can be called.
	/// </summary>
	public static PanelOptionScenario Create(GameObject goParent)
	{
		UnityEngine.Object original = WidgetUtil.ResLoad("2D_WC/Prefab/Option/Scenario/PanelOptionScenario");
		GameObject gameObject = NGUITools.AddChild(goParent, original as GameObject);
		return gameObject.GetComponent<PanelOptionScenario>();
	}

	/// <summary>
	/// Starts the flow. Passing true makes the HttpUserProgress state request played progress
	/// before the categories appear.
	/// </summary>
	public void Bringin(bool needHttpUserProgress)
	{
		_needHttpUserProgress = needHttpUserProgress;
		_stateMachine.SetNextState(State.HttpUserProgress);
	}

	/// <summary>
	/// True once the user has left the category list by cancel or Android back; header and footer
	/// are already restored by then.
	/// </summary>
	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	/// <summary>
	/// Hides or shows both story views, the common exit control and the background together; the
	/// drama replay calls this around playback.
	/// </summary>
	private void VisibleUIAll(bool b)
	{
		if (_mainStoryView != null)
		{
			_mainStoryView.cachedGameObject.SetActive(b);
		}
		if (_eventStoryView != null)
		{
			_eventStoryView.cachedGameObject.SetActive(b);
		}
		OptionCommonInterface.instance.GetOptionCmnExit().enabled = b;
		if (b)
		{
			OptionCommonInterface.instance.GetBgCtr().Show();
		}
		else
		{
			OptionCommonInterface.instance.GetBgCtr().Hide();
		}
	}

	/// <summary>
	/// Registers every state with its enter, update and exit handlers, then fills the category
	/// list. Enabled flags are worked out once here from server time, so a category that opens
	/// while the panel stays alive is not refreshed.
	/// </summary>
	private void Awake()
	{
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.HttpUserProgress, ST_HttpUserProgress_Enter);
		_stateMachine.Add(State.TopCategory, ST_TopCategory_Enter, ST_TopCategory, ST_TopCategory_Exit);
		_stateMachine.Add(State.MainIdle, ST_MainIdle_Enter, ST_MainIdle);
		_stateMachine.Add(State.ChainIdle, ST_ChainIdle_Enter, ST_ChainIdle);
		_stateMachine.Add(State.GreatIdle, ST_GreatIdle_Enter, ST_GreatIdle);
		_stateMachine.Add(State.LimitedIdle, ST_LimitedIdle_Enter, ST_LimitedIdle);
		_stateMachine.Add(State.ChainCollaboIdle, ST_ChainCollaboIdle_Enter, ST_ChainCollaboIdle);
		_stateMachine.Add(State.ChainEventIdle, ST_ChainEventIdle_Enter, ST_ChainEventIdle);
		_stateMachine.Add(State.HttpGetDramaData, ST_HttpGetDramaData_Enter);
		_stateMachine.Add(State.GetDramaFail, ST_GetDramaFail_Enter);
		_stateMachine.Add(State.Drama, ST_Drama_Enter, ST_Drama, ST_Drama_Exit);
		_stateMachine.Add(State.End, ST_End_Enter);
		// The list's callbacks only set flags; ST_TopCategory acts on them on the next update.
		OptionScenarioTopCategoryList.InitDesc initDesc = new OptionScenarioTopCategoryList.InitDesc();
		initDesc._onClickElem = OnClickTopCategoryElem;
		initDesc._onClickScreen = OnClickTopCategoryExit;
		_categoryList.Init(initDesc);
		int num = s_topCategoryInfoArr.Length;
		OptionScenarioTopCategoryList.ElemInfo[] array = new OptionScenarioTopCategoryList.ElemInfo[num];
		for (int i = 0; i < num; i++)
		{
			TopCategoryInfo topCategoryInfo = s_topCategoryInfoArr[i];
			OptionScenarioTopCategoryList.ElemInfo elemInfo = new OptionScenarioTopCategoryList.ElemInfo();
			elemInfo._spriteName = topCategoryInfo._spriteName;
			elemInfo._content = topCategoryInfo._contentName;
			// For example, the GreatBattle row is enabled only if some great-battle setting has a
			// start at or before the current server time.
			elemInfo._enable = CheckQuestEnabled(topCategoryInfo._questType, topCategoryInfo._enable);
			array[i] = elemInfo;
		}
		_categoryList.Refresh(array);
	}

	/// <summary>
	/// Decides whether a category can be chosen. A false enable flag or QuestType.None gives false.
	/// Main, Chain and every other type not listed fall to the default case and give true. The
	/// remaining types need at least one entry that has already started by server time.
	/// </summary>
	private bool CheckQuestEnabled(QuestType questType, bool enable)
	{
		if (!enable)
		{
			return false;
		}
		bool result = false;
		int serverTime = DataManager.getServerTime();
		switch (questType)
		{
		case QuestType.GreatBattle:
		{
			GreatBattle.MasterData.Setting[] greatbattleSetting = DataManager.greatBattle.greatbattleSetting;
			if (greatbattleSetting != null)
			{
				for (int i = 0; i < greatbattleSetting.Length; i++)
				{
					GreatBattle.MasterData.Setting setting = greatbattleSetting[i];
					if (setting != null && serverTime >= setting.start)
					{
						result = true;
						break;
					}
				}
			}
			break;
		}
		case QuestType.Limited:
		{
			List<EpisodeList> episodeListArr = DataManager.episode.getEpisodeListArr(questType);
			if (episodeListArr != null)
			{
				foreach (EpisodeList item in episodeListArr)
				{
					EpisodeInfo[] episode = item.episode;
					// Only the first episode of each list is checked, and its start comes from the
					// digest of its first quest.
					EpisodeInfo episodeInfo = episode[0];
					if (episodeInfo != null)
					{
						int num = CalcLimitedEventStartDate(episodeInfo);
						if (serverTime >= num)
						{
							result = true;
							break;
						}
					}
				}
			}
			break;
		}
		// Both chain types scan the same master table and are told apart by the type field.
		case QuestType.ChainCollabo:
		case QuestType.ChainEvent:
		{
			MstChainStoryInfo[] chainstoryinfo = DataManager.chainStory.chainstoryinfo;
			foreach (MstChainStoryInfo mstChainStoryInfo in chainstoryinfo)
			{
				if (mstChainStoryInfo.type == questType && serverTime >= mstChainStoryInfo.start)
				{
					result = true;
					break;
				}
			}
			break;
		}
		default:
			result = true;
			break;
		case QuestType.None:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Must be called every frame by the owner; all state handlers run from here.
	/// </summary>
	public void UpdateOutside()
	{
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		_onClickSelect = false;
		_onClickCancel = false;
	}

	/// <summary>
	/// With the flag set, the state waits for the progress callback. Without it, the state goes
	/// straight to the category list in the same step.
	/// </summary>
	private void ST_HttpUserProgress_Enter()
	{
		ResetFlg();
		if (_needHttpUserProgress)
		{
			_needHttpUserProgress = false;
			DataManager.accessor.getUserPlayedProgress(delegate
			{
				// Unity's overloaded == makes a destroyed panel compare equal to null, so a late
				// response after the panel is gone does nothing.
				if (!(this == null))
				{
					_stateMachine.SetNextState(State.TopCategory);
				}
			});
		}
		else
		{
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
	}

	/// <summary>
	/// Shows the category list with header and footer and fades out the effect buttons.
	/// ST_TopCategory hides header and footer again once a category is picked.
	/// </summary>
	private void ST_TopCategory_Enter()
	{
		ResetFlg();
		_categoryList.Bringin();
		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.GetHeader().gameObject.SetActive(true);
		instance.GetFooter().gameObject.SetActive(true);
		instance.GetEffectBtnsFader().FadeoutAll();
	}

	private void ST_TopCategory_Exit()
	{
		_categoryList.Dismiss();
	}

	/// <summary>
	/// Android back is checked first and its flag is cleared so the same press is not seen again.
	/// Back and cancel both end the panel, while a selection hides the shared chrome and enters the
	/// idle state linked to the chosen row.
	/// </summary>
	private void ST_TopCategory()
	{
		if (SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickCancel)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickSelect)
		{
			OptionCommonInterface instance = OptionCommonInterface.instance;
			instance.GetHeader().gameObject.SetActive(false);
			instance.GetFooter().gameObject.SetActive(false);
			instance.GetEffectBtnsFader().PlayAnimExitBtn(OptionEffectBtnsFader.ExitState.One);
			State state = s_topCategoryInfoArr[_selectedIndex]._state;
			_stateMachine.SetNextStateImmediate(state);
		}
	}

	/// <summary>
	/// The main view is built only once and kept while returning from a drama; Bringin runs on
	/// every entry, including each return from replay.
	/// </summary>
	private void ST_MainIdle_Enter()
	{
		ResetFlg();
		if (_mainStoryView == null)
		{
			_mainStoryView = WidgetUtil.Create<OptionScenarioViewMain>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewMain", cachedGameObject);
			_mainStoryView.Init(OnClickStoryElem);
		}
		_mainStoryView.Bringin(true);
	}

	/// <summary>
	/// The same pattern is used by every idle state. Exit or back destroys the view, so the next
	/// visit rebuilds it with fresh data. A story selection records this state as the return point
	/// and starts the drama fetch.
	/// </summary>
	private void ST_MainIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _mainStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.MainIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	/// <summary>
	/// The event view is filled only when it is first made. On return from a drama it still exists,
	/// so the old list is kept.
	/// </summary>
	private void ST_ChainIdle_Enter()
	{
		ResetFlg();
		if (_eventStoryView == null)
		{
			_eventStoryView = WidgetUtil.Create<OptionScenarioViewEvent>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent", cachedGameObject);
			_eventStoryView.Init(OnClickStoryElem);
			List<DispOptionScenarioEvent> eventList = CreateDispChainArr(QuestType.Chain);
			_eventStoryView.Refresh(eventList, QuestType.Chain);
		}
	}

	/// <summary>
	/// Builds banner rows for chain stories of type e that are flagged for option replay and have
	/// started. Progress is the story's clear count, and total is the quest count of its episode,
	/// left at its default when none is found.
	/// </summary>
	private List<DispOptionScenarioEvent> CreateDispChainArr(QuestType e)
	{
		List<DispOptionScenarioEvent> list = new List<DispOptionScenarioEvent>();
		int serverTime = DataManager.getServerTime();
		MstChainStoryInfo[] chainstoryinfo = DataManager.chainStory.chainstoryinfo;
		foreach (MstChainStoryInfo mstChainStoryInfo in chainstoryinfo)
		{
			if (mstChainStoryInfo != null && mstChainStoryInfo.type == e && serverTime >= mstChainStoryInfo.start && mstChainStoryInfo.use_option_scenario)
			{
				DispOptionScenarioEvent dispOptionScenarioEvent = new DispOptionScenarioEvent();
				// A story_id of 42, for example, gives the banner name chain_000042_option_top.
				dispOptionScenarioEvent._texBannerName = $"chain_{mstChainStoryInfo.story_id:D6}_option_top";
				dispOptionScenarioEvent._id = mstChainStoryInfo.story_id;
				dispOptionScenarioEvent._start = mstChainStoryInfo.start;
				dispOptionScenarioEvent._qtype = mstChainStoryInfo.type;
				dispOptionScenarioEvent._progress = DataManager.chainStory.FindClearCnt(mstChainStoryInfo.story_id);
				EpisodeInfo episodeInfo = DataManager.episode.FindChainStoryEpisodeInfo(mstChainStoryInfo.story_id, e);
				if (episodeInfo != null && episodeInfo.quest != null)
				{
					dispOptionScenarioEvent._total = episodeInfo.quest.Length;
				}
				dispOptionScenarioEvent._diQuestArr = CreateDispChainQuestArr(mstChainStoryInfo, dispOptionScenarioEvent._progress);
				list.Add(dispOptionScenarioEvent);
			}
		}
		// Sorted newest first by start, with ties broken by ascending id.
		list.Sort(CompareDiOptionScenarioEvent);
		return list;
	}

	/// <summary>
	/// Comparison for List.Sort. Starts of 100 and 200 put the 200 entry first. Equal starts put
	/// the smaller id first.
	/// </summary>
	private static int CompareDiOptionScenarioEvent(DispOptionScenarioEvent a, DispOptionScenarioEvent b)
	{
		if (b._start != a._start)
		{
			return b._start.CompareTo(a._start);
		}
		return a._id.CompareTo(b._id);
	}

	/// <summary>
	/// Builds one row per quest plus a final Complete row, or returns null when the story or its
	/// episode quest list is missing. The mode of each row comes from comparing its index with
	/// progress.
	/// </summary>
	private DispOptionScenarioQuest[] CreateDispChainQuestArr(MstChainStoryInfo mstInfo, int progress)
	{
		if (mstInfo == null)
		{
			return null;
		}
		int story_id = mstInfo.story_id;
		EpisodeInfo episodeInfo = DataManager.episode.FindChainStoryEpisodeInfo(story_id, mstInfo.type);
		int[] quest = (episodeInfo != null) ? episodeInfo.quest : null;
		if (quest == null)
		{
			return null;
		}
		DispOptionScenarioQuest[] array = new DispOptionScenarioQuest[quest.Length + 1];
		for (int i = 0; i < quest.Length; i++)
		{
			int qid = quest[i];
			DispOptionScenarioQuest dispOptionScenarioQuest = new DispOptionScenarioQuest();
			dispOptionScenarioQuest._unit = mstInfo.unit;
			dispOptionScenarioQuest._qid = qid;
			// When an opening exists, index 0 is the OP row and keeps the default story index, and
			// later rows use their own index. Quests [a,b,c] give OP,1,2 with an opening and 1,2,3
			// without one.
			if (mstInfo.DoExistOpening())
			{
				if (i == 0)
				{
					dispOptionScenarioQuest._epiType = DispOptionScenarioQuest.EpisodeType.OP;
				}
				else
				{
					dispOptionScenarioQuest._epiType = DispOptionScenarioQuest.EpisodeType.Normal;
					dispOptionScenarioQuest._storyIdx = i;
				}
			}
			else
			{
				dispOptionScenarioQuest._epiType = DispOptionScenarioQuest.EpisodeType.Normal;
				dispOptionScenarioQuest._storyIdx = i + 1;
			}
			dispOptionScenarioQuest._mode = CalcEventModeAndTitle(qid, i, progress);
			dispOptionScenarioQuest._storyTitle = GetQuestTitleStr(qid, dispOptionScenarioQuest._mode);
			array[i] = dispOptionScenarioQuest;
		}
		// The trailing row has only its mode set; the view gets one more element than there are
		// quests.
		DispOptionScenarioQuest dispOptionScenarioQuest2 = new DispOptionScenarioQuest();
		dispOptionScenarioQuest2._mode = DispOptionScenarioQuest.Mode.Complete;
		array[array.Length - 1] = dispOptionScenarioQuest2;
		return array;
	}

	private void ST_ChainIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _eventStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.ChainIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	private void ST_GreatIdle_Enter()
	{
		ResetFlg();
		if (_eventStoryView == null)
		{
			_eventStoryView = WidgetUtil.Create<OptionScenarioViewEvent>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent", cachedGameObject);
			_eventStoryView.Init(OnClickStoryElem);
			List<DispOptionScenarioEvent> eventList = CreateDispGreatBtlEventList();
			_eventStoryView.Refresh(eventList, QuestType.GreatBattle);
		}
	}

	private void ST_GreatIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _eventStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.GreatIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	/// <summary>
	/// Lists great battles that have started, with progress taken from the first uncleared quest.
	/// It returns null instead of an empty list when no settings are loaded.
	/// </summary>
	private List<DispOptionScenarioEvent> CreateDispGreatBtlEventList()
	{
		List<DispOptionScenarioEvent> list = new List<DispOptionScenarioEvent>();
		int serverTime = DataManager.getServerTime();
		GreatBattle.MasterData.Setting[] greatbattleSetting = DataManager.greatBattle.greatbattleSetting;
		if (greatbattleSetting == null)
		{
			return null;
		}
		for (int i = 0; i < greatbattleSetting.Length; i++)
		{
			GreatBattle.MasterData.Setting setting = greatbattleSetting[i];
			if (setting != null && serverTime >= setting.start)
			{
				DispOptionScenarioEvent dispOptionScenarioEvent = new DispOptionScenarioEvent();
				// A greatbattle_id of 7, for example, gives greatbattle_0007_option_top.
				dispOptionScenarioEvent._texBannerName = $"greatbattle_{setting.greatbattle_id:D4}_option_top";
				dispOptionScenarioEvent._id = setting.greatbattle_id;
				dispOptionScenarioEvent._start = setting.start;
				dispOptionScenarioEvent._qtype = QuestType.GreatBattle;
				EpisodeInfo episodeInfo = DataManager.episode.FindGreatBattleEpisodeInfo(setting.greatbattle_id);
				dispOptionScenarioEvent._progress = CalcEventProgress(episodeInfo);
				if (episodeInfo.quest != null)
				{
					dispOptionScenarioEvent._total = episodeInfo.quest.Length;
				}
				dispOptionScenarioEvent._diQuestArr = CreateDispQuestArr(episodeInfo, dispOptionScenarioEvent._progress, setting.DoExistOpening());
				list.Add(dispOptionScenarioEvent);
			}
		}
		list.Sort(CompareDiOptionScenarioEvent);
		return list;
	}

	private void ST_LimitedIdle_Enter()
	{
		ResetFlg();
		if (_eventStoryView == null)
		{
			_eventStoryView = WidgetUtil.Create<OptionScenarioViewEvent>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent", cachedGameObject);
			_eventStoryView.Init(OnClickStoryElem);
			List<DispOptionScenarioEvent> eventList = CreateDispLimitedEventList();
			_eventStoryView.Refresh(eventList, QuestType.Limited);
		}
	}

	private void ST_LimitedIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _eventStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.LimitedIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	/// <summary>
	/// Builds the Limited rows from episode lists. Each event's start and displayed date come from
	/// the digest of the first quest of its first episode, and these events never have an opening
	/// row.
	/// </summary>
	private List<DispOptionScenarioEvent> CreateDispLimitedEventList()
	{
		List<DispOptionScenarioEvent> list = new List<DispOptionScenarioEvent>();
		List<EpisodeList> episodeListArr = DataManager.episode.getEpisodeListArr(QuestType.Limited);
		int serverTime = DataManager.getServerTime();
		foreach (EpisodeList item in episodeListArr)
		{
			int id = item.id;
			EpisodeInfo[] episode = item.episode;
			EpisodeInfo episodeInfo = episode[0];
			if (episodeInfo != null)
			{
				int num = CalcLimitedEventStartDate(episodeInfo);
				if (serverTime >= num)
				{
					DispOptionScenarioEvent dispOptionScenarioEvent = new DispOptionScenarioEvent();
					dispOptionScenarioEvent._texBannerName = $"city_{id:D6}_option_top";
					dispOptionScenarioEvent._id = id;
					dispOptionScenarioEvent._start = num;
					dispOptionScenarioEvent._qtype = QuestType.Limited;
					dispOptionScenarioEvent._progress = CalcEventProgress(episodeInfo);
					if (episodeInfo.quest != null)
					{
						dispOptionScenarioEvent._total = episodeInfo.quest.Length;
					}
					dispOptionScenarioEvent._diQuestArr = CreateDispQuestArr(episodeInfo, dispOptionScenarioEvent._progress, existsOP: false);
					list.Add(dispOptionScenarioEvent);
				}
			}
		}
		list.Sort(CompareDiOptionScenarioEvent);
		return list;
	}

	private void ST_ChainCollaboIdle_Enter()
	{
		ResetFlg();
		if (_eventStoryView == null)
		{
			_eventStoryView = WidgetUtil.Create<OptionScenarioViewEvent>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent", cachedGameObject);
			_eventStoryView.Init(OnClickStoryElem);
			_eventStoryView.Refresh(CreateDispChainArr(QuestType.ChainCollabo), QuestType.ChainCollabo);
		}
	}

	private void ST_ChainCollaboIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _eventStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.ChainCollaboIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	private void ST_ChainEventIdle_Enter()
	{
		ResetFlg();
		if (_eventStoryView == null)
		{
			_eventStoryView = WidgetUtil.Create<OptionScenarioViewEvent>("2D_WC/Prefab/Option/Scenario/OptionScenarioViewEvent", cachedGameObject);
			_eventStoryView.Init(OnClickStoryElem);
			_eventStoryView.Refresh(CreateDispChainArr(QuestType.ChainEvent), QuestType.ChainEvent);
		}
	}

	private void ST_ChainEventIdle()
	{
		if (IsClickExit() || SequenceManager.IsAndroidBack(false))
		{
			SequenceManager.SetAndroidBack(false);
			ResetClickExit();
			WcUtil.SafeDestroyGameObject(ref _eventStoryView);
			_stateMachine.SetNextStateImmediate(State.TopCategory);
		}
		else if (_onClickSelect)
		{
			_stateBeforeHttpDrama = State.ChainEventIdle;
			_stateMachine.SetNextStateImmediate(State.HttpGetDramaData);
		}
	}

	/// <summary>
	/// Gives the start of the quest listed first in the episode, or 0 when there is no digest. A
	/// start of 0 counts as started for any non-negative server time.
	/// </summary>
	private int CalcLimitedEventStartDate(EpisodeInfo epiInfo)
	{
		int questId = epiInfo.quest[0];
		QuestDigest questDigest = DataManager.quest.findDigest(questId);
		return (questDigest != null) ? questDigest.start : 0;
	}

	/// <summary>
	/// Counts leading cleared quests. If cleared states are true, true, false, the result is 2; if
	/// every quest is cleared, it is the quest count.
	/// </summary>
	private int CalcEventProgress(EpisodeInfo epiInfo)
	{
		int[] quest = epiInfo.quest;
		daQuest daQuest2 = DataManager.quest;
		for (int i = 0; i < quest.Length; i++)
		{
			int questId = quest[i];
			if (!daQuest2.isCleared(questId))
			{
				return i;
			}
		}
		return quest.Length;
	}

	/// <summary>
	/// Rows before progress are Active and rows after it Deactive. The row at progress is Next if
	/// the quest has a current step of 0 or more, otherwise New. With progress 2, indices 0 and 1
	/// are Active, 2 is Next or New, and 3 is Deactive.
	/// </summary>
	private DispOptionScenarioQuest.Mode CalcEventModeAndTitle(int qid, int epiIdx, int progress)
	{
		if (progress > epiIdx)
		{
			return DispOptionScenarioQuest.Mode.Active;
		}
		if (progress == epiIdx)
		{
			QuestCurrent questCurrent = DataManager.quest.findCurrent(qid);
			if (questCurrent != null && questCurrent.stepNow >= 0)
			{
				return DispOptionScenarioQuest.Mode.Next;
			}
			return DispOptionScenarioQuest.Mode.New;
		}
		return DispOptionScenarioQuest.Mode.Deactive;
	}

	/// <summary>
	/// Any mode whose underlying value is not zero shows the digest name, or null if no digest
	/// exists. Mode value zero shows the placeholder.
	/// </summary>
	private string GetQuestTitleStr(int qid, DispOptionScenarioQuest.Mode mode)
	{
		if (mode != 0)
		{
			QuestDigest questDigest = DataManager.quest.findDigest(qid);
			return (questDigest != null) ? questDigest.name : null;
		}
		return "？？？";
	}

	private DispOptionScenarioQuest.EpisodeType GetQuestEpisodeType(bool existsOP, int epiIdx)
	{
		if (existsOP)
		{
			if (epiIdx == 0)
			{
				return DispOptionScenarioQuest.EpisodeType.OP;
			}
			return DispOptionScenarioQuest.EpisodeType.Normal;
		}
		return DispOptionScenarioQuest.EpisodeType.Normal;
	}

	/// <summary>
	/// With an opening, indices 0 and 1 both give 1, and index n gives n after that. Without one,
	/// index n gives n + 1.
	/// </summary>
	private int GetQuestStoryIdx(bool existsOP, int epiIdx)
	{
		if (existsOP)
		{
			if (epiIdx == 0)
			{
				return epiIdx + 1;
			}
			return epiIdx;
		}
		return epiIdx + 1;
	}

	/// <summary>
	/// Same row layout as CreateDispChainQuestArr, but the episode type and story index come from
	/// the two helpers above and no unit is set. epiInfo and its quest array must be non-null.
	/// </summary>
	private DispOptionScenarioQuest[] CreateDispQuestArr(EpisodeInfo epiInfo, int progress, bool existsOP)
	{
		int[] quest = epiInfo.quest;
		DispOptionScenarioQuest[] array = new DispOptionScenarioQuest[quest.Length + 1];
		for (int i = 0; i < quest.Length; i++)
		{
			int num = quest[i];
			DispOptionScenarioQuest dispOptionScenarioQuest = new DispOptionScenarioQuest();
			dispOptionScenarioQuest._qid = num;
			dispOptionScenarioQuest._epiType = GetQuestEpisodeType(existsOP, i);
			dispOptionScenarioQuest._storyIdx = GetQuestStoryIdx(existsOP, i);
			dispOptionScenarioQuest._mode = CalcEventModeAndTitle(num, i, progress);
			dispOptionScenarioQuest._storyTitle = GetQuestTitleStr(num, dispOptionScenarioQuest._mode);
			array[i] = dispOptionScenarioQuest;
		}
		DispOptionScenarioQuest dispOptionScenarioQuest2 = new DispOptionScenarioQuest();
		dispOptionScenarioQuest2._mode = DispOptionScenarioQuest.Mode.Complete;
		array[array.Length - 1] = dispOptionScenarioQuest2;
		return array;
	}

	private void ST_HttpGetDramaData_Enter()
	{
		ResetFlg();
		SendGetDramaData(_selectedQuestID);
	}

	/// <summary>
	/// The callback stores the result code for the error message. Success needs an OK result and at
	/// least one drama entry; anything else goes to GetDramaFail.
	/// </summary>
	private void SendGetDramaData(int questID)
	{
		DataManager.accessor.getDramaData(delegate(DP_RESULT res, List<daDrama> dramaList)
		{
			if (!(this == null))
			{
				_resultCode = res;
				if (res == DP_RESULT.OK && dramaList.Count > 0)
				{
					_mstDramaList = dramaList;
					_stateMachine.SetNextState(State.Drama);
				}
				else
				{
					_stateMachine.SetNextState(State.GetDramaFail);
				}
			}
		}, questID);
	}

	/// <summary>
	/// Shows an error window built from the stored result code. Dismissing it clears the global
	/// drama data and returns to the idle state that made the request.
	/// </summary>
	private void ST_GetDramaFail_Enter()
	{
		ResetFlg();
		SystemWindow.SetErrorWindow(delegate
		{
			if (!(this == null))
			{
				DataManager.drama = null;
				_stateMachine.SetNextState(_stateBeforeHttpDrama);
			}
		}, Message.GetErrorMsg(Message.Error.OptionGetDramaFail, _resultCode), "OK", null);
	}

	/// <summary>
	/// Stops menu music and hides all panel UI before the replay starts, so only the drama is
	/// visible.
	/// </summary>
	private void ST_Drama_Enter()
	{
		ResetFlg();
		Sound.BGM.Stop();
		VisibleUIAll(false);
		_seqsubDramaReplay.SetQuestID(_selectedQuestID);
		_seqsubDramaReplay.PlayDrama(_mstDramaList);
	}

	/// <summary>
	/// Undoes ST_Drama_Enter, clears the global drama data and restarts the menu BGM. It runs on
	/// the transition back to the saved idle state.
	/// </summary>
	private void ST_Drama_Exit()
	{
		DataManager.drama = null;
		DramaWindow.Hide();
		VisibleUIAll(true);
		Sound.BGM.Stop();
		Sound.BGM.Play("BGM_MENU");
	}

	/// <summary>
	/// The replay sequence is updated from this state machine's own update, not by Unity.
	/// </summary>
	private void ST_Drama()
	{
		_seqsubDramaReplay.UpdateOutside();
		if (_seqsubDramaReplay.IsEnd())
		{
			_stateMachine.SetNextStateImmediate(_stateBeforeHttpDrama);
		}
	}

	/// <summary>
	/// Brings back the header and footer hidden when a category was picked, before the owner sees
	/// IsEnd.
	/// </summary>
	private void ST_End_Enter()
	{
		ResetFlg();
		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.GetHeader().gameObject.SetActive(true);
		instance.GetFooter().gameObject.SetActive(true);
	}

	/// <summary>
	/// Callback from the category list: stores the clicked row for ST_TopCategory.
	/// </summary>
	private void OnClickTopCategoryElem(int idx)
	{
		_onClickSelect = true;
		_selectedIndex = idx;
	}

	private void OnClickTopCategoryExit()
	{
		_onClickCancel = true;
	}

	/// <summary>
	/// Callback from both story views: the same select flag as a category click, now carrying a
	/// quest id.
	/// </summary>
	private void OnClickStoryElem(int qid)
	{
		_onClickSelect = true;
		_selectedQuestID = qid;
	}

	private void OnClickStoryExit()
	{
		_onClickCancel = true;
	}

	/// <summary>
	/// One row of the category table: its label, static enable flag, target state, quest type used
	/// for the enable check, and sprite.
	/// </summary>
	private struct TopCategoryInfo
	{
		public string _contentName;

		public bool _enable;

		public State _state;

		public QuestType _questType;

		public string _spriteName;

		public TopCategoryInfo(string sz, bool enable, State st, QuestType questType, string spriteName)
		{
			_contentName = sz;
			_enable = enable;
			_state = st;
			_questType = questType;
			_spriteName = spriteName;
		}
	}

	/// <summary>
	/// Flow order is HttpUserProgress, TopCategory, an idle state, HttpGetDramaData, then Drama or
	/// GetDramaFail, and back to the idle state. End is reached only from TopCategory.
	/// </summary>
	private enum State
	{
		None,
		HttpUserProgress,
		TopCategory,
		MainIdle,
		ChainIdle,
		GreatIdle,
		LimitedIdle,
		ChainCollaboIdle,
		ChainEventIdle,
		HttpGetDramaData,
		GetDramaFail,
		Drama,
		End
	}
}
