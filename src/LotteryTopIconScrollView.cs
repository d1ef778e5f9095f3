/*
 * Lists lottery icons through the shared scroll view base, refreshing one element per display
 * entry and keeping the selection marker on at most one element. Init supplies the click callback.
 * Refresh stores the entry list that clicks and ForceSelect index into, so it must run before
 * either.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class LotteryTopIconScrollView : CommonScrollViewBase< LotteryTopIconElem >
{
	public struct InitDesc
	{
		public Action<DispLotteryTopIcon> _onClickElem;
	}

	InitDesc								_initdesc;

	private List< DispLotteryTopIcon >		_diInfoList;
	public void Init( InitDesc desc )
	{
		_initdesc = desc;
	}

	public void Refresh( List< DispLotteryTopIcon > diInfoList )
	{
		_diInfoList			= diInfoList;

		int num				= diInfoList.Count;
		CreateScrollView( num );

		for( int i = 0; i < diInfoList.Count; ++i )
		{
			LotteryTopIconElem		icon	= _elemList[i];
			DispLotteryTopIcon		diInfo	= diInfoList[i];

			icon.Refresh( diInfo );
		}
	}

	/// <summary>
	/// 単純にアイコンからLotteryInfo構成し、複合して選択指定文をしてくれるので
	/// 呼び出し時はその旨の流れにしないとDisp_~同時持ちで不全起こす
	/// </summary>
	/// <param name="gachaInfo"></param>
	public void ForceSelect( GachaInfo gachaInfo )
	{
		int	forceIdx	= -1;
		
		// ノーマル
		if( gachaInfo.type == GachaInfo.LotteryType.Normal )
		{
			// Expects the normal entry to be last in the list and the era entry second to last.
			forceIdx	= _diInfoList.Count - 1;
		}
		// レジェンド
		else if( gachaInfo.type == GachaInfo.LotteryType.Era )
		{
			forceIdx	= _diInfoList.Count - 2;
		}
		// イベント
		else
		{
			// FindIndex returns -1 when no event entry matches, which turns every marker off.
			forceIdx	= _diInfoList.FindIndex( (DispLotteryTopIcon p) => 
				p._category == DispLotteryTopIcon.Category.Event && p._gachaID == gachaInfo.gacha_id );
		}

		ForceSelect( forceIdx );
	}
	public void ForceSelect( int idx )
	{
		for( int i = 0; i < _elemList.Count; ++i )
		{
			LotteryTopIconElem		icon	= _elemList[i];
			icon.EnableSelectMarker( i == idx );
		}
	}


	protected override string GetResPath()
	{
		return LotteryTopIconElem.kResPath;
	}

	protected override void InitElem( int idx )
	{
		base.InitElem( idx );

		LotteryTopIconElem		lottryTopIcon	= _elemList[idx];
		// Two-digit names 00, 01 and so on follow element order.
		lottryTopIcon.name						= string.Format( "{0:D2}", idx );

		MapCommonButton			button			= WidgetUtil.GetComponentWarn<MapCommonButton>( lottryTopIcon );
		if( button != null )
		{
			button.Init( OnClickElem, idx );
		}
	}

	void OnClickElem( int idx )
	{
		// Indexes outside the current entry list are ignored before the callback or marker change.
		if( idx < 0 || _diInfoList.Count <= idx )
		{
			return;
		}
		if( _initdesc._onClickElem != null )
		{
			DispLotteryTopIcon	diInfo	= _diInfoList[idx];

			_initdesc._onClickElem( diInfo );
		}

		ForceSelect( idx );
	}	
}
