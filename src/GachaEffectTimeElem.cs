/*
 * Shows a year-like number that spins through random values and then settles on a goal number one
 * digit at a time, with two letter sprites chosen by era. Awake runs Init, which takes the
 * CommonSpriteNumber on this object, wires it to five child digit sprites, starts the tween and
 * builds the state machine. Each Update reads the tween's value as the frame gap between redraws,
 * then ticks the machine. The machine moves from Idle to Decide4, Decide3 and Decide2, each fixing
 * one more leading digit, and ends in Decide1, which draws the exact goal.
 */
using UnityEngine;

public class GachaEffectTimeElem : BaseObject
{
	public enum EraType
	{
		AD,
		BC,
	}

	/// <summary>
	/// Tween whose value is copied each frame into _updateNumInterval.
	/// </summary>
	[SerializeField]
	private NGUITweenNumeric _twNum = null;
	[SerializeField]
	private CommonSpriteNumber _spriteNum = null;
	[SerializeField]
	private UISprite _spriteChar0 = null;
	[SerializeField]
	private UISprite _spriteChar1 = null;

	/// <summary>
	/// Seconds spent in Idle before the first digit locks.
	/// </summary>
	[SerializeField]
	private float _firstDecideTime = 2.0f;
	/// <summary>
	/// Seconds spent in each of Decide4, Decide3 and Decide2.
	/// </summary>
	[SerializeField]
	private float _decideInterval = 0.2f;
	/// <summary>
	/// Frames counted since the last redraw; UpdateNum resets it.
	/// </summary>
	int	_processFrame = 0;
	bool _initDone = false;

	int _updateNumInterval = 1;
	/// <summary>
	/// Always stored as an absolute value, so -500 becomes 500.
	/// </summary>
	int _goalNum = 0;

	StateMachine<State> _stateMachine;
	enum State
	{
		Idle,
		Decide4,
		Decide3,
		Decide2,
		Decide1,
	}


	//------------------------------------------------------
	// public
	//------------------------------------------------------
	public void SetGoalNum(int num, EraType eraType)
	{
		if(_spriteChar0 != null && _spriteChar1 != null)
		{
			if(eraType == EraType.AD)
			{
				_spriteChar0.spriteName = "rwd_text_a_00";
				_spriteChar1.spriteName = "rwd_text_d_00";
			}
			else
			{
				_spriteChar0.spriteName = "rwd_text_b_00";
				_spriteChar1.spriteName = "rwd_text_c_00";
			}
		}
		_goalNum = Mathf.Abs(num);
	}


	//------------------------------------------------------
	// private
	//------------------------------------------------------
	void Update()
	{
		if(!_initDone)
		{
			Init();
		}

		if(_twNum != null)
		{
			_updateNumInterval = _twNum.value;
		}

		_stateMachine.Update();
	}

	/// <summary>
	/// Keeps the digits above divide's place from the goal and randomises the rest. With
	/// _updateNumInterval 1 it redraws every second frame. For goal 1987 and divide 100: integer
	/// 19, base 1900, plus Unity's integer Random.Range(0, 99), giving 1900 to 1998.
	/// </summary>
	void UpdateNum(int divide)
	{
		_processFrame++;

		if(_processFrame <= _updateNumInterval)
		{
			return;
		}
		
		_processFrame = 0;

		if(divide != 0)
		{
			int integer = _goalNum / divide;
			int num = (integer * divide) + UnityEngine.Random.Range(0, divide - 1);

			SetSpriteNum(num);
		}
		else // 直接描画（数定未確定時）
		{
			SetSpriteNum(_goalNum);
		}
	}

	void ST_Idle()
	{
		// With divide 10000, a four-digit goal keeps no fixed digit, so all of them spin.
		UpdateNum(10000);

		if(_stateMachine.Time >= _firstDecideTime)
		{
			_stateMachine.SetNextStateImmediate(State.Decide4);
			return;
		}
	}
	
	void ST_Decide4()
	{
		UpdateNum(1000);
		
		if(_stateMachine.Time >= _decideInterval)
		{
			_stateMachine.SetNextStateImmediate(State.Decide3);
			return;
		}
	}
	
	void ST_Decide3()
	{
		UpdateNum(100);
		
		if(_stateMachine.Time >= _decideInterval)
		{
			_stateMachine.SetNextStateImmediate(State.Decide2);
			return;
		}
	}
	
	void ST_Decide2()
	{
		UpdateNum(10);
		
		if(_stateMachine.Time >= _decideInterval)
		{
			_stateMachine.SetNextStateImmediate(State.Decide1);
			return;
		}
	}
	
	/// <summary>
	/// Only an enter callback is registered, so the exact goal is drawn once and no further random
	/// redraws happen.
	/// </summary>
	void ST_Decide1_Enter()
	{
		SetSpriteNum(_goalNum);
	}

	void SetSpriteNum(int val)
	{
		if(_spriteNum != null)
		{
			_spriteNum.SetNum(val, true);
		}
	}

	void Init()
	{
		// Replaces any serialized _spriteNum with this object's own component.
		_spriteNum = GetComponent<CommonSpriteNumber>();
		
		_spriteNum._mode = CommonSpriteNumber.Mode.GachaEffect;

		UISprite[]	spriteArr = new UISprite[5];
		spriteArr[0] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "nmber_0");
		spriteArr[1] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "nmber_00");
		spriteArr[2] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "nmber_000");
		spriteArr[3] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "nmber_0000");
		spriteArr[4] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "nmber_00000");
		_spriteNum._spriteNumArr = spriteArr;

		if(_twNum != null)
		{
			_twNum.PlayForward();
		}

		_stateMachine = new StateMachine<State>(State.Idle, this.ToString());
		_stateMachine.Add(State.Idle, null, ST_Idle, null);
		_stateMachine.Add(State.Decide4, null, ST_Decide4, null);
		_stateMachine.Add(State.Decide3, null, ST_Decide3, null);
		_stateMachine.Add(State.Decide2, null, ST_Decide2, null);
		// Decide1 has no update callback, so the machine stays there with the final number.
		_stateMachine.Add(State.Decide1, ST_Decide1_Enter, null, null);

		_initDone = true;
	}


	//------------------------------------------------------
	// MonoBehaviour methods
	//------------------------------------------------------
	void Awake()
	{
		Init();
	}

	void Reset()
	{
		_spriteNum = GetComponent<CommonSpriteNumber>();
		_twNum = GetComponent<NGUITweenNumeric>();

		_spriteChar0 = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "text_00");
		_spriteChar1 = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "text_01");

	}
}
