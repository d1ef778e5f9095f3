/*
 * Shows modal message windows one at a time, each built from a prefab loaded from Resources, and
 * queues any further requests in a static queue until the current window closes. SetErrorWindow
 * either builds a window at once or enqueues a WindowElement, and the static _onShow flag marks
 * that a window is up. OK, Cancel or the Android back key runs the callback once and plays the
 * panel tween in reverse. When that tween ends, the window destroys itself and CheckNextWindow
 * shows the next queued request or clears _onShow.
 */
using UnityEngine;
using System.Collections;
using System;

public class SystemWindow : MonoBehaviour
{
	public UITweener _tweenPanel;
	public UISprite _base;
	public UILabel _message;
	public UILabel _okMsg;
	public UILabel _cancelMsg;
	public GameObject _nullButton;
	public Transform _nullItems;
	public UIButton _btnOK;
	public UIButton _btnCancel;
	
	private Action<bool> _callback;
	
	private static bool _onShow = false;
	private static Queue _windowList = new Queue();
	
	private bool _webHide = false;
	private bool _decided = false;

	private bool _isPlayingTween;

	/// <summary>
	/// True while a window is showing or requests are still waiting, so callers can tell that a
	/// modal is pending.
	/// </summary>
	public static bool isWindowExist
	{
		get { return _onShow || _windowList.Count > 0;}
	}

	void Awake()
	{
		_isPlayingTween = false;
	}

	void Update()
	{
		// Back maps to Cancel when the cancel button is shown, otherwise to OK, and is ignored
		// during the closing tween.
		if ( SequenceManager.IsAndroidBack(false) && !_isPlayingTween) {
			if( _btnCancel.gameObject.activeSelf ){
				if (_btnCancel.isEnabled) {
					Cancel();
				}
			} else if (_btnOK.gameObject.activeSelf){
				if (_btnOK.isEnabled)
					Execute();
			}
		}
	}

	/// <summary>
	/// Each destroyed window also unloads unused assets and forces a garbage collection.
	/// </summary>
	void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	private int CountWidth(string str)
	{
		int width = 0;
		char[] list = str.ToCharArray();
		foreach(char chr in list){
			if( chr > 128){width ++; }
			width ++;
		}
		return width;
	}

	/// <summary>
	/// Width comes from the measured text plus 60, and height from the line count times fontSize+5.
	/// For example, fontSize 30 with 2 lines gives h=70, so the base is 180 tall, or 250 with
	/// buttons. A text width of 300 gives 360+80=440 wide, which is clamped up to 550.
	/// </summary>
	private void setWindowSize(string message, bool withButton)
	{
		int width = 10;
		string[] lines = message.Split ('\n');
		foreach(string line in lines){
			int num = line.Length;
			if( width < num)
				width = num;
		}
		float fontsize = _message.fontSize;
		float w = (WcGfx.GetMaxTxtWidth(message, fontsize)) + 60;
		float h = (fontsize+5) * lines.Length;
		
		Vector3 v = new Vector3(w+80, h+110, 1);

		if( w > v.x)
			v.x = w;
		if (v.x < 550)   v.x = 550;
		if (v.x > 850)   v.x = 850;
	
		if( withButton)
			v.y += 70;
		
		_base.width = (int)v.x;
		_base.height = (int)v.y;
		int yy = _message.height;
		_message.SetDimensions((int)w+60, yy);

		// Puts the top anchor at half the base height.
		Vector3 vv = _nullItems.localPosition;
		vv.y = v.y/2;
		_nullItems.localPosition = vv;

		vv = _message.transform.localPosition;
		vv.y = -60;
		_message.transform.localPosition = vv;

		// Literal backslash-n sequences in the text are turned into real line breaks for display.
		_message.text = message.Replace("\\n", "\n");
		
		if( withButton){
			vv = _nullButton.transform.localPosition;
			vv.y = -112 - h;
			_nullButton.transform.localPosition = vv;
		}
	}

	
	public static void SetErrorWindow(Action<bool> callback, string message, string okButton = "OK", string cancelButton = null)
	{
		// With no window up, one is built at once; otherwise the request waits in _windowList
		// until the current window closes.
		if( !_onShow){
			GameObject obj = Instantiate(Resources.Load("2D_WC/Prefab/System/SystemWindow")) as GameObject;	
			obj.name = "SystemWindow";
			// Windows survive scene loads; windows made from the queue get this too.
			DontDestroyOnLoad(obj);
			SystemWindow wnd = obj.GetComponent<SystemWindow>();
			wnd.ShowErrorWindow(new WindowElement(callback, message, okButton, cancelButton)
			                    );
		}else{
			_windowList.Enqueue(new WindowElement(callback, message, okButton, cancelButton));
		}
	}
	
