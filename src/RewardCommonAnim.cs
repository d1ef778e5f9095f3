/*
 * Wraps an Animation, remembering the clip last started by PlayAnim so it can be jumped to its end
 * or to a set time.
 */
using UnityEngine;

public class RewardCommonAnim : BaseObject
{

	[SerializeField]
	Animation mAnimCtr = null;
	public Animation _animCtr {
		get {
			return mAnimCtr;
		}
	}

	string _curAnimName; // 現在再生中のアニメーション名

	public void PlayAnim(string sz)
	{
		_curAnimName = sz;
		_animCtr.Play(sz);
	}

	/// <summary>
	/// Does nothing if no clip was played, the state is missing, or it is no longer enabled. Sample
	/// applies the final pose this frame.
	/// </summary>
	public void SkipAnimToEnd()
	{
		if(string.IsNullOrEmpty(_curAnimName))
		{
			return;
		}

		AnimationState	animState = _animCtr[_curAnimName];
		if(animState == null)
		{
			return;
		}

		if(!animState.enabled)
		{
			return;
		}

		animState.normalizedTime = 1.0f;
		_animCtr.Sample();
	}

	/// <summary>
	/// Unlike SkipAnimToEnd, it sets time without sampling.
	/// </summary>
	public void	SkipAnimTo(float time)
	{
		if(string.IsNullOrEmpty(_curAnimName))
		{
			return;
		}
		
		AnimationState	animState = _animCtr[_curAnimName];
		if(animState == null)
		{
			return;
		}

		if(!animState.enabled)
		{
			return;
		}

		animState.time = time;
	}

	/// <summary>
	/// Leaves _curAnimName unchanged, so the skip methods still act on the last PlayAnim clip.
	/// </summary>
	public void PlayAnimQueued(string sz)
	{
		_animCtr.PlayQueued(sz);
	}

	public bool IsDone()
	{
		return !_animCtr.isPlaying;
	}

	public bool IsDone(string sz)
	{
		return !(_animCtr.IsPlaying(sz));
	}

	public void StopAnim()
	{
		_animCtr.Stop();
	}

	public AnimationState FindAnimationState(string sz)
	{
		return _animCtr[sz];
	}

	void Reset()
	{
		mAnimCtr = WidgetUtil.GetComponentWarn<Animation>(this);
	}
}
