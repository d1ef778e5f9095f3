/*
 * Opens one InfoWindow dialog at a time from a prefab under Resources and hooks the
 * PanelCommonDialog inside it to the caller's callback. The static _window holds the open
 * instance: Show destroys any earlier one before instantiating, and Hide and IsShow read the same
 * field. The InitParam overload passes each field straight to the long Show, whose defaults give
 * an OK-only window over a faded background.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public static class InfoWindow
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
	/// One field for all callers, so a second Show replaces the window that is open.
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
							string cancelButton = null, 
							bool isDestroy = true, 
							bool isShowBg = true, 
							PanelCommonDialog.WindowType winType = PanelCommonDialog.WindowType.Type04,
							int offsetX = 0,
							int offsetY = 0,
							bool isTween = true,
							bool autoSe = true
	)
	{
		Hide();
		_window              = GameObject.Instantiate(Resources.Load("2D_WC/Prefab/Common/InfoWindow")) as GameObject;
		PanelCommonDialog dialog = _window.GetComponentInChildren<PanelCommonDialog>();
		bool isOk            = !string.IsNullOrEmpty(okButton);
		// A null or empty label hides that button; with cancelButton left at its default of null,
		// only OK appears.
		bool isCancel        = !string.IsNullOrEmpty(cancelButton);

		dialog.SetCommonDialog( (bool ret) =>
		{
			// Hide runs before the callback, so a callback that opens another InfoWindow keeps it.
			// With isDestroy false, the caller must call Hide.
			if( isDestroy == true )
			{
				Hide();
			}
			
			if( callback != null )
			{
				callback(ret);
			}

			// SEの鳴らし分け
			if(autoSe)
			{
				// ret chooses the sound: true plays SE_HANYOU_TOUCH_04 and false plays SE_CANCEL;
				// nothing plays when autoSe is false.
				if(ret)
				{
					Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
				}
				else
				{
					Sound.SE.PlaySE ("SE_CANCEL");
				}
			}
		},
		type, title, message, isOk, isCancel, winType, offsetX, offsetY, PanelCommonDialog.TextAlignment.Center);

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
			GameObject.Destroy( _window.gameObject );
			// Cleared immediately, so IsShow returns false right after Hide, although Unity
			// removes the object at the end of the frame.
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
