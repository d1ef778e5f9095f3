/*
 * Lists events on CommonScrollViewBase. Refresh ignores a null list and snaps short lists back to
 * the start. It then creates and fills one TDEventElem per entry and registers them with the
 * auto-scroll controller without preselecting one. InitElem names each element and gives it its
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TDEventScrollView : CommonScrollViewBase<TDEventElem>
{
	// Unity セットアップ項目ここから
	[SerializeField] private ScrollViewWithAutoScroll _autoScrollCtr = null;
	// Unity セットアップ項目ここまで

	public void Bringin()
	{
	}

	public void Dismiss()
	{
	}

	public void Refresh(List<DispTDEventInfo> list)
	{
		if(list == null)
		{
			return;
		}

		// With zero or one card the clip offset and content position return to the start, so no
		// offset from a longer list remains.
		if (list.Count <= 1) //要素が1つ以下の時
		{
			// 始端位置にする
			_uiPanel.clipOffset = Vector2.zero;
			_scrollView.transform.localPosition = Vector3.zero;
		}

		CreateScrollView(list.Count);

		for (int i=0; i<list.Count; i++)
		{
			DispTDEventInfo info = list[i];

			// 要素取得
			TDEventElem elem     = GetElem(i);

			// 更新
			elem.Refresh(info);
		}

		// 中央寄せをつける
		if (_autoScrollCtr != null)
		{
			// Cleared first so elements from an earlier Refresh are not registered twice.
			_autoScrollCtr.ClearElem();
			for(int i=0; i<list.Count; i++)
			{
				TDEventElem elem = GetElem(i);
				_autoScrollCtr.AddElem(elem);
			}
		}
	}

	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Map/TimeDrive/TDEventElem";
	}

	protected override void InitElem(int idx)
	{
		base.InitElem(idx);

		TDEventElem.InitDesc desc = new TDEventElem.InitDesc();
		desc._index = idx;

		TDEventElem cellCtr = GetElem(idx);
		cellCtr.name = idx.ToString("D2");
		cellCtr.Init(desc);
	}
}
