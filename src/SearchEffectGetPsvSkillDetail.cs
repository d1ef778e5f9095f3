/*
 * Fills a passive-skill detail panel from an ability parameter, writing the name into two labels,
 * then the explanation and the old and new levels. A null param leaves everything unchanged, and
 * each unassigned label is skipped.
 */
using UnityEngine;

public class SearchEffectGetPsvSkillDetail : MonoBehaviour {
	[SerializeField]
	UILabel _labelName;
	[SerializeField]
	UILabel _labelNameShadow;
	[SerializeField]
	UILabel _labelOldLV; // 旧
	[SerializeField]
	UILabel _labelNewLV; // 新
	[SerializeField]
	UILabel _labelExplanation;

	public void Refresh(abilityParameter param, int lv)
	{
		if (param == null) {
			return;
		}
		
		if (_labelName != null) {
			_labelName.text = param.name;
		}

		if (_labelNameShadow != null) {
			_labelNameShadow.text = param.name;
		}

		if (_labelExplanation != null) {
			_labelExplanation.text = param.text;
		}
		// 仕様上、レベルアップさせているため、
		// levelから計算で表記するのがベストだけど、
		// 演出の性質上、swfを流用してるせいも考慮して、
		// あえて引数でもらう
		if (_labelOldLV != null) {
			// For lv 3, the old label shows "2" and the new label shows "3".
			_labelOldLV.text = (lv - 1).ToString();
		}
		if (_labelNewLV != null) {
			_labelNewLV.text = lv.ToString();
		}
	}
}
