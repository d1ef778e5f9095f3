/*
 * Reveals a message a little at a time for a typewriter effect. PlayMessage clears earlier
 * progress and starts playback; the caller then calls UpdateOutside each frame and shows the
 * returned text. That text grows one character per step, with a wait from DramaUtil between steps.
 * Once the whole message is out, the state becomes Wait and the full text keeps being returned
 * until the next PlayMessage. IsEnd reports that point, and it is also true before anything has
 * played.
 */
using UnityEngine;

// メッセージ表示ボックスの制御
public class CommonMessageModifier
{
    enum State
    {
        None,		// 停止状態。
        PlayMsg,	// 再生中
        Wait,		// WAIT中
    };
    State _state;

    string _curOrgMsg; // 現在再生中メッセージ
    int _curOffset;
    string _curModifiedMsg;

    /// <summary>
    /// Remaining wait in seconds; while it is above 0, the previous partial text is returned
    /// unchanged.
    /// </summary>
    float _counter;	// 切り替えタイミング用カウンタ

    public CommonMessageModifier()
    {
    }

    public string GetOrgMsg()
    {
        return _curOrgMsg;
    }

    /// <summary>
    /// メッセージの表示
    /// </summary>
    /// <param name="orgMsg">orgMsg 表示したいメッセージ</param>
    public void PlayMessage(string orgMsg)
    {
        Reset();
        _curOrgMsg = orgMsg;
        _state = State.PlayMsg;
    }

    /// <summary>
    /// PlayMessageで開始したメッセージ表示が終了したか
    /// </summary>
    public bool IsEnd()
    {
        return _state == State.Wait || _state == State.None;
    }

    /// <summary>
    /// 途中で停止したらオールクリアしたい
    /// </summary>
    public void Reset()
    {
        // Only progress is cleared; the state is left as it was, and PlayMessage sets it
        // afterwards.
        _curOrgMsg = null;
        _curOffset = 0;
        _curModifiedMsg = null;
        _counter = 0f;
    }

    /// <summary>
    /// 時間 停止中には使わない！ 
    /// </summary>
    /// <param name="dt"></param>
    public string UpdateOutside(float dt)
    {
        switch (_state)
        {
            case State.PlayMsg: return UpdatePlayMsg(dt);
            case State.Wait: return _curOrgMsg;
        }
        return null;
    }

    /// <summary>
    /// メッセージ表示
    /// (カウンタが0よりも大きいときは表示を進めない)
    /// </summary>
    /// <param name="dt"></param>
    string UpdatePlayMsg(float dt)
    {

        if (string.IsNullOrEmpty(_curOrgMsg))
        {
            // A null or empty message finishes at once and yields null rather than text.
            _state = State.Wait;
            return null;
        }

        // この変数は終わった判定に使わせてもらう。
        if (_curOffset >= _curOrgMsg.Length)
        {
            _state = State.Wait;
            return _curOrgMsg;
        }

        _counter -= Time.deltaTime;
        if (_counter > 0)
        {
            return _curModifiedMsg;
        }


        string str = _curOrgMsg.Substring(0, _curOffset);
        if (_curOffset == 0)
        {
            str = null;
        }

        string rest = _curOrgMsg.Substring(_curOffset);

        char[] splitChar = new[] { '\r', '\n' };
        // Only the first line of the unrevealed rest is examined, and it decides whether the next
        // step is a control code or a single character.
        var lines = rest.Split(splitChar, System.StringSplitOptions.RemoveEmptyEntries);

        if (lines.Length == 0)
        {
            _state = State.Wait;
            return _curOrgMsg;
        }

        string instStr = string.Empty;
        // A line starting with '[' is added whole with no wait; "[-" takes 3 characters and other
        // codes take 8, and shorter lines are taken whole.
        if (lines[0].Length > 0 && lines[0][0] == '[')//一行全てが制御コードである場合の対応
        {
            if (lines[0].Length > 1 && lines[0][1] == '-')
            {
                instStr = lines[0].Substring(0, Mathf.Min(3, lines[0].Length));
                if (lines[0].Length == 3)
                {
                    instStr += System.Environment.NewLine;
                }
            }
            else
            {
                instStr = lines[0].Substring(0, Mathf.Min(8, lines[0].Length));
            }

            _counter = 0f;

        }
        else
        {
            int len = 1;

            var inst = string.Empty;
            // A one-character line is finished together with a newline, which also tells
            // GetWaitTime that a line is ending; e.g. for lines ab and cd, the steps add a, then b
            // with a newline, then c.
            if (lines[0].Length <= len)
            {
                len = lines[0].Length;
                inst = System.Environment.NewLine;
            }

            instStr = lines[0].Substring(0, len) + inst;
            _counter = GetWaitTime(instStr, lines[0], inst.Length > 0);
        }

        str += instStr;
        // The offset advances by everything added, including any newline, and is compared with the
        // message length to detect the end.
        _curOffset += instStr.Length;

        _curModifiedMsg = str;
        return str;
    }

    float GetWaitTime(string addStr, string lineStr, bool nextLine)
    {
        return DramaUtil.GetWaitTimeImpl(addStr, lineStr, nextLine, EventPlayer._msgWaitTime);
    }
}
