/*
 * Drives the shop scene as a two-level state machine: Update advances the main machine, and its
 * Shop, RM and Vip tab states pass each frame on to a sub machine that polls input for that tab.
 * UI callbacks wired in Awake only set click flags and the selected item, and only while
 * _btnEnable is true. States read those flags and clear them through ResetFlg on entry. Server
 * calls (shop check, slot expansion, purchases) turn buttons off, show a progress icon and move to
 * the next state from their callbacks. Owned-count panels are redrawn by Refresh, which touches
 * only the panels that are active.
 */
using UnityEngine;
using System.Collections;

public class SeqShop : MonoBehaviour {

	/// <summary>
	/// Top-level states. Http* states start a server request on entry and leave only from its
	/// callback. Confirm* and Result* states show a dialog on entry and leave from its button
	/// callback, so these register only an enter handler.
	/// </summary>
	private enum eState {
		None = 0,
		HttpCheck,			// 通信確認
		FirstTips,			// 初回ガイド
		Shop,				// ショップTOP
		Billing,			// 購入処理
		ConfirmExtendOwnReve,
		HttpExtendOwnReve,
		ResultExtendOwnReve,
		ConfirmExtendOwnWeapon,
		HttpExtendOwnWeapon,
		ResultExtendOwnWeapon,
		ConfirmBuyGoods,
		HttpBuyGoods,
		StoneShop,			// 石交換
		BuyCheck,			// 購入確認
		RM,
		Vip,
		Exit,
	}

	/// <summary>
	/// Slots added by one revenant or weapon expansion. It is used both in the upper-limit check
	/// and in the before/after counts of the confirmation text.
	/// </summary>
	private readonly int kExpandNum = 5;
	/// <summary>
	/// Static, so the last tab chosen survives this component being destroyed and GetDefaultState
	/// opens it on the next visit. The tab click handlers write it before the tab state changes.
	/// </summary>
	public static ShopTab.TabType			_selectedTabIdx = ShopTab.TabType.Shop;	// 次回このシーケンスに入った時の初期選択値
	[SerializeField] private ShopConfirmExchange	_confrimExchange;
	[SerializeField] private ShopResultExchange		_resultExchange;
	[SerializeField]			private	ShopTab		_shopTab;
	private GameObject _goBuyECubeListParent	= null;
	private GameObject _goItemDetailParent		= null;
	private ShopBannerScrollList	_bannerScrollList	= null;
	private ShopScrollViewRM		_scrollviewRM		= null;
	private ShopScrollViewRM		_scrollviewVip		= null;
	private ShopOwnECube			_ownECube			= null;
	private ShopOwnRevenant			_ownRevenant		= null;
	private ShopOwnRM				_ownRM				= null;
	private ShopOwnVip				_ownVip				= null;
	private ShopItemDetail			_itemDetail			= null;
	private PanelWebDialog			_webDialog			= null;
	/// <summary>
	/// Child sequence for buying E-cubes. It is created once here and re-initialised each time the
	/// Billing state is entered.
	/// </summary>
	private SeqSubBilling			_seqSubBilling		= new SeqSubBilling();

	private bool	_isNeedRefreshShop		= false; //!< チェック内に入って更新取れたらフラグ立てる
	/// <summary>
	/// Like the shop flag, these make the next RM or Vip tab entry push the filtered list into its
	/// scroll view. They are cleared once pushed, so switching tabs back and forth reuses the list
	/// already shown.
	/// </summary>
	private bool	_isNeedRefreshRM		= false;
	private bool	_isNeedRefreshVip		= false;
	private bool	_btnEnable				= false; //!< 通信中にボタン連打しないように制御
	// Flgs
	private bool	_onClickExit			= false;
	private bool	_onClickGetRM			= false;
	private bool	_onClickBuyECube		= false;
	private bool	_onClickExtendRevenant	= false;
	private bool	_onClickExtendWeapon	= false;
	private bool	_onClickGoods			= false;
	private bool	_onClickElem			= false;
	private bool	_onClickInfo			= false;
	private bool	_onClickDetailClose		= false;
	/// <summary>
	/// Item picked by the last goods, list-element or info click. The confirm, detail, web view and
	/// purchase states read it, so it must be set before those states are entered.
	/// </summary>
	private ShopItemDesc				_selectedItemDesc		= null;
	/// <summary>
	/// Banner type of the last info click; list info clicks set it to None. It is passed to the
	/// detail panel together with the item.
	/// </summary>
	private ShopBannerScrollElem.BannerType	_selectedItemBannerType	= ShopBannerScrollElem.BannerType.None;
	// StateMachines
	private StateMachine<eState>		_stateMachine			= null;
	private StateMachine<SubState>		_subStateMachine		= null;
	// RM交換
	private															bool									_onClickTab		= false;
	private															bool									_onClickWebClose= false;
	/// <summary>
	/// Rebuilt from DataManager.shop.list on every RM or Vip tab entry by filtering on payment
	/// type.
	/// </summary>
	private System.Collections.Generic.List<ShopItemDesc>	_cachedRMList		= new System.Collections.Generic.List<ShopItemDesc>();
	private System.Collections.Generic.List<ShopItemDesc>	_cachedVipList		= new System.Collections.Generic.List<ShopItemDesc>();
	/// <summary>
	/// Per-tab states that run inside the Shop, RM or Vip main state. ItemDetail, the two Confirm
	/// states, HttpRM, ResultExchange and WebViewRevenant are overlays that go back to a tab's list
	/// state or leave the shop when done.
	/// </summary>
	private enum SubState {
		None = 0,
		Shop,
		RM,
		Vip,
		ItemDetail,
		ConfirmRM,
		ConfirmVip,
		HttpRM,
		ResultExchange,
		WebViewRevenant
	}


