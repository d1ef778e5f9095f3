/*
 * Sort type button that also stores a display order given by SetInfo and exposes it read-only
 * through DispOrder.
 */
using UnityEngine;

public class PartySortTypeBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_yellow";
	private const string _spriteNameOff = "sort_btn_gray";
	private const string _spriteNameNone = "sort_btn_void";
	private int _dispOrder;
	public int DispOrder { get { return _dispOrder; } }

	public void SetInfo(GameObject owner, int btnIdx, int dispOrder, string label, string funcStr, bool isSelected, bool isToggle)
	{
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_dispOrder = dispOrder;
		_btnTxt.text = label;
	}

}
