/*
 * Maps a rarity to its reinforce experience. daReinforceExp_ and reinforceExp_ hold plain ints,
 * and their ToObject methods copy them into daReinforceExp and reinforceExp, which keep each value
 * in a ParamS_int holder. get then scans that array by rarity.
 */
using UnityEngine;
using System;
using static MemShuffle;

[System.Serializable]
public class reinforceExp {
	private ParamS_int _rarity = new ParamS_int ();
	private ParamS_int _reinforce_exp = new ParamS_int ();

	public int rarity
	{
		get	{ return _rarity.Value; }
		set { _rarity.Value = value; }
	}
	public int reinforce_exp
	{
		get	{ return _reinforce_exp.Value; }
		set { _reinforce_exp.Value = value; }
	}
};

[System.Serializable]
public class daReinforceExp {
	public reinforceExp[] reinforceexp;

	public void clear()
	{
		reinforceexp = null;
	}

	public reinforceExp get( int rarity)
	{
		// Returns the first entry whose rarity matches, or null if none does; reinforceexp must be
		// set, and clear() leaves it null.
		foreach (reinforceExp re in reinforceexp) {
			if ( re.rarity == rarity) {
				return re;
			}
		}
		return null;
	}
};

public class reinforceExp_ 
{
	public int rarity;
	public int reinforce_exp;

	public void ToObject(reinforceExp obj)
	{
		obj.rarity = this.rarity;
		obj.reinforce_exp = this.reinforce_exp;
	}
}

public class daReinforceExp_
{
	public reinforceExp_[] reinforceexp;

	public void ToObject(daReinforceExp obj)
	{
		// A null or empty source leaves obj.reinforceexp as it was rather than clearing it.
		if (reinforceexp != null && reinforceexp.Length > 0)
		{
			obj.reinforceexp = new reinforceExp[reinforceexp.Length];
			for (int i = 0; i < reinforceexp.Length; i++)
			{
				obj.reinforceexp[i] = new reinforceExp();
				reinforceexp[i].ToObject(obj.reinforceexp[i]);
			}
		}
	}
}
