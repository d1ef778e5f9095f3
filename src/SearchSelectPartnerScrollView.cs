/*
 * Binds a list of partner entries to rows built by CommonScrollViewBase. Row indexes from click
 * and hold events are turned back into entries for the owner's callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchSelectPartnerScrollView : CommonScrollViewBase<SearchSelectPartnerElem>
{
	public struct InitDesc
	{
		public System.Action<DispSearchSelectPartner> _onClickCallback;
		public System.Action<DispSearchSelectPartner> _onHoldCallback;
	}
	private InitDesc _initdesc;
	
	private List<DispSearchSelectPartner> _diInfoList;
	
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}
	
	public void Refresh(List<DispSearchSelectPartner> diInfoList)
	{
		_diInfoList = diInfoList;
		var partnerNum = diInfoList.Count;
		
		// Rows are built before the loop, which then reads _elemList by list index; every row
		// starts unhighlighted.
		CreateScrollView(partnerNum);
		
		for (var i = 0; i < partnerNum; ++i) {
			var tElem = _elemList[i];
			var tDispInfo = diInfoList[i];
			tElem.Refresh(tDispInfo);
			tElem.EnableSelection(false);
		}
	}

	public void Select(DispSearchSelectPartner diInfo)
	{
		// Matches by reference; an entry not in the current list leaves the highlight unchanged.
		var idx = _diInfoList.FindIndex(p => (p == diInfo));
		if (idx != -1) {
			Select(idx);
		}
	}

	private void Select(int idx)
	{
		for (var i = 0; i < _elemList.Count; ++i) {
			var elem = _elemList[i];
			elem.EnableSelection(i == idx);
		}
	}

	public void UnSelect()
	{
		for (var i = 0; i < _elemList.Count; ++i) {
			var elem = _elemList[i];
			elem.EnableSelection(false);
		}
	}

	protected override string GetResPath()
	{
		return SearchSelectPartnerElem.kResPath;
	}
	
	protected override void InitElem (int idx)
	{
		var tElem = _elemList[idx];
		// The index is zero-padded to two digits, so 7 gives elem07.
		tElem.name = string.Format("elem{0:D2}", idx);
		tElem.Init(idx, OnClickElem, OnHoldElem);
	}
	
	private void OnClickElem(int idx)
	{
		// The range check drops events from rows whose index lies outside the current list.
		if (_initdesc._onClickCallback != null && 0 <= idx && idx < _diInfoList.Count) {
			var diInfo = _diInfoList[idx];
			_initdesc._onClickCallback(diInfo);
		}
	}
	private void OnHoldElem(int idx)
	{
		if (_initdesc._onHoldCallback != null && 0 <= idx && idx < _diInfoList.Count) {
			var diInfo = _diInfoList[idx];
			_initdesc._onHoldCallback(diInfo);
		}
	}
}