	/// <summary>
	/// Looks up scene objects by fixed names, so each named object must exist when the component
	/// wakes. The revenant and E-cube count panels start visible and the RM and Vip ones hidden,
	/// which decides what the first Refresh fills in. Every click callback registered here only
	/// records flags and the chosen item, gated on _btnEnable.
	/// </summary>
	void Awake()
	{
		// Scrollers
		GameObject go = GameObject.Find("shop");
		_bannerScrollList = go.GetComponent<ShopBannerScrollList>();
		ShopBannerScrollList.InitDesc bannerInitDesc = new ShopBannerScrollList.InitDesc();
		bannerInitDesc._onClickGoodsCallback  = OnClickGoods;
		bannerInitDesc._onClickStaticCallback = OnClickStatic;
		// An info click on a banner stores the banner's own type for the detail panel. The RM and
		// Vip list callbacks below store None instead.
		bannerInitDesc._onClickInfoCallback   = delegate(ShopItemDesc p, ShopBannerScrollElem.BannerType type){
			if(_btnEnable) {
				_selectedItemDesc			= p;
				_selectedItemBannerType	= type;
				_onClickInfo = true;
			}
		};
		_bannerScrollList.Init( bannerInitDesc );

		go = GameObject.Find("PanelOwnRevenant");
		_ownRevenant = go.GetComponent<ShopOwnRevenant>();
		_ownRevenant.cachedGameObject.SetActive(true);
		go = GameObject.Find("PanelOwnRM");
		_ownRM = go.GetComponent<ShopOwnRM>();
		_ownRM.cachedGameObject.SetActive(false);
		go = GameObject.Find("PanelOwnVip");
		_ownVip = go.GetComponent<ShopOwnVip>();
		_ownVip.cachedGameObject.SetActive(false);
		go = GameObject.Find("PanelOwnECube");
		_ownECube = go.GetComponent<ShopOwnECube>();
		_ownECube.cachedGameObject.SetActive(true);

		go = GameObject.Find("rm");
		_scrollviewRM = go.GetComponent<ShopScrollViewRM>();
		ShopScrollViewRM.InitDesc scrollRMInitDesc = new ShopScrollViewRM.InitDesc();
		scrollRMInitDesc._onClickCallback			= (ShopItemDesc p) => { if(_btnEnable) { _selectedItemDesc = p; _onClickElem = true; } };
		scrollRMInitDesc._onClickInfoCallback		= (ShopItemDesc p) => { if(_btnEnable) { _selectedItemDesc = p; _selectedItemBannerType = ShopBannerScrollElem.BannerType.None; _onClickInfo = true; } };
		_scrollviewRM.Init( scrollRMInitDesc );
		go = GameObject.Find("vip");
		_scrollviewVip = go.GetComponent<ShopScrollViewRM>();
		ShopScrollViewRM.InitDesc scrollVipInitDesc = new ShopScrollViewRM.InitDesc();
		scrollVipInitDesc._onClickCallback			= (ShopItemDesc p) => { if(_btnEnable) { _selectedItemDesc = p; _onClickElem = true; } };
		scrollVipInitDesc._onClickInfoCallback		= (ShopItemDesc p) => { if(_btnEnable) { _selectedItemDesc = p; _selectedItemBannerType = ShopBannerScrollElem.BannerType.None; _onClickInfo = true; } };
		_scrollviewVip.Init( scrollVipInitDesc );

		// tab
		GameObject tabRM = GameObject.Find ("tabRM");
		RegisterEventTrigger.SetClick (tabRM, new EventDelegate (new EventDelegate.Callback (OnClickTabRM)));
		GameObject tabShop = GameObject.Find ("tabShop");
		RegisterEventTrigger.SetClick (tabShop, new EventDelegate (new EventDelegate.Callback (OnClickTabShop)));
		GameObject tabVip = GameObject.Find ("tabVip");
		RegisterEventTrigger.SetClick (tabVip, new EventDelegate (new EventDelegate.Callback (OnClickTabVip)));

		// btn
		GameObject btn = GameObject.Find("btnExit");
		RegisterEventTrigger.SetClick(btn, new EventDelegate(new EventDelegate.Callback(OnClickExit)));
		btn = GameObject.Find("btnGetRM");
		RegisterEventTrigger.SetClick(btn, new EventDelegate(new EventDelegate.Callback(OnClickGetRM)));

		// Objs
		_goBuyECubeListParent = GameObject.Find("anchor_buyEcubeList");

		// StateMachine
		_stateMachine = new StateMachine<eState>(eState.None, this.ToString());
		// States are registered with enter, per-frame and exit handlers in that order. Shop,
		// Billing, RM and Vip are the only states with a per-frame handler, so Update does work
		// only in those.
		_stateMachine.Add(eState.None);
		_stateMachine.Add(eState.HttpCheck,					ST_HttpCheck_Enter);
		_stateMachine.Add(eState.FirstTips,					ST_FirstTips_Enter);
		_stateMachine.Add(eState.Shop,						ST_Shop_Enter,					ST_Shop,						ST_Shop_Exit);
		_stateMachine.Add(eState.Billing,					ST_Billing_Enter,				ST_Billing,						ST_Billing_Exit);
		_stateMachine.Add(eState.ConfirmExtendOwnReve,		ST_ConfirmExtendOwnReve_Enter);
		_stateMachine.Add(eState.HttpExtendOwnReve,			ST_HttpExtendOwnReve_Enter);
		_stateMachine.Add(eState.ResultExtendOwnReve,		ST_ResultExtendOwnReve_Enter);
		_stateMachine.Add(eState.ConfirmExtendOwnWeapon,	ST_ConfirmExtendOwnWeapon_Enter);
		_stateMachine.Add(eState.HttpExtendOwnWeapon,		ST_HttpExtendOwnWeapon_Enter);
		_stateMachine.Add(eState.ResultExtendOwnWeapon,		ST_ResultExtendOwnWeapon_Enter);
		_stateMachine.Add(eState.ConfirmBuyGoods,			ST_ConfirmBuyGoods_Enter);
		_stateMachine.Add(eState.HttpBuyGoods,				ST_HttpBuyGoods_Enter);
		_stateMachine.Add(eState.RM,						ST_RM_Enter,					ST_RM,							ST_RM_Exit);
		_stateMachine.Add(eState.Vip,						ST_Vip_Enter,					ST_Vip,							ST_Vip_Exit);
		_stateMachine.Add(eState.Exit,						ST_GotoMap_Enter);

		// SubStateMachines
		_subStateMachine = new StateMachine<SubState>(SubState.None, this.ToString());
		// ItemDetail, ConfirmRM, ConfirmVip and WebViewRevenant have exit handlers that hide or
		// destroy their panel when the sub machine leaves them.
		_subStateMachine.Add(SubState.None);
		_subStateMachine.Add(SubState.Shop,			SubST_Shop_Enter,			SubST_Shop);
		_subStateMachine.Add(SubState.RM,			SubST_RM_Enter,				SubST_RM);
		_subStateMachine.Add(SubState.Vip,			SubST_Vip_Enter,			SubST_Vip);
		_subStateMachine.Add(SubState.ItemDetail,	SubST_ItemDetail_Enter,		SubST_ItemDetail,		SubST_ItemDetail_Exit);
		_subStateMachine.Add(SubState.ConfirmRM,	SubST_ConfirmRM_Enter,		SubST_ConfirmRM,		SubST_ConfirmRM_Exit);
		_subStateMachine.Add(SubState.ConfirmVip,	SubST_ConfirmVip_Enter,		SubST_ConfirmVip,		SubST_ConfirmVip_Exit);
		_subStateMachine.Add(SubState.HttpRM,		SubST_HttpRM_Enter);
		_subStateMachine.Add(SubState.ResultExchange,	SubST_ResultExchange_Enter,	SubST_ResultExchange);
		_subStateMachine.Add(SubState.WebViewRevenant,	SubST_WebViewRevenant_Enter, SubST_WebViewRevenant, SubST_WebViewRevenant_Exit);
	}
	/// <summary>
	/// Hides the exchange panels and both list views and fills the count panels that start visible.
	/// It then marks all three lists stale so each tab rebuilds on first entry, and starts with the
	/// server shop check. Awake must already have created the state machines.
	/// </summary>
	void Start()
	{
		// 最初は非表示
		_confrimExchange.cachedGameObject.SetActive(false);
		_resultExchange.cachedGameObject.SetActive(false);
		_scrollviewRM.cachedGameObject.SetActive(false);
		_scrollviewVip.cachedGameObject.SetActive(false);

		Refresh();
		_isNeedRefreshRM = true;
		_isNeedRefreshVip = true;
		_isNeedRefreshShop = true;
		_stateMachine.SetNextState(eState.HttpCheck);

		Sound.BGM.Play("BGM_QUIZ", 0f);
		Sound.Voice.LoadVoice(100);
		// The voice waits for asset bundles in a coroutine, so Start returns at once.
		StartCoroutine(PlayShimatoraVoice(SoundConstants.ShimatoraVoice.menu4));
	}
	/// <summary>
	/// Polls the asset bundle manager once per frame until it reports loading finished, then plays
	/// the given voice. Even when loading is already finished, it waits one frame.
	/// </summary>
	IEnumerator PlayShimatoraVoice(SoundConstants.ShimatoraVoice voice)
	{
		AssetBundleManager bundleManager = AssetBundleManager.Instance;
		bool loading = true;
		while(loading)
		{
			loading = !bundleManager.IsLoadFinish();
			yield return null;
		}
		Sound.Voice.PlayVoice(voice);
	}
	/// <summary>
	/// Only the main machine is updated here; the sub machine advances solely through ST_Shop,
	/// ST_RM and ST_Vip.
	/// </summary>
	void Update()
	{
		_stateMachine.Update();
	}

