/*
 * Runs a timed mode on its own Transform: Initialize sets the mode and a countdown, and each
 * Update subtracts the frame time and switches to None once the countdown reaches zero. In
 * ResetScale mode, localScale is forced to Vector3.one on every Update until then, so any scale
 * change made during that time is undone on the next frame.
 */
using UnityEngine;

public class MotionUtil : MonoBehaviour
{
    public Transform Parent
    {
        get { return _transform; }
    }

    private Transform _transform;       // ぶちこんだObjectのTransform
    private float _counter;             // モードを切り替えるタイミングを管理するカウンター
    private eUtilMode _mode;            // モード管理

    // Awake
    private void Awake()
    {
        _transform = this.transform;
        // Starting at zero means Update drops to None on the first frame if Initialize has not
        // been called.
        _counter = 0;
    }

    // 初期化
    // 引数：initialScaleの場合、何秒でもとのScaleに戻すか
    public void Initialize(eUtilMode mode, float time)
    {
        _mode = mode;
        _counter = time;
    }

    // モードに応じて関数を呼ぶだけ
    private void Update()
    {
        _counter -= Time.deltaTime;
        // With a time of zero or less, the first Update ends the mode before the switch, so
        // ResetScale never acts.
        if (_counter <= 0)
        {
            _mode = eUtilMode.None;
        }

        switch (_mode)
        {
            case eUtilMode.ResetScale:
                {
                    SetModeInitialScale();
                }
                break;
            default: break;
        }
    }

    // 初期Scaleに戻す処理
    private void SetModeInitialScale()
    {
        _transform.localScale = Vector3.one;
    }

    public enum eUtilMode
    {
        None,               // 何もしない
        ResetScale,         // Scaleを戻す場合
    }
}
