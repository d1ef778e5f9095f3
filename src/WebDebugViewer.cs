/*
 * A debug screen that fills two input fields with default page locations and opens a web view when
 * a button is clicked. The web view either fits a rectangle marked by two transforms or appears as
 * a full dialog panel. DestroyWebView closes whichever of the two is open before a new one is
 * shown, so at most one exists at a time. The back button changes to the TitleTop sequence.
 */
using UnityEngine;

public class WebDebugViewer : MonoBehaviour
{
	/// <summary>
	/// UI 要素を描画するカメラ.
	/// 枠の座標を計算して適切なWebViewの表示場所を指定する.
	/// </summary>
	public Camera	_uiCamera;
	public Transform	_nullWebTopLeft;
	public Transform	_nullWebBottomRight;
	public UIInput	_inputLotWeb;
	public UIInput	_inputFullWeb;

	// 初回1回だけ呼ばれる
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		_inputLotWeb.value = "http://203.0.113.10/web_test/test/gacha.html";
		_inputFullWeb.value = "http://203.0.113.10/web_test/test/full.html";
	}

	// Update is called once per frame
	void Update()
	{
	}
		
	//---//
	void OnClickBack()
	{
		SequenceManager.ChangeSequence( "TitleTop" );
	}

	void OnClickReload()
	{
		if( _webViewObject != null ){

			// With DontRequireReceiver, no error is raised if nothing on the object handles
			// Reload.
			_webViewObject.SendMessage( "Reload", SendMessageOptions.DontRequireReceiver );
		}
	}

	void OnClickLot()
	{
		// Acts as a toggle: a click closes an open view, and otherwise closes any dialog and opens
		// the embedded view.
		if( _webViewObject != null ){

			DestroyWebView();
		}else{

			DestroyWebView();

			Vector3	topLeft = _uiCamera.WorldToScreenPoint( _nullWebTopLeft.position );
			Vector3	bottomRight = _uiCamera.WorldToScreenPoint( _nullWebBottomRight.position );
			// Screen y grows upward while the Rect y is measured from the top, so y becomes
			// Screen.height - topLeft.y and the height becomes topLeft.y - bottomRight.y.
			_webViewObject = WebViewer.CreateWebViewInstance(
				new Rect(
				topLeft.x,
				Screen.height - topLeft.y,
				bottomRight.x - topLeft.x,
				topLeft.y - bottomRight.y
				),
				_inputLotWeb.value,
				this.gameObject
				);
		}
	}

	void OnClickFull()
	{
		DestroyWebView();

		GameObject	panelObj = Instantiate( Resources.Load( "2D_WC/Prefab/Common/Panel_Web" ) ) as GameObject;

		_webDialog = panelObj.GetComponent<PanelWebDialog>();	

		_webDialog.SetWebViewDialog(
			(sel)=>
			{
				// Unity's overloaded == reports a destroyed component as null, so the callback
				// does nothing if it fires after this viewer is gone.
				if(this == null){
					return;
				}
				_webDialog.Dismiss(true);
				_webDialog = null;
			},
			_inputFullWeb.value,
			_inputFullWeb.value
		);

		_webDialog._reloadButton.gameObject.SetActive(true);
	}

	//---//
	private void DestroyWebView()
	{
		if( _webViewObject != null ){

			GameObject.Destroy( _webViewObject );
			_webViewObject = null;
		}
		if( _webDialog != null ){

			_webDialog.Dismiss(true);
			_webDialog = null;
		}
	}

	private	GameObject	_webViewObject = null;
	private	PanelWebDialog	_webDialog = null;
}
