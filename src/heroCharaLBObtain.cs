/*
 * Plain record of an id, a flag and a name, each kept in a MemShuffle ParamS wrapper and read or
 * written through its Value property.
 */
using static MemShuffle;

// ヒーローモード用

public class heroCharaLBObtain
{
	private ParamS_int _id = new ParamS_int();
	private ParamS_int _flag = new ParamS_int();
	private ParamS_string _name = new ParamS_string();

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

	public int flag
	{
		get
		{
			return _flag.Value;
		}
		set
		{
			_flag.Value = value;
		}
	}

	public string name
	{
		get
		{
			return _name.Value;
		}
		set
		{
			_name.Value = value;
		}
	}
}
