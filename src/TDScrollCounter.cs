/*
 * Page-indicator dots beside a scroll view. Reset gathers 13 sprites in left-to-right order, L06
 * to L01, then 00, then R01 to R06. SetMax enables a centred run of max of them into
 * _activeSpriteIconList, and SetIndex lights the dot at a position within that run. Awake creates
 * the list, so it must run before SetMax or SetIndex.
 */
using System.Collections.Generic;
using UnityEngine;

// スクロールビューに併設している、ちょいと良い感じにスクロールカウンター

// Scroll_Counter
public class TDScrollCounter : BaseObject
{
	// Unity セットアップ項目ここから
	[SerializeField] private UISprite[] _spriteIconArr = null;
	// Unity セットアップ項目ここまで

	private List<UISprite> _activeSpriteIconList = null;
	private int _max = 0;

	public void SetIndex(int idx)
	{
		for (int i=0; i<_activeSpriteIconList.Count; i++)
		{
			UISprite sprite = _activeSpriteIconList[i];

			// An idx outside the active range leaves every dot off.
			string spriteName = (i == idx) ? "PageCount_icon_on" : "PageCount_icon_off";
			WidgetUtil.SafeSetSpriteName(sprite, spriteName);
		}
	}

	public void SetMax(int max)
	{
		// Calling again with the same max skips the rebuild and keeps the current dots and their
		// states.
		if (max == _max)
		{
			// 再設定しない
			return;
		}

		_max = max;

		// 一度消す
		foreach (UISprite sprite in _spriteIconArr)
		{
			WidgetUtil.SafeEnableWidget(sprite, false);
		}
		_activeSpriteIconList.Clear();

		int begin = default(int);
		// With 13 sprites the odd branch applies: max 3 gives begin (13 - 3) / 2 = 5, enabling
		// sprites 5 to 7 around the centre sprite 6.
		if (_spriteIconArr.Length % 2 == 0)
		{
			begin = (_spriteIconArr.Length - max + 1) / 2;
		}
		else
		{
			begin = (_spriteIconArr.Length - max) / 2;
		}

		// widgetのサイズを使えないので、インデックスで計算をする
		for (int i=begin; i<(begin+max); i++)
		{
			// A max larger than the array gives a negative begin and skips out-of-range slots,
			// e.g. max 15 gives begin -1 and enables sprites 0 to 12.
			if (i<0 || !(i<_spriteIconArr.Length))
			{
				continue;
			}

			UISprite sprite = _spriteIconArr[i];
			WidgetUtil.SafeEnableWidget(sprite, true);
			_activeSpriteIconList.Add(sprite);
		}
	}

	private void Awake()
	{
		_activeSpriteIconList = new List<UISprite>( _spriteIconArr.Length );
	}

	private void Reset()
	{
		_spriteIconArr = new UISprite[13];
		// Slot i gets L06 down to L01 for i = 0 to 5, and slot i + 7 gets R01 to R06, so slots 7
		// to 12 form the right side.
		for (int i=0; i<6; i++)
		{
			_spriteIconArr[i] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform,
																	string.Format("PageCount_icon_off_L{0:D2}", 6-i));
			_spriteIconArr[i+7] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform,
																	string.Format("PageCount_icon_off_R{0:D2}", i+1));
		}
		_spriteIconArr[6] = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform,
															"PageCount_icon_off_00");
	}
}
