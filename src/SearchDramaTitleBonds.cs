/*
 * Shows the animated title panel for LiveChara dramas, which has only one tag. SetTitle, accepted
 * only while Idle, puts the episode name in the chapter label and the quest name in the title,
 * then starts the state machine. PlayAnime plays the title clip, Interval starts the loop clip and
 * waits _intervalTime, and TouchScreen shows the touch prompt until SkipTitle moves it to Done.
 * SetKeyVisualTexture sends an asset name to the tag's head.
 */
using UnityEngine;

public class SearchDramaTitleBonds : DramaTitleBase
{
	private enum TagType
	{
		Bonds,
		Max
	}

	private const string _animNameTitle = "EventTitle_Searchdrama_Bonds";

	private const string _animNameLoop = "EventTitle_Searchdrama_Bonds_loop";

	public UILabel _txtChapter;

	public UILabel _txtDramaTitle;

	private Animation _titleAnim;

	public GameObject[] _questTypeTag;

	private TagType _tagType;

	private void Awake()
	{
		// No frame is sampled here, so the panel keeps its prefab pose until the title clip plays.
		_titleAnim = base.gameObject.GetComponent<Animation>();
		_tagType = TagType.Bonds;
		_stateMachine = new StateMachine<State>(State.Idle, ToString());
		_stateMachine.Add(State.Idle);
		_stateMachine.Add(State.PlayAnime, State_PlayAnime_Enter, State_PlayAnime_Update);
		_stateMachine.Add(State.Interval, State_Interval_Enter, State_Interval_Update);
		_stateMachine.Add(State.TouchScreen, State_TouchScreen_Enter, null, State_TouchScreen_Exit);
		_stateMachine.Add(State.Done);
	}

	private void Update()
	{
		_stateMachine.Update();
	}

	public override void SetTitle(DispDramaTitle diInfo)
	{
		if (_stateMachine.CurrentState != State.Idle)
		{
			return;
		}
		QuestType type = diInfo._qd.type;
		_tagType = GetTagType(type);
		string text = string.Empty;
		// Stays null for types other than LiveChara, which leaves the chapter label empty.
		EpisodeDesc episodeDesc = null;
		switch (type)
		{
		case QuestType.LiveChara:
			episodeDesc = DataManager.episode.getEpisodeDesc(diInfo._qd.quest_id);
			text += episodeDesc.name;
			break;
		default:
			Debug.LogError("SearchDramaTitle::SetTitle() Unknown QuestType.");
			break;
		}
		int tagIndex = (int)_tagType;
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
		_txtChapter.text = text;
		_txtDramaTitle.text = diInfo._qd.name;
		_stateMachine.SetNextState(State.PlayAnime);
	}

	protected override void SkipTitle()
	{
		switch (_stateMachine.CurrentState)
		{
		case State.PlayAnime:
			_titleAnim.Stop();
			_titleAnim.clip.SampleAnimation(cachedGameObject, _titleAnim.clip.length);
			break;
		case State.TouchScreen:
			_stateMachine.SetNextState(State.Done);
			break;
		}
	}

	/// <summary>
	/// Every quest type maps to Bonds, the only tag.
	/// </summary>
	private TagType GetTagType(QuestType questType)
	{
		TagType result = TagType.Bonds;
		switch (questType)
		{
		case QuestType.LiveChara:
			result = TagType.Bonds;
			break;
		default:
			result = TagType.Bonds;
			break;
		}
		return result;
	}

	public override void SetKeyVisualTexture(string assetName)
	{
		int tagIndex = (int)_tagType;
		// Bounds-checked, so an empty _questTypeTag array is skipped.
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
		_titleAnim.Play("EventTitle_Searchdrama_Bonds");
		Sound.SE.PlaySE("SE_QUEST_TITLE");
	}

	private void State_PlayAnime_Update()
	{
		// The title clip ending, or being stopped by SkipTitle, moves play to Interval.
		if (!_titleAnim.isPlaying)
		{
			_stateMachine.SetNextState(State.Interval);
		}
	}

	private void State_Interval_Enter()
	{
		_counter = 0f;
		// The loop clip starts here and runs through Interval and TouchScreen; no state checks it
		// afterward.
		_titleAnim.Play("EventTitle_Searchdrama_Bonds_loop");
	}

	private void State_Interval_Update()
	{
		// Checked before adding, so TouchScreen begins on the first frame after the counter is
		// already above _intervalTime.
		if (_counter > _intervalTime)
		{
			_stateMachine.SetNextState(State.TouchScreen);
		}
		_counter += Time.deltaTime;
	}

	private void State_TouchScreen_Enter()
	{
		SequenceManager.ShowTouchPlease(true);
	}

	private void State_TouchScreen_Exit()
	{
		SequenceManager.ShowTouchPlease(false);
	}
}
