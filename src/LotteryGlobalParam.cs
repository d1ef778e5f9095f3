/// <summary>
/// Holds lottery state in static fields, so the values persist until overwritten, independent of
/// any scene object: the entry point, the last selected lottery type and gacha ID, a pending draw
/// record and two tap flags. SetTransitionParam writes the entry point and lottery together,
/// SetLastSelectedLottery changes only the lottery, and SetTransitionParamMainMenu changes only the
/// entry point, keeping the previous lottery. The gacha ID starts at kInvalidID (-1).
/// IsAnyPlayLotInfo reports a record from SetPlayLotInfo until ClearPlayLotInfo, and each set
/// replaces it.
/// </summary>
public static class LotteryGlobalParam
{
	public const int kInvalidID = -1;

	public enum TransitionType
	{
		MainMenu,
		PastMap,
        EventPage,
        HomeInfoBanner,
		Reward,		// レアリティレアガチャ後の遷移
		Tutorial,	// チュートリアルからの遷移
	}
	private static TransitionType	_transitionType = TransitionType.MainMenu;
	private static GachaInfo.LotteryType _lotType;
	private static int				_gachaID  = kInvalidID;

	public class PlayLotInfo
	{
		public int _gachaID;
		public GachaInfo.LotteryType _type;
		public int _btnID;
	}
	private static PlayLotInfo	_playLotInfo;
    private static bool _onClickBuyECube;
    private static bool _onClickContents;

	// from で使用
	public static TransitionType GetTransitionType()
	{
		return _transitionType;
	}
	public static GachaInfo.LotteryType GetLotType()
	{
		return _lotType;
	}

	public static int GetGachaID()
	{
        return _gachaID;
	}

	public static bool		IsAnyPlayLotInfo()
	{
		return (_playLotInfo != null);
	}

	public static PlayLotInfo GetPlayLotInfo()
	{
		return _playLotInfo;
	}
    public static bool IsClickBuyECube()
    {
        return _onClickBuyECube;
    }

    public static bool IsClickContents()
    {
        return _onClickContents;
    }

	// to
	public static void SetTransitionParamMainMenu()
	{
		_transitionType = TransitionType.MainMenu;
	}
	public static void SetTransitionParam(TransitionType e, GachaInfo.LotteryType type, int gachaID)
	{
		_transitionType = e;
		_lotType = type;
		_gachaID = gachaID;
	}
	public static void SetLastSelectedLottery(GachaInfo.LotteryType type, int gachaID)
	{
		_lotType = type;
		_gachaID = gachaID;
	}
	public static void SetPlayLotInfo(int gachaID, GachaInfo.LotteryType type, int btnID)
	{
		_playLotInfo = new LotteryGlobalParam.PlayLotInfo(){
			_gachaID = gachaID,
			_type    = type,
			_btnID   = btnID,
		};
	}

	public static void ClearPlayLotInfo()
	{
		_playLotInfo = null;
	}
    public static void SetClickContents(bool b)
    {
        _onClickContents = b;
    }
    public static void SetClickBuyECube(bool b)
    {
        _onClickBuyECube = b;
    }
}
