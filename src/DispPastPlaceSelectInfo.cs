/// <summary>
/// 場所一覧情報
/// </summary>
public class DispPastPlaceSelectInfo
{
    /// <summary>
    /// Defaults to FreeNone; the cache sets Main, FreeBoss or FreeWeapon when a place qualifies.
    /// </summary>
    public Mode _mode = Mode.FreeNone;

    public string _name;
    public int _placeID;
    public bool _enable;

    public heroCharaParameter[] _heroArr;

    // 種別
    public enum Mode
    {
        Main,

        FreeBoss,
        FreeWeapon,

        FreeNone,
    }
}
