#define _USE_FOX_

using UnityEngine;

using System;
using System.Collections.Generic;



public class SeqSubBilling
{

#if _USE_FOX_
	const string kResPathScreenCol = "2D_WC/Prefab/Shop/PanelShopScreenCol";
#endif // _USE_FOX_

	public struct InitDesc
	{
		public GameObject _goNull;
		public int _depthOffset;

	};

	int _subState;
	enum State
	{
		None = 0,

		ConfirmAge,
		ConfirmBirthday, InputBirthday,
		HttpRegisterBirthday, ConfirmRegisterAge, FailRegisterAge,

		HttpCheckGoods, CheckItunes, ShopError, Idle, ConfirmLaw, ConfirmBuyMonthlyItem, ConfirmBuy,
		HttpDebugPurchase, HttpDebugMonthlyPurchase,
		Purchasing, PurchasingGameServer,
		PurchaseSuccess, PurchaseAdditionalPresent, PurchaseServerError, PurchaseFail, PurchaseItemExpired, EndPurchase,

		Max,
	};
	StateMachine<State> _stateMachine;

	private static ItemDetail[] s_additionalPresentArr = null;
	public static void SetAdditionalPresent(ItemDetail[] arr) {
		s_additionalPresentArr = arr;
	}

	UIPanel _panelScreenCol;

	PanelShopConfirmAge _panelShopConfirmAge;
	PanelShopPremium _panelShopPremium;
	PanelShopInputBirthday _panelShopInputBirthday;
	int _selectedYear = 1990;
	int _selectedMonth = 1;

	PanelShopECubeList _panelShopECubeList;
	ShopStoneDetailInfo[] _shopStoneInfoArr;
	int _refreshFrameCount = 0;

	ShopStoneDetailInfo _selectedStoneShopInfo;

	InitDesc _initdesc;

	public SeqSubBilling()
	{
		_stateMachine = new StateMachine<State>(State.None, ToString());

		_stateMachine.Add(State.None, null, null, null);
		_stateMachine.Add(State.ConfirmAge, ST_ConfirmAge_Enter);
		_stateMachine.Add(State.ConfirmBirthday, ST_ConfirmBirthday_Enter, ST_ConfirmBirthday, null);
		_stateMachine.Add(State.InputBirthday, ST_Birthday_Enter, ST_Birthday, ST_Birthday_Exit);
		_stateMachine.Add(State.HttpRegisterBirthday, ST_HttpRegisterBirthday_Enter);
		_stateMachine.Add(State.ConfirmRegisterAge, ST_ConfirmRegisterAge_Enter);
		_stateMachine.Add(State.FailRegisterAge, ST_FailRegisterAge_Enter);

		_stateMachine.Add(State.HttpCheckGoods, ST_HttpCheckGoods_Enter);

		_stateMachine.Add(State.CheckItunes, ST_CheckItunes_Enter, ST_CheckItunes);
		_stateMachine.Add(State.ShopError, ST_ShopError_Enter);

		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, ST_Idle_Exit);
		_stateMachine.Add(State.ConfirmBuyMonthlyItem, ST_ConfirmBuyMonthlyItem_Enter, ST_ConfirmBuyMonthlyItem);
		_stateMachine.Add(State.ConfirmBuy, ST_ConfirmBuy_Enter);

