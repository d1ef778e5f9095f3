/*
 * A serializable pair of a 2D finger position and a float time, with a constructor and a reset to
 * zero.
 */
using UnityEngine;

[System.Serializable]
public struct FingerLog
{
    // 計算時に *Time.deltaTimeをかけてください
    public Vector2 _vFingerPos;
    public float _fTime;
    
    public FingerLog(Vector2 v, float f)
    {
        _vFingerPos = v;
        _fTime      = f;
    }

    public void Reset()
    {
        _vFingerPos = Vector2.zero;
        _fTime      = 0.0f;
    }

}
