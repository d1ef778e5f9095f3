/// <summary>
/// Describes a fragment and its ordered swap steps; a user's swap index picks the current step, and
/// the first step is used when no user info is given.
/// </summary>
public class RaidFragment
{
	public class SwapItemInfo
	{
		public int require_cnt;

		public SwapItemInfo()
		{
		}

		public RaidFragment.SwapItemInfo DeepCopy()
		{
			return new RaidFragment.SwapItemInfo
			{
				require_cnt = this.require_cnt
			};
		}
	}

	public int id;

	public int hero_id;

	public string name;

	public string text;

	public RaidFragment.SwapItemInfo[] swap_item;

	public RaidFragment()
	{
	}

	public RaidFragment.SwapItemInfo GetFirstSwapItem()
	{
		return this.GetCurrentSwapItem(null);
	}

	public RaidFragment.SwapItemInfo GetCurrentSwapItem(RaidUserFragmentInfo gaFragment)
	{
		int num = (gaFragment != null) ? gaFragment.swap_cnt_idx : 0;
		// A negative index or one past the end gives null, while swap_item itself must not be
		// null; for example, index 2 with three steps returns the third.
		if (num < 0)
		{
			return null;
		}
		if (this.swap_item.Length <= num)
		{
			return null;
		}
		RaidFragment.SwapItemInfo result = this.swap_item[num];
		return result;
	}
}
