/*
 * A sort-type button: it initializes with the base default sprites, then applies the selection and
 * stores its index.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 押すと並び順が変わるボタン
public class RaidBookSortTypeBtn : RaidBookSortBtnBase
{
	public override void SetInfo(GameObject owner, int btnIdx, string label, bool isSelected)
	{
		// 初期化
		Initialize(
			owner: owner,
			labelText: label
		);

		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
	}
}
