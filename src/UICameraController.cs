/*
 * Tracks whether UI input is on, so EnableTouch and DisableTouch call SequenceManager.EnableInput
 * only on a real change; repeated calls of the same kind do nothing.
 */
using UnityEngine;

public class UICameraController
{
// メンバ変数
    private State _state = State.Active;     // 初期状態はActive.

// 公開メソッド
    // 초기화.
    public void Init()
    {
    }

    // 有効化.
    public void EnableTouch()
    {
        if( _state != State.Deactive )   // 無効化されていないなら何もしない.処理を弾いて問題ない.
        {
            return;
        }

        // 入力を有効化.
        SequenceManager.EnableInput( true );
        _state = State.Active;
    }

    // 無効化.
    public void DisableTouch()
    {
        if( _state != State.Active )    // 有効化されていないなら何もしない.処理を弾いて問題ない.
        {
            return;
        }

        // コールバックを抑制.
        SequenceManager.EnableInput(false); // false:UICameraのイベントを無効化
        // The state flips only after the call, so a disable is always matched by the next enable.
        _state = State.Deactive;
    }
// 列挙子
    private enum State
    {
        Active = 0,
        Deactive,
    };
}
