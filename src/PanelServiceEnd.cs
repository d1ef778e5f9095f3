/*
 * Opens a web dialog for one of two pages when either trigger is clicked, and ignores further
 * clicks until that dialog reports done or a transition. Each click handler stores the chosen page
 * in _url before it starts the coroutine, and the coroutine reads it from there.
 */
using System.Collections;
using UnityEngine;

public class PanelServiceEnd : MonoBehaviour
{
	public UIEventTrigger _evTriggerInfo;

	public UIEventTrigger _evTriggerUserInfo;

	/// <summary>
	/// Either click handler sets this, and only the end of CoShowWebView clears it, so only one
	/// dialog is open at a time.
	/// </summary>
	private bool _bClick = false;

	private WebConstants.URL _url;

	private void Awake()
	{
		_evTriggerInfo.onClick.Add(new EventDelegate(EventClickInfo));
		_evTriggerUserInfo.onClick.Add(new EventDelegate(EventClickUserInfo));
	}

	private void EventClickInfo()
	{
		if (!_bClick)
		{
			_bClick = true;
			_url = WebConstants.URL.Info;
			StartCoroutine(CoShowWebView());
		}
	}

	private void EventClickUserInfo()
	{
		if (!_bClick)
		{
			_bClick = true;
			_url = WebConstants.URL.UserInfo;
			StartCoroutine(CoShowWebView());
		}
	}

	private IEnumerator CoShowWebView()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		PanelWebDialog panelWebDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		panelWebDialog.name = "Panel_Web";
		bool onDone = false;
		panelWebDialog._title = "INFORMATION";
		panelWebDialog._url = DataManager.accessor.getWebURL(_url);
		panelWebDialog._doneCallback = delegate
		{
			onDone = true;
		};
		panelWebDialog._transitionCallback = delegate
		{
			onDone = true;
		};
		panelWebDialog.CreateAndBringin();
		// Drives the dialog by calling UpdateOutside once per frame until either callback sets
		// onDone.
		while (!onDone)
		{
			panelWebDialog.UpdateOutside();
			yield return null;
		}
		WcUtil.SafeDestroyGameObject(ref panelWebDialog);
		_bClick = false;
	}
}
