/*
 * Battle ability filter button: SetInfo resets the base button with yellow, gray and void sprites,
 * applies the selection, then stores index and label.
 */
using UnityEngine;

public class PartyFilterBtlAbilityBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_yellow";
	private const string _spriteNameOff = "sort_btn_gray";
	private const string _spriteNameNone = "sort_btn_void";

	public void SetInfo(GameObject owner, int btnIdx, string label, string funcStr, bool isSelected, bool isToggle)
	{
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_btnTxt.text = label;
	}
}
