/*
 * Pairs an id with a plain array of character cids.
 */
using static MemShuffle;

// ヒーローモード用
public class heroCharaLBTarget
{
	public int[]	cid_ary;
	private ParamS_int _id = new ParamS_int();
	public int id
	{
		get
		{
			return _id.Value;
		}
		set
		{
			_id.Value = value;
		}
	}
}
