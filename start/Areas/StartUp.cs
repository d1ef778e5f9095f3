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
			panel._tweenPanel = Tween(panel.gameObject, panel);
			OnClick(panel._btnCancel.gameObject, panel, "Decline");
			OnClick(panel._btnGameStart.gameObject, panel, "Accept");
			OnClick(panel._btnNotice.gameObject, panel, "ShowAgreement");
		});
		// The common dialog (the prefabs InfoWindow and HomeInfoWindow) and the error window: tween and buttons.
		PrefabTypes["InfoWindow"] = PrefabTypes["HomeInfoWindow"] = new[] { typeof(PanelCommonDialog) };
		Wire<PanelCommonDialog>(dialog =>
		{
			Tween(dialog._nullPanel, dialog);
			OnClick(dialog._buttonOK.gameObject, dialog, "OK");
			OnClick(dialog._buttonCancel.gameObject, dialog, "Cancel");
		});
		Wire<SystemWindow>(window =>
		{
			window._tweenPanel = Tween(window.gameObject, window);
			OnClick(window._btnOK.gameObject, window, "Execute");
			OnClick(window._btnCancel.gameObject, window, "Cancel");
		});
		// The tutorial's dialog panel over a scene: its four sprites (with their
		// objects and screen corners) that frame an open area, and the tap and pointer animations.
		PrefabTypes["Panel_Tutorial"] = new[] { typeof(PanelTutorialDialog) };
		Wire<PanelTutorialDialog>(panel =>
		{
			panel._touchBlockSpr = Children<UISlicedSprite>(panel.gameObject, "_touchBlockSpr", 4);
			panel._objTouchBlock = System.Array.ConvertAll(panel._touchBlockSpr, sprite => sprite.gameObject);
			panel._screenPosTrans = System.Array.ConvertAll(Children<UIWidget>(panel.gameObject, "_screenPosTrans", 4), corner => corner.transform);
		});
		// The tutorial battle's skip button asks the battle's interface to skip.
		PrefabTypes["TutorialSkipButton"] = new[] { typeof(TutorialSkip) };
		Wire<TutorialSkip>(skip => skip._skip.functionName = "OnSkipButton");
		// What the tutorial battle's lessons point at: a press on a character's summon panel selects it (and
		// starts its hold and flick), a press on the musou gauge's full button starts its hold and flick, as their
		// prefabs' triggers do.
		Wire<PanelSummonChara>(panel => OnPress(panel.gameObject, panel, "OnSelect"));
		Wire<MusouGauge>(gauge => OnPress(Field<GameObject>(gauge, "_buttonFull"), gauge, "OnMusou"));
		// The intro scene: a texture for each of its fifteen pictures (_resources) and the hero's stand.
		Wire<SeqIntro>(intro =>
		{
			intro._revTexture = Children<UITexture>(intro.gameObject, "_revTexture", 15);
			intro._charaTexture = Children<UITexture>(intro.gameObject, "_charaTexture", 1);
			// The name entry: the input and its two buttons sit in the panel that ShowNameDialog opens.
			foreach (Component part in new Component[] { intro._inputName, intro._selectRandomName, intro._decideName })
				part.transform.SetParent(intro._nullTxtInput.transform, false);
			OnClick(intro._selectRandomName.gameObject, intro, "SelectRandom");
			OnClick(intro._decideName.gameObject, intro, "DecideInput");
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

	// The panel's open/close tween, whose end the panel's TweenEventReceiver hears.
	static UITweener Tween(GameObject panel, MonoBehaviour receiver)
	{
		var tween = panel.AddComponent<TweenScale>();
		tween.onFinished.Add(new EventDelegate(receiver, "TweenEventReceiver"));
		return tween;
	}

	// A button whose click calls a method of the script, as the prefab's button would.
	static void OnClick(GameObject button, MonoBehaviour target, string method)
	{
		button.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
	}

	// An object whose press calls a method of the script, as the prefab's event trigger would.
	static void OnPress(GameObject target, MonoBehaviour receiver, string method)
	{
		target.AddComponent<UIEventTrigger>().onPress.Add(new EventDelegate(receiver, method));
	}
}
