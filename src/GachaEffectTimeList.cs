/*
 * Gives every time element the same goal, parsed from a string or picked at random.
 */
using UnityEngine;

public class GachaEffectTimeList : BaseObject
{
	[SerializeField]
	private GachaEffectTimeElem[] _timeElemArr = null;

	//------------------------------------------------------
	// public
	//------------------------------------------------------
	public void RefreshNoGoal()
	{
		foreach(var timeElem in _timeElemArr)
		{
			int num = UnityEngine.Random.Range(1000, 1999);
			timeElem.SetGoalNum(num, GachaEffectTimeElem.EraType.AD);
		}
	}

	public void Refresh(string goalStr)
	{
		foreach(var timeElem in _timeElemArr)
		{
			// A null or empty goal falls back to a random AD year, as in RefreshNoGoal.
			if(!string.IsNullOrEmpty(goalStr))
			{
				GachaEffectTimeElem.EraType eraType = GachaEffectTimeElem.EraType.AD;
				string numStr = goalStr;

				// "BC1200" gives era BC and number 1200; text without the prefix is read as AD.
				if(goalStr.StartsWith("BC"))
				{
					eraType = GachaEffectTimeElem.EraType.BC;
					numStr = goalStr.Substring(2);
				}
				
				int val = 0;
				// If parsing fails, val stays 0, so the goal becomes 0.
				if(!int.TryParse(numStr, out val))
				{
				}

				timeElem.SetGoalNum(val, eraType);
			}
			else
			{
				int num = UnityEngine.Random.Range(1000, 1999);
				timeElem.SetGoalNum(num, GachaEffectTimeElem.EraType.AD);
			}
		}
	}
	
}
