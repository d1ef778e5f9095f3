/*
 * Decides whether the player may start a quest that costs a given amount of AP, and walks them
 * through any blocking problem first. ProcEnter checks, in order, card overflow, weapon overflow,
 * a quest cost above maximum AP, and current AP, then picks the first state. The owner must call
 * UpdateOutside every frame and poll IsEnd, IsCancel or DidRequestOtherScene to read the outcome.
 * Dialog callbacks move the machine between states. After an item is used or a recovery fails,
 * SetNextState(int) re-runs ProcEnter with the same cost so every check is made again.
 */
using UnityEngine;

public class SeqSubMapQuestValidation : BaseObject
{
	enum State
	{
		None,
		SelectItem,				        // アイテム使用の方法を選択
		WarningLackOfMaxAP,				// クエストのAPが最大値を超えてた場合
		ConfirmBuyECube,		        // Eキューブ購入
		BuyECube,				        // Eキューブ購入
		ConfirmUseItem,			        // アイテム使用
		HttpRecoverAP,				    // API呼び出して回復 
		ConfirmCureAP,			        // 回復結果表示
		WarningCardOver,				// カードオーバー
		WarningWeaponOver,				// アイテムオーバー
		NotPlayQuest,			        // クエスト挑戦しない
		CanPlayQuest,			        // クエスト挑戦する
		GotoOther
	}

	/// <summary>
	/// Built in Awake, so Awake must have run before ProcEnter or UpdateOutside uses it.
	/// </summary>
	StateMachine<State> _stateMachine = null;

	// アクション中の値たち
	int					_useAP = 0;
	/// <summary>
	/// Used only to build the recovery failure message. It is set only in ST_ConfirmBuyECube_Enter,
	/// so it stays null if that state was never entered.
	/// </summary>
	string				_usedRecoverItemName = null;

	SeqSubBilling       _seqSubBilling = null;
	MapCommonDialog		_mapCmnDialog = null;			// 消費数を足し引きした結果を表示するウィンドウ
	MapQuestCureAPScrollView	_cureAPScrollView = null;	// 回復するAPの選択画面

	// 下層シーケンスを呼ぶときに使う
	System.Action<string, TransitionType>	_reqChangeSeqCallback = null;
	System.Action<MapTransitionDesc>		_reqTransitionCallback = null;

	/// <summary>
	/// Row picked in the scroll view. ST_ConfirmUseItem_Enter, GetRecoverAP and the recovery
	/// request all read its type, needed count and owned count.
	/// </summary>
	DispCureAP			_selectedDiInfo = null;
	/// <summary>
	/// Step counter for ST_SelectItem. ResetFlg returns it to 0 when each state is entered.
	/// </summary>
	int					_substate = 0;
	bool				_onClickUse = false;
	bool				_onClickClose = false;

	//===============================================================================
	void Awake()
	{
		// Only the states added below run callbacks. GotoOther is never added; it is only set, as
		// a marker that DidRequestOtherScene can read.
		_stateMachine = new StateMachine<State>(State.None, "SeqSubMapQuestValidation");

		_stateMachine.Add(State.None);
		_stateMachine.Add(State.SelectItem,				ST_SelectItem_Enter,			ST_SelectItem,			ST_SelectItem_Exit);
		_stateMachine.Add(State.WarningLackOfMaxAP,		ST_WarningLackOfMaxAP_Enter);
		_stateMachine.Add(State.ConfirmBuyECube,		ST_ConfirmBuyECube_Enter,		null,					ST_ConfirmBuyECube_Exit);
		_stateMachine.Add(State.BuyECube,				ST_BuyECube_Enter,				ST_BuyECube,			ST_BuyECube_Exit);
		_stateMachine.Add(State.ConfirmUseItem,			ST_ConfirmUseItem_Enter);
		_stateMachine.Add(State.HttpRecoverAP,			ST_HttpRecoverAP_Enter);
		_stateMachine.Add(State.WarningCardOver,		ST_WarningCardOver_Enter);
		_stateMachine.Add(State.WarningWeaponOver,		ST_WarningWeaponOver_Enter);
		// Both end states share one enter handler. It only cleans up, so which of the two is
		// current is the result the owner reads.
		_stateMachine.Add(State.NotPlayQuest,			ST_Done_Enter);
		_stateMachine.Add(State.CanPlayQuest,			ST_Done_Enter);
	}

