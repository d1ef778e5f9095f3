/// <summary>
/// A user's fragment counts, keyed by item_id. Its swap_cnt_idx selects the current step in
/// RaidFragment.GetCurrentSwapItem, and DeepCopy copies all four fields.
/// </summary>
public class RaidUserFragmentInfo : IBodyTargetData
{
	public int cnt;

	public int item_id;

	public int swap_cnt_idx;

	public int total_cnt;

	public RaidUserFragmentInfo()
	{
	}

	public long _uniqueKey
	{
		get
		{
			return (long)this.item_id;
		}
	}

	public RaidUserFragmentInfo DeepCopy()
	{
		return new RaidUserFragmentInfo
		{
			cnt = this.cnt,
			item_id = this.item_id,
			swap_cnt_idx = this.swap_cnt_idx,
			total_cnt = this.total_cnt
		};
	}
}
