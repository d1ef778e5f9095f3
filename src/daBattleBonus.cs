/*
 * Holds bonus-condition texts from master data and builds display strings from them.
 * GetByCondition finds the text whose id matches the condition and fills its placeholders from the
 * condition's single value.
 */
using UnityEngine;
using System.Linq;

public class MstBattleBonusInfo
{
	public int id;
	public string text;
}

public class BattleBonusCondition
{
	public int id;
	public int val;
	public BattleBonusCondition DeepCopy()
	{
		return new BattleBonusCondition {
			id = id,
			val = val,
		};
	}
}

public class daBattleBonus
{
	/// <summary>
	/// Placeholders: %d takes val as a number, %n takes the name of the hero whose id is val, and
	/// %j takes a job name chosen by val.
	/// </summary>
	const string ToNumber	= "%d";
	const string ToName		= "%n";
	const string ToJob		= "%j";


	public MstBattleBonusInfo[] bonustext;

	public MstBattleBonusInfo GetByID(int id)
	{
		MstBattleBonusInfo bonus = System.Array.Find(bonustext, p => (p.id == id));
		if (bonus == null) {
		}
		return bonus;
	}

	public string GetByCondition(BattleBonusCondition condition)
	{
		MstBattleBonusInfo bonusinfo = GetByID(condition.id);
		if(bonusinfo == null) return null;

		var btn	= bonusinfo.text;
		if(string.IsNullOrEmpty(btn)) return null;

		// Example: "Clear within %d turns" with val 3 becomes "Clear within 3 turns".
		if(btn.Contains(ToNumber)) btn	= btn.Replace(ToNumber, condition.val.ToString());

		if(btn.Contains(ToName)) {
			// val must be a hero id that DataManager.hero.get finds, as the name is read directly
			// from its result.
			heroCharaParameter chara = DataManager.hero.get((int)condition.val);
			btn = btn.Replace(ToName, chara.name);
		}

		if(btn.Contains(ToJob)) {
			var jobname = string.Empty;
			// A value outside the three listed jobs replaces the placeholder with an empty string.
			switch((JobType)condition.val) {
				case JobType.Attacker:	jobname = "アタッカー";			break;
				case JobType.Rider:		jobname = "ライダー";			break;
				case JobType.Shooter:	jobname = "シューター";			break;
			}
			btn	= btn.Replace(ToJob, jobname);
		}

		return btn;
	}
}
