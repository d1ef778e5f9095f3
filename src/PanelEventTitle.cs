/*
 * Shows the animated title panel for event-style quests. SetTitle, accepted only while Idle, picks
 * one quest-type tag and an optional event sub-tag from the quest type, copies the quest and
 * episode names into every label set, then starts a state machine that runs PlayAnime (clip plus
 * sound), Interval (waits _intervalTime), TouchScreen (shows the touch prompt) and Done. SkipTitle
 * moves play forward: it jumps the clip to its last frame, or ends TouchScreen. SetTime can add an
 * era-counter child built from a year string, and SetKeyVisualTexture sends an asset name to the
 * tag that SetTitle chose.
 */
using System;
using UnityEngine;

public class PanelEventTitle : DramaTitleBase
{
	/// <summary>
	/// Values are indices into _eventSubTypeTag; None leaves the sub tags in their prefab state.
	/// </summary>
	private enum SubType
	{
		None = -1,
		Episode,
		Chapter,
		Both,
		Max
	}

	/// <summary>
	/// Values are indices into _questTypeTag, so their order must match the order of that array.
	/// </summary>
	private enum TagType
	{
		Chara,
		Champagin,
		Main,
		Quest,
		Event,
		Side,
		Max
	}

	private const string kResPath = "2D_WC/Prefab/Event/Panel_eraCount";

	[SerializeField]
	private UILabel _txtEventEpisodeNum;

	[SerializeField]
	private UILabel _txtEventChapter;

	[SerializeField]
	private UILabel _txtEventBothEpisodeNum;

	[SerializeField]
	private UILabel _txtEventBothChapter;

	public UILabel _txtDramaTitle;

	public UILabel _txtChapterNum;

	public UILabel _txtEpisodeNum;

	public UILabel _txtHeroName;

	public UILabel _txtChainChapterNum;

	public UILabel _txtChainEpisodeNum;

	/// <summary>
	/// Set only by SetTime, which can return early, so SkipTitle checks it for null.
	/// </summary>
	private GadgetEffectTimeElem _timeElem;

	private Animation _titleAnim;

	[SerializeField]
	private UILabel[] _counterSuffixList;

	private GameObject _eraCount;

	public GameObject[] _questTypeTag;

	public GameObject[] _eventSubTypeTag;

	/// <summary>
	/// Kept from SetTitle so that SetKeyVisualTexture targets the same tag that was shown.
	/// </summary>
	private TagType _tagType;

	private void Awake()
	{
		_titleAnim = cachedGameObject.GetComponent<Animation>();
		// Samples frame 0 so the panel shows the clip's first pose before it plays.
		_titleAnim.clip.SampleAnimation(cachedGameObject, 0f);
		_tagType = TagType.Quest;
		_stateMachine = new StateMachine<State>(State.Idle, ToString());
		_stateMachine.Add(State.Idle);
		_stateMachine.Add(State.PlayAnime, State_PlayAnime_Enter, State_PlayAnime_Update);
		_stateMachine.Add(State.Interval, State_Interval_Enter, State_Interval_Update);
		_stateMachine.Add(State.TouchScreen, State_TouchScreen_Enter, State_TouchScreen_Update, State_TouchScreen_Exit);
		_stateMachine.Add(State.Done);
	}

	private void Update()
	{
		_stateMachine.Update();
	}

	public override void SetTitle(DispDramaTitle diInfo)
	{
		// Only the first call from Idle takes effect; calls made while the title is running are
		// ignored.
		if (_stateMachine.CurrentState != State.Idle)
		{
			return;
		}
		QuestType type = diInfo._qd.type;
		_tagType = GetTagType(type);
		SubType subType = SubType.None;
		EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(diInfo._qd.quest_id);
		// Only GreatBattle (Episode, index 0) and Limited (Chapter, index 1) select a sub tag;
		// every other type keeps None.
		switch (type)
		{
		case QuestType.HeroChara:
		case QuestType.Chain:
		case QuestType.Main:
		case QuestType.Dummy7:
		case QuestType.Dummy6:
			break;
		case QuestType.GreatBattle:
			subType = SubType.Episode;
			break;
		case QuestType.Limited:
			subType = SubType.Chapter;
			break;
		}
		int tagIndex = (int)_tagType;
		// Turns on exactly the tag at tagIndex; if the array is shorter than that index, every tag
		// is turned off.
		for (int i = 0; i < _questTypeTag.Length; i++)
		{
			if (i == tagIndex)
			{
				_questTypeTag[i].SetActive(true);
			}
			else
			{
				_questTypeTag[i].SetActive(false);
			}
		}
		if (subType != SubType.None)
		{
			for (int j = 0; j < _eventSubTypeTag.Length; j++)
			{
				if (j == (int)subType)
				{
					_eventSubTypeTag[j].SetActive(true);
				}
				else
				{
					_eventSubTypeTag[j].SetActive(false);
				}
			}
		}
		_txtDramaTitle.text = diInfo._qd.name;
		// Chapter labels get the episode name in [i] markup; the episode number is padded to two
		// digits, e.g. 3 becomes "03".
		_txtChapterNum.text = string.Format("[i]{0}[/i]", episodeDesc.name);
		_txtChainChapterNum.text = _txtChapterNum.text;
		_txtEpisodeNum.text = string.Format("[i]{0}[/i]", diInfo._episodeNum.ToString("00"));
		_txtChainEpisodeNum.text = _txtEpisodeNum.text;
		_txtHeroName.text = episodeDesc.name;
		_txtEventEpisodeNum.text = _txtEpisodeNum.text;
		_txtEventChapter.text = _txtChapterNum.text;
		_txtEventBothEpisodeNum.text = _txtEpisodeNum.text;
		_txtEventBothChapter.text = _txtChapterNum.text;
		// Every suffix label gets the counter unit, or "話" when _unit is null.
		if (_counterSuffixList != null)
		{
			for (int index = _counterSuffixList.Length - 1; index >= 0; index--)
			{
				_counterSuffixList[index].text = ((diInfo._unit != null) ? diInfo._unit : "話");
			}
		}
		_stateMachine.SetNextState(State.PlayAnime);
	}

