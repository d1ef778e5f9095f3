/*
 * Shows the player's revenant cards in a one-row recycled grid and switches it between browsing,
 * reinforce-base picking, potential picking and multi-select selling. The owner calls Initialize
 * with its callbacks, then calls CreateList whenever the mode changes or the list must be rebuilt.
 * CreateList picks the list type, fetches sorted and filtered cards from PartyManager, rebuilds
 * the pooled items when a reset is needed and sets the labels through SetMode. The grid calls
 * OnRefreshCallback to bind pooled items to card rows. The RecvMsg tap handlers either forward to
 * the callbacks or add up sell totals. EventClickSell opens the confirmation panel, and _bSell
 * blocks taps until that flow is cancelled or reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using PartyConst = PartyConstants;

/// <summary>
/// レブナントの一覧管理.
/// </summary>
public class PanelRevenantList : MonoBehaviour
{
	// UI Parts

	public UILabel		_sellPrice;
	public UILabel		_ownedMoney;
	public UILabel		_ownedCardMax;
	public UILabel		_ownedCardNum;
	public UILabel		_sellNumTxt;
	public UILabel		_ownedPtNum;
	public UILabel		_getPtNum;
	public UILabel		_ownedRMNum;
	public UILabel		_getRmNum;
	public UILabel		_titleTxt;
	public UILabel		_campaignRateNum;
	public GameObject	_objSellInfo;
	public GameObject	_objCardInfo;
	public GameObject	_objSellBtn;
	public GameObject	_objSelectInfo;
	public GameObject	_objMenuBg;
	public GameObject	_objNoItemMsg;
	public GameObject	_objCampaign;
	public GameObject	_objMainInfo;
	public GameObject	_nullCoreInfo;
	public GameObject	_nullSortBtn;
	public GameObject	_nullConfirmList;

	public UIEndlessGrid	_grid;
	public UIPanel			_dragPanel;
	public UIScrollView		_scView;
	public TweenPosition	_twPos;

	/// <summary>
	/// Pooled item components, one per grid slot; OnRefreshCallback indexes this list by wrap
	/// index, so its count has to cover every wrap index the grid passes.
	/// </summary>
	private List<CardListItem>				_listItems;
	/// <summary>
	/// Card rows for the current list type, indexed by the grid's real index; null means no list
	/// was returned and brings up the no-item message.
	/// </summary>
	private List<PartyManager.MemberData>	_cardInfoList;

	/// <summary>
	/// Mode shown last; CreateList compares the requested mode against it before SetMode overwrites
	/// it, and uses the result to decide whether to reset the selection.
	/// </summary>
	private SeqParty.SubMode		_seqSubMode;
	private PartyManager.ListType	_listType;

	/// <summary>
	/// Created on first use in potential mode and after that only shown or hidden.
	/// </summary>
	private SimpleOwnedCoreList		_ownedCoreList;

	/// <summary>
	/// Both are built lazily from prefabs the first time they are needed; Initialize sets them to
	/// null, so the next CreateList or sell confirmation builds new ones.
	/// </summary>
	private ButtonSort			_buttonSort;
	private PanelComposeConfirm	_panelComposeConfirm;

	// data

	private UnityEngine.GameObject	_objPrefab;

	/// <summary>
	/// Party index passed to every item Refresh.
	/// </summary>
	private int _curPartyIdx;

	/// <summary>
	/// Sell-mode running state: _selectNum is read back from PartyManager after each tap, while the
	/// three sums rise and fall by each item's own values on select and deselect.
	/// </summary>
	private int	_selectNum;
	private int	_totalPrice;
	private int	_totalRM;
	private int	_totalPT;

	/// <summary>
	/// Set while a sell confirmation or the no-selection dialog is pending; it blocks card taps and
	/// repeat sell clicks.
	/// </summary>
	private bool	_bSell = false;

	/// <summary>
	/// Party manager and callbacks supplied by the owner; every method that reads _partyMgr needs
	/// Initialize to have run first.
	/// </summary>
	public class InitDesc
	{
		public PartyManager	_partyMgr;

		public Action<ArrowParameter>		_setArrowParamCB;		// 矢印位置決定用コールバック
		public Action<long>					_onClickHeroCB;			// レブナント選択時コールバック
		public Action<long>					_onClickPotentialHeroCB;	// [Potential] レブナント選択時コールバック
		public Action<long>					_onLongTouchHeroCB;		// レブナント長押しコールバック
		public Action<PartyManager.ListType>	_onClickSortCB;			// ソートボタンクリックコールバック
		public Action<long[]>				_reqCardSellCB;			// 売却実行コールバック

	};
	private InitDesc	_initDesc = null;

	/// <summary>
	/// Cap on sell selections; once 10 cards are marked, tapping an unmarked card does not select
	/// it, and only deselection works. The same value is passed to the confirmation panel.
	/// </summary>
	const int	_sellNumMax = 10;		// 買い物かご最大数.

	const int	_sellRarityBorder = 3;	// (警告)売却時表示のタイミング(レアリティ)
	const int	_sellLevelBorder  = 2;	// (警告)売却時表示のタイミング(レベル)


	/// <summary>
	/// SetTitleText picks the list, reinforce or sell text by mode.
	/// </summary>
	const string	_titleListStr			= "レブナントを選択すると、詳しい情報を見ることができます";
	const string	_titleReinforceStr	= "成長させるレブナントを選択して下さい";
	const string	_titleEquipStr			= "装備を変更するレブナントを選択して下さい";
	const string	_titleSellStr			= "売却するレブナントを選択して下さい";


	/// <summary>
	/// Sets the grid to one row of 13 slots and creates 13 pooled items before any party manager is
	/// known, so they are initialized with null; CreateList replaces them with items that hold the
	/// manager on a list reset.
	/// </summary>
	void Awake()
	{
		_grid.maxElemVer = 1;
		_grid.maxElemHol = 13;
		_grid.onInitializeItem = OnRefreshCallback;

		// リスト項目生成
		_objPrefab = LoadUtil.ResourcesLoad(PartyConst.kPathCardListItem) as GameObject;

		GameObject obj = null;

		CardListItem	item = null;

		// リストアイテム作成
		_listItems = new List<CardListItem>();
		for(int i = 0; i < _grid.maxElemHol; i++)
		{
			obj = NGUITools.AddChild(_grid.gameObject, _objPrefab);
			// Zero-padded names 00 to 12 keep the slot order under SortAlphabetically, e.g. 09
			// sorts before 10, where plain 9 would sort after 10.
			obj.name = i.ToString("D2");
			item = obj.GetComponent<CardListItem>();
			_listItems.Add(item);
			item.Initialize(null, gameObject, null);
		}

		// 売却実行
		RegisterEventTrigger.SetClick(_objSellBtn, new EventDelegate(EventClickSell));
	}

	/// <summary>
	/// Refresh all data
	/// </summary>
	private void OnRefreshCallback( GameObject go, int wrapIdx, int realIdx )
	{
		// Runs for each slot the endless grid recycles: wrapIdx picks the pooled item and realIdx
		// picks the card row, e.g. wrap slot 7 can show card row 20 after scrolling. It does
		// nothing until CreateList has fetched a list.
		if(_cardInfoList != null)
		{
			CardListItem 	listItem = _listItems[wrapIdx];
			listItem.Refresh(_initDesc._partyMgr, _curPartyIdx, _cardInfoList[realIdx]);
			listItem.SetStoryOpenCondition(CardListType.NormList);

			// Frame size follows the list type, while the display flags below follow the submode.
			switch(_listType) {
				case PartyManager.ListType.Selling: {
					listItem.SetFrameSize(CardListType.SellList);
				}
				break;

				case PartyManager.ListType.Potential_Base: {
					listItem.SetFrameSize(CardListType.PotentialList);
				}
				break;

				default: {
					listItem.SetFrameSize(CardListType.NormList);
				}
				break;
			}

			listItem.EnableCollider(true);
			listItem.DispAbility(true);

			bool	bCardSell, bCardCost, bLock, bCampaign, bPotention;

			// The default branch covers List and any other submode and shows cost and lock, with
			// no multi-select or base pick. Reinforce differs only by allowing base choice.
			// Potential shows only the potential display. Sell swaps cost for sale price and turns
			// on multi-select.
			switch(_seqSubMode)
			{
				default:
				{
					bCardSell		= false;
					bCardCost		= true;
					bLock			= true;
					bCampaign		= false;
					bPotention	= false;

					listItem.SetMultipleChoiceEnable(false);
					listItem.SetBaseChoiceEnable(false);
				}
				break;

				case SeqParty.SubMode.Reinforce:
				{
					bCardSell		= false;
					bCardCost		= true;
					bLock			= true;
					bCampaign		= false;
					bPotention	= false;

					listItem.SetMultipleChoiceEnable(false);
					listItem.SetBaseChoiceEnable(true);
				}
				break;

				case SeqParty.SubMode.Potential:
				{
					bCardSell		= false;
					bCardCost		= false;
					bLock			= false;
					bCampaign		= false;
					bPotention	= true;

					listItem.SetMultipleChoiceEnable(false);
					listItem.SetBaseChoiceEnable(false);
				}
				break;

				case SeqParty.SubMode.Sell:
				{
					bCardSell		= true;
					bCardCost		= false;
					bLock			= true;
					bCampaign		= false;
					bPotention	= false;

					listItem.SetBaseChoiceEnable(false);
					listItem.SetMultipleChoiceEnable(true);
				}
				break;
			}
		
			listItem.DispItemForSale(bCardSell);
			listItem.DispCardCost(bCardCost);
			listItem.DispLockStatus(bLock);
			listItem.DispComposeCampaign(bCampaign);
			listItem.DispPotential(bPotention);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;

		_buttonSort				= null;
		_panelComposeConfirm	= null;
	}


	/// <summary>
	/// リスト生成.
	/// </summary>
	/// <param name="partyIdx">編成中のパーティIndex</param>
	/// <param name="subMode">編成中のモード</param>
	/// <param name="listReset">リストリセット中かどうか</param>
	public void CreateList(int partyIdx, SeqParty.SubMode subMode, bool	listReset)
	{
		TextureManager.UnloadResources(0, true);

		_curPartyIdx = partyIdx;

		// Clears any sell flow left from an earlier display; the confirmation is hidden just
		// below.
		_bSell = false;

		GameObject 	obj = null;
		CardListItem	item = null;

		// 売却最終確認のリセット
		_nullConfirmList.SetActive (false);

		// シーケンス/リストリセットのクリア.
		if(listReset || _seqSubMode != subMode)
		{
			_totalPrice	= 0; 
			_totalRM		= 0; 
			_totalPT		= 0; 
			_selectNum	= 0;

			_initDesc._partyMgr.ResetComposeState();

			listReset = true;
		}


		// リストトップへリセット
		if(_scView != null && listReset)
		{
			// Moving by the negated local position brings the view back to its origin, e.g. a view
			// at (-600,0,0) is moved by (600,0,0).
			Vector3 scroll_val = _scView.transform.localPosition;
			scroll_val *= -1;
			_scView.MoveRelative(scroll_val);
		}

		// Has to come before the fetch below, because the sort index, the filters and the fetch
		// branch all depend on _listType.
		SetListType(subMode);


		// リストアイテム作成
		if(listReset)
		{
			// On a reset the current pool is destroyed and rebuilt with the party manager, again
			// as 13 items named 00 to 12.
			if (_listItems.Count>0) {
				foreach (CardListItem resetItem in _listItems)
				{
					NGUITools.Destroy (resetItem.gameObject);
				}
				_listItems.Clear();
			}

			for(int i = 0; i < _grid.maxElemHol; i++)
			{
				obj = NGUITools.AddChild(_grid.gameObject, _objPrefab);
				obj.name = i.ToString("D2");
				item = obj.GetComponent<CardListItem>();
				_listItems.Add(item);
				item.Initialize(_initDesc._partyMgr, gameObject, null);
			}
		}

		// ソート＆フィルター抽出
		int		sort_index	= PartyManager.GetCardSortIndex(_listType);
		int[]		filters		= PartyManager.GetCardFilterFlag(_listType);

		// Reinforce, equip and potential lists use the compose-base list; the list and sell modes
		// use all cards.
		switch(_listType)
		{
		default:
			_cardInfoList = _initDesc._partyMgr.GetAllCards((PartyManager.SortType)sort_index, filters);
			break;

		case PartyManager.ListType.Compose_Base:
		case PartyManager.ListType.Equip_Base:
		case PartyManager.ListType.Potential_Base:
			_cardInfoList = _initDesc._partyMgr.GetComposeBaseList((PartyManager.SortType)sort_index, filters);
			break;
		}

		// ソート名.
		if(_buttonSort == null)
		{
			obj = NGUITools.AddChild(_nullSortBtn, SingletonMonoBehaviour<ResourceManager>.Instance.Load(PartyConst.kPathButtonSort, false) as GameObject);
			_buttonSort = obj.GetComponent<ButtonSort>();
			_buttonSort.Initialize(gameObject);
		}
		_buttonSort.SetRevenantSortName((PartyManager.SortType)sort_index);


		// リストの最大保持数/現在の保持数.
		int	ownedMax = DataManager.user.player.cardMax;
		int ownedNum = _initDesc._partyMgr.GetTotalCardNum();

		_ownedCardMax.text = ownedMax.ToString();
		_ownedCardNum.text = ownedNum.ToString();
		// The count turns red once it reaches the cap, e.g. 100 of 100.
		_ownedCardNum.color = (ownedNum < ownedMax) ? PartyConst.kColorWhite : PartyConst.kColorRed;



		// Only a null list shows the no-item message; an empty list just gives the grid zero
		// elements.
		if(_cardInfoList == null)
		{
			_objNoItemMsg.SetActive(true);
		}
		else
		{
			_objNoItemMsg.SetActive(false);
		}

		// 画面変更.
		SetMode(subMode);	



		// Set after the fetch, so the grid knows how many real indices OnRefreshCallback may
		// receive.
		_grid.totalElem = (_cardInfoList == null) ? 0 : _cardInfoList.Count;

		// A reset re-sorts the new children and replays the slide-in; otherwise the existing slots
		// are only rebound to the new list.
		if(listReset)
		{
			_grid.SortAlphabetically();
			ListSlideIn(0f);
		}
		else
		{
			_grid.ForceUpdateItems();
		}
		

		_scView.enabled = true;

		// 矢印
		if(_initDesc != null && _initDesc._setArrowParamCB != null)
		{
			// カード数から矢印の位置を設定.
			int		card_width = _grid.totalElem * _grid.itemWidth - 4;		// 4=Spacing.
			// card_width is the card count times the item width, minus the 4-unit trailing
			// spacing, e.g. 20 cards at width 230 give 4596; the remaining arguments are fixed.
			ArrowParameter	arrow = new ArrowParameter(_scView, 0, card_width, 48 , new Vector3(-492f, 250f, 0f), 
													new Vector3(370f, 250f, 0f));
			_initDesc._setArrowParamCB(arrow);
		}

		// Dragging is turned off in the tutorial and is not turned back on here.
		if (SequenceManager.IsTutorial()) {
			_dragPanel.enabled = false;
		}

		// 配置直後に未表示が残ってしまうのを防ぐためのUpdate実行.
		Update();
	}

	/// <summary>
	/// ファースト所持一覧表示.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	private void SetOwendCoreList(bool flag)
	{
		// Showing creates the list under _nullCoreInfo on first use and refreshes it every time;
		// hiding does nothing if the list was never created.
		if(flag)
		{
			if(_ownedCoreList == null)
			{
				_ownedCoreList = SimpleOwnedCoreList.Create(_nullCoreInfo);
			}
			_ownedCoreList.gameObject.SetActive(true);

			_ownedCoreList.Refresh();
		}
		else
		{
			if(_ownedCoreList != null)
			{
				_ownedCoreList.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 一覧の種類を指定する.
	/// </summary>
	private void SetListType(SeqParty.SubMode mode)
	{
		// List gets a wider clip region (width 1074, centred at x 32) than the other three modes
		// (892 at -59); any mode not listed keeps the previous _listType.
		switch(mode){
		case SeqParty.SubMode.List:
				{
					_dragPanel.baseClipRegion = new Vector4(32f, 0, 1074f, 640f);
					_listType = PartyManager.ListType.Revenant_List;
				}
				break;

			case SeqParty.SubMode.Reinforce:
				{
					_dragPanel.baseClipRegion = new Vector4(-59f, 0, 892f, 640f);
					_listType = PartyManager.ListType.Compose_Base;
				}
				break;

			case SeqParty.SubMode.Sell:
				{
					_dragPanel.baseClipRegion = new Vector4(-59f, 0, 892f, 640f);
					_listType = PartyManager.ListType.Selling;
				} 
				break;

			case SeqParty.SubMode.Potential:
				{
					_dragPanel.baseClipRegion = new Vector4(-59f, 0, 892f, 640f);
					_listType = PartyManager.ListType.Potential_Base;
				} 
				break;
		}
	}

	/// <summary>
	/// Records the mode, sets the title and toggles panels. The default branch covers List;
	/// Potential hides the main info and shows the owned cores; Reinforce adds the campaign banner
	/// when one is open; Sell shows the basket counters.
	/// </summary>
	private void SetMode(SeqParty.SubMode subMode)
	{
		_seqSubMode = subMode;

		SetTitleText(_seqSubMode);

		switch(_seqSubMode)
		{

		// リスト閲覧.
		default:
			{
				SetOwendCoreList(false);

				_objMenuBg.SetActive(false);

				_objCardInfo.SetActive(true);
				_objSellBtn.SetActive(false);
				_objSellInfo.SetActive(false);
				_objSelectInfo.SetActive(false);
				_objCampaign.SetActive(false);
				_objMainInfo.SetActive(true);

			}
			break;

			case SeqParty.SubMode.Potential:
			{
				SetOwendCoreList(true);

				_objMenuBg.SetActive(true);

				_objCardInfo.SetActive(true);
				_objSellBtn.SetActive(false);
				_objSellInfo.SetActive(false);
				_objSelectInfo.SetActive(false);
				_objCampaign.SetActive(false);
				_objMainInfo.SetActive(false);

			}
			break;

			// 強化.
			case SeqParty.SubMode.Reinforce:
			{
				SetOwendCoreList(false);

				_objMenuBg.SetActive(true);

				_objCardInfo.SetActive(true);
				_objSellInfo.SetActive(false);
				_objSellBtn.SetActive(false);
				_objSelectInfo.SetActive(false);
				_objMainInfo.SetActive(true);

				// The banner is hidden when no game info is loaded; otherwise the campaign rate
				// from game info is inserted into the text.
				if(DataManager.gameinfo		!= null &&
				   DataManager.gameinfo.IsComposCampaignOpened() == true)
				{
					_objCampaign.SetActive(true);
					_campaignRateNum.text = "[i]獲得経験値" + DataManager.gameinfo.GetCampaignRate().ToString() + "倍！[/i]";
				}
				else
				{
					_objCampaign.SetActive(false);
				}
			}
			break;

			// 売却.
			case SeqParty.SubMode.Sell:
			{
				SetOwendCoreList(false);

				_objMenuBg.SetActive(true);

				_objCardInfo.SetActive(true);
				_objSellInfo.SetActive(true);
				_objSellBtn.SetActive(true);
				_objSelectInfo.SetActive(true);
				_objCampaign.SetActive(false);
				_objMainInfo.SetActive(true);

				// Shows the totals as CreateList left them: zero after a reset, or kept otherwise.
				// The counter reads like 3/10, and owned amounts use group separators, e.g. 12345
				// as 12,345.
				_sellPrice.text    = _totalPrice.ToString();
				_ownedMoney.text   = DataManager.user.player.money.ToString("#,0");

				_sellNumTxt.text   = _selectNum.ToString() + "/" + _sellNumMax.ToString();

				_ownedRMNum.text = DataManager.user.player.GetOwnItem(ItemCode.TOKEN_ITEM).ToString("#,0") + "RM";
				// The gain gets a plus sign only when positive, so zero reads 0RM.
				_getRmNum.text   = (_totalRM > 0 ? "+" : String.Empty) +
					 				_totalRM.ToString() + "RM";
				_ownedPtNum.text = DataManager.user.player.GetOwnItem(ItemCode.GACHA_COIN).ToString("#,0") + "pts";
				_getPtNum.text   = (_totalPT > 0 ? "+" : String.Empty) +
									_totalPT.ToString() + "pts";
	
			}
			break;
		}
	}

	public void SetTitleText(SeqParty.SubMode mode)
	{
		// The default branch covers List; Potential shows no title.
		switch(mode){

		default:
			{
				_titleTxt.text = _titleListStr;
				break;
			}

			case SeqParty.SubMode.Reinforce:
			{
				_titleTxt.text = _titleReinforceStr;
				break;
			}

			case SeqParty.SubMode.Sell:
			{
				_titleTxt.text = _titleSellStr;
				break;
			}
			case SeqParty.SubMode.Potential:
			{
				_titleTxt.text = string.Empty;
				break;
			}
		}
	}

	/// <summary>
	/// 売却関連フラグのリセット.
	/// </summary>
	public void ResetSell()
	{
		// 売却最終確認のリセット
		_nullConfirmList.SetActive (false);

		_bSell = false;
	}



	public bool CheckAndroidBackKey()
	{
		// Returns true only when back was pressed while the sell confirmation is open, after
		// closing it the same way as a cancel; otherwise returns false.
		if(SequenceManager.IsAndroidBack() == false)
		{
			return false;
		}

		if( _nullConfirmList != null && _nullConfirmList.gameObject.activeSelf == true ) {
			RecvMsgClickConfirmCancel();
			return true;
		}

		return false;
	}

	/// <summary>
	/// フレーム毎の実行.
	/// </summary>
	void Update ()
	{
		// Runs for every pooled item, whether or not it is bound to a card; CreateList also calls
		// it once right after binding.
		foreach (CardListItem item in _listItems)
		{
			item.SetCardTex();
			item.UpdateOutside();
		}
	}

	private void RecvMsgLongTouchRevenant(CardListItem item)
	{
		// Long presses are ignored in the tutorial; otherwise the card's hero index is forwarded.
		if(SequenceManager.IsTutorial())
		{
			return;
		}

		if(_initDesc != null && _initDesc._onLongTouchHeroCB != null)
		{
			_initDesc._onLongTouchHeroCB(item.HeroIdx);
		}
}

	/// <summary>
	/// レブナントのボタン入力.
	/// </summary>
	/// <param name="item">選択されたキャラアイテム.</param>
	private void RecvMsgClickRevenant(CardListItem item)
	{
		// Ignored while a sell confirmation or dialog is pending.
		if(_bSell == true)
		{
			return;
		}

		if(_initDesc == null) {
			return;
		}

		// カードボタン.
		switch(_seqSubMode)
		{
			// 通常
			default:
				break;
			
			// 強化
			case SeqParty.SubMode.Reinforce:
			{
				// 指定のレブナントを【強化】とするデータ.
				_initDesc._partyMgr.ChangeTypeCompose(item.GetCardInfo().idx, PartyManager.ComposeType.Base);
				_initDesc._onClickHeroCB(item.HeroIdx);
			}
			break;

			//リスト.
			case SeqParty.SubMode.List:
			{
				_initDesc._onClickHeroCB(item.HeroIdx);
			}
			break;

			//ポテンシャル
			case SeqParty.SubMode.Potential:
			{
				_initDesc._onClickPotentialHeroCB(item.HeroIdx);
			}
			break;

			// 売却
			case SeqParty.SubMode.Sell:
			{
				// Stays None unless this tap selects the card, so deselecting, or tapping an
				// unmarked card at the cap, passes None to ChangeTypeCompose.
				PartyManager.ComposeType	change_type = PartyManager.ComposeType.None;

				// Below the cap a tap toggles the card: selecting adds its price, RM and points,
				// and deselecting subtracts them. E.g. selecting cards worth 100 and 250 and then
				// deselecting the first leaves _totalPrice at 250.
				if(_selectNum < _sellNumMax)
				{
					if(item.SwitchSelected() == true)
					{
						// 選択
						Sound.SE.PlaySE(PartyConst.kSeTouch);
						_totalPrice += item.PriceVal;
						_totalRM    += item.RmVal;
						_totalPT    += item.PtVal;
						change_type = PartyManager.ComposeType.Sell;
					}
					else
					{
						Sound.SE.PlaySE(PartyConst.kSeCancel);
						// 選択解除.
						_totalPrice -= item.PriceVal;
						_totalRM    -= item.RmVal;
						_totalPT    -= item.PtVal;
					}
				}
				// 最大選択数の時は選択解除のみ.
				else if(item.IsSelected == true)
				{
					if(item.SwitchSelected() == false)
					{
						Sound.SE.PlaySE(PartyConst.kSeCancel);
						// 選択解除.
						_totalPrice -= item.PriceVal;
						_totalRM    -= item.RmVal;
						_totalPT	-= item.PtVal;
					}
				}

				// 売却カードデータ.
				_initDesc._partyMgr.ChangeTypeCompose(item.GetCardInfo().idx, change_type);

				// The count is read back from PartyManager rather than counted here, so it matches
				// the marks that GetSellingCards returns later.
				_selectNum = _initDesc._partyMgr.GetComposeTypeNum(PartyManager.ComposeType.Sell);

				// After a tap the labels use group separators and a plus only when positive, e.g.
				// 1500 reads +1,500 and 0 reads 0.
				_getRmNum.text   = (_totalRM > 0 ? "+" : String.Empty);
				_getRmNum.text   += _totalRM.ToString("#,0") + "RM";
				_getPtNum.text   = (_totalPT > 0 ? "+" : String.Empty);
				_getPtNum.text   += _totalPT.ToString("#,0") + "pts";
				_sellPrice.text 	= (_totalPrice > 0 ? "+" : String.Empty);
				_sellPrice.text 	+= _totalPrice.ToString("#,0");
				_sellNumTxt.text = _selectNum.ToString() + "/" + _sellNumMax.ToString();
			}
			break;
		}
	}



	/// <summary>
	/// 売却実行.
	/// </summary>
	private void EventClickSell()
	{
		// _bSell is set before either dialog, so a second click is ignored; the no-selection
		// dialog clears it on close, and the confirmation clears it on cancel.
		if(_bSell == true)
		{
			return;
		}
		_bSell = true;
	
		if(_selectNum == 0)
		{
			// 選択されたレブナントが居ない.
			ShowMsgNoSelect();
		}
		else
		{
			// ダイアログ表示.

			PartyManager.MemberData[]	sell_cards = _initDesc._partyMgr.GetSellingCards();

			// Collects the card idx of each sell-marked card, in PartyManager's order, for the
			// confirmation panel and the sell callback.
			long[]	sell_idx_array = new long[sell_cards.Length];

			int	i = 0;
			foreach(PartyManager.MemberData data in sell_cards)
			{
				sell_idx_array[i++] = data._cardInfo.idx;
			}

			ShowMsgSellConfirm(sell_idx_array);
		}
	}

	/// <summary>
	/// 表示メッセージ「売却レブナントがいない」.
	/// </summary>
	private void ShowMsgNoSelect()
	{
		// The callback clears _bSell whichever button closes the dialog.
		InfoWindow.Show(
			(sel) => { _bSell = false; }, 
			PanelCommonDialog.TitleType.None, 
			string.Empty, 
			"売却するレブナントを選択してください。", 
			"OK", 
			string.Empty,
			true,
			true
		);

	}

	/// <summary>
	/// 売却実行要求.
	/// </summary>
	private void RecvMsgClickConfirmOk(long[] sellIdxArray)
	{
		// Leaves _bSell set and the confirmation shown; they clear only through ResetSell,
		// RecvMsgClickConfirmCancel or CreateList.
		if(_initDesc != null && _initDesc._reqCardSellCB != null)
		{
			_initDesc._reqCardSellCB(sellIdxArray);
		}
	}

	/// <summary>
	/// 売却キャンセル.
	/// </summary>
	private void RecvMsgClickConfirmCancel()
	{
		// 売却最終確認のリセット
		_nullConfirmList.SetActive (false);
		// Selections and totals are kept, so the player can change them and sell again.
		_bSell = false;
	}

	/// <summary>
	/// 表示メッセージ「売却確認」.
	/// </summary>
	private void ShowMsgSellConfirm(long[] sellIdxArray)
	{
		//売却最終確認の表示
		_nullConfirmList.SetActive (true);

		// The panel is created once under _nullConfirmList and reused; each call passes it the
		// current idx list and total price.
		if(_panelComposeConfirm == null)
		{
			GameObject obj = NGUITools.AddChild(_nullConfirmList, Resources.Load ("2D_WC/Prefab/Party/Panel_ComposeConfirm") as GameObject);
			_panelComposeConfirm = obj.GetComponent<PanelComposeConfirm> ();
			_panelComposeConfirm.Initialize(gameObject, _initDesc._partyMgr, _sellNumMax);
		}

		_panelComposeConfirm.SetSellInfo(sellIdxArray, _totalPrice);
	}

	/// <summary>
	/// ソートを開く.
	/// </summary>
	private void EventClickSort()
	{
		// Passes the current list type, which is also the key CreateList uses to read the sort
		// index and filters.
		if(_initDesc != null && _initDesc._onClickSortCB != null)
		{
			_initDesc._onClickSortCB(_listType);
		}
	}

	/// <summary>
	/// リストスライドイン開始.
	/// </summary>
	/// <param name="delay">遅延時間</param>
	private void ListSlideIn(float delay)
	{
		// Slides the list from x 1800 to 0 over 0.6 s after the delay; ResetToBeginning restarts
		// the slide even if an earlier one has finished.
		if(_twPos != null)
		{
			_twPos.enabled = true;
			_twPos.delay    = delay;
			_twPos.duration = 0.6f;
			_twPos.from.x   = PartyConstants.SCROLLVIEW_SLIDE_START_X;
			_twPos.to.x     = 0f;
			_twPos.ResetToBeginning();
			_twPos.PlayForward();
		}
	}

	public bool IsEndFadeIn()
	{
		if(_twPos != null)
		{
			// True once the slide-in tween has reached its end (factor 1); false when no tween is
			// assigned.
			return _twPos.tweenFactor >= 1f;
		}
		return false;
	}

	public CardListItem GetCardListItem(int index)
	{
		// Returns the pooled item at that slot, which follows wrap order rather than card order;
		// returns null when the index is past the pool or the pool is missing.
		if(_listItems != null && 
		   _listItems.Count > index)
		{
			return _listItems[index];
		}
		return null;
	}
}
