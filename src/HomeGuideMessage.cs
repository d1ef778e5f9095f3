/*
 * Animates a guide banner that cycles through a list of messages. PlayGuideAnim plays the
 * container tween and starts the state machine. Once that tween finishes, each message slides in
 * from the right over 0.2 s, stays for two seconds, then slides out left over 1 s. The next
 * message then slides in, looping without end. Awake caches the label and its original position
 * and parks the label off to the right, so nothing shows until the first slide-in.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomeGuideMessage : BaseObject
{
	public enum Kind
	{
		None,
		HomeMain,
		HomeEvLargeBattle,
		HomeEvRaid,
		HomeEvSubjugation,
		HomeChainStory,
		HomeLiveQuest,
		HomeTalk,
		HomeDining,
		HomeMyRoom,
		HomeQuiz
	}

	public struct MsgInfo
	{
		public Kind _kind;
		public string _msg;
	}

	[SerializeField] private UITweener _twPosForNull;
	[SerializeField] private TweenPosition _twPosForLabel;

	private UILabel _labelMsg;
	private float _duration; // for MsgWait
	private Vector3 _orgPosForLabel;

	private enum State
	{
		None,
		In,
		MsgIn,
		MsgWait,
		MsgOut,
	}
	private const float kMsgWaitTime = 2.0f;
	private const float kMsgInFromX = 1000.0f;
	private const float kMsgOutToX = -500.0f;
	private StateMachine<State> _statemachine;
	private List<MsgInfo> _msgInfoList;
	private int _curIdx = 0;

	public void SampleAnimZero()
	{
		// This snaps the container tween to its start pose. There is no null check, so
		// _twPosForNull must be assigned.
		_twPosForNull.Sample( 0.0f, false );
	}

	// 表示アニメ開始
	public void PlayGuideAnim()
	{
		if ( _twPosForNull != null )
		{
			_twPosForNull.tweenFactor = 0.0f;
			_twPosForNull.PlayForward();
			// Without a container tween the state stays None and no messages play.
			_statemachine.SetNextState( State.In );
		}
	}

	public void SetGuideMsgInfo( List<MsgInfo> list )
	{
		_msgInfoList = list;
	}

	private string GetNextMessage()
	{
		if ( _msgInfoList == null || _msgInfoList.Count == 0 )
		{
			return null;
		}
		// The index advances before it is read, so with _curIdx starting at 0 the first message
		// shown is entry 1. With three messages the order is 1, 2, 0, 1 and so on. An empty or
		// missing list gives null text.
		_curIdx = ( _curIdx + 1 ) % _msgInfoList.Count;
		return _msgInfoList[_curIdx]._msg;
	}

	private void Awake()
	{
		_labelMsg = GetComponentInChildren<UILabel>();
		_orgPosForLabel = _labelMsg.transform.localPosition;
		// This parks the label 1000 units right of its layout position, where every slide-in
		// starts.
		_labelMsg.transform.localPosition = _orgPosForLabel + new Vector3( kMsgInFromX, 0.0f, 0.0f );

		// None is added with no handlers, so the machine idles until PlayGuideAnim moves it to In.
		_statemachine = new StateMachine<State>( State.None, this.ToString() );
		_statemachine.Add( State.None );
		_statemachine.Add( State.In, null, ST_In );
		_statemachine.Add( State.MsgIn, ST_MsgIn_Enter, ST_MsgIn );
		_statemachine.Add( State.MsgWait, ST_MsgWait_Enter, ST_MsgWait );
		_statemachine.Add( State.MsgOut, ST_MsgOut_Enter, ST_MsgOut );
	}

	private void Update()
	{
		_statemachine.Update();
	}

	private void ResetFlg()
	{
	}

	// =============================================================================

	private void ST_In()
	{
		if ( _twPosForNull != null )
		{
			if ( _twPosForNull.tweenFactor >= 1.0f )
			{
				// The immediate switch lets the first message start in the same frame the
				// container tween completes.
				_statemachine.SetNextStateImmediate( State.MsgIn );
			}
		}
		else
		{
			_statemachine.SetNextStateImmediate( State.MsgIn );
		}
	}

	// =============================================================================

	private void ST_MsgIn_Enter()
	{
		ResetFlg();

		_labelMsg.text = GetNextMessage();

		// インアニメ開始
		_twPosForLabel.from = _orgPosForLabel + new Vector3( kMsgInFromX, 0.0f, 0.0f );
		_twPosForLabel.to = _orgPosForLabel;
		_twPosForLabel.duration = 0.2f;
		_twPosForLabel.tweenFactor = 0.0f;
		_twPosForLabel.PlayForward();
	}

	private void ST_MsgIn()
	{
		if ( _twPosForLabel.tweenFactor >= 1.0f )
		{
			_statemachine.SetNextStateImmediate( State.MsgWait );
		}
	}

	// ==========================================================

	private void ST_MsgWait_Enter()
	{
		ResetFlg();
		// The countdown restarts for every message and runs on scaled frame time.
		_duration = kMsgWaitTime;
	}

	private void ST_MsgWait()
	{
		_duration -= Time.deltaTime;
		if ( _duration <= 0.0f )
		{
			_statemachine.SetNextStateImmediate( State.MsgOut );
		}
	}

	// ==========================================================

	private void ST_MsgOut_Enter()
	{
		ResetFlg();

		// アウトアニメ開始
		_twPosForLabel.from = _labelMsg.transform.localPosition;
		_twPosForLabel.to = _orgPosForLabel + new Vector3( kMsgOutToX, 0.0f, 0.0f );
		_twPosForLabel.duration = 1.0f;
		_twPosForLabel.tweenFactor = 0.0f;
		_twPosForLabel.PlayForward();
	}

	private void ST_MsgOut()
	{
		if ( _twPosForLabel.tweenFactor >= 1.0f )
		{
			// Going back to MsgIn fetches the next message and replays the slide-in from the
			// right.
			_statemachine.SetNextStateImmediate( State.MsgIn );
		}
	}
}
