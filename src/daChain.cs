/*
 * Holds chain groups from master data. GetChainGroupByID returns the first group with the given
 * id, or null when none matches.
 */
using UnityEngine;

public class ChainGroup
{
	public int chain_group_id;
	public int first_quest;
	public int[] cid_ary;
}

public class ChainAbility
{
}

public class daChainData
{
	public ChainGroup[] group;
	public ChainAbility[] ability;

	public ChainGroup GetChainGroupByID(int chain_group_id)
	{
		ChainGroup chain = System.Array.Find(group, p => (p.chain_group_id == chain_group_id));
		if(chain == null)
		{
		}
		return chain;
	}
}
