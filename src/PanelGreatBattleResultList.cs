/*
 * Builds a result list panel from prefabs. Init stores the close callback. AddTitle and
 * AddSubTitle instantiate prefabs from Resources under the given parent and fill their labels. The
 * close handler plays a sound, invokes the callback and sets a flag.
 */
using System;
using UnityEngine;

public class PanelGreatBattleResultList : BaseObject {

	public const string kPanelPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Map_Gbt_Result";

	public const string kTitlePath = "2D_WC/Prefab/Map/GreatBattle/Panel_Gbt_ResultTitle";

	public const string kItemPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Gbt_ResultElem";

	[SerializeField]
	UITable _table;

	Action _onClickClose;

	bool _isClickedClose = false;

	public void Init(Action onClickClose) {
		_onClickClose = onClickClose;
	}

	void AddSubTitle(string subTitle, GameObject parent) {
		Transform elem = NGUITools.AddChild(parent, Resources.Load(PanelGreatBattleResultList.kItemPath) as GameObject).transform;
		// NGUI colour markup shows the subtitle in yellow, and [-] ends the colour. The Value
		// label is cleared so the row shows only the subtitle.
		elem.FindChild("Label").GetComponent<UILabel> ().text = "[ffff00]" + subTitle + "[-]";
		elem.FindChild("Value").GetComponent<UILabel> ().text = string.Empty;
	}

	void AddTitle(string title, GameObject parent) {
		Transform elem = NGUITools.AddChild(parent, Resources.Load(PanelGreatBattleResultList.kTitlePath) as GameObject).transform;
		elem.FindChild("Label").GetComponent<UILabel> ().text = title;
	}

	public void OnClickClose() {
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if (_onClickClose != null) {
			_onClickClose();
		}
		_isClickedClose = true;
	}
}
