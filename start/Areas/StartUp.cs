// The host's part: the start-up scenes' wiring (boot, data check, title).
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterStartUp()
	{
		// The title scene: one debug button slot, which SetDebugButtonsActive reads; the screen and buttons send their taps.
		Wire<SeqTitle>(title =>
		{
			title._debugButtons = new GameObject[1];
			OnClick(title._nullTouchScreen, title, "OnTouchScreen");
			OnClick(title._btnTransfer, title, "OnClickTransfer");
			OnClick(title._btnCacheClear, title, "OnClickBundleClear");
		});
		// The terms panel: its tween and its buttons.
		Wire<PanelAgreement>(panel =>
		{
			panel._tweenPanel = panel.gameObject.AddComponent<TweenScale>();
			panel._tweenPanel.onFinished.Add(new EventDelegate(panel, "TweenEventReceiver"));
			OnClick(panel._btnCancel.gameObject, panel, "Decline");
			OnClick(panel._btnGameStart.gameObject, panel, "Accept");
			OnClick(panel._btnNotice.gameObject, panel, "ShowAgreement");
		});
		// The intro scene: a texture for each of its fifteen pictures (_resources) and the hero's stand.
		Wire<SeqIntro>(intro =>
		{
			intro._revTexture = Children<UITexture>(intro.gameObject, "_revTexture", 15);
			intro._charaTexture = Children<UITexture>(intro.gameObject, "_charaTexture", 1);
		});
	}

	// Count new child objects each holding a T, as a scene's array of widgets would.
	static T[] Children<T>(GameObject parent, string name, int count) where T : Component
	{
		var items = new T[count];
		for (int i = 0; i < count; i++)
		{
			var child = new GameObject(name + i);
			child.transform.SetParent(parent.transform, false);
			items[i] = child.AddComponent<T>();
		}
		return items;
	}

	// A button whose click calls a method of the script, as the prefab's button would.
	static void OnClick(GameObject button, MonoBehaviour target, string method)
	{
		button.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
	}
}
