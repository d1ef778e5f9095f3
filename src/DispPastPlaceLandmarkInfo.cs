/// <summary>
/// パスト時の場所選択シーンで使用する情報クラス
/// 場所情報
/// </summary>
public class DispPastPlaceLandmarkInfo
{
    public IconMode _iconmode;
    /// <summary>場所名</summary>
    public string _name;
    /// <summary>地形ID</summary>
    public int _placeID;
    /// <summary>場所の種類</summary>
    public Type _type = Type.None;

    // ★の種類
    public enum IconMode
    {
        /// <summary>
        /// Locked is never returned by the shown cache code; SRank0 is used when no quest data
        /// exists.
        /// </summary>
        Locked = 0,
        Main,       //メインクエストアイコン
        SRank0,     //★なし
        SRank1,     //★１
        SRank2,     //★２
        SRank3,     //★３
    }

    // マークの種類
    public enum Type
    {
        /// <summary>
        /// None is the default until the cache assigns a type.
        /// </summary>
        None = -1,
        Main,       //メインクエスト
        Free,       //自由クエスト
        Boss,       //ボスマーク
    }
}
