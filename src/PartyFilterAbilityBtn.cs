/*
 * Ability filter button: SetInfo resets the base button, applies the selection, stores index and
 * label, and shows the icon for ability type BtnIdx + 1, so button 0 shows type 1.
 */
using UnityEngine;

public class PartyFilterAbilityBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_yellow";
	private const string _spriteNameOff = "sort_btn_gray";
	private const string _spriteNameNone = "sort_btn_void";

	public UISprite _abilityIcon;

	public void SetInfo(GameObject owner, int btnIdx, string label, string funcStr, bool isSelected, bool isToggle)
	{
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_btnTxt.text = label;

		// 能力種別アイコン設定
		_abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName((AbilityType)BtnIdx + 1);
	}
}
