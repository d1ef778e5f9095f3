// Stand-in for the UI library (NGUI): the parts that answer touches (UIEventTrigger, UIButtonColor, UIButton, UIButtonOffset, UIButtonMessage, UIToggle).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its lists when the object is touched.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragOut = new List<EventDelegate>();

	void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }

	void OnClick() { EventDelegate.Execute(onClick); }

	void OnDragOut() { EventDelegate.Execute(onDragOut); }
}

/// <summary>
/// Tints the target widget by the button's state (normal, hover, pressed, disabled).
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	GameObject mTweenTarget;

	/// <summary>
	/// The object whose widget is tinted; this object unless set.
	/// </summary>
	public GameObject tweenTarget { get { return mTweenTarget; } set { mTweenTarget = value; } }

	public Color hover = new Color(0.9f, 0.9f, 0.9f, 1f);
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	/// <summary>
	/// The target's colour in the normal state.
	/// </summary>
	public Color defaultColor {
		get {
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set {
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) UpdateColor(true);
		}
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (mTweenTarget == null) mTweenTarget = gameObject;
		mWidget = mTweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void OnEnable()
	{
		if (mInitDone) SetState(isEnabled ? State.Normal : State.Disabled, true);
	}

	protected virtual void OnDisable()
	{
		if (!mInitDone || mTweenTarget == null) return;
		SetState(State.Normal, true);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	protected virtual void OnDragOver()
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		SetState(State.Pressed, false);
	}

	protected virtual void OnDragOut()
	{
		if (!isEnabled) return;
		if (!mInitDone) OnInit();
		SetState(State.Normal, false);
	}

	public virtual void SetState(State state, bool immediate)
	{
		if (!mInitDone) OnInit();
		if (mState == state) return;
		mState = state;
		UpdateColor(immediate);
	}

	/// <summary>
	/// Tweens the target's colour to the current state's colour, or sets it at once.
	/// </summary>
	protected void UpdateColor(bool instant)
	{
		if (mTweenTarget == null || mWidget == null) return;
		Color c;
		switch (mState) {
		case State.Hover: c = hover; break;
		case State.Pressed: c = pressed; break;
		case State.Disabled: c = disabledColor; break;
		default: c = mDefaultColor; break;
		}
		TweenColor tc = TweenColor.Begin(mTweenTarget, duration, c);
		if (instant && tc != null) {
			tc.value = tc.to;
			tc.enabled = false;
		}
	}
}

/// <summary>
/// A button: tints by state, shows its normal sprite, and runs onClick when clicked while enabled.
/// </summary>
public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	string mNormalSprite;

	/// <summary>
	/// Enabled while the component is, and its collider too where it has one.
	/// </summary>
	public override bool isEnabled {
		get {
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set {
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) {
				col.enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			} else {
				enabled = value;
			}
		}
	}

	/// <summary>
	/// The sprite the target shows in the normal state.
	/// </summary>
	public string normalSprite {
		get {
			if (!mInitDone) OnInit();
			return mNormalSprite;
		}
		set {
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			UISprite sprite = mWidget as UISprite;
			if (sprite != null && mState == State.Normal) sprite.spriteName = value;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		UISprite sprite = mWidget as UISprite;
		if (sprite != null && mNormalSprite == null) mNormalSprite = sprite.spriteName;
	}

	protected virtual void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>
/// Shifts the object a little while the button is pressed.
/// </summary>
public class UIButtonOffset : MonoBehaviour
{
	Vector3 mPressed = new Vector3(2f, -2f);
	float mDuration = 0.2f;
	Vector3 mPos;
	bool mStarted = false;

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) {
			mPos = transform.localPosition;
			mStarted = true;
		}
		TweenPosition.Begin(gameObject, mDuration, isPressed ? mPos + mPressed : mPos);
	}
}

/// <summary>
/// Sends a message to the target when the button is clicked.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	// Kept across Instantiate as a prefab's link (typed Object so the host fills no stand-in for it).
	[SerializeField] Object mTarget;

	/// <summary>
	/// The object that gets the message; this object unless set.
	/// </summary>
	public GameObject target { get { return mTarget as GameObject; } set { mTarget = value; } }

	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A check box: a click flips its value, and a change runs onChange.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mValue = false;

	public bool value {
		get { return mValue; }
		set {
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}
