/*
 * Downloads all missing asset data on request and shows the progress on a gauge, through a state
 * machine ticked by UpdateOutside. Idle waits for the single button or an exit. HttpCheck fetches
 * the deliver file list once, and updateState then picks InfoNoNeedDL, HttpDownload or ErrorCheck.
 * HttpDownload updates the gauge until the queue empties (DownloadSuccess), the button is pressed
 * again (CancelDownload) or the network drops (DownloadFailWait). A failed wait retries the
 * download up to four times, then moves to DownloadFail. Dialogs return to Idle, or restart
 * HttpCheck on retry.
 */
using UnityEngine;
using System.Collections.Generic;

/// @brief 全データダウンロード画面クラス
public class PanelOptionDownloadAll : PanelOptionBase
{
    const string kHttpErrorFailDownload    = "通信エラーが発生したため\nデータのダウンロードに失敗しました。";
    const string kResPath                = "2D_WC/Prefab/Option/DownloadAll/PanelOptionDownloadAll";

    Color kDisableBtnColor = new Color(80.0f / 255.0f, 80.0f / 255.0f, 80.0f / 255.0f);

    [SerializeField]
    TweenScale _twScale;

    [SerializeField]
    UIButton _BtnColor;

    UISlider _uiSlider;

    UILabel _labelDLRate;
    UILabel _labelStateName;

    /// <summary>
    /// Directories left out of both the missing-file query in updateState and the requests in
    /// DownloadRequest.
    /// </summary>
    List<string> _excludePathList;

    const float kWaitTimer = 1.0f;

    /// <summary>
    /// Starts at kWaitTimer so the first click is accepted; OnClickBtn resets it to 0 and
    /// UpdateOutside counts it back up, so clicks within one second of an accepted click are
    /// dropped.
    /// </summary>
    float _Timer = kWaitTimer;
    /// <summary>
    /// Set by updateState; its Count is the download total used in the progress calculation.
    /// </summary>
    List<string> _downloadFileList = null;
    /// <summary>
    /// Compared with DataManager.getServerTime in ST_DownloadFailWait; on network loss it is set to
    /// the current server time, so the retry waits until the server time moves past it.
    /// </summary>
    int _waitTime;
    /// <summary>
    /// Counts failed download waits; it is reset only in ST_HttpCheck_Enter, so repeated
    /// HttpDownload entries add to the same count.
    /// </summary>
    int _nRetryCount;

    bool _onClickBtn;
    /// <summary>
    /// Ensures only one getDeliverFileList request is sent per HttpCheck entry while its callback
    /// is pending.
    /// </summary>
    bool _bFileListRequested;

    private enum State
    {
        None,
        In,
        Idle,
        HttpCheck,          // 通信確認中
        InfoNoNeedDL,       // ダウンロードが必要なファイルが無かった
        ErrorCheck,         // 通信確認に失敗
        HttpDownload,       // ダウンロード中
        CancelDownload,     // ダウンロード中断中
        DownloadSuccess,    // ダウンロード完了
        DownloadFailWait,   // ダウンロード中のエラー待ち
        DownloadFail,       // ダウンロード失敗
        Out,
        End,
    }

    private StateMachine<State> _stateMachine;

    /// @brief 生成関数
    public static PanelOptionDownloadAll Create(GameObject goParent)
    {
        Object prefabObj = WidgetUtil.ResLoad(kResPath);
        GameObject go = NGUITools.AddChild(goParent, prefabObj as GameObject);

        // Loads the prefab, adds it under goParent and returns the panel component of the new
        // instance.
        return go.GetComponent<PanelOptionDownloadAll>();
    }

    /// @brief 表示する処理
    public void Bringin()
    {
        cachedGameObject.SetActive(true);
        _stateMachine.SetNextStateImmediate(State.In);
    }
    /// @brief 非表示にする処理
    public void Dismiss()
    {
        _stateMachine.SetNextStateImmediate(State.End);
        cachedGameObject.SetActive(false);
    }

    /// @brief 終了したかどうか
    public bool IsEnd()
    {
        return _stateMachine.CurrentState == State.End;
    }

    /// @brief 管理クラスから呼ぶ処理
    public bool CheckAndroidBackKey()
    {
        // Androidの戻るボタン有効判定
        if (!SequenceManager.IsAndroidBack())
        {
            return false;
        }

        if (_stateMachine.CurrentState == State.Idle)
        {
            _stateMachine.SetNextStateImmediate(State.Out);
            return true;
        }

        return false;
    }

    void SetDLRate(string sz)
    {
        if (_labelDLRate != null)
        {
            _labelDLRate.text = sz;
        }
    }

