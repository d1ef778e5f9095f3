using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// ウィンドウのアニメーションを制御する.
/// 現在はTweenかAnimationのどちらか
/// </summary>
public class CommonWindowAnimator : MonoBehaviour
{
	public enum TweenMode
	{
		Tweener,
		Animation,
	}
	/// <summary>
	/// Set to Animation by the Init overload that takes animation names.
	/// </summary>
	private TweenMode _twMode = TweenMode.Tweener;

	[SerializeField]
	private UITweener _tweener = null;

	[SerializeField]
	private Animation _animCtr = null;


	private Func<bool> _onNeedDismiss = null;
	private State _state = State.None;
	private IEnumerator _coMain = null;

	private string _inAnimName;
	private string _outAnimName;



	/// <summary>
	/// The dismiss predicate is polled every frame while idle, so it must be set before Bringin.
	/// </summary>
	public void Init(Func<bool> func)
	{
		_onNeedDismiss = func;
	}

	public void Init(Func<bool> func, string inAnim, string outAnim)
	{
		_onNeedDismiss = func;
		_inAnimName    = inAnim;
		_outAnimName   = outAnim;
		_twMode        = TweenMode.Animation;
	}



	// ------------------------------------------------------------


	/// <summary> ウィンドウを出す </summary>
	public void Bringin()
	{
		// Restarting stops any running sequence first so two coroutines never drive the same
		// tweener.
		_state = State.None;
		if( _coMain != null )
		{
			StopCoroutine( _coMain );
		}

		if( _twMode == TweenMode.Tweener )
		{
			_coMain = CoMainTweener();
		}
		else
		{
			_coMain = CoMainAnimation();
		}
		StartCoroutine( _coMain );
	}


	/// <summary> 終了しているかどうか </summary>
	public bool IsEnd()
	{
		return ( _state == State.End );
	}


	// ------------------------------------------------------------

	private enum State
	{
		None,
		In,
		Idle,
		Out,
		End,
	}

	/// <summary> TWeen用のメインループ </summary>
	private IEnumerator CoMainTweener()
	{
		_tweener.tweenFactor = 0f;
		_tweener.PlayForward();
		_state = State.In;
		while( _tweener.tweenFactor < 1f )
		{
			yield return null;
		}
		_state = State.Idle;

		while( _onNeedDismiss() == false )
		{
			yield return null;
		}

		_tweener.PlayReverse();
		// State is Out while the close runs, so IsEnd becomes true only after the reverse tween
		// or out clip finishes.
		_state = State.Out;
		while( _tweener.tweenFactor > 0f )
		{
			yield return null;
		}
		_state = State.End;
	}

	/// <summary> アニメーション用のメインループ </summary>
	private IEnumerator CoMainAnimation()
	{
		_animCtr.Play(_inAnimName);
		_state = State.In;
		while(_animCtr.isPlaying)
		{
			yield return null;
		}
		_state = State.Idle;

		while(_onNeedDismiss() == false)
		{
			yield return null;
		}

		_animCtr.Play(_outAnimName);
		_state = State.Out;
		while(_animCtr.isPlaying)
		{
			yield return null;
		}
		_state = State.End;
	}
}
