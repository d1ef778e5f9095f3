/*
 * Runs the gacha screen as a state machine advanced once per frame from Update. It fetches the
 * lottery list from the server, waits for textures, builds the top icon list and picks a starting
 * gacha. It then idles in a tutorial, era, event, normal or era selection state that polls click
 * flags set by UI callbacks. Dialog and sub-screen states return to the idle state stored in
 * _CurIdleState, and the selection is shared through _selectedElemIdx into _gachaInfoList. A draw
 * goes through confirmation, the play request and a switch to the Reward sequence, and a box reset
 * goes through pack choice, the reset request and a result dialog.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ガチャ画面
/// </summary>
public class SeqLottery : MonoBehaviour
{
	// ------------------------------------------------------------
	// public
	public bool IsEndFadeIn() { return _stateMachine.CurrentState == GetCurIdleState(); }

	/// <summary>
	/// Returns the draw button from the shared gacha button manager, or null while no manager is
	/// registered.
	/// </summary>
	public GameObject GetGachaBtnObj()
	{
		LotteryGachaButtonManager gachaBtnMgr = LotteryCommonInterface._gachaBtnMgr;
		if (gachaBtnMgr != null)
			return gachaBtnMgr.GetLotteryBtn();
		return null;
	}

	// ------------------------------------------------------------
	// Unityコールバック
	private void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset. It fills the
		// serialized scene references by object name and rebinds the three header buttons to this
		// component's click handlers.
		_goNull = GameObject.Find("UI Root (2D)");
		_goNullPromoNormal = GameObject.Find("anchor_Banner");
		_promoElemEra = GameObject.FindObjectOfType<LotteryPromotionElemEra>();
		_promoElemEvent = GameObject.FindObjectOfType<LotteryPromotionElemEvent>();

		GameObject obj = null;
		obj = GameObject.Find("btnEcubeBuy");
		RegisterEventTrigger.ClearAndSetClick(obj, new EventDelegate(this.OnClickBuyECube));

		obj = GameObject.Find("btnLotteryRate");
		RegisterEventTrigger.ClearAndSetClick(obj, new EventDelegate(this.OnClickLotteryRate));

		obj = GameObject.Find("btn_info");
		RegisterEventTrigger.ClearAndSetClick(obj, new EventDelegate(this.OnClickLotteryContents));
	}

	// ------------------------------------------------------------
	private class UIInfo
	{
		/// <summary>
		/// Wraps one row of on/off flags for the screen parts, indexed by UIType.
		/// </summary>
		public UIInfo(bool[] arr)
		{
			_enableArr = arr;
		}
		/// <summary>
		/// Indexes the row by the enum's integer value, so each row must hold one flag per UIType
		/// member, twelve in all.
		/// </summary>
		public bool GetEnable(UIType e) { return _enableArr[(int)e]; }

		bool[] _enableArr;
	}

	// ------------------------------------------------------------
	enum State
	{
		/// <summary>
		/// The arrow notes list the states each one can move to; 初期状態 stands for whatever idle
		/// state is stored in _CurIdleState when the move happens.
		/// </summary>
		None = 0,
		HttpList,								// → WaitLoadRes
		WaitLoadRes,							// → Init
		Init,									// → GachaTutorial | ConfirmAdditionalPresent | 初期状態
		ConfirmAdditionalPresent,				// → 初期状態

		GachaTutorial,							// → ConfirmLottery
		GachaEvent,								// → BuyECube | ValidationWebViewReq
		GachaEra,								// → BuyECube | ConfirmLottery | LotteryContents | GachaEvent | To GachaSelectEra
		GachaNormal,							// → BuyECube | ConfirmLottery | LotteryContents
		GachaSelectEra,							// → BuyECube | LotteryContents | GachaEra | GachaEvent

		BuyECube,									// → 初期状態
		ValidationWebViewReq,						// → ConfirmLottery | 初期状態
		ConfirmLottery,								// → HttpLottery | GotoOtherScene | 初期状態
		ConfirmReset0,								// → ChoosePack | 初期状態
		ChoosePack,									// → HttpReset | 初期状態
		HttpReset,									// → ErrorReset | ResultReset0
		ErrorReset,									// → 初期状態
		ResultReset0,								// → GachaEra | (初期状態)

		CheckLotteryRate,						// → 初期状態
		WebViewContents,						// → 初期状態

		HttpLottery,							// → End
		Effect,
		TutorialDrama,
		TutorialLottery,

		GotoOtherScene,							// → リセット関連 | プレゼントボックス
		End,
	}

	// イベントによって参照可能な見た目上のステート
	// お知らせとかの枠系のリストに出るのがStateだとできなくて困っている
	enum UIStateType
	{
		/// <summary>
		/// SetActiveUIs uses these values as row indices into s_uiInfoArr, so the order here must
		/// match the row order there (Era, Event, EventPremium, Normal, Select, Tutorial, None).
		/// </summary>
		Era,
		Event,
		EventPremium,
		Normal,
		Select,
		Tutorial,
		None,
	}

	// UI部品の使用フラグ
	enum UIType
	{
		/// <summary>
		/// The order of these members is the column order of every bool row in s_uiInfoArr.
		/// </summary>
		PromoEra,
		PromoEvent,
		PromoNormal,
		NullSelectEra,
		NullLotBtns,
		ECubeBuyBtn,
		BGEraSelect,
		BGEra,
		BGEvent,
		BtnRate,
		BtnContents,
		PromoEventPremium,
	}

	/// <summary>
	/// Shows a one-button notice; closing it in any way moves the machine to the given state.
	/// </summary>
	private void ShowConfirmInfoWindow(State next, string msg)
	{
		InfoWindow.Show
		(
			(bool sel) => { _stateMachine.SetNextState(next); },
			PanelCommonDialog.TitleType.None, null, msg, "はい", null,
			true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
		);
	}

	/// <summary>
	/// Shows an error dialog; when it closes the game switches to the Map sequence and this screen
	/// moves to End.
	/// </summary>
	private void ShowErrorWindowAndGotoMap(string msg)
	{
		SystemWindow.SetErrorWindow(
			(bool res) =>
			{
				SequenceManager.ChangeSequence("Map");
				_stateMachine.SetNextState(State.End);
			}, msg);
	}

	/// <summary>
	/// Applies one visibility row from s_uiInfoArr to the screen parts, then refreshes the content
	/// for that layout. The index argument is read only for Event, EventPremium, Era and Normal.
	/// For None, Tutorial and Select no gacha entry is looked up, so callers may pass 0 or -1
	/// there.
	/// </summary>
	private void SetActiveUIs(UIStateType e, int selectedGachaInfoIdx)
	{
		UIInfo elem = s_uiInfoArr[(int)e];

		// パーツ活性非活性
		if (_promoElemEra != null)
			_promoElemEra.SetActiveImpl(elem.GetEnable(UIType.PromoEra));
		if (_promoElemEvent != null)
			_promoElemEvent.SetActiveImpl(elem.GetEnable(UIType.PromoEvent));

		WidgetUtil.SafeSetActive(_promoElemEventPremium, elem.GetEnable(UIType.PromoEventPremium));
		WidgetUtil.SafeSetActive(_promoElemNormal, elem.GetEnable(UIType.PromoNormal));
		LotteryCommonInterface.SetActiveNullEraSelect(elem.GetEnable(UIType.NullSelectEra));
		LotteryCommonInterface.SetActivePlayLotBtns(elem.GetEnable(UIType.NullLotBtns));
		LotteryCommonInterface.EnableECubeBtn(elem.GetEnable(UIType.ECubeBuyBtn));
		LotteryCommonInterface.SetActiveLotRateBtn(elem.GetEnable(UIType.BtnRate));
		// The owned-item panel is shown for every layout, including None.
		WidgetUtil.SafeSetActive(LotteryCommonInterface._ownItem, true);
		WidgetUtil.SafeSetActive(LotteryCommonInterface._panelBGEraSelect, elem.GetEnable(UIType.BGEra));	// Eraと一緒
		WidgetUtil.SafeSetActive(LotteryCommonInterface._panelBGEraSelect, elem.GetEnable(UIType.BGEraSelect));
		WidgetUtil.SafeSetActive(LotteryCommonInterface._panelBGEra, elem.GetEnable(UIType.BGEra));
		WidgetUtil.SafeSetActive(LotteryCommonInterface._panelBGEvent, elem.GetEnable(UIType.BGEvent));
		LotteryCommonInterface.SetActiveLotContentsBtn(elem.GetEnable(UIType.BtnContents));

		GachaInfo gachaInfo = null;

		// Webview用ここから-------
		if (e == UIStateType.Event || e == UIStateType.EventPremium)
		{
			// Event layouts hide the standard draw buttons, the cube purchase button and the
			// contents button, and use webview buttons for the selected event instead.
			LotteryCommonInterface._gachaBtnMgr.EnableButtonAll(false);	// ガチャ挟間ボタン無し
			LotteryCommonInterface.EnableECubeBtn(false);					// E3キューブ無し
			LotteryCommonInterface.SetActiveLotContentsBtn(false);			// ガチャ挟間詳細ボタン無し
			gachaInfo = _gachaInfoList[selectedGachaInfoIdx];
			SetActiveEventGachaBtns(gachaInfo);								// Webviewボタンをセット
		}
		else if (e == UIStateType.Era || e == UIStateType.Normal)
		{
			LotteryCommonInterface._gachaBtnMgr.EnableButtonAll(true);
			// Era and Normal layouts restore the standard buttons and remove any webview buttons
			// left over from an event layout.
			LotteryCommonInterface._webviewBtns.DeleteWebView(); // webviewボタンを削除

			// Webviewの表示しないときでも情報が必要
			gachaInfo = _gachaInfoList[selectedGachaInfoIdx];
			// The button manager is refreshed with the selected entry even though no webview is
			// shown, so its draw buttons match that gacha.
			LotteryGachaButtonManager btnMgr = LotteryCommonInterface._gachaBtnMgr;
			if (btnMgr != null)
				btnMgr.Refresh(gachaInfo);
		}
		// Webview用ここまで-------

		if (e == UIStateType.Era)
		{
			if (_promoElemEra != null)
				_promoElemEra.RefreshAndPlay(gachaInfo, _dispLotteryCache);
		}
		else if (e == UIStateType.Event)
		{
			if (_promoElemEvent != null)
				_promoElemEvent.RefreshAndPlay(gachaInfo);
		}
		else if (e == UIStateType.EventPremium)
		{
			// The premium event panel and the normal panel come from the same prefab under
			// _goNullPromoNormal. Each is created on first use and kept in its own field for later
			// calls.
			if (_promoElemEventPremium == null)
				_promoElemEventPremium = WidgetUtil.Create<LotteryPromotionElemNormal>("2D_WC/Prefab/Lottery/LotteryPromoNormal", _goNullPromoNormal);
			if (_promoElemEventPremium != null)
				_promoElemEventPremium.RefreshAndPlay(gachaInfo);
		}
		else if (e == UIStateType.Normal)
		{
			if (_promoElemNormal == null)
				_promoElemNormal = WidgetUtil.Create<LotteryPromotionElemNormal>("2D_WC/Prefab/Lottery/LotteryPromoNormal", _goNullPromoNormal);
			if (_promoElemNormal != null)
				_promoElemNormal.RefreshAndPlay(gachaInfo);
		}
		else if (e == UIStateType.Select)
		{
			// The era list is built only on the first visit to the Select layout. The flag is
			// never cleared, so later visits reuse the list built the first time.
			if (!_bEraScrollViewRefreshDone)
			{
				_bEraScrollViewRefreshDone = true;
				LotteryEraScrollView scrollView = LotteryCommonInterface._eraScrollView;
				LotteryEraScrollView.InitDesc scrollInitDesc = new LotteryEraScrollView.InitDesc();
				scrollInitDesc._onClickElem = OnClickEraElem;
				scrollView.Init(scrollInitDesc);

				List<GachaSimpleInfo> liSimpleInfo = DataManager.lottery.gacha_simple_info;

				List<GachaSimpleInfo> liList = new List<GachaSimpleInfo>();
				daEpisode episode = DataManager.episode;
				// Keeps only simple infos that are non-null, have a condition, and whose condition
				// id exists as a Main quest episode; the others are left out of the scroll list.
				foreach (GachaSimpleInfo info in liSimpleInfo)
				{
					if (info == null)
						continue;
					GachaSimpleInfo.Condition condition = info.condition;
					if (condition == null)
						continue;
					if (!episode.DoExist(condition.id, QuestType.Main))
						continue;
					liList.Add(info);
				}

				scrollView.Refresh(liList, _dispLotteryCache);
			}
		}
	}

	private void SetActiveEventGachaBtns(GachaInfo gachaInfo)
	{
		// Webviewボタンを表示する
		GameObject uiCamObj = GameObject.Find("UI_Camera");
		// If the UI camera object or its Camera component is missing, no webview buttons are
		// created and the method returns quietly.
		if (uiCamObj == null)
			return;

		Camera uiCamera = uiCamObj.GetComponent<Camera>();
		if (uiCamera == null)
			return;

		LotteryCommonInterface._webviewBtns.CreateWebView(uiCamera, gachaInfo.type, gachaInfo.gacha_id, null);
	}

	private void SetActiveUIsForTutorial()
	{
		// The Tutorial row turns on only the draw button area. The tutorial promo panel and a
		// tutorial-specific button refresh are added on top of it.
		SetActiveUIs(UIStateType.Tutorial, 0);

		// NOTE
		// プレゼント配布&初回ガチャ専用ボタン
		{
			WidgetUtil.Create<LotteryPromotionElemTutorial>("2D_WC/Prefab/Lottery/LotteryPromoTutorial", _goNull);
		}

		// NOTE
		// 初回ガチャ侵入可能ボタンの更新
		LotteryGachaButtonManager gachaBtnMgr = LotteryCommonInterface._gachaBtnMgr;
		if (gachaBtnMgr != null)
		{
			gachaBtnMgr.RefreshTutorial();
			// The manager is initialised again after RefreshTutorial so its buttons report clicks
			// to OnClickLottery.
			LotteryGachaButtonManager.InitDesc btnInitDesc = new LotteryGachaButtonManager.InitDesc();
			btnInitDesc._onClickBtn = OnClickLottery;
			gachaBtnMgr.Init(btnInitDesc);
		}
	}

	void Awake()
	{
		// The machine starts in HttpList, so the list request is the first thing that runs. Each
		// state is registered with an enter handler and optionally an update and an exit handler.
		_stateMachine = new StateMachine<State>(State.HttpList, this.ToString());
		_stateMachine.Add(State.HttpList, ST_HttpList_Enter);
		_stateMachine.Add(State.WaitLoadRes, ST_WaitLoadRes_Enter, ST_WaitLoadRes);
		_stateMachine.Add(State.Init, ST_Init_Enter, ST_Init);
		_stateMachine.Add(State.ConfirmAdditionalPresent, ST_ConfirmAdditionalPresent_Enter);
		_stateMachine.Add(State.GachaTutorial, ST_GachaTutorial_Enter, ST_GachaTutorial);

		_stateMachine.Add(State.GachaEra, ST_GachaEra_Enter, ST_GachaEra);
		_stateMachine.Add(State.GachaEvent, ST_GachaEvent_Enter, ST_GachaEvent, ST_GachaEvent_Exit);
		_stateMachine.Add(State.GachaNormal, ST_GachaNormal_Enter, ST_GachaNormal);
		_stateMachine.Add(State.GachaSelectEra, ST_GachaSelectEra_Enter, ST_GachaSelectEra);

		_stateMachine.Add(State.BuyECube, ST_BuyECube_Enter, ST_BuyECube, ST_BuyECube_Exit);
		_stateMachine.Add(State.ValidationWebViewReq, ST_ValidationWebViewReq_Enter);
		_stateMachine.Add(State.ConfirmLottery, ST_ConfirmLottery_Enter, null, ST_ConfirmLottery_Exit);

		_stateMachine.Add(State.ConfirmReset0, ST_ConfirmReset_Enter);
		_stateMachine.Add(State.ChoosePack, ST_ChoosePack_Enter, ST_ChoosePack, ST_ChoosePack_Exit);
		_stateMachine.Add(State.HttpReset, ST_HttpReset_Enter);
		_stateMachine.Add(State.ErrorReset, ST_ErrorReset_Enter);
		_stateMachine.Add(State.ResultReset0, ST_ResultReset0_Enter);

		_stateMachine.Add(State.CheckLotteryRate, ST_CheckLotteryRate_Enter, ST_CheckLotteryRate, ST_CheckLotteryRate_Exit);
		_stateMachine.Add(State.WebViewContents, ST_WebViewContents_Enter, ST_WebViewContents, ST_WebViewContents_Exit);

		_stateMachine.Add(State.HttpLottery, ST_HttpLottery_Enter);

		_stateMachine.Add(State.End, ST_End_Enter);
	}

	void Start()
	{
		// Coming back from the Reward sequence cross-fades the BGM over one second; any other
		// entry starts it at once.
		if (SequenceManager.GetLastSequenceName() == "Reward")
		{
			Sound.BGM.CrossFade("BGM_QUIZ", 1f);
		}
		else
		{
			Sound.BGM.Play("BGM_QUIZ", 0.0f);
		}

		// NOTE:
		// 完全な裏技的対応(そのうち直されるであろうものに対してのhack)
		WidgetUtil.SafeSetActive(LotteryCommonInterface._rateScrollview, false);

		// The era promo panel receives OnClickReset as its reset-button callback, which is how the
		// box reset flow begins.
		if (_promoElemEra != null)
		{
			LotteryPromotionElemEra.InitDesc promoInitDesc = new LotteryPromotionElemEra.InitDesc();
			promoInitDesc._onClickReset = OnClickReset;
			_promoElemEra.Init(promoInitDesc);
		}
	}

	void Update()
	{
		// Every piece of screen logic runs through here, one state update per frame.
		_stateMachine.Update();
	}

	void ResetFlg()
	{
		// Most state enter handlers call this so that clicks made in an earlier state do not
		// trigger a move in the new one. It also sets _substate back to 0.
		_onClickEra = false;
		_onClickBuyECube = false;
		_onClickExit = false;
		_onClickLotteryTop = false;
		_onClickPlayLottery = false;
		_onClickReset = false;
		_onClickShowLotRate = false;
		_onClickShowLotContents = false;
		_substate = 0;
	}

	State GetCurIdleState()
	{
		// Dialog callbacks and sub-screens use this to return to the idle screen that opened them.
		return _CurIdleState;
	}

	void ST_HttpList_Enter()
	{
		// The list is fetched again on every visit to the screen, and all click flags start
		// cleared.
		ResetFlg();
		SendGetLotteryList();
	}

	void SendGetLotteryList()
	{
		SequenceManager.ShowProgressIcon(true);
		// The callback clears the progress icon even when the screen is gone. The this == null
		// test uses Unity's overloaded equality, which is true for a destroyed component, so a
		// late reply does nothing further.
		DataManager.accessor.GetLotteryList((DP_RESULT result) =>
		{
			SequenceManager.ShowProgressIcon(false);

			if (this == null)
				return;
			if (result == DP_RESULT.OK)
			{
				GachaInfo[] giList = DataManager.lottery.gacha_list;
				// The display cache is rebuilt from the freshly received list before texture
				// waiting begins.
				_dispLotteryCache = new DispLotteryCache(giList);
				_stateMachine.SetNextState(State.WaitLoadRes);
			}
			else
			{
				string msg = Message.Get(Message.Error.LotteryListFail);
				ShowErrorWindowAndGotoMap(msg);
			}
		});
	}

	/// <summary>
	/// Clears flags again, so nothing clicked during the request carries over.
	/// </summary>
	void ST_WaitLoadRes_Enter()
	{
		ResetFlg();
	}

	void ST_WaitLoadRes()
	{
		// NOTE
		// テクスチャのロード待ち
		if (TextureManager.IsLoadFinish() == false)
			return;

		// Moves on only after TextureManager reports that loading has finished, checked once per
		// frame.
		_stateMachine.SetNextStateImmediate(State.Init);
	}

	void ST_Init_Enter()
	{
		// Clears click flags before the screen is built in ST_Init.
		ResetFlg();

		// デバッグまたはサーバーがバグってnullを送られたら落ちないように
		var gachaList = DataManager.lottery.gacha_list;
		if (gachaList == null)
			return;
	}

	// 挟間全体の初期化
	void ST_Init()
	{
		// Builds the whole screen once and always leaves the state before returning, so it does
		// not run twice.
		LotteryTopIconScrollView topIconScrollView = LotteryCommonInterface._topIconScrollView;

		_gachaInfoList.Clear();
		_gachaInfoList.AddRange(DataManager.lottery.gacha_list);
		// Sorts newest start time first. Comparing b to a reverses the order; start times 100 and
		// 200 end up as 200 then 100.
		_gachaInfoList.Sort((GachaInfo a, GachaInfo b) => { return b.starttime.CompareTo(a.starttime); });

		List<DispLotteryTopIcon> liDispTopIcon = _dispTopIconList;
		liDispTopIcon.Clear();
		// Adds one top icon per Event gacha, in the sorted order, then one Era icon and one Normal
		// icon, both with gacha id -1 and end time 0. Two event gachas therefore give four icons.
		foreach (GachaInfo fetchedInfo in _gachaInfoList)
		{
			if (fetchedInfo.type != GachaInfo.LotteryType.Event)
				continue;
			DispLotteryTopIcon diInfo = new DispLotteryTopIcon(DispLotteryTopIcon.Category.Event, fetchedInfo.gacha_id, fetchedInfo.GetEndTime());
			liDispTopIcon.Add(diInfo);
		}
		liDispTopIcon.Add(new DispLotteryTopIcon(DispLotteryTopIcon.Category.Era, -1, 0));
		liDispTopIcon.Add(new DispLotteryTopIcon(DispLotteryTopIcon.Category.Normal, -1, 0));

		LotteryTopIconScrollView.InitDesc topIconInitDesc = new LotteryTopIconScrollView.InitDesc();
		topIconInitDesc._onClickElem = OnClickTopIcon;
		topIconScrollView.Init(topIconInitDesc);
		topIconScrollView.Refresh(liDispTopIcon);

		LotteryGachaButtonManager gachaBtnMgr = LotteryCommonInterface._gachaBtnMgr;
		if (gachaBtnMgr != null)
		{
			LotteryGachaButtonManager.InitDesc btnInitDesc = new LotteryGachaButtonManager.InitDesc();
			btnInitDesc._onClickBtn = OnClickLottery;
			gachaBtnMgr.Init(btnInitDesc);
		}

		// The owned-item panel is refreshed but hidden here; SetActiveUIs turns it on when a
		// layout is applied.
		PanelLotteryOwnItem ownItem_ = LotteryCommonInterface._ownItem;
		if (ownItem_ != null)
		{
			ownItem_.Refresh();
			ownItem_.cachedGameObject.SetActive(false);
		}

		if (SequenceManager.IsTutorial())
		{
			// The tutorial controller is a component on this same GameObject.
			_lotteryTutorial = GetComponent<SeqLotteryTutorial>();
			_lotteryTutorial.StartTutorial();
		}

		// Picks the starting entry in three steps: the type and id requested through
		// LotteryGlobalParam; otherwise the first entry with center set; otherwise index 0. For
		// example, if the requested id is absent and the third entry is centered, index 2 is
		// chosen.
		GachaInfo.LotteryType targetType = LotteryGlobalParam.GetLotType();
		int targetGachaID = LotteryGlobalParam.GetGachaID();
		int targetElemIdx = _gachaInfoList.FindIndex(p => { return p != null && p.type == targetType && p.gacha_id == targetGachaID; });
		if (targetElemIdx == -1)
			targetElemIdx = _gachaInfoList.FindIndex(p => { return p != null && p.center; });
		if (targetElemIdx == -1)
			targetElemIdx = 0;
		_selectedElemIdx = targetElemIdx;

		GachaInfo selectedGachaInfo = _gachaInfoList[_selectedElemIdx];
		topIconScrollView.ForceSelect(selectedGachaInfo);

		// The top icon selection is only tracked for event gachas, because GachaEvent_Enter reads
		// its gacha id.
		if (selectedGachaInfo.type == GachaInfo.LotteryType.Event)
			_selectedDispTopIcon = _dispTopIconList.Find(p => { return p != null && p._category == DispLotteryTopIcon.Category.Event && p._gachaID == selectedGachaInfo.gacha_id; });
		else
			_selectedDispTopIcon = null;

		// For an era gacha the matching simple info is stored, because GachaEra_Enter finds its
		// list index through that record.
		if (selectedGachaInfo.type == GachaInfo.LotteryType.Era)
		{
			List<GachaSimpleInfo> liSimpleInfo = DataManager.lottery.gacha_simple_info;
			_selectedGachaSimpleInfo = liSimpleInfo.Find(p => { return p != null && p.gacha_id == selectedGachaInfo.gacha_id; });
		}
		else
		{
			_selectedGachaSimpleInfo = null;
		}

		// NOTE 遷移ごとの最初になるUI
		if (SequenceManager.IsTutorial())
		{
			// The tutorial has priority, then presents still pending from an earlier draw, then
			// the normal entry screen.
			_stateMachine.SetNextStateImmediate(State.GachaTutorial);
		}
		else if (s_additionalPresentArr != null)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmAdditionalPresent);
		}
		else
		{
			SetInitialStateImmediate();
		}

		LotteryCommonInterface.PlayTweenTitle();

		// NOTE: 戻るボタンがきかないように
		SequenceManager.FinishTransition();
	}

	private void SetInitialStateImmediate()
	{
		// Picks the first idle state from how the screen was reached. The listed entry routes
		// follow the selected gacha's type, and Tutorial or any other transition type always opens
		// the normal gacha.
		GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
		LotteryGlobalParam.TransitionType e = LotteryGlobalParam.GetTransitionType();

		switch (e)
		{
		case LotteryGlobalParam.TransitionType.MainMenu:
		case LotteryGlobalParam.TransitionType.PastMap:
		case LotteryGlobalParam.TransitionType.EventPage:
		case LotteryGlobalParam.TransitionType.HomeInfoBanner:
		case LotteryGlobalParam.TransitionType.Reward:
			if (gachaInfo.type == GachaInfo.LotteryType.Era)
				_stateMachine.SetNextStateImmediate(State.GachaEra);
			else if (gachaInfo.type == GachaInfo.LotteryType.Event)
				_stateMachine.SetNextStateImmediate(State.GachaEvent);
			else
				_stateMachine.SetNextStateImmediate(State.GachaNormal);
			break;	
		case LotteryGlobalParam.TransitionType.Tutorial:
		default:
			_stateMachine.SetNextStateImmediate(State.GachaNormal);
			break;
		}
	}

	void ST_ConfirmAdditionalPresent_Enter()
	{
		// All parts are hidden with the None row while the present dialog is up.
		ResetFlg();
		SetActiveUIs(UIStateType.None, 0);

		// The pending list is copied and the static is cleared before the dialog is shown, so
		// these presents are announced only once. Closing the dialog continues to the usual first
		// idle state.
		List<ItemDetail> liItemDetail = new List<ItemDetail>(s_additionalPresentArr);
		s_additionalPresentArr = null;

		AlignWindow.AlignMessage alignMsg = ItemDetailParam.GetRewardAlignMessage(liItemDetail);
		alignMsg.message = Message.Get(Message.GameInfo.AdditionalPresent);
		AlignWindow.Show
		(
			(bool ret) => { SetInitialStateImmediate(); },
			PanelCommonDialog.TitleType.None, null, alignMsg.message, "OK", null, alignMsg.param,
			true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true
		);
	}

	void ST_GachaTutorial_Enter()
	{
		ResetFlg();
		// Marks the tutorial screen as the idle state, so confirmation dialogs come back here.
		_CurIdleState = State.GachaTutorial;
		_oldSelectedElemIdx = _selectedElemIdx;

		// NOTE
		// 疑似的にこの画面にいる状態にさせる
		SetActiveUIsForTutorial();
	}

	void ST_GachaTutorial()
	{
		// The only way out of the tutorial screen is a draw button, which leads to the
		// confirmation flow.
		if (_onClickPlayLottery)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmLottery);
		}
	}

	void ST_GachaEvent_Enter()
	{
		ResetFlg();
		// Needs _selectedDispTopIcon set, either by ST_Init or by a top icon click. If no event
		// gacha with that id is found, the current index is kept.
		_CurIdleState = State.GachaEvent;

		int selectedGachaID = _selectedDispTopIcon._gachaID;
		int foundElemIdx = _gachaInfoList.FindIndex(p => { return p.IsEventGacha() && p.gacha_id == selectedGachaID; });
		if (0 <= foundElemIdx && foundElemIdx < _gachaInfoList.Count)
		{
			_selectedElemIdx = foundElemIdx;
		}
		_oldSelectedElemIdx = _selectedElemIdx;

		// Hides every part first; the event layout is applied later in the update once any guide
		// has been closed.
		SetActiveUIs(UIStateType.None, 0);

		var gachaInfo = _gachaInfoList[_selectedElemIdx];
		// Substate 0 shows the step-up guide first; substate 2 goes straight to building the
		// layout.
		if (IsNeedFirstDescStepup(gachaInfo))
		{
			_substate = 0;
		}
		else
		{
			_substate = 2;
		}
	}

	void ST_GachaEvent_Exit()
	{
		// Removes the webview buttons when leaving the event screen for any other state.
		LotteryCommonInterface._webviewBtns.DeleteWebView(); // webviewボタンを削除

	}

	// NOTE
	// ステップアップガチャのチュートリアル
	bool IsNeedFirstDescStepup(GachaInfo gachaInfo)
	{
		// Returns true only when the gacha has a button array, the player has not yet read the
		// step-up guide, and at least one button is a step-up button.
		if (gachaInfo == null)
			return false;
		GachaButtonInfo[] btnArr = gachaInfo.button;
		if (btnArr == null)
			return false;
		var userFlag = DataManager.user.player;
		if (userFlag.CheckClientFlag(USER_FLAGS.READ_LOTTERYSTEPUP_GUIDE))
			return false;

		return btnArr.Any(p => { return p.IsStepup(); });
	}

	// イベントガチャの更新部分
	void ST_GachaEvent()
	{
		// Substate steps: 0 opens the guide and moves to 1, which waits; the guide's close
		// callback sets 2; 2 builds the layout and moves to 3; 3 polls for clicks every frame.
		if (_substate == 0)
		{
			_substate = 1;
			FirstDesc.ShowFirstDesc(() =>
				{
					_substate = 2;
					if (this == null)
						return;
				},
				eFirstDescID.LOTTERY_STEPUP_GUIDE
			);
		}
		else if (_substate == 2)
		{
			// Clears clicks made while the guide was open before the layout becomes interactive.
			ResetFlg();

			GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
			// An entry with a picture uses the premium layout; an entry without one uses the plain
			// event layout.
			if (gachaInfo.picture != null) // conponentのphototext_infoに写真の名称を入れてください
			{
				SetActiveUIs(UIStateType.EventPremium, _selectedElemIdx);
			}
			else
			{
				SetActiveUIs(UIStateType.Event, _selectedElemIdx);
			}

			_substate = 3;
		}
		else if (_substate == 3)
		{
			ST_GachaEventCheckTransition();
		}
	}

	void ST_GachaEventCheckTransition()
	{
		// Checks are made in a fixed priority: exit or Android back, cube purchase, rates,
		// contents, draw, then top icon. Only the first match acts in a given frame.
		if (_onClickExit || SequenceManager.IsAndroidBack())
		{
			SequenceManager.ChangeSequence("Map");
			_stateMachine.SetNextStateImmediate(State.End);
			return;
		}

		if (_onClickBuyECube)
		{
			_stateMachine.SetNextStateImmediate(State.BuyECube);
			return;
		}
		else if (LotteryGlobalParam.IsClickBuyECube())
		{
			// Webviewから戻ってきた
			LotteryGlobalParam.SetClickBuyECube(false);
			_stateMachine.SetNextStateImmediate(State.BuyECube);
			return;
		}

		if (_onClickShowLotRate)
		{
			_stateMachine.SetNextStateImmediate(State.CheckLotteryRate);
			return;
		}

		if (_onClickShowLotContents)
		{
			_stateMachine.SetNextStateImmediate(State.WebViewContents);
			return;
		}
		else if (LotteryGlobalParam.IsClickContents())
		{
			// Webviewから戻ってきた
			LotteryGlobalParam.SetClickContents(false);
			_stateMachine.SetNextStateImmediate(State.WebViewContents);
			return;
		}

		if (_onClickPlayLottery)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmLottery);
			return;
		}
		else if (LotteryGlobalParam.IsAnyPlayLotInfo())
		{
			// A draw requested from the webview is checked against the current selection in
			// ValidationWebViewReq before any confirmation.
			_stateMachine.SetNextStateImmediate(State.ValidationWebViewReq);
			return;
		}

		if (_onClickLotteryTop)
		{
			// The flag is cleared by hand because choosing another event keeps this state, and no
			// enter handler runs to call ResetFlg.
			_onClickLotteryTop = false;

			DispLotteryTopIcon.Category category = _selectedDispTopIcon._category;
			if (category == DispLotteryTopIcon.Category.Event)
			{
				int selectedGachaID = _selectedDispTopIcon._gachaID;
				_selectedElemIdx = _gachaInfoList.FindIndex(p => { return p.IsEventGacha() && p.gacha_id == selectedGachaID; });

				// The screen is rebuilt only when a different event was chosen; clicking the
				// current event's icon does nothing.
				if (_selectedElemIdx != _oldSelectedElemIdx)
				{
					RefreshEventGacha(_selectedElemIdx, _oldSelectedElemIdx, _gachaInfoList);
					_oldSelectedElemIdx = _selectedElemIdx;
				}
			}
			else if (category == DispLotteryTopIcon.Category.Era)
			{
				_stateMachine.SetNextStateImmediate(State.GachaSelectEra);
			}
			else if (category == DispLotteryTopIcon.Category.Normal)
			{
				_stateMachine.SetNextStateImmediate(State.GachaNormal);
			}
			else
			{
				// エラー
			}

			return;
		}
	}

	/// <summary>
	/// If the new and old entries differ in whether they have a picture, the full layout is rebuilt
	/// for the other kind. Otherwise only the billboard and the webview buttons are refreshed. The
	/// current entry is read at _selectedElemIdx, which the single caller has just set to the new
	/// index.
	/// </summary>
	void RefreshEventGacha(int newElemidx, int oldElemIdx, List<GachaInfo> gachaInfoList)
	{
		GachaInfo oldInfo = gachaInfoList[oldElemIdx];
		GachaInfo currentInfo = gachaInfoList[_selectedElemIdx];

		if ((currentInfo.picture != null && oldInfo.picture == null) || (currentInfo.picture == null && oldInfo.picture != null))
		{
			if (currentInfo.picture != null)
				SetActiveUIs(UIStateType.EventPremium, newElemidx);
			else
				SetActiveUIs(UIStateType.Event, newElemidx);
		}
		else
		{
			// 通常ビルボード切り替え
			if (currentInfo.picture != null)
				_promoElemEventPremium.RefreshAndPlay(currentInfo);
			else if (_promoElemEvent != null)
				_promoElemEvent.RefreshAndPlay(currentInfo);

			// Webviewボタン切り替え
			SetActiveEventGachaBtns(currentInfo);

		}
	}

	void ST_GachaEra_Enter()
	{
		ResetFlg();
		// Needs _selectedGachaSimpleInfo set, by ST_Init or by a click in the era list. If no era
		// gacha with that id exists, the previous index is kept.
		_CurIdleState = State.GachaEra;

		// NOTE
		// SimpleInfoの情報を使ってGachaInfoのインデックスを設定
		int gachaID = _selectedGachaSimpleInfo.gacha_id;
		int foundElemIdx = _gachaInfoList.FindIndex(p => { return p.type == GachaInfo.LotteryType.Era && p.gacha_id == gachaID; });
		if (0 <= foundElemIdx && foundElemIdx < _gachaInfoList.Count)
		{
			_selectedElemIdx = foundElemIdx;
		}
		// Unlike the event screen, the era layout is shown before the story guide, so the guide
		// opens over it.
		SetActiveUIs(UIStateType.Era, _selectedElemIdx);
		// Substate 0 opens the story guide; substate 3 skips it and starts polling at once.
		if (IsNeedFirstDescEra())
		{
			_substate = 0;
		}
		else
		{
			_substate = 3;
		}
	}

	bool IsNeedFirstDescEra()
	{
		var userFlags = DataManager.user.player;
		// Returns true while the player has not read the story guide flag.
		return userFlags.CheckClientFlag(USER_FLAGS.READ_LOTTERYSTORY_GUIDE) == false;
	}

	void ST_GachaEra()
	{
		if (_substate == 0)
		{
			_substate = 1;
			FirstDesc.ShowFirstDesc(() =>
				{
					_substate = 2;
					if (this == null)
						return;
				},
				eFirstDescID.LOTTERY_STORY_GUIDE
			);
		}
		else if (_substate == 2)
		{
			// Clears clicks made while the guide was open, then starts polling.
			ResetFlg();
			_substate = 3;
		}
		else if (_substate == 3)
		{
			ST_GachaEraCheckTransition();
		}
	}

	void ST_GachaEraCheckTransition()
	{
		// Exit or back from an era goes back to the era selection list, not to the Map.
		if (_onClickExit || SequenceManager.IsAndroidBack())
		{
			_stateMachine.SetNextStateImmediate(State.GachaSelectEra);
			return;
		}

		if (_onClickBuyECube)
		{
			_stateMachine.SetNextStateImmediate(State.BuyECube);
			return;
		}

		if (_onClickShowLotRate)
		{
			_stateMachine.SetNextStateImmediate(State.CheckLotteryRate);
			return;
		}

		if (_onClickShowLotContents)
		{
			_stateMachine.SetNextStateImmediate(State.WebViewContents);
			return;
		}

		// Reset is offered only in this state; the flag comes from the era promo panel's reset
		// button.
		if (_onClickReset)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmReset0);
			return;
		}
		
		if (_onClickPlayLottery)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmLottery);
			return;
		}

		if (_onClickLotteryTop)
		{
			// Choosing the Era icon again from inside an era returns to the selection list.
			DispLotteryTopIcon.Category category = _selectedDispTopIcon._category;
			if (category == DispLotteryTopIcon.Category.Era)
			{
				_stateMachine.SetNextStateImmediate(State.GachaSelectEra);
			}
			else if (category == DispLotteryTopIcon.Category.Event)
			{
				_stateMachine.SetNextStateImmediate(State.GachaEvent);
			}
			else if (category == DispLotteryTopIcon.Category.Normal)
			{
				_stateMachine.SetNextStateImmediate(State.GachaNormal);
			}
			else
			{
				// エラー
			}

			return;
		}
	}

	void ST_GachaNormal_Enter()
	{
		ResetFlg();
		_CurIdleState = State.GachaNormal;
		// -1 when no Normal gacha exists. The screen then shows no gacha parts.
		_selectedElemIdx = _gachaInfoList.FindIndex(p => { return p.type == GachaInfo.LotteryType.Normal; });
		if (_selectedElemIdx < 0)
			SetActiveUIs(UIStateType.None, 0);
		else
			SetActiveUIs(UIStateType.Normal, _selectedElemIdx);
	}


	void ST_GachaNormal()
	{
		// Exit or back from the normal screen leaves for the Map.
		if (_onClickExit || SequenceManager.IsAndroidBack())
		{
			SequenceManager.ChangeSequence("Map");
			_stateMachine.SetNextStateImmediate(State.End);
			return;
		}

		if (_onClickBuyECube)
		{
			_stateMachine.SetNextStateImmediate(State.BuyECube);
			return;
		}

		if (_onClickPlayLottery)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmLottery);
			return;
		}

		if (_onClickLotteryTop)
		{
			// Clicking the Normal icon while already here changes nothing.
			if (_selectedDispTopIcon._category != DispLotteryTopIcon.Category.Normal)
			{
				DispLotteryTopIcon.Category category = _selectedDispTopIcon._category;
				if (category == DispLotteryTopIcon.Category.Era)
				{
					_stateMachine.SetNextStateImmediate(State.GachaSelectEra);
				}
				else if (category == DispLotteryTopIcon.Category.Event)
				{
					_stateMachine.SetNextStateImmediate(State.GachaEvent);
				}
				else
				{
					// エラー
				}
			}
			return;
		}
	}

	void ST_GachaSelectEra_Enter()
	{
		ResetFlg();
		// With index -1 the selection check in OnClickLottery and OnClickReset rejects their
		// clicks until an era is chosen.
		_CurIdleState = State.GachaSelectEra;
		_selectedElemIdx = -1;
		SetActiveUIs(UIStateType.Select, _selectedElemIdx);
	}


	void ST_GachaSelectEra()
	{
		if (_onClickExit || SequenceManager.IsAndroidBack())
		{
			SequenceManager.ChangeSequence("Map");
			_stateMachine.SetNextStateImmediate(State.End);
			return;
		}

		// An era chosen in the list has already been stored by OnClickEraElem; GachaEra_Enter
		// looks up its index.
		if (_onClickEra)
		{
			_stateMachine.SetNextStateImmediate(State.GachaEra);
			return;
		}

		if (_onClickLotteryTop)
		{
			if (_selectedDispTopIcon._category != DispLotteryTopIcon.Category.Era)
			{
				DispLotteryTopIcon.Category category = _selectedDispTopIcon._category;
				if (category == DispLotteryTopIcon.Category.Event)
				{
					_stateMachine.SetNextStateImmediate(State.GachaEvent);
				}
				else if (category == DispLotteryTopIcon.Category.Normal)
				{
					_stateMachine.SetNextStateImmediate(State.GachaNormal);
				}
				else
				{
					// エラー
				}
			}

			return;
		}
	}

	void ST_BuyECube_Enter()
	{
		ResetFlg();

		// The billing sub-sequence is set up with a depth offset of 10 under _goNull and then
		// brought on screen.
		SeqSubBilling.InitDesc initDesc = new SeqSubBilling.InitDesc();
		initDesc._depthOffset = 10;
		initDesc._goNull = _goNull;

		_seqSubBilling.Init(initDesc);
		_seqSubBilling.Bringin();
	}

	void ST_BuyECube_Exit()
	{
		// Refreshes the owned-item panel on leaving, so a new cube balance is shown.
		PanelLotteryOwnItem ownItem_ = LotteryCommonInterface._ownItem;
		if (ownItem_ != null)
		{
			ownItem_.Refresh();
		}
	}

	void ST_BuyECube()
	{
		// The sub-sequence has no Update of its own here; it is driven from this state each frame
		// until it reports the end.
		_seqSubBilling.UpdateOutside();
		if (_seqSubBilling.IsEnd())
		{
			_stateMachine.SetNextStateImmediate(GetCurIdleState());
			return;
		}
	}

	void ST_ValidationWebViewReq_Enter()
	{
		ResetFlg();

		// Webviewへの確認はEventGachaState以外では無視することもできる
		LotteryGlobalParam.PlayLotInfo info = LotteryGlobalParam.GetPlayLotInfo();
		LotteryGlobalParam.ClearPlayLotInfo();

		GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
		// The webview request must name the gacha currently on screen. On a mismatch the caution
		// shows a code of gacha id times 100 plus the type value; gacha 12 with type value 2 gives
		// 1202.
		if (gachaInfo.gacha_id != info._gachaID || gachaInfo.type != info._type)
		{
			string msg = Message.Get(Message.GameInfo.LotteryInvalidWebViewReq);
			int errorCode = info._gachaID * 100 + (int)info._type;
			ShowInfoWindowConfirmCaution(string.Format(msg, errorCode));
			return;
		}

		// On a match the gacha and the button with the requested id become the draw target, just
		// as a direct button click would set them.
		_targetGachaInfo = gachaInfo;
		_selectedBtnInfo = gachaInfo.button.Where(p => { return p.id == info._btnID; }).First();
		_stateMachine.SetNextStateImmediate(State.ConfirmLottery);
	}

	void ST_ConfirmLottery_Enter()
	{
		ResetFlg();

		// 期限切れだった場合はメッセージだして終わり
		int serverTime = DataManager.getServerTime();
		if (_targetGachaInfo.IsLimitedGacha() && _targetGachaInfo.IsInHolding(serverTime) == false)
		{
			ShowInfoWindowConfirmCaution(Message.Get(Message.GameInfo.LotteryEnd));
			return;
		}

		GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
		if (gachaInfo.IsEraGacha() == true)
		{
			DispLotteryEraBoxContents boxContents = _dispLotteryCache.GetBoxContents(gachaInfo.gacha_id);
			// A box with zero cards left cannot be drawn from. If the box contents are missing
			// from the cache, this check is skipped.
			if (boxContents != null && boxContents._leftTotal == 0)
			{
				ShowInfoWindowConfirmCaution(Message.Get(Message.GameInfo.LotteryConfirmEmptyBox));
				return;
			}
		}

		if (SequenceManager.IsTutorial())
		{
			ShowInfoWindowConfirmBillingLot(_selectedBtnInfo);
		}
		else
		{
			if (CanPlayBillingLottery(_selectedBtnInfo) == false)
			{
				ShowInfoWindowCautionLackofAny(_selectedBtnInfo);
				return;
			}
			else if (IsInValidPresentBoxCapacity() == true)
			{
				ShowInfoWindowCautionPresentCapacity();
				return;
			}
			else
			{
				ShowInfoWindowConfirmBillingLot(_selectedBtnInfo);
			}
		}
	}

	void ST_ConfirmLottery_Exit()
	{
		// Destroys the confirmation dialog, if one was created, whichever way the state is left.
		WcUtil.SafeDestroyGameObject(ref _lotteryCmnDialog);
	}

	void ShowInfoWindowConfirmCaution(string msg)
	{
		// Every caution dialog returns to the current idle state once closed.
		InfoWindow.Show
		(
			(bool sel) => { _stateMachine.SetNextState(GetCurIdleState()); },
			PanelCommonDialog.TitleType.None, null, msg, "OK", null,
			true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
		);
	}

	bool CanPlayBillingLottery(GachaButtonInfo btnInfo)
	{
		// Each pay type compares a different balance. pay_stone uses ECubePay, stone uses
		// ECubeTotal, and point uses gachaPt, each against the price. ticket needs at least one
		// ticket. stone_ticket passes with one ticket, or else needs ECubeTotal at the price; with
		// price 50, ECubeTotal 30 and one ticket it passes. Other pay types return false.
		if (btnInfo.type == GachaButtonInfo.PayType.pay_stone)
		{
			int total = DataManager.user.player.ECubePay;
			return total >= btnInfo.price;
		}
		else if (btnInfo.type == GachaButtonInfo.PayType.stone)
		{
			int total = DataManager.user.player.ECubeTotal;
			return total >= btnInfo.price;
		}
		else if (btnInfo.type == GachaButtonInfo.PayType.stone_ticket)
		{
			int total = LotteryUtil.GetTicketTotal();
			if (total >= 1)
				return true;
			else
			{
				total = DataManager.user.player.ECubeTotal;
				return total >= btnInfo.price;
			}
		}
		else if (btnInfo.type == GachaButtonInfo.PayType.ticket)
		{
			int total = LotteryUtil.GetTicketTotal();
			return total >= 1;
		}
		else if (btnInfo.type == GachaButtonInfo.PayType.point)
		{
			int total = DataManager.user.player.gachaPt;
			return total >= btnInfo.price;
		}
		return false;
	}

	bool IsInValidPresentBoxCapacity()
	{
		var player = DataManager.user.player;
		// Both limits must be reached: owned cards at or above cardMax, and a present count of 175
		// or more.
		if (player.ownedCardTotal >= player.cardMax && player.presentCnt >= 175)
			return true;
		return false;
	}

	void ShowInfoWindowCautionPresentCapacity()
	{
		InfoWindow.Show(
			(bool sel) =>
			{
				// Yes leaves for the Present sequence. No still lets the player go on to the draw
				// confirmation.
				if (sel)
				{
					_stateMachine.SetNextState(State.GotoOtherScene);
					SequenceManager.ChangeSequence("Present");
				}
				else
				{
					ShowInfoWindowConfirmBillingLot(_selectedBtnInfo);
				}

			},
			PanelCommonDialog.TitleType.None, null,
			"プレゼントボックス内のアイテム数が\n上限に近づいています。\n[FF0000]上限を超えると古いものから削除されます。[-]\nプレゼントを受け取りますか？",
			"プレゼントBOXへ", "いいえ",
			true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
		);
	}

	void ShowInfoWindowConfirmBillingLot(GachaButtonInfo btnInfo)
	{
		// The tutorial skips the dialog and sends the draw request at once.
		if (SequenceManager.IsTutorial())
		{
			_stateMachine.SetNextState(State.HttpLottery);
		}
		else
		{
			var player = DataManager.user.player;
			int cardMax = player.cardMax;
			int ownedCardTotal = player.ownedCardTotal;

			_lotteryCmnDialog =
				WidgetUtil.Create<LotteryCommonDialog>("2D_WC/Prefab/Lottery/LotteryCommonDialog", _goNull);

			// When owned cards have reached cardMax the dialog uses its warning variant. The
			// dialog reports the choice through OnClickGachaConfirm and is destroyed when
			// ConfirmLottery is left.
			if (ownedCardTotal < cardMax)
			{
				_lotteryCmnDialog.ShowConfirm(btnInfo, this.OnClickGachaConfirm);
			}
			else
			{
				_lotteryCmnDialog.ShowConfirmWithWarning(btnInfo, this.OnClickGachaConfirm);
			}

		}
	}

	void OnClickGachaConfirm(bool b)
	{
		// Confirming sends the draw request; cancelling returns to the idle screen.
		if (b)
			_stateMachine.SetNextState(State.HttpLottery);
		else
			_stateMachine.SetNextState(GetCurIdleState());
	}

	bool DoPlayLotteryWithTicket(GachaButtonInfo btnInfo)
	{
		// Returns true for ticket buttons, and for stone_ticket buttons while at least one ticket
		// is owned.
		if (btnInfo.type == GachaButtonInfo.PayType.ticket)
		{
			return true;
		}
		else if (btnInfo.type == GachaButtonInfo.PayType.stone_ticket)
		{
			if (LotteryUtil.GetTicketTotal() >= 1)
				return true;
		}
		return false;
	}

	bool DoPlayLotteryWithECubePay(GachaButtonInfo btnInfo)
	{
		// Returns true only for buttons paid with paid cubes.
		return btnInfo.type == GachaButtonInfo.PayType.pay_stone;
	}

	void ShowInfoWindowCautionLackofAny(GachaButtonInfo btnInfo)
	{
		// The message depends on the pay type, and every shown dialog returns to the idle state
		// when closed. Pay types not listed show no dialog.
		switch (btnInfo.type)
		{
		case GachaButtonInfo.PayType.point:
			{
				string msg = DataManager.item.GetName(ItemCode.GACHA_COIN) + "が足りません";
				InfoWindow.Show(
					(bool sel) => { _stateMachine.SetNextState(GetCurIdleState()); },
					PanelCommonDialog.TitleType.None, null, msg, "OK", null,
					true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
					);
			}
			break;
		case GachaButtonInfo.PayType.pay_stone:
		case GachaButtonInfo.PayType.stone:
		case GachaButtonInfo.PayType.stone_ticket:
			{
				// pay_stone names the paid cube in the message; stone and stone_ticket use the
				// general cube name.
				string name = btnInfo.type == GachaButtonInfo.PayType.pay_stone ? "有償Eキューブ" : "Eキューブ";
				string msg = name + "が足りません。";
				InfoWindow.Show(
					(bool sel) => { _stateMachine.SetNextState(GetCurIdleState()); },
					PanelCommonDialog.TitleType.None, null, msg, "閉じる", null,
					true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
					);
			}
			break;
		case GachaButtonInfo.PayType.ticket:
			{
				string msg = "チケットが足りません。";
				InfoWindow.Show(
					(bool sel) => { _stateMachine.SetNextState(GetCurIdleState()); },
					PanelCommonDialog.TitleType.None, null, msg, "閉じる", null,
					true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
					);
			}
			break;
		default:
			break;
		}
	}

	void ST_ConfirmReset_Enter()
	{
		ResetFlg();
		// Asks before a box reset; yes opens the pack chooser and no returns to the era screen.
		string msg = "ガチャをリセットして\r\n最初から引き直しますか？";

		InfoWindow.Show(
			(bool sel) =>
			{
				if (sel)
				{
					_stateMachine.SetNextState(State.ChoosePack);
				}
				else
				{
					_stateMachine.SetNextState(GetCurIdleState());
				}
			},
			PanelCommonDialog.TitleType.TextOnly, "リセット確認", msg, "はい", "いいえ",
			true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true
		);
	}

	void ST_ChoosePack_Enter()
	{
		ResetFlg();

		// The chooser starts from the selected era's current SR and R pack indices and is shuffled
		// before it is shown.
		_choosePack = WidgetUtil.Create<LotteryChoosePack>("2D_WC/Prefab/Lottery/LotteryChoosePack", _goNull);

		GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
		GachaBoxInfo boxinfo = gachaInfo.boxinfo;
		_choosePack.Refresh(gachaInfo.gacha_id, boxinfo.sr_pack_idx, boxinfo.r_pack_idx, gachaInfo.name);
		_choosePack.Shuffle();
	}

	void ST_ChoosePack_Exit()
	{
		// Destroys the chooser whichever way the state is left.
		WcUtil.SafeDestroyGameObject(ref _choosePack);
	}

	void ST_ChoosePack()
	{
		// No or back cancels the reset. Yes stores the chosen SR and R pack indices for the reset
		// request.
		if (_choosePack.IsClickedNo() || SequenceManager.IsAndroidBack())
		{
			_stateMachine.SetNextStateImmediate(GetCurIdleState());
		}
		else if (_choosePack.IsClickedYes())
		{
			_selectedSRPackIdx = _choosePack.GetNewSRIdx();
			_selectedRarePackIdx = _choosePack.GetNewRareIdx();
			_stateMachine.SetNextStateImmediate(State.HttpReset);
		}
	}

	void ST_HttpReset_Enter()
	{
		ResetFlg();
		SendReset();
	}

	void SendReset()
	{
		SequenceManager.ShowProgressIcon(true);

		// The target comes from OnClickReset. The box contents before the reset are kept so the
		// result dialog can show before and after counts.
		GachaInfo targetGacha = _targetGachaInfo;
		_oldDiInfoBoxContents = _dispLotteryCache.GetBoxContents(targetGacha.gacha_id);

		GachaBoxInfo boxInfo = targetGacha.boxinfo;
		// Note the argument order: the rare pack index is sent before the SR pack index.
		DataManager.accessor.ResetLottery(OnEndResetLottery,
			targetGacha.gacha_id, _selectedRarePackIdx, _selectedSRPackIdx);
	}

	void OnEndResetLottery(DP_RESULT result)
	{
		SequenceManager.ShowProgressIcon(false);

		if (this == null)
			return;

		// On success the cache and the working list are rebuilt from the new server data. A reset
		// count error shows the daily limit notice; any other failure leaves for the Map.
		if (result == DP_RESULT.OK)
		{
			GachaInfo[] giList = DataManager.lottery.gacha_list;
			_dispLotteryCache = new DispLotteryCache(giList);

			_gachaInfoList.Clear();
			_gachaInfoList.AddRange(giList);

			_stateMachine.SetNextState(State.ResultReset0);
		}
		else if (result == DP_RESULT.ERR_GACHA_RESET_COUNT_ERROR)
		{
			_stateMachine.SetNextState(State.ErrorReset);
		}
		else
		{
			string msg = Message.Get(Message.Error.LotteryListFail);
			ShowErrorWindowAndGotoMap(msg);
		}
	}

	void ST_ErrorReset_Enter()
	{
		ResetFlg();
		// 回数オーバー
		string str = "今日はこれ以上リセットできません";
		// The notice returns to the era screen when closed.
		ShowConfirmInfoWindow(GetCurIdleState(), str);
	}

	void ST_ResultReset0_Enter()
	{
		ResetFlg();
		// 残数表示情報
		DispLotteryEraBoxContents oldInfo = _oldDiInfoBoxContents;
		// Compares the snapshot taken before the request with the rebuilt cache, for SSR, SR and R
		// remaining counts.
		DispLotteryEraBoxContents currentInfo = _dispLotteryCache.GetBoxContents(_targetGachaInfo.gacha_id);

		string str = string.Format("ＢＯＸの枚数をリセットしました！\r\nSSR {0}　→　　{1}\r\nSR   {2}　→　{3}\r\nR    {4}　→　{5}\r\n",
			oldInfo._ssrLeftTotal, currentInfo._ssrLeftTotal,
			oldInfo._srLeftTotal, currentInfo._srLeftTotal,
			oldInfo._rareLeftTotal, currentInfo._rareLeftTotal);
		ShowConfirmInfoWindow(GetCurIdleState(), str);
	}

	void ST_CheckLotteryRate_Enter()
	{
		// ResetFlg is not called here; the leftover rate flag is cleared when the idle state is
		// entered again. Era gachas show rates from the remaining box contents; other types show
		// rates from the gacha info.
		LotteryRateScrollView rateScrollView = LotteryCommonInterface._rateScrollview;
		if (rateScrollView != null)
		{
			rateScrollView.cachedGameObject.SetActive(true);

			GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
			if (gachaInfo.type == GachaInfo.LotteryType.Era)
			{
				DispLotteryEraBoxContents boxContents = _dispLotteryCache.GetBoxContents(gachaInfo.gacha_id);
				rateScrollView.RefreshAndBringin(boxContents);
			}
			else
			{
				rateScrollView.RefreshAndBringin(gachaInfo);
			}
		}
	}

	void ST_CheckLotteryRate_Exit()
	{
		// Hides the rate view again; Start also hides it when the screen opens.
		WidgetUtil.SafeSetActive(LotteryCommonInterface._rateScrollview, false);
	}

	void ST_CheckLotteryRate()
	{
		// If no rate view exists the state returns to idle at once, so it cannot get stuck.
		if (LotteryCommonInterface._rateScrollview == null)
		{
			_stateMachine.SetNextStateImmediate(GetCurIdleState());
			return;
		}

		if (LotteryCommonInterface._rateScrollview.IsClickedClose() || SequenceManager.IsAndroidBack())
		{
			_stateMachine.SetNextStateImmediate(GetCurIdleState());
			return;
		}
	}

	void ST_WebViewContents_Enter()
	{
		ResetFlg();

		GachaInfo selectedGachaInfo = _gachaInfoList[_selectedElemIdx];

		// Event gachas open a news page with type=2 and the gacha id; other types open a gacha
		// list page with the type's integer value and the id. Event gacha 7 gives
		// web/info/news?type=2&val=7.
		string urlsuffix = string.Empty;
		GachaInfo.LotteryType type = selectedGachaInfo.type;
		switch (type)
		{
			case GachaInfo.LotteryType.Event:
				urlsuffix = string.Format("web/info/news?type=2&val={0}", selectedGachaInfo.gacha_id);
				break;

			default:
				urlsuffix = string.Format("web/gacha/list?type={0}&id={1}", (int)selectedGachaInfo.type, selectedGachaInfo.gacha_id);
				break;
		}

		_webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title = "INFORMATION";
		_webDialog._url   = DataManager.accessor.getWebURL(urlsuffix);
		// The done callback sets the exit flag, which the update checks. ResetFlg at the start of
		// this handler clears the flag first, so an old exit click cannot close the page at once.
		_webDialog._doneCallback = () =>
		{
			_onClickExit = true;
		};
		_webDialog.CreateAndBringin();
	}

	void ST_WebViewContents_Exit()
	{
		// Destroys the web dialog whichever way the state is left.
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	void ST_WebViewContents()
	{
		// The web dialog is driven from this state each frame.
		_webDialog.UpdateOutside();
		if (_onClickExit)
			_stateMachine.SetNextStateImmediate(GetCurIdleState());
	}

	void ST_HttpLottery_Enter()
	{
		ResetFlg();
		SendPlayLottery();
	}

	void SendPlayLottery()
	{
		// Clears pending presents before the request; the reply stores whatever it returns.
		s_additionalPresentArr = null;

		SequenceManager.ShowProgressIcon(true);
		if (SequenceManager.IsTutorial())
		{
			// The tutorial draw sends zero for gacha id, type and button id.
			DataManager.accessor.PlayLottery(OnEndPlayLottery, 0, 0, 0);
		}
		else
		{
			DataManager.accessor.PlayLottery(OnEndPlayLottery, _targetGachaInfo.gacha_id, (int)_targetGachaInfo.type, _selectedBtnInfo.id);
		}
	}

	void OnEndPlayLottery(DP_RESULT result, ItemDetail[] additionalPresentArr)
	{
		// Presents are stored before the destroyed-screen test, so they survive even if the screen
		// is gone. The static field is read again by the next ST_Init, which shows them in
		// ConfirmAdditionalPresent.
		s_additionalPresentArr = additionalPresentArr;
		SequenceManager.ShowProgressIcon(false);

		if (this == null)
			return;

		if (result == DP_RESULT.OK)
		{
			// 所持オブジェクトの更新
			PanelLotteryOwnItem ownItem_ = LotteryCommonInterface._ownItem;
			if (ownItem_ != null)
			{
				ownItem_.Refresh();
			}

			Sound.BGM.CrossFade("BGM_EVENT_field", 1f);

			// Records Reward as the transition type with this gacha's type and id. When the screen
			// opens again after the reward, ST_Init reselects the same gacha.
			LotteryGlobalParam.SetTransitionParam(LotteryGlobalParam.TransitionType.Reward, _targetGachaInfo.type, _targetGachaInfo.gacha_id);
			_stateMachine.SetNextStateImmediate(State.End);

			float rateUR = 0.0f, rateSSR = 0.0f, rateSR = 0.0f;
			// Rates start at zero and stay zero when no data is found, and they are handed to the
			// Reward sequence before the switch.
			SetLotteryInfoForReward(ref rateUR, ref rateSSR, ref rateSR);
			SeqReward.SetLotteryInfo(true, rateUR, rateSSR, rateSR);

			SequenceManager.ChangeSequence("Reward");
		}
		else if (result == DP_RESULT.ERR_GACHA_FINISHED)
		{
			string msg = Message.Get(Message.GameInfo.LotteryEnd);
			ShowErrorWindowAndGotoMap(msg);
		}
		else
		{
			string msg = Message.Get(Message.Error.LotteryPlayFail);
			ShowErrorWindowAndGotoMap(msg);
		}
	}

	void SetLotteryInfoForReward(ref float rateUR, ref float rateSSR, ref float rateSR)
	{
		// Fills the given rates for display after the draw. A missing target, cache, master record
		// or list leaves them unchanged.
		if (_targetGachaInfo == null)
			return;

		if (_dispLotteryCache == null)
			return;

		if (_targetGachaInfo.type == GachaInfo.LotteryType.Era)
		{
			// NOTE
			// 次に引くときの出現確立の話なので引いたあとをリーフにする
			DispLotteryEraBoxContents contents = _dispLotteryCache.GetBoxContents(_targetGachaInfo.gacha_id);
			if (contents == null)
				return;
			// Era rates are the remaining share of each rarity in the box after this draw; 3 SSR
			// left out of 300 gives 0.01.
			rateSSR = (float)contents._ssrLeftTotal / contents._leftTotal;
			rateSR = (float)contents._srLeftTotal / contents._leftTotal;
		}
		else if (_targetGachaInfo.type == GachaInfo.LotteryType.Event)
		{
			MstGachaInfo mstInfo = DataManager.gachainfo.FindMstGachaInfo(_targetGachaInfo.gacha_id, GachaInfo.LotteryType.Event);
			if (mstInfo == null)
				return;
			MstGachaCardList[] lists = mstInfo.list;
			if (lists == null)
				return;
			daHero heroMan = DataManager.hero;
			foreach (MstGachaCardList list in lists)
			{
				if (list == null)
					continue;
				MstGachaCard[] cardArr = list.card_ary;
				if (cardArr == null)
					continue;
				if (cardArr.Length == 0)
					continue;
				// Each card list's rate is split evenly among its cards. A card's hero rarity of
				// 6, 5 or 4 adds its share to UR, SSR or SR, and other rarities add nothing. A
				// list with rate 3 and two cards gives 1.5 per card.
				float each = ((float)list.rate)/ cardArr.Length;
				foreach (MstGachaCard card in cardArr)
				{
					if (card == null)
						continue;
					heroCharaParameter heroParam = heroMan.get(card.id);
					if (heroParam == null)
						continue;
					int rarity = heroParam.rarity;
					if (rarity == 6)
						rateUR += each;
					else if (rarity == 5)
						rateSSR += each;
					else if (rarity == 4)
						rateSR += each;
				}
			}
		}
		else
		{
			// na
		}
	}

	void ST_End_Enter()
	{
		ResetFlg();
		// Resources are unloaded when the screen ends, whether it ends by a draw, a move to Map or
		// an error.
		TextureManager.UnloadResources(0, true);
	}

	// ------------------------------------------------------------
	void OnClickTopIcon(DispLotteryTopIcon diInfo)
	{
		// Click handlers only set flags and the current selection; the idle state's update acts on
		// them during its next run.
		_onClickLotteryTop = true;
		_selectedDispTopIcon = diInfo;
	}

	void OnClickEraElem(GachaSimpleInfo info)
	{
		// Stores the chosen era for GachaEra_Enter to look up.
		_onClickEra = true;
		_selectedGachaSimpleInfo = info;
	}

	void OnClickReset()
	{
		// A click is ignored without a valid selection, for example at index -1 in the era
		// selection list.
		if (_selectedElemIdx < 0 || _gachaInfoList.Count <= _selectedElemIdx)
			return;

		_onClickReset = true;

		GachaInfo targetGacha = _gachaInfoList[_selectedElemIdx];
		_targetGachaInfo = targetGacha;
	}

	void OnClickLottery(GachaButtonInfo btnInfo)
	{
		// Same selection check as a reset; the button and its gacha become the draw target for
		// ConfirmLottery.
		if (_selectedElemIdx < 0 || _gachaInfoList.Count <= _selectedElemIdx)
			return;

		_onClickPlayLottery = true;
		_selectedBtnInfo = btnInfo;

		GachaInfo gachaInfo = _gachaInfoList[_selectedElemIdx];
		_targetGachaInfo = gachaInfo;
	}

	public void OnClickGotoHome()
	{
		// Exit is ignored during the tutorial.
		if (SequenceManager.IsTutorial())
			return;
		_onClickExit = true;
		Sound.SE.PlaySE("SE_CANCEL");
	}

	void OnClickBuyECube()
	{
		_onClickBuyECube = true;
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}

	void OnClickLotteryRate()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickShowLotRate = true;
	}

	void OnClickLotteryContents()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickShowLotContents = true;
	}

	// ------------------------------------------------------------
	// UI系

	// データ系
	[SerializeField] GameObject _goNull;
	[SerializeField] GameObject _goNullPromoNormal;
	/// <summary>
	/// Rebuilt from the server list after the list fetch and after each successful reset; read for
	/// era box contents.
	/// </summary>
	DispLotteryCache _dispLotteryCache;

	// パーツ系
	[SerializeField] LotteryPromotionElemEra _promoElemEra;
	[SerializeField] LotteryPromotionElemEvent _promoElemEvent;
	LotteryPromotionElemNormal _promoElemNormal;
	LotteryPromotionElemNormal _promoElemEventPremium;
	LotteryChoosePack _choosePack;

	GachaButtonInfo _selectedBtnInfo;
	GachaInfo _targetGachaInfo;

	// レア度別排出
	DispLotteryEraBoxContents _oldDiInfoBoxContents;

	// ------------------------------------------------------------

	LotteryCommonDialog _lotteryCmnDialog;

	// 画面状態
	bool _bEraScrollViewRefreshDone;

	/// <summary>
	/// Holds the event index last shown, so a top icon click can tell whether a different event was
	/// chosen.
	/// </summary>
	int _oldSelectedElemIdx;
	int _selectedElemIdx;
	DispLotteryTopIcon _selectedDispTopIcon;
	GachaSimpleInfo _selectedGachaSimpleInfo;

	List<DispLotteryTopIcon> _dispTopIconList = new List<DispLotteryTopIcon>();
	List<GachaInfo> _gachaInfoList = new List<GachaInfo>();

	PanelWebDialog _webDialog;


	int _selectedSRPackIdx;
	int _selectedRarePackIdx;

	bool _onClickEra;
	bool _onClickBuyECube;
	bool _onClickExit;
	bool _onClickLotteryTop;
	bool _onClickPlayLottery;
	bool _onClickReset;
	bool _onClickShowLotRate;
	bool _onClickShowLotContents;

	int _substate;
	/// <summary>
	/// Starts as GachaNormal and is replaced by each idle state's enter handler; all dialogs return
	/// here.
	/// </summary>
	State _CurIdleState = State.GachaNormal;

	/// <summary>
	/// The cube purchase sub-sequence, created once and set up again on each BuyECube entry.
	/// </summary>
	private SeqSubBilling _seqSubBilling = new SeqSubBilling();

	// ------------------------------------------------------------
	// インスタンス化
	private static readonly UIInfo[] s_uiInfoArr = new UIInfo[]
	{
		new UIInfo( new bool[]{ true,	false,	false,			false,			true,		true,		false,		true,		false,		true,		true,		false}),	// Era
		new UIInfo( new bool[]{ false,	true,	false,			false,			true,		true,		false,		false,		true,		true,		true,		false}),	// Event
		new UIInfo( new bool[]{ false,	false,	false,			false,			true,		true,		false,		false,		true,		true,		true,		true }),	// EventPremium
		new UIInfo( new bool[]{ false,	false,	true,			false,			true,		true,		false,		false,		false,		false,		false,		false}),	// Normal
		new UIInfo( new bool[]{ false,	false,	false,			true,			false,		false,		true,		false,		false,		false,		false,		false}),	// Select
		new UIInfo( new bool[]{ false,	false,	false,			false,			true,		false,		false,		false,		false,		false,		false,		false}),	// Tutorial
		new UIInfo( new bool[12]),																																	// None
	};

	// ------------------------------------------------------------
	// ステートマシン
	StateMachine<State> _stateMachine;
	SeqLotteryTutorial  _lotteryTutorial;

	/// <summary>
	/// Static, so it outlives this component and carries presents from a draw to the next time the
	/// screen is opened.
	/// </summary>
	private static ItemDetail[] s_additionalPresentArr = null;
}
