/*
 * Keeps a ring buffer of recent finger positions with real-time stamps and turns it into an
 * inertia offset for a dragged map camera. It also holds public fields for the drag's start
 * positions, target camera position and zoom scale. PushOldFingerPos records one sample per move,
 * and GetScreenOffset estimates the finger's velocity from those samples and scales it by a fixed
 * inertia time. ClearOldFingerPos or Reset empties the buffer, so the next push lands in slot 0,
 * which GetScreenOffset relies on while the buffer is still filling.
 */
using UnityEngine;

public class MapCameraInfo
{
    //--------------------------------------------------
    // 定数

    private const int kListMax = 5;     // リストサイズ
    /// <summary>
    /// Seconds over which the measured finger speed is projected; a 1000 px/s swipe yields 300 px
    /// before clamping.
    /// </summary>
    private const float kInertiaTime = 0.3f;
    
    //--------------------------------------------------
    // ピンチイン・ピンチアウト時の倍率
    public float _fMeterPerPixel;

	//--------------------------------------------------
	// Fingerを直前に押した時のスクリーン座標
	public Vector2	_vMoveFirstPressPos;

	//--------------------------------------------------
    // Fingerリスト
    private FingerLog[]     _fingerLogArr = new FingerLog[kListMax];
    /// <summary>
    /// Slot of the newest sample; -1 means nothing has been pushed since the last clear.
    /// </summary>
    private int             _fingerLogIdx = -1;

    //--------------------------------------------------
    // 指初めて押した時点のカメラ位置情報
    public Vector3 _vCamLocalPosFirstPress;

    //--------------------------------------------------
    // カメラ移動位置
    public Vector3 _DstCameraPos;
    

    //--------------------------------------------------
    // リストが満タンになったか？
    private bool _isFullLog = false;
    
    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // 指の位置をリストに入れる