    void SetStateName(string sz)
    {
        if (_labelStateName != null)
        {
            _labelStateName.text = sz;
        }
    }

    void Awake()
    {
        _stateMachine = new StateMachine<State>(State.None, ToString());
        // None and End are registered without handlers; they only hold the machine.
        _stateMachine.Add(State.None);
        _stateMachine.Add(State.In, ST_In_Enter, ST_In);
        _stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
        _stateMachine.Add(State.HttpCheck, ST_HttpCheck_Enter, ST_HttpCheck);
        _stateMachine.Add(State.InfoNoNeedDL, ST_InfoNoNeedDL_Enter);
        _stateMachine.Add(State.ErrorCheck, ST_ErrorCheck_Enter);
        _stateMachine.Add(State.HttpDownload, ST_HttpDownload_Enter, ST_HttpDownload, null);
        _stateMachine.Add(State.CancelDownload, ST_CancelDownload_Enter, ST_CancelDownload);
        _stateMachine.Add(State.DownloadSuccess, ST_DownloadSuccess_Enter);
        _stateMachine.Add(State.DownloadFailWait, ST_DownloadFailWait_Enter, ST_DownloadFailWait);
        _stateMachine.Add(State.DownloadFail, ST_DownloadFail_Enter);
        _stateMachine.Add(State.Out, ST_Out_Enter, ST_Out);
        _stateMachine.Add(State.End);

        _labelDLRate = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_DownloadAll/null_gauge/LabelInfo");
        SetDLRate(null);
        _labelStateName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_DownloadAll/btn/com_btn_blue/LabelName");
        // The single blue button starts the download in Idle and cancels it during HttpDownload;
        // each state updates its label and enabled flag.
        UISprite btn = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_DownloadAll/btn/com_btn_blue");

        // Clicks go to OnClickBtn, which ignores repeats within kWaitTimer.
        RegisterEventTrigger.SetClick(btn.cachedGameObject, new EventDelegate(OnClickBtn));

        _uiSlider = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "null_DownloadAll/null_gauge");
        _uiSlider.value = 0;

        _excludePathList = new List<string>(2);
        _excludePathList.Add("Banner");
        _excludePathList.Add("RaidBanner");

