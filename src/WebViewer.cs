/*
 * Hosts an embedded web page in one named GameObject and turns messages from the page into game
 * actions. CreateWebViewInstance replaces any existing instance and builds a GameObject holding a
 * WebViewer and a WebViewObject. It sets the margins, a session cookie and a timestamp query
 * parameter, then loads and shows the URL. The page talks back through WebViewCallback, which
 * splits each message into a header and a parameter body and sends transitions, gacha actions,
 * clipboard copies and load events to the public callback fields or to global lottery state. The
 * instance hides itself before screen transitions and destroys itself when a level loads.
 */
using UnityEngine;

public class WebViewer : BaseObject
{
	/// <summary>
	/// Lookup name for Find; it must match the name given to the GameObject built in
	/// CreateWebViewInstance.
	/// </summary>
	private const string kWebViewObject = "WebViewObject";

	/// <summary>
	/// Set by CreateWebViewInstance; Back, Reload and the transition hook do nothing while it is
	/// null.
	/// </summary>
	[SerializeField]
	private WebViewObject _webViewObject = null;

	/// <summary>
	/// Invoked by ProcGoGacha when a GoGacha message arrives while the Lottery scene is active.
	/// </summary>
	public System.Action _onCloseCallback = null;
	/// <summary>
	/// Receives the WebViewObject's CanGoBack answer on FinishLoad, or true on CanGoBack.
	/// </summary>
	public System.Action<bool> _onEnableGoBackCallback = null;
	/// <summary>
	/// Invoked on both FinishLoad and LoadError, so listeners learn that loading ended either way.
	/// </summary>
	public System.Action _onFinishLoadCallback = null;
	public System.Action _onWarningGreatBtlCallback = null;
	/// <summary>
	/// Receives the MapTransitionDesc built by Transition; while it is null, Transition messages
	/// are dropped before parsing.
	/// </summary>
	public System.Action<MapTransitionDesc> _onTransitionCallback = null;

	
	public static GameObject CreateWebViewInstance(Rect window, string url, GameObject dummy = null)
	{
		// 既にインスタンスが生成されていたら削除する
		GameObject instance = FindWebViewInstance(null, false);
		// Visibility is not checked here, so an existing instance is destroyed whether it is shown
		// or hidden.
		Destroy(instance);
		
		GameObject parent = new GameObject("WebViewObject");
		WebViewer parentBase = parent.AddComponent<WebViewer>();

		// 画面遷移直前にwebviewを非表示にする
		SequenceManager._onShowTransition += parentBase.OnShowTransition;

		// Both components share one GameObject, so destroying it removes both, and LoadError can
		// reach the WebViewObject through GetComponent.
		WebViewObject webViewObject = parent.AddComponent<WebViewObject>();
		// Routes every message from the page into WebViewCallback on the new WebViewer.
		webViewObject.Init(parentBase.WebViewCallback, true, AppInit.userAgent);
		parentBase._webViewObject = webViewObject;
		
		// Passes the left, top, right and bottom margins from the screen edges: Rect(10,20,300,400)
		// gives 10, 20, Screen.width - 310, Screen.height - 420.
		webViewObject.SetMargins((int)window.x, (int)window.y, (int)(Screen.width - (window.x + window.width)), (int)(Screen.height - (window.y + window.height)));

		// クッキー設定
		if (DataManager.session != null && DataManager.accessor != null)
		{
			// sid
			webViewObject.SetCookie("sid", DataManager.session.sid, "/", DataManager.accessor.provider.ServerDomain);
		}

		// タイムスタンプ
		addTimeCount(ref url);

		webViewObject.LoadURL(url);
		webViewObject.SetVisibility(true);

		return parent;
	}

	public static void DestroyWebViewInstance()
	{
		// 既にインスタンスが生成されていたら削除する
		GameObject instance = GameObject.Find(kWebViewObject);
		if (instance)
			GameObject.Destroy(instance);
	}

	public static void addTimeCount(ref string url)
	{
		// urlが&か？で終わっているか
		int urlEndLen = url.Length - 1;
		int ampersantIdx = url.LastIndexOf('&', urlEndLen);
		int questIdx = url.LastIndexOf('?', urlEndLen);
		// With timestamp T: page becomes page?timestamp=T, page?id=3 becomes
		// page?id=3&timestamp=T, and page?id=3& becomes page?id=3&timestamp=T.
		if (questIdx == -1)
		{
			// ?がなければ?を最後に追加する
			url = url + "?";
		}
		else if (urlEndLen != ampersantIdx)
		{
			// ?はあっても最後が&でなければ&を追加する
			url = url + "&";
		}

		// パラメータを足す
		url = url + "timestamp=" + DataManager.getServerTimeMsec().ToString();
	}

