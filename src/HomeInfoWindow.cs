/*
 * Opens one HomeInfoWindow dialog at a time from a prefab under Resources and wires the
 * PanelCommonDialog inside it to the caller's callback. The static _window holds the open
 * instance: Show destroys any previous one first, and Hide and IsShow work from the same field.
 * The InitParam overload forwards each field unchanged to the long Show.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public static class HomeInfoWindow
{
	public class InitParam
	{
		public Action<bool> callback;
		public PanelCommonDialog.TitleType type = PanelCommonDialog.TitleType.None;
		public string title;
		public string message;
		public string okButton;
		public string cancelButton;
		public bool isDestroy = true;
		public bool isShowBg = true;
		public bool isTween = true;
		public PanelCommonDialog.WindowType winType = PanelCommonDialog.WindowType.Type04;
		public int offsetX;
		public int offsetY;
		public bool autoSe = true;
	}

	/// <summary>
	/// Shared by every caller. InfoWindow keeps its own field, so one window of each kind can be
	/// open at the same time.
	/// </summary>
	public static GameObject _window;

	// Public Methods ==========================================================
	public static void Show(InitParam initParam)
	{
		Show(initParam.callback,
			 initParam.type,
			 initParam.title, 
			 initParam.message, 
			 initParam.okButton,
			 initParam.cancelButton, 
			 initParam.isDestroy, 
			 initParam.isShowBg, 
			 initParam.winType, 
			 initParam.offsetX, 
			 initParam.offsetY, 
			 initParam.isTween,
			 initParam.autoSe
		);
	}

	/// <summary>
	/// インフォメーションウィンドウの表示
	/// </summary>
	public static void Show(Action<bool> callback,
							PanelCommonDialog.TitleType type,
							string title, 
							string message, 
							string okButton,
							string cancelButton, 
							[Optional][DefaultParameterValue(true)]bool isDestroy, 
							[Optional][DefaultParameterValue(true)]bool isShowBg, 
							[Optional][DefaultParameterValue(PanelCommonDialog.WindowType.Type04)]PanelCommonDialog.WindowType winType,
							int offsetX = 0,
							int offsetY = 0,
							bool isTween = true,
							bool autoSe = true
	)
	{
		Hide();
		_window              = GameObject.Instantiate(Resources.Load("2D_WC/Prefab/Common/HomeInfoWindow")) as GameObject;
		PanelCommonDialog dialog = _window.GetComponentInChildren<PanelCommonDialog>();
		bool isOk            = !string.IsNullOrEmpty(okButton);			//isOK			ok->true,null->false
		bool isCancel        = !string.IsNullOrEmpty(cancelButton);		//isCancel		false->キャンセル表示しない	true->表示

		// Hide runs before the callback, so a callback that calls Show again keeps its new window
		// instead of having it destroyed. With isDestroy false, the window stays open until Hide
		// is called.
		dialog.SetCommonDialog( (bool ret) =>
		{
			if( isDestroy == true )
			{
				Hide();
			}

			if( callback != null ) 
			{
				callback(ret);
			}

			// When autoSe is set, plays the cancel sound for every button, OK included.
			if(autoSe)
			{
				Sound.SE.PlaySE ("SE_CANCEL");
			}
		},
		type, title, message, isOk, isCancel, winType, offsetX, offsetY, PanelCommonDialog.TextAlignment.Center);

		// Labels are set only for the buttons that SetCommonDialog was told to show.
		if( isOk )
		{
			dialog.SetOKButtonTxt( okButton );
		}
		if( isCancel )
		{
			dialog.SetCancelButtonTxt( cancelButton, true );
		}

		dialog.EnableFadeBG( isShowBg );
		dialog.EnableTweener( isTween );
	}
	
	/// <summary>
	/// インフォメーションウィンドウの非表示
	/// </summary>
	public static void Hide()
	{
		if( _window != null )
		{
			// _window is cleared at once, so IsShow reads false straight after Hide, even though
			// Unity destroys the object later in the frame.
			GameObject.Destroy( _window.gameObject );
			_window = null;
		}
	}
	
	/// <summary>
	/// インフォメーションウィンドウを表示中かどうか？
	/// </summary>
	public static bool IsShow()
	{
		if( _window != null )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
