/*
表示指定情報
*/
public class DispLotteryTopIcon
{
    public enum Category
    {
        Normal,//ナイトメアボックスとか
        Era,//伯爵の夜会
        Event,//レアモンスター出会いBOX
    }

    /// <summary>
    /// When omitted, gachaID defaults to -1 and endTime to 0.
    /// </summary>
    public DispLotteryTopIcon(Category e, int gachaID = -1, int endTime = 0)
    {
        _category = e;
        _gachaID = gachaID;
        _endTime = endTime;
    }

    public Category _category { get; private set; }
    public int _gachaID { get; private set; }
    public int _endTime { get; private set; }

    /// <summary>
    /// Only Event counts as time-limited; _endTime is stored for every category but is not
    /// consulted here.
    /// </summary>
    public bool IsTimeLimited()
    {
        return (_category == Category.Event);
    }
}
