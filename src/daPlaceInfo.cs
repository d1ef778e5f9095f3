using UnityEngine;

/// <summary>
/// PLACE情報
/// </summary>
public class daPlaceInfo
{
	public int areaId;			// エリアID
	public int placeId;			// プレイスID
	public string name;			// プレイス名
	/// <summary>
	/// Stores only the master value; the background file name is built by the display side.
	/// </summary>
	public int bg;				// 背景ファイル指定
								// 背景ファイル名は後段で作れば良いので、Dispの部分で作ってもらう
								// ここにはMasterに記載されている情報を載せておくだけでOK

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public daPlaceInfo( )
	{
	}
}
