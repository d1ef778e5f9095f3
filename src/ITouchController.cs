/*
 * Declares a contract for adding and removing FingerGestures rotation begin, move and end
 * handlers, so callers can subscribe to rotation gestures without knowing the concrete controller.
 */
using UnityEngine;

// Itouchcontroller provides a common interace for touching states
public interface ITouchController
{
    void AddRotationBegin(FingerGestures.RotationBeginEventHandler handler);
    void AddRotationMove(FingerGestures.RotationMoveEventHandler handler);
    void AddRotationEnd(FingerGestures.RotationEndEventHandler handler);
    void RemoveRotationBegin(FingerGestures.RotationBeginEventHandler handler);
    void RemoveRotationMove(FingerGestures.RotationMoveEventHandler handler);
    void RemoveRotationEnd(FingerGestures.RotationEndEventHandler handler);
}
