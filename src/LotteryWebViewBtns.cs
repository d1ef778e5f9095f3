/*
 * Places a web view over the screen area between two anchor transforms and loads the lottery's
 * button page for a given type and gacha ID.
 */
using UnityEngine;
using System;

public class LotteryWebViewBtns : BaseObject
{
	#pragma warning disable 0649
	[SerializeField]	Transform		_trNullWebViewTopLeft;
	[SerializeField]	Transform		_trNullWebViewBtmRight;
	#pragma warning restore 0649

	GameObject						_webviewObj;
	WebViewer						_webViewer;

	Action<int,int>					_onClickCallback;


	public void CreateWebView( Camera guiCam, GachaInfo.LotteryType type, int gachaID, 
								Action<int,int> onClickCallback )
	{
		_onClickCallback			= onClickCallback;

		// Screen points count y from the bottom, while the Rect counts from the top. With screen
		// height 1080, top-left y 900 and bottom-right y 600, the rect starts at y 180 with height
		// 300.
		Vector3				scrTopLeft	= guiCam.WorldToScreenPoint( _trNullWebViewTopLeft.position );
		Vector3				scrBtmRight	= guiCam.WorldToScreenPoint( _trNullWebViewBtmRight.position );
		string				location	= string.Format( "dynamic_web/gacha/button?type={0}&id={1}", (int)type, gachaID );
		string				webUrl		= DataManager.accessor.getWebURL( location );
		_webviewObj						= WebViewer.CreateWebViewInstance
												( new Rect( scrTopLeft.x, Screen.height - scrTopLeft.y, 
															scrBtmRight.x - scrTopLeft.x, scrTopLeft.y - scrBtmRight.y ),
												  webUrl, cachedGameObject
												);
		_webViewer						= _webviewObj.GetComponent<WebViewer>();
	}
	public void DeleteWebView()
	{
		// Destroys the web view object created by CreateWebView.
		WcUtil.SafeDestroy( ref _webviewObj );
	}

	void Reset()
	{
		_trNullWebViewTopLeft	= WidgetUtil.FindChildByPath<Transform>( cachedTransform, "null_TopLeft" );
		_trNullWebViewBtmRight	= WidgetUtil.FindChildByPath<Transform>( cachedTransform, "null_BtmRight" );
	}
}
