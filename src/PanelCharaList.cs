/*
 * Shows every character from the party manager as a scrolling list of reusable rows, and passes
 * row clicks and long taps to callbacks supplied through InitDesc. Initialize must run first,
 * because CreateList reads the stored descriptor and adds rows to the pool that Initialize
 * creates. CreateList reuses, shows or hides rows, clears each row's selection status, fills the
 * owned and maximum counts, and hands arrow settings to the owner. Each row is given this panel's
 * GameObject, and a row's taps arrive here as the RecvMsg methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelCharaList : PartyBaseScrollView
{
	/// <summary>
	/// Holds the party manager the list reads from and the owner's callbacks; the click callbacks
	/// receive the tapped row's Idx.
	/// </summary>
	public class InitDesc
	{
		public PartyManager _partyMgr;

		public System.Action<ArrowParameter> _setArrowParamCB;

		public System.Action<long> _onClickCharaCB;

		public System.Action<long> _onLongTouchCharaCB;
	}

	private const string _titleListStr = "リライターを選択すると、詳しい情報を見ることができます";
	private const string _titleReinforceStr = "強化するリライターを選択して下さい";

	public UILabel _ownedCharaNum;
	public UILabel _ownedCharaMax;
	public UILabel _titleTxt;
	public GameObject _objMenuBg;

	/// <summary>
	/// Row pool that only grows; rows beyond the current member count are deactivated and kept for
	/// reuse, not destroyed.
	/// </summary>
	private List<CharaItem> _listItems;

	private InitDesc _initDesc;

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;

		_listItems = new List<CharaItem>();
	}

	/// <summary>
	/// When scrollReset is false, no rows are built or moved; only selection status, counts and
	/// arrow settings are refreshed.
	/// </summary>
	public void CreateList(bool scrollReset)
	{
		GameObject item = null;
		CharaItem charaItem = null;

		List<PartyManager.MemberData> members = _initDesc._partyMgr.GetAllCharas();

		var itemOrigin = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CharaItem") as GameObject;

		if (scrollReset) {
			if (members != null) {
				for (int i = 0; i < members.Count; i++) {
					// Example: with 5 pooled rows and 7 members, rows 0 to 4 are reused and two
					// new rows are created, named CharaItem_05 and CharaItem_06.
					if (_listItems.Count <= i) {
						item = NGUITools.AddChild(_uiTable.gameObject, itemOrigin);
						item.name = string.Format("CharaItem_{0:D2}", i);

						charaItem = item.GetComponent<CharaItem>();
						_listItems.Add(charaItem);
					} else {
						charaItem = _listItems[i];
					}

					// A row may have been hidden by an earlier call that had fewer members, so it
					// is switched back on here.
					charaItem.gameObject.SetActive(true);
					charaItem.Initialize(_initDesc._partyMgr, gameObject, members[i]._charaInfo);
				}
			}

			// Example: 3 members with 5 pooled rows hides rows 3 and 4; a null member list hides
			// every row.
			int usedCount = (members != null) ? members.Count : 0;
			for (int i = usedCount; i < _listItems.Count; i++) {
				_listItems[i].gameObject.SetActive(false);
			}

			ResetListPosition();
			ListSlideIn(0.0f);
		}

		SetMode();

		_ownedCharaMax.text = DataManager.user.player.cardMax.ToString();
		_ownedCharaNum.text = _initDesc._partyMgr.GetTotalCharaNum().ToString();

		if(_initDesc != null && _initDesc._setArrowParamCB != null) {
			var param = new ArrowParameter(_scView, 48, new Vector3(-452f, 250f, 0f), new Vector3(324f, 250f, 0f));

			_initDesc._setArrowParamCB(param);
		}
	}

	public void SetMode()
	{
		_objMenuBg.SetActive(false);
		_titleTxt.text = _titleListStr;

		ResetCharaStatus();
	}

	/// <summary>
	/// Drives each row's per-frame update from the panel; this needs Initialize to have created the
	/// pool first.
	/// </summary>
	void Update()
	{
		foreach (var item in _listItems) {
			item.UpdateOutside();
		}
	}

	private void ResetCharaStatus()
	{
		foreach (var item in _listItems) {
			item.SetCardStatus(SelectStatus.None, -1);
		}
	}

	void RecvMsgClickChara(CharaItem item)
	{
		if (item == null) {
			return;
		}

		if (_initDesc != null && _initDesc._onClickCharaCB != null) {
			_initDesc._onClickCharaCB(item.Idx);
		}
	}

	/// <summary>
	/// Long taps are ignored during the tutorial, while plain clicks still go through.
	/// </summary>
	void RecvMsgLongTapChara(CharaItem item)
	{
		if (item == null) {
			return;
		}

		// チュートリアルの時は無効
		if (SequenceManager.IsTutorial()) {
			return;
		}

		if (_initDesc != null && _initDesc._onLongTouchCharaCB != null) {
			_initDesc._onLongTouchCharaCB(item.Idx);
		}
	}

	/// <summary>
	/// Returns null when index is past the end of the pool or the pool has not been created yet.
	/// </summary>
	public CharaItem GetCharaItem(int index)
	{
		if (_listItems != null && _listItems.Count > index) {
			return _listItems[index];
		}

		return null;
	}

	public bool IsEndFadeIn()
	{
		return IsEndSlideIn();
	}
}
