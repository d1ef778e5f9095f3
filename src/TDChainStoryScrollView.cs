/*
 * Lists chain stories on CommonScrollViewBase. Refresh creates one TDChainElem per entry and fills
 * it. It then registers every element with the auto-scroll controller and selects defaultIdx.
 * InitElem names each element and gives it its index for click reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TDChainStoryScrollView : CommonScrollViewBase<TDChainElem>
{
	// Unity セットアップ項目ここから
	[SerializeField] private ScrollViewWithAutoScroll _autoScrollCtr = null;
	// Unity セットアップ項目ここまで

	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Map/TimeDrive/TDChainElem";
	}

	protected override void InitElem(int idx)
	{
		base.InitElem(idx);
		TDChainElem elemCtr = GetElem(idx);
		elemCtr.name = idx.ToString("D2");

		TDChainElem.InitDesc desc = new TDChainElem.InitDesc();
		desc._index = idx;
		elemCtr.Init(desc);
	}

	public void Refresh(List<DispTDChainStoryInfo> diInfoList, int defaultIdx)
	{
		// With zero or one entry there is nothing to scroll, so the clip offset and content
		// position snap back to the start instead of keeping an offset from a longer list.
		if (diInfoList.Count <= 1) //要素が1つ以下の時
		{
			// 始端位置にする
			_uiPanel.clipOffset = Vector2.zero;
			_scrollView.transform.localPosition = Vector3.zero;
		}

		CreateScrollView(diInfoList.Count);

		for (int i=0; i<diInfoList.Count; i++)
		{
			DispTDChainStoryInfo info = diInfoList[i];
			TDChainElem elem = GetElem(i);

			elem.Refresh(info);
		}

		// 中央寄せをつける
		if (_autoScrollCtr != null)
		{
			// Cleared first so elements from an earlier Refresh are not registered twice.
			_autoScrollCtr.ClearElem();
			for(int i=0; i<diInfoList.Count; i++)
			{
				TDChainElem elem = GetElem(i);
				_autoScrollCtr.AddElem(elem);
			}
		}

		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.ForceSelect(defaultIdx);
		}
	}
}
