/*
 * Background drag handler for the search map. After each move it shifts the drag target so that
 * the camera's visible rectangle stays inside limits taken from scene transforms, or from constant
 * bounds when those transforms are missing. It converts screen drag deltas into world units for an
 * orthographic camera.
 */
using UnityEngine;

public class SearchDragBg : _BaseDragBg
{
	private static readonly Vector3 kIdealBtmLeft = new Vector3(-22.0f, -18.0f, 0.0f);
	private static readonly Vector3 kIdealTopRight = new Vector3(20.0f, 18.0f, 0.0f);
	
	private Transform _trCamLimitL;
	private Transform _trCamLimitR;
	
	public void Init(InitDesc desc, Transform trCamLimitL, Transform trCamLimitR)
	{
		base.Init(desc);
		
		_trCamLimitL = trCamLimitL;
		_trCamLimitR = trCamLimitR;
	}


	protected override void RestrictWithinPanel(Transform trDragTarget)
	{
		if (trDragTarget==null){
			return;
		}

		Vector3 correction = Vector3.zero;
		
		Camera cam = _initdesc._camera;
		if (cam==null) return;

		// A limit transform supplies only its position; when it is missing, the constant corner is
		// used instead.
		Vector3 idealBtmLeft = (_trCamLimitL!=null) ? _trCamLimitL.position : kIdealBtmLeft;
		Vector3 idealTopRight = (_trCamLimitR!=null) ? _trCamLimitR.position : kIdealTopRight;

		// For an orthographic camera, viewport corners (0,0) and (1,1) give the bottom-left and
		// top-right of the visible area in world space.
		Vector3 bl = cam.ViewportToWorldPoint( new Vector3(0.0f,0.0f,0.0f) );
		Vector3 tr = cam.ViewportToWorldPoint( new Vector3(1.0f,1.0f,0.0f) );
		
		// For example, bl.x = -25 against a limit of -22 gives correction.x = +3, moving the
		// target 3 units right. If the view is wider than the limits, the corrections from both
		// sides partly cancel.
		if (bl.x < idealBtmLeft.x)	correction.x += Mathf.Abs(idealBtmLeft.x - bl.x);
		if (bl.y < idealBtmLeft.y)	correction.y += Mathf.Abs(idealBtmLeft.y - bl.y);
		
		if (tr.x > idealTopRight.x)	correction.x -= Mathf.Abs(tr.x - idealTopRight.x);
		if (tr.y > idealTopRight.y)	correction.y -= Mathf.Abs(tr.y - idealTopRight.y);
		
		trDragTarget.position += correction;
	}

	// UIのタッチ操作位置 ⇒ 座標に方向換算
	protected override Vector2 ConvertScreenToLocal(Vector2 v)
	{
		Camera cam = _initdesc._camera;
		// Without a camera, the raw pixel delta is returned unscaled.
		if (cam==null) return v;



		// 座標計算 = (正射影画像の座標×2) / 解像度
		float worldUnitPerPixel = (cam.orthographicSize * 2.0f) / Screen.height;

		// For example, orthographicSize 5 on a 1000-pixel-high screen gives 0.01 units per pixel,
		// so a 100-pixel drag becomes -1 unit; the sign is inverted.
		return -v * worldUnitPerPixel;
	}
}