	/// <summary>
	/// Called after a window is destroyed. It shows one queued request in a fresh window and leaves
	/// _onShow true, or clears _onShow when the queue is empty.
	/// </summary>
	public static void CheckNextWindow(SystemWindow org)
	{
		org = null;
		if( _windowList.Count > 0){
			WindowElement elem = (WindowElement)_windowList.Dequeue();
			GameObject obj = Instantiate(Resources.Load("2D_WC/Prefab/System/SystemWindow")) as GameObject;	
			obj.name = "SystemWindow";
			
			DontDestroyOnLoad(obj);
			SystemWindow wnd = obj.GetComponent<SystemWindow>();
			wnd.ShowErrorWindow(elem);
		}else{
			_onShow = false;
		}
	}

	void ShowErrorWindow(WindowElement elem)
	{
		_onShow = true;
		_callback = elem.callback;
		bool withButton = true;
		if( elem.okButton == null && elem.cancelButton == null)
			withButton = false;
		
		setWindowSize(elem.message, withButton);

		// When only one button is given, the other is hidden and the remaining one is centred at
		// zero.
		if( elem.okButton == null){
			_btnOK.gameObject.SetActive(false);
			_btnCancel.transform.localPosition = Vector3.zero;
		
		}else if( elem.cancelButton == null){
			_btnCancel.gameObject.SetActive(false);
			_btnOK.transform.localPosition = Vector3.zero;
		}
		if( elem.okButton != null) {
			_btnOK.gameObject.SetActive(true);
			_btnOK.isEnabled = true;
			_okMsg.text = elem.okButton;
		}
		if( elem.cancelButton != null) {
			_btnCancel.gameObject.SetActive(true);
			_btnCancel.isEnabled = true;
			_cancelMsg.text = elem.cancelButton;
		}

		// Records whether this window hid the web view, so that Execute and Cancel only restore a
		// web view that this window hid.
		this._webHide = false;
		GameObject webview = WebViewer.FindWebViewInstance(null, true);
		if( webview != null) {
			this._webHide = true;
			webview.SendMessage("SetVisibility", false, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Execute()
	{
		// _decided makes OK and Cancel one-shot, so the callback runs at most once per window.
		if (_decided)
			return;

		_btnOK.isEnabled = false;
		_decided = true;
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		if( _callback != null){
			_callback(true);
		}
		// The reverse tween closes the panel, and TweenEventReceiver finishes the teardown when it
		// ends.
		_tweenPanel.Play(false);
		this._isPlayingTween = true;

		GameObject webview = WebViewer.FindWebViewInstance(null, false);
		if( webview != null && this._webHide)
		webview.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);
	}

	public void Cancel()
	{
		if (_decided)
			return;

		_btnCancel.isEnabled = false;
		_decided = true;
		Sound.SE.PlaySE("SE_CANCEL", null);		
		if( _callback != null){
			_callback(false);
		}
		
		_tweenPanel.Play(false);
		this._isPlayingTween = true;
		
		GameObject webview = WebViewer.FindWebViewInstance(null, false);
		if( webview != null && this._webHide)
			webview.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);
	}

	void TweenEventReceiver()
	{
		this._isPlayingTween = false;

		// Forward is the opening animation; only the reverse, closing direction tears the window
		// down.
		if( _tweenPanel.direction == AnimationOrTween.Direction.Forward) {
			//何もしない
		}else{
			gameObject.SetActive(false);
			Destroy(gameObject);
			CheckNextWindow(this);
		}
	}

	/// <summary>
	/// Holds the arguments of a queued request. A null button label hides that button, and when
	/// both are null the button row is left out of the window height.
	/// </summary>
	private class WindowElement
	{
		public Action<bool> callback;
		public string message;
		public string okButton;
		public string cancelButton;

		public WindowElement(Action<bool> _cb, string _msg, string _ok, string _cancel)
		{
			callback = _cb;
			message = _msg;
			okButton = _ok;
			cancelButton = _cancel;
		}
	}
}
