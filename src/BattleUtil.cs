/*
 * Shared battle helpers: a generic two-value pair for character and distance entries, and a
 * comparer that orders those pairs by Length. A single static instance of the comparer is exposed
 * for reuse. A clamp maps a position into the zoomed movement area.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class BattleUtil
{
	/// <summary>
	/// キャラと距離の組み合わせ構造体.
	/// </summary>
	public struct Pair< K, V >
	{
		private K chr;      
		private V len;    

		public Pair( K k, V v )
		{
			chr = k;
			len  = v;
		}

		public K Chara
		{
			get
			{
				return chr;
			}
			set
			{
				chr  = value;
			}
		}

		public V Length
		{
			get
			{
				return len;
			}
			set
			{
				len  = value;
			}
		}
	}

	/// <summary>
	/// 比較構造体.
	/// </summary>
	public class CompareFindList : IComparer< Pair< CharaBehavior, float > >
    {
		public int Compare( Pair< CharaBehavior, float > x, Pair< CharaBehavior, float > y )
		{
			// Ascending order, so sorting with this comparer puts the smallest Length first.
			return x.Length.CompareTo( y.Length );
		}
    }

	/// <summary>
	/// 比較構造体の取得確認用プロパティ.
	/// </summary>
	private static CompareFindList _compare = new CompareFindList();
	public static CompareFindList Compare
	{
		get
		{
			return _compare;
		}
	}

	#region 3D定数付け替え

	/// <summary>
	/// 移動制限の定数付け替え.
	/// 本来は配置の更新で対応すべきだがずれる恐れがあるのでCalcをいじる形で対応.
	/// </summary>
	public static Vector3 ClampZoom(Vector3 pos)
	{
		float min = 3f;	// 横3固定.
		float max = 12f - min;
		pos.x = WcMath.Clamp(pos.x, min, max);

		// z is raised by 1 before clamping, so z = 0 becomes 1 and then clamps to 1.5. x is held
		// within 3 to 9, and z within 1.5 to 4.5.
		pos.z ++;	// とりあえず縦も+1して使用している.
		min = 1.5f;
		max = 6f - min;
		pos.z = WcMath.Clamp(pos.z, min, max);

		return pos;
	}

	#endregion

}
