/*
 * Runs scene changes for the whole game through one LoadingTransition object made in the static
 * constructor. It also handles input blocking, progress icons and the Android back key flag.
 * ChangeSequence records the current and next scene and starts a fade. The fade's callback,
 * LoadNextLevel, clears _onLoadNextLevel, and the next IsFinishTransition call then loads an Empty
 * scene and the target asynchronously through LoadNextLevelCore. IsFinishTransition is polled
 * until the async load is done, or for FadeWait until FinishTransition is called. NoWait skips the
 * fade and loads at once.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

//   シーン管理マネージャ
public static class SequenceManager
{
    // フェードイン前、フェードアウト後に呼ばれるコールバック
    public static System.Action _onShowTransition;

    //   シーケンス変更通知
    public static event System.Action<string, string> _onChangeSequence;

    private static LoadingTransition 	   _loadingTransition;
    private static AsyncOperation    	   _asyncOpp;
    private static bool              	   _transitionFlag;
    private static string            	   _lastSeqName;
    private static string            	   _nextSeqName;
    private static bool				 _onNonBlock;	//	通信時の非ブロック設定
    private static bool				 _onBlock;		//	通信時のブロック設定
	private static bool				 _androidBackFlag;
	private static bool				 _onLoadNextLevel;

    //-- public method -------------------------------
    static SequenceManager()
    {
        _lastSeqName    = string.Empty;
        _nextSeqName    = string.Empty;
		_asyncOpp		= null;

		_lastSeqName    = string.Empty;
        _nextSeqName    = string.Empty;
		_onBlock		= false;
		_onNonBlock		= false;

        // Made once and kept across scene loads by DontDestroyOnLoad, so the other members can use
        // _loadingTransition.
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(
            Resources.Load("2D_WC/Prefab/Common/LoadingTransition"));
        obj.name = "LoadingTransition";
        GameObject.DontDestroyOnLoad(obj);
        _loadingTransition = obj.GetComponent<LoadingTransition>();
        // The lambda reads _onShowTransition at call time, so callers can assign or replace it
        // later without touching the LoadingTransition.
        _loadingTransition._onShowTransition = () =>
        {
            if (_onShowTransition != null)
            {
                _onShowTransition();
            }
        };

        // Gyro sampling is switched on only on devices that report a gyroscope, at a 0.03-second
        // interval.
        if (SystemInfo.supportsGyroscope)
        {
            Input.gyro.enabled = true;
            Input.gyro.updateInterval = 0.03f;
        }
    }

    //  シーケンス変更
    public static void ChangeSequence(string seqName)
    {
        ChangeSequence(seqName, TransitionType.Fade);
    }
    public static void ChangeSequence(string seqName, TransitionType type)
    {
        if (seqName.Length == 0f)
        {
            return;
        }
        // Requests are dropped while a change is pending or an async load is still running. Until
        // LoadNextLevelCore clears _nextSeqName and that load finishes, only the first of several
        // calls takes effect.
        if (_nextSeqName.Length > 0)
        {
            return;
        }
        if (_asyncOpp != null && _asyncOpp.isDone == false)
        {
            return;
        }

        string curSeqName = SceneManager.GetActiveScene().name;
        _lastSeqName = curSeqName;
        _nextSeqName = seqName;

        // Map and Lottery always use FadeWait, so IsFinishTransition stays false for them until
        // FinishTransition is called.
        if (seqName == "Map")
        {
            type = TransitionType.FadeWait;
        }
        else if (seqName == "Lottery")
        {
            type = TransitionType.FadeWait;
        }

        if (TutorialManager.IsTutorial())
        {
            TutorialManager.UpdateTutorialStep();
        }

        if (type == TransitionType.NoWait)
        {
            LoadNextLevelCore();
            return;
        }

        _loadingTransition.ShowLoading(true);
        _transitionFlag = false;

        // The load does not start inside this callback; LoadNextLevel only arms IsFinishTransition
        // to start it.
        _loadingTransition.ShowTransition(type, () =>
        {
            LoadNextLevel();
        },
        FaderType.Black);
    }
    //  次のシーケンスを読み込む
    private static void LoadNextLevel()
    {
        _onLoadNextLevel = false;
    }

    // 現在のシーケンスに合った遷移(アクションつき)
    public static void StartTransition(TransitionType type, System.Action act, FaderType fader = FaderType.Black)
    {
        if (type == TransitionType.NoWait)
        {
            act();
            return;
        }
        // Clearing the flag makes a FadeWait check wait for the next FinishTransition;
        // KeepTransition does the same.
        _transitionFlag = false;
        _loadingTransition.ShowTransition(type, act, fader);
    }
    // 現在のシーケンスに合った遷移を保持
    public static void KeepTransition()
    {
        _transitionFlag = false;
        _loadingTransition.KeepTransition();
    }
    // 現在のシーケンスに合った遷移を終了
    public static void FinishTransition()
    {
        _transitionFlag = true;
    }

    //  入力を有効無効にする
    public static void EnableInput(bool enable)
    {
        if (_loadingTransition != null)
        {
            _loadingTransition.EnableTouchBlockManual(!enable);
        }
    }

    //  次のシーケンスの読み込み
    public static void LoadNextLevelCore()
    {
        // Subscribers receive the next scene name first and the previous one second.
        if (_onChangeSequence != null)
        {
            _onChangeSequence(_nextSeqName, _lastSeqName);
        }

        // 先に読み込みを開始してしまったせいでtriggerCurrentBgmFadeOut()で止められていないバグ修正。
        // Emptyシーンで止める
        SceneManager.LoadScene("Empty");
        // The Empty scene is loaded synchronously first, then the target is queued asynchronously;
        // _asyncOpp tracks it for ChangeSequence and IsFinishTransition.
        _asyncOpp = SceneManager.LoadSceneAsync(_nextSeqName);		// SceneManager.LoadSceneAsyncはバグないと信じてここに残す。

        // Clearing the name lets ChangeSequence accept a new request once the async load is done.
        // The flag set below keeps IsFinishTransition from loading a second time.
        _nextSeqName = string.Empty;
        ExceptionHandler.logMsg = string.Empty;

        _onLoadNextLevel = true;
    }

    //  遷移終了を返す
    public static bool IsFinishTransition(TransitionType type)
    {
		bool retVal = true;

		//	ウインドウ表示中は遷移を進行させない
		if ( SystemWindow.isWindowExist )
		{
			// While a system window is up this returns false before the pending load is started,
			// so the load waits for the window to close.
			return false;
		}

		if ( _onLoadNextLevel == false )
		{
			LoadNextLevelCore();
		}

        // FadeWait ends on FinishTransition. Other types end when the async load is done, or at
        // once when there is no load.
        if (type == TransitionType.FadeWait)
        {
            retVal = _transitionFlag;
        }
        else
        {
            if (_asyncOpp != null)
            {
                retVal = _asyncOpp.isDone;
            }
        }

        return retVal;
    }

    public static LoadingTransition.TransitionState GetTransitionState()
    {
        return _loadingTransition.GetTransitionState();
    }

    //   最後の読み込んだシーケンスを返す
    public static string GetLastSequenceName()
    {
        return _lastSeqName;
    }

    public static bool IsTutorial()
    {
        return TutorialManager.IsTutorial();
    }

    // ローディングアイコン表示
    public static void ShowLoadingIcon(bool show)
    {
        _loadingTransition.ShowLoading(show);
    }

    //	ローディングキャラを表示
    public static void ShowLoadingChara(bool show)
    {
        _loadingTransition.ShowChara(show);
    }

    //	ProgessIconの表示
    public static void ShowProgressIcon(bool is_show = true)
    {
		// The blocking icon wins while shown. Hiding it falls back to the non-blocking state, e.g.
		// with the non-blocking icon on, hiding the blocking one calls ShowConnecting(true,
		// false).
		_onBlock = is_show;

		//	非ブロックを常に優先させる
		if ( is_show == false )
		{
			_loadingTransition.ShowConnecting(_onNonBlock , false );
		}
		else
		{
			_loadingTransition.ShowConnecting(is_show , true );
		}

        NativePlugin.AvoidIdleTimer(is_show);
    }

    //	非ブロックProgressIconの表示
    public static void ShowProgressIconNonBlock(bool show)
    {
       _onNonBlock = show;

		// The non-blocking state is always recorded but is only drawn when no blocking icon is up;
		// ShowProgressIcon(false) applies it later.
		if ( _onBlock == false )
		{
			_loadingTransition.ShowConnecting(show , false );
		}
    }

    //	OSProgressIconの表示
    public static void ShowOSProgressIcon(bool show)
    {
		if ( show )
		{
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
			Handheld.StartActivityIndicator();
		}
		else
		{
			Handheld.StopActivityIndicator();
		}
    }

    //  ウインドウ表示中フラグ
    public static bool GetBlockFlag(bool webView = false)
    {
		//	Warning表示中はブロック
		if ( SystemWindow.isWindowExist )
		{
			return true;
		}

		//	DialogPresenterで呼ぶとWebViewが表示できなくなってしまうので例外
        if ( webView == false && PanelWebDialog._show )
        {
            return true;
        }

        return _onBlock;
    }

    //  touchで始める　表示
    public static void ShowTouchPlease(bool show)
    {
        _loadingTransition.ShowTouchPlease(show);
    }

    // デバグラベルを非表示
    public static void HideDebugLabels(bool hide)
    {
        _loadingTransition.HideDebugLabels(hide);
    }

    //	on android back down?
    public static bool IsAndroidBack(bool withTutorial = false)
    {
		//	チュートリアルでは使用できない
        if ( withTutorial == false && IsTutorial())
        {
            return false;
        }

        return _androidBackFlag;
    }

    //	set android back down flag
    public static void SetAndroidBack(bool flag)
    {
        _androidBackFlag = flag;
    }

    //	========================================
    //	====
    //	====	ダウンロードプログレスの表示
    //	====

    //	ハンドル登録
    public static void EntryDownloadProgress(int handle)
    {
        // Does nothing if the LoadingTransition is missing; UpdateDownloadProgress does the same.
        if ( _loadingTransition != null )
        {
            _loadingTransition.EntryDownloadProgress(handle);
        }
    }

    //	プログレス更新
    public static void UpdateDownloadProgress( int handle , float progress )
    {
        if ( _loadingTransition != null )
        {
            _loadingTransition.UpdateDownloadProgress( handle , progress );
        }
    }
}
