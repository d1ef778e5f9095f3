/*
 * Type filter button that, besides resetting the base button and storing index and label, picks a
 * job icon sprite from its index.
 */
using UnityEngine;

public class PartyFilterTypeBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_yellow";
	private const string _spriteNameOff = "sort_btn_gray";
	private const string _spriteNameNone = "sort_btn_void";
	public UISprite _typeIcon;

	public void SetInfo(GameObject owner, int btnIdx, string label, string funcStr, bool isSelected, bool isToggle)
	{
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_btnTxt.text = label;

		// 武種別アイコン設定
		if(btnIdx == 0) {
			_typeIcon.spriteName = "com_icon_job_00_00";
		}
		else if(btnIdx == 1) {
			_typeIcon.spriteName = "com_icon_job_01_00";
		}
		else {
			_typeIcon.spriteName = "com_icon_job_02_00";
		}
	}
}
