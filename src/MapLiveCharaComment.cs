/*
 * Drives a character speech bubble through a per-frame state machine. Init sets the name and parks
 * the bubble in Idle; Play or a click starts the fade-in, then the comment text is revealed
 * gradually with an optional voice, held briefly and faded out back to Idle. OnClickAny records a
 * click as one flag, and each state's enter step clears it, so a click affects only the state that
 * reads it next. Awake builds the state machine, so it must run before Init, Play or StopAndHide.
 */
using UnityEngine;

public class MapLiveCharaComment : BaseObject
{
	public struct InitDesc
	{
		public Mode _mode;

		public int _cid;

		public int _friendshipLV;

		public int _invitePlaceID;
	}

	public enum Mode
	{
		Home,
		SearchChara,
		SearchUnknown,
		Result
	}

	private enum State
	{
		None,
		Idle,
		Bringin,
		CommentScroll,
		Wait,
		Dismiss
	}

	/// <summary>
	/// Seconds the full comment stays on screen, matching the one-second hold in ST_Wait.
	/// </summary>
	private const float kWaitTime = 1f;

	[SerializeField]
	private UILabel _labelName;

	[SerializeField]
	private UILabel _labelComment;

	[SerializeField]
	private UITweener _twFade;

	[SerializeField]
	private Collider _col;

	/// <summary>
	/// This widget's alpha shows or hides the whole bubble: 0 in None and Idle, 1 from Bringin
	/// onward.
	/// </summary>
	[SerializeField]
	private UIWidget _nullWidget;

	private bool _onClickAny;

	private InitDesc _initdesc;

	private StateMachine<State> _statemachine;

