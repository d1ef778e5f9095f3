/*
 * Forwards element clicks and info clicks as the matching ShopItemDesc to callbacks set by Init.
 * It also clears new flags when destroyed and updates a guide arrow every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShopScrollViewRM : ShopScrollViewBase
{
    public struct InitDesc
    {
		public System.Action<ShopItemDesc>  _onClickCallback;
		public System.Action<ShopItemDesc>  _onClickInfoCallback;
    };

    [SerializeField]
    GuideArrow _guideArrow;
    [SerializeField]
    UIScrollView _scrollView;

    InitDesc _initdesc;

    protected override void AwakeImpl()
    {
        base.AwakeImpl();
        // The arrow stays hidden until ResetGuideArrow sets its parameters.
        _guideArrow.Hide(true);
    }

    void Reset()
    {
		_guideArrow = WidgetUtil.FindChildByPath<GuideArrow>(cachedTransform, "PanelArrowRM");
		_scrollView = WidgetUtil.FindChildByPath<UIScrollView>(cachedTransform, "PanelScrollViewRM");
    }

    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    void OnDestroy()
    {
        // Clears new_flag on the shared desc objects when the list goes away.
        DeleteNewFlag();
    }

    public override void Refresh(List<ShopItemDesc> itemDescArr)
    {
        base.Refresh(itemDescArr);

        int n = itemDescArr.Count;
        for (int i = 0; i < n; i++)
        {
            // The base creates ShopElemItem for every accepted kind, so this cast holds, and the
            // info click reports the same index as the element.
            ShopElemItem elem = _elemArr[i] as ShopElemItem;
            elem.OnClickInfoCallback = this.OnClickInfo;
        }
    }

    protected override void OnClickElem(int idx)
    {
        if (_initdesc._onClickCallback != null)
        {
            ShopItemDesc desc = _cachedItemDescList[idx];
            _initdesc._onClickCallback(desc);
        }
    }
    void OnClickInfo(int idx)
	{
		if (_initdesc._onClickInfoCallback != null)
		{
			ShopItemDesc desc = _cachedItemDescList[idx];
			_initdesc._onClickInfoCallback(desc);
		}
	}


    // ガイド矢印
    public void ResetGuideArrow()
    {
        // Bounds are recomputed first so the arrow parameters see the current content.
        _scrollView.InvalidateBounds();

        Transform trArrowL = _guideArrow.TransArrowL;
        Transform trArrowR = _guideArrow.TransArrowR;
        ArrowParameter aparam = new ArrowParameter(_scrollView, 88, trArrowL.localPosition, trArrowR.localPosition);
        _guideArrow.Hide(false);
        _guideArrow.SetParam(aparam);
    }

    void Update()
    {
        _guideArrow.UpdateArrow();
    }
};
