/*
 * Holds one special-reward row of a chain story. GetEpisodeNum turns its clear count into an
 * episode number, one lower when an opening episode exists (clear_cnt 3 gives 2).
 */
using GreatBattle;
public class MstChainStorySpecialReward
{
	// チェインID
	public int id;
	
	// 報酬種別
	public TreasureKind type;
	
	// 個数
	public int val;
	
	// 解放条件
	public int clear_cnt;
	
	// ボックス種別
	public TreasureType box;

	public int GetEpisodeNum(bool bExistOP)
	{
		return bExistOP ? clear_cnt - 1 : clear_cnt;
	}
}
