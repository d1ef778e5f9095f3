/*
 * Shows the player's weapons in a horizontally scrolling endless grid that reuses 13
 * WeaponListItem objects, in list, equip or sell mode. CreateWeaponList rebuilds the items when
 * the mode changes or a reset is requested, asks WeaponManager for the sorted and filtered
 * weapons, and updates the counts and mode-specific UI. The grid then calls OnRefreshCallback to
 * bind a data entry to a reused item. In sell mode the selection count and price are tracked here
 * while WeaponManager holds which weapons are marked. The sell button opens a confirm panel, and
 * _bSell blocks further clicks until cancel or ResetSell. Results leave through the InitDesc
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelWeaponList : MonoBehaviour
{
	#region Define

	public enum Mode
	{
		List = 0, // 一覧表示
		Equip = 1,  // 装備切り替え
		Sell = 2, // 売却
	}

	/// <summary>
	/// Largest number of weapons that can be marked for sale at once; also shown as the denominator
	/// in the "n/10" counter.
	/// </summary>
	private const int _sellNumMax = 10;

	#endregion Define

	#region Variable
	public UILabel			_titleTxt;		//モード事の説明文書
	public UILabel			_sellPrice;		// 売却金額
	public UILabel			_selectNumTxt;	// 売却選択数
	public UILabel			_messageTxt;	// 所持してません(売却は表示させない)
	public UILabel			_ownedMoney;	// 所持金
	public UILabel			_ownedNumMax;	// 所持数最大
	public UILabel			_ownedNumTotal;	// 所持数合計
	
	public GameObject		_nullConfirmList;	// 売却ウインドウ
	public GameObject		_nullSortBtn;		// 並び替えボタンを生成するオブジェクト
	public GameObject		_objSellBtn;		// 売却ボタン
	public GameObject		_objSellInfo;		// 売却情報
	public GameObject		_objMoneyInfo;		// 所持金情報
	public GameObject		_objNoItemMsg;		// 所持無し文言
	public UIEndlessGrid	_grid;				// 武器一覧
	public UIScrollView		_scView;			// 武器一覧(Scroll)
	public TweenPosition	_twPos;				// タブモーション

	/// <summary>
	/// Static, so the current mode is shared by every instance and kept when the panel is rebuilt;
	/// CreateWeaponList compares against it to detect a tab change.
	/// </summary>
	public static Mode		_mode	= Mode.List;

	private ButtonSort _buttonSort	= null;
	private PanelComposeConfirm _panelComposeConfirm;

	// リスト数はいくらか
	private List<WeaponListItem>	_weaponList;
	/// <summary>
	/// Sorted and filtered result from WeaponManager; null is treated as no entries, which shows
	/// the empty message and sets the grid count to 0.
	/// </summary>
	private List<WeaponManager.WeaponMember >	_weaponInfoList;

	private int		_selectNum;	// 選択数
	private int		_totalPrice;// 合計金額

	/// <summary>
	/// Set once the sell button is pressed, and it blocks weapon clicks and further sell presses
	/// until the dialog or cancel clears it.
	/// </summary>
	private bool	_bSell;				// 売却
	private GameObject	_objPrefab;

	private InitDesc _initDesc = null;

	#endregion Variable

	public class InitDesc
	{
		public Action<ArrowParameter>			_setArrowParamCB	= null;
		public Action<long[]>					_setSellArrayCB		= null;
		public Action<WeaponListItem>			_onClickWeaponCB	= null;
		public Action<WeaponListItem>			_onLongTouchWeaponCB	= null;
		public Action<WeaponManager.ListType>	_onClickSortCB		= null;
	}

	/// <summary>
	/// The grid shows one row of 13 items, and the same number of items is created here, so grid
	/// slots and _weaponList stay one to one.
	/// </summary>
	private void Awake()
	{
		// 1ページに表示するリストは縦１横１３
		_grid.maxElemVer = 1;
		_grid.maxElemHol = 13;
		_grid.onInitializeItem = OnRefreshCallback;

		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/WeaponListItem") as GameObject;
		GameObject go = null;
		WeaponListItem listItem = null;

		_weaponList = new List<WeaponListItem>();
		for (int i=0; i<_grid.maxElemHol; ++i)
		{
			go = NGUITools.AddChild(_grid.gameObject, _objPrefab);
			go.name = i.ToString("D2");
			listItem = go.GetComponent<WeaponListItem>();
			_weaponList.Add(listItem);
			listItem.Initialize(gameObject, -1, false);
		}

		RegisterEventTrigger.SetClick(_objSellBtn,	new EventDelegate(EventClickSell));
	}

	/// <summary>
	/// wrapIdx picks which reused item to fill and realIdx picks the weapon entry, so one item
	/// shows different weapons as the list scrolls.
	/// </summary>
	private void OnRefreshCallback(GameObject go, int wrapIdx, int realIdx)
	{
		if (_weaponInfoList != null)
		{
			WeaponListItem  item = _weaponList[wrapIdx];
			item.Refresh(_weaponInfoList[realIdx]._weaponInfo.idx);
			switch (_mode)
			{
				// Covers List mode; single selection with abilities shown.
				default:
					item.SetEquipStatus(false);
					item.SetMultipleChoiceEnable(false);
					//アビリティを開示状態
					item.DispAbilityInfo(true);
					break;
				case PanelWeaponList.Mode.Sell:
					item.SetEquipStatus(false);
					item.SetMultipleChoiceEnable(true);
					//アビリティを開示状態
					item.DispAbilityInfo(true);
					break;
				case PanelWeaponList.Mode.Equip:
					item.SetMultipleChoiceEnable(false);
					item.SetEquipStatus(true);
					//アビリティを開示状態
					item.DispAbilityInfo(true);
					break;
			}
		}
	}

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
		_buttonSort = null;
		_panelComposeConfirm	= null;
	}



	public bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack())
		{
			return false;
		}

		if (TutorialManager.IsTutorial())
		{
			return false;
		}

		if(_nullConfirmList != null && _nullConfirmList.activeSelf)
		{
			RecvMsgClickConfirmCancel();
			return true;
		}

		return InfoWindow.IsShow();
	}

	public void CreateWeaponList(Mode mode, bool listReset)
	{
		GameObject go		= null;
		WeaponListItem	item	= null;

		_nullConfirmList.SetActive(false);
		_bSell			= false;

		// 表示タブが異なる場合はリストのリセットフラグを立てる
		if (listReset || _mode != mode)
		{
			WeaponManager.Instance.ResetComposeState();
			listReset = true;
		}

		// Moves the scroll view by its negated local position to return it to the start before the
		// items are rebuilt.
		if( _scView != null && listReset )
		{
			Vector3	pos	= _scView.transform.localPosition;
			pos *= -1;
			_scView.MoveRelative( pos );
		}

		// リストのリセットフラグが立っている場合はリストを再生成する。
		if (listReset)
		{
			// Destroys all items and creates 13 new ones named "00" to "12", matching what Awake
			// builds.
			if (_weaponList.Count > 0)
			{
				foreach (WeaponListItem _item in _weaponList)
				{
					NGUITools.Destroy(_item.gameObject);
				}
				_weaponList.Clear();
			}

			for (int i=0; i<_grid.maxElemHol; ++i)
			{
				go = NGUITools.AddChild(_grid.gameObject, _objPrefab);
				go.name = i.ToString("D2");
				item = go.GetComponent<WeaponListItem>();
				_weaponList.Add(item);
				item.Initialize(gameObject, -1, false);
			}
		}

		// Sort order and filter flags are stored per list type, so each mode keeps its own
		// settings.
		int type	= WeaponManager.GetWeaponSortIndex(GetListType( mode ));
		int filter	= WeaponManager.GetWeaponFilterFlag(GetListType( mode ));

		bool	bMaxOver;
		_weaponInfoList	= WeaponManager.Instance.GetAllWeapons((WeaponUtil.SortType)type, filter, out bMaxOver);

		// 並び替えボタン
		if (_buttonSort == null)
		{
			go = NGUITools.AddChild(_nullSortBtn, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/ButtonSort") as GameObject);
			_buttonSort = go.GetComponent<ButtonSort>();
			_buttonSort.Initialize(gameObject);
		}
		_buttonSort.SetWeaponSortName((WeaponUtil.SortType) type);

		// 所持数 所持数最大
		int totalNum	= WeaponManager.Instance.GetTotalWeaponNum();
		int maxNum		= DataManager.user.player.weaponMax;
		_ownedNumMax.text	= maxNum.ToString();
		// Turns red once the owned count reaches or passes the maximum.
		_ownedNumTotal.color = (totalNum < maxNum) ? PartyConstants.kColorWhite : PartyConstants.kColorRed;
		_ownedNumTotal.text	= totalNum.ToString();

		// 設定したフィルターで何も表示するものがない場合にメッセージ
		if (_weaponInfoList == null)
		{
			if (totalNum > 0)
			{
				_messageTxt.text = "現在の条件では該当がありません";
			}
			else
			{
				_messageTxt.text = "現在武器を所持していません";
			}
			_objNoItemMsg.SetActive(true);
		}
		else
		{
			_objNoItemMsg.SetActive(false);
		}

		// Runs before totalElem is set, so sell counters are reset before the grid refreshes its
		// items.
		SetMode(mode, listReset);

		// グリッドに登録されているアイテム数
		_grid.totalElem = (_weaponInfoList == null) ? 0 : _weaponInfoList.Count;

		// On reset, the items are sorted by their zero-padded names to keep grid order and the
		// list slides in; otherwise the existing items are refreshed in place.
		if (listReset)
		{
			_grid.SortAlphabetically();
			ListSlideIn( 0.0f );
		}
		else
		{
			_grid.ForceUpdateItems();
		}

		_scView.enabled = true;


		if (_initDesc != null && _initDesc._setArrowParamCB != null)
		{
			// Scroll range passed to the arrows. For example, 20 items with an itemWidth of 100
			// give 20 * 100 - 2 = 1998.
			int MaxScrollRange = _grid.totalElem * _grid.itemWidth - 2;
			ArrowParameter param = new ArrowParameter(_scView, 0, MaxScrollRange, 48, new Vector3(-452f, 250f, 0f), new Vector3(324f, 250f, 0f));
			_initDesc._setArrowParamCB(param);
		}

		// Called directly so textures and item visuals update at once instead of on the next
		// frame.
		Update();
	}


	private void SetMode(Mode mode, bool listReset)
	{
		// Skips the work when the mode is unchanged and there is no reset, so sell counters
		// survive a plain refresh.
		if (_mode == mode && !listReset)
		{
			return;
		}

		_mode = mode;

		switch (_mode)
		{
			default:
				_titleTxt.text	= "武器の詳細を確認できます";
				_objSellBtn.SetActive(false);
				_objSellInfo.SetActive(false);
				_objMoneyInfo.SetActive(false);
				break;
			case Mode.Sell:
				_titleTxt.text	= "売却する武器を選択してください";
				_selectNum		= 0;
				_totalPrice		= 0;
				_objSellBtn.SetActive(true);
				_objSellInfo.SetActive(true);
				_objMoneyInfo.SetActive(true);
				_sellPrice.text = "0";
				_selectNumTxt.text = "0/" + _sellNumMax.ToString();

				// "#,0" groups thousands, so 12345 is shown as "12,345".
				_ownedMoney.text = DataManager.user.player.money.ToString("#,0");
				break;
			case Mode.Equip:
				_titleTxt.text	= "セットする武器を選択してください";
				_objSellBtn.SetActive( false );
				_objSellInfo.SetActive(false);
				_objMoneyInfo.SetActive(false);
				break;
		}
	}


	public void ResetSell()
	{
		_nullConfirmList.SetActive( false );
		_bSell = false;
	}

	/// <summary>
	/// Runs every frame for all 13 items so that textures and other item visuals keep up with
	/// scrolling.
	/// </summary>
	private void Update()
	{
		foreach (WeaponListItem item in _weaponList)
		{
			item.SetTexture();
			item.UpdateOutside();
		}
	}


	#region リストアイテムコールバック

	// 選択(武器詳細へ)
	private void RecvMsgLongTapWeapon( WeaponListItem item )
	{
		// Long taps are ignored during a tutorial; otherwise they open details in every mode.
		if (SequenceManager.IsTutorial())
		{
			return;
		}

		if (_initDesc != null && _initDesc._onLongTouchWeaponCB != null)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_initDesc._onLongTouchWeaponCB(item);
		}
	}

	/// <summary>
	/// In sell mode, an item can be toggled while fewer than 10 are selected; at the limit only a
	/// selected item can be deselected. eType stays None on deselect, and the count is read back
	/// from WeaponManager after the change. A total of 1500 shows as "+1,500", and 0 shows as "0".
	/// </summary>
	private void RecvMsgClickWeapon( WeaponListItem item )
	{
		if (_bSell)
		{
			return;
		}

		if (_initDesc == null || _initDesc._onClickWeaponCB == null)
		{
			return;
		}

		WeaponManager.ComposeType eType = WeaponManager.ComposeType.None;

		switch( _mode )
		{
			case Mode.List:
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				_initDesc._onClickWeaponCB(item);
				break;
			// Locked weapons can't be chosen for equipping, and the click is silently ignored.
			case Mode.Equip:
				if (item.IsLocked == false)
				{
					Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
					_initDesc._onClickWeaponCB(item);
				}
				break;
			case Mode.Sell:
				if( _selectNum < _sellNumMax )
				{
					if (item.SwitchSelected())
					{
						Sound.SE.PlaySE(PartyConstants.kSeTouch);
						eType = WeaponManager.ComposeType.Sell;
						_totalPrice += item.SellGold;
					}
					else
					{
						Sound.SE.PlaySE(PartyConstants.kSeCancel);
						_totalPrice -= item.SellGold;
					}
				}
				else
				{
					if (item.IsSelected && item.SwitchSelected() == false)
					{
						Sound.SE.PlaySE(PartyConstants.kSeCancel);
						_totalPrice -= item.SellGold;
					}
				}

				WeaponManager.Instance.ChangeTypeCompose( item.Idx, eType);
				_selectNum = WeaponManager.Instance.GetSellingWeaponNum();
				_sellPrice.text = ((_totalPrice > 0)? "+":"") + _totalPrice.ToString("#,0");
				_selectNumTxt.text = _selectNum.ToString() + "/" + _sellNumMax.ToString();

				break;
		}
	}


	/// <summary>
	/// Marks the panel as selling before showing either dialog, so double presses are ignored. The
	/// index array is sized from _selectNum and filled from WeaponManager's selling list.
	/// </summary>
	private void EventClickSell()
	{
		if (_bSell)
		{
			return;
		}

		_bSell = true;

		Sound.SE.PlaySE("SE_FIX");

		if (_selectNum == 0)
		{
			ShowMsgNoSelect();
		}
		else
		{
			int idx = 0;
			bool bRare = false;
			WeaponManager.WeaponMember[] sellList = WeaponManager.Instance.GetSellingWeapons();
			long [] sellIdxArray = new long[_selectNum];
			foreach( WeaponManager.WeaponMember weapon in sellList )
			{
				sellIdxArray[idx++] = weapon._weaponInfo.idx;
				// レア判定
				if( bRare == false && weapon._weaponInfo.IsRare() )
				{
					bRare = true;
				}
			}
			ShowMsgSellConfirm(sellIdxArray);
		}
	}


	// 武器が選択されていないのに売却ボタンを押した場合の警告。
	private void ShowMsgNoSelect()
	{
		// Closing the warning clears _bSell so the player can select weapons again.
		InfoWindow.Show( (sel) =>{ _bSell = false; }, PanelCommonDialog.TitleType.None, string.Empty, "売却する武器を選択してください。", "閉じる", string.Empty,
		                true, true, PanelCommonDialog.WindowType.Type04);
	}


	// 売却ボタンを押した場合の売却確認ウインドウ。
	private void ShowMsgSellConfirm(long[] sellIdxArray)
	{
		//メイン画面に遷移する形の為、売却可能人数は決め打ちの数字
		_nullConfirmList.SetActive( true );
		// The confirm panel is created on the first sell and reused after that; it gets the same
		// limit of 10 weapons.
		if (_panelComposeConfirm == null)
		{
			//インスタンス作成と同時に売却ウインドウをインスタンス化する
			GameObject go  = NGUITools.AddChild(_nullConfirmList, (UnityEngine.GameObject)Resources.Load("2D_WC/Prefab/Party/Panel_ComposeConfirm"));
			_panelComposeConfirm = go.GetComponent<PanelComposeConfirm>();
			_panelComposeConfirm.Initialize(gameObject, null, _sellNumMax);
		}
		_panelComposeConfirm.SetSellWeaponInfo(sellIdxArray, _totalPrice);
	}


	/// <summary>
	/// Hands the confirmed indices to the owner; _bSell stays set here, and ResetSell or cancel
	/// clears it.
	/// </summary>
	private void RecvMsgClickConfirmOk(long[] sellIdxArray)
	{
		if (_initDesc != null && _initDesc._setSellArrayCB != null)
		{
			_initDesc._setSellArrayCB(sellIdxArray);
		}
	}


	/// <summary>
	/// Hides the confirm window and allows selection again; the Android back key uses this too
	/// while the window is open.
	/// </summary>
	private void RecvMsgClickConfirmCancel()
	{
		_nullConfirmList.SetActive(false);
		_bSell = false;
	}

	/// <summary>
	/// Passes the current mode's list type so the sort dialog edits that mode's settings.
	/// </summary>
	private void EventClickSort()
	{
		if (_initDesc != null && _initDesc._onClickSortCB != null)
		{
			WeaponManager.ListType type = GetListType(_mode);
			_initDesc._onClickSortCB(type);
		}
	}
	#endregion


	#region 余り物

	#region モーション作りが偉い
	/// <summary>
	/// Slides the list in from x = 1800 to 0 over 0.6 seconds after the given delay.
	/// </summary>
	private void ListSlideIn(float delay)
	{
		if (_twPos != null)
		{
			_twPos.enabled = true;
			_twPos.delay = delay;
			_twPos.duration = 0.6f;
			_twPos.from.x = 1800.0f;
			_twPos.to.x = 0.0f;
			_twPos.ResetToBeginning();
			_twPos.PlayForward();
		}
	}
	#endregion

	private WeaponManager.ListType GetListType(Mode mode)
	{
		switch (mode)
		{
			// Any unlisted mode maps to the plain weapon list.
			default:
			case Mode.List:
				return( WeaponManager.ListType.Weapon_List );
            case Mode.Equip:
				return( WeaponManager.ListType.Weapon_Equip );
            case Mode.Sell:
				return( WeaponManager.ListType.Selling );
		}
	}

	// IDからリストアイテムを探す。ヒットしない場合はNull。
	public WeaponListItem GetWeaponListItem(int id)
	{
		if (_weaponList != null)
		{
			return _weaponList.Find(p => { return p.ID == id; });
		}

		return null;
	}

	/// <summary>
	/// True once the slide-in tween has finished; it returns false when there is no tween.
	/// </summary>
	public bool IsEndFadeIn()
	{
		if( _twPos != null )
		{
			return _twPos.tweenFactor >= 1.0f;
		}
		return false;
	}
	#endregion
}
