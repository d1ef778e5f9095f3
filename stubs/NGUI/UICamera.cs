// Stand-in for the UI library (NGUI): UICamera, which hands touches to objects as messages (OnClick, OnPress, OnDrag,
// OnSelect ...).
using UnityEngine;

/// <summary>
/// Nothing is ray-cast here: the host names the object it touches, and Press, Drag and Release hand it a finger as
/// the library would. The UI's root is not scaled in the stand-in, so the UI's world is in screen pixels; a camera
/// that carries this part shows it so (the screen's height spans as many units).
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

	/// <summary>
	/// Whether a touch reaches the UI: not while a UI camera's input is off (as the game has it over a screen change).
	/// </summary>
	public static bool inputOn { get { return System.Array.TrueForAll(FindObjectsOfType<UICamera>(), c => !c.enabled || c.useTouch); } }

	static readonly MouseOrTouch mTouch = new MouseOrTouch();

	// The finger the host holds down: the object under it, the scroll view that object lies in, whether it moved, where
	// it is (in the UI's world, from the object's place) and whether it has left the object.
	static GameObject mDown;
	static UIScrollView mDownView;
	static bool mMoved, mOut;
	static Vector3 mFinger;

	void Awake()
	{
		foreach (Camera cam in GetComponents<Camera>()) cam.orthographicSize = Screen.height * 0.5f;
	}

	/// <summary>
	/// A finger goes down on the object: it is told OnPress(true), and so is the scroll view it lies in (as the
	/// drag-scroll part that a scroll view's items carry hands on).
	/// </summary>
	public static void Press(GameObject go)
	{
		mDown = go;
		mMoved = mOut = false;
		mFinger = go.transform.position;
		mDownView = UIScrollView.Above(go);
		Notify(go, "OnPress", true);
		if (mDownView != null) mDownView.Press(true);
	}

	/// <summary>
	/// The finger moves by delta pixels: the first move starts a drag (OnDragStart), each one is an OnDrag(delta); the
	/// object is told OnDragOut once the finger leaves its area (its widget's rect, else its box collider's).
	/// </summary>
	public static void Drag(Vector2 delta)
	{
		if (mDown == null) return;
		if (!mMoved) {
			mMoved = true;
			Notify(mDown, "OnDragStart", null);
		}
		Notify(mDown, "OnDrag", delta);
		if (mDownView != null) mDownView.Drag(delta);
		mFinger += (Vector3)delta;
		if (!mOut && !Over(mDown, mFinger)) {
			mOut = true;
			Notify(mDown, "OnDragOut", null);
		}
	}

	// Whether a point of the UI's world lies over the object: in its widget's rect, else in its box collider's (looked
	// at with GetComponents, as GetComponent on a placeholder object would add the part).
	static bool Over(GameObject go, Vector3 point)
	{
		UIWidget[] w = go.GetComponents<UIWidget>();
		BoxCollider[] box = go.GetComponents<BoxCollider>();
		Vector3 center = Vector3.zero;
		Vector2 size = Vector2.zero;
		if (w.Length > 0) {
			center = w[0].localCenter;
			size = w[0].localSize;
		} else if (box.Length > 0) {
			center = box[0].center;
			size = box[0].size;
		}
		Vector3 p = go.transform.InverseTransformPoint(point) - center;
		return Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f;
	}

	/// <summary>
	/// The finger lifts: a drag ends (OnDragEnd), the press ends (OnPress(false)), and a finger that did not move
	/// clicks when asked to.
	/// </summary>
	public static void Release(bool click)
	{
		GameObject go = mDown;
		UIScrollView view = mDownView;
		mDown = null;
		mDownView = null;
		if (go == null) return;
		if (mMoved) Notify(go, "OnDragEnd", null);
		Notify(go, "OnPress", false);
		if (view != null) view.Press(false);
		if (click && !mMoved) Notify(go, "OnClick", null);
	}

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