	private CommonMessageModifier _cmnMsgModifier;

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
		string charaName = null;
		// cid 1 is the player's own hero, named from user data; other ids come from live character
		// data, and an unknown id leaves the name null.
		if (desc._cid == 1)
		{
			charaName = DataManager.user.player.heroName;
		}
		else
		{
			liveCharaParameter liveCharaParameter = DataManager.live.get(desc._cid);
			if (liveCharaParameter != null)
			{
				charaName = liveCharaParameter.name;
			}
		}
		WidgetUtil.SafeSetLabel(_labelName, charaName);
		_statemachine.SetNextState(State.Idle);
	}

	public void Play()
	{
		_statemachine.SetNextState(State.Bringin);
	}

	public void StopAndHide()
	{
		_statemachine.SetNextState(State.None);
	}

	public void EnableBtn(bool b)
	{
		if (_col != null)
		{
			_col.enabled = b;
		}
	}

	private void Awake()
	{
		_cmnMsgModifier = new CommonMessageModifier();
		_statemachine = new StateMachine<State>(State.None, "MapLiveCharaComment");
		_statemachine.Add(State.None, ST_None_Enter);
		_statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
		_statemachine.Add(State.Bringin, ST_Bringin_Enter, ST_Bringin);
		_statemachine.Add(State.CommentScroll, ST_CommentScroll_Enter, ST_CommentScroll);
		_statemachine.Add(State.Wait, ST_Wait_Enter, ST_Wait);
		_statemachine.Add(State.Dismiss, ST_Dismiss_Enter, ST_Dismiss);
	}

	private void Start()
	{
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 0f);
	}

	private void Update()
	{
		_statemachine.Update();
	}

	private void ResetFlg()
	{
		_onClickAny = false;
	}

	private void ST_None_Enter()
	{
		ResetFlg();
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 0f);
	}

	private void ST_Idle_Enter()
	{
		ResetFlg();
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 0f);
	}

	private void ST_Idle()
	{
		if (_onClickAny)
		{
			// A click while idle starts the bubble the same way Play does.
			_statemachine.SetNextStateImmediate(State.Bringin);
		}
	}

	private void ST_Bringin_Enter()
	{
		ResetFlg();
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 1f);
		WidgetUtil.SafeSetLabel(_labelComment, null);
		if (_twFade != null)
		{
			_twFade.PlayForward();
		}
	}

	private void ST_Bringin()
	{
		if (_twFade != null)
		{
			// Waits until the forward fade finishes; without a tween it goes straight to the
			// comment.
			if (_twFade.tweenFactor >= 1f)
			{
				_statemachine.SetNextStateImmediate(State.CommentScroll);
			}
		}
		else
		{
			_statemachine.SetNextStateImmediate(State.CommentScroll);
		}
	}

	private void ST_CommentScroll_Enter()
	{
		ResetFlg();
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 1f);
		string msg = null;
		string voiceFile = null;
		daLiveComment liveComment = DataManager.liveComment;
		// Result mode has no case here, so msg and voiceFile stay null.
		switch (_initdesc._mode)
		{
		case Mode.Home:
		{
			DispLiveComment randomHome = liveComment.GetRandomHome(_initdesc._cid, _initdesc._friendshipLV, _initdesc._invitePlaceID);
			msg = randomHome._msg;
			voiceFile = randomHome._voiceFile;
			break;
		}
		case Mode.SearchChara:
		{
			DispLiveComment randomSearch = liveComment.GetRandomSearch(_initdesc._cid, _initdesc._friendshipLV, _initdesc._invitePlaceID);
			msg = randomSearch._msg;
			voiceFile = randomSearch._voiceFile;
			break;
		}
		case Mode.SearchUnknown:
		{
			DispLiveComment meets = liveComment.GetMeets(_initdesc._cid);
			msg = meets._msg;
			voiceFile = meets._voiceFile;
			break;
		}
		}
		string parsedMsg = MapUtil.ParseDramaStr(msg);
		if (_cmnMsgModifier != null)
		{
			_cmnMsgModifier.PlayMessage(parsedMsg);
		}
		// Cleared here; ST_CommentScroll then fills it each frame with the modifier's growing
		// text.
		WidgetUtil.SafeSetLabel(_labelComment, null);
		// The voice plays only when a file name is given and that character's voice data has
		// finished loading, and any playing voices are stopped first.
		if (!voiceFile.IsNullOrEmpty() && Sound.Voice.IsFinishLoadVoice(_initdesc._cid))
		{
			Sound.Voice.StopAll();
			Sound.Voice.PlayVoice(voiceFile);
		}
	}

	private void ST_CommentScroll()
	{
		// A click skips the gradual reveal and goes to Wait, which shows the whole message at
		// once.
		if (_onClickAny)
		{
			_statemachine.SetNextStateImmediate(State.Wait);
		}
		else if (_cmnMsgModifier != null)
		{
			string text = _cmnMsgModifier.UpdateOutside(Time.deltaTime);
			WidgetUtil.SafeSetLabel(_labelComment, text);
			if (_cmnMsgModifier.IsEnd())
			{
				_statemachine.SetNextStateImmediate(State.Wait);
			}
		}
	}

	private void ST_Wait_Enter()
	{
		ResetFlg();
		WidgetUtil.SafeSetAlphaWidget(_nullWidget, 1f);
		if (_cmnMsgModifier != null)
		{
			WidgetUtil.SafeSetLabel(_labelComment, _cmnMsgModifier.GetOrgMsg());
		}
	}

	private void ST_Wait()
	{
		// A click during the hold re-enters CommentScroll, which fetches the comment again and
		// restarts the voice.
		if (_onClickAny)
		{
			_statemachine.SetNextStateImmediate(State.CommentScroll);
		}
		else if (_statemachine.Time >= 1f)
		{
			_statemachine.SetNextStateImmediate(State.Dismiss);
		}
	}

	private void ST_Dismiss_Enter()
	{
		ResetFlg();
		if (_twFade != null)
		{
			_twFade.PlayReverse();
		}
	}

	private void ST_Dismiss()
	{
		if (_twFade != null)
		{
			// Goes back to Idle once the reverse fade reaches 0.
			if (_twFade.tweenFactor <= 0f)
			{
				_statemachine.SetNextStateImmediate(State.Idle);
			}
		}
		else
		{
			_statemachine.SetNextStateImmediate(State.CommentScroll);
		}
	}

	public void OnClickAny()
	{
		// The touch sound plays only in Idle and Wait, but the flag is set in every state; a state
		// that doesn't read it clears it on the next enter.
		State currentState = _statemachine.CurrentState;
		if (currentState == State.Idle || currentState == State.Wait)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_onClickAny = true;
	}

	private void Reset()
	{
	}
}
