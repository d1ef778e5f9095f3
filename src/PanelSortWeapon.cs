/*
 * Drives a sort-and-filter popup for weapon lists. SetInfo reads the saved sort index and packed
 * filter flag for one list type from WeaponManager, unpacks them into a sort type, a sort order
 * and three filter bit masks, and draws every button from _btnParamTbl. Button clicks come back by
 * SendMessage from PartySortBtnBase, naming one of the EventClick handlers, and change only the
 * local state and the button looks. OK, or the Android back input, packs the state again, saves it
 * only when it differs, and tells the owner whether anything changed. Initialize must give an
 * owner before OK can do anything.
 */
using UnityEngine;

public class PanelSortWeapon : MonoBehaviour
{
	public PartySortTypeBtn[] _sortTypeBtn;/// ソート種別
	/// <summary>
	/// Slots the sort type buttons are parented into; the slot a button lands in, not its own
	/// index, decides where it appears.
	/// </summary>
	public Transform[] _sortTypeTrans;
	public PartySortOrderBtn[] _sortOrderBtn;/// ソート順
	public PartyFilterWeaponBtn[] _filterWeaponBtn;/// フィルター：武器種類
	public PartyFilterRarityBtn[] _filterRarityBtn;/// フィルター：レア度
	public PartyFilterAgeBtn[] _filterAgeBtn;/// フィルター：時代
	public UIEventTrigger _evTriggerOK;
	public UIEventTrigger _evTriggerReset;

	// コントロール変数
	private GameObject _owner;/// コールバック用
	private WeaponManager.ListType _listType;/// ソートリスト種別

	/// ソート種別
	private enum SortType
	{
		Date,/// 入手順
		Rare,/// レア度順
		Atk,/// 攻撃力順
		Name,/// 50音順
		Num,/// 所持数順
		Max,
	}
	private enum SortOrder
	{
		Asc,/// 昇順
		Desc,/// 降順
		Max,
	}
	private enum FilterWeapon
	{
		Sword, // 剣
		Axe, // 斧
		Lance, // 槍
		Sickle, // 薙刀
		Bow, // 弓
		Rifle, // 砲
		Max,
	}
	private enum FilterRarity
	{
		One,
		Two,
		Three,
		Four,
		Five,
		Max,
	}
	private enum FilterAge
	{
		Gunyuu,// 群雄時代
		Sengoku,// 戦国時代
		Rome,// ローマ・エジプト時代
		ThreeKingdoms,// 三国時代
		HundredYearsWar,// 百年戦争時代
		SpringAutumn,// 春秋戦国時代
		Bakumatsu,// 幕末
		Max,
	}

	/// ボタンパラメータ：ソート
	private enum BtnType
	{
		SortType,/// ソート順
		SortOrder,/// 昇降順
		FilterWeapon,/// フィルター：武器
		FilterRarity,/// フィルター：レア度
		FilterAge,/// フィルター：時代
	}
	private class BtnParameter
	{
		public BtnType _type;
		public bool _toggle;
		public int _idx;
		public string _label;
		public string _func;

		public BtnParameter(BtnType type, bool toggle, int idx, string label, string func)
		{
			_type = type;
			_toggle = toggle;
			_idx = idx;
			_label = label;
			_func = func;
		}
	}
	/// <summary>
	/// One entry per button. _idx is both the index into the matching button array and the bit
	/// number inside that group's filter mask. Sort entries are exclusive (toggle false), while
	/// filter entries toggle independently.
	/// </summary>
	private static readonly BtnParameter[] _btnParamTbl = new BtnParameter[]
	{
		new BtnParameter(BtnType.SortType, false, (int)SortType.Date, "入手順", "EventClickSortType"),
		new BtnParameter(BtnType.SortType, false, (int)SortType.Rare, "レア順", "EventClickSortType"),
		new BtnParameter(BtnType.SortType, false, (int)SortType.Atk, "ATK順", "EventClickSortType"),
		new BtnParameter(BtnType.SortType, false, (int)SortType.Name, "五十音順", "EventClickSortType"),
		new BtnParameter(BtnType.SortType, false, (int)SortType.Num, "所持数順", "EventClickSortType"),
		new BtnParameter(BtnType.SortOrder, false, (int)SortOrder.Asc, "昇順", "EventClickSortOrder"),
		new BtnParameter(BtnType.SortOrder, false, (int)SortOrder.Desc, "降順", "EventClickSortOrder"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Sword, "刀剣", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Axe, "斧鎚", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Lance, "槍", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Sickle, "薙刀", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Bow, "弓", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterWeapon, true, (int)FilterWeapon.Rifle, "砲", "EventClickFilterWeapon"),
		new BtnParameter(BtnType.FilterRarity, true, (int)FilterRarity.One, "１", "EventClickFilterRarity"),
		new BtnParameter(BtnType.FilterRarity, true, (int)FilterRarity.Two, "２", "EventClickFilterRarity"),
		new BtnParameter(BtnType.FilterRarity, true, (int)FilterRarity.Three, "３", "EventClickFilterRarity"),
		new BtnParameter(BtnType.FilterRarity, true, (int)FilterRarity.Four, "４", "EventClickFilterRarity"),
		new BtnParameter(BtnType.FilterRarity, true, (int)FilterRarity.Five, "５", "EventClickFilterRarity"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.Gunyuu, "群雄", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.Sengoku, "戦国", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.Rome, "ローマ\nエジプト", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.ThreeKingdoms, "三国", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.HundredYearsWar, "百年戦争", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.SpringAutumn, "春秋戦国", "EventClickFilterAge"),
		new BtnParameter(BtnType.FilterAge, true, (int)FilterAge.Bakumatsu, "幕末", "EventClickFilterAge"),
	};

