/*
 * Interfaces for background dragging: one tests whether a local position lies in an ignored area,
 * and the other registers finger handlers.
 */
using UnityEngine;

public interface IDragBgIgnoreInfo
{
	bool IsInArea(Vector3 localPos);
}

public interface IGadgetTouchController
{
	/// <summary>
	/// Every Add method has a Remove counterpart that takes the same delegate type.
	/// </summary>
	void AddFingerDown(FingerGestures.FingerDownEventHandler handler);
	void AddFingerMoveBegin(FingerGestures.FingerMoveEventHandler handler);
	void AddFingerMove(FingerGestures.FingerMoveEventHandler handler);
	void AddFingerUp(FingerGestures.FingerUpEventHandler handler);
	void RemoveFingerDown(FingerGestures.FingerDownEventHandler handler);
	void RemoveFingerMoveBegin(FingerGestures.FingerMoveEventHandler handler);
	void RemoveFingerMove(FingerGestures.FingerMoveEventHandler handler);
	void RemoveFingerUp(FingerGestures.FingerUpEventHandler handler);
}
