// Stand-in for the web view plug-in (WebViewObject): it fetches the page it is given over HTTP (as the game's own
// requests go, with the cookies set on it) and shows the page's links, headings and plain paragraphs as child objects
// named by their texts, shown while the view is; a tap (click) on a link follows it as the web view would: a link to
// "unity:MESSAGE" hands MESSAGE to the game's callback, another loads that page. Each load is answered with the page's
// "FinishLoad" message; there is no picture, and margins are kept as plain state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> _callback;
	private bool _visibility;
	private string _url;
	private WWW _page;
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
		Reload();
	}

	public void Reload()
	{
		if (_url == null) {
			return;
		}
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (_cookies.Count > 0) {
			headers["Cookie"] = string.Join("; ", _cookies.Select(c => c.Key + "=" + c.Value));
		}
		_page = new WWW(_url, null, headers);
	}

	public void SetVisibility(bool visibility)
	{
		_visibility = visibility;
		foreach (Transform link in transform) {
			link.gameObject.SetActive(visibility);
		}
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

	/// <summary>
	/// A fetched page replaces the links and texts of the one before (a page that could not be had shows none).
	/// </summary>
	private void Update()
	{
		if (_page == null || !_page.isDone) {
			return;
		}
		string html = _page.error == null ? _page.text : string.Empty;
		_page = null;
		foreach (Transform old in transform) {
			Destroy(old.gameObject);
		}
		foreach (Match a in Regex.Matches(html, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>|<(h1|p)>([^<]*)</\\3>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
			GameObject link = new GameObject(WebUtility.HtmlDecode(Regex.Replace(a.Groups[2].Value + a.Groups[4].Value, "<[^>]*>", string.Empty)).Trim());
			link.transform.SetParent(transform, false);
			if (a.Groups[1].Success) {
				link.AddComponent<WebViewLink>()._href = WebUtility.HtmlDecode(a.Groups[1].Value);
			}
			link.SetActive(_visibility);
		}
		if (_callback != null) {
			_callback("FinishLoad");
		}
	}

	internal void Follow(string href)
	{
		if (href.StartsWith("unity:")) {
			if (_callback != null) {
				_callback(href.Substring("unity:".Length));
			}
		} else {
			LoadURL(new Uri(new Uri(_url), href).ToString());
		}
	}
}

/// <summary>
/// A link on the web view's page: a click follows it.
/// </summary>
public class WebViewLink : MonoBehaviour
{
	internal string _href;

	private void OnClick()
	{
		WebViewObject view = transform.parent != null ? transform.parent.GetComponent<WebViewObject>() : null;
		if (view != null) {
			view.Follow(_href);
		}
	}
}
