/*
 * Shows and hides a panel through a StateMachine. Entering Hide disables the UIPanel and leaving
 * it enables it. Bringin goes to TweenForward, and Update polls tweenFactor until it reaches 1,
 * then moves to Idle; with AnimType.None it jumps to Idle at once. Dismiss reverses until the
 * factor reaches 0, then goes to Hide or, with autoDestroy, to End and destroys the GameObject.
 */
using UnityEngine;

public class PanelTweenableBase : BaseObject
{
	public enum AnimType
	{
		None,
		Tween,
	}
	
	private enum State
	{
		Hide,
		TweenForward,
		Idle,
		TweenReverse,
		End,
	}
	
	public AnimType _animType = AnimType.Tween;
	
	UITweener _tweener;
	UIPanel _panel;

	StateMachine<State> _stateMachine;
	/// <summary>
	/// Set by Dismiss and read only when the close finishes.
	/// </summary>
	bool _autoDestroy = false;

	public bool IsShow()
	{
		return _stateMachine.CurrentState != State.Hide;
	}
	
	public bool IsHide()
	{
		return _stateMachine.CurrentState == State.Hide;
	}

	public void Bringin()
	{
		if( _animType == AnimType.None )
		{
			OnEndOpenAnim();
		}
		else
		{
			_stateMachine.SetNextStateImmediate( State.TweenForward );
		}
	}
	
	public void Dismiss( bool autoDestroy )
	{
		_autoDestroy = autoDestroy;
		if( _animType == AnimType.None )
		{
			OnEndCloseAnim();
		}
		else
		{
			_stateMachine.SetNextStateImmediate( State.TweenReverse );
		}
	}
	
	void Awake()
	{
		AwakeImpl();
	}
	
	/// <summary>
	/// Subclasses that override this must call it, or _stateMachine stays null and Update fails.
	/// </summary>
	protected virtual void AwakeImpl()
	{
		_panel = GetComponent<UIPanel>();
		_tweener = GetComponent<UITweener>();
		
		_stateMachine = new StateMachine<State>( State.Hide, this.ToString() );
		SetupState();
	}
	
	void SetupState()
	{
		// Only Hide, TweenForward and TweenReverse get handlers; Idle and End are plain resting
		// states.
		_stateMachine.Add( State.Hide, ST_Hide_Enter, null, ST_Hide_Exit );
		_stateMachine.Add( State.TweenForward, ST_TweenForward_Enter, ST_TweenForward );
		_stateMachine.Add( State.TweenReverse, ST_TweenReverse_Enter, ST_TweenReverse );
	}
	
	void Update()
	{
		_stateMachine.Update();
	}
	
	// パネル非アクティブ
	void ST_Hide_Enter()
	{
		_panel.enabled = false;
	}
	
	// パネルアクティブ
	void ST_Hide_Exit()
	{
		_panel.enabled = true;
	}
	
	// 表示トゥイーン開始
	void ST_TweenForward_Enter()
	{
		if( _tweener != null )
		{
			_tweener.PlayForward();
		}
	}

	// 表示トゥイーン
	void ST_TweenForward()
	{
		if( _tweener.tweenFactor >= 1.0f )
		{
			OnEndOpenAnim();
		}
	}
	
	// 非表示トゥイーン開始
	void ST_TweenReverse_Enter()
	{
		if( _tweener != null )
		{
			_tweener.PlayReverse();
		}
	}
	
	// 非表示トゥイーん
	void ST_TweenReverse()
	{
		if( _tweener.tweenFactor <= 0.0f )
		{
			OnEndCloseAnim();
		}
	}

	private void OnEndOpenAnim()
	{
		_stateMachine.SetNextStateImmediate( State.Idle );
	}

	private void OnEndCloseAnim()
	{
		// End is entered before Destroy, so IsShow still reports true for the rest of the frame.
		if( _autoDestroy )
		{
			_stateMachine.SetNextStateImmediate( State.End );
			Destroy( this.cachedGameObject );
		}
		else
		{
			_stateMachine.SetNextStateImmediate( State.Hide );
		}
	}
	
}
