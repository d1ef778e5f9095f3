/// <summary>
/// Display record for one held chain story: ID, category, clear and reward flags.
/// </summary>
public class DispTDChainStoryInfo
{
	public int _storyID;
	public bool _isCleared;
	public bool _isCompSPReward;
	[System.Obsolete]
	public string _infoImg;
	public MstChainStoryInfo.Category _category;
}
