/*
 * Computes raid scores and maps a difficulty index to its label and icon name.
 */
using UnityEngine;

public static class RaidUtil {
	public static int CalcScore(bool isGrow, int score, float coef_hp, float coef_atk)
	{
		if(isGrow) {
			// The two coefficients are averaged in decimal. For example, score 1001 with hp 1.2
			// and atk 1.3 gives a coefficient of 1.25, and the product 1251.25 truncates to 1251.
			decimal coefficient = ((decimal)coef_atk + (decimal)coef_hp) / 2.0m;
			return(int)((decimal)score * coefficient);
		} else {
			return score;
		}
	}

	static readonly string[] s_difficultyStrArr = new string[]{
		"初級",
		"中級",
		"上級",
		"超級",
		"究極",
		"絶級",
	};

	static readonly string[] s_difficultTexName = {
		"MAP_Gui_icon_raid_01",
		"MAP_Gui_icon_raid_02",
		"MAP_Gui_icon_raid_03",
		"MAP_Gui_icon_raid_04",
		"MAP_Gui_icon_raid_05",
		"MAP_Gui_icon_raid_06",
	};

	public static string GetDifficultyStr(int difficulty)
	{	
		if(0 <= difficulty && difficulty < s_difficultyStrArr.Length) {
			return s_difficultyStrArr[difficulty];
		} else {
			// An out-of-range index gives a placeholder label here, but null for the icon name.
			return "？？";
		}
	}

	public static string GetDifficultyIconName(int difficulty)
	{	
		if(0 <= difficulty && difficulty < s_difficultTexName.Length) {
			return s_difficultTexName[difficulty];
		} else {
			return null;
		}
	}
}
