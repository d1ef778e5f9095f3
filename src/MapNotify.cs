/*
 * Runs one coroutine that works through a fixed chain of checks and modal notices on the map
 * screen. The chain covers the day change, pending store purchases, an app update, a master data
 * update, an info web page, login bonuses with a ticket message, a helper bonus, great battle
 * notices, and first-time guides. A caller starts it with StartCheck and polls IsEnd. Each step
 * runs only when its IsNeed check, or the flag it tests, holds. Steps read and clear shared state
 * in DataManager.session, the GreatBattle meta data and the static s_needInfoWebView. A step that
 * needs a scene change goes through Transition, which stops every coroutine and hands the
 * descriptor to the caller's callback, so IsEnd then never turns true.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Uses StartCoroutine and StopAllCoroutines, so all steps run as Unity coroutines on this
/// component and die with it.
/// </summary>
public class MapNotify : BaseObject
{
	/// <summary>
	/// 日替わり処理が終わったことを通知するイベント
	/// </summary>
	public event System.Action _eventDayProceed;

	/// <summary>
	/// Web系ダイアログで幅が広がる版のダイアログを使うかどうか
	/// </summary>
	public static bool	s_needInfoWebView = false;

	// 親とするオブジェクト
	[SerializeField]
	private GameObject	_goParent;

	/// <summary>
	/// Set to false by StartCheck and to true only as the last statement of CoMain. It stays false
	/// if Transition stops the chain or the app update step waits forever.
	/// </summary>
	private bool	_isDone = false;

	/// <summary>
	/// Receives the scene change requested by a step. It may be null, and Transition checks for
	/// that.
	/// </summary>
	private System.Action<MapTransitionDesc>	_onTransitionCallback;

	public bool IsEnd() { return _isDone; }
	/// <summary>
	/// Always returns true. Calls after the first reset the done flag and replace the stored
	/// callback before a new CoMain starts.
	/// </summary>
	public bool StartCheck(System.Action<MapTransitionDesc> onChangeSeqCallback)
	{
		_isDone = false;

		_onTransitionCallback = onChangeSeqCallback;

		StartCoroutine(CoMain());

		return true;
	}

	//=========================================================================
	// 共通シーン遷移関数
	//=========================================================================

	private void Transition(MapTransitionDesc desc)
	{
		// Stopping first ends CoMain and any nested step, so no later notice runs after a scene
		// change is requested. This also leaves _isDone false.
		StopAllCoroutines();

		if(_onTransitionCallback != null)
		{
			_onTransitionCallback(desc);
		}
	}

	//=========================================================================
	// メイン処理
	//=========================================================================

	private IEnumerator CoMain()
	{
		//==========================================================================
		// 日替わり処理
		//==========================================================================
		if (IsNeedDayProceed())
		{
			// FinishTransition is called only inside a branch whose check passed, right before
			// that step shows anything.
			SequenceManager.FinishTransition();
			yield return StartCoroutine(CoDayProceed());
		}

		//==========================================================================
		// アイテム購入後の処理
		//==========================================================================
		if(IsNeedPurchaseCheck())
		{
			SequenceManager.FinishTransition();
			yield return StartCoroutine(CoCheckPurchase());
		}

		//==========================================================================
		// アップデートが必要
		//==========================================================================
		if (IsNeedApplicationUpdate())
		{
			SequenceManager.FinishTransition();
			yield return StartCoroutine(CoConfirmApplicationUpdate());
		}

		//==========================================================================
		// マスターデータの差し替え
		//==========================================================================
		if (IsNeedMasterDataUpdate())
		{
			SequenceManager.FinishTransition();
			yield return StartCoroutine(CoConfirmMasterDataUpdate());
		}

		//==========================================================================
		// インフォメーション表示
		//==========================================================================
		if(IsNeedInfoWebView())
		{
			SequenceManager.FinishTransition();
			yield return StartCoroutine(CoShowWebView());
		}

		//==========================================================================
		// ログインボーナス表示
		//==========================================================================
		if (IsNeedLoginBonus() || IsNeedPurchaseLoginBonus())
		{
			SequenceManager.FinishTransition();
			// メモボーナスを配ってからPurchaseボーナスだとだめなので、ここは順番を入れ替えちゃダメ
			if (IsNeedLoginBonus())
			{
				// Each call waits for the nested coroutine, so the two bonus sets appear one after
				// the other, never overlapping.
				yield return StartCoroutine(CoShowLoginBonus());
			}
			if (IsNeedPurchaseLoginBonus())
			{
				yield return StartCoroutine(CoShowLoginBonusPurchase());
			}

			// アイテム取得エフェクトに失敗したら演出の必要がない時
			if (!DataManager.session.ignoreSearchEffect)
			{

				// マネートークンロゴをふるわせてメッセージを出す
				PlayerInfo player = DataManager.user.player;
				// searchPt fills the count. For example, 3 gives a message reporting 3 tickets.
				string msg = string.Format("TICKETが{0}枚になりました！", player.searchPt);
				// The cap warning is added when searchNow has reached searchMax, for example 5 of
				// 5.
				if (player.searchNow >= player.searchMax)
				{
					msg += "\n[FF0000]※所持できる上限枚数に達しました[-]";
				}
				// The skip count is shown if the skip guide flag is set or a monthly purchase is
				// active. The skip cap warning needs both the cap reached and an active monthly
				// purchase.
				if (player.CheckClientFlag(USER_FLAGS.READ_RAID_SKIP_GUIDE) || player.ValidMonthlyPurchase != null)
				{
					msg += string.Format("\n\n襲来スキップが{0}回になりました！", player.skipPt);
					if (player.skipNow >= player.skipMax && player.ValidMonthlyPurchase != null)
					{
						msg += "\n[FF0000]※上限回数に達しました[-]";
					}
				}
				yield return StartCoroutine(CoConfirmCommonMsg(msg));

				if (MapCommonInterface._panelUserInfo != null)
				{
					// Skipped when no user info panel exists, so the ticket animation and refresh
					// only happen on screens that have one.
					MapCommonInterface._panelUserInfo.PlayAnimTPTicket();
					MapCommonInterface.RefreshUserInfo();
				}

				//=========================================================================
				// 各種説明
				//=========================================================================
				if (IsNeedFirstDesc())
				{
					// The first-time guide and the monthly purchase notice run only inside the
					// login bonus branch, and only when the search effect is not ignored.
					yield return StartCoroutine(CoFirstDesc());
				}

				if (IsNeedMonthlyPurchaseInfo())
				{
					yield return StartCoroutine(CoConfirmMontlyPurchase());
				}

			}
		}

		//==========================================================================
		// ヘルパーボーナス表示
		//==========================================================================
		if (IsNeedHelperBonus ())
		{
			SequenceManager.FinishTransition();
			// The help_bonus string itself is the dialog text. The session marks it shown only
			// after OK is pressed.
			yield return StartCoroutine (CoConfirmCommonMsg (DataManager.session.help_bonus));
			DataManager.session.setHelpBonusShown ();
		}

		if (GreatBattle.MetaDataManager.GetInstance ().needEffectGreatBattleTicket)
		{
			// The flag is cleared before the dialog opens, so a stop during the dialog does not
			// show it again next time.
			GreatBattle.MetaDataManager.GetInstance ().needEffectGreatBattleTicket = false;
			yield return  StartCoroutine(CoGreatBattleTicket ());
		}
		//=========================================================================
		// 大決戦終了報酬
		//=========================================================================
		if (GreatBattle.MetaDataManager.GetInstance().notReceivedGreatbattleId != -1)
		{
			// -1 means no unreceived reward. Otherwise the dialog's OK calls Transition to the
			// result scene, so nothing after this step runs.
			yield return StartCoroutine(CoExpiredRewardGreatBattle());
		}

		//=========================================================================
		// 各種説明
		//=========================================================================
		// アイテム取得エフェクトに失敗したら演出の必要がない時
		if (!DataManager.session.ignoreSearchEffect)
		{
			// ポテンシャルアビリティ説明
			if(IsNeedPotentialAbilityGuide())
			{
				yield return StartCoroutine(CoPotentialAbilityGuide());
			}

		}

		// Unlike the potential ability guide above, this guide does not depend on
		// ignoreSearchEffect.
		if( IsNeedBattleOptionGuide() )
		{
			yield return StartCoroutine(CoBattleOptionGuide());
		}


		_isDone = true;
	}

	//=========================================================================
	// 日替わり処理
	//=========================================================================
	private bool IsNeedDayProceed()
	{
		return DataManager.accessor.isNeedRelogin();
	}

	private IEnumerator CoDayProceed()
	{
		// The icon is hidden inside the callback, once the day check answers.
		SequenceManager.ShowProgressIcon(true);

		// 時刻に寄ってオフラインかどうかを判断し即返す
		bool bDone = false;
		DP_RESULT eResult = DP_RESULT.OK;
		DataManager.accessor.checkDayProceed((DP_RESULT result) =>
		{
			SequenceManager.ShowProgressIcon(false);

			// Unity's overloaded == is true for a destroyed object. The callback then leaves bDone
			// and eResult untouched.
			if (this == null)
			{
				return;
			}
			bDone = true;
			eResult = result;
		});

		// Polls once per frame until the callback fires. If the callback never fires, the chain
		// stays here.
		while(!bDone) { yield return null; }

		// マスターデータ差し替えが必要
		if(eResult == DP_RESULT.ERR_MASTER_NEEDUPDATE)
		{
			// 特別処理
			yield return StartCoroutine(CoConfirmMasterDataUpdate());
		}

		// Raised for every result, including after the master data prompt has returned.
		if (_eventDayProceed != null)
		{
			_eventDayProceed();
		}

		// The listed results all just end. Any other result also falls through to the end, so the
		// chain always goes on to the purchase check.
		if (eResult == DP_RESULT.OK)
		{
			yield break;
		}
		else if(eResult == DP_RESULT.ERR_API_NOT_MODIFIED)
		{
			yield break;
		}
		else if(eResult == DP_RESULT.ERR_NETWORK_OFFLINE)
		{
			// オフラインだった場合、ここでは待たない。下位処理で特殊な状態を見て待つ
			yield break;
		}

	}

	//=========================================================================
	// アイテム購入処理
	//=========================================================================
	private bool IsNeedPurchaseCheck()
	{
		// True for any pending store item, for example 1.
		return (PurchasePlugin.GetPurchaseItemNum() > 0);
	}

	private IEnumerator CoCheckPurchase()
	{
		// Commits pending transactions, then shows a modal with no buttons whose callback does
		// nothing. Only the later Hide in CoPurchaseCommonMsg closes it.
		PurchaseDelegate.ExecTransactionCommit();

		// モーダル状態でOKの待つ
		InfoWindow.Show (
			(bool sel) => { },
			PanelCommonDialog.TitleType.None, null, "未完了の購入処理を行っています。\nしばらくお待ちください。", null, null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		// The wait ends on whichever comes first: an IAP error, the finished status, or no commits
		// left.
		while ( !PurchasePlugin.isIAPError () &&							// エラーが発生するまで
				PurchaseDelegate.GetPurchaseStatus () != PurchaseDelegate.ePurchaseStatus.eSTATUS_FINISTED &&	// マニュアルリカバリ完了するまで
				PurchaseDelegate.GetCommitingNum () > 0	)					// 未完了処理が0以下になるまで
		{
			yield return null;
		}

		// The order matters. An error wins even if the commits also reached zero, and the finished
		// status wins over a plain completion.
		if ( PurchasePlugin.isIAPError () )
		{
			// PIP処理中にエラーが発生した場合はマニュアルリカバリは実施しないので本来指定済みの処理は戻す必要なし
			string	error_message = PurchasePlugin.getIAPErrorMessage ();				// リカバリエラーメッセージ
			int		error_code = PurchasePlugin.getIAPErrorCode ();						// リカバリエラーコード
			int		error_res = PurchasePlugin.getIAPErrorCodeResponse ();				// リカバリエラーレスポンスコード
			int		error_total = PurchasePlugin.getIAPErrorTotal ();					// リカバリエラーコード

			// エラー情報をクリアする
			PurchasePlugin.clearIAPError ();

			// The three codes are joined with hyphens. For example, code 12, response 400 and
			// total 3 give 12-400-3.
			string msg = "購入処理にエラーが発生しました。\n" +
						"下記エラーコードを添えて\n" +
						"「各種お知らせ」よりお問い合わせください。\n" +
						"エラーコード:" + error_code + "-" + error_res + "-" + error_total;
			yield return StartCoroutine(CoPurchaseCommonMsg (msg));
		}
		else if ( PurchaseDelegate.GetPurchaseStatus () == PurchaseDelegate.ePurchaseStatus.eSTATUS_FINISTED )
		{
			// PIP処理はしているが何らかの理由でマニュアルリカバリが呼び出されない状態
			yield return StartCoroutine(CoPurchaseCommonMsg ("購入処理にエラーが発生しました。\n「各種お知らせ」よりお問い合わせください。"));
		}
		else if ( PurchaseDelegate.GetCommitingNum () <= 0 )
		{
			// 完了
			yield return StartCoroutine(CoPurchaseCommonMsg ("購入処理を終了しました。"));
		}

	}

	/// <summary>
	/// Every purchase outcome ends here, so the waiting modal is always replaced by a message with
	/// a close button.
	/// </summary>
	private IEnumerator CoPurchaseCommonMsg(string msg)
	{
		// ダブっている可能性あるので一旦閉じる
		InfoWindow.Hide ();

		// モーダル状態でOKの待つ
		bool	onClickClose = false;
		InfoWindow.Show (
			(bool sel) => {
				onClickClose = true;

				// The flag is set before this check, so the loop below ends even after the object
				// is destroyed.
				if (this == null)
				{
					return;
				}

				InfoWindow.Hide();
				Sound.SE.PlaySE("SE_FIX");
			},
			PanelCommonDialog.TitleType.None, null, msg, "閉じる", null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		while(!onClickClose) { yield return null; }
	}
	//=========================================================================
	// 大決戦報酬
	//=========================================================================
	private IEnumerator CoGreatBattleTicket()
	{
		// Created under _goParent and driven by UpdateOutside each frame until it reports done. It
		// is then destroyed through a ref.
		HomeGreatBattleDialog  dialog = WidgetUtil.Create<HomeGreatBattleDialog>("2D_WC/Prefab/Map/Home/HomeGreatBattleDialog", _goParent);
		dialog.Refresh();
		while(!dialog.IsDone())
		{
			dialog.UpdateOutside();
			yield return null;
		}
		WcUtil.SafeDestroyGameObject<HomeGreatBattleDialog>(ref dialog);
	}
	//=========================================================================
	// 大決戦が終了し報酬もらえこのままだと消えちゃう
	//=========================================================================
	private IEnumerator CoExpiredRewardGreatBattle()
	{
		// Closes any open info window so that this notice is the only one shown.
		InfoWindow.Hide();

		// モーダル状態でOKの待つ
		var onClickClose = false;
		var message	= "大決戦期間が終了しました。\n" +
						"大決戦を終了します。";
		

		InfoWindow.Show(
			(bool sel) =>
			{
				if (this == null)
				{
					return;
				}

				InfoWindow.Hide();
				Sound.SE.PlaySE("SE_FIX");
				// This flag does not let the loop finish normally, because Transition below stops
				// the coroutine in the same callback.
				onClickClose = true;
				MapTransitionDesc	desc = new MapTransitionDesc();
				desc._sceneName = "GreatBattleResult";
				desc._trasType = TransitionType.FadeWait;
				Transition(desc);
			},
			PanelCommonDialog.TitleType.None, null, message, "OK"  ,null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0, 0,
			true,
			true
		);
		while(!onClickClose) 
		{ 
			yield return null; 
		}
	}


	//=========================================================================
	// アプリケーションアップデート処理
	//=========================================================================
	private bool IsNeedApplicationUpdate()
	{
		// The app update step runs when AppInit.needSoftUpdate is set.
		return AppInit.needSoftUpdate;
	}

	private IEnumerator CoConfirmApplicationUpdate()
	{
		string	msg;
		{
			msg = Message.Get(Message.SystemInfo.NeedAppUpdate);
			// [REPLACE_00] in the message text is replaced with the store name.
			msg = msg.Replace("[REPLACE_00]", AppInit.StoreName);

			// A non-empty server message replaces the whole built text, store name included.
			if (AppInit.serverErrorMsg != string.Empty)
			{
				msg = AppInit.serverErrorMsg;
			}
		}

		// モーダル状態でOKの待つ
		InfoWindow.Show(
			(bool sel) => {
				if (this == null)
				{
					return;
				}

				Sound.SE.PlaySE("SE_FIX");
				// The store URL opens each time the button is pressed. The callback never ends the
				// wait below.
				Application.OpenURL(AppInit.StoreURL);
			},
			PanelCommonDialog.TitleType.None, string.Empty, msg, "アップデート"  ,null,
			false, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		// This coroutine never finishes, so CoMain never moves past this step and IsEnd stays
		// false.
		while(true) { yield return null; }
	}

	//=========================================================================
	// マスターデータの差し替え
	//=========================================================================
	private bool IsNeedMasterDataUpdate()
	{
		// The step runs whenever the master data version is not valid. It is also reached from
		// CoDayProceed on a master update result.
		return !DataManager.MasterDataVersionValid;
	}

	private IEnumerator CoConfirmMasterDataUpdate()
	{
		// The value is fixed at false, so the second button label passed below is always
		// string.Empty.
		bool		bCancelEnable= false;
		string		szMsg;
		{
			szMsg = Message.Get(Message.SystemInfo.NeedMasterUpdate);
		}

		// モーダル状態でOKの待つ
		bool	onClickClose = false;
		InfoWindow.Show (
			(bool sel) =>
			{
				if (this == null)
				{
					return;
				}

				// A true selection clears the map statics and transitions to the title. Any other
				// selection only ends the wait.
				if (sel)
				{
					Sound.SE.PlaySE("SE_FIX");

					SeqMap.ClearMapStaticValues();

					MapTransitionDesc	desc = new MapTransitionDesc();
					desc._sceneName = "TitleTop";
					desc._trasType = TransitionType.Fade;

					Transition(desc);
				}
				else
				{
					onClickClose = true;
				}

            },
			PanelCommonDialog.TitleType.None, string.Empty, szMsg, "OK", (bCancelEnable ? "CANCEL" : string.Empty),
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		while(!onClickClose) { yield return null; }
	}

	//=========================================================================
	// WebViewのダイアログ表示
	//=========================================================================
	private bool IsNeedInfoWebView()
	{
		// チュートリアル時には行わないので必ず先に
		if(SequenceManager.IsTutorial())
		{
			// The tutorial check comes before the static flag is read, so the flag stays set
			// during the tutorial.
			return false;
		}
		return s_needInfoWebView;
	}

	// ダイアログ表示
	//   Prefabのインスタンスから動的に生成する
	//   値などは、スクリプト内で初期化させる
	private IEnumerator CoShowWebView()
	{
		// The flag is cleared first, so the page is shown once per setting even if a transition
		// stops this coroutine.
		s_needInfoWebView = false;

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		// Webダイアログを表示
		PanelWebDialog webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		webDialog.name = "Panel_Web";
		bool onDone = false;
		MapTransitionDesc transDesc = null;
		webDialog._title = "INFORMATION";
		webDialog._url = DataManager.accessor.getWebURL(WebConstants.URL.Info);
		// Closing without a scene change sets transDesc to null. The transition callback below
		// stores the descriptor instead.
		webDialog._doneCallback = () =>
		{
			onDone = true;
			transDesc = null;
		};
		webDialog._transitionCallback = (MapTransitionDesc desc) =>
		{
			onDone = true;
			transDesc = desc;
		};
		webDialog.CreateAndBringin();

		while(!onDone)
		{
			// The dialog is driven from here each frame until one of the two callbacks fires.
			webDialog.UpdateOutside();
			yield return null;
		}
		WcUtil.SafeDestroyGameObject<PanelWebDialog>(ref webDialog);
			
		// シーン遷移が発生したら次のシーンへ
		if(transDesc != null)
		{
			// The descriptor goes through Transition, which stops CoMain, so later steps are
			// skipped.
			Transition(transDesc);
		}
	}

	//=========================================================================
	// ログインボーナス配布
	//=========================================================================
	private bool IsNeedLoginBonus()
	{
		if (SequenceManager.IsTutorial())
		{
			return false;
		}

		// The login bonus step runs only outside the tutorial and only when the session holds a
		// login bonus array.
		return DataManager.session.login_bonus != null;
	}

	private IEnumerator CoShowLoginBonus()
	{
		GameLoginBonus[] gaLoginBonusArr = DataManager.session.login_bonus;
		// Null entries are skipped. Each remaining bonus gets its own panel, which is fully shown
		// and destroyed before the next one.
		foreach(GameLoginBonus gaLoginBonus in gaLoginBonusArr)
		{
			if (gaLoginBonus == null)
			{
				continue;
			}
			BasePanelLoginBonus panelLoginBonus = CreateAndShowLoginBonus (gaLoginBonus);
			while (!panelLoginBonus.IsDone ()) {
				panelLoginBonus.UpdateOutside ();
				yield return null;
			}
			// After the loop the session is told that all bonuses were shown.
			WcUtil.SafeDestroyGameObject<BasePanelLoginBonus> (ref panelLoginBonus);
		}

		// 全部表示したら設定する
		DataManager.session.setLoginBonusShown();
	}

	private BasePanelLoginBonus CreateAndShowLoginBonus(GameLoginBonus info)
	{
		BasePanelLoginBonus ret = null;
		// Type 0 uses the normal panel. Any other type picks a prefab by bonus count: 5 or fewer
		// uses Row1, 6 to 10 uses Row2, and 11 or more uses Row3. For example, 7 entries pick
		// Row2.
		if(info.type == 0)
		{
			// 通常イベント
			PanelMapLoginBonus panel = WidgetUtil.Create<PanelMapLoginBonus>("2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonus", _goParent);
			ret = panel;
			panel.Init(new PanelMapLoginBonus.InitDesc());
			panel.Refresh(info);
			panel.Bringin();			
		}
		else
		{
			// 専用イベント
			int	amount = info.bonus_data.Length;
			string szPrefab = null;
			if(amount <= 5)
			{
				szPrefab = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow1";
			}
			else if(amount <= 10)
			{
				szPrefab = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow2";
			}
			else
			{
				szPrefab = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow3";
			}
			PanelMapLoginBonusEvent panel = WidgetUtil.Create<PanelMapLoginBonusEvent>(szPrefab, _goParent);
			ret = panel;
			panel.Init(new PanelMapLoginBonusEvent.InitDesc());
			panel.Refresh(info);
			panel.Bringin();
		}
		return ret;
	}

	private bool IsNeedPurchaseLoginBonus()
	{
		if (SequenceManager.IsTutorial())
		{
			return false;
		}

		return DataManager.session.purchase_login_bonus != null;
	}

	private IEnumerator CoShowLoginBonusPurchase()
	{
		PurchaseLoginBonus[] loginBonusArr = DataManager.session.purchase_login_bonus;
		foreach(PurchaseLoginBonus loginBonus in loginBonusArr)
		{
			if(loginBonus == null)
			{
				continue;
			}

			PanelMapLoginBonusPurchase panel = PanelMapLoginBonusPurchase.Create(_goParent);
			{
				PanelMapLoginBonusPurchase.InitDesc desc = new PanelMapLoginBonusPurchase.InitDesc();
				// Init runs before Refresh and Bringin, and all three run before the panel is
				// polled.
				panel.Init(desc);
			}
			panel.Refresh(loginBonus);
			panel.Bringin();
			while(!panel.IsDone()) 
			{
				panel.UpdateOutside();
				yield return null; 
			}
			WcUtil.SafeDestroyGameObject<PanelMapLoginBonusPurchase>(ref panel);		
		}

		// Setting the array to null makes IsNeedPurchaseLoginBonus false from now on.
		DataManager.session.purchase_login_bonus = null;
	}

	//=========================================================================
	// 各種説明
	//=========================================================================

	// 初回のみ通るダイアログ
	private bool IsNeedFirstDesc()
	{
		// The step is needed while the search first guide flag is not set.
		return !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SEARCHFIRST_GUIDE);
	}

	private IEnumerator CoFirstDesc()
	{
		bool onClickClose = false;
		// The second guide opens from the first guide's close callback, so the loop waits until
		// both are closed.
		FirstDesc.ShowFirstDesc( () =>
		{
			FirstDesc.ShowFirstDesc(
			() =>
			{
				onClickClose = true;
			}, eFirstDescID.TUTORIALEND_GUIDE, null, true);
		}, eFirstDescID.SEARCH_FIRST_GUIDE, null, true);

		while(!onClickClose)
		{
			yield return null;
		}
	}

	private bool IsNeedPotentialAbilityGuide()
	{
		if (SequenceManager.IsTutorial())
		{
			return false;
		}

		// The step runs only outside the tutorial and while the potential guide flag is not set.
		return (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_POTENTIAL_GUIDE));
	}

	private IEnumerator CoPotentialAbilityGuide()
	{
		bool onClickClose = false;

		FirstDesc.ShowFirstDesc( 
			()=>
			{
				onClickClose = true;
			},
			eFirstDescID.POTENTIAL_GUIDE,
			null,
			true
			);

		while (!onClickClose) {
			yield return null;
		}
	}

	private bool IsNeedBattleOptionGuide()
	{
		if( SequenceManager.IsTutorial() )
		{
			return false;
		}

		// A disabled battle option skips the guide even when its flag is unread.
		if( !BattleOptionManager.IsEnable(true) )
		{
			return false;
		}

		return ( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_BATTLE_OPTION_GUIDE ) );
	}

	private IEnumerator CoBattleOptionGuide()
	{
		bool onClickClose = false;

		FirstDesc.ShowFirstDesc(
			() =>
			{
				onClickClose = true;
			},
			eFirstDescID.BATTLE_OPTION_GUIDE,
			null,
			true
		);

		while (!onClickClose) {
			yield return null;
		}
	}

	//=========================================================================
	// ヘルパボーナス
	//=========================================================================
	private bool IsNeedHelperBonus()
	{
		if (SequenceManager.IsTutorial()) {
			return false;
		}

		// The helper bonus step runs only outside the tutorial and only when help_bonus is
		// present.
		return DataManager.session.help_bonus != null;
	}

	private IEnumerator CoConfirmCommonMsg(string msg)
	{
		// モーダル状態でOKの待つ
		bool	onClickClose = false;
		InfoWindow.Show (
			(bool sel) =>
			{
				// The selection is ignored, so any button press ends the wait.
				onClickClose = true;
			},
			PanelCommonDialog.TitleType.None, null, msg, "OK", null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		while(!onClickClose) { yield return null; }
	}

	// 30日ボーナスパックの継続購入ができるようになった案内
	private bool IsNeedMonthlyPurchaseInfo()
	{
		// The answer comes from the player's IsMonthlyPurchaseContinuosEnable.
		return DataManager.user.player.IsMonthlyPurchaseContinuosEnable();
	}

	private IEnumerator CoConfirmMontlyPurchase()
	{
		string msg = "30日ボーナスパックの継続購入ができるようになりました！\n（※現在の30日ボーナスパックの期限中のみ継続購入可）" +
						"\n\n" +
						"EXプレミアムパック/EXスタンダードパックを購入すると\n[ff4b4b]継続扱い[-]となり[ff4b4b]継続特典[-]が付きます。" +
						"\n\n" +
						"ショップへ移動しますか？";

		// モーダル状態でOKの待つ
		bool	onClickClose = false;
		InfoWindow.Show (
			(bool sel) =>
			{
				onClickClose = true;
				// Yes moves to the shop through SequenceManager directly, not through Transition.
				// This coroutine is not stopped here, and CoMain goes on after the wait.
				if (sel)
				{
					SequenceManager.ChangeSequence("Shop", TransitionType.Fade);
				}

			},
			PanelCommonDialog.TitleType.None, null, string.Format(msg), "OK", "いいえ",
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,0,
			true,
			true
		);

		while(!onClickClose) { yield return null; }
	}
	//=========================================================================
	// 再生成用コールバック
	//=========================================================================
	private void Reset()
	{
		// Unity calls Reset when the component is added or reset in the editor. It fills _goParent
		// with the scene object named Null_Production.
		_goParent = GameObject.Find("Null_Production");
	}
}