		_stateMachine.Add(State.HttpDebugPurchase, ST_HttpDebugPurchase_Enter);
		_stateMachine.Add(State.HttpDebugMonthlyPurchase, ST_HttpDebugMonthlyPurchase_Enter);
		_stateMachine.Add(State.Purchasing, ST_Purchase_Enter, ST_Purchase);
		_stateMachine.Add(State.PurchasingGameServer, ST_PurchaseGameServer_Enter, ST_PurchaseGameServer);
		_stateMachine.Add(State.PurchaseSuccess, ST_PurchaseSuccess_Enter);
		_stateMachine.Add(State.PurchaseAdditionalPresent, ST_PurchaseAdditionalPresent_Enter);
		_stateMachine.Add(State.PurchaseServerError, ST_PurchaseServerError_Enter);
		_stateMachine.Add(State.PurchaseFail, ST_PurchaseFail_Enter);
		_stateMachine.Add(State.PurchaseItemExpired, ST_PurchaseItemExpired_Enter);
		_stateMachine.Add(State.EndPurchase, ST_EndPurchase_Enter);
	}

	//--------------------------------------------------------------------------------

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void Bringin()
	{
		if (DataManager.gameinfo.settings.purchase == false)
		{
			_stateMachine.SetNextState(State.ShopError);
			return;
		}

#if _USE_FOX_
		_panelScreenCol = WidgetUtil.Create<UIPanel>(kResPathScreenCol, _initdesc._goNull);
		_panelScreenCol.depth += _initdesc._depthOffset;
#endif // _USE_FOX_

		PlayerInfo info = DataManager.user.player;
		bool needConfirmAge = info.IsNeedRegisterBirthday();
		if (needConfirmAge)
		{
			_stateMachine.SetNextState(State.ConfirmAge);
		}
		else
		{
			_stateMachine.SetNextState(State.HttpCheckGoods);
		}
	}
	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.EndPurchase;
	}

	public void UpdateOutside()
	{
		_stateMachine.Update();
	}


	// ステート共通
	void ResetFlg()
	{
		_subState = 0;
	}

	void ST_ConfirmAge_Enter()
	{
		ResetFlg();

		_selectedYear = 1990;

		string msg = "有料アイテムを購入するには年齢認証が必要です。\r\n1か月あたりの限度額は13歳未満が5,000円、 \r\n20歳未満が20,000円です。\r\n未成年の方は保護者の同意を得てください。\r\nこの登録は一度のみで次回以降は不要です。\r\nまた、登録情報は年齢認証以外には使用しません。";

		InfoWindow.Show(
				(ret) =>
				{
					_stateMachine.SetNextState(State.ConfirmBirthday);
				},
				PanelCommonDialog.TitleType.None,
				null,
				msg,
				"OK",
				null,
				true,
				true,
				PanelCommonDialog.WindowType.Type04,
				0,
				0,
				true,
				true
				);
	}

	void ST_ConfirmBirthday_Enter()
	{
		ResetFlg();

		if (_panelShopConfirmAge == null)
		{
			GameObject goParent = _initdesc._goNull;
			_panelShopConfirmAge = WidgetUtil.Create<PanelShopConfirmAge>("2D_WC/Prefab/Shop/PanelShopAgeConfirmation_info", goParent);
			_panelShopConfirmAge.SetDepthOffset(_initdesc._depthOffset);
		}

		_panelShopConfirmAge.SetActiveImpl(true);
		_panelShopConfirmAge.Refresh(_selectedYear, _selectedMonth);


		_panelShopConfirmAge.Bringin();
	}

	void ST_ConfirmBirthday()
	{
		_panelShopConfirmAge.UpdateOutside();

		if (_panelShopConfirmAge.IsEnd())
		{
			if (_panelShopConfirmAge.IsClickBirthday())
			{
				_panelShopConfirmAge.SetActiveImpl(false);
				_stateMachine.SetNextStateImmediate(State.InputBirthday);
			}
			else if (_panelShopConfirmAge.IsClickCancel() || SequenceManager.IsAndroidBack())
			{
				if (_panelShopConfirmAge)
				{
					GameObject.Destroy(_panelShopConfirmAge.cachedGameObject);
					_panelShopConfirmAge = null;
				}
				if (_panelShopInputBirthday)
				{
					GameObject.Destroy(_panelShopInputBirthday.cachedGameObject);
					_panelShopInputBirthday = null;
				}
				_stateMachine.SetNextStateImmediate(State.EndPurchase);
			}
			else if (_panelShopConfirmAge.IsClickOK())
			{
				if (_panelShopConfirmAge)
				{
					GameObject.Destroy(_panelShopConfirmAge.cachedGameObject);
					_panelShopConfirmAge = null;
				}
				if (_panelShopInputBirthday)
				{
					GameObject.Destroy(_panelShopInputBirthday.cachedGameObject);
					_panelShopInputBirthday = null;
				}
				_stateMachine.SetNextStateImmediate(State.HttpRegisterBirthday);
			}
		}
	}

	void ST_Birthday_Enter()
	{
		ResetFlg();

		if (_panelShopInputBirthday == null)
		{
			GameObject goParent = _initdesc._goNull;
			_panelShopInputBirthday = WidgetUtil.Create<PanelShopInputBirthday>("2D_WC/Prefab/Shop/PanelShopInputBirthday", goParent);
			_panelShopInputBirthday.SetDepthOffset(_initdesc._depthOffset);
		}

		_panelShopInputBirthday.SetActiveImpl(true);
		_panelShopInputBirthday.SetSelectedYearAndMonth(_selectedYear, _selectedMonth);
		_panelShopInputBirthday.Bringin();
	}
	void ST_Birthday_Exit()
	{
		_selectedYear = _panelShopInputBirthday.GetSelectedYear();
		_selectedMonth = _panelShopInputBirthday.GetSelectedMonth();
		_panelShopInputBirthday.SetActiveImpl(false);
	}
	void ST_Birthday()
	{
		_panelShopInputBirthday.UpdateOutside();

		if (_panelShopInputBirthday.IsEnd() || SequenceManager.IsAndroidBack())
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmBirthday);
		}
	}

	void ST_HttpRegisterBirthday_Enter()
	{
		ResetFlg();

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.setAge(OnEndRegisterBirthday, _selectedYear, _selectedMonth);
	}
	void OnEndRegisterBirthday(DP_RESULT result)
	{
		// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
		// やむなく対応
		if (null == this)
			return;

		SequenceManager.ShowProgressIcon(false);
		if (result == DP_RESULT.OK)
		{
			_stateMachine.SetNextState(State.ConfirmRegisterAge);
		}
		else
		{
			_stateMachine.SetNextState(State.FailRegisterAge);
		}
	}

	void ST_ConfirmRegisterAge_Enter()
	{
		ResetFlg();

		string msg = "ありがとうございます。\r\n年齢認証が完了しました。\r\n引き続き、ワールドチェインをお楽しみください。";

		InfoWindow.Show(
				(ret) =>
				{
					_stateMachine.SetNextState(State.HttpCheckGoods);
				},
				PanelCommonDialog.TitleType.None,
				null,
				msg,
				"OK",
				null,
				true,
				true,
				PanelCommonDialog.WindowType.Type04,
				0,
				0,
				true,
				true
				);

	}

	void ST_FailRegisterAge_Enter()
	{
		ResetFlg();

		string msg = "年齢認証に失敗しました。";
		InfoWindow.Show(
				(ret) =>
				{
					_stateMachine.SetNextState(State.ConfirmBirthday);
				},
				PanelCommonDialog.TitleType.None,
				null,
				msg,
				"OK",
				null,
				true,
				true,
				PanelCommonDialog.WindowType.Type04,
				0,
				0,
				true,
				true
				);

	}

	void ST_HttpCheckGoods_Enter()
	{
		ResetFlg();

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.checkStoneListMobile(OnEndHttpCheckGoodsMobile);
	}

	void OnEndHttpCheckGoodsUnityEditor(DP_RESULT result, ShopStoneDetailInfo[] items)
	{
		// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
		// やむなく対応
		if (null == this)
			return;

		_shopStoneInfoArr = items;

		SequenceManager.ShowProgressIcon(false);
		if (result == DP_RESULT.OK && _shopStoneInfoArr != null && _shopStoneInfoArr.Length > 0)
		{
			_stateMachine.SetNextState(State.Idle);
		}
		else
		{

			_stateMachine.SetNextState(State.ShopError);
		}

	}

	void OnEndHttpCheckGoodsMobile(DP_RESULT result)
	{
		// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
		// やむなく対応
		if (null == this)
			return;

		// イニシャライズ開始.
		PurchaseDelegate.DownloadProducts(DataManager.shop.purchase.GetItems());

		_stateMachine.SetNextState(State.CheckItunes);
	}

	void ST_CheckItunes_Enter()
	{
		ResetFlg();
	}

	void ST_CheckItunes()
	{
		// ダウンロード完了待ち.
		if (PurchaseDelegate.IsDownloadComplete() == false)
		{
			return;
		}


		ShopStoneDigestInfo[] shopStoneList = DataManager.shop.purchase.list;
		List<ShopStoneDetailInfo> normalList = new List<ShopStoneDetailInfo>();
		List<ShopStoneDetailInfo> monthlyList = new List<ShopStoneDetailInfo>();
		foreach (ShopStoneDigestInfo digestInfo in shopStoneList)
		{
			if (PurchaseDelegate.GetTitle(digestInfo.id) == null)
				continue;
			ShopStoneDetailInfo shopInfo = new ShopStoneDetailInfo();
			shopInfo.itemid = digestInfo.id;
			shopInfo.name = PurchaseDelegate.GetTitle(digestInfo.id);
			shopInfo.price = PurchaseDelegate.GetPrice(digestInfo.id);
			shopInfo.itemnum = 1;
			shopInfo.foxid = digestInfo.fox;
			shopInfo.sale = digestInfo.sale;
			shopInfo.bonus = digestInfo.bonus;
			shopInfo.enable = digestInfo.enable;
			shopInfo.incentive = digestInfo.incentive;
			shopInfo.incentive_left_cnt = digestInfo.incentive_left_cnt;
			shopInfo.icon = digestInfo.icon;
			shopInfo.monthly_enable = digestInfo.monthly_enable;
			shopInfo.monthly_param = digestInfo.monthly_param;
			shopInfo.monthly_type = digestInfo.monthly_type;

			if (shopInfo.monthly_type == 0)
			{
				normalList.Add(shopInfo);
			}
			else
			{
				monthlyList.Add(shopInfo);
			}
		}
		// まずは月額は全とmonthly_typeでソート、その後にノーマルを追加する
		monthlyList.Sort((a, b) =>
		{
			if (a.monthly_type == b.monthly_type)
				return a.itemid.CompareTo(b.itemid);
			return a.monthly_type.CompareTo(b.monthly_type);
		});
		monthlyList.AddRange(normalList);
		_shopStoneInfoArr = monthlyList.ToArray();


		SequenceManager.ShowProgressIcon(false);
		if (_shopStoneInfoArr != null && _shopStoneInfoArr.Length > 0)
		{
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
		else
		{

			_stateMachine.SetNextStateImmediate(State.ShopError);
		}
	}

	void ST_Idle_Enter()
	{
		ResetFlg();

		_panelShopECubeList = WidgetUtil.Create<PanelShopECubeList>("2D_WC/Prefab/Shop/PanelShopECubeList", _initdesc._goNull);
		PanelShopECubeList.InitDesc desc = new PanelShopECubeList.InitDesc();
#if _USE_FOX_
		desc.depthOffset = 10;
#else // _USE_FOX_
		desc.depthOffset = 0;
#endif // _USE_FOX_
		desc.ownECube = DataManager.user.player.ECubeTotal;
		_panelShopECubeList.Init(desc);

		_panelShopECubeList.Refresh(_shopStoneInfoArr);

		_refreshFrameCount = Time.frameCount;
	}

	void ST_Idle_Exit()
	{
		if (_panelShopECubeList != null)
		{
			GameObject.Destroy(_panelShopECubeList.gameObject);
			_panelShopECubeList = null;
		}
	}

	void ST_Idle()
	{
		if (_subState == 0)
		{
			if (Time.frameCount > _refreshFrameCount)
			{

				_panelShopECubeList.BringIn();
				_subState++;
			}
		}
		else if (_subState == 1)
		{
			_panelShopECubeList.UpdateOutside();
			if (_panelShopECubeList.IsEnd())
			{
				_stateMachine.SetNextStateImmediate(State.EndPurchase);
			}
			else if (_panelShopECubeList.IsSelected())
			{
				_selectedStoneShopInfo = _panelShopECubeList.GetSelectedStoneDetailInfo();

#if _USE_FOX_
				if (_selectedStoneShopInfo.isMonthlyItem)
				{
					_stateMachine.SetNextStateImmediate(State.ConfirmBuyMonthlyItem);
				}
				else
				{
					_stateMachine.SetNextState(State.Purchasing);
				}
#endif // _USE_FOX_
			}
		}

	}


	void ST_ConfirmBuyMonthlyItem_Enter()
	{
		ResetFlg();

		ShopStoneDetailInfo shopStoneInfo = _selectedStoneShopInfo;

		if (_panelShopPremium== null)
		{
			GameObject goParent = _initdesc._goNull;
			_panelShopPremium = WidgetUtil.Create<PanelShopPremium>("2D_WC/Prefab/Shop/PanelShopPremium", goParent);
			_panelShopPremium.SetDepthOffset(_initdesc._depthOffset);
		}

		_panelShopPremium.SetActiveImpl(true);
		_panelShopPremium.Refresh(shopStoneInfo);
		_panelShopPremium.Bringin();
	}

	void ST_ConfirmBuyMonthlyItem()
	{
		_panelShopPremium.UpdateOutside();

		if (_panelShopPremium.IsEnd())
		{
			if (_panelShopPremium.IsClickCancel() || SequenceManager.IsAndroidBack())
			{
				if (_panelShopPremium)
				{
					GameObject.Destroy(_panelShopPremium.cachedGameObject);
					_panelShopPremium = null;
				}

				_stateMachine.SetNextState(State.Idle);
			}
			else if (_panelShopPremium.IsClickBuy())
			{
#if _USE_FOX_
				if (_selectedStoneShopInfo.isMonthyContinuosItem == true && DataManager.user.player.IsMonthlyPurchaseContinuosEnable() == false)
				{
					_stateMachine.SetNextState(State.PurchaseItemExpired);
				}
				else
#endif // _USE_FOX_
				{
					_stateMachine.SetNextState(State.Purchasing);
				}
				if (_panelShopPremium)
				{
					GameObject.Destroy(_panelShopPremium.cachedGameObject);
					_panelShopPremium = null;
				}
			}
		}
	}

	void ST_ConfirmBuy_Enter()
	{
		ResetFlg();

		ShopStoneDetailInfo shopStoneInfo = _selectedStoneShopInfo;

		string msg = string.Format("{2} {0} 個を{1}で購入しますか？", shopStoneInfo.itemnum, shopStoneInfo.price, "Eキューブ");

		InfoWindow.Show(
				OnEndConfirmBuy,
				PanelCommonDialog.TitleType.None,
				null,
				msg,
				"購入する",
				"やめる",
				true,
				true,
				PanelCommonDialog.WindowType.Type04,
				0,
				0,
				true,
				true
				);
	}

	void OnEndConfirmBuy(bool res)
	{
		// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
		// やむなく対応
		if (null == this)
			return;

		if (res)
		{
#if _USE_FOX_
			_stateMachine.SetNextState(State.Purchasing);
#else  // _USE_FOX_
			_stateMachine.SetNextState(State.HttpDebugPurchase);
#endif // _USE_FOX_
		}
		else
		{
			_stateMachine.SetNextState(State.Idle);
		}
	}

	void ST_HttpDebugPurchase_Enter()
	{
	}

	void ST_HttpDebugMonthlyPurchase_Enter()
	{
	}

	void ST_Purchase_Enter()
	{
		ResetFlg();

		s_additionalPresentArr = null;
		PurchaseDelegate.Buy(_selectedStoneShopInfo.itemid);

		SequenceManager.ShowProgressIcon(true);
	}

	void ST_Purchase()
	{
		// AP課金プラグインの状態でシーケンサーステートを切り替えます.
		PurchaseDelegate.ePurchaseStatus status = PurchaseDelegate.GetPurchaseStatus();
		if (status == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_OK)
		{
			_stateMachine.SetNextStateImmediate(State.PurchasingGameServer);
		}
		else if (status != PurchaseDelegate.ePurchaseStatus.PURCHASE)
		{
			ProcEndPurchase();
		}
	}

	void ST_PurchaseGameServer_Enter()
	{
		ResetFlg();

		PurchaseDelegate.ExecTransactionCommit();
	}

	void ST_PurchaseGameServer()
	{
		// AP課金プラグインの状態でシーケンサーステートを切り替えます.
		if( PurchasePlugin.isIAPError() == true ) {
			ProcEndPurchase();
		} else 
		if (PurchaseDelegate.GetCommitingNum() <= 0) 
		{
			ProcEndPurchase();
		}
		else if (PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_GAMESERVER_ERR)
		{
			ProcEndPurchase();
		}

	}

	void ProcEndPurchase()
	{
		SequenceManager.ShowProgressIcon(false);
		PurchaseDelegate.ePurchaseStatus status = PurchaseDelegate.GetPurchaseStatus();
		if (status == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_COMMIT_END)
		{
			_stateMachine.SetNextStateImmediate(State.PurchaseSuccess);
		}
		else if (status == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_GAMESERVER_ERR)
		{
			_stateMachine.SetNextStateImmediate(State.PurchaseServerError);
		}
		else
		{
			_stateMachine.SetNextStateImmediate(State.PurchaseFail);
		}
	}


	void ST_PurchaseSuccess_Enter()
	{
		ResetFlg();

		ProcPurchaseResult("ご購入ありがとうございます！", State.PurchaseAdditionalPresent);
	}

	void ST_PurchaseAdditionalPresent_Enter()
	{
		ResetFlg();

#if _USE_FOX_
		//Fox default local notification.
		if (_selectedStoneShopInfo.monthly_type != 0)
		{
			var item = DataManager.user.player.GetLatestMonthlyPurchaseItem();
			if (item != null)
			{
				int continueNotifyTime = item.EndTime - (60 * 60 * 24 * 4 + 60 * 60 * 12);
				int endNotifyTime = item.EndTime - (60 * 60 * 12);

				AppInit.SetRecoverNotification(continueNotifyTime, AppInit.RecoverNotify.PREMIUM_CONTINUE);
				AppInit.SetRecoverNotification(endNotifyTime, AppInit.RecoverNotify.PREMIUM_END);
			}
		}
#endif // _USE_FOX_

		if (s_additionalPresentArr == null)
		{
			_stateMachine.SetNextStateImmediate(State.EndPurchase);
		}
		else
		{
			if (_selectedStoneShopInfo.monthly_type != 0)
			{
				string msg = CreatePremiumEffectMsg(_selectedStoneShopInfo);

				InfoWindow.Show(
					delegate(bool ret) {
						if (this == null)
							return;
						_stateMachine.SetNextState(State.EndPurchase);
						return;
					},
					PanelCommonDialog.TitleType.None,
					null,
					msg,
					"OK",
					null,
					true,
					true,
					PanelCommonDialog.WindowType.Type04,
					0,
					0,
					true,
					true
				);
			}
			else
			{
				List<ItemDetail> itemList = new List<ItemDetail>(s_additionalPresentArr);

				AlignWindow.AlignMessage aw = ItemDetailParam.GetRewardAlignMessage(itemList);
				aw.message = Message.Get(Message.GameInfo.AdditionalPresent);

				AlignWindow.Show(
					delegate(bool ret)
					{
						_stateMachine.SetNextState(State.EndPurchase);
					},
					PanelCommonDialog.TitleType.None,
					null,
					aw.message,
					"OK",
					null,
					aw.param,
					true,
					true,
					PanelCommonDialog.WindowType.Type04,
					0,
					0,
					true
				);
			}
		}
	}

	void ST_PurchaseServerError_Enter()
	{
		ResetFlg();

		ProcPurchaseResult("購入処理にエラーが発生しました。\n「各種お知らせ」よりお問い合わせください。", State.EndPurchase);
	}

	void ST_PurchaseFail_Enter()
	{
		ResetFlg();
		if( PurchasePlugin.isIAPError() == true ) {
			var errMessage = PurchasePlugin.getIAPErrorMessage();
			var code = PurchasePlugin.getIAPErrorCode();
			var codeResponse=PurchasePlugin.getIAPErrorCodeResponse();
			PurchasePlugin.clearIAPError();
			var msg = String.Format("購入処理にエラーが発生した可能性があります。\r\nしばらくプレイしても購入処理が反映されない場合、\r\n下記エラーコードを添えて\r\n「各種お知らせ」よりお問い合わせください。\r\nエラーコード:{0}",codeResponse);
			ProcPurchaseResult(msg, State.EndPurchase);
		} else {
			ProcPurchaseResult("購入できませんでした", State.EndPurchase);
		}
	}

	void ProcPurchaseResult(string msg, State nextState = State.EndPurchase)
	{
		InfoWindow.Show(
			delegate(bool ret)
			{
				// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
				// やむなく対応
				if (null == this)
					return;

				if (PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_COMMIT_END)
				{
					FoxSupport.PurchaseStone(_selectedStoneShopInfo.foxid, _selectedStoneShopInfo.price);
				}
				_stateMachine.SetNextState(nextState);
			},
			PanelCommonDialog.TitleType.None,
			null, msg,
			"OK", null,
			true,
			true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true,
			true
			);
	}

	void ST_PurchaseItemExpired_Enter()
	{
		ResetFlg();
		InfoWindow.Show(
				delegate(bool ret)
				{
					// AppInit中でプロセスが落ちて、SeqSubBillingが破棄された後にコールバックが来る可能性がある（そのままPanelをたたみに行くとExceptionがでる）
					// やむなく対応
					if (null == this)
						return;

					_stateMachine.SetNextState(State.HttpCheckGoods);
				},
				PanelCommonDialog.TitleType.None,
				null, "選択されたアイテムは購入期間外のため\n購入できません",
				"閉じる",
				null,
				true,
				true,
				PanelCommonDialog.WindowType.Type04,
				0,
				0,
				true,
				true
				);
	}


	void ST_ShopError_Enter()
	{
		ResetFlg();

		SystemWindow.SetErrorWindow(
			delegate(bool res)
			{
				_stateMachine.SetNextState(State.EndPurchase);
			},
				"現在、Eキューブは購入できません。",
				"OK",
				null
		);
	}

	void ST_EndPurchase_Enter()
	{
		ResetFlg();

		WcUtil.SafeDestroyGameObject(ref _panelScreenCol);


	}

	string CreatePremiumEffectMsg(ShopStoneDetailInfo info)
	{
		string msg = string.Empty;
		if (info != null)
		{
			switch (info.monthly_type)
			{
				case 1:
				case 3:
					msg = "取得したアイテムを\nプレゼントボックスに送りました。\n\nまた、最大AP/襲来スキップ所持数が\n30日の間上昇します。";
					break;
				case 2:
				case 4:
					msg = "取得したアイテムを\nプレゼントボックスに送りました。\n\n最大AP上昇/襲来スキップ所持数・配布数/プレミアムボーナスは\n効果中のパック期間終了直後に再度適用されます。";
					break;
				default:
					break;
			}
		}
		return msg;
	}

	public bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack())
		{
			return false;
		}

		if (_stateMachine.CurrentState != State.Idle || !_panelShopECubeList)
		{
			return false;
		}

		return _panelShopECubeList.CheckAndroidBackKey();
	}

}
