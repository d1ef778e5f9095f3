/*
 * Adapts the static FingerGestures events to the IGadgetTouchController interface: callers
 * subscribe and unsubscribe through an instance, but every handler is attached to the same global
 * static events, whichever instance is used.
 */
using UnityEngine;

public class GadgetTouchByFingerGesture : MonoBehaviour, IGadgetTouchController {

	/// <summary>
	/// Each Add has a matching Remove, and callers should pair them: because the events are static,
	/// a handler that is never removed keeps being called, and its target stays referenced, after
	/// the subscriber is gone.
	/// </summary>
	public void AddFingerDown(FingerGestures.FingerDownEventHandler handler)
	{
		FingerGestures.OnFingerDown += handler;
	}

	public void AddFingerMoveBegin(FingerGestures.FingerMoveEventHandler handler)
	{
		FingerGestures.OnFingerMoveBegin += handler;
	}
	public void AddFingerMove(FingerGestures.FingerMoveEventHandler handler)
	{
		FingerGestures.OnFingerMove += handler;
	}
	public void AddFingerUp(FingerGestures.FingerUpEventHandler handler)
	{
		FingerGestures.OnFingerUp += handler;
	}

	public void RemoveFingerDown(FingerGestures.FingerDownEventHandler handler)
	{
		FingerGestures.OnFingerDown -= handler;
	}

	public void RemoveFingerMoveBegin(FingerGestures.FingerMoveEventHandler handler)
	{
		FingerGestures.OnFingerMoveBegin -= handler;
	}
	public void RemoveFingerMove(FingerGestures.FingerMoveEventHandler handler)
	{
		FingerGestures.OnFingerMove -= handler;
	}
	public void RemoveFingerUp(FingerGestures.FingerUpEventHandler handler)
	{
		FingerGestures.OnFingerUp -= handler;
	}
}
