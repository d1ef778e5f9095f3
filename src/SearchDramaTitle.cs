/*
 * Shows the animated title panel for Main-type search dramas. SetTitle, accepted only while Idle,
 * turns on one tag, fills the title, chapter and episode labels and starts the state machine:
 * PlayAnime plays the clip and sound, Interval waits _intervalTime, and TouchScreen shows the
 * touch prompt until SkipTitle moves it to Done. In PlayAnime, SkipTitle jumps the clip to its end
 * instead.
 */
using UnityEngine;

public class SearchDramaTitle : DramaTitleBase
{
	private enum TagType
	{
		Main,
		Chain,
		Max
	}

	public UILabel _txtChapter;

	public UILabel _txtDramaTitle;

	public UILabel _txtChapterNum;

	public UILabel _txtEpisodeNum;

	private Animation _titleAnim;

	public GameObject[] _questTypeTag;

	private void Awake()
	{
		_titleAnim = cachedGameObject.GetComponent<Animation>();
		_titleAnim.clip.SampleAnimation(cachedGameObject, 0f);
		_stateMachine = new StateMachine<State>(State.Idle, ToString());
		_stateMachine.Add(State.Idle);
		_stateMachine.Add(State.PlayAnime, State_PlayAnime_Enter, State_PlayAnime_Update);
		_stateMachine.Add(State.Interval, State_Interval_Enter, State_Interval_Update);
		// TouchScreen has no update, so only SkipTitle can move it to Done.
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
		TagType tagType = TagType.Main;
		string text = string.Empty;
		EpisodeDesc episodeDesc = DataManager.episode.getEpisodeDesc(diInfo._qd.quest_id);
		switch (type)
		{
		case QuestType.Main:
			tagType = TagType.Main;
			text = text + episodeDesc.name + " 第" + diInfo._episodeNum + ((diInfo._unit != null) ? diInfo._unit : "話");
			break;
		default:
			// Any other type is logged as an error but still shows the Main tag and labels.
			Debug.LogError("SearchDramaTitle::SetTitle() Unknown QuestType.");
			tagType = TagType.Main;
			break;
		}
		for (int i = 0; i < _questTypeTag.Length; i++)
		{
			if (i == (int)tagType)
			{
				_questTypeTag[i].SetActive(true);
			}
			else
			{
				_questTypeTag[i].SetActive(false);
			}
		}
		// The chapter label is hidden.
		_txtChapter.enabled = false;
		_txtDramaTitle.text = diInfo._qd.name;
		_txtChapterNum.text = string.Format("[i]{0}[/i]", episodeDesc.name);
		// The episode number comes from _story plus one, padded to two digits, e.g. _story 4 shows
		// "05".
		_txtEpisodeNum.text = string.Format("[i]{0}[/i]", (episodeDesc._story + 1).ToString("00"));
		_stateMachine.SetNextState(State.PlayAnime);
	}

	protected override void SkipTitle()
	{
		switch (_stateMachine.CurrentState)
		{
		// Stopping the clip makes isPlaying false, so the next update moves on to Interval.
		case State.PlayAnime:
			_titleAnim.Stop();
			_titleAnim.clip.SampleAnimation(cachedGameObject, _titleAnim.clip.length);
			break;
		case State.TouchScreen:
			_stateMachine.SetNextState(State.Done);
			break;
		}
	}

	private void State_PlayAnime_Enter()
	{
		_titleAnim.Play();
		Sound.SE.PlaySE("SE_QUEST_TITLE");
	}

	private void State_PlayAnime_Update()
	{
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
