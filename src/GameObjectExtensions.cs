/*
 * Gathers every descendant of a GameObject, not only its direct children, by scanning its
 * Transforms and dropping its own. The layer setter reuses that list with inactive objects
 * included, and InstantiateChild forwards to the Component version.
 */
using System.Linq;
using UnityEngine;

//------------------------------------------
// 追加メソッド
//------------------------------------------
public static class GameObjectExtensions
{
    /// <summary>
    /// 子ゲームオブジェクトを配列で取得する
    /// </summary>
	public static GameObject[] GetChildren( this GameObject self, bool includeInactive = false)
	{
		// GetComponentsInChildren also returns self's own Transform, which the Where filter
		// removes; with includeInactive false, inactive descendants are left out.
		return self.GetComponentsInChildren<Transform>(includeInactive).Where(c => c != self.transform).Select(c => c.gameObject).ToArray();
	}

    /// <summary>
    /// 子ゲームオブジェクトを配列で取得する（includeInactive=invalidation含む）
    /// </summary>
	public static Transform[] GetChildrenTransform( this GameObject self, bool includeInactive = false)
	{
		return self.GetComponentsInChildren<Transform>(includeInactive).Where(c => c != self.transform).ToArray();
	}

	/// <summary>
	/// 自分を含めて子ゲームオブジェクトのレイヤーを設定する
	/// </summary>
	public static void SetLayerRecursively( this GameObject self, int layer )
	{
		self.layer = layer;
		
		// Passing true lets inactive descendants get the layer too, not only active ones.
		GameObject[] tChildren = self.GetChildren(true);
		foreach( GameObject tChild in tChildren )
		{
			tChild.layer = layer;
		}
	}

	/// <summary>
	/// 指定したプレハブをInstanceして子として追加
	/// </summary>
	public static GameObject InstantiateChild( this GameObject parent, GameObject prefab, string name = null )
	{
		// The GameObject's transform serves as the Component parent, so naming and pose reset
		// behave identically.
		return ComponentExtensions.InstantiateChild( parent.transform, prefab, name );
	}

}