	private SortType _curSortType;/// ソート順
	private SortOrder _curSortOrder;/// 並び順
	/// <summary>
	/// Bit masks: bit n set means enum value n of that group is selected, e.g. a weapon mask of
	/// 0b101 selects Sword and Lance.
	/// </summary>
	private int _curFilterWeapon;/// 武器
	private int _curFilterRarity;/// レア度
	private int _curFilterAge;/// 時代

	void Awake()
	{
		// Only OK and reset are wired here; every other button registers its own click in
		// PartySortBtnBase.
		_evTriggerOK.onClick.Add(new EventDelegate(EventClickSelectOk));
		_evTriggerReset.onClick.Add(new EventDelegate(EventClickReset));
	}

	void Update()
	{
		// The Android back input acts as OK, unless SequenceManager reports a block.
		if(SequenceManager.IsAndroidBack(false) && !SequenceManager.GetBlockFlag(false))
		{
			EventClickSelectOk();
		}
	}

	public void Initialize(GameObject owner)
	{
		_owner = owner;
	}

	public void SetInfo(WeaponManager.ListType type)
	{
		_listType = type;

		int sortIdx = WeaponManager.GetWeaponSortIndex(_listType);
		int filterFlag = WeaponManager.GetWeaponFilterFlag(_listType);

		// The sort index keeps the type above bit 0 and the order in bit 0: index 5 gives type 2
		// (Atk) and order 1 (Desc).
		_curSortType = (SortType)(sortIdx >> 1);
		_curSortOrder = (SortOrder)(sortIdx % 2);

		// Filter layout: rarity in bits 4-8, age in bits 9-15, weapon in bits 16-21, matching the
		// packing in EventClickSelectOk; e.g. 0x30010 gives weapon 0b11 (Sword, Axe), rarity 0b1
		// (One) and age 0.
		_curFilterWeapon = (filterFlag >> 16) & 0x3F;
		_curFilterRarity = (filterFlag >> 4) & 0x1F;
		_curFilterAge = (filterFlag >> 9) & 0x7F;

		// ボタンに反映
		SetSortTypeBtn(_curSortType);
		SetSortOrderBtn(_curSortOrder);
		SetFilterWeaponBtn(_curFilterWeapon);
		SetFilterRarityBtn(_curFilterRarity);
		SetFilterAgeBtn(_curFilterAge);
		
		// btnIdx counts the slots already filled, so the visible buttons are packed into the first
		// slots with no gap.
		int btnIdx = 0;
		switch (type)
		{
			// レシピ一覧では入手順ボタンを非表示に
			case WeaponManager.ListType.Recipe_List:
				// In the recipe list the Date button is hidden and skipped, so the other four sort
				// types move up into slots 0-3.
				_sortTypeBtn[(int)SortType.Date].gameObject.SetActive(false);
				for (int i = 0; i < (int)SortType.Max; i++)
				{
					if(0 == i)
					{
						continue;
					}

					SetSortBtnTranform(i, btnIdx++);
				}
				break;

			default :
				for (int i = 0; i < (int)SortType.Max; i++)
				{
					SetSortBtnTranform(i, btnIdx++);
				}
				// Turned on again here in case this panel was earlier set up for the recipe list,
				// which hid it.
				_sortTypeBtn[(int)SortType.Date].gameObject.SetActive(true);
				break;
		}			
	}

