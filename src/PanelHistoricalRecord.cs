/*
 * Plays a place-and-age banner. StartAnimation fills the two labels and moves the state machine to
 * In, which plays the "in" clip, then Loop and Out, and ends in Done, which isDone reports.
 * _stateCounter counts seconds, and each state's Enter resets it to zero.
 */
using System;
using UnityEngine;

public class PanelHistoricalRecord : BaseObject
{
	private enum State
	{
		Idle,
		BeforeIn,
		In,
		Loop,
		Out,
		Done
	}

	[SerializeField]
	private UILabel _labelAge;

	[SerializeField]
	private UILabel _labelRegion;

	[SerializeField]
	private Animation _animation;

	private const string _animNameIn = "event_place&AD_in";

	private const string _animNameLoop = "event_place&AD_loop";

	private const string _animNameOut = "event_place&AD_out";

	private string _currentAnimName = string.Empty;

	private float _stateCounter;

	private StateMachine<State> _fsm;

	public bool isDone
	{
		get
		{
			return _fsm.CurrentState == State.Done;
		}
	}

	private void Awake()
	{
		_labelAge.text = string.Empty;
		_labelRegion.text = string.Empty;
		_fsm = new StateMachine<State>(State.Idle, cachedGameObject.ToString());
		StateMachine<State> fsm = _fsm;
		Action update = State_Idle_Update;
		fsm.Add(State.Idle, null, update);
		_fsm.Add(State.BeforeIn, State_BeforeIn_Enter, State_BeforeIn_Update);
		_fsm.Add(State.In, State_In_Enter, State_In_Update);
		_fsm.Add(State.Loop, State_Loop_Enter, State_Loop_Update);
		_fsm.Add(State.Out, State_Out_Enter, State_Out_Update);
		StateMachine<State> fsm2 = _fsm;
		update = State_Done_Update;
		fsm2.Add(State.Done, null, update);
	}

	private void Update()
	{
		_fsm.Update();
		// Added after the machine updates, so a state's timer includes the frame it was entered
		// on.
		_stateCounter += Time.deltaTime;
	}

	public void StartAnimation(string age, string region)
	{
		_labelAge.text = age;
		_labelRegion.text = region;
		// Goes straight to In; BeforeIn, which waits more than 3 seconds before In, is not entered
		// from here.
		_fsm.SetNextState(State.In);
	}

	private void Play(string animName)
	{
		// An empty name is ignored, so the clip already playing keeps running.
		if (!string.IsNullOrEmpty(animName))
		{
			_animation.Play(animName);
			_currentAnimName = animName;
		}
	}

	private bool IsPlaying(string animName)
	{
		return _animation.IsPlaying(animName);
	}

	private void State_Idle_Update()
	{
	}

	private void State_BeforeIn_Enter()
	{
		_stateCounter = 0f;
	}

	private void State_BeforeIn_Update()
	{
		if (_stateCounter > 3f)
		{
			_fsm.SetNextState(State.In);
		}
	}

	private void State_In_Enter()
	{
		_stateCounter = 0f;
		Play("event_place&AD_in");
	}

	private void State_In_Update()
	{
		if (!IsPlaying("event_place&AD_in"))
		{
			_fsm.SetNextState(State.Loop);
		}
	}

	private void State_Loop_Enter()
	{
		_stateCounter = 0f;
		Play("event_place&AD_loop");
	}

	private void State_Loop_Update()
	{
		// Loop ends at whichever comes first: the loop clip stops or more than 1.5 seconds pass.
		// This caps a repeating clip.
		if (!IsPlaying("event_place&AD_loop") || _stateCounter > 1.5f)
		{
			_fsm.SetNextState(State.Out);
		}
	}

	private void State_Out_Enter()
	{
		_stateCounter = 0f;
		Play("event_place&AD_out");
	}

	private void State_Out_Update()
	{
		// Done is reached only after the "out" clip has finished.
		if (!IsPlaying("event_place&AD_out"))
		{
			_fsm.SetNextState(State.Done);
		}
	}

	private void State_Done_Update()
	{
	}
}
