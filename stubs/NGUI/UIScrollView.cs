// Stand-in for the UI library (NGUI): UIScrollView, UIDragObject and UICenterOnChild, as the game uses them. A scroll
// view's content follows a finger's drag; when the finger lets go, the centring part under it picks its child (its end
// rows too), or else the content is put back inside the view; every move happens at once, with no glide after the finger.
using UnityEngine;

/// <summary>
/// Shows its children through the clip of the panel on the same object. To scroll, this object moves and the clip
/// offset moves back by as much, so the window stays put while the content passes under it.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	/// <summary>
	/// Told when the content has come to rest after a finger let it go.
	/// </summary>
	public OnDragNotification onStoppedMoving;

	protected UIPanel mPanel;
	protected bool mCalculatedBounds = false;
	protected bool mShouldMove = false;
	Bounds mContent;
	bool mDragged = false;
	bool mSettingBars = false;

	public UIPanel panel { get { FindPanel(); return mPanel; } }

	/// <summary>
	/// Where the content's widgets lie, in this object's space; measured again after InvalidateBounds.
	/// </summary>
	public virtual Bounds bounds {
		get {
			if (!mCalculatedBounds) {
				mContent = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
				mCalculatedBounds = true;
			}
			return mContent;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	public virtual bool shouldMoveHorizontally { get { return Overflows(bounds.size.x, panel.GetViewSize().x, panel.clipSoftness.x); } }

	public virtual bool shouldMoveVertically { get { return Overflows(bounds.size.y, panel.GetViewSize().y, panel.clipSoftness.y); } }

	/// <summary>
	/// The content is larger than the window along a way it may move.
	/// </summary>
	protected virtual bool shouldMove { get { return canMoveHorizontally && shouldMoveHorizontally || canMoveVertically && shouldMoveVertically; } }

	// Soft edges show a little less of the window, so content that fills it to the edges overflows too.
	bool Overflows(float content, float view, float softness)
	{
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) content += softness * 2f;
		return Mathf.RoundToInt(content - view) > 0;
	}

	protected virtual void Awake() { FindPanel(); }

	/// <summary>
	/// The scroll view the object lies in (itself or above), looked for without making one.
	/// </summary>
	internal static UIScrollView Above(GameObject go)
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) {
			UIScrollView[] found = t.GetComponents<UIScrollView>();
			if (found.Length > 0) return found[0];
		}
		return null;
	}

	// The panel is also looked for on first use, as the game may scroll a view that has not woken yet.
	void FindPanel()
	{
		if (mPanel != null) return;
		mPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>();
		if (mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
	}

	protected virtual void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, FollowBars);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, FollowBars);
		UpdateScrollbars(true);
	}

	// A bar moved by hand scrolls the content to the same place; a bar that tells the value the view gave it (as it
	// does when it starts) moves nothing, as the bars are first set again from where the content is.
	void FollowBars()
	{
		if (mSettingBars) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f, y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		UpdateScrollbars(false);
		if (horizontalScrollBar != null && horizontalScrollBar.value != x || verticalScrollBar != null && verticalScrollBar.value != y) ScrollTo(x, y);
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>
	/// Nothing glides here, so there is nothing to stop.
	/// </summary>
	public void DisableSpring() { }

	/// <summary>
	/// Moves the content back inside the window where it has left it; true when it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 back = panel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) back.x = 0f;
		if (!canMoveVertically) back.y = 0f;
		if (back.sqrMagnitude <= 0.1f) return false;
		MoveRelative(back);
		return true;
	}

	/// <summary>
	/// Moves the content by the offset (in the space of this object's parent).
	/// </summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		FindPanel();
		transform.localPosition += relative;
		mPanel.clipOffset = mPanel.clipOffset - new Vector2(relative.x, relative.y);
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Scrolls so that the window sits at x of the way from the content's left to its right edge and y of the way
	/// from its top to its bottom.
	/// </summary>
	void ScrollTo(float x, float y)
	{
		Bounds b = bounds;
		if (b.size.x == 0f || b.size.y == 0f) return;
		Vector4 window = panel.finalClipRegion;
		Vector2 edge = new Vector2(window.z, window.w) * 0.5f;
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) edge -= mPanel.clipSoftness;
		Vector3 by = Vector3.zero;
		if (canMoveHorizontally) by.x = window.x - Mathf.Lerp(b.min.x + edge.x, b.max.x - edge.x, x);
		if (canMoveVertically) by.y = window.y - Mathf.Lerp(b.max.y - edge.y, b.min.y + edge.y, y);
		MoveRelative(by);
	}

	/// <summary>
	/// Back to the content's top-left corner, measured anew.
	/// </summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		ScrollTo(0f, 0f);
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (mPanel == null) return;
		if (recalculateBounds) mCalculatedBounds = false;
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		if (recalculateBounds) mShouldMove = shouldMove;
		Bounds b = bounds;
		Vector4 window = mPanel.finalClipRegion;
		Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
		if (horizontalScrollBar != null && b.size.x > 0f) {
			float half = window.z * 0.5f - soft.x;
			UpdateScrollbars(horizontalScrollBar, window.x - half - b.min.x, b.max.x - window.x - half, b.size.x, half * 2f, false);
		}
		if (verticalScrollBar != null && b.size.y > 0f) {
			float half = window.w * 0.5f - soft.y;
			UpdateScrollbars(verticalScrollBar, window.y - half - b.min.y, b.max.y - window.y - half, b.size.y, half * 2f, true);
		}
	}

	/// <summary>
	/// Sets a bar from how much content is out of sight before the window (contentMin) and after it (contentMax);
	/// an inverted bar counts from the far end, as a vertical one counts from the top.
	/// </summary>
	protected virtual void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		if (slider == null) return;
		float before = Mathf.Max(contentMin, 0f), after = Mathf.Max(contentMax, 0f);
		mSettingBars = true;
		slider.value = before + after > 0.001f ? (inverted ? after : before) / (before + after) : 0f;
		UIScrollBar bar = slider as UIScrollBar;
		if (bar != null) bar.barSize = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
		mSettingBars = false;
	}

	/// <summary>
	/// A finger on the content (or on a part inside it) goes down (the content is measured anew) or lets go. Letting go after a drag has the
	/// centring parts under it pick their child (their move takes the place of the one back inside the window), or else puts the
	/// content back inside the window, and says it has stopped.
	/// </summary>
	internal void Press(bool pressed)
	{
		if (pressed) {
			// the content may have changed since it was last measured
			mCalculatedBounds = false;
			mDragged = false;
			return;
		}
		if (!mDragged) return;
		mDragged = false;
		UICenterOnChild[] centres = GetComponentsInChildren<UICenterOnChild>();
		if (centres.Length == 0) RestrictWithinBounds(true);
		foreach (UICenterOnChild center in centres) center.Recenter();
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>
	/// The finger moved by delta pixels: the content follows along the ways it may move (the UI's world is in
	/// pixels here, see UICamera).
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		if (!enabled || !shouldMove) return;
		mDragged = true;
		Vector3 scale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
		Vector3 by = new Vector3(canMoveHorizontally ? delta.x / scale.x : 0f, canMoveVertically ? delta.y / scale.y : 0f, 0f);
		MoveRelative(by);
	}
}

