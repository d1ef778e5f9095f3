/*
 * Merges every resurrection skill into the first one and every heal skill into the first one.
 * Their values are summed and the other heroes are listed as sub-parents for cut-ins, then the
 * list is ordered by priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusouSkillUtil
{
	public static void Sort(List<MusouSkillBase> skills)
	{
		IEnumerable<MusouSkillBase> enumerable = skills.Where((MusouSkillBase a) => a.GetType() == typeof(MusouSkillResurrection));
		if (enumerable.Count() > 0)
		{
			// Two resurrections at 0.3 and 0.2 leave the kept one at 0.5, and the second hero goes
			// to SubParents.
			MusouSkillResurrection musouSkillResurrection = (MusouSkillResurrection)enumerable.ElementAt(0);
			musouSkillResurrection.ResurrectHpRate = enumerable.Sum((MusouSkillBase a) => ((MusouSkillResurrection)a).ResurrectHpRate);
			musouSkillResurrection.ResurrectHp = enumerable.Sum((MusouSkillBase a) => ((MusouSkillResurrection)a).ResurrectHp);
			for (int i = 1; i < enumerable.Count(); i++)
			{
				musouSkillResurrection.SubParents.Add(enumerable.ElementAt(i).Parent);
			}
			// Sums and sub-parents are read before removal because the query is lazy and would see
			// the emptied list afterwards.
			while (skills.Find((MusouSkillBase a) => a.GetType() == typeof(MusouSkillResurrection)) != null)
			{
				skills.RemoveAll((MusouSkillBase a) => a.GetType() == typeof(MusouSkillResurrection));
			}
			skills.Add(musouSkillResurrection);
		}
		IEnumerable<MusouSkillBase> enumerable2 = skills.Where((MusouSkillBase a) => a.GetType() == typeof(MusouSkillHeal));
		if (enumerable2.Count() > 0)
		{
			MusouSkillHeal musouSkillHeal = (MusouSkillHeal)enumerable2.ElementAt(0);
			musouSkillHeal.HealHpRate = enumerable2.Sum((MusouSkillBase a) => ((MusouSkillHeal)a).HealHpRate);
			musouSkillHeal.HealHp = enumerable2.Sum((MusouSkillBase a) => ((MusouSkillHeal)a).HealHp);
			musouSkillHeal.HealHpRateMax = enumerable2.Sum((MusouSkillBase a) => ((MusouSkillHeal)a).HealHpRateMax);
			musouSkillHeal.HealHpMax = enumerable2.Sum((MusouSkillBase a) => ((MusouSkillHeal)a).HealHpMax);
			for (int j = 1; j < enumerable2.Count(); j++)
			{
				musouSkillHeal.SubParents.Add(enumerable2.ElementAt(j).Parent);
			}
			while (skills.Find((MusouSkillBase a) => a.GetType() == typeof(MusouSkillHeal)) != null)
			{
				skills.RemoveAll((MusouSkillBase a) => a.GetType() == typeof(MusouSkillHeal));
			}
			skills.Add(musouSkillHeal);
		}
		// Lower priority comes first. List.Sort is not stable, so equal-priority attacks may
		// change their order.
		skills.Sort((MusouSkillBase a, MusouSkillBase b) => a.Priority - b.Priority);
	}
}
