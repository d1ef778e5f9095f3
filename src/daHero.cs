/*
 * Holds hero master tables as arrays and finds entries by ID with binary search. The class is its
 * own comparer for four record types, ordering heroinfo by cid and the other three tables by id.
 * SortList must run after the arrays are filled and before any lookup, because BinarySearch only
 * finds entries reliably in an array sorted by the same comparer it searches with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class daHero : IComparer<heroCharaParameter>, IComparer<heroCharaReinParam>, IComparer<heroCharaLBParam>, IComparer<heroCharaLBTarget>
{
	public heroCharaParameter[]	heroinfo;
	public heroCharaReinParam[] chararein;
	public heroCharaLBParam[] charalb;
	public heroCharaLBObtain[] charaobtaintype;
	public heroCharaLBTarget[] charalbtarget;

	/// <summary>
	/// Compares by cid only, so two records with the same cid count as equal and a lookup may
	/// return either of them.
	/// </summary>
	int IComparer<heroCharaParameter>.Compare(heroCharaParameter x, heroCharaParameter y)
	{
		return x.cid.CompareTo(y.cid);
	}

	int IComparer<heroCharaReinParam>.Compare(heroCharaReinParam x, heroCharaReinParam y)
	{
		return x.id.CompareTo(y.id);
	}

	int IComparer<heroCharaLBParam>.Compare(heroCharaLBParam x, heroCharaLBParam y)
	{
		return x.id.CompareTo(y.id);
	}
	int IComparer<heroCharaLBTarget>.Compare(heroCharaLBTarget x, heroCharaLBTarget y)
	{
		return x.id.CompareTo(y.id);
	}

	public void clear()
	{
		heroinfo = null;
		chararein = null;
		charalb = null;
		charaobtaintype = null;
		charalbtarget = null;
	}

	/// <summary>
	/// Searches with a throwaway record whose only key is cid; a negative BinarySearch result means
	/// no match and becomes null, as does a null heroinfo.
	/// </summary>
	public heroCharaParameter get(int id)
	{
		if (heroinfo == null)
		{
			return null;
		}

		// ダミーのデータ
		heroCharaParameter _temp = new heroCharaParameter();
		_temp.cid = id;						// IDを設定

		// ソートは済んでると思うので、２分探索
		int i = System.Array.BinarySearch(heroinfo, _temp, this);
		if (i >= 0)
		{
			return heroinfo[i];
		}
		else
		{
			return null;
		}
	}

	public heroCharaReinParam getReinforce(int id)
	{
		if (chararein == null)
		{
			return null;
		}

		// ダミーのデータ
		heroCharaReinParam _temp = new heroCharaReinParam();
		_temp.id = id;

		// ソートは済んでると思うので、２分探索
		int i = System.Array.BinarySearch(chararein, _temp, this);
		if (i >= 0)
		{
			return chararein[i];
		}
		else
		{
			return null;
		}
	}

	public heroCharaLBParam getLimitBreak(int id)
	{
		if (charalb == null)
		{
			return null;
		}

		heroCharaLBParam _temp = new heroCharaLBParam();
		_temp.id = id;

		// ソートは済んでると思うので、２分探索
		int i = System.Array.BinarySearch(charalb, _temp, this);
		if (i >= 0)
		{
			return charalb[i];
		}
		else
		{
			return null;
		}
	}

	public heroCharaLBTarget getLimitBreakTarget(int id)
	{
		if (charalbtarget == null)
		{
			return null;
		}

		heroCharaLBTarget _temp = new heroCharaLBTarget();
		_temp.id = id;

		// ソートは済んでると思うので、２分探索
		int i = System.Array.BinarySearch(charalbtarget, _temp, this);
		if (i >= 0)
		{
			return charalbtarget[i];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Each array is sorted in place with its matching comparer; charaobtaintype has no comparer
	/// here and keeps its order.
	/// </summary>
	public void SortList()
	{
		if (heroinfo != null)
		{
			System.Array.Sort(heroinfo, this);
		}

		if (chararein != null)
		{
			System.Array.Sort(chararein, this);
		}

		if (charalb != null)
		{
			System.Array.Sort(charalb, this);
		}

		if (charalbtarget != null)
		{
			System.Array.Sort(charalbtarget, this);
		}
	}
}
