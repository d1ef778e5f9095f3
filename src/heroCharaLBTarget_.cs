/*
 * Copies an id and a character ID list onto a heroCharaLBTarget.
 */
using UnityEngine;

public class heroCharaLBTarget_
{
	public int id;
	public int[] cid_ary;

	//  ダミー情報値渡し用の関数
	public void ToObject(heroCharaLBTarget obj)
	{
		obj.id = id;
		// A null or empty cid_ary leaves the target's array as it was.
		if (cid_ary != null && cid_ary.Length > 0)
		{
			obj.cid_ary = new int[cid_ary.Length];
			for (int i = 0; i < cid_ary.Length; ++i)
			{
				obj.cid_ary[i] = cid_ary[i];
			}
		}
	}
}
