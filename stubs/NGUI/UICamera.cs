// Stand-in for the UI library (NGUI): UICamera, which hands touches to objects as messages (OnClick, OnPress, OnSelect ...).
using UnityEngine;

/// <summary>
/// Nothing is ray-cast here: the host names the object it touches and calls Notify.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	/// <summary>
	/// One touch (or the mouse) and the objects it is over.
	/// </summary>
	public class MouseOrTouch
	{
		/// <summary>
		/// The object the touch went down on.
		/// </summary>
		public GameObject pressed;
	}

	public delegate void OnScreenResize();

	public static OnScreenResize onScreenResize;

	public static ControlScheme currentScheme = ControlScheme.Touch;

	/// <summary>
	/// The touch whose event is being delivered.
	/// </summary>
	public static MouseOrTouch currentTouch = null;

	public static GameObject hoveredObject;

	static GameObject mSelected;

	/// <summary>
	/// The object that has the focus (e.g. the input being typed into). Changing it tells the old one
	/// OnSelect(false) and the new one OnSelect(true).
	/// </summary>
	public static GameObject selectedObject {
		get { return mSelected; }
		set {
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null && mSelected == value) Notify(value, "OnSelect", true);
		}
	}

	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;
	public bool useController = true;
	public bool stickyTooltip = true;

	static readonly MouseOrTouch mTouch = new MouseOrTouch();

	/// <summary>
	/// Delivers an event message to the object as a touch on it would: funcName is "OnClick",
	/// "OnPress" (obj true/false), "OnSelect" (obj true/false), "OnHover" ... The touch counts as over
	/// and pressed on the object while the message runs. An inactive object, or one whose colliders are
	/// all disabled, cannot be touched and gets nothing.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		Collider[] cols = go.GetComponents<Collider>();
		if (cols.Length > 0 && !System.Array.Exists(cols, c => c.enabled)) return;

		MouseOrTouch before = currentTouch;
		mTouch.pressed = go;
		currentTouch = mTouch;
		try {
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		} finally {
			currentTouch = before;
		}
	}
}
