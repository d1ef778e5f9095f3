/*
 * Lists eras on CommonScrollViewBase. Refresh creates and fills one TDEraElem per entry, registers
 * them with the auto-scroll controller and preselects the entry whose area matches defaultAreaID.
 * DisableScrollView stops scrolling and DisableBtn removes one card's event trigger, which lets a
 * single chosen card be handled alone. GetPanel finds a card by area ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// エラ選択のスクロールビュー
public class TDEraScrollView:CommonScrollViewBase<TDEraElem>
{
	// Unity セットアップ項目ここから
	[SerializeField] private ScrollViewWithAutoScroll _autoScrollCtr = null;
	// Unity セットアップ項目ここまで

	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Map/TimeDrive/TDEraElem";
	}

	protected override void InitElem(int idx)
	{
		base.InitElem(idx);
		TDEraElem elemCtr = GetElem(idx);
		elemCtr.name = idx.ToString("D2");

		TDEraElem.InitDesc desc = new TDEraElem.InitDesc();
		desc._index = idx;
		elemCtr.Init(desc);
	}

	public void Refresh(List<DispTDEraInfo> diInfoList, int defaultAreaID)
	{
		// Unlike the chain-story and event lists, short lists are not snapped back to the start
		// here.
		CreateScrollView(diInfoList.Count);

		for (int i=0; i<diInfoList.Count; i++)
		{
			DispTDEraInfo info = diInfoList[i];
			TDEraElem elem     = GetElem(i);

			elem.Refresh(info);
		}

		// 中央寄せをつけ、指定エリアを選択しておく
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.ClearElem();
			for(int i=0; i<diInfoList.Count; i++)
			{
				TDEraElem elem = GetElem(i);
				_autoScrollCtr.AddElem(elem);
			}
			// Every entry needs a non-null _areaInfo here; when no area matches, no selection is
			// forced.
			int index = diInfoList.FindIndex(p => p._areaInfo.areaId == defaultAreaID);
			if(index != -1)
			{
				_autoScrollCtr.ForceSelect( index );
			}
		}
	}

	//--------------------------------------------------------

	/// <summary>
	/// 入り口の画面に移行した時に決定ボタンを無効にする
	/// （ScrollViewが無効になっていることが前提）
	/// </summary>

	public void DisableBtn( int idx )
	{
		TDEraElem view = _elemList[idx];
		UIEventTrigger evtri_ = view.GetComponent<UIEventTrigger>();
		// idx must be a valid index into _elemList; destroying the trigger stops taps on that card
		// from then on.
		GameObject.Destroy( evtri_ );
	}

	/// <summary>
	/// アイテム選択時に選択したカードだけ操作できるように
	/// </summary>
	
	public void DisableScrollView()
	{
		if( _scrollView != null )
			_scrollView.enabled = false;
	}

	//--------------------------------------------------------

	/// <summary>
	/// AreaId で要素を取得する
	/// </summary>

	public TDEraElem GetPanel( int areaId )
	{
		// Returns the first card whose AreaId matches, or null; cards never filled report 0.
		return _elemList.Find( p => p.AreaId == areaId );
	}
}
