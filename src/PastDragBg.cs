/*
 * Keeps a dragged background inside a panel's clip area, and maps screen positions into the local
 * space of the drag camera. RestrictWithinPanel finds the content bounds in panel-local space,
 * then shifts the drag target by the panel's constrain offset. ConvertScreenToLocal turns a screen
 * point into a point local to the camera transform, which it caches on first use.
 */
using UnityEngine;

public class PastDragBg : _BaseDragBg
{
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// member
	[SerializeField]
	UIPanel _panelRegion;
	public UIRect _contentRect { private get; set; } //ここにセットされた値はUIPanelで計測されたRectではないので注意
	Transform _tr2dCamera;
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// method
	protected override void RestrictWithinPanel(Transform trDragTarget)
	{
		//UIWrapContent2　から拝借してきたコードです

		Bounds b;

		// When a content rect is assigned, its four world corners give the bounds, and the drag
		// target's child widgets are ignored.
		if( _contentRect )
		{
			//UIRectの方が考慮されます
			//子をすべて含んだBoundsが探索できないので、こういうのを使うことにします
			Transform containerTrans = this._panelRegion.cachedTransform;
			Matrix4x4 containerMat = containerTrans.worldToLocalMatrix;

			Vector3[] corners = _contentRect.worldCorners;
			// Each corner is moved into panel-local space, so the Bounds built below share the
			// panel's coordinate frame that CalculateConstrainOffset expects.
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = containerMat.MultiplyPoint3x4(corners[i]);
			}
			b = new Bounds(corners[0], Vector3.zero);
			for (int i = 1; i < 4; ++i)
			{
				b.Encapsulate(corners[i]);
			}
		}
		else
		{
			b = NGUIMath.CalculateRelativeWidgetBounds (_panelRegion.cachedTransform, trDragTarget);
		}

		Vector3 min = b.min;
		Vector3 max = b.max;

		// The offset is the shift needed to bring min/max back inside the panel region, so content
		// that already fits is not moved.
		Vector3 constraint = _panelRegion.CalculateConstrainOffset(min, max);

		trDragTarget.localPosition += constraint;
	}
	protected override Vector2 ConvertScreenToLocal( Vector2 v )
	{
		var camera = _initdesc._camera;
		// Without a camera, the screen point is passed through unchanged as if it were already
		// local.
		if( camera == null )
		{
			return v;
		}

		Vector3 world = camera.ScreenToWorldPoint(new Vector3(v.x, v.y));
		// The transform is cached on the first call and then reused, even if _initdesc._camera
		// later points to a different camera.
		if( _tr2dCamera == null ){ _tr2dCamera = camera.transform; }
		Vector3 pos = _tr2dCamera.InverseTransformPoint(world);
		return new Vector2( pos.x, pos.y );
	}
}