    public void PushOldFingerPos(Vector2 v)
    {
        // Moves -1 to slot 0, and wraps slot 4 back to 0, where it overwrites the oldest sample.
        ++_fingerLogIdx;
        _fingerLogIdx %= kListMax;

        _fingerLogArr[_fingerLogIdx]._vFingerPos = v;
        _fingerLogArr[_fingerLogIdx]._fTime = Time.realtimeSinceStartup;

        if (_isFullLog == false)
        {
            // The fifth push after a clear is the first to reach slot 4; from then on the flag
            // stays true until ClearOldFingerPos.
            if (_fingerLogIdx >= kListMax - 1)
            {
                _isFullLog = true;
            }
        }
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // リスト内情報からカメラ移動量を求める

    public Vector2 GetScreenOffset( Vector2 fingerPos )
    {
        // リストが途中の場合
        if (_isFullLog == false)
        {
            FingerLog now = new FingerLog( fingerPos, Time.realtimeSinceStartup );
            FingerLog old0 = GetFingerLogDirect( 0 );

            Vector2 dir = CalcScreenOffsetDirByLog( now, old0 );

            // With no samples (index -1), progress becomes -1 and the distance helper returns 0,
            // giving a zero offset; with 2 to 4 samples, speed is averaged over at most the two
            // newest pairs, while direction runs from slot 0 to the live finger position.
            if ( _fingerLogIdx != 0 )
            {
                int progress = Mathf.Min( 2, _fingerLogIdx );

                float dist = CalcScreenOffsetDistByLog( 0, progress, dir );

                return dir * dist;
            }
            else
            {
                // With exactly one sample, speed is measured from that sample to the live
                // position.
                float dist = CalcScreenOffsetDist( now, old0, dir );

                return dir * dist;
            }
        }
        else
        {
            // Full buffer: only stored samples are used, with direction from the oldest to the
            // third-newest sample and speed averaged over pairs (1,2) and (2,3), so the newest
            // sample is left out.
            Vector2 dir = CalcScreenOffsetDirByLog( GetOldFingerLog(2), GetOldFingerLog(4) );

            float dist = CalcScreenOffsetDistByLog( 1, 3, dir );

            return dir * dist;
        }
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // リストからのベクトル算出

    private Vector2 CalcScreenOffsetDirByLog( FingerLog fingerLog0, FingerLog fingerLog1 )
    {
        // Unity's normalized yields a zero vector for a near-zero difference, so an unmoved finger
        // gives no direction and a zero offset.
        return ( fingerLog0._vFingerPos - fingerLog1._vFingerPos ).normalized;
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // 複数のリスト情報から
    // リストで保存している時間内に指が動いた距離を
    // 慣性時間分の移動量に計算し直す

    private float CalcScreenOffsetDistByLog(int idx0, int idx1, Vector2 dir)
    {
        if (idx0 >= idx1)
        {
            return 0.0f;
        }

        float speed = 0.0f;

        // Pairs each sample with the one before it; only motion along dir counts, so sideways
        // motion adds nothing and backward motion lowers the sum.
        for (int idx=idx0; idx<idx1; ++idx)
        {
            Vector2 distV = GetOldFingerLog(idx)._vFingerPos - GetOldFingerLog(idx+1)._vFingerPos;

            float dT = GetOldFingerLog(idx)._fTime - GetOldFingerLog(idx + 1)._fTime;

            // 差がほぼ0の場合は無視する
            if( dT > 0.001f )
            {
                float dist = Vector2.Dot( distV, dir );

                // 1秒時の移動量となる
                speed += dist / dT;
            }
        }

        // 指を止めた場合の移動量に修正
        float screenOffset = ( speed / ( idx1 - idx0 ) ) * kInertiaTime;

        // The average divides by every pair, including pairs skipped for a tiny dT. Example: two
        // pairs of 20 px in 0.02 s give (1000+1000)/2*0.3 = 300; negative results clamp to 0 and
        // large ones to 400.
        return Mathf.Clamp( screenOffset, 0, 400.0f );
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // リスト情報と現位置から慣性時間分の移動量を計算

    private float CalcScreenOffsetDist( FingerLog fingerLog0, FingerLog fingerLog1, Vector2 dir )
    {
        Vector2 distV = fingerLog0._vFingerPos - fingerLog1._vFingerPos;

        float dT = fingerLog0._fTime - fingerLog1._fTime;

        if ( dT > 0.001f )
        {
            float dist = Vector2.Dot( distV, dir );

            // Example: 10 px along dir in 0.05 s gives 200 px/s * 0.3 = 60.
            float speed = ( dist / dT ) * kInertiaTime;

            return Mathf.Clamp( speed, 0, 400.0f );
        }
        else
        {
            return 0.0f;
        }
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // pos[idx]のやつを返す
    // idx == 0 で一番最後に入れた値が帰ってくる

    private FingerLog GetOldFingerLog(int idx)
    {
        // Adding kListMax keeps the modulo non-negative; with newest slot 1, idx 3 gives (1-3+5)%5
        // = 3.
        int index = (_fingerLogIdx - idx + kListMax) % kListMax;
        return _fingerLogArr[index];
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // そのまま要素順で返す

    private FingerLog GetFingerLogDirect(int idx)
    {
        // Reads by physical slot rather than by age; an out-of-range index yields a
        // default-constructed FingerLog.
        if (0 <= idx && idx < _fingerLogArr.Length)
        {
            return _fingerLogArr[idx];
        }
        else
        {
            return new FingerLog();
        }
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // 指から帰ってきた情報を全て削除

    public void ClearOldFingerPos()
    {
        int count = _fingerLogArr.Length;
        for (int index = 0; index < count; ++index)
        {
            _fingerLogArr[index].Reset();
        }

        // Back to -1 so the next push writes slot 0 again.
        _fingerLogIdx = -1;
        _isFullLog = false;
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // リセット

    public void Reset()
    {
        ClearOldFingerPos();

        _vMoveFirstPressPos = Vector2.zero;
        _vCamLocalPosFirstPress = Vector3.zero;

        _DstCameraPos = Vector3.zero;
    }

    /////////////////////////////////////////////////////////
    //--------------------------------------------------
    // デバッグ用メッセージ

    public string GetDebugMessage()
    {
        string str = string.Format("fingerLogIdx={0}\n",_fingerLogIdx);

        // Slots are listed in array order, not by age; fingerLogIdx shows which slot is newest.
        for( int i=0; i<_fingerLogArr.Length; ++i )
        {
            str += string.Format("t={0} pos={1}\n",_fingerLogArr[i]._fTime,_fingerLogArr[i]._vFingerPos);
        }

        return str;
    }
}
