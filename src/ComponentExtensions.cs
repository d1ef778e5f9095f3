/*
 * Clones a prefab under a component's transform, names it, and resets the clone's local position,
 * rotation and scale so it sits exactly at the parent's origin.
 */
using UnityEngine;

//------------------------------------------
// 追加メソッド
//------------------------------------------
public static class ComponentExtensions
{
	//
	// 指定したプレハブをInstanceして子として追加
	//
	public static GameObject InstantiateChild( this Component parent, GameObject prefab, string name = null )
	{
		// Instance化
        var go = GameObject.Instantiate(prefab);

		// 名前
		go.name = string.IsNullOrEmpty( name ) ? prefab.name : name;

		// 親として設定
		Transform t = go.transform;
		// Assigning parent keeps the world pose, so the local values are reset below.
		t.parent = parent.transform;

		// 姿勢は初期化
		t.localPosition	= Vector3.zero;
		t.localRotation	= Quaternion.identity;
		t.localScale    = Vector3.one;

		return go;
	}
}