        this._effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();
    }

    void OnDisable()
    {
        if (Application.isPlaying)
        {
           
            // Deactivating the panel cancels every queued bundle request, releases the idle timer,
            // restores the QueryRetry error mode and returns to Idle; this runs only in play mode.
            AssetBundleManager.Instance.CancelRequestAll();
            NativePlugin.AvoidIdleTimer(false);
            AssetBundleManager.Instance.SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);
            _stateMachine.SetNextStateImmediate(State.Idle);
        }
    }
    void OnDestroy()
    {
        NativePlugin.AvoidIdleTimer(false);
    }


    /// @brief 管理クラスから呼ぶ処理
    public void UpdateOutside()
    {
        _stateMachine.Update();

        if (_Timer < kWaitTimer)
        {
            // Counts up only while the timer is below kWaitTimer, using PauseManager's delta time.
            _Timer += PauseManager.GetDeltaTime();
        }
    }

    void ResetFlg()
    {
        ResetClickExit();

        _onClickBtn = false;
    }

    void ShowErrorWindow(string ErrorMsg, State nextState)
    {
        SystemWindow.SetErrorWindow(
                (dialog) =>
                {
                    // The dialog can close after the panel is destroyed; Unity's null check on
                    // this skips the state change then.
                    if (this == null)
                    {
                        return;
                    }

                    if (dialog)
                    {
                        // Retry restarts from HttpCheck, which also resets the retry count and the
                        // request flag.
                        _stateMachine.SetNextState(State.HttpCheck);
                    }
                    else
                    {
                        _stateMachine.SetNextState(nextState);
                    }
                }, ErrorMsg + "\n\nリトライしますか？\n(キャンセルをしてもプレイには支障はありません)", "リトライ", "キャンセル");
    }

    void ShowInfoWindow(string msg, State nextState)
    {
        InfoWindow.Show(
			        (ret2) =>
			        {
				        // The info window has one OK button, so any result moves on to nextState.
				        _stateMachine.SetNextState(nextState);
			        }, PanelCommonDialog.TitleType.None, null
			        , msg
			        , Message.Get(Message.GameInfo.OK), null
			        , true, true, PanelCommonDialog.WindowType.Type04);
    }
    void ST_In_Enter()
    {
        _twScale.PlayForward();
        _effectBtnsFader.FadeoutAll();
    }
    void ST_In()
    {
        if (_twScale.tweenFactor >= 1f && _effectBtnsFader.IsEndAnim())
        {
            _stateMachine.SetNextStateImmediate(State.Idle);
        }
    }
    void ST_Idle_Enter()
    {
        ResetFlg();

        // Resets the panel for a fresh start: label cleared, button enabled, gauge empty.
        SetDLRate(null);
        SetStateName("ダウンロード開始");
        _BtnColor.isEnabled = true;
        _uiSlider.value = 0;
    }
    void ST_Idle()
    {
        if (IsClickExit())
        {
            _stateMachine.SetNextStateImmediate(State.Out);
        }
        else if (_onClickBtn)
        {
            _stateMachine.SetNextStateImmediate(State.HttpCheck);
        }
    }
    void ST_HttpCheck_Enter()
    {
        ResetFlg();

        SetDLRate("チェック中…");
        SetStateName("確認中");
        _BtnColor.isEnabled = false;
        NativePlugin.AvoidIdleTimer(true);

        // A new check starts with a fresh retry count and lets ST_HttpCheck send the file-list
        // request.
        _nRetryCount = 0;
        _bFileListRequested = false;
        
    }
    void ST_HttpCheck()
    {
        if (_bFileListRequested)
        {
            return;
        }

        // Without a network no request is sent, and the error dialog opens at once.
        if (!NativePlugin.IsConnectNetwork())
        {
            _stateMachine.SetNextStateImmediate(State.ErrorCheck);
            return;
        }

        SequenceManager.ShowProgressIcon(true);
        _bFileListRequested = true;
        DataManager.accessor.getDeliverFileList((res)=>
            {
                updateState( res );
                return;
            }, ErrorRetry.Normal); 
    }

    void updateState( DP_RESULT res )
    {
        // Hidden before the destroyed-object check, so the progress icon does not stay on screen
        // if the panel is already gone.
        SequenceManager.ShowProgressIcon(false);

        if (this == null)
        {
            return;
        }

        // A not-modified reply also means the current file list can be used.
        if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED)
        {
            List<string> lDLList = DataManager.file.getNonExistFileList(null, null, _excludePathList, true);
            _downloadFileList = lDLList;

            if (lDLList.Count == 0)
            {
                _stateMachine.SetNextState(State.InfoNoNeedDL);
                return;
            }

            // ForceIgnore is the error mode used while downloading; OnDisable puts QueryRetry
            // back.
            AssetBundleManager.Instance.SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.ForceIgnore);
            NativePlugin.AvoidIdleTimer(true);
            _stateMachine.SetNextState(State.HttpDownload);
        }
        else
        {
            _stateMachine.SetNextState(State.ErrorCheck);
        }
    }
    void ST_InfoNoNeedDL_Enter()
    {
        ResetFlg();
        ProcLatestState();
        ShowInfoWindow("ダウンロードが必要なファイルは\nありません。", State.Idle);
    }
    void ST_ErrorCheck_Enter()
    {
        ResetFlg();
        ShowErrorWindow(kHttpErrorFailDownload, State.Idle);
    }

    void ST_HttpDownload_Enter()
    {
        ResetFlg();

        SetStateName("中断する");
        _BtnColor.isEnabled = true;

        DownloadRequest(_downloadFileList);
    }

    /// <summary>
    /// Each path needs a '/' with a '.' after it, otherwise Substring throws. For example
    /// "Chara/c01.bundle" gives directory "Chara" and name "c01"; in BGM and VOICE the extension is
    /// kept, so "BGM/t1.acb" requests "t1.acb". Each entry is queued at High priority under
    /// "Bundle/" plus its directory.
    /// </summary>
    void DownloadRequest(List<string> files)
    {
        foreach (string sPath in files)
        {
            int nSlashPos = sPath.LastIndexOf('/');
            int nPeriodPos = sPath.LastIndexOf('.');
            string sDirectory = sPath.Substring(0, nSlashPos);
            string sFileName = sPath.Substring(nSlashPos + 1, nPeriodPos - (nSlashPos + 1));

            if (_excludePathList.Contains(sDirectory))
            {
                continue;
            }

            if (sDirectory == "BGM" || sDirectory == "VOICE")
            {
                sFileName = sPath.Substring(nSlashPos + 1);
            }

            AssetBundleManager.Instance.DownloadRequest(daFile.getTypeByPath(sDirectory), "Bundle/" + sDirectory, sFileName, AssetBundleManager.ePriority.High, false);
        }
    }

    void ST_HttpDownload()
    {
        // An empty queue is checked first, so a finished download wins over a cancel click made in
        // the same frame.
        if (AssetBundleManager.Instance.GetLoadRequestNum() == 0)
        {
            _waitTime = DataManager.getServerTime() + 1;
            _stateMachine.SetNextStateImmediate(State.DownloadSuccess);
            return;
        }

        if (_onClickBtn)
        {
            _stateMachine.SetNextStateImmediate(State.CancelDownload);
            return;
        }

        if (!NativePlugin.IsConnectNetwork())
        {
            // Records the current server time; ST_DownloadFailWait retries once the server time
            // has moved past it.
            _waitTime = DataManager.getServerTime();
            _stateMachine.SetNextStateImmediate(State.DownloadFailWait);
            return;
        }
        
        int nReceiveFileNum = DataManager.file.serverBundleFiles;       // 全受信ファイル数
        int nDownloadFileNum = _downloadFileList.Count;
        // With T server bundle files, D queued at the start and R still pending, done = T - D + (D
        // - R) = T - R. For example T=200, D=50 and R=30 gives 170/200 = 85%.
        int nNotReceiveFileNum = nReceiveFileNum - nDownloadFileNum
                                + (nDownloadFileNum - AssetBundleManager.Instance.GetLoadRequestNum());
        float fRate = nNotReceiveFileNum / ((float)nReceiveFileNum);
        // Clamped to 0 to 1 so the gauge and the percentage label stay in range.
        if (fRate < 0)
        {
            fRate = 0.0f;
        }
        if (fRate > 1)
        {
            fRate = 1.0f;
        }
        SetDLRate(string.Format("{0}%", (int)(fRate * 100)));
        _uiSlider.value = fRate;
    }

    void ST_CancelDownload_Enter()
    {
        ResetFlg();

        SetStateName("中断中");
        _BtnColor.isEnabled = false;
        // Cancels every request and then waits in ST_CancelDownload until the queue reports zero
        // before returning to Idle.
        AssetBundleManager.Instance.CancelRequestAll();
        NativePlugin.AvoidIdleTimer(false);
    }
    void ST_CancelDownload()
    {
        if (AssetBundleManager.Instance.GetLoadRequestNum() == 0)
        {
            _stateMachine.SetNextStateImmediate(State.Idle);
        }
    }
    void ST_DownloadSuccess_Enter()
    {
        ResetFlg();
        // Shows 100% and disables the button; closing the info window returns to Idle, which
        // re-enables it.
        ProcLatestState();
        ShowInfoWindow("ダウンロードが完了しました。", State.Idle);
        NativePlugin.AvoidIdleTimer(false);
    }

    void ProcLatestState()
    {
        SetStateName("最新状態です");
        _BtnColor.isEnabled = false;

        SetDLRate("100%");
        _uiSlider.value = 1;
    }

    void ST_DownloadFailWait_Enter()
    {
        ResetFlg();
        // Clears the queue; re-entering HttpDownload requests the whole _downloadFileList again.
        AssetBundleManager.Instance.CancelRequestAll();
    }
    void ST_DownloadFailWait()
    {
        if (DataManager.getServerTime() > _waitTime)
        {
            // The count goes up before the check, so failures 1 to 4 retry while the network is
            // up, and the fifth failure or a missing network goes to DownloadFail.
            if (++_nRetryCount < 5 && NativePlugin.IsConnectNetwork())
            {
                _stateMachine.SetNextStateImmediate(State.HttpDownload);
            }
            else
            {
                _stateMachine.SetNextStateImmediate(State.DownloadFail);
            }
        }
    }

    void ST_DownloadFail_Enter()
    {
        ResetFlg();

        // Retry in this window goes back through HttpCheck, which fetches the file list again.
        ShowErrorWindow("ダウンロード中に通信エラーが発生したため、\n全てのデータが受信できませんでした。", State.Idle);
        NativePlugin.AvoidIdleTimer(false);
    }

    void ST_Out_Enter()
    {
        Sound.SE.PlaySE("SE_CANCEL");
        ResetFlg();
        _twScale.PlayReverse();
        _effectBtnsFader.FadeinAll();
    }
    void ST_Out()
    {
        if (_twScale.tweenFactor <= 0f && _effectBtnsFader.IsEndAnim())
        {
            _stateMachine.SetNextStateImmediate(State.End);
        }
    }

    private OptionEffectBtnsFader _effectBtnsFader;

    void OnClickBtn()
    {
        // Ignores clicks while a previous one is still unhandled, and also within one second of
        // the last accepted click.
        if (_onClickBtn)
        {
            return;
        }

        if( _Timer < kWaitTimer )
        {
            return;
        }
        Sound.SE.PlaySE("SE_FIX");
        _onClickBtn = true;
        _Timer = 0.0f;
    }
}
