// Stand-in for the UI library (NGUI): UIScrollView, UIDragObject and UICenterOnChild; content moves at once, without momentum or springs.
using UnityEngine;

/// <summary>
/// Scrolls its children inside the panel on the same object: moving the content shifts the panel's
/// clip offset the other way, so the view stays where it is.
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
	/// Called when the content comes to rest after a drag.
	/// </summary>
	public OnDragNotification onStoppedMoving;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;
	protected bool mShouldMove = false;
	bool mIgnoreCallbacks = false;

	public UIPanel panel { get { Init(); return mPanel; } }

	/// <summary>
	/// Bounds of the content, in the scroll view's space.
	/// </summary>
	public virtual Bounds bounds {
		get {
			if (!mCalculatedBounds) {
				Init();
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	public virtual bool shouldMoveHorizontally {
		get {
			float size = bounds.size.x;
			if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.x * 2f;
			return Mathf.RoundToInt(size - mPanel.GetViewSize().x) > 0;
		}
	}

	public virtual bool shouldMoveVertically {
		get {
			float size = bounds.size.y;
			if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.y * 2f;
			return Mathf.RoundToInt(size - mPanel.GetViewSize().y) > 0;
		}
	}

	/// <summary>
	/// Whether the content is larger than the view in a direction it can move in.
	/// </summary>
	protected virtual bool shouldMove {
		get { return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically); }
	}

	protected virtual void Awake() { Init(); }

	/// <summary>
	/// Finds the panel; also done on first use, for a scroll view that has not woken yet.
	/// </summary>
	void Init()
	{
		if (mPanel != null) return;
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
		if (mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
	}

	protected virtual void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars(true);
	}

	void OnScrollBar()
	{
		if (mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y);
		mIgnoreCallbacks = false;
	}

	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>
	/// There is no spring: content moves at once.
	/// </summary>
	public void DisableSpring() { }

	public bool RestrictWithinBounds(bool instant)
	{
		Init();
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally) constraint.x = 0f;
		if (!canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		MoveRelative(constraint);
		return true;
	}

	/// <summary>
	/// Moves the content by the offset, in the scroll view's parent space.
	/// </summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		Init();
		mTrans.localPosition += relative;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
		UpdateScrollbars(false);
	}

	/// <summary>
	/// Scrolls to a place given from 0 to 1: x from the left edge to the right, y from the top to the
	/// bottom.
	/// </summary>
	void SetDragAmount(float x, float y)
	{
		Init();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = mPanel.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
		float cx = Mathf.Lerp(b.min.x + hx - soft.x, b.max.x - hx + soft.x, x);
		float cy = Mathf.Lerp(b.max.y - hy + soft.y, b.min.y + hy - soft.y, y);
		Vector3 rel = Vector3.zero;
		if (canMoveHorizontally) rel.x = clip.x - cx;
		if (canMoveVertically) rel.y = clip.y - cy;
		MoveRelative(rel);
	}

	/// <summary>
	/// Scrolls back to the top-left of the content.
	/// </summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f);
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		if (mPanel == null) return;
		if (horizontalScrollBar == null && verticalScrollBar == null) {
			if (recalculateBounds) mCalculatedBounds = false;
			return;
		}
		if (recalculateBounds) {
			mCalculatedBounds = false;
			mShouldMove = shouldMove;
		}
		Bounds b = bounds;
		Vector4 clip = mPanel.finalClipRegion;
		Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
		if (horizontalScrollBar != null && b.max.x > b.min.x) {
			float half = clip.z * 0.5f - soft.x;
			UpdateScrollbars(horizontalScrollBar, clip.x - half - b.min.x, b.max.x - (clip.x + half), b.size.x, half * 2f, false);
		}
		if (verticalScrollBar != null && b.max.y > b.min.y) {
			float half = clip.w * 0.5f - soft.y;
			UpdateScrollbars(verticalScrollBar, clip.y - half - b.min.y, b.max.y - (clip.y + half), b.size.y, half * 2f, true);
		}
	}

	/// <summary>
	/// Sets a scroll bar from how much content lies before (contentMin) and after (contentMax) the
	/// view; inverted bars count from the far end (top for vertical ones).
	/// </summary>
	protected virtual void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		if (slider == null) return;
		bool ignore = mIgnoreCallbacks;
		mIgnoreCallbacks = true;
		float hidden = Mathf.Max(contentMin, 0f) + Mathf.Max(contentMax, 0f);
		float val = hidden > 0.001f ? Mathf.Max(inverted ? contentMax : contentMin, 0f) / hidden : 0f;
		slider.value = val;
		UIScrollBar sb = slider as UIScrollBar;
		if (sb != null) sb.barSize = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
		mIgnoreCallbacks = ignore;
	}
}

/// <summary>
/// Moves a target by drags; the host does not drag, so only the moves the game asks for happen.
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
	/// Drag movement per axis; 0 locks an axis.
	/// </summary>
	protected Vector3 scale = new Vector3(1f, 1f, 0f);

	/// <summary>
	/// The target's bounds in the panel's space.
	/// </summary>
	protected Bounds mBounds;

	protected void UpdateBounds()
	{
		if (panelRegion == null && target != null) panelRegion = NGUITools.FindInParents<UIPanel>(target.parent != null ? target.parent.gameObject : null);
		if (panelRegion == null) return;
		mBounds = NGUIMath.CalculateRelativeWidgetBounds(panelRegion.cachedTransform, target);
	}

	/// <summary>
	/// Moves the target by a world-space offset.
	/// </summary>
	protected void Move(Vector3 worldDelta)
	{
		target.position += worldDelta;
	}

	/// <summary>
	/// Stops any movement left from a drag and settles the target on whole units.
	/// </summary>
	public void CancelMovement()
	{
		if (target == null) return;
		Vector3 pos = target.localPosition;
		pos.x = Mathf.RoundToInt(pos.x);
		pos.y = Mathf.RoundToInt(pos.y);
		pos.z = Mathf.RoundToInt(pos.z);
		target.localPosition = pos;
	}
}

/// <summary>
/// Centres the scroll view above it on one of this object's children.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	GameObject mCenteredObject;
	bool mStarted = false;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start()
	{
		mStarted = true;
		Recenter();
	}

	void OnEnable()
	{
		if (mStarted) Recenter();
	}

	UIScrollView scrollView { get { return NGUITools.FindInParents<UIScrollView>(gameObject); } }

	static Vector3 Center(UIPanel panel)
	{
		Vector3[] corners = panel.worldCorners;
		return (corners[0] + corners[2]) * 0.5f;
	}

	/// <summary>
	/// Centres on the active child nearest the middle of the view.
	/// </summary>
	public void Recenter()
	{
		UIScrollView sv = scrollView;
		if (sv == null || sv.panel == null) return;
		Vector3 center = Center(sv.panel);
		Transform closest = null;
		float best = float.MaxValue;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i) {
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < best) {
				best = d;
				closest = t;
			}
		}
		if (closest != null) CenterOn(sv, closest, center);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = scrollView;
		if (sv == null || sv.panel == null) return;
		CenterOn(sv, target, Center(sv.panel));
	}

	void CenterOn(UIScrollView sv, Transform target, Vector3 center)
	{
		if (target == null) return;
		Transform panelTrans = sv.panel.cachedTransform;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(center);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		sv.MoveRelative(-offset);
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
