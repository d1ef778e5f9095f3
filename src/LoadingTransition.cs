/*
 * Drives the overlay used during scene changes: a black or white fader, the loading character,
 * icons, touch blockers, touch effects and a download gauge. ShowTransition fades in, shows the
 * character and runs the caller's action. It then waits until SequenceManager reports the
 * transition type finished, fades out and restores input. KeepTransition jumps straight to that
 * wait at full opacity. Downloads are tracked by handle in two dictionaries: EntryDownloadProgress
 * queues handles, UpdateDownloadProgress records their progress, and Update shows one unfinished
 * handle at a time until none remain. LateUpdate places tap and hold particle effects under the
 * finger outside the Battle scene.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シーン遷移時の視野外への移動処理とローディングアイコン表示・非表示
/// </summary>
public class LoadingTransition : MonoBehaviour
{
    /// <summary>
    /// Max is the idle state, in which Update runs no fade step.
    /// </summary>
    public enum TransitionState
    {
        FadeIn,
        WaitTransition,
        FadeOut,
        Max,
    }

    public enum ProgressTxtType
    {
        Connecting,
        Downloading,
        Max,
    }

    #region SERIALIZE
    [SerializeField]
    private UISprite _faderBlack;
    [SerializeField]
    private UISprite _faderWhite;
    [SerializeField]
    private UICamera _uiCamera;
    public Camera _loadingCamera;
    public GameObject _loadingIcon;
    public GameObject _connectingIcon;
    public UILabel _debConnectText;
    public GameObject _touchPleaseIcon;
    public Collider _touchBlockConnecting;
    [SerializeField]
    private Collider _touchBlockManual;
    public GameObject _nullPanel;
    public Transform _touchPointer;

    public UISprite _progressText;
    public GameObject _progress;
    public UILabel _handleNo;
    public UILabel _downloadNum;
    public UILabel _progressNum;
    public UISprite _dlProgGauge;
    public UISprite _dlProgLine;
    public GameObject _effectLoop;
    public GameObject _effectShot;
    public Material[] _sysFont;
    #endregion

    /// <summary>
    /// Invoked at the end of every ShowTransition call when set.
    /// </summary>
    public System.Action _onShowTransition;
    private UISprite _activeFader;
    private TransitionState _transitionState;
    private TransitionType _transitionType;
    private System.Action _transitionAction;
    /// <summary>
    /// Counts down from _counterMax, which is 0.2 seconds, during each fade.
    /// </summary>
    private float _counter = 0.0f;
    private float _counterMax = 0.2f;

    private readonly string _connectingTxt = "com_gui_LoadText00";
    private readonly string _downloadingTxt = "com_gui_LoadText02";
    
    private bool _isConnecting = false;
    private bool _isConnectBlock = false;

    /// <summary>
    /// Only ShouldProcessTouch reads this, and EnableInput updates it only while
    /// FingerGestures.Instance exists.
    /// </summary>
    private bool _enableFingerGestures = true;

    private GameObject _debugObj = null;

    #region Progress
    /// <summary>
    /// Its keys are the handles waiting to be shown, taken one at a time with First(). The progress
    /// dictionary below holds the latest reported value per handle.
    /// </summary>
    private Dictionary<int, float> _dictDownloadEntry;	// handle
    private Dictionary<int, float> _dictDownloadProgress;	// handle
    private bool _isDownload;
    /// <summary>
    /// The handle currently on the gauge, or -1 when none is chosen.
    /// </summary>
    private int _target;
    /// <summary>
    /// _count holds finished handles and _entryNum holds distinct entered handles. Both are reset
    /// whenever the display starts or ends.
    /// </summary>
    private int _count;
    private int _entryNum;
    #endregion

    private LoadingChara _chara;

    private Transform _effectTransform;
    private GameObject _effectBegin;

    /// <summary>
    /// initialize
    /// </summary>
    private void Awake()
    {
        _touchBlockConnecting.enabled = false;
        _touchBlockManual.enabled = false;

		// Debug表示を覆うのでここで調整してる
		Vector3 tmp = _touchBlockConnecting.transform.localPosition;
		tmp.z = -15.0f;
		_touchBlockConnecting.transform.localPosition = tmp;

        _faderBlack.enabled = false;
        _faderWhite.enabled = false;
        _loadingIcon.SetActive(false);
        _connectingIcon.SetActive(false);
        _touchPleaseIcon.SetActive(false);

        // Starting at Max leaves Update idle until ShowTransition or KeepTransition is called.
        _transitionState = TransitionState.Max;
        _isConnecting = false;
        _isConnectBlock = false;
        _enableFingerGestures = true;

        _touchPointer.gameObject.SetActive(false);

		_chara = gameObject.AddComponent<LoadingChara>();
    }
	
    /// <summary>
    /// this function is called every frame
    /// </summary>
    private void Update()
    {
        switch (_transitionState)
        {
            case TransitionState.FadeIn:
                _counter -= Time.deltaTime;
                // Example: from alpha 0, _counter starts at 0.2. After 0.05 seconds it is 0.15 and
                // alpha becomes 0.25.
                float valOut = 1.0f - _counter / _counterMax;
                if (valOut >= 1.0f)
                {
                    _activeFader.alpha = 1.0f;
                    // The character appears and the action runs only once the fader is fully
                    // opaque.
                    _chara.Show(true);
                    _transitionState = TransitionState.WaitTransition;
                    if (_transitionAction != null)
                    {
                        _transitionAction();
                    }
                }
                else
                {
                    _activeFader.alpha = valOut;
                }
                break;
            case TransitionState.WaitTransition:
                // The overlay stays up until SequenceManager reports the stored transition type
                // finished.
                if (SequenceManager.IsFinishTransition(_transitionType))
                {
                    _chara.Show(false);
                    _transitionState = TransitionState.FadeOut;
                    // Refilling the counter gives the fade-out the full 0.2 seconds.
                    _counter = _counterMax;
                    _loadingIcon.SetActive(false);
                    // Input stays off through the fade-out and is restored only when it completes.
                    EnableInput(false);
                }
                break;
            case TransitionState.FadeOut:
                _counter -= Time.deltaTime;
                // Alpha follows the remaining time, so with 0.1 seconds left alpha is 0.5.
                float valIn = _counter / _counterMax;
                if (valIn <= 0.0f)
                {
                    _activeFader.alpha = 0.0f;
                    _activeFader.enabled = false;
                    EnableInput(true);
                    _transitionState = TransitionState.Max;
                    if (_isConnecting)
                    {
                        // Reapplies the connecting icon and its touch blocker with the stored
                        // block flag once the screen is clear.
                        ShowConnecting(true, _isConnectBlock);
                    }
                }
                else
                {
                    _activeFader.alpha = valIn;
                }
                break;
        }

        if(_isDownload == true) {
            // ターゲットハンドルのダウンロード完了
            if(_target == -1 && _dictDownloadEntry.Count() == 0) {
                EndDispDownloadProgress();
            }
            else {
                float	progress = 0.0f;

                // ターゲットとなるハンドルのダウンロードが完了していたらリストから抜いてす違うハンドルでやり直し
                while(_dictDownloadEntry.Count() > 0 && _target == -1) {
                    KeyValuePair<int, float>	kv = _dictDownloadEntry.First();
                    int handle = kv.Key;

                    lock(((ICollection)_dictDownloadEntry).SyncRoot)
                    {
                        _dictDownloadEntry.Remove(handle);
                    }
                    
                    if(_dictDownloadProgress != null)
                    {
                        _dictDownloadProgress.TryGetValue(handle, out progress);
                    }
                    // ダウンロードが完了していないものが見つかったら抜ける
                    if(progress < 1.0f) {
                        _target = handle;
                        DispProgress(progress);
                        // Returning here skips the target check below until the next frame.
                        return;
                    }
                }
                
                if (_dictDownloadProgress != null)
                {
                    // If the queue emptied without an unfinished handle, _target is still -1,
                    // which is not a key. The gauge then shows 0, and the next frame ends the
                    // display.
                    _dictDownloadProgress.TryGetValue(_target, out progress);
                    DispProgress(progress);

                    // ターゲットのダウンロード完了
                    if (progress >= 1.0f)
                    {
                        // Clearing the target makes the next frame pick another queued handle.
                        _target = -1;
                    }
                }
            }
        }
    }



    void LateUpdate()
    {
        // Touch effects are skipped in the Battle scene, and any held effect is destroyed there.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Battle")
        {
            Transform activeTransform = null;
            // With no touch the phase stays Ended, so an existing hold effect winds down.
            TouchPhase phase = TouchPhase.Ended;
            Vector3 pointerPos = Vector3.zero;
            if (Input.touchCount > 0)
            {
                phase = Input.GetTouch(0).phase;
                pointerPos = Input.GetTouch(0).position;
            }

            if (phase == TouchPhase.Began)
            {
                if (_effectTransform != null)
                {
                    Destroy(_effectTransform.gameObject);
                }
                // Each new touch replaces the previous burst effect, which also removes itself
                // after one second.
                Destroy(_effectBegin);
                _effectBegin = NGUITools.AddChild(_nullPanel, _effectShot);
                Destroy(_effectBegin, 1f);
                activeTransform = _effectBegin.transform;
            }
            else if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
            {
                if (_effectTransform == null)
                {
                    _effectTransform = NGUITools.AddChild(_nullPanel, _effectLoop).transform;
                }
                activeTransform = _effectTransform;
            }
            else if (_effectTransform != null)
            {
                ParticleSystem[] ee = _effectTransform.GetComponentsInChildren<ParticleSystem>();
                foreach (var e in ee)
                {
                    // Turning off looping lets the current particles play out during the
                    // one-second delay before destruction.
                    e.loop = false;
                }
                Destroy(_effectTransform.gameObject, 1f);
            }

            if (activeTransform != null)
            {
				// エフェクトの横位置をカメラと揃える
                var pos = _loadingCamera.ScreenToWorldPoint(pointerPos);
                // Depth is fixed at -1 whatever the converted point's z was.
                pos.z = -1f;
                activeTransform.position = pos;
            }
        }
        else if (_effectTransform != null)
        {
            Destroy(_effectTransform.gameObject);
        }
    }

    // プログレスゲージ描画
    private void DispProgress(float progress)
    {
        // Maps progress 0 to 1 onto a width of 0 to 180, so 0.5 gives 90.
        _dlProgGauge.width = (int)(180 * progress);
    }

    public void ShowLoading(bool show)
    {
        _loadingIcon.SetActive(show);
    }

    public void ShowConnecting(bool show, bool connectBlock)
    {
        // 永続管理とは言え、競合のため重なってロードされたら弾かれる
        if (this == null) return;

        if (show)
        {
            _isConnectBlock = connectBlock;
            _connectingIcon.SetActive(true);
            _touchBlockConnecting.enabled = _isConnectBlock;
        }
        else
        {
            _connectingIcon.SetActive(false);
            _touchBlockConnecting.enabled = false;

            // Hiding the connecting icon also ends any download display and drops both
            // dictionaries.
            EndDispDownloadProgress();
        }

        // The end of a fade-out checks this to re-show the icon.
        _isConnecting = show;
    }

    public void ShowTouchPlease(bool show)
    {
        _touchPleaseIcon.SetActive(show);
    }

    public void ShowTransition(TransitionType type, System.Action act, FaderType faderType = FaderType.Black)
    {
        _faderBlack.enabled = false;
        _faderWhite.enabled = false;
        if(faderType == FaderType.Black)
        {
            _activeFader = this._faderBlack;
        }
        else
        {
            _activeFader = this._faderWhite;
        }
        _activeFader.enabled = true;
        // Starting from the current alpha keeps an interrupted fade continuous. Alpha 0.5 gives
        // _counter 0.1, which is half the fade time.
        _counter = _counterMax * (1.0f - _activeFader.alpha);
        _transitionAction = act;
        _transitionState = TransitionState.FadeIn;
        _transitionType = type;

        // Input is blocked for the whole transition and restored only at the end of the fade-out.
        EnableInput(false);

        if (_onShowTransition != null)
            _onShowTransition();
    }

    public void KeepTransition()
    {
        _activeFader.enabled = true;
        _activeFader.alpha = 1.0f;
        _counter = _counterMax;
        _transitionAction = null;
        _transitionState = TransitionState.WaitTransition;
        // SequenceManager is asked about FadeWait while the overlay holds.
        _transitionType = (TransitionType.FadeWait);

        EnableInput(false);
    }

    public void ShowChara(bool show)
    {
        _chara.Show(show);
    }

    public TransitionState GetTransitionState()
    {
        return _transitionState;
    }

    public void EnableTouchBlockManual(bool b)
    {
        _touchBlockManual.enabled = b;
    }

    private void EnableInput(bool enable)
    {
        if (FingerGestures.Instance != null)
        {
            _enableFingerGestures = enable;
        }
        if (_uiCamera != null)
        {
            _uiCamera.useMouse = enable;
            _uiCamera.useTouch = enable;
        }
    }

    /// <summary>
    /// Turn off finger gestuers if UI item is under user's finger.
    /// </summary>
    /// <returns><c>true</c> if process touch; otherwise, <c>false</c>.</returns>
    /// <param name="fingerIndex">Finger index.</param>
    /// <param name="position">Position.</param>
    private bool ShouldProcessTouch(int fingerIndex, Vector2 position)
    {
        // Returns the flag last stored by EnableInput.
        return _enableFingerGestures;
    }

    // デバッグ用Y座標表示を非表示にする
    public void HideDebugLabels(bool hide)
    {
        if (_debugObj != null)
        {
            _debugObj.SetActive(!hide);
        }
    }

    #region DownLoadProgress
    public void EntryDownloadProgress(int handle) 
    {
        // Listインスタンス無ければ作成;
        if(_dictDownloadEntry == null) {
            // The first entry creates the queue and starts the display, even when the handle is
            // negative.
            _dictDownloadEntry = new Dictionary<int, float>();

            StartDispDownloadProgress();
        }

        // ハンドル無し
        if(handle < 0) {
            return;
        }
		
        // 同じハンドルが存在していない?
        lock(((ICollection)_dictDownloadEntry).SyncRoot)
        {
            // Duplicate handles are ignored, so _entryNum counts distinct handles.
            if(_dictDownloadEntry.ContainsKey(handle) == false) {
                _dictDownloadEntry.Add(handle, 0.0f);
                ++_entryNum;
            }
        }
    }
	
    public void UpdateDownloadProgress(int handle, float progress) {
        // Listインスタンス無ければ作成;
        if(_dictDownloadProgress == null) {
            _dictDownloadProgress = new Dictionary<int, float>();
        }
		
        lock(((ICollection)_dictDownloadProgress).SyncRoot)
        {
            // 同じハンドルが存在していないかチェック
            float p;
            if (_dictDownloadProgress.TryGetValue(handle, out p)) {
                // 古いデータの更新は無視
                if (p < progress && progress <= 1.0f) {
                    _dictDownloadProgress[handle] = progress;
                    //ダウンロード完了で数を増やしておく、予め転送量が増えておいて最後少し画面処理止まった感じがしない
                    if (progress >= 1.0f)
                    {
                        ++_count;
                    }
                }
            } else {
                // ハンドルが存在して無い
                _dictDownloadProgress.Add(handle, progress);
                //ダウンロード完了で数を増やしておく、予め転送量が増えておいて最後少し画面処理止まった感じがしない
                if (progress >= 1.0f)
                {
                    ++_count;
                }
            }
        }
    }
	
    /// <summary>
    /// 進捗描画開始
    ///</summary>

    public void StartDispDownloadProgress() {
        // While a display is already running this does nothing, so its counts are not reset.
        if(_isDownload == false) {
            _isDownload = true;
            _target		= -1;
            _count		= 0;
            _entryNum   = 0;

            _progressNum.text	= string.Empty;
            _downloadNum.text	= string.Empty;

            _progressText.spriteName = _downloadingTxt;
            _dlProgGauge.gameObject.SetActive(true);
            DispProgress(0.0f);
        }
    }

    /// <summary>
    /// 進捗描画終了
    /// </summary>

    public void EndDispDownloadProgress() {
        if(_isDownload == true) {
            _isDownload = false;
            _count		= 0;
            _entryNum	= 0;

            // Dropping both dictionaries lets the next EntryDownloadProgress call start a new
            // display.
            _dictDownloadEntry = null;	
            _dictDownloadProgress = null;
			
            _progressNum.text	= string.Empty;
            _downloadNum.text	= string.Empty;
			
            // 通信開始
            _progressText.spriteName = _connectingTxt;
            _dlProgGauge.gameObject.SetActive(false);
        }
    }
    #endregion
}
