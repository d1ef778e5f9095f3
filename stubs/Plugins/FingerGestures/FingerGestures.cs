// Stand-in for the touch gesture library (FingerGestures): keeps the handlers registered on its events, and lets the
// host's taps and drags reach them (SimulateDown / SimulateMove / SimulateUp, SimulateTap) in the order a finger would
// raise them; Touches holds the fingers that are down.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void RotationBeginEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void RotationMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta);
	public delegate void RotationEndEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float totalRotationAngle);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerMoveEventHandler OnFingerMoveBegin;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;

	/// <summary>
	/// Gesture input is always on in the stand-in.
	/// </summary>
	public static readonly FingerGestures Instance = new FingerGestures();

	private static readonly List<Vector2> _touches = new List<Vector2>();
	private static Vector2 _startPos;
	private static float _downTime;
	private static bool _moved;

	/// <summary>
	/// Positions of the fingers that are down (the stand-in has one finger, index 0).
	/// </summary>
	public static IReadOnlyList<Vector2> Touches
	{
		get { return _touches; }
	}

	public static void SimulateDown(Vector2 pos)
	{
		_touches.Clear();
		_touches.Add(pos);
		_startPos = pos;
		_downTime = Time.time;
		_moved = false;
		if (OnFingerDown != null) {
			OnFingerDown(0, pos);
		}
	}

	/// <summary>
	/// The first move of a press also begins the move and the drag.
	/// </summary>
	public static void SimulateMove(Vector2 pos)
	{
		if (_touches.Count == 0) {
			return;
		}
		Vector2 delta = pos - _touches[0];
		_touches[0] = pos;
		if (!_moved) {
			_moved = true;
			if (OnFingerMoveBegin != null) {
				OnFingerMoveBegin(0, pos);
			}
			if (OnFingerDragBegin != null) {
				OnFingerDragBegin(0, pos, _startPos);
			}
		}
		if (OnFingerMove != null) {
			OnFingerMove(0, pos);
		}
		if (OnFingerDragMove != null) {
			OnFingerDragMove(0, pos, delta);
		}
	}

	/// <summary>
	/// A press released without moving is also a tap.
	/// </summary>
	public static void SimulateUp(Vector2 pos)
	{
		if (_touches.Count == 0) {
			return;
		}
		_touches.Clear();
		if (OnFingerUp != null) {
			OnFingerUp(0, pos, Time.time - _downTime);
		}
		if (!_moved && OnFingerTap != null) {
			OnFingerTap(0, pos);
		}
	}

	public static void SimulateTap(Vector2 screenPos)
	{
		SimulateDown(screenPos);
		SimulateUp(screenPos);
	}
}
