/*
 * Lists every character for choosing a party-member replacement and marks each row with a status
 * relative to the change target and the party being edited. The change target is also shown
 * separately as a sample row. InitCharaList must run first. SetTargetInfo creates the sample row
 * and records _focusPartyIdx; CreateSelectableCharaList reads both, so SetTargetInfo should run
 * before the list is built. Rows report taps to this object, and taps on the sample row go to a
 * separate callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPartyCharaSelect : PartyBaseScrollView
{
	public class InitDesc
	{
		public PartyManager _partyMgr;

		public System.Action<ArrowParameter> _setArrowParamCB;

		public System.Action<long> _onClickCharaCB;

		public System.Action<long> _onLongTouchCharaCB;

		public System.Action<long> _goHeroSelect;

		public System.Action _onClickTargetCharaCB;
	}

	public UILabel _ownedNumTxt;
	public UISprite _headline;
	public GameObject _nullCharaItem;

	/// <summary>
	/// Row pool that grows as needed; rows are matched to members by position on each rebuild.
	/// </summary>
	private List<CharaItem> _listItems;

	private CharaItem _targetItem;

	/// <summary>
	/// Party number of the sample shown, recorded by SetTargetInfo and used to look up each row's
	/// party order.
	/// </summary>
	private int _focusPartyIdx;

	private InitDesc _initDesc;

	public void InitCharaList(InitDesc desc)
	{
		_initDesc = desc;

		_listItems = new List<CharaItem>();

		_targetItem = null;
	}

	// このパーティに案内可能なリライター一覧の表示
	public void CreateSelectableCharaList(bool scrollReset)
	{
		GameObject item = null;
		CharaItem charaItem = null;

		PartyManager.MemberData targetMember		= _initDesc._partyMgr.GetChangeTarget();
		int partyNo									= _initDesc._partyMgr.GetChangePartyNo();
		int memberIdx									= _initDesc._partyMgr.GetChangeMemberIdx();
		List<PartyManager.MemberData> members		= _initDesc._partyMgr.GetAllCharas();
		List<PartyManager.MemberData> partyMembers	= _initDesc._partyMgr.GetPartyMember(partyNo);

		GameObject itemOrigin = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CharaItem") as GameObject;

		if (members != null) {
			for (int i = 0; i < members.Count; i++) {
				if (_listItems.Count <= i) {
					item = NGUITools.AddChild(_uiTable.gameObject, itemOrigin);
					item.name = string.Format("CharaItem_{0:D2}", i);
					
					charaItem = item.GetComponent<CharaItem>();
					_listItems.Add(charaItem);

					charaItem.Initialize(_initDesc._partyMgr, gameObject, members[i]._charaInfo);
				} else {
					charaItem = _listItems[i];
					charaItem.Initialize(_initDesc._partyMgr, gameObject, members[i]._charaInfo);
				}

				// Status rules: with no change target every row stays None. The target's own row
				// is MainLeader when member slot 0 of the main party is being changed, and
				// Selecting otherwise. Another row that belongs to the edited party is MainLeader
				// for slot 0 of the main party when the target slot is empty, SortBy when the
				// sample row's ID is above 0, and PartyMember otherwise.
				SelectStatus status = SelectStatus.None;

				if(targetMember != null) {
					// 変える対象なら
					if(targetMember._charaInfo != null && targetMember._charaInfo.idx == members[i]._charaInfo.idx) {
						if(partyNo == _initDesc._partyMgr.MainPartyIdx && memberIdx == 0) {
							status = SelectStatus.MainLeader;
						} else {
							status = SelectStatus.Selecting;
						}

					// だれかのメンバーならば
					} else {
						PartyManager.MemberData findData = partyMembers.Find(
							(PartyManager.MemberData data)=> {
								// The lambda reads charaItem, which at this point is the current
								// row, already initialized with this member.
								return data._charaInfo != null && data._charaInfo.idx == charaItem.Idx;
							}
						);

						if(findData != null) {
							if(partyNo == _initDesc._partyMgr.MainPartyIdx && findData._idx == 0 && targetMember._charaInfo == null) {
								status = SelectStatus.MainLeader;
							} else if(_targetItem.ID > 0) {
								status = SelectStatus.SortBy;
							} else {
								status = SelectStatus.PartyMember;
							}
						}
					}
				}

				var partyOrder = _initDesc._partyMgr.SearchCharaPartyOrder(_focusPartyIdx, members[i]._charaInfo.idx);

				charaItem.SetCardStatus(status, partyOrder);
			}
		}
		// Shows the number of characters listed, 0 when the list is null.
		_ownedNumTxt.text = (members != null ? members.Count : 0).ToString();

		if (scrollReset) {
			ResetListPosition();
			ListSlideIn(0.0f);
		}

		if(_initDesc != null && _initDesc._setArrowParamCB != null) {
			var param = new ArrowParameter(_scView, 88, new Vector3(-247, 0f, 0f), new Vector3(530f, 0f, 0f));

			_initDesc._setArrowParamCB(param);
		}
		
		// チュートリアルの時は無効
		if(SequenceManager.IsTutorial()){
			// 強制的にスクロールを無効する
			(_scView).enabled = false;
		}
	}

	// 変える対象の見本表示
	public void SetTargetInfo()
	{
		if(_targetItem == null) {
			GameObject itemOrigin = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CharaItem") as GameObject;
			GameObject itemObj = NGUITools.AddChild(_nullCharaItem, itemOrigin);

			_targetItem = itemObj.GetComponent<CharaItem>();
		}

		// Shows the current change target in the sample row; the party manager's change target
		// must be set before this call.
		CharaInfo charaInfo = _initDesc._partyMgr.GetChangeTarget()._charaInfo;

		_targetItem.Initialize(_initDesc._partyMgr, gameObject, charaInfo);

		// 何番の見本情報が表示されているのかを格納
		_focusPartyIdx = _initDesc._partyMgr.ChangePartyNo;
	}

	void Update()
	{
		if (_listItems != null) {
			foreach (var item in _listItems) {
				item.UpdateOutside();
			}
		}
		if (_targetItem != null) {
			_targetItem.UpdateOutside();
		}
	}

	void RecvMsgClickChara(CharaItem item)
	{
		if (item == null) {
			return;
		}

		// The sample row goes to its own callback before the general click path runs.
		if(item == _targetItem) {
			_initDesc._onClickTargetCharaCB();
			return;
		}

		if (_initDesc != null && _initDesc._onClickCharaCB != null) {
			TutorialManager.PartyTapGUI();
			_initDesc._onClickCharaCB(item.Idx);
		}
	}

	void RecvMsgLongTapChara(CharaItem item)
	{
		if (item == null) {
			return;
		}

		// Long taps need a row Idx above 0 and are ignored during the tutorial.
		if (_initDesc != null && _initDesc._onLongTouchCharaCB != null && !SequenceManager.IsTutorial() && item.Idx > 0) {
			_initDesc._onLongTouchCharaCB(item.Idx);
		}
	}

	public void Destroy()
	{
	}

	/// <summary>
	/// Looks rows up by ID, not by position, and returns null when no row matches.
	/// </summary>
	public CharaItem GetCharaItem(int id)
	{
		return _listItems.Find(
				(CharaItem data) => {
					return (data.ID == id);
				}
			);
	}

	public bool IsEndFadeIn()
	{
		return IsEndSlideIn();
	}
}