	/// <summary>
	/// Drives the current state's update callback. The owner must call it every frame, because
	/// ST_SelectItem and ST_BuyECube only advance from here.
	/// </summary>
	public void UpdateOutside()
	{
		_stateMachine.Update();
	}


	//===============================================================================
	/*!
	@brief	初期化
	*/
	//===============================================================================
	public void ProcEnter(int useAP, System.Action<string, TransitionType> changeSeqCallback, System.Action<MapTransitionDesc> transitionCallback)
	{
		_reqChangeSeqCallback = changeSeqCallback;
		_reqTransitionCallback = transitionCallback;

		_useAP = useAP;

		PlayerInfo kind = DataManager.user.player;

		if (!MapUtil.CanPlayQuestByCard())			// カードをオーバーしてたら
		{
			_stateMachine.SetNextState(State.WarningCardOver);
		}
		else if (!MapUtil.CanPlayQuestByWeapon())	// アイテムをオーバーしてたら
		{
			_stateMachine.SetNextState(State.WarningWeaponOver);
		}
		else if (_useAP > kind.staminaMax)			// クエストのAPが最大APを超えてた場合
		{
			_stateMachine.SetNextState(State.WarningLackOfMaxAP);
		}
		else if (kind.staminaNow < useAP)			// APが足りない場合
		{
			int stam50 = kind.GetOwnItem (ItemCode.STAMINA_DRINK);
			bool isEnoughAP50 = stam50 >= 1;

			int stam500 = kind.GetOwnItem (ItemCode.STAMINA_DRINK10);
			// Counts ten-AP drinks against the shortfall, rounded up. Example: useAP 25 and
			// staminaNow 7 give a shortfall of 18, 18/10f = 1.8, and CeilToInt makes it 2 drinks.
			bool isEnoughAP500 = stam500 >= Mathf.CeilToInt((useAP - kind.staminaNow) / 10f);

			// 10 E-cubes matches the fixed price shown in ST_ConfirmBuyECube_Enter.
			bool isEnoughECupe = kind.ECubeTotal >= 10;

			if (isEnoughAP50 || isEnoughAP500 || isEnoughECupe)
			{
				_stateMachine.SetNextState (State.SelectItem);
			}
			else
			{
				_stateMachine.SetNextState (State.ConfirmBuyECube);
			}
		}
		else
		{
			_stateMachine.SetNextState(State.CanPlayQuest);
		}
	}

	/// <summary>
	/// Re-runs every check in ProcEnter with the stored cost and callbacks. After recovery this
	/// lands on CanPlayQuest if AP is now enough, or back in a warning or picker state if it is
	/// not.
	/// </summary>
	void SetNextState(int useAP)
	{
		ProcEnter(useAP, _reqChangeSeqCallback, _reqTransitionCallback);
	}

	//===============================================================================
	/*!
	@brief	クエストを始めるか問い合わせる
	@retval クエスト始めない
	*/
	//===============================================================================
	public bool IsCancel()
	{
		return (_stateMachine.CurrentState == State.NotPlayQuest);
	}

	//===============================================================================
	/*!
	@brief	クエストを始められるかどうか
	@retval 始められる
	*/
	//===============================================================================
	public bool IsEnd()
	{
		return (_stateMachine.CurrentState == State.CanPlayQuest);
	}

	//===============================================================================
	/*!
	@brief	別シーン呼ばれたか
	@retval 呼ばれた
	*/
	//===============================================================================
	public bool DidRequestOtherScene()
	{
		return (_stateMachine.CurrentState == State.GotoOther);
	}

	//===============================================================================
	void ResetFlg()
	{
		_substate = 0;
		_onClickClose = false;
		_onClickUse = false;
	}

