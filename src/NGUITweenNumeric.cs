/*
 * A UITweener that interpolates an integer from from to to, keeping both the truncated int and the
 * raw float.
 */
using UnityEngine;

/// <summary>
/// 数値アニメーション
/// </summary>
public class NGUITweenNumeric : UITweener {
	UIRect	mRect;
	int		mCurValue;

	/// <summary>
	/// Current tweened value.
	/// </summary>
	public int	value {
		get {
			return mCurValue;
		}
		set {
			mCurValue = value;
		}
	}

	public float	valueFloat{
		get;
		set;
	}
	public int	from = 1;
	public int	to = 1;

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) 
	{
		float val_f = Mathf.Lerp(from, to, factor);
		// The cast truncates, e.g. Lerp(0, 10, 0.55) = 5.5 gives 5.
		value = (int)val_f;
		valueFloat = val_f;
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public NGUITweenNumeric Begin (GameObject go, float duration, int val)
	{
		NGUITweenNumeric comp = UITweener.Begin<NGUITweenNumeric>(go, duration);
		// Starts from the last tweened value, so repeated Begin calls continue where the previous
		// tween stopped.
		comp.from	= comp.value;
		comp.to		= val;

		if (duration <= 0f)
		{
			// A zero or negative duration jumps straight to the end value.
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue () { from = (int)value; }
	public override void SetEndToCurrentValue () { to = (int)value; }
}
