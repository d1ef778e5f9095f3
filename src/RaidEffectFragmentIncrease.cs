/*
 * Shows a before-and-after pair of numbers by picking a numbered sprite for each value.
 */
using UnityEngine;

// フラグメント入手時の数字演出
public class RaidEffectFragmentIncrease : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/Raid/Panel_Raidnum_efe";

	// -----------------------------------------
	// serialize Field

	[SerializeField] private UISprite _spriteNumPrev;	// 今回の入手で保持していた数
	[SerializeField] private UISprite _spriteNumNow;	// 今回の入手で保持する数

	public void Refersh(int prev, int cur)
	{
		SetSpriteNum(_spriteNumPrev, prev);
		SetSpriteNum(_spriteNumNow, cur);
	}

	void SetSpriteNum(UISprite sprite, int n)
	{
		if(sprite != null) {
			// The number is padded to two digits: 5 gives the suffix 05, while 123 keeps all three
			// digits.
			sprite.spriteName = string.Format("RaidEve_Gui_fragmentnum_{0:D2}", n);
		}
	}
}
