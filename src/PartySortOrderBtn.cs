/*
 * Sort order button with arrow sprites, adding ways to flip the arrow and to move the sprite
 * vertically.
 */
using UnityEngine;

public class PartySortOrderBtn : PartySortBtnBase
{
	private const string _spriteNameOn = "sort_btn_arrow_yellow";
	private const string _spriteNameOff = "sort_btn_descend";
	private const string _spriteNameNone = "sort_btn_void";

	public void SetInfo(GameObject owner, int btnIdx, string label, string funcStr, bool isSelected, bool isToggle)
	{
		Initialize(owner, isToggle, funcStr, _spriteNameOn, _spriteNameOff, _spriteNameNone);
		ChangeSelected(isSelected);

		BtnIdx = btnIdx;
		_btnTxt.text = label;
	}

	public void SetFlip( UIBasicSprite.Flip flip )
	{
		_sprite.flip = flip;
	}

	public void SetTransY(float y)
	{
		// Moves only the sprite, not the button object or its label.
		_sprite.transform.SetLocalPositionY(y);
	}
}