	/// <summary>
	/// ソートタイプのボタン設置
	/// </summary>
	/// <param name="btnIdx">ボタン番号</param>
	/// <param name="transIdx">transformの番号</param>
	private void SetSortBtnTranform(int btnIdx, int transIdx)
	{
		// Reparents the button under the slot and zeroes its local position so that it sits
		// exactly on the slot.
		_sortTypeBtn[btnIdx].gameObject.transform.parent = _sortTypeTrans[transIdx];
		_sortTypeBtn[btnIdx].gameObject.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Marks only the button whose index equals type as selected; the table index is passed both as
	/// the button index and as the display order, and entries beyond the array length are skipped.
	/// </summary>
	private void SetSortTypeBtn(SortType type)
	{
		foreach (BtnParameter param in _btnParamTbl)
		{
			if (param._type == BtnType.SortType)
			{
				if (param._idx < _sortTypeBtn.Length)
				{
					bool flag = ((int)type == param._idx);
					_sortTypeBtn[param._idx].SetInfo(base.gameObject, param._idx, param._idx, param._label, param._func, flag, param._toggle);
				}
			}
		}
	}
	/// <summary>
	/// Both order buttons use one arrow sprite: index 1 (Desc) is flipped vertically and placed at
	/// y -6, index 0 stays at y +6. y starts again at 6 on every pass because it is declared inside
	/// the loop.
	/// </summary>
	private void SetSortOrderBtn(SortOrder order)
	{
		foreach (BtnParameter param in _btnParamTbl)
		{
			float y = 6f;
			if (param._type == BtnType.SortOrder)
			{
				if (param._idx < _sortOrderBtn.Length)
				{
					bool flag = ((int)order == param._idx);
					_sortOrderBtn[param._idx].SetInfo(base.gameObject, param._idx, param._label, param._func, flag, param._toggle);
					if (param._idx == 1)
					{
						_sortOrderBtn[param._idx].SetFlip(UIBasicSprite.Flip.Vertically);
						y *= -1f;
					}
					_sortOrderBtn[param._idx].SetTransY(y);
				}
			}
		}
	}
	/// <summary>
	/// A filter button is selected when its bit is set, e.g. mask 0b100100 selects Lance (bit 2)
	/// and Rifle (bit 5).
	/// </summary>
	private void SetFilterWeaponBtn(int type)
	{
		foreach (BtnParameter param in _btnParamTbl)
		{
			if (param._type == BtnType.FilterWeapon)
			{
				if (param._idx < _filterWeaponBtn.Length)
				{
					bool flag = ((type & (1 << (param._idx))) != 0);
					_filterWeaponBtn[param._idx].SetInfo(base.gameObject, param._idx, param._label, param._func, flag, param._toggle);
				}
			}
		}
	}
	private void SetFilterRarityBtn(int rarity)
	{
		foreach (BtnParameter param in _btnParamTbl)
		{
			if (param._type == BtnType.FilterRarity)
			{
				if (param._idx < _filterRarityBtn.Length)
				{
					bool flag = ((rarity & (1 << (param._idx))) != 0);
					_filterRarityBtn[param._idx].SetInfo(base.gameObject, param._idx, param._label, param._func, flag, param._toggle);
				}
			}
		}
	}
	private void SetFilterAgeBtn(int age)
	{
		foreach (BtnParameter param in _btnParamTbl)
		{
			if (param._type == BtnType.FilterAge)
			{
				if (param._idx < _filterAgeBtn.Length)
				{
					bool flag = ((age & (1 << (param._idx))) != 0);
					_filterAgeBtn[param._idx].SetInfo(base.gameObject, param._idx, param._label, param._func, flag, param._toggle);
				}
			}
		}
	}

	// SortType.Panel SortType change Method.
	private void SelectedSortType(int index)
	{
		// Exclusive choice: the clicked button is selected and every other sort type button is
		// cleared.
		_curSortType = (SortType)index;
		for (int i = 0; i < _sortTypeBtn.Length; i++)
		{
			_sortTypeBtn[i].ChangeSelected(i == index);
		}
	}
	// SortOrder.Panel SortOrder change Method.
	private void SelectedSortOrder(int index)
	{
		_curSortOrder = (SortOrder)index;
		for (int i = 0; i < _sortOrderBtn.Length; i++)
		{
			_sortOrderBtn[i].ChangeSelected(i == index);
		}
	}
	// Filter.Panel Filter change Method.
	private void SelectedFilterWeapon(int index)
	{
		// XOR flips only this bit, so a second click on the same filter undoes the first; the
		// button look follows the new bit.
		_curFilterWeapon ^= (1 << (index & 0x1F));
		bool flag = ((_curFilterWeapon & (1 << index)) != 0);
		_filterWeaponBtn[index].ChangeSelected(flag);
	}
	private void SelectedFilterRarity(int index)
	{
		_curFilterRarity ^= (1 << (index & 0x1F));
		bool flag = ((_curFilterRarity & (1 << index)) != 0);
		_filterRarityBtn[index].ChangeSelected(flag);
	}
	private void SelectedFilterAge(int index)
	{
		_curFilterAge ^= (1 << (index & 0x1F));
		bool flag = ((_curFilterAge & (1 << index)) != 0);
		_filterAgeBtn[index].ChangeSelected(flag);
	}

	/// OKボタン押下時
	private void EventClickSelectOk()
	{
		// Nothing is saved or reported until Initialize has given an owner.
		if (_owner != null)
		{
			// SE再生
			Sound.SE.PlaySE("SE_FIX");
			
			// 変更点チェック
			int sortIdx = WeaponManager.GetWeaponSortIndex(_listType);
			int filterFlag = WeaponManager.GetWeaponFilterFlag(_listType);

			// Packs the state the way SetInfo unpacks it: type Atk (2) with Desc (1) gives 2 << 1
			// + 1 = 5.
			int newSortIdx = ((int)_curSortType << 1) + (int)_curSortOrder;
			// e.g. weapon Sword only (1), no rarity, age Sengoku (bit 1, mask 2) gives 0x10000 |
			// 0x400 = 0x10400.
			int newFilterFlag = (_curFilterWeapon << 16) | (_curFilterRarity << 4) | (_curFilterAge << 9);

			// This flag goes to the owner through CloseWeaponSortPanelCB, so the owner can tell
			// whether the list needs sorting again.
			bool change = false;
			// WeaponManager is written only when the sort or the filter differs from the saved
			// values.
			if (sortIdx != newSortIdx || filterFlag != newFilterFlag)
			{
				change = true;
				WeaponManager.SetWeaponSortIndex(_listType, newSortIdx);
				WeaponManager.SetWeaponFilterFlag(_listType, newFilterFlag);
			}

			// 変更があったか返す			
			_owner.SendMessage("CloseWeaponSortPanelCB", (object)change);
		}
	}

	/// リセットボタン押下時
	private void EventClickReset()
	{
		// SE再生
		Sound.SE.PlaySE(PartyConstants.kSeCancel);

		// フィルタ情報をクリア
		_curFilterWeapon = 0;
		// Only the filters are cleared; sort type and order keep their values, and nothing is
		// saved until OK.
		_curFilterRarity = 0;
		_curFilterAge = 0;

		// Button looks are cleared directly, because the SelectedFilter methods flip bits rather
		// than set them.
		for (int i = 0; i < _filterWeaponBtn.Length; ++i)
		{
			_filterWeaponBtn[i].ChangeSelected(false);
		}
		for (int i = 0; i < _filterRarityBtn.Length; ++i)
		{
			_filterRarityBtn[i].ChangeSelected(false);
		}
		for (int i = 0; i < _filterAgeBtn.Length; ++i)
		{
			_filterAgeBtn[i].ChangeSelected(false);
		}

	}

	// ソート種類ボタン押下
	private void EventClickSortType(PartySortTypeBtn btn)
	{
		// BtnIdx is the table _idx given to the button in SetInfo, so it maps straight back to the
		// enum value.
		SelectedSortType(btn.BtnIdx);
	}
	// 昇降順ボタン押下
	private void EventClickSortOrder(PartySortOrderBtn btn)
	{
		SelectedSortOrder(btn.BtnIdx);
	}

	/// 武器種別ボタン押下
	private void EventClickFilterWeapon(PartyFilterWeaponBtn btn)
	{
		SelectedFilterWeapon(btn.BtnIdx);
	}
	/// レアリティボタン押下
	private void EventClickFilterRarity(PartyFilterRarityBtn btn)
	{
		SelectedFilterRarity(btn.BtnIdx);
	}
	/// 時代ボタン押下
	private void EventClickFilterAge(PartyFilterAgeBtn btn)
	{
		SelectedFilterAge(btn.BtnIdx);
	}

}
