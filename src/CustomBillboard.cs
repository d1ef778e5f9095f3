/*
 * Turns the object every frame to face the main camera, optionally holding the target's y or x to
 * the object's own value so it turns about one axis only. Awake caches the camera, Start decides
 * once whether the object should face away from the camera instead, and Update moves the object
 * back by its local position before LookAt and then restores that shift.
 */
using UnityEngine;

public class CustomBillboard : MonoBehaviour
{
	private Transform myTransform;
	private Transform targetTransform;

	private bool isReverse;
	public bool rotationX = true;
	public bool rotationY = true;
	public bool enableTwoSide = true;
	public bool enableParentCenter = true;

	// === システム関数 ===

	void Awake()
	{
		myTransform     = transform;
		targetTransform = Camera.main.transform;

		isReverse       = false;
	}

	// Use this for initialization
	void Start()
	{
		if ( enableTwoSide )
		{
			Vector3 myForwad  = myTransform.forward;
			Vector3 camForwad = targetTransform.forward;
			float angle = Vector3.Angle(myForwad, camForwad);
			float revAngle = Vector3.Angle(myForwad * -1f, camForwad);

			// True when the object's forward is closer to the camera's forward than its back is
			// (e.g. 10° against 170°). This is decided only once in Start, so later camera turns
			// don't change it.
			isReverse = angle < revAngle;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		Vector3 targetPos = targetTransform.position ;
	
		// 回転有効
		if ( !rotationX )
		{
			targetPos.y = myTransform.position.y;
		}
		
		if ( !rotationY )
		{
			targetPos.x = myTransform.position.x;
		}
	
		if ( isReverse )
		{
			// Mirrors the target through the object's position, turning target T into 2P - T, so
			// LookAt aims away from the camera.
			targetPos += (myTransform.position - targetPos) * 2.0f;
		}
	
		Vector3 offset = Vector3.zero ;
		if ( enableParentCenter )
		{
			offset = myTransform.localPosition;
		}
		
		// Translate works in local space here. The undo-and-redo of the offset wraps LookAt so the
		// turn happens from the shifted point.
		myTransform.Translate(offset * -1f);	// 実際の位置に対して平行移動
		myTransform.LookAt(targetPos);			// 方向を決定
		myTransform.Translate(offset);			// 再びオフセット分の平行移動(対象物位置まで)
	}
}
