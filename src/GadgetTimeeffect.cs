/*
 * Plays a time-leap effect in which GadgetEffectTimeleap runs 2D and 3D animations with a sound,
 * while GadgetEffectTimeElem rolls an era number that settles on a goal one digit at a time. A
 * caller calls PlayEffect, which passes the goal to the element and queues the Play state, then
 * calls UpdateOutside every frame and polls IsEnd. The element drives its own state machine from
 * Update. Each stage keeps the goal's higher digits and randomises the lower ones, and one more
 * digit is locked after each quarter of the decide time. A screen tap jumps both animations and
 * the count to their end.
 */
using System;
using UnityEngine;

public class GadgetEffectTimeElem : BaseObject
{
	private enum State
	{
		Idle,
		Decide4,
		Decide3,
		Decide2,
		Decide1
	}

	/// <summary>
	/// Seconds before the first digit locks: 0 when SetGoalNum is called with isTitle true, 2
	/// otherwise.
	/// </summary>
	private float _eraCountStart;

	[SerializeField]
	private float _decideTime = 1.33f;

	private int _processFrame;

	private float _startTime;

	private float _processTime;

	private CommonSpriteNumber _spriteNum;

	private UISprite _spriteBCAD;

	private bool _initDone;

	private int _goalNum;

	private bool _AD;

	private StateMachine<State> _stateMachine;

	public void SetGoalNum(bool isTitle, int num, bool ad = true)
	{
		_goalNum = num;
		_AD = ad;
		// Example: with isTitle false and the default _decideTime of 1.33, the four stages end at
		// 2.3325, 2.665, 2.9975 and 3.33 seconds.
		_eraCountStart = ((!isTitle) ? 2 : 0);
	}

	public void SkipToDecide()
	{
		if (_stateMachine != null)
		{
			// Before Init has run there is no state machine, so the skip is dropped.
			_stateMachine.SetNextState(State.Decide1);
		}
	}

	private void Update()
	{
		if (!_initDone)
		{
			Init();
		}
		// Thresholds count from _startTime, which Init sets, not from the time SetGoalNum is
		// called.
		_processTime = Time.time - _startTime;
		_stateMachine.Update();
	}

	/// <summary>
	/// Keeps the digits of _goalNum above divide and randomises the rest, since Random.Range
	/// excludes its upper bound. With goal 1582 and divide 100, num2 is 15 and the shown value is
	/// 1500 to 1599. A divide of 0 shows the goal exactly.
	/// </summary>
	private void UpdateNum(int divide)
	{
		_processFrame++;
		// The counter goes from 0 to 1 on each call and is then reset, so the number is re-rolled
		// on every call.
		if (_processFrame <= 0)
		{
			return;
		}
		_processFrame = 0;
		int num = _goalNum;
		if (divide != 0)
		{
			int num2 = num / divide;
			int num3 = num2 * divide + UnityEngine.Random.Range(0, divide);
			SetNum(num3, _AD);
		}
		else
		{
			SetNum(num, _AD);
		}
	}

	private void ST_Idle()
	{
		UpdateNum(10000);
		// Each stage ends at _eraCountStart + _decideTime * k / 4 for k = 1 to 4 and hands over to
		// the stage with the next smaller divide.
		if (!(_processTime < _eraCountStart + _decideTime / 4f))
		{
			_stateMachine.SetNextStateImmediate(State.Decide4);
		}
	}

	private void ST_Decide4()
	{
		UpdateNum(1000);
		if (!(_processTime < _eraCountStart + _decideTime * 2f / 4f))
		{
			_stateMachine.SetNextStateImmediate(State.Decide3);
		}
	}

	private void ST_Decide3()
	{
		UpdateNum(100);
		if (!(_processTime < _eraCountStart + _decideTime * 3f / 4f))
		{
			_stateMachine.SetNextStateImmediate(State.Decide2);
		}
	}

	private void ST_Decide2()
	{
		UpdateNum(10);
		if (!(_processTime < _eraCountStart + _decideTime))
		{
			_stateMachine.SetNextStateImmediate(State.Decide1);
		}
	}

	/// <summary>
	/// Decide1 has only an enter action, so the exact goal is set once and then left alone.
	/// </summary>
	private void ST_Decide1Last_Enter()
	{
		SetNum(_goalNum, _AD);
	}

	/// <summary>
	/// Chooses the era label sprite from ad before passing the number to the digit renderer.
	/// </summary>
	private void SetNum(int goalNum, bool ad)
	{
		if (ad)
		{
			_spriteBCAD.spriteName = "map_timeleap_txt_ad";
		}
		else
		{
			_spriteBCAD.spriteName = "map_timeleap_txt_bc";
		}
		_spriteNum.SetNum(goalNum, true);
	}

