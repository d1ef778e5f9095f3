/*
 * A job filter button, set up from its label, selection state and index, whose icon is a sprite
 * chosen by name.
 */
using UnityEngine;

public class RaidBookFilterJobBtn : RaidBookSortBtnBase
{
	[SerializeField] UISprite _spriteIcon;

	public override void SetInfo (GameObject owner, int btnIdx, string label, bool isSelected)
	{
		Initialize (owner, label, string.Empty, string.Empty, string.Empty);
		ChangeSelected (isSelected);
		BtnIdx = btnIdx;
	}

	public void SetIcon(string spriteName)
	{
		_spriteIcon.spriteName = spriteName;
	}
}