	protected override void SkipTitle()
	{
		// In PlayAnime, stopping the clip makes isPlaying false, so the next update moves on to
		// Interval; the era counter is skipped and hidden. In Interval nothing happens.
		switch (_stateMachine.CurrentState)
		{
		case State.PlayAnime:
			_titleAnim.Stop();
			_titleAnim.clip.SampleAnimation(cachedGameObject, _titleAnim.clip.length);
			if (_timeElem != null)
			{
				_timeElem.SkipToDecide();
			}
			if (_eraCount != null)
			{
				_eraCount.SetActive(false);
			}
			break;
		case State.TouchScreen:
			_stateMachine.SetNextState(State.Done);
			break;
		}
	}

	public override void SetTime(QuestDigest quest)
	{
		// Reads only the first year string. A "BC" prefix clears isToday, and an "AD" prefix is
		// only removed, e.g. "BC300" gives 300 with isToday false. An empty list or text that is
		// not a number adds no counter.
		int result = 0;
		bool isToday = true;
		string text = ((quest.disp_year_list.Length < 1) ? null : quest.disp_year_list[0]);
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		if (text.StartsWith("BC"))
		{
			isToday = false;
			text = text.Substring(2);
		}
		else if (text.StartsWith("AD"))
		{
			text = text.Substring(2);
		}
		if (!int.TryParse(text, out result))
		{
			return;
		}
		// Instantiates the era-counter prefab as a child and finds its time element to count
		// toward the parsed year.
		GameObject gameObject = Resources.Load("2D_WC/Prefab/Event/Panel_eraCount") as GameObject;
		_eraCount = NGUITools.AddChild(base.gameObject, gameObject);
		_eraCount.transform.SetParent(base.transform);
		_timeElem = _eraCount.GetComponentInChildren<GadgetEffectTimeElem>();
		_timeElem.SetGoalNum(true, result, isToday);
		_timeElem.cachedGameObject.SetActive(true);
	}

	/// <summary>
	/// Chain types map to Champagin, and GreatBattle, Limited and Dummy6 all map to Event; any type
	/// not listed falls back to Quest.
	/// </summary>
	private TagType GetTagType(QuestType questType)
	{
		TagType result = TagType.Quest;
		switch (questType)
		{
		case QuestType.HeroChara:
			result = TagType.Chara;
			break;
		case QuestType.Chain:
		case QuestType.ChainCollabo:
		case QuestType.ChainEvent:
			result = TagType.Champagin;
			break;
		case QuestType.Main:
			result = TagType.Main;
			break;
		case QuestType.GreatBattle:
			result = TagType.Event;
			break;
		case QuestType.Limited:
			result = TagType.Event;
			break;
		case QuestType.Dummy7:
			result = TagType.Side;
			break;
		case QuestType.Dummy6:
			result = TagType.Event;
			break;
		default:
			result = TagType.Quest;
			break;
		}
		return result;
	}

	public override void SetKeyVisualTexture(string assetName)
	{
		int tagIndex = (int)_tagType;
		// Bounds-checked because _tagType can point past the end of _questTypeTag.
		if (tagIndex >= 0 && tagIndex < _questTypeTag.Length)
		{
			GameObject gameObject = _questTypeTag[tagIndex];
			DramaTitleHead component = gameObject.GetComponent<DramaTitleHead>();
			if (component != null)
			{
				component.SetKeyVisual(assetName);
			}
		}
	}

	private void State_PlayAnime_Enter()
	{
		_titleAnim.Play();
		Sound.SE.PlaySE("SE_QUEST_TITLE");
	}

	private void State_PlayAnime_Update()
	{
		// Also true right after SkipTitle stops the clip, so skipping leads into Interval.
		if (!_titleAnim.isPlaying)
		{
			_stateMachine.SetNextState(State.Interval);
		}
	}

	private void State_Interval_Enter()
	{
		_counter = 0f;
	}

	private void State_Interval_Update()
	{
		// Checked before adding, so the move happens on the first frame after the counter is
		// already above _intervalTime.
		if (_counter > _intervalTime)
		{
			_stateMachine.SetNextState(State.TouchScreen);
		}
		_counter += Time.deltaTime;
	}

	private void State_TouchScreen_Enter()
	{
		// The prompt is shown on enter and hidden on exit, so any exit from TouchScreen hides it
		// again.
		SequenceManager.ShowTouchPlease(true);
	}

	private void State_TouchScreen_Update()
	{
	}

	private void State_TouchScreen_Exit()
	{
		SequenceManager.ShowTouchPlease(false);
	}
}
