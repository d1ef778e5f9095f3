/*
 * A sort-order button: SetInfo passes arrow-style sprite names into the base Initialize, then
 * applies the requested selection and stores the index that its clicks report to the owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 押すとソート順が変わるボタン
// アイコンを切り替える
public class RaidBookSortOrderBtn : RaidBookSortBtnBase
{
	private const string _spriteNameOn	= "sort_btn_arrow_yellow";
	private const string _spriteNameOff	= "sort_btn_descend";
	private const string _spriteNameNone= "sort_btn_void";

	public override void SetInfo(GameObject owner, int btnIdx, string label, bool isSelected)
	{
		// 初期化
		Initialize(
			owner: owner,
			labelText: label,
			spriteOn: _spriteNameOn,
			spriteOff: _spriteNameOff,
			spriteNone: _spriteNameNone
		);

		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
	}
}
