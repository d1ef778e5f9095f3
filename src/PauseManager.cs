/*
 * Chooses the frame delta by a global pause flag: unscaled while paused, scaled otherwise.
 */
using UnityEngine;

public class PauseManager
{
    public static bool IsPause = false;

    public static float GetDeltaTime()
    {
        if (IsPause) return Time.unscaledDeltaTime;
        else return Time.deltaTime;
    }
}