/// <summary>
/// Moves a target about inside a panel; the game moves it by its own calls.
/// </summary>
public class UIDragObject : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public Transform target;
	public UIPanel panelRegion;
	public bool restrictWithinPanel = false;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	/// <summary>
	/// How much of a move each axis takes; 0 holds an axis still.
	/// </summary>
	protected Vector3 scale = new Vector3(1f, 1f, 0f);

	/// <summary>
	/// The target's extent in the panel's space.
	/// </summary>
	protected Bounds mBounds;

	protected void UpdateBounds()
	{
		if (panelRegion == null && target != null && target.parent != null) panelRegion = NGUITools.FindInParents<UIPanel>(target.parent.gameObject);
		if (panelRegion != null) mBounds = NGUIMath.CalculateRelativeWidgetBounds(panelRegion.cachedTransform, target);
	}

	protected void Move(Vector3 worldDelta) { target.position += worldDelta; }

	/// <summary>
	/// Nothing glides on; the target is set on whole units.
	/// </summary>
	public void CancelMovement()
	{
		if (target == null) return;
		Vector3 p = target.localPosition;
		target.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
	}
}

/// <summary>
/// Puts one of this object's children in the middle of the scroll view above it: the one nearest the middle when it
/// recentres (as when it comes on, or a drag has let go), or the one the game names.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	GameObject mCentered;
	bool mStarted = false;

	public GameObject centeredObject { get { return mCentered; } }

	void Start()
	{
		mStarted = true;
		Recenter();
	}

	void OnEnable()
	{
		if (mStarted) Recenter();
	}

	public void Recenter()
	{
		UIScrollView view = UIScrollView.Above(gameObject);
		if (view == null) return;
		Vector3 middle = Middle(view);
		Transform nearest = null;
		foreach (Transform child in transform) {
			// the view's scroll bars are no elements of its content
			if (IsBar(view.horizontalScrollBar, child) || IsBar(view.verticalScrollBar, child)) continue;
			if (child.gameObject.activeInHierarchy && (nearest == null || (child.position - middle).sqrMagnitude < (nearest.position - middle).sqrMagnitude))
				nearest = child;
		}
		if (nearest != null) Center(view, nearest);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView view = UIScrollView.Above(gameObject);
		if (view != null && target != null) Center(view, target);
	}

	static bool IsBar(UIProgressBar bar, Transform child) { return bar != null && bar.transform == child; }

	// The window's middle, in the world.
	static Vector3 Middle(UIScrollView view)
	{
		Vector3[] corners = view.panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	// Scrolls the target to the window's middle along the ways the view moves, then tells who listens.
	void Center(UIScrollView view, Transform target)
	{
		Transform space = view.panel.cachedTransform;
		Vector3 off = space.InverseTransformPoint(target.position) - space.InverseTransformPoint(Middle(view));
		view.MoveRelative(new Vector3(view.canMoveHorizontally ? -off.x : 0f, view.canMoveVertically ? -off.y : 0f, 0f));
		mCentered = target.gameObject;
		if (onCenter != null) onCenter(mCentered);
	}
}
