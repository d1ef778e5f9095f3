// Stand-in for the UI library (NGUI): UIPanel with its clip region kept as plain values, and UIRoot, UIDrawCall, UIAtlas, UIViewport.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue
	{
		Automatic,
		StartAt,
		Explicit,
	}

	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>
	/// Called whenever the clip offset moves.
	/// </summary>
	public OnClippingMoved onClipMove;

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>
	/// Clip centre (x, y) and size (z, w), before the offset.
	/// </summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	public Vector2 clipOffset {
		get { return mClipOffset; }
		set {
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	/// <summary>
	/// The clip region with the offset applied; without clipping, the screen around the panel.
	/// </summary>
	public Vector4 finalClipRegion {
		get {
			Vector2 size = GetViewSize();
			if (clipping == UIDrawCall.Clipping.None) return new Vector4(0f, 0f, size.x, size.y);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
		}
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	public Vector2 GetViewSize()
	{
		if (clipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	public override Vector3[] worldCorners {
		get {
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f;
			float x1 = x0 + cr.z, y1 = y0 + cr.w;
			Transform t = cachedTransform;
			return new Vector3[] {
				t.TransformPoint(x0, y0, 0f),
				t.TransformPoint(x0, y1, 0f),
				t.TransformPoint(x1, y1, 0f),
				t.TransformPoint(x1, y0, 0f),
			};
		}
	}

	/// <summary>
	/// The move (in the panel's space) that brings content spanning min..max inside the clip region.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		Vector2 minArea = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
		Vector2 maxArea = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
		if (clipping == UIDrawCall.Clipping.SoftClip) {
			minArea += mClipSoftness;
			maxArea -= mClipSoftness;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	/// <summary>
	/// Moves the target so that its bounds (in the panel's space) lie inside the clip region.
	/// </summary>
	public bool ConstrainTargetToBounds(Transform target, ref Bounds targetBounds, bool immediate)
	{
		Vector3 offset = CalculateConstrainOffset(targetBounds.min, targetBounds.max);
		if (offset.sqrMagnitude <= 0f) return false;
		target.localPosition += offset;
		targetBounds.center += offset;
		return true;
	}

	/// <summary>
	/// Nothing is drawn, so there is nothing to rebuild.
	/// </summary>
	public void SetDirty() { }
}

/// <summary>
/// Nothing is drawn: the draw call only names the clipping kinds and holds a material.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	public Material dynamicMaterial;

	public static void ReleaseInactive() { }
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
}

/// <summary>
/// A sprite atlas; sprites here keep only the names of their images.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>
/// Shows what a camera sees inside a part of the screen; the camera is kept as set.
/// </summary>
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