	public static GameObject FindWebViewInstance(GameObject parent, bool visibleOnly)
	{
		GameObject instance = GameObject.Find(kWebViewObject);
		if (instance)
		{
			// With visibleOnly, null is returned when the object has no WebViewObject or its view
			// is hidden.
			if (visibleOnly)
			{
				WebViewObject webViewObject = instance.GetComponent<WebViewObject>();
				if (webViewObject == null || webViewObject.GetVisibility() == false)
				{
					instance = null;
				}
			}
		}
		return instance;
	}

	public void Back()
	{
		if (_webViewObject != null)
			_webViewObject.Back();
	}

	public void Reload()
	{
		if (_webViewObject != null)
			_webViewObject.Reload();
	}

	/// <summary>
	/// 画面遷移演出 直前
	/// </summary>
	private void OnShowTransition()
	{
		if (_webViewObject != null)
		{
			// Reached through the SequenceManager._onShowTransition subscription made in
			// CreateWebViewInstance; it only hides the view.
			if( _webViewObject.GetVisibility() )
			{
				// 強制的にwebviewを非表示にして白い表示崩れを解消する
				_webViewObject.SetVisibility(false);
			}
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		// Destroying the whole GameObject removes the web view together with this component
		// whenever Unity loads a level.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// コールバック終了
	/// </summary>
	private void WebViewCallback(string msg)
	{
		// &?を区切り文字としてコールバックを送る
		string msgHeader   = null;
		string msgBody     = null;
		// Splits at the first '?': Gacha?gacha_id=5&button_id=2 gives header Gacha and body
		// gacha_id=5&button_id=2. With no '?', or a '?' at index 0, the whole message becomes the
		// header and the body is empty.
		int    msgBodyIndex = msg.IndexOf('?');
		if (msgBodyIndex > 0)
		{
			msgHeader = msg.Substring(0, msgBodyIndex);
			msgBody   = msg.Substring(msgBodyIndex + 1);
		}
		else
		{
			msgHeader = msg;
			msgBody   = string.Empty;
		}

		bool b_dispatchUrl = true;

		if (DataManager.gameinfo != null)
		{
			// While die is set, Transition and the four gacha messages are skipped; all other
			// messages still run.
			if(DataManager.gameinfo.die)
			{
				b_dispatchUrl = false;
			}
		}
		
		switch (msgHeader)
		{
			case "Transition": // 遷移演出
				// 死亡通知時に遷移演出は不要
				if(b_dispatchUrl)
				{
					Transition(msgBody);
				}
				break;

			case "Gacha": // ガチャ実行
				// 死亡通知時にガチャ引くのはやめてもらう
				if(b_dispatchUrl)
				{
					ProcPlayGacha(msgBody);
				}
				break;

			case "GachaContents": // ガチャ中身
				// 死亡通知時にガチャ引くのはやめてもらう
				if(b_dispatchUrl)
				{
					LotteryGlobalParam.SetClickContents(true);
				}
				break;
				
			case "GachaBuyECube": // ガチャ課金
				// 死亡通知時にガチャ引くのはやめてもらう
				if(b_dispatchUrl)
				{
					LotteryGlobalParam.SetClickBuyECube(true);
				}
				break;

			case "GoGacha": // ガチャシーンに遷移する
				// 死亡通知時にガチャ引くのはやめてもらう
				if(b_dispatchUrl)
				{
					ProcGoGacha(msgBody);
				}
				break;

			case "GoShop":
				break;

			case "GoWeb":
				Application.OpenURL(msgBody);
				break;
				
			case "StartLoadWithRequest":
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				break;

			case "FinishLoad":
				// 戻るボタンが使用できるか（暗号解除前)
				if (_onEnableGoBackCallback != null && _webViewObject != null)
				{
					bool canGoBack = _webViewObject.CanGoBack();
					_onEnableGoBackCallback(canGoBack);
				}

				// 表示が終わったら知らせる
				if (_onFinishLoadCallback != null && _webViewObject != null)
					_onFinishLoadCallback();
				break;
				
			case "CanGoBack":
				// 戻るボタンを使用可能状態にする（ページが暗号化されているページはこっち）
				if (_onEnableGoBackCallback != null)
					_onEnableGoBackCallback(true);
				break;

			case "LoadError":
				// 表示が終わったら知らせる
				if (_onFinishLoadCallback != null)
					_onFinishLoadCallback();

				// エラー表示
				SystemWindow.SetErrorWindow( (bool res) => 
				                            { 
					// The error window can outlive this component, and Unity's null check turns
					// true once the component is destroyed, so the callback stops before
					// GetComponent.
					if (this == null) {
						return;
					}
					
					// OKは再読み込み
					if (res) 
					{
						GetComponent<WebViewObject>().Reload(); 
					}
				}, "[D61900]サーバとの通信に失敗しました[-]\n\n電波状況を確認し、改善されない場合は\nサーバが混み合っている可能性があります。\n時間をあけて再度お試しください。", "リトライ", "あきらめる");
				break;
				
			case "CopyClipboard":
				{
					if(msgBody.Length > 0)
					{
						string insertText = string.Empty;
						bool  isDialog   = false;
						// For text=abc%20d&dialog=1 the text is unescaped to abc d, and any dialog
						// value other than 0 shows a notice. Pairs without exactly one '=' are
						// ignored, and with no text key an empty string is copied.
						string[] paramsList =msgBody.Split(new char[]{'&'});

						
						foreach(string param in paramsList)
						{
							string[] keyToValue = param.Split(new char[]{'='});
							if(keyToValue.Length  == 2)
							{
								if(keyToValue[0] == "text")
								{
									insertText = System.Uri.UnescapeDataString(keyToValue[1]);
								}
								if(keyToValue[0] == "dialog")
								{
									isDialog = (keyToValue[1] != "0");
								}
							}
						}
						NativePlugin.SetClipBoard(insertText);
						if(isDialog)
						{
							SystemWindow.SetErrorWindow( (bool res) => {}, "コピーしました", "OK", null);
						}
					}
				}
				break;

			default:
				// 何もしない
				break;
		}
	}
	
	private string[,] ParseParam(string param)
	{
		string[] keyValuePair = param.Split(new[] {'&'});
		// Rows follow the position of each pair in the body, not its key; a malformed pair leaves
		// its row null.
		string[,] ret = new string[keyValuePair.Length,2];
		for (int i = 0;i < keyValuePair.Length; ++i)
		{
			string[] pair = keyValuePair[i].Split(new[] {'='});
			if (pair.Length != 2)
			{
				continue;
			}

			string key   = pair[0];
			string value = pair[1];

			ret[i, 0] = key;
			ret[i, 1] = value;
		}

		return ret;
	}

	private void Transition(string param)
	{
		if(_onTransitionCallback == null)
			return;

		string[,] pair = ParseParam(param);

		// Only values are read, by position: the first four pairs become scene ID, tab index, icon
		// ID and num1 whatever their keys. Values 16, 1, 0, 0 open the shop on tab 1 with a fade.
		int sceneID  = int.Parse(pair[0, 1]);
		int tabIndex = int.Parse(pair[1, 1]);
		int iconID   = int.Parse(pair[2, 1]);
		int num1     = int.Parse(pair[3, 1]);

		MapTransitionDesc desc = new MapTransitionDesc();

		switch(sceneID)
		{
			case 16: // ショップ
				desc._trasType = TransitionType.Fade;
				// Tab indexes outside 0 to 2 fall back to the Shop tab.
				if(0 <= tabIndex && tabIndex < 3)
				{
					SeqShop._selectedTabIdx = (ShopTab.TabType)tabIndex;
				}
				else
				{
					SeqShop._selectedTabIdx = ShopTab.TabType.Shop;
				}
				break;

			default:
				desc._trasType = TransitionType.FadeWait;
				break;
		}

		desc.SetFromServerMissionData(sceneID, tabIndex,iconID ,num1);
		_onTransitionCallback(desc);
	}

	private void ProcPlayGacha(string param)
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		int gacha_id = 0;
		GachaInfo.LotteryType gacha_type = GachaInfo.LotteryType.Event;
		int button_id = 0;
		string[] keyValuePair = param.Split(new[] {'&'});
		foreach (string keyValue in keyValuePair)
		{
			string[] pair = keyValue.Split(new[] {'='});
			if (pair.Length != 2)
			{
				continue;
			}

			string key = pair[0];
			string valueData = pair[1];

			// Values of unknown keys are parsed too; a repeated key overwrites the earlier value,
			// and missing keys keep the defaults 0, Event and 0.
			int value = int.Parse(valueData);

			switch (key)
			{
				case "gacha_id":
					gacha_id = value;
					break;

				case "gacha_type":
					gacha_type = (GachaInfo.LotteryType)value;
					break;

				case "button_id":
					button_id = value;
					break;
				
				default:
					// 何もしない;
					break;
			}
		}

		LotteryGlobalParam.SetPlayLotInfo(gacha_id, gacha_type, button_id);
	}

	private void ProcGoGacha(string param)
	{
		int gacha_id = 0;
		// The whole body is the gacha ID; a non-numeric body is ignored.
		if (int.TryParse(param, out gacha_id) == false)
			return;
		
		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		// From Map or Option, the event-page transition is stored and the Lottery sequence starts.
		// Inside Lottery, the listener is only asked to close. Any other scene does nothing.
		if (scene == "Map" || scene == "Option")
		{
			LotteryGlobalParam.SetTransitionParam(LotteryGlobalParam.TransitionType.EventPage, GachaInfo.LotteryType.Event, gacha_id);
			SequenceManager.ChangeSequence("Lottery");
		}
		else if (scene == "Lottery")
		{
			if (_onCloseCallback != null)
				_onCloseCallback();
		}
	}
}
