/*
 * Hosts a native web view inside an NGUI dialog that slides in, lets the user go back, reload or
 * close, and then slides out. The owner sets _title, _url and the callbacks and calls
 * CreateAndBringin, or uses SetWebViewDialog. It must also call UpdateOutside every frame, because
 * the state machine built in Awake advances only there. WebViewer callbacks and button clicks only
 * raise flags; the Idle and Reload states poll those flags and turn them into transitions, and
 * each state entry clears them through ResetFlg. Reaching Done runs _doneCallback, while
 * Dismiss(true) removes everything without running it.
 */
using System;
using UnityEngine;

public class PanelWebDialog : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Common/Panel_Web";
    /// <summary>
    /// True from Awake until OnDestroy, so other code can tell whether a web dialog exists.
    /// </summary>
    static public bool _show = false;

    /// <summary>
    /// Seconds the Reload state waits for a finished load before it returns to Idle anyway.
    /// </summary>
    const float kReloadWaitTime = 5.0f;

    /* ダイアログ表紙用コンポーネント */
    [SerializeField] UITweener _panelTweener = null;
    [SerializeField] UIButton _btnReload = null;
    [SerializeField] UIButton _btnBack = null;
    [SerializeField] GameObject _objClose = null;
    [SerializeField] UILabel _labelTitle = null;
    [SerializeField] UILabel _labelMsg = null;
    [SerializeField] UIRoot _UIRoot = null;
    [SerializeField] NGUIRootCustom _UIRootCustom = null;

    /// <summary>
    /// Each path into Done, and Dismiss(true), destroys this view through SafeDestroyGameObject
    /// first.
    /// </summary>
    WebViewer _webViewer = null;
	/// <summary>
	/// Request flags set by clicks and WebViewer callbacks and consumed by the state updates.
	/// </summary>
	bool _onClickBack = false;
	bool _onClickReload = false;
	bool _onCloseReq = false;
	bool _onFinishLoad = false;
	bool _onWarningGreatBtlReq = false;

	public string _title { private get; set; }
	public string _url { private get; set; }
	public Action _doneCallback { private get; set; }

	public Action<MapTransitionDesc> _transitionCallback { private get; set; }

	/// <summary>
	/// Builds the view first, then queues Bringin, whose entry starts the slide-in.
	/// </summary>
	public void CreateAndBringin(){
		CreateWebViewWindow( _title, _url );
		_statemachine.SetNextState(State.Bringin);
	}

	public UIButton _reloadButton { get { return _btnReload; } }

	/// <summary>
	/// Opens url under title at once; onClose(true) is called when the dialog has closed.
	/// </summary>
	public void SetWebViewDialog(Action<bool> onClose, string title, string url){
		_title = title;
		_url = url;
		// Wraps onClose so that a null handler is tolerated. The handler always receives true.
		_doneCallback = () => { if (onClose != null) onClose(true); };
		CreateAndBringin();
	}

	/// <summary>
	/// Closes the dialog: immediate removes the web view and this object at once, otherwise the
	/// slide-out plays and the done callback follows.
	/// </summary>
	public void Dismiss(bool immediate){
		// The immediate path bypasses the state machine, so _doneCallback is not called.
		if (immediate) {
			WcUtil.SafeDestroyGameObject(ref _webViewer);
			Destroy(gameObject);
		} else {
			_statemachine.SetNextState(State.Dismiss);
		}
	}

	void CreateWebViewWindow( string titleLabel, string url )
	{

		this.gameObject.SetActive(true);

		// ネイティブWEB ビュー用の Screen 割り当てを計算する

		int height;
		int width;
		int top, left;

        // UIRoot定数
		height = _UIRoot.manualHeight;
        width = _UIRootCustom._manualWidth;
        // パネル用URLはサイズ固定
        int panelHeight = 640;
		int panelWidth = width;

		// タイトル文言設定
		_labelTitle.text = titleLabel;

		// ViewPortの配置をレイアウト
		left = (width - panelWidth) / 2;
		top = (( height - panelHeight) / 2 ) + 80;	// タイトル文字分だけオフセット

		// Worked example: a UI root 640 wide and 960 high on a 1280x1920 screen gives left 0, top
		// (960-640)/2+80 = 240 and a scale of 2 on both axes, so the rect is (0, 480, 1280, 1120)
		// in screen pixels.
		float ScaleWidth = Screen.width / (float)width;
		float ScaleHeight = Screen.height / (float)height;

		Rect rect = new Rect(left * ScaleWidth, top * ScaleHeight, panelWidth * ScaleWidth, (panelHeight-80) * ScaleHeight);

		GameObject goInstance = WebViewer.CreateWebViewInstance(rect, url);





        // Callbacks are attached only when the instance has a WebViewer. Without one, _webViewer
        // stays null and the back, reload and destroy calls skip it.
        var webViewer = goInstance.GetComponent<WebViewer>();
		_webViewer = webViewer;
		if( webViewer != null){
			webViewer._onCloseCallback = OnRequestClose;
			webViewer._onEnableGoBackCallback = OnEnableBACKBtn;
			webViewer._onFinishLoadCallback = OnFinishLoad;
			webViewer._onWarningGreatBtlCallback = OnRequestWarningGreatBtl;
			webViewer._onTransitionCallback = OnTransition;
		}

		// 通常メッセージは一旦OFF
		WidgetUtil.SafeEnableWidget(_labelMsg, false);
	}

	/// <summary>
	/// Acts only when the owner set _transitionCallback. The view is destroyed and Done is
	/// requested, which also leads to _doneCallback, before the owner's handler receives desc.
	/// </summary>
	void OnTransition(MapTransitionDesc desc){
		if( _transitionCallback != null){

			WcUtil.SafeDestroyGameObject(ref _webViewer);

			_statemachine.SetNextState(State.Done);

			_transitionCallback(desc);
		}
	}

	// ステートマシン.
	private enum State
	{
		None = 0,

		Bringin,

		Idle, 	// アイドル

		WarningGreatBtl, // 大決戦警告

		Reload, 	// リロード

		Dismiss,	// 退場演出

		Done,

	}
	private StateMachine<State> _statemachine;


	/// <summary>
	/// WarningGreatBtl and Done are registered without an update function, so they do their work
	/// only on entry.
	/// </summary>
	void Awake()
	{
		// ステートマシン.
		_statemachine = new StateMachine<State>(State.None, "PanelWebDialog");
		_statemachine.Add(State.Bringin, ST_Bringin_Enter, ST_Bringin);
		_statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
		_statemachine.Add(State.Reload, ST_Reload_Enter, ST_Reload);
		_statemachine.Add(State.WarningGreatBtl, ST_WarningGreatBtl_Enter, null);
		_statemachine.Add(State.Dismiss, ST_Dismiss_Enter, ST_Dismiss);
		_statemachine.Add(State.Done, ST_Done_Enter, null);

		_show = true;
	
		// ボタン非表示に設定
		_btnBack.gameObject.SetActive(false);

		// webビューtouch対象に対応
		{			
			// Adds a UICamera to the first child, limited to the WebDialog layer, so the dialog's
			// own buttons receive touches.
			var child = this.transform.GetChild(0);
			var cameraUI = child.gameObject.AddComponent<UICamera>();
			cameraUI.eventReceiverMask = LayerMask.GetMask("WebDialog");
			cameraUI.allowMultiTouch = false;
			cameraUI.stickyTooltip = false;
			cameraUI.useController = false;

		}
	}

	void OnDestroy(){
		_show = false;
	}


	/// <summary>
	/// While an InfoWindow or SystemWindow is open, a close request is raised every frame. Only
	/// Idle and Reload read it, so the dialog closes on the next update of either state.
	/// </summary>
	public void UpdateOutside() {

        // INFOウインドウが表示された＝メッセージが見えたら閉じる。
        // あるいは通知モードだったら閉じる
        if (InfoWindow.IsShow() || SystemWindow.isWindowExist) {
            _onCloseReq = true;
        }

		_statemachine.Update();
	}

	/// <summary>
	/// Called on every state entry so that requests made before a transition do not carry over into
	/// the new state.
	/// </summary>
	void ResetFlg()
	{
		_onClickReload = false;
		_onCloseReq = false;
		_onFinishLoad = false;
		_onClickBack = false;
		_onWarningGreatBtlReq = false;
	}

    void ProcBack()
    {
        if (_webViewer != null)
        {
            _webViewer.Back();
        };
    }

    void ST_Bringin_Enter()
	{
		ResetFlg();
		_panelTweener.ResetToBeginning();
		_panelTweener.PlayForward();
	}

	/// <summary>
	/// Moves to Idle on the first update, while the slide-in tween started on entry keeps playing.
	/// </summary>
	void ST_Bringin()
	{
		_statemachine.SetNextStateImmediate(State.Idle);
	}

	void ST_Idle_Enter()
	{
		ResetFlg();
		_btnReload.isEnabled = true;
		_btnBack.isEnabled = true;
	}

	/// <summary>
	/// For the Android back key: if the back button is shown and enabled, the page navigates back.
	/// If it is shown but disabled, the press is consumed and the checks below still run. If it is
	/// hidden, the dialog closes. The requests are then checked in the order close, back, reload,
	/// warning, and only one is handled per update.
	/// </summary>
	void ST_Idle()
	{
		// 外部からのリクエストをチェック
		// Android BACKキー
		if (SequenceManager.IsAndroidBack(true) &&
			SequenceManager.GetBlockFlag(true) == false)
		{
			SequenceManager.SetAndroidBack(false);
            if (_btnBack.gameObject.activeSelf) {
                if (_btnBack.isEnabled) {
                    ProcBack();
                    return;
                }
            } else {
                _statemachine.SetNextStateImmediate(State.Dismiss);
                return;
            }
		}

		if (_onCloseReq)
		{
			_statemachine.SetNextStateImmediate(State.Dismiss);
			return;
		}
		if (_onClickBack)
		{
			_onClickBack = false;
            ProcBack();
            return;
		}
		if (_onClickReload)
		{
			_statemachine.SetNextStateImmediate(State.Reload);
			return;
		}
		if (_onWarningGreatBtlReq)
		{
			_statemachine.SetNextStateImmediate(State.WarningGreatBtl);
			return;
		}

	}

	/// <summary>
	/// The buttons stay disabled until the Idle entry re-enables them.
	/// </summary>
	void ST_Reload_Enter()
	{
		ResetFlg();
		_btnReload.isEnabled = false;
		_btnBack.isEnabled = false;
        if (_webViewer != null)
        {
            _webViewer.Reload();
        }
	}

	void ST_Reload()
	{
        // Android BACKキー
        if (SequenceManager.IsAndroidBack(true) &&
            SequenceManager.GetBlockFlag(true) == false)
        {
            SequenceManager.SetAndroidBack(false);
            _statemachine.SetNextStateImmediate(State.Dismiss);
            return;
        }
        if (_onCloseReq)
		{
			_statemachine.SetNextStateImmediate(State.Dismiss);
			return;
		}
		// The timeout returns to Idle even if no load-finished callback arrives, so the buttons
		// come back either way.
		if (_statemachine.Time >= kReloadWaitTime )
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
        if (_onFinishLoad)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	void ST_WarningGreatBtl_Enter()
	{
		ResetFlg();

		// The view is destroyed and this object hidden before the warning opens, so the warning
		// appears alone on screen. Closing the warning moves to Done.
		WcUtil.SafeDestroyGameObject(ref _webViewer);
		cachedGameObject.SetActive(false);

		// 大決戦参加中の警告表示
		InfoWindow.Show((bool sel) => {
            _statemachine.SetNextState(State.Done);
            InfoWindow.Hide();
            Sound.SE.PlaySE("SE_FIX");
        },
        PanelCommonDialog.TitleType.None,
        null,
        "大決戦に参加中のため\nガチャ画面には遷移できません",
        "OK",
        null,
        true,
        true,
        PanelCommonDialog.WindowType.Type04
        );
	}

    void ST_Dismiss_Enter()
	{
		ResetFlg();
		WcUtil.SafeDestroyGameObject(ref _webViewer);

		// Plays the slide-in tween backwards; ST_Dismiss waits for its factor to reach 0.
		_panelTweener.PlayReverse();	// 逆再生
	}

	void ST_Dismiss()
	{
		if (_panelTweener.tweenFactor <= 0.0f)
		{
			_statemachine.SetNextStateImmediate(State.Done);
			return;
		}
	}

	/// <summary>
	/// Reached from Dismiss, OnTransition and the battle warning. This entry does not destroy the
	/// dialog object itself.
	/// </summary>
	void ST_Done_Enter()
	{
		ResetFlg();

		if (_doneCallback != null)
		{
			_doneCallback();
		}
	}

	void OnRequestClose()
    {
        _onCloseReq = true;
    }

    /// <summary>
    /// Called by the WebViewer. ST_Idle uses the back button's visibility to decide what the
    /// Android back key does.
    /// </summary>
    void OnEnableBACKBtn(bool b){
		_btnBack.gameObject.SetActive(b);
	}

    void OnFinishLoad() {
        _onFinishLoad = true;
    }

	void OnRequestWarningGreatBtl(){

		// 大決戦警告を表示
		_onWarningGreatBtlReq = true;
	}

	void OnClickClose(){
		Sound.SE.PlaySE("SE_CANCEL");
		_onCloseReq = true;
	}

	void OnClickBack(){
		_onClickBack = true;
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}
	void OnClickReload(){
		_onClickReload = true;
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}

	/// <summary>
	/// Editor-time wiring of the serialized fields from fixed child paths. The single tweener found
	/// here drives both slide-in and slide-out, and UIRoot and NGUIRootCustom must sit on this same
	/// object for the layout math in CreateWebViewWindow.
	/// </summary>
	void Reset() {

		var cashe = this.gameObject.transform;
		// パネルゲームオブジェクトのトランスフォーム定義
		var panel = cashe.FindChild("CameraWeb/PanelWeb/PostWindow01");

		// ダイアログアニメ用のオブジェクトを取得
		// 画面スライドイン、スライドアウトのみ
		_panelTweener = panel.GetComponent<UITweener>();

        _btnReload = WidgetUtil.FindChildByPath<UIButton>(panel, "Null_R/Button_Reload");

		// バック
		_btnBack = WidgetUtil.FindChildByPath<UIButton>(panel, "Null_L/Button_Back");

		// とじるボタン
		GameObject goClose = WidgetUtil.FindChildGameObject(this.gameObject, "Button_Close");
		RegisterEventTrigger.ClearAndSetClick( goClose, new EventDelegate(OnClickClose));

		GameObject goBack = WidgetUtil.FindChildGameObject(this.gameObject, "Button_Back");
		RegisterEventTrigger.ClearAndSetClick( goBack, new EventDelegate(OnClickBack));

		GameObject goReload = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Reload");
		RegisterEventTrigger.ClearAndSetClick( goReload, new EventDelegate(OnClickReload));

		// ラベルパーツを設定
		_labelTitle = WidgetUtil.FindChildByPath<UILabel>(panel, "Null_Top/LabelTitle");

		// メッセージ用のパーツを取得
		_labelMsg = WidgetUtil.FindChildByPath<UILabel>(panel, "TxtMessage");

		_UIRoot = this.GetComponent<UIRoot> ();

		_UIRootCustom = this.GetComponent<NGUIRootCustom> ();
	}
}
