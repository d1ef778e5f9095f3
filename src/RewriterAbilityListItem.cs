/*
 * Fills one ability row: name and description from the ability table, or a none label with an
 * acquisition condition when the id is -1, plus a level label that is covered when the level is
 * below 1.
 */
using UnityEngine;

public class RewriterAbilityListItem : MonoBehaviour
{
	public UILabel _nameTxt;
	public UILabel _instTxt;
	public UILabel _levelTxt;
	public UISprite _cover;
	public GameObject[] _objCondition;

	public void Initialize(int index, int abilityId, int abilityLv, int charaID)
	{
		// All condition objects start hidden and at most one is turned on below; _objCondition
		// needs at least two entries.
		foreach (var obj in _objCondition) {
			obj.SetActive(false);
		}
		_instTxt.enabled = false;

		if (abilityId == -1) {
			_nameTxt.text = "なし";
			_levelTxt.text = "[i]" + "--" + "[/i]";
			if ((index == 0) && (charaID != 1)) {
				// 最序列枠に最初から開放
				_objCondition[0].SetActive(true);
			} else {
				// 獲得条件：ホスト枠拡張機能開放
				_objCondition[1].SetActive(true);
			}
		} else {
			_instTxt.enabled = true;

			// パラメータ設定
			abilityParameter param = DataManager.ability.GetAbility(abilityId);
			if (param == null) {
				_nameTxt.text = string.Empty;
				_instTxt.text = string.Empty;
			} else {
				_nameTxt.text = param.name;
				_instTxt.text = param.text;
			}
		}

		// Runs after the id branch, so it sets the final level text in every case; level 0 shows
		// the cover and dashes.
		if (abilityLv < 1) {
			_cover.gameObject.SetActive(true);
			_levelTxt.text = "[i]" + "--" + "[/i]";
		} else {
			_cover.gameObject.SetActive(false);
			_levelTxt.text = "[i]" + abilityLv.ToString() + "[/i]";
		}
	}
}