	/// <summary>
	/// Must run before any state update, because it creates the state machine and looks up the
	/// sprites that SetNum writes to.
	/// </summary>
	private void Init()
	{
		_startTime = Time.time;
		_spriteNum = GetComponent<CommonSpriteNumber>();
		_spriteNum._mode = CommonSpriteNumber.Mode.Timeleap;
		_spriteBCAD = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "txt_AD");
		_stateMachine = new StateMachine<State>(State.Idle, ToString());
		_stateMachine.Add(State.Idle, null, ST_Idle);
		_stateMachine.Add(State.Decide4, null, ST_Decide4);
		_stateMachine.Add(State.Decide3, null, ST_Decide3);
		_stateMachine.Add(State.Decide2, null, ST_Decide2);
		_stateMachine.Add(State.Decide1, ST_Decide1Last_Enter);
		_initDone = true;
	}

	private void Awake()
	{
		Init();
	}
}
public class GadgetEffectTimeleap : BaseObject
{
	private enum State
	{
		None,
		Play,
		Play2,
		End
	}

	public const string kResPath = "2D_WC/Prefab/Map/Panel_Map_Timeleap";

	private const string kResPath3D = "Effect_WC/Prefab/Event/ee_sys_time_drive";

	/// <summary>
	/// Seconds after which Play hands over to Play2; a tap jumps every animation to this time. The
	/// methods use the literal 3.4f.
	/// </summary>
	private const float kFirstSkipDstTime = 3.4f;

	[SerializeField]
	private Animation _animCtr2D;

	private Animation _animCtr3D;

	[SerializeField]
	private GadgetEffectTimeElem _timeElem;

	private GameObject _go3D;

	private bool _onClickScreen;

	private StateMachine<State> _stateMachine;

	/// <summary>
	/// Passes isTitle false, so the digit count waits 2 seconds before locking its first digit.
	/// </summary>
	public void PlayEffect(int goalEra, bool ad = true)
	{
		_timeElem.SetGoalNum(false, goalEra, ad);
		_stateMachine.SetNextState(State.Play);
	}

	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	/// <summary>
	/// The 3D effect prefab is instantiated here and belongs to this object; OnDestroy removes it.
	/// Taps on the screen button only raise _onClickScreen for the state methods to read.
	/// </summary>
	private void Awake()
	{
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None, null, null);
		_stateMachine.Add(State.Play, ST_Play_Enter, ST_Play);
		_stateMachine.Add(State.Play2, ST_Play2_Enter, ST_Play2);
		_stateMachine.Add(State.End, ST_End_Enter);
		UnityEngine.Object original = WidgetUtil.ResLoad("Effect_WC/Prefab/Event/ee_sys_time_drive");
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
		_go3D = gameObject;
		_animCtr3D = WidgetUtil.GetComponentInChildrenWarn<Animation>(gameObject);
		UIEventTrigger uIEventTrigger = WidgetUtil.FindChildByPath<UIEventTrigger>(cachedTransform, "PanelScreenBtn/screenBtn");
		if (uIEventTrigger != null)
		{
			uIEventTrigger.onClick.Add(new EventDelegate(OnClickScreen));
		}
	}

	private void OnDestroy()
	{
		if ((bool)_go3D)
		{
			UnityEngine.Object.Destroy(_go3D);
			_go3D = null;
		}
	}

	public void UpdateOutside()
	{
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		_onClickScreen = false;
	}

	private void ST_Play_Enter()
	{
		ResetFlg();
		Sound.SE.PlaySE("SE_TIME_DRIVE");
	}

	private void ST_Play()
	{
		// _stateMachine.Time is measured within the current state, so Play lasts at most 3.4
		// seconds.
		if (_stateMachine.Time >= 3.4f)
		{
			_stateMachine.SetNextStateImmediate(State.Play2);
		}
		else if (_onClickScreen)
		{
			// A tap before then locks the number and moves every clip to the same hand-over point,
			// so the 2D and 3D parts stay in step.
			_timeElem.SkipToDecide();
			if (_animCtr2D != null)
			{
				foreach (AnimationState item in _animCtr2D)
				{
					item.time = 3.4f;
				}
			}
			if (_animCtr3D != null)
			{
				foreach (AnimationState item2 in _animCtr3D)
				{
					item2.time = 3.4f;
				}
			}
			_stateMachine.SetNextStateImmediate(State.Play2);
		}
	}

	private void ST_Play2_Enter()
	{
		// Clears the tap that caused the skip, so it does not also end Play2 at once.
		ResetFlg();
	}

	private void ST_Play2()
	{
		// Play2 ends if either animation is missing, when both have stopped, or on a new tap.
		if (_animCtr2D == null || _animCtr3D == null)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (!_animCtr2D.isPlaying && !_animCtr3D.isPlaying)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickScreen)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}

	private void ST_End_Enter()
	{
		ResetFlg();
		// Stops the time-drive sound in case the animations were cut short.
		Sound.SE.Stop();
	}

	public void OnClickScreen()
	{
		_onClickScreen = true;
	}
}
