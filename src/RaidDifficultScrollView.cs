/*
 * Lists raid difficulty elements in a scroll view, one per EventEnesetInfo entry. Init stores the
 * click callbacks and event mode that InitElem later reads, so Init should run before any element
 * is initialised. Refresh keeps the array and builds the elements. Each element reports clicks by
 * its index, and OnClickElem and OnClickDetail map that index back to the array entry at the same
 * position. The other methods pass rank effects, result ranks and skip refreshes on to elements.
 */
using UnityEngine;

public class RaidDifficultScrollView : CommonScrollViewBase<RaidDifficultElem>
{
	// -----------------------------------------
	// private

	private InitDesc _initdesc;
	private EventEnesetInfo[] _enesetArr;

	// -----------------------------------------
	// internal subclass

	public struct InitDesc
	{
		public EventDifficultElemSwitch.Mode _eventMode;

		public System.Action<EventEnesetInfo> _onClickElem;
		public System.Action<EventEnesetInfo> _onClickDetail;
	}

	// -----------------------------------------
	// public

	public void EnableBtnAll(bool b)
	{
		foreach(RaidDifficultElem elem in _elemList) {
			elem.EnableBtns(b);
		}
	}

	public void PlayEffectRankup(int idx, QuestCurrent.Rank rank)
	{
		// パフォーマンスとしては良くないが再生開始時以外はそんなに呼ばれないはずなので適当に実装
		RaidDifficultElem elem = GetElem(idx);
		if(elem != null) {
			elem.PlayEffectRankup(rank);
		}
	}

	public bool IsDoneEffectRankup(int idx)
	{
		// パフォーマンスとしては良くないが再生開始時以外はそんなに呼ばれないはずなので適当に実装
		RaidDifficultElem elem = GetElem(idx);
		// A missing element counts as finished, so a caller waiting on every index is not held up
		// by one that does not exist.
		return elem != null ? elem.IsDoneEffectRankup() : true;
	}

	public void DestroyEffectRankup()
	{
		for(int i=0;i<_elemList.Count;i++) {
			RaidDifficultElem elem = GetElem(i);
			if(elem != null) {
				elem.DestroyEffectRankup();
			}
		}
	}

	public void SetResultRank(int idx, QuestCurrent.Rank rank)
	{
		RaidDifficultElem elem = GetElem(idx);
		if(elem != null) {
			elem.SetResultRank(rank);
		}
	}

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void Refresh(EventEnesetInfo[] enesetArr, EventClearCondition clearCondition, MapType mapType, bool isGrow, bool bHolding = true, bool canReceiveReward = true)
	{
		// A null array leaves the previous elements and the stored array untouched.
		if(enesetArr == null) {
			return;
		}
		_enesetArr = enesetArr;
		_scrollView.enabled = true;

		int num = enesetArr.Length;
		// エレメント作成
		CreateScrollView(num);
		// Element i shows entry i, and the click handlers rely on this same pairing when they
		// index _enesetArr.
		for(int i=0; i<num; i++) {
			RaidDifficultElem elem = _elemList[i];
			EventEnesetInfo enesetInfo = _enesetArr[i];
			elem.Refresh(enesetInfo, clearCondition, mapType, isGrow, bHolding, canReceiveReward);
		}
	}

	// -----------------------------------------
	// protected

	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Map/Raid/RaidDifficultElem";
	}

	protected override void InitElem(int idx)
	{
		RaidDifficultElem elem = _elemList[idx];

		// The name uses two digits: index 3 gives elem03 and index 12 gives elem12.
		elem.name = string.Format("elem{0:D2}", idx);

		RaidDifficultElem.InitDesc desc;
		desc = new RaidDifficultElem.InitDesc();
		desc._index = idx;
		desc._onClickCallback = OnClickElem;
		desc._onClickDetail = OnClickDetail;
		elem.Init(desc);


		// The event mode is applied only when the prefab carries the switch component.
		EventDifficultElemSwitch distinguish = elem.GetComponent<EventDifficultElemSwitch>();
		if(distinguish != null) {
			distinguish.SetEventMode(_initdesc._eventMode);
		}
	}

	// -----------------------------------------
	// private

	private void OnClickElem(int idx)
	{
		if(_initdesc._onClickElem != null) {
			EventEnesetInfo setInfo = _enesetArr[idx];
			_initdesc._onClickElem(setInfo);
		}
	}

	private void OnClickDetail(int idx)
	{
		if(_initdesc._onClickDetail != null) {
			EventEnesetInfo setInfo = _enesetArr[idx];
			_initdesc._onClickDetail(setInfo);
		}
	}

	// デイリー回数のリフレッシュ
	public void RefreshRaidSkip()
	{
		for(int i=0;i<_elemList.Count;i++) {
			RaidDifficultElem elem = GetElem(i);
			if(elem != null) {
				elem.RefreshRaidSkip();
			}
		}
	}
}