	//===============================================================================
	/*!
	@brief	ステート：使用するかどうかを決める
	*/
	//===============================================================================
	void ST_SelectItem_Enter()
	{
		ResetFlg ();

		_cureAPScrollView = MapQuestCureAPScrollView.Create(
			cachedGameObject,
			_useAP, 
			OnClickUseItem, 
			OnClickClose);

		_cureAPScrollView.Bringin();
	}
	/// <summary>
	/// Runs from the picker. It records the chosen row and leaves the state change to
	/// ST_SelectItem.
	/// </summary>
	void OnClickUseItem(DispCureAP diInfo)
	{
		_onClickUse = true;
		_selectedDiInfo = diInfo;
	}
	void OnClickClose()
	{
		_onClickClose = true;
	}
	void ST_SelectItem_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _cureAPScrollView);
	}
	/// <summary>
	/// Step 0 waits for the bring-in to finish. Step 1 waits for a use, a close or the Android back
	/// key, then starts the dismiss. Step 2 waits for the dismiss to finish and then changes state.
	/// Raising the step to 3 stops any repeat after the change.
	/// </summary>
	void ST_SelectItem()
	{
		if (_substate == 0)
		{
			if(_cureAPScrollView.IsDoneBringin())
			{
				_substate++;
			}
		}
		else if (_substate == 1)
		{
			// The back key is consumed and treated as Close, so it cannot also act on another
			// screen.
			if (SequenceManager.IsAndroidBack (false)) {
				SequenceManager.SetAndroidBack (false);
				OnClickClose ();
				_cureAPScrollView.Dismiss ();
				_substate++;
				return;
			}

			if (_onClickUse || _onClickClose)
			{
				_cureAPScrollView.Dismiss();
				_substate++;
			}
		}
		else if (_substate == 2)
		{
			if(_cureAPScrollView.IsDoneDismiss())
			{
				_substate++;
				if (_onClickUse)
				{
					_stateMachine.SetNextStateImmediate(State.ConfirmUseItem);
				}
				else if (_onClickClose)
				{
					_stateMachine.SetNextStateImmediate(State.NotPlayQuest);
				}
			}
		}
	}

	//===============================================================================
	/*!
	@brief	警告：最大APを超えてるからクエいけねーよ人
	*/
	//===============================================================================
	void ST_WarningLackOfMaxAP_Enter()
	{
		ResetFlg ();

		InfoWindow.Show(
			(bool sel) => {
				// Stops the callback from acting if this object has been destroyed before the
				// dialog answers. The same guard is used in the other dialog callbacks.
				if (this == null) {
					return;
				}

				_stateMachine.SetNextState(State.NotPlayQuest);
			},
			PanelCommonDialog.TitleType.None,
			null,
			Message.Get(Message.GameInfo.QuestLackofMaxAP),
			"OK",
			null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true,
			true
		);
	}

	//===============================================================================
	/*!
	@brief	ステート：Eキューブ購入するか聞く
	*/
	//===============================================================================
	void ST_ConfirmBuyECube_Enter()
	{
		ResetFlg ();

		PlayerInfo kind = DataManager.user.player;

		_usedRecoverItemName		= "Eキューブ";

		_mapCmnDialog = WidgetUtil.Create<MapCommonDialog> ("2D_WC/Prefab/Map/MapCommonDialog", cachedGameObject);

		int nowECube	= kind.ECubeTotal;
		int afterECube	= nowECube - 10;	// Eキューブは10固定

		_mapCmnDialog.ShowBuyECube(nowECube, afterECube, (sel)=>{
			if (this == null) {
				return;
			}

			if (sel)
			{	// 更新ダイアログ閉じて、SeqSubBiilingシーケンス呼ぶ
				_stateMachine.SetNextState(State.BuyECube);
			}
			else
			{
				_stateMachine.SetNextState(State.NotPlayQuest);
			}
		});
	}
	void ST_ConfirmBuyECube_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _mapCmnDialog);
	}

	//===============================================================================
	/*!
	@brief	ステート：Eキューブ購入
	*/
	//===============================================================================
	void ST_BuyECube_Enter()
	{
		ResetFlg();

		_seqSubBilling = new SeqSubBilling();
		var desc = new SeqSubBilling.InitDesc { _depthOffset = 10, _goNull = cachedGameObject };
		_seqSubBilling.Init(desc);
		_seqSubBilling.Bringin();
	}
	void ST_BuyECube_Exit()
	{
		_seqSubBilling = null;
	}
	/// <summary>
	/// Forwards the frame update to the billing sequence. When billing ends, the quest is cancelled
	/// rather than re-checked, so the player must start the quest again.
	/// </summary>
	void ST_BuyECube()
	{
		_seqSubBilling.UpdateOutside();

		if (_seqSubBilling.IsEnd())
		{
			_stateMachine.SetNextStateImmediate(State.NotPlayQuest);
		}
	}

	//===============================================================================
	/*!
	@brief	ステート：アイテムを使おうねー
	*/
	//===============================================================================
	void ST_ConfirmUseItem_Enter()
	{
		ResetFlg ();

		string name = _selectedDiInfo._itemName;
		int recoverAP = GetRecoverAP(_selectedDiInfo._useType);
		string fmt = Message.Get (Message.GameInfo.QuestValidationConfirmItemUse);
		string text = string.Format (fmt, name, _selectedDiInfo._need, recoverAP, _selectedDiInfo._own);

		InfoWindow.Show (
			(bool sel) => {
				if (this == null) {
					return;
				}

				if (sel)
				{
					WcUtil.SafeDestroyGameObject(ref _cureAPScrollView);
					_stateMachine.SetNextState(State.HttpRecoverAP);
				}
				else
				{
					SetNextState(_useAP);
				}
			},
			PanelCommonDialog.TitleType.None,
			null, 
			text, 
			Message.Get (Message.GameInfo.ItemUseYes),
			Message.Get (Message.GameInfo.ItemUseNo),
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true, true
		);
	}

	/// <summary>
	/// Ten-AP drinks restore ten per drink used. Example: 2 drinks give 20. Any other item type is
	/// reported as a full refill to staminaMax. The value is read from _selectedDiInfo.
	/// </summary>
	int GetRecoverAP(ITEMUSE_TYPE e)
	{
		if (_selectedDiInfo._useType == ITEMUSE_TYPE.USE_STAMINADRINK10)
		{
			return _selectedDiInfo._need * 10;
		}
		else
		{
			PlayerInfo player = DataManager.user.player;
			return player.staminaMax;
		}
	}


	//===============================================================================
	void ST_HttpRecoverAP_Enter()
	{
		ResetFlg();

		int count = 1;
		if (_selectedDiInfo != null)
		{
			count = _selectedDiInfo._need;
		}
		
		SendRecoverAP(_selectedDiInfo._useType, count);
	}

	//===============================================================================
	void SendRecoverAP(ITEMUSE_TYPE recovertype, int val)
	{
		DataManager.accessor.recoverAP(
			(DP_RESULT res) =>
			{
				if (this == null) {
					return;
				}

				if (res == DP_RESULT.OK)
				{
					PlayerInfo player = DataManager.user.player;

					int recoverAP = GetRecoverAP(_selectedDiInfo._useType);
					int nowAP = player.staminaNow;
					int maxAP = player.staminaMax;
					string text = string.Format("APを{0}回復しました。\n（現在のAP：{1}/{2}）", recoverAP, nowAP, maxAP);
					ShowConfirmInfoWindow(text);
				}
				else if (res == DP_RESULT.ERR_USER_FULL_STAMINA)
				{
					PlayerInfo player = DataManager.user.player;

					int nowAP = player.staminaNow;
					int maxAP = DataManager.user.player.staminaMax;
					string text = string.Format("アイテムを使用する前に\nAPが全て回復されました。\n（現在のAP：{0}/{1}）", nowAP, maxAP);
					ShowErrorWindow(text);
				}
				else
				{
					string text = _usedRecoverItemName + "が使えなかったため、\n" +
						"ＡＰの回復ができませんでした。\nもう一度選択してください";
					ShowErrorWindow(text);
				}
			}, recovertype, val);
	}

	//===============================================================================
	void ShowConfirmInfoWindow(string sz)
	{
		InfoWindow.Show(
			(bool sel) => {
				if (this == null) {
					return;
				}

				SetNextState(_useAP);
			},  
			PanelCommonDialog.TitleType.None,
			null,
			sz,
			"OK",
			null,
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true, true
		);
	}
	//===============================================================================
	void ShowErrorWindow(string sz)
	{
		SystemWindow.SetErrorWindow(
			(bool sel) => {
				if (this == null) {
					return;
				}

				SetNextState(_useAP);
			}, 
			sz,
			"OK",
			null
		);
	}

	//===============================================================================
	/*!
	@brief	ステート：カード・アイテムがオーバーしているかどうかのチェック
	*/
	//===============================================================================
	void ST_WarningCardOver_Enter()
	{
		ResetFlg();

		int cur_cards = DataManager.user.player.ownedCardTotal;
		int max_cards = DataManager.config.card_limit;

		if (cur_cards >= max_cards)
		{
			ShowWarningCardLimit();
		}
		else
		{
			ShowWarningCardOver();
		}
	}


	//===============================================================================
	void ShowWarningCardLimit()
	{
		InfoWindow.Show(
			(bool sel) => {
				if (this == null) {
					return;
				}

				// Sets GotoOther before asking for the transition, so that DidRequestOtherScene is
				// already true when the owner next polls.
				if (sel)
				{
					_stateMachine.SetNextState(State.GotoOther);
					ChangeSequence("Party", 1, TransitionType.Fade);
				}
				else
				{
					_stateMachine.SetNextState(State.NotPlayQuest);
				}
			},  
			PanelCommonDialog.TitleType.None,
			null,
			Message.Get(Message.GameInfo.QuestCardLimit),
			"合成へ",
			"いいえ",
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true, true
		);

	}
	void ShowWarningCardOver()
	{
		MapQuestInvalidDialog invalidDialog = WidgetUtil.Create<MapQuestInvalidDialog> ("2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog", cachedGameObject);

		string text = Message.Get (Message.GameInfo.QuestCardOver);

		invalidDialog.Bringin (text, 
			"いいえ", Message.Get(Message.GameInfo.ToCompose), Message.Get(Message.GameInfo.ToShop),
			(int idx)=>{

				// Index 0 is No, 1 is compose and 2 is shop, matching the order of the button
				// labels passed to Bringin. Any other index only closes the dialog and leaves the
				// state unchanged.
				switch (idx) {
				case 0:		// いいえ
					_stateMachine.SetNextState (State.NotPlayQuest);
					break;
				case 1:		// 合成へ
					_stateMachine.SetNextState (State.GotoOther);
					ChangeSequence("Party", 1, TransitionType.Fade);
					break;
				case 2:		// ショップへ
					_stateMachine.SetNextState (State.GotoOther);
					ChangeSequence("Shop", 0, TransitionType.Fade);
					break;
				default:
					break;
				}

				// The dialog is destroyed after every choice, because nothing else holds a
				// reference to it.
				WcUtil.SafeDestroyGameObject(ref invalidDialog);
			});
	}
	/// <summary>
	/// Works the same as the card check, but uses the weapon count and weapon limit, and the Weapon
	/// screen is for selling.
	/// </summary>
	void ST_WarningWeaponOver_Enter()
	{
		ResetFlg();

		int cur_items	= DataManager.user.player.ownedWeaponTotal;
		int max_items	= DataManager.config.weapon_limit;

		if (cur_items >= max_items)
		{
			ShowWarningWeaponLimit();
		}
		else
		{
			ShowWarningWeaponOver();
		}
	}
	void ShowWarningWeaponLimit()
	{
		InfoWindow.Show(
			(bool sel) => {
				if (this == null) {
					return;
				}

				if (sel)
				{
					_stateMachine.SetNextState(State.GotoOther);
					ChangeSequence("Weapon", 2, TransitionType.FadeWait);
				}
				else
				{
					_stateMachine.SetNextState(State.NotPlayQuest);
				}
			},  
			PanelCommonDialog.TitleType.None,
			null,
			Message.Get(Message.GameInfo.QuestWeaponLimit),
			"売却へ",
			"いいえ",
			true, true,
			PanelCommonDialog.WindowType.Type04,
			0,
			0,
			true, true
		);

	}
	void ShowWarningWeaponOver()
	{
		MapQuestInvalidDialog invalidDialog = WidgetUtil.Create<MapQuestInvalidDialog> ("2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog", cachedGameObject);

		string text = Message.Get (Message.GameInfo.QuestWeaponOver);

		invalidDialog.Bringin (text, 
			"いいえ", Message.Get(Message.GameInfo.ToSell), Message.Get(Message.GameInfo.ToShop),
			(int idx)=>{

				switch (idx) {
				case 0:		// いいえ
					_stateMachine.SetNextState (State.NotPlayQuest);
					break;
				case 1:		// 売却へ
					_stateMachine.SetNextState (State.GotoOther);
					ChangeSequence("Weapon", 2, TransitionType.FadeWait);
					break;
				case 2:		// ショップへ
					_stateMachine.SetNextState (State.GotoOther);
					ChangeSequence("Shop", 0, TransitionType.Fade);
					break;
				default:
					break;
				}

				WcUtil.SafeDestroyGameObject(ref invalidDialog);
			});
	}

	//===============================================================================
	void ST_Done_Enter()
	{
		ResetFlg ();

		WcUtil.SafeDestroyGameObject(ref _cureAPScrollView);
	}

	//===============================================================================
	void ChangeSequence(string nextScene, TransitionType type)
	{
		if (_reqChangeSeqCallback != null) {
			_reqChangeSeqCallback (nextScene, type);
		}
	}
	
	//===============================================================================
	void ChangeSequence(string nextScene, int param0, TransitionType type = TransitionType.Fade)
	{
		MapTransitionDesc desc = new MapTransitionDesc();
		desc._sceneName = nextScene;
		desc._param2 = param0;
		desc._trasType = type;

		if (_reqTransitionCallback != null) {
			_reqTransitionCallback (desc);
		}
	}


}
