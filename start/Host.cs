// The host's part: boots the engine stand-in on the first scene, pumps frames, acts on the screen and prints it as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
	// Starts the server stand-in on this machine, points the game's HTTP at it, and boots the first scene.
	public static void Boot(string dataRoot, int port)
	{
		string stateDir = Path.Combine(dataRoot, "server");
		string address = ServerStandIn.Start(port, stateDir);
		Environment.SetEnvironmentVariable("http_proxy", address);
		EngineHost.DataRoot = Path.Combine(dataRoot, "device");
		EngineHost.SceneBuilder = Conventions.BuildScene;
		EngineHost.AssetLoader = Conventions.LoadAsset;
		Conventions.BuildFirstScene();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Frame();
	}

	// Runs frames until the condition holds; false when it did not within the limit.
	public static bool RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition())
				return true;
			EngineHost.Frame();
		}
		return condition();
	}

	public static IEnumerable<GameObject> ActiveObjects()
	{
		var stack = new Stack<Transform>(EngineHost.RootObjects.Where(o => o.activeSelf).Select(o => o.transform).Reverse());
		while (stack.Count > 0)
		{
			var t = stack.Pop();
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--)
			{
				var child = t.GetChild(i);
				if (child.gameObject.activeSelf)
					stack.Push(child);
			}
		}
	}

	public static string PathOf(GameObject go)
	{
		var names = new List<string>();
		for (var t = go.transform; t != null; t = t.parent)
			names.Add(t.name);
		names.Reverse();
		return string.Join("/", names);
	}

	// The active object at that path, or else the first active one whose path ends with it; PATH#N is the N-th
	// of the objects that fit (from 1), for rows of one name.
	public static GameObject Find(string path)
	{
		int nth = 1, n;
		int mark = path.LastIndexOf('#');
		if (mark > 0 && int.TryParse(path.Substring(mark + 1), out n))
		{
			nth = n;
			path = path.Substring(0, mark);
		}
		var objects = ActiveObjects().ToList();
		var exact = objects.Where(o => PathOf(o) == path).ToList();
		var fitting = exact.Count > 0 ? exact : objects.Where(o => PathOf(o).EndsWith("/" + path)).ToList();
		return nth >= 1 && nth <= fitting.Count ? fitting[nth - 1] : null;
	}

	// A finger's tap: pressed, lifted, then the click. A press that the object's own parts hear (a hold's timer, a
	// list item's) is lifted in the next frame, after their update has seen it, so the tap stays a tap. Where the
	// tutorial guide's touch blocks cover the object, the tap lands on them. The device's question takes a tap on
	// its button, Alert/BUTTON.
	public static bool Tap(string path)
	{
		string[] alert = EngineHost.Alert;
		if (alert != null && (path == "Alert/" + alert[2] || path == "Alert/" + alert[3]))
		{
			EngineHost.AnswerAlert(path == "Alert/" + alert[2] ? 0 : 1);
			return true;
		}
		var go = Find(path);
		if (!Reachable(go))
			return false;
		go = Block(go) ?? go;
		UICamera.Press(go);
		if (HearsPress(go))
			EngineHost.Frame();
		UICamera.Release(true);
		return true;
	}

	// The tutorial guide's touch block over the object, where the guide shows its blocks: they cover all but the open
	// area that its cursor frames (18 wider and higher, PanelTutorialDialog.EnableTouchBlocks), or its one blocker
	// covers the whole screen (EnableTouchBlock, while it talks); both lie under the guide's talk (the drama window,
	// whose dialog takes a tap while a line shows).
	static GameObject Block(GameObject go)
	{
		foreach (var guide in UnityEngine.Object.FindObjectsOfType<PanelTutorialDialog>())
		{
			UISprite cursor = guide._touchCursor;
			Vector3 p = cursor.transform.parent.InverseTransformPoint(go.transform.position) - cursor.transform.localPosition;
			bool open = Mathf.Abs(p.x) <= (cursor.width - 18) / 2f && Mathf.Abs(p.y) <= (cursor.height - 18) / 2f;
			bool talk = guide._touchBlock.enabled;
			if ((talk || guide._objTouchBlock[0].activeInHierarchy && !open) && go.transform.root != DramaWindow.GetEventPlayer()?.transform.root)
				return talk ? guide._touchBlock.gameObject : guide._objTouchBlock[0];
		}
		return null;
	}

	// A finger held on the object for the frames, then lifted; no click follows, as what a hold opens lies over the
	// object by then. Where the tutorial guide's touch blocks cover the object, the finger lands on them.
	public static bool Hold(string path, int frames)
	{
		var go = Find(path);
		if (!Reachable(go))
			return false;
		UICamera.Press(Block(go) ?? go);
		Frames(frames);
		UICamera.Release(false);
		return true;
	}

	// A finger's tap through the touch gestures, on the object's point on screen (the screen's centre when no path is given).
	public static bool Touch(string path)
	{
		var go = path == null ? null : Find(path);
		if (path != null && go == null)
			return false;
		FingerGestures.SimulateTap(ScreenPoint(go));
		return true;
	}

	// A finger's drag from the object's point on screen (or the screen's centre) by dx, dy pixels, in four moves a
	// frame apart: NGUI's press and drag reach the object it starts on (and the scroll view it lies in), or the
	// tutorial guide's touch blocks where they cover it, and the touch gestures follow the same finger.
	public static bool Drag(string path, float dx, float dy)
	{
		var go = path == null ? null : Find(path);
		if (path != null && !Reachable(go))
			return false;
		const int moves = 4;
		Vector2 point = ScreenPoint(go), step = new Vector2(dx / moves, dy / moves);
		if (go != null)
			UICamera.Press(Block(go) ?? go);
		FingerGestures.SimulateDown(point);
		for (int i = 0; i < moves; i++)
		{
			EngineHost.Frame();
			point = point + step;
			FingerGestures.SimulateMove(point);
			UICamera.Drag(step);
		}
		FingerGestures.SimulateUp(point);
		UICamera.Release(true);
		return true;
	}

	// The object's point on screen: a UI object's through the UI's camera (without one, the UI's pixels counted from
	// the screen's middle), another's through the main camera; the screen's middle when no object is given.
	static Vector2 ScreenPoint(GameObject go)
	{
		var middle = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		if (go == null)
			return middle;
		Vector3 p = go.transform.position;
		bool ui = false;
		for (var t = go.transform; t != null && !ui; t = t.parent)
			ui = t.GetComponents<UIRect>().Length > 0;
		Camera camera = ui || Camera.main == null
			? UnityEngine.Object.FindObjectsOfType<UICamera>().SelectMany(c => c.GetComponents<Camera>()).FirstOrDefault(c => c.enabled)
			: Camera.main;
		if (camera == null)
			return middle + new Vector2(p.x, p.y);
		Vector3 screen = camera.WorldToScreenPoint(p);
		return new Vector2(screen.x, screen.y);
	}

	public static bool Type(string path, string text)
	{
		var go = Find(path);
		var input = go == null ? null : Get<UIInput>(go);
		if (input == null)
			return false;
		input.value = text;
		UICamera.Notify(go, "OnSubmit", null);
		return true;
	}

	// Looks without making: GetComponent on a placeholder object would add the component.
	static T Get<T>(GameObject go) where T : Component
	{
		return go.GetComponents<T>().FirstOrDefault();
	}

	static readonly Dictionary<Type, bool> _takesTaps = new Dictionary<Type, bool>();

	// A script of the game's own that answers a press or a click.
	static bool TakesTaps(Type type)
	{
		bool takes;
		if (!_takesTaps.TryGetValue(type, out takes))
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			takes = type.Assembly == typeof(AppInit).Assembly && (type.GetMethod("OnClick", all) != null || type.GetMethod("OnPress", all) != null);
			_takesTaps[type] = takes;
		}
		return takes;
	}

	static bool HearsPress(GameObject go)
	{
		var trigger = Get<UIEventTrigger>(go);
		return trigger != null && (trigger.onPress.Count > 0 || trigger.onRelease.Count > 0)
			|| go.GetComponents<MonoBehaviour>().Any(script => TakesTaps(script.GetType()) && script.GetType().GetMethod("OnPress", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
	}

	static bool IsTappable(GameObject go)
	{
		var trigger = Get<UIEventTrigger>(go);
		if (trigger != null && (trigger.onClick.Count > 0 || trigger.onPress.Count > 0 || trigger.onRelease.Count > 0))
			return true;
		var button = Get<UIButton>(go);
		return button != null && button.onClick.Count > 0 || Get<UIToggle>(go) != null || Get<WebViewLink>(go) != null
			|| go.GetComponents<MonoBehaviour>().Any(script => TakesTaps(script.GetType()));
	}

	// A finger cannot press what the game has switched off: an object whose colliders are all off, or whose button
	// says it is not enabled (the prefab's collider would be off; a placeholder without one switches the button off).
	static bool Pressable(GameObject go)
	{
		var colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && !colliders.Any(c => c.enabled))
			return false;
		return go.GetComponents<UIButtonColor>().All(button => button.isEnabled);
	}

	// A finger reaches the object unless the game has switched it off, or has the UI's input off (over a screen change).
	static bool Reachable(GameObject go)
	{
		return go != null && Pressable(go) && UICamera.inputOn;
	}

	// The sprites shown under the object at the path, a line each: marks that carry no text.
	public static string Sprites(string path)
	{
		var text = new StringBuilder();
		var root = Find(path);
		foreach (var sprite in root == null ? new UISprite[0] : root.GetComponentsInChildren<UISprite>())
			if (sprite.enabled)
				text.AppendLine("  (sprite) " + PathOf(sprite.gameObject));
		return text.ToString();
	}

	// What is on screen: the active objects with their labels' texts, and what can be tapped (a web page's texts are
	// its view's children); last, the device's question over them.
	public static string Screen()
	{
		var text = new StringBuilder();
		text.AppendLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", frame " + Time.frameCount);
		foreach (var go in ActiveObjects())
		{
			var label = Get<UILabel>(go);
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
				text.AppendLine("  " + PathOf(go) + ": " + label.text.Replace("\n", " / "));
			else if (IsTappable(go) && Pressable(go))
				text.AppendLine("  [tap] " + PathOf(go));
			else if (Get<UIInput>(go) != null)
				text.AppendLine("  [type] " + PathOf(go));
			else if (go.transform.parent != null && Get<WebViewObject>(go.transform.parent.gameObject) != null)
				text.AppendLine("  " + PathOf(go));
		}
		string[] alert = EngineHost.Alert;
		if (alert != null)
			text.AppendLine("  Alert: " + alert[0] + " / " + alert[1]).AppendLine("  [tap] Alert/" + alert[2]).AppendLine("  [tap] Alert/" + alert[3]);
		return text.ToString();
	}
}
