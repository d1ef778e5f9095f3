/*
 * Keeps a rolling log of the most recent finger-gesture callbacks and draws it as an on-screen
 * label. Add enqueues each event with an optional message and drops the oldest entry once the
 * configured maximum is reached. OnGUIOutside uses GUI.Label, so it has to be called from an OnGUI
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フィンガージェスチャーのデバッグログ用クラス
/// </summary>
public class DebugFingerGestureLog
{
    public enum CallbackType
    {
        OnFingerDown, //指が触れた
        OnFingerMoveBegin, //指の移動開始
        OnFingerMove, //指を触れて移動中
        OnFingerUp, //指が離れた
        OnTwoFingerDragBegin, //二本指の移動開始
        OnTwoFingerDragMove, //二本指の移動中
        OnTwoFingerDragEnd, //二本指の移動終了
        OnRotateBegin, //回転開始
        OnRotateMove, //回転移動
        OnRotateEnd, //回転終了
    }

    /// <summary>
    /// ジェスチャ情報
    /// </summary>
    public class GestureInfo
    {
        public CallbackType _callbackType;
        public string _additionalMessage;
    }

    private Queue<GestureInfo> _debugFingerGestureLogQueue;
    /// <summary>
    /// Overwritten by the constructor, which is the only way to create an instance.
    /// </summary>
    private int _logMax = 16;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="logMax">キューのセット数</param>
    public DebugFingerGestureLog(int logMax)
    {
        _logMax = logMax;
        _debugFingerGestureLogQueue = new Queue<GestureInfo>(logMax);
    }


    /// <summary>
    /// ログにキューを追加するメソッド（キューがオーバーしたら古いものから番号つぶれ）
    /// </summary>
    /// <param name="e">キュータイプ</param>
    /// <param name="message">メッセージ内容</param>
    public void Add(CallbackType e, string message = null)
    {
        // With logMax 16, the 17th Add removes the first entry, so the queue never grows past the
        // limit. logMax must be positive: with 0, Dequeue would be called on an empty queue, which
        // throws.
        if (_debugFingerGestureLogQueue.Count >= _logMax)
        {
            _debugFingerGestureLogQueue.Dequeue();
        }

        GestureInfo info = new GestureInfo();
        info._callbackType = e;
        info._additionalMessage = message;

        _debugFingerGestureLogQueue.Enqueue(info);
    }

    /// <summary>
    /// アウトプット
    /// </summary>
    public void OnGUIOutside()
    {
        string infoStr = string.Empty;
        GestureInfo[] gestureInfo = _debugFingerGestureLogQueue.ToArray();
        foreach (GestureInfo ge in gestureInfo)
        {
            // Entries with a message print the callback name, a space and the message; the rest
            // print the name alone, one line each.
            if (ge._additionalMessage != null)
            {
                infoStr += string.Format("{0} {1}\n", ge._callbackType, ge._additionalMessage);
            }
            else
            {
                infoStr += string.Format("{0}\n", ge._callbackType);
            }
        }
        // The label height grows by 24 pixels per entry, so 16 entries give 384 pixels. Entries
        // appear oldest first.
        GUI.Label(new Rect(32.0f, 0.0f, 356.0f, 24 * gestureInfo.Length), infoStr);
    }

}   
