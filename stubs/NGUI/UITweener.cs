// Stand-in for the UI library (NGUI): UITweener and the tweens the game names (position, scale, alpha, colour). A
// tween waits its delay, runs its length in the way it is played, shows each step through its curve, and at its end
// tells who listens (onFinished, or a message to its receiver) and stops, unless one of them sent it back.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// The tween whose end is being told.
	/// </summary>
	public static UITweener current;

	/// <summary>
	/// The curve a tween's steps follow: straight, or bouncing in at its start.
	/// </summary>
	public enum Method
	{
		Linear,
		BounceIn,
	}

	/// <summary>
	/// Once stops at the end; Loop starts again from the other end.
	/// </summary>
	public enum Style
	{
		Once,
		Loop,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;

	/// <summary>
	/// Kept as set: only easing curves have a steeper form, and the game's tweens bounce or go straight.
	/// </summary>
	public bool steeperCurves = false;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	// Kept across Instantiate as a prefab's link (typed Object so the host fills no stand-in for it).
	[SerializeField] Object mEventReceiver;

	/// <summary>
	/// The object told at the end by the message named callWhenFinished, with this tween.
	/// </summary>
	public GameObject eventReceiver { get { return mEventReceiver as GameObject; } set { mEventReceiver = value; } }

	public string callWhenFinished;

	// How far along the tween is (0 to 1), the way it runs (1 forward, -1 back), whether its time has started
	// (else the next update starts it), and when its delay is over.
	float mFactor = 0f;
	float mWay = 1f;
	bool mTiming = false;
	float mStartAt = 0f;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	public Direction direction { get { return mWay < 0f ? Direction.Reverse : Direction.Forward; } }

	float Now { get { return ignoreTimeScale ? Time.unscaledTime : Time.time; } }

	void StartTime()
	{
		mTiming = true;
		mStartAt = Now + delay;
	}

	protected virtual void Start()
	{
		if (!mTiming) StartTime();
		Sample(mFactor, false);
	}

	/// <summary>
	/// One step: the frame's time (once the delay is over) moves the tween along its way by the time over its
	/// length; a tween of no length is at its end at once.
	/// </summary>
	protected virtual void Update()
	{
		if (!mTiming) {
			StartTime();
			Sample(mFactor, false);
			return;
		}
		if (Now < mStartAt) return;
		float step = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor += duration > 0f ? mWay * step / duration : mWay;
		if (style == Style.Loop) {
			mFactor -= Mathf.Floor(mFactor);
			Sample(mFactor, false);
		} else if (mWay > 0f ? mFactor >= 1f : mFactor <= 0f) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			Finish();
		} else {
			Sample(mFactor, false);
		}
	}

	// Tells who listens that the tween is at its end; it stops there unless one of them set it going again.
	void Finish()
	{
		UITweener before = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		} finally {
			current = before;
		}
		if (mWay > 0f ? mFactor >= 1f : mFactor <= 0f) enabled = false;
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }

	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	/// <summary>
	/// Shows the tween at that point of its way, through its curve.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		if (method == Method.BounceIn) t = 1f - Bounce(1f - t);
		OnUpdate(t, isFinished);
	}

	/// <summary>
	/// A ball let fall onto the end: it lands at a fifth of the way, bounces twice, each time lower, and rests at 1.
	/// </summary>
	static float Bounce(float t)
	{
		return 1f - Mathf.Abs(Mathf.Cos(t * Mathf.PI * 2.5f)) * (1f - t) * (1f - t);
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>
	/// Runs the tween on from where it is, forward or back; a stopped one starts its time (and its delay) now.
	/// </summary>
	public void Play(bool forward = true)
	{
		mWay = forward ? 1f : -1f;
		if (!enabled) {
			enabled = true;
			StartTime();
		}
		Sample(mFactor, false);
	}

	/// <summary>
	/// Back to the start of its way (the end, for one played back); its time starts again at the next update.
	/// </summary>
	public void ResetToBeginning()
	{
		mTiming = false;
		mFactor = mWay < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// The tween of that kind on the object (added if it has none), set to run once, forward from its start, over
	/// the duration; its time starts at its next update.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.style = Style.Once;
		tween.mFactor = 0f;
		tween.mWay = 1f;
		tween.mTiming = false;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.enabled = true;
		return tween;
	}

	// A tween begun with no length shows its end and stops.
	protected void EndAtOnce()
	{
		Sample(1f, true);
		enabled = false;
	}

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Transform cachedTransform { get { return transform; } }

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = tween.value;
		tween.to = pos;
		if (duration <= 0f) tween.EndAtOnce();
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.value;
		tween.to = scale;
		if (duration <= 0f) tween.EndAtOnce();
		return tween;
	}
}

/// <summary>
/// The alpha of the widget or panel on the object (or, without one, the first below it).
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mAlpha = 1f;

	UIRect rect {
		get {
			if (mRect == null) mRect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	public float value {
		get { return rect != null ? rect.alpha : mAlpha; }
		set {
			mAlpha = value;
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

/// <summary>
/// The colour of the widget on the object.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Color mColor = Color.white;

	UIWidget widget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

	public Color value {
		get { return widget != null ? widget.color : mColor; }
		set {
			mColor = value;
			if (widget != null) widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		if (duration <= 0f) tween.EndAtOnce();
		return tween;
	}
}
