/*
 * Pairs an area ID with the place IDs of that area; a new instance starts with area 0 and no list.
 */
using UnityEngine;

public class PlaceCurrent
{
	public int	area_id;					// 最新と思われるエリアのIDあるいは発掘の効果期限切れガールの入ったエリアのnext_idが入る
	public int[]	place_id;				// その最新のエリアに存在している、timeがnullでないプレイスIDの一覧
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PlaceCurrent()
	{
		area_id	=	0;
		place_id =	null;
	}
}
