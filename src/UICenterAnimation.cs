/*
 * Poses an animation clip by an item's distance from the centre. Proc maps the distance to
 * normalized time, and SetNormalizedTime samples that single pose with the state disabled, so the
 * clip never plays on its own.
 */
using UnityEngine;

public class UICenterAnimation : UICenterProcBase
{
	private const float kAnimTimeMax = 1f;

	[SerializeField]
	private Animation _animCtr;

	[SerializeField]
	private AnimationClip _targetAnimClip;

	[SerializeField]
	private float _distCriteria = 400f;

	private AnimationState _targetAnimState;

	public void SetNormalizedTime(float t)
	{
		_targetAnimState.normalizedTime = Mathf.Clamp01(t);
		_targetAnimState.enabled = true;
		_animCtr.Sample();
		_targetAnimState.enabled = false;
	}

	private void Awake()
	{
		if (!(_animCtr == null) && !(_targetAnimClip == null))
		{
			_animCtr.Play(_targetAnimClip.name);
			_targetAnimState = _animCtr[_targetAnimClip.name];
			// Starts at the end pose; if the animation or the clip is missing, _targetAnimState
			// stays null and Proc does nothing.
			SetNormalizedTime(1f);
		}
	}

	protected override void Proc(float dist)
	{
		if (!(_animCtr == null) && !(_targetAnimState == null))
		{
			// The line falls from 1 at distance 0 to 0 at _distCriteria. With the default 400,
			// distance 200 gives 0.5. Distances of 400 or more clamp to 0, and negative distances
			// clamp to 1.
			float t = (0f - 1f / _distCriteria) * dist + 1f;
			SetNormalizedTime(t);
		}
	}
}
