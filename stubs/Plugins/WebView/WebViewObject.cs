// Stand-in for the web view plug-in (WebViewObject): it loads nothing; margins, visibility and cookies are kept as
// plain state, and each LoadURL or Reload is answered on the next frame with the page's "FinishLoad" message.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> _callback;
	private bool _visibility;
	private bool _loading;
	private string _url;
	private int _left, _top, _right, _bottom;
	private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

	public void Init(Action<string> callback, bool transparent, string userAgent)
	{
		_callback = callback;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		_left = left;
		_top = top;
		_right = right;
		_bottom = bottom;
	}

	public void SetCookie(string name, string value, string path, string domain)
	{
		_cookies[name] = value;
	}

	public void LoadURL(string url)
	{
		_url = url;
		_loading = true;
	}

	public void Reload()
	{
		_loading = _url != null;
	}

	public void SetVisibility(bool visibility)
	{
		_visibility = visibility;
	}

	public bool GetVisibility()
	{
		return _visibility;
	}

	/// <summary>
	/// Each load replaces the page, so there is no history to go back to.
	/// </summary>
	public bool CanGoBack()
	{
		return false;
	}

	public void Back()
	{
	}

	private void Update()
	{
		if (_loading) {
			_loading = false;
			if (_callback != null) {
				_callback("FinishLoad");
			}
		}
	}
}