	/// <summary>
	/// Runs on every state entry, so a click made in one state cannot trigger an action in the
	/// next.
	/// </summary>
	private void ResetFlg()
	{
		_onClickExit			= false;
		_onClickBuyECube		= false;
		_onClickExtendRevenant	= false;
		_onClickExtendWeapon	= false;
		_onClickGoods			= false;
		_onClickElem			= false;
		_onClickInfo			= false;
		_onClickTab				= false;
		_onClickWebClose		= false;
		_onClickDetailClose		= false;
	}
	/// <summary>
	/// Maps the remembered tab to its main state; any value outside the three tabs falls back to
	/// Shop.
	/// </summary>
	private eState GetDefaultState()
	{
		switch (_selectedTabIdx) {
		case ShopTab.TabType.Shop:	return eState.Shop;
		case ShopTab.TabType.RM:	return eState.RM;
		case ShopTab.TabType.Vip:	return eState.Vip;
		}
		return eState.Shop;
	}

	// 通信チェック
	private void ST_HttpCheck_Enter()
	{
		// Asks the server to check shop items with input blocked. NOT_MODIFIED counts as success
		// just like OK: both mark the shop and RM lists stale, set whether the E-cube banner can
		// be bought, and go to the first-time guide or straight to the remembered tab. Any other
		// result shows an error whose OK leads to the Exit state.
		ResetFlg();

		// 処理中に操作をさせない
		_btnEnable = false;

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.checkShopItem(
		(DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			// Unity's overloaded null check is true once this component has been destroyed, for
			// example after the scene changed while the request was in flight, so the callback
			// stops before touching fields.
			if(this == null) {
				return;
			}
			// 正常？
			if(res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
				_isNeedRefreshShop = true;
				_isNeedRefreshRM = true;

				// Eキューブ購入が有効
				if (DataManager.gameinfo.settings.purchase == false) {
					// Buying E-cubes is enabled only when the game settings allow purchases and
					// the shop data carries a purchase entry. If either check fails, it is
					// disabled.
					_bannerScrollList.EnableBuyECube(false);
				} else {
					// Android -> purchaseの設定によって変動
					if (DataManager.shop.purchase == null) {
						_bannerScrollList.EnableBuyECube(false);
					} else {
						_bannerScrollList.EnableBuyECube(true);
					}
				}

				// 初回ガイド
				if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SHOP_GUIDE)) {
					_stateMachine.SetNextState(eState.FirstTips);
				}
				else {
					_stateMachine.SetNextState(GetDefaultState());
				}
			}
			else {
				// A failed check ends the shop: the error's OK goes to Exit, whose enter handler
				// only resets flags.
				SystemWindow.SetErrorWindow(delegate
												{
													_stateMachine.SetNextState(eState.Exit);
												},
											Message.Get(Message.Error.ShopCheckFail), Message.Get(Message.GameInfo.OK), null);
			}
		});
	}
	// 何も購入できないとき用
	private void SetDebugRMItem()
	{
	}

	// 初回ガイド
	private void ST_FirstTips_Enter()
	{
		// Shows the guide under the anchor object. Dismissing it enters the remembered tab, unless
		// the component is gone by then.
		ResetFlg();

		GameObject go_firstTipsAnchor = GameObject.Find("anchor_firstTips");
		FirstDesc.ShowFirstDesc(
		delegate {
			if(this == null) {
				return;
			}
			_stateMachine.SetNextState(GetDefaultState());
		},eFirstDescID.SHOP_GUIDE, go_firstTipsAnchor, true);
	}

	// ここから各SubStateをTabの数だけ作成していく
	private void ST_Shop_Enter()
	{
		// Shows the E-cube count and banner list and hides the RM and Vip counts. The banner list
		// is rebuilt only when it is stale and shop data exists. With no shop data the flag stays
		// set, so a later entry retries. The sub machine is then put straight into its Shop list
		// state.
		ResetFlg();
		_btnEnable = true;

		daShopItem shop = DataManager.shop;

		_ownRM.cachedGameObject.SetActive(false);
		_ownVip.cachedGameObject.SetActive(false);
		_ownECube.cachedGameObject.SetActive(true);
		
		_bannerScrollList.cachedGameObject.SetActive(true);

		if(shop != null) {
			if(_isNeedRefreshShop) {
				_isNeedRefreshShop = false;
				_bannerScrollList.Refersh( shop.list );
			}
			_bannerScrollList.ResetGuideArrow();
		}

		_subStateMachine.SetNextStateImmediate(SubState.Shop);
	}
	private void ST_Shop()
	{
		_subStateMachine.Update();
	}
	private void ST_Shop_Exit()
	{
		// Drops the sub machine to None, so the next tab state starts it from its own list state.
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}
		private void SubST_Shop_Enter()
		{
			ResetFlg();
			_btnEnable = true;
		}
		private void SubST_Shop()
		{
			// Checks run in priority order and each one returns after a single action: back key,
			// tab switch, exit, get-RM, then the banner actions and info. A back press only sets
			// flags, and a later frame acts on them.
			if( CheckAndroidBackKey() ) {
				return;
			}

			if( ProcTab(ShopTab.TabType.Shop) ) {
				// The banner list is hidden here rather than in ST_Shop_Exit. It therefore stays
				// visible during Billing and the expand or buy dialogs, which also leave the Shop
				// state.
				_bannerScrollList.cachedGameObject.SetActive(false);
				return;
			}

			// 終了ボタン
			if(_onClickExit) {
				// The scene change is requested first; the Exit state then stops any further shop
				// input handling.
				SequenceManager.ChangeSequence("Map");
				_bannerScrollList.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}
			// RM入手ボタン
			if(_onClickGetRM) {
				// The Party sequence's static mode is set to sell-only before the sequence change
				// is requested.
				SeqParty._mode = SeqParty.Mode.SellOnly;
				SequenceManager.ChangeSequence("Party");
				_bannerScrollList.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}
			// Eキューブ購入
			if(_onClickBuyECube) {
				_stateMachine.SetNextStateImmediate(eState.Billing);
				return;
			}
			// 所持レブナント拡張
			if(_onClickExtendRevenant) {
				_stateMachine.SetNextStateImmediate(eState.ConfirmExtendOwnReve);
				return;
			}
			// 所持武器拡張
			if(_onClickExtendWeapon) {
				_stateMachine.SetNextStateImmediate(eState.ConfirmExtendOwnWeapon);
				return;
			}
			// RM商品購入
			if(_onClickGoods) {
				_stateMachine.SetNextStateImmediate(eState.ConfirmBuyGoods);
				return;
			}
			// 商品詳細
			if(_onClickInfo) {
				_subStateMachine.SetNextStateImmediate(SubState.ItemDetail);
				return;
			}
		}

	// StateMachine遷移を伴わないタブ切り替え
	private bool ProcTab(ShopTab.TabType ignoreTab)
	{
		// The tab handlers have already written _selectedTabIdx, so this only switches the main
		// state to match. ignoreTab is the caller's own tab, and a flag pointing at it returns
		// false. Example: in RM, tapping Vip sets the index to Vip; ProcTab(RM) enters Vip and
		// returns true, and the caller hides its list view.
		if(_onClickTab) {
			if(_selectedTabIdx == ShopTab.TabType.Shop && ignoreTab != ShopTab.TabType.Shop) {
				_stateMachine.SetNextStateImmediate(eState.Shop);
				return true;
			}
			else if(_selectedTabIdx == ShopTab.TabType.RM && ignoreTab != ShopTab.TabType.RM) {
				_stateMachine.SetNextStateImmediate(eState.RM);
				return true;
			}
			else if(_selectedTabIdx == ShopTab.TabType.Vip && ignoreTab != ShopTab.TabType.Vip) {
				_stateMachine.SetNextStateImmediate(eState.Vip);
				return true;
			}
		}
		return false;
	}

	// 課金への遷移
	private void ST_Billing_Enter()
	{
		// Re-initialises the billing child under the E-cube list anchor with a depth offset of 10,
		// then brings it in.
		ResetFlg();

		_btnEnable = true;
		SeqSubBilling.InitDesc initDesc = new SeqSubBilling.InitDesc();
		initDesc._depthOffset = 10;
		initDesc._goNull = _goBuyECubeListParent;
		_seqSubBilling.Init(initDesc);
		_seqSubBilling.Bringin();
	}
	private void ST_Billing_Exit()
	{
	}
	private void ST_Billing()
	{
		// 子の更新
		_seqSubBilling.UpdateOutside();
		// The child's per-frame update runs before its back-key check and end check. When the back
		// key is consumed in a frame, the end check waits until the next frame.
		if(_seqSubBilling.CheckAndroidBackKey()) {
			return;
		}

		if(_seqSubBilling.IsEnd()) {
			// The E-cube count panel is still active here, so Refresh redraws it before the Shop
			// tab is re-entered.
			Refresh();
			_stateMachine.SetNextStateImmediate(eState.Shop);
			return;
		}
	}


	// ーーー拡張レブナント
	private void ST_ConfirmExtendOwnReve_Enter()
	{
		// Shows a warning when one expansion would pass the configured card limit or the player
		// has fewer than 10 E-cubes; otherwise asks for confirmation. Example with a limit of 100:
		// cardMax 96 gives 101 > 100, so a warning; cardMax 95 gives exactly 100 and is allowed.
		// Both warnings return to Shop.
		ResetFlg();

		PlayerInfo playerInfo = DataManager.user.player;
		int cardMax = playerInfo.cardMax;
		daConfig config = DataManager.config;

		if(cardMax + kExpandNum > config.card_limit) {
			// 警告
			ProcWarning(Message.GameInfo.ShopWarningLimitOwnReve, eState.Shop);
		}
		else if(playerInfo.ECubeTotal < 10) {
			// 警告
			ProcWarning(Message.GameInfo.ShopWarningLackofECubeReve, eState.Shop);
		}
		else {
			ProcConfirmExtendOwnReve();
		}
	}
	/// <summary>
	/// One-button notice. However it is closed, the given state is entered next.
	/// </summary>
	private void ProcWarning(Message.GameInfo msgCode, eState nextState)
	{
		//--------------------------
		// icon_warning1 text yes(ok)_button_b_1
		//--------------------------
		InfoWindow.Show(delegate(bool selYes){
			_stateMachine.SetNextState(nextState);
		}, PanelCommonDialog.TitleType.None, null, Message.Get(msgCode), Message.Get(Message.GameInfo.OK), null, true,
			true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}
	/// <summary>
	/// Error-dialog counterpart of ProcWarning: its OK enters the given state.
	/// </summary>
	private void ProcError(Message.Error errCode, eState nextState)
	{
		SystemWindow.SetErrorWindow(delegate{
					_stateMachine.SetNextState(nextState);
				},
			Message.Get(errCode), Message.Get(Message.GameInfo.OK), null);
	}
	private void ProcConfirmExtendOwnReve()
	{
		PlayerInfo playerInfo = DataManager.user.player;
		int cardMax = playerInfo.cardMax;
		int cardMaxNew = cardMax + kExpandNum;

		// The text shows the current and new slot counts and a cost of 10 E-cubes, the same amount
		// checked before. Yes starts the request; No returns to Shop.
		string message = string.Format("{2}を{3}個消費して、\r\nレブナント所持枠を拡張します。\r\n\r\n{0}枠→{1}枠\r\n\r\nよろしいですか？\r\n",
			cardMax, cardMaxNew, "Eキューブ", 10 );
		InfoWindow.Show(delegate(bool sel) {
			if(sel) {
				// 拡張
				_stateMachine.SetNextState(eState.HttpExtendOwnReve);
			}
			else {
				_stateMachine.SetNextState(eState.Shop);
			}
		}, PanelCommonDialog.TitleType.None, null, message, "はい", "いいえ", true, true,
			PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	// ーーー拡張レブナント通信
	private void ST_HttpExtendOwnReve_Enter()
	{
		ResetFlg();
		SendCardExtend();
	}
	private void SendCardExtend()
	{
		// Buttons stay off until a later list state turns them on again. On OK, the count panels
		// are refreshed and the result dialog follows.
		_btnEnable = false;

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.extendCardBox(
		(DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if(this == null) {
				return;
			}
			if (res == DP_RESULT.OK) {
				StartCoroutine(PlayShimatoraVoice(SoundConstants.ShimatoraVoice.menu5));
				// 成功
				Refresh();
				_stateMachine.SetNextState(eState.ResultExtendOwnReve);
			}
		});
	}

	// ーーー拡張レブナント結果遷移
	private void ST_ResultExtendOwnReve_Enter()
	{
		ResetFlg();

		// Reads cardMax again, so the dialog shows the count held after the request. OK returns to
		// Shop.
		PlayerInfo playerInfo = DataManager.user.player;
		int cardMax = playerInfo.cardMax;
		string message = string.Format("レブナント所持枠を\r\n{0} 枠に拡張しました。", cardMax);
		InfoWindow.Show(delegate(bool sel){
			_stateMachine.SetNextState(eState.Shop);
		}, PanelCommonDialog.TitleType.None, null, message, "OK", null, true, true,
			PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}
	// ーーー武器拡張メッセージ表示
	private void ST_ConfirmExtendOwnWeapon_Enter()
	{
		ResetFlg();

		// Same checks as the revenant expansion, but against weaponMax and the configured weapon
		// limit.
		PlayerInfo playerInfo = DataManager.user.player;
		int weaponMax = playerInfo.weaponMax;
		daConfig config = DataManager.config;

		if(weaponMax + kExpandNum > config.weapon_limit) {
			// 警告
			ProcWarning(Message.GameInfo.ShopWarningLimitOwnWeapon, eState.Shop);
		}
		else if(playerInfo.ECubeTotal < 10) {
			// 警告
			ProcWarning(Message.GameInfo.ShopWarningLackofECubeWeapon, eState.Shop);
		}
		else {
			ProcConfirmExtendOwnWeapon();
		}
	}
	private void ProcConfirmExtendOwnWeapon()
	{
		PlayerInfo playerInfo = DataManager.user.player;
		int weaponMax = playerInfo.weaponMax;
		int weaponMaxNew = weaponMax + kExpandNum;

		// Same layout as the revenant text: current and new weapon slots and the 10 E-cube cost.
		// Yes starts the request; No returns to Shop.
		string message = string.Format("{2}を{3}個消費して、\r\n武器所持枠を拡張します。\r\n\r\n{0}枠→{1}枠\r\n\r\nよろしいですか？\r\n",
			weaponMax, weaponMaxNew, "Eキューブ", 10);
		InfoWindow.Show(delegate(bool sel) {
			if(sel) {
				// 拡張
				_stateMachine.SetNextState(eState.HttpExtendOwnWeapon);
			}
			else {
				_stateMachine.SetNextState(eState.Shop);
			}
		}, PanelCommonDialog.TitleType.None, null, message, "はい", "いいえ", true, true,
			PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	// ーーー拡張武器 通信
	private void ST_HttpExtendOwnWeapon_Enter()
	{
		ResetFlg();
		SendWeaponExtend();
	}
	private void SendWeaponExtend()
	{
		// Weapon counterpart of SendCardExtend: on OK, it refreshes the counts and shows the
		// weapon result dialog.
		_btnEnable = false;

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.extendWeaponBox(
		(DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if(this == null) {
				return;
			}
			if (res == DP_RESULT.OK) {
				StartCoroutine(PlayShimatoraVoice(SoundConstants.ShimatoraVoice.menu5));
				// 成功
				Refresh();
				_stateMachine.SetNextState(eState.ResultExtendOwnWeapon);
			}
		});
	}
	// ーーー拡張武器結果遷移
	private void ST_ResultExtendOwnWeapon_Enter()
	{
		ResetFlg();

		// Reads weaponMax after the request, so the dialog shows the new count. OK returns to
		// Shop.
		PlayerInfo playerInfo = DataManager.user.player;
		int weaponMax = playerInfo.weaponMax;
		string message = string.Format("武器所持枠を\r\n{0} 枠に拡張しました。", weaponMax);
		InfoWindow.Show(delegate(bool sel){
			_stateMachine.SetNextState(eState.Shop);
		}, PanelCommonDialog.TitleType.None, null, message, "OK", null, true, true,
			PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	// ーーー商品購入のメッセージ表示
	private void ST_ConfirmBuyGoods_Enter()
	{
		ResetFlg();
		PlayerInfo playerInfo = DataManager.user.player;
		// Uses the item stored by the last goods click and compares its price with total E-cubes.
		// Example: price 30 with 25 owned gives a warning; with 30 owned, the purchase goes ahead.
		int price = _selectedItemDesc.price;

		if(playerInfo.ECubeTotal < price) {
			// 警告
			ProcWarning(Message.GameInfo.ShopWarningLackofECubeGoods, eState.Shop);
		}
		else {
			ProcConfirmBuyGoods();
		}
	}
	private void ProcConfirmBuyGoods()
	{
		int price = _selectedItemDesc.price;
		string title = _selectedItemDesc.title;

		// Format slots: {0} is the price, {1} the item title and {2} the currency name.
		string message = string.Format("{2}を{0}個消費して、\r\n{1}を購入しますか？\r\n",
			price, title, "Eキューブ");
		InfoWindow.Show(delegate(bool sel) {
			if(sel) {
				// 購入
				_stateMachine.SetNextState(eState.HttpBuyGoods);
			}
			else {
				_stateMachine.SetNextState(eState.Shop);
			}
		}, PanelCommonDialog.TitleType.None, null, message, "はい", "いいえ", true, true,
			PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	// ーーー商品購入 通信
	private void ST_HttpBuyGoods_Enter()
	{
		ResetFlg();

		int itemID = _selectedItemDesc.goods_id;
		// Buys one unit of the selected goods id.
		SendBuyGoods(itemID, 1);
	}
	private void SendBuyGoods(int itemID, int num)
	{
		// 処理中に操作をさせない
		_btnEnable = false;

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.purchaseShopItem(
		(DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if(this == null) {
				return;
			}
			// On OK, the counts are refreshed and the Shop tab is re-entered.
			if (res == DP_RESULT.OK) {
				StartCoroutine(PlayShimatoraVoice(SoundConstants.ShimatoraVoice.menu5));
				// 購入成功
				Refresh();
				_stateMachine.SetNextState(eState.Shop);
			}
		}, itemID, num);
	}

	private void ST_RM_Enter()
	{
		// The RM count panel is made active before Refresh, so it receives the current token
		// count. The cached list is rebuilt from every RM-paid shop item on each entry, but the
		// scroll view gets it only when it is marked stale.
		ResetFlg();

		_btnEnable = true;
		daShopItem shop = DataManager.shop;

		_ownECube.cachedGameObject.SetActive(false);
		_ownRM.cachedGameObject.SetActive(true);
		_ownVip.cachedGameObject.SetActive(false);

		Refresh();

		_scrollviewRM.cachedGameObject.SetActive(true);
		_cachedRMList.Clear();
		if(shop.list != null) {
			// Array.FindAll returns a new array of the matches, which is empty when nothing
			// matches.
			_cachedRMList.AddRange( System.Array.FindAll( shop.list, delegate(ShopItemDesc item){
				return item.payment_type == PaymentType.RM;
			}) );
		}

		if(_isNeedRefreshRM) {
			_isNeedRefreshRM = false;
			_scrollviewRM.Refresh( _cachedRMList );
		}
		_scrollviewRM.ResetGuideArrow();

		_subStateMachine.SetNextStateImmediate(SubState.RM);
	}
	private void ST_RM()
	{
		_subStateMachine.Update();
	}
	private void ST_RM_Exit()
	{
		// Hides the RM count here. The list view is hidden by whichever sub-state branch leaves
		// the tab.
		_ownRM.cachedGameObject.SetActive(false);
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}
		private void SubST_RM_Enter()
		{
			ResetFlg();

			_btnEnable = true;
		}
		private void SubST_RM()
		{
			// Same priority order as the Shop list. Element clicks open the exchange confirmation
			// and info clicks open the detail panel.
			if( CheckAndroidBackKey() ) {
				return;
			}

			if( ProcTab(ShopTab.TabType.RM) ) {
				_scrollviewRM.cachedGameObject.SetActive(false);
				return;
			}


			// 終了ボタン
			if(_onClickExit) {
				SequenceManager.ChangeSequence("Map");
				_scrollviewRM.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}

			// RM入手ボタン
			if(_onClickGetRM) {
				SeqParty._mode = SeqParty.Mode.SellOnly;
				SequenceManager.ChangeSequence("Party");
				_scrollviewRM.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}

			// アイテム
			if(_onClickElem) {
				_subStateMachine.SetNextStateImmediate(SubState.ConfirmRM);
				return;
			}
			// 商品詳細
			if(_onClickInfo) {
				_subStateMachine.SetNextStateImmediate(SubState.ItemDetail);
				return;
			}
		}
			


	private void ST_Vip_Enter()
	{
		// Mirror of ST_RM_Enter for Vip-paid items and the VIP point count.
		ResetFlg();

		_btnEnable = true;
		daShopItem shop = DataManager.shop;

		_ownECube.cachedGameObject.SetActive(false);
		_ownRM.cachedGameObject.SetActive(false);
		_ownVip.cachedGameObject.SetActive(true);

		Refresh();

		_scrollviewVip.cachedGameObject.SetActive(true);
		_cachedVipList.Clear();
		if(shop.list != null) {
			_cachedVipList.AddRange( System.Array.FindAll( shop.list, delegate(ShopItemDesc item){
				return item.payment_type == PaymentType.Vip;
			}) );
		}

		if(_isNeedRefreshVip) {
			_isNeedRefreshVip = false;
			_scrollviewVip.Refresh( _cachedVipList );
		}
		_scrollviewVip.ResetGuideArrow();

		_subStateMachine.SetNextStateImmediate(SubState.Vip);
	}
	private void ST_Vip()
	{
		_subStateMachine.Update();
	}
	private void ST_Vip_Exit()
	{
		_ownVip.cachedGameObject.SetActive(false);
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}
		private void SubST_Vip_Enter()
		{
			ResetFlg();

			_btnEnable = true;
		}
		private void SubST_Vip()
		{
			if( CheckAndroidBackKey() ) {
				return;
			}

			if( ProcTab(ShopTab.TabType.Vip) ) {
				_scrollviewVip.cachedGameObject.SetActive(false);
				return;
			}


			// 終了ボタン
			if(_onClickExit) {
				SequenceManager.ChangeSequence("Map");
				_scrollviewVip.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}

			// RM入手ボタン
			if(_onClickGetRM) {
				SeqParty._mode = SeqParty.Mode.SellOnly;
				SequenceManager.ChangeSequence("Party");
				_scrollviewVip.cachedGameObject.SetActive(false);
				_stateMachine.SetNextStateImmediate(eState.Exit);
				return;
			}

			// アイテム
			if(_onClickElem) {
				_subStateMachine.SetNextStateImmediate(SubState.ConfirmVip);
				return;
			}
			// 商品詳細
			if(_onClickInfo) {
				// An info click in the Vip list opens a web page instead of the detail panel.
				_subStateMachine.SetNextStateImmediate(SubState.WebViewRevenant);
				return;
			}
		}

	private void SubST_WebViewRevenant_Enter()
	{
		// Creates the web dialog from a prefab path. The URL is the revenant-info base plus the id
		// of the selected item's first entry, so item_list must not be empty. Closing it only sets
		// a flag, which SubST_WebViewRevenant polls.
		ResetFlg();

		_webDialog				= WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title		= "INFORMATION";
		_webDialog._url			= DataManager.accessor.getWebURL(WebConstants.URL.RevenantInfo) + _selectedItemDesc.item_list[0].id;
		_webDialog._doneCallback = delegate() { _onClickWebClose = true; };
		_webDialog.CreateAndBringin();
	}
	private void SubST_WebViewRevenant() {
		// 子の更新
		_webDialog.UpdateOutside();
		if(_onClickWebClose) {
			_subStateMachine.SetNextStateImmediate(SubState.Vip);
			return;
		}
	}
	private void SubST_WebViewRevenant_Exit() {
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}
	private void SubST_ItemDetail_Enter()
	{
		// The parent object and detail panel are found or created on first use and then reused.
		// Each entry shows the panel and refills it with the selected item and banner type.
		ResetFlg();

		if(_goItemDetailParent == null) {
			_goItemDetailParent = GameObject.Find("PanelItemDetail");
		}

		if(_itemDetail == null) {
			_itemDetail = ShopItemDetail.Create(_goItemDetailParent);
			ShopItemDetail.InitDesc initDesc = new ShopItemDetail.InitDesc();
			initDesc._onCloseCallback = delegate(){ _onClickDetailClose = true; };
			_itemDetail.Init( initDesc );
		}
		_itemDetail.SetActiveImpl(true);

		_itemDetail.Refresh( _selectedItemDesc, _selectedItemBannerType );
	}
	private void SubST_ItemDetail()
	{
		// A back press also sets the close flag. Closing re-enters the list state that matches the
		// current main state. That list state's enter calls ResetFlg, which clears the exit flag
		// the back press also set, so back only closes the detail.
		if( CheckAndroidBackKey() ) {
			return;
		}

		if(_onClickDetailClose) {
			switch(_stateMachine.CurrentState) {
			case eState.Shop:	_subStateMachine.SetNextStateImmediate(SubState.Shop); break;
			case eState.RM:		_subStateMachine.SetNextStateImmediate(SubState.RM); break;
			case eState.Vip:	_subStateMachine.SetNextStateImmediate(SubState.Vip); break;
			}
		}

	}
	private void SubST_ItemDetail_Exit() {
		_itemDetail.SetActiveImpl(false);
	}

	private void SubST_ConfirmRM_Enter()
	{
		ResetFlg();

		// The shared exchange panel is shown and filled with the selected item. Yes leads to the
		// purchase request; anything else goes back to the RM list.
		_confrimExchange.cachedGameObject.SetActive(true);
		_confrimExchange.Refresh( _selectedItemDesc );
		_confrimExchange.Bringin();
	}
	private void SubST_ConfirmRM()
	{
		if(_confrimExchange.IsEnd()) {
			if(_confrimExchange.IsYes()) {
				_subStateMachine.SetNextStateImmediate(SubState.HttpRM);
			}
			else {
				_subStateMachine.SetNextStateImmediate(SubState.RM);
			}
			return;
		}
	}
	private void SubST_ConfirmRM_Exit()
	{
		_confrimExchange.cachedGameObject.SetActive(false);
	}

	private void SubST_ConfirmVip_Enter()
	{
		ResetFlg();

		// Same panel as ConfirmRM; only the list returned to on a No differs.
		_confrimExchange.cachedGameObject.SetActive(true);
		_confrimExchange.Refresh( _selectedItemDesc );
		_confrimExchange.Bringin();
	}
	private void SubST_ConfirmVip()
	{
		if(_confrimExchange.IsEnd()) {
			if(_confrimExchange.IsYes()) {
				_subStateMachine.SetNextStateImmediate(SubState.HttpRM);
			}
			else {
				_subStateMachine.SetNextStateImmediate(SubState.Vip);
			}
			return;
		}
	}
	private void SubST_ConfirmVip_Exit()
	{
		_confrimExchange.cachedGameObject.SetActive(false);
	}

	private void SubST_HttpRM_Enter()
	{
		// Sends a purchase request for one unit of the selected goods id, with input blocked. The
		// counts are refreshed whatever the result.
		ResetFlg();

		// 処理中に操作をさせない
		_btnEnable = false;

		// 指定されている期間外は購入出来ないので、サーバーに期間外の購入依頼をすると
		// 最新のマスタ情報を持ってきてもらい、購入期間外等のエラーとする
		// クライアントでは、最新マスタ情報はこのパターン以外ではフェッチしていないので
		// 詳細情報を参照するとマスタ情報が古いままになっている場合がある
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.purchaseShopItem(
		(DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if(this == null) {
				return;
			}
			Refresh();
			if(res == DP_RESULT.OK) {
				StartCoroutine(PlayShimatoraVoice(SoundConstants.ShimatoraVoice.menu5));
				// Limited items count the purchase locally and mark both lists stale, so the next
				// RM or Vip entry pushes the updated item to the view.
				if(_selectedItemDesc.IsLimitedProduct()) {
					_isNeedRefreshRM = true;
					_isNeedRefreshVip = true;
					_selectedItemDesc.bought++;
				}
				if(_selectedItemDesc.new_flag) {
					_selectedItemDesc.new_flag = false;
				}

				ItemDetail itemDetail = _selectedItemDesc.item_list[0];
				// カードなら報酬シーンに
				if(_selectedItemDesc.item_list[0].type == TreasureKind.card) {
					SeqReward.ClearNewCardList();
					CardInfo card = null;
					int numCard = DataManager.user.player.NumCard(itemDetail.id);
					if(numCard == 1) {
						card = System.Array.Find<CardInfo>(DataManager.user.player.card, delegate(CardInfo p){ return p.ID == itemDetail.id; });
					}
					else {
						card = new CardInfo(CardType.Chara, itemDetail.id);
					}
					SeqReward.AddCardList(card);
					SequenceManager.ChangeSequence("Reward");
					_subStateMachine.SetNextStateImmediate(SubState.None);
				}
				else {
					_subStateMachine.SetNextState(SubState.ResultExchange);
				}
			}
			else {
				// NOT_SELL (out of the sale period, per the note above) gets its own message, and
				// any other failure the common one. OK returns to the list that matches the main
				// state: Vip when in Vip, otherwise RM.
				Message.Error errMessage = Message.Error.ShimatoraCommonFail;
				if(res == DP_RESULT.ERR_SHOP_NOT_SELL) {
					errMessage = Message.Error.ShimatoraTimeFail;
				}
				SystemWindow.SetErrorWindow(delegate{
											_subStateMachine.SetNextState(_stateMachine.CurrentState == eState.Vip ? SubState.Vip : SubState.RM);
										},
									Message.Get(errMessage), "OK", null);
			}
		}, _selectedItemDesc.goods_id, 1);
	}

	private void SubST_ResultExchange_Enter()
	{
		ResetFlg();

		// Shows the result panel for the selected item and brings it in.
		_resultExchange.cachedGameObject.SetActive(true);
		_resultExchange.Refresh( _selectedItemDesc );
		_resultExchange.Bringin();
	}
	private void SubST_ResultExchange()
	{
		// When the result panel ends, MapUtil decides whether a reward scene follows. If not, the
		// panel is hidden and the whole shop check runs again, which reloads data and re-enters
		// the remembered tab.
		if(_resultExchange.IsEnd()) {
			// 報酬シーンに
			if(MapUtil.ProcGotoReward(_selectedItemDesc)) {
				SequenceManager.ChangeSequence("Reward");
				_subStateMachine.SetNextStateImmediate(SubState.None);
			}
			else {
				_resultExchange.cachedGameObject.SetActive(false);
				_subStateMachine.SetNextStateImmediate(SubState.None);
				_stateMachine.SetNextStateImmediate(eState.HttpCheck);
			}
			return;
		}
	}

	private void ST_GotoMap_Enter()
	{
		// Final state: it only clears flags and has no per-frame handler while the requested scene
		// change takes over.
		ResetFlg();
	}

	//------
	// 汎用処理
	//------
	private void Refresh()
	{
		// Updates only the count panels that are active, so callers activate a panel before
		// calling this. The owned-revenant count is the card array length, or 0 when the array is
		// null, shown against cardMax.
		PlayerInfo player = DataManager.user.player;
	
		if(_ownECube.cachedGameObject.activeSelf) {
			_ownECube.SetECube(GetOwnECube());
		}
		if(_ownRevenant.cachedGameObject.activeSelf) {
			int owned = 0;
			if(player.card != null) {
				owned = player.card.Length;
			}
			_ownRevenant.SetOwnRevenant(owned, player.cardMax);
		}
		if(_ownRM.cachedGameObject.activeSelf) {
			int sum = player.GetOwnItem(ItemCode.TOKEN_ITEM);
			_ownRM.SetRM(sum);
		}
		if(_ownVip.cachedGameObject.activeSelf) {
			int sum = player.GetOwnItem(ItemCode.VIP_PT);
			_ownVip.SetVP(sum);
		}
	}
	// Eキューブ所持数
	private int GetOwnECube()
	{
		// Returns 0 when no player data is loaded.
		PlayerInfo player = DataManager.user.player;
		if(player != null) {
			return player.ECubeTotal;
		}
		// 通信エラーは考えないものとする
		return 0;
	}


	// クリックイベント
	private void OnClickExit()
	{
		// This handler and the ones below ignore clicks while _btnEnable is false, so taps made
		// during a request are dropped, not queued.
		if(_btnEnable) {
			_onClickExit = true;
			Sound.SE.PlaySE("SE_CANCEL");
		}
	}
	private void OnClickGetRM()
	{
		if(_btnEnable) {
			_onClickGetRM = true;
			Sound.SE.PlaySE("SE_CANCEL");
		}
	}
	private void OnClickGoods(ShopItemDesc itemDesc)
	{
		if(_btnEnable) {
			_onClickGoods = true;
			_selectedItemDesc = itemDesc;
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
	}
	private void OnClickStatic(ShopBannerScrollElem.BannerType type)
	{
		// Buy and expand banners set flags that SubST_Shop reads. Campaign does nothing. The offer
		// banner opens an external offer view at once with the session uid, without going through
		// a state.
		if(_btnEnable) {
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			switch(type) {
			case ShopBannerScrollElem.BannerType.BuyEcube:		_onClickBuyECube = true; break;
			case ShopBannerScrollElem.BannerType.ExtendReve:	_onClickExtendRevenant = true; break;
			case ShopBannerScrollElem.BannerType.ExtendWeapon:	_onClickExtendWeapon = true; break;
			case ShopBannerScrollElem.BannerType.Campaign:		break;
			case ShopBannerScrollElem.BannerType.NoahOffer:
				NoahUnity.Noah.Instance.Offer(DataManager.session.uid.ToString(),
					NoahUnity.Noah.Orientation.PORTRAIT, null);
				break;
			}
		}
	}
	private void OnClickTabVip()
	{
		// Tapping the tab already selected is ignored. Otherwise the static index and tab visuals
		// change at once, and ProcTab makes the state change on the next sub-state update.
		if(_btnEnable && _selectedTabIdx != ShopTab.TabType.Vip) {
			_onClickTab = true;
			_selectedTabIdx = ShopTab.TabType.Vip;
			_shopTab.SetActiveTab( _selectedTabIdx );
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
	}
	private void OnClickTabRM()
	{
		if(_btnEnable && _selectedTabIdx != ShopTab.TabType.RM) {
			_onClickTab = true;
			_selectedTabIdx = ShopTab.TabType.RM;
			_shopTab.SetActiveTab( _selectedTabIdx );
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
	}
	private void OnClickTabShop()
	{
		if(_btnEnable && _selectedTabIdx != ShopTab.TabType.Shop) {
			_onClickTab = true;
			_selectedTabIdx = ShopTab.TabType.Shop;
			_shopTab.SetActiveTab( _selectedTabIdx );
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
	}

	// 戻るキー
	private bool CheckAndroidBackKey()
	{
		// When the platform back key is pressed, sets both the exit and detail-close flags and
		// returns true, so the caller skips the rest of this frame. The state that runs next
		// decides which flag counts.
		if( !SequenceManager.IsAndroidBack() ) {
			return false;
		}
		return _onClickDetailClose = _onClickExit = true;
	}
}
