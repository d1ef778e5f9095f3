//--------------------------------
// Past 用.
//	PastはベースがきまってるのでInfoをUtil.NetModel.IDで取得でななので
//	何か共通Utilに後々MoveUPしておきたいところですが．．．

using UnityEngine;

/// <summary>
/// Builds sprite names for map icons.
/// </summary>
public static class PastUtil
{
//------------- Pablic Menbers
	public static string GetSpriteIconName(int areaID, DispPastPlaceLandmarkInfo.IconMode e)
	{
		// The enum's numeric value fills the second field: area 3 with value 1 gives
		// "map_icon_03_01".
		int idx = (int)e;
		//!< NGUIでspriteのみのatlasを作ると"map/map1_1_00"で、
		//!< 画像一つに対して_00が二つ付いて、"map/map1_1_00_00"となるので、付けない
		return string.Format("map_icon_{0:D2}_{1:D2}", areaID, idx);
	}
}
