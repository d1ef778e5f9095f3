/*
 * Runs the raid screen of the map. CoInit picks which raid to show from the saved local map data,
 * fetching it from the server first for some entry modes. A state machine built in Awake and
 * advanced through UpdateOutside then moves between idle, quest detail, AP shortage, party
 * selection, web info, key unlock, message windows and an empty fallback. UI callbacks mostly just
 * raise flags, which the current state's update reads and which ResetFlg clears when most states
 * are entered. After a battle, IsNeedEffect and InitialEffect play rank, reward and fragment
 * effects and then rebuild the raid data. On every scene change the shown raid is written back to
 * the local map with a mode that tells the next entry how to start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqRaid
: _BaseSeqSubMap
{
	public const string kResPath = "2D_WC/Prefab/Map/Raid/Panel_Raid";

	const float kSkipTimeFragComposition = 6.0f;

	[SerializeField] RaidDifficultScrollView	_difficultScrollView;
	[SerializeField] RaidDetail					_raidDetail;
	[SerializeField] GameObject					_goBackRoot;
	/// <summary>
	/// Root objects shown and hidden together by SetActiveImpl; Reset fills six anchors, and null
	/// entries are skipped.
	/// </summary>
	[SerializeField] GameObject[]				_goNullArr;
	[SerializeField] GameObject					_goScreenBtn;
	[SerializeField] GameObject					_goContinuosRaidBG;
	[SerializeField] TextureController			_texCtr4SuccessiveBattles;
	[SerializeField] RaidLockIcon				_lockIcon;

	PanelWebDialog			_webDialog;
	/// <summary>
	/// Raid currently shown. CoInit sets it, and SetNextStateAfterResult replaces it through
	/// InitFindDispInfo; most paths treat null as nothing to show and fall to Empty.
	/// </summary>
	DispRaid				_curDiInfo;
	/// <summary>
	/// Difficulty entry last clicked; read by the Idle AP check, by Detail and by LackofAP, so
	/// those states expect a click to have set it.
	/// </summary>
	EventEnesetInfo			_selectedEneset;
	/// <summary>
	/// Held as UnityEngine.Object so WcUtil.SafeDestroy can take it by ref in OnDestroy; VisibleBG
	/// casts it back to GameObject.
	/// </summary>
	UnityEngine.Object		_goTimeDriveBG;
	RaidConfirmUnlock		_confirmUnlock;
	/// <summary>
	/// Key count chosen in the unlock confirm window, passed on to SendUnlock when HttpUnlock is
	/// entered.
	/// </summary>
	int						_useRaidKeyTotal;
	ResRaidUnlock			_resRaidUnlock;
	/// <summary>
	/// Set to 1 once Idle or LackofAP starts a fade, so their updates do nothing while the fade
	/// callback is pending; ResetFlg puts it back to 0.
	/// </summary>
	int						_subState;
	/// <summary>
	/// Click and completion flags raised by callbacks and read by state updates; ResetFlg clears
	/// them so a click in one state does not carry into the next.
	/// </summary>
	bool					_onDoneWebview;
	bool					_onClickScreen;
	bool					_onClickInfo;
	bool					_onClickBack;
	bool					_onClickDifficult;
	bool					_onClickDetail;
	bool					_onClickUnlock;
	bool					_onClickUnlockYes;
	StateMachine<State>		_statemachine;
	SeqSubMapQuestDetail		_seqsubQuestDetail;
	SeqSubMapQuestValidation	_seqsubAPCheck;
	SeqSubMapSelectHelperAndParty	_seqsubPreBattle;

	/// <summary>
	/// GotoBack, GotoBattle, GotoHome, GotoParty and GotoOther get no handlers in Awake; GotoHome,
	/// GotoBack and GotoParty are read back through CurrentState by IsClickHome, IsClickBack and
	/// OnChangeScene.
	/// </summary>
	enum State
	{
		None = 0,
		Idle,
		Detail,
		LackofAP,
		PreBattle,
		WebView,
		ConfirmUnlock,
		HttpUnlock,
		UnlockResult,
		ConfirmHolding,
		ConfirmEventEnd,
		ConfirmNoEvent,
		WarningNotPlayable,
		GotoBack,
		GotoBattle,
		GotoHome,
		GotoParty,
		GotoOther,
		Reload,
		Empty,

		// Debug
		DebugEffectResult,
	}

	public override _BaseSeqSubMap.Type _type
	{
		get
		{
			return _BaseSeqSubMap.Type.Raid;
		}
	}

	/// <summary>
	/// The callback is invoked once CoInit finishes, on every exit path, including the ones that
	/// end in Empty or WarningNotPlayable.
	/// </summary>
	public override void Initialize(System.Action callback)
	{
		StartCoroutine(CoInit(callback));
	}

	System.Collections.IEnumerator CoInit(System.Action callback)
	{
		Sound.BGM.Play("BGM_EVENT_field");

		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.Raid);

		// Roots stay hidden until a raid to show has been found, so a failed lookup leaves only
		// the Empty state's hidden screen.
		SetActiveImpl(false);

		// 表示用イベント難易度リストの更新
		RaidDifficultScrollView.InitDesc desc = new RaidDifficultScrollView.InitDesc();
		desc._eventMode = EventDifficultElemSwitch.Mode.Raid;
		desc._onClickElem = OnClickDifficult;
		desc._onClickDetail = OnClickDetail;

		_difficultScrollView.Init(desc);

		var state = DataManager.localMap._raidMode;
		// Each listed mode asks the server for fresh raid info first; SelectParty and any other
		// mode skip the request and use the raid data already held.
		var bNeedHttpGet = (
			state == LocalDataMap.RaidMode.ChainStory
		||	state == LocalDataMap.RaidMode.HomeBanner
		||	state == LocalDataMap.RaidMode.TimeDrive
		||	state == LocalDataMap.RaidMode.MainMenu
		||	state == LocalDataMap.RaidMode.Battle
		||	state == LocalDataMap.RaidMode.RaidBook
		);

		var localMap = DataManager.localMap;
		var useType = localMap._eventUseParam;

		// サーバから情報を取得する.
		if(bNeedHttpGet) {
			// The raid id comes from a saved id or from the saved raid's setting; any other use
			// type cannot name a raid and ends in Empty.
			int eventID = 0;
			if(useType == LocalDataMap.EventUseParam.EventID) {
				eventID = localMap._selectedEventID;
			}
			else if(useType == LocalDataMap.EventUseParam.EventDisp) {
				eventID = localMap._oldDispRaidDetail.setting.raid_id;
			}
			else {
				_statemachine.SetNextState(State.Empty);
				callback();
				yield break;
			}

			var bDone = false;
			DP_RESULT resultCode = DP_RESULT.OK;
			// The response callback only records the result and sets bDone, and the loop below
			// polls it once a frame; the this == null check drops the result if the component was
			// destroyed while waiting.
			DataManager.accessor
			.GetRaidInfo(
				(DP_RESULT result) => {
					if(this == null) {
						return;
					}

					resultCode = result;
					bDone = true;
				},
				eventID
			);
			while(!bDone) {
				yield return null;
			}

			// エラー発生時
			if(resultCode != DP_RESULT.OK) {
				string msg = null;
				if (resultCode == DP_RESULT.ERR_RAID_NOT_CLEARED_CONDITION) {
					msg = Message.Get(Message.Error.NotClearedCondition);
				}
				else {
					msg = Message.Get(Message.Error.Unknown);
				}
				SystemWindow.SetErrorWindow(null, msg, "OK", null);
				_statemachine.SetNextState(State.Empty);

				callback();
				yield break;
			}
		}

		// 表示挿しているイベントリストを選択する
		_curDiInfo = null;
		// EventDisp reuses the saved DispRaid as it stands, while EventID rebuilds it through
		// InitFindDispInfo, which can refuse a raid outside its schedule.
		if(useType == LocalDataMap.EventUseParam.EventDisp) {
			_curDiInfo = localMap._oldDispRaidDetail;
		}
		else if(useType == LocalDataMap.EventUseParam.EventID) {
			RetCodeDisp retCode = InitFindDispInfo(out _curDiInfo, localMap._selectedEventID);
			if(retCode == RetCodeDisp.ErrNotPlayable) {
				// イベント開催時間外.
				_statemachine.SetNextState(State.WarningNotPlayable);
				callback();
				yield break;
			}
			else if(retCode == RetCodeDisp.ErrUnknown) {
				_statemachine.SetNextState(State.Empty);
				callback();
				yield break;
			}
		}
		else {
			_statemachine.SetNextState(State.Empty);
			callback();
			yield break;
		}
		// Covers a null saved raid on the EventDisp path.
		if(_curDiInfo == null) {
			_statemachine.SetNextState(State.Empty);
			callback();
			yield break;
		}

		SetActiveImpl(true);

		// ファン交流開催中
		if (!_curDiInfo.setting.grow) {
			_goTimeDriveBG = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_sys_time_drive_select");
		}

		// 更新打サイトテクスチャ.
		if (_texCtr4SuccessiveBattles != null) {
			if (_curDiInfo.setting.grow) {
				_texCtr4SuccessiveBattles.EnableUITexture(true);
				// The raid id is padded to four digits, so raid_id 12 gives
				// "raid_0012_successive_battles_info".
				var texName = string.Format("raid_{0:D4}_successive_battles_info", _curDiInfo.setting.raid_id);
				TextureManager.LoadRaidTexture(texName);
				_texCtr4SuccessiveBattles.LoadWaitAndSet(texName);
			}
			else {
				_texCtr4SuccessiveBattles.EnableUITexture(false);
			}
		}

		// UIをリフレッシュ.
		RefreshUI(_curDiInfo);

		// SelectParty, written by OnChangeScene when leaving for the party scene, reopens party
		// selection directly instead of Idle.
		switch(state) {
		case LocalDataMap.RaidMode.ChainStory:
		case LocalDataMap.RaidMode.HomeBanner:
		case LocalDataMap.RaidMode.TimeDrive:
		case LocalDataMap.RaidMode.MainMenu:
		case LocalDataMap.RaidMode.RaidBook:
			SetNextStateToIdle();
			break;
		case LocalDataMap.RaidMode.SelectParty:
			SetupUIToPreBattle();
			_statemachine.SetNextState(State.PreBattle);
			break;
		case LocalDataMap.RaidMode.Battle:
			// バトル中はSeqRaidは破棄されるから、絶対にここは通らない.
			// バトルからの戻りは「InitialEffectForBattle」がこの代替え
			SetNextStateToIdle();
			break;
		default:
			// ここは絶対に通ってはいけない.
			SetNextStateToIdle();
			break;
		}
		
		callback();
	}

	/// <summary>
	/// Effects run only after returning from Battle, BattleResult or Reward with the raid mode set
	/// to Battle. On a loss, a set with stamina 1 or less returns false (stamina 1 gives false,
	/// stamina 5 gives true); a missing set info still gives true.
	/// </summary>
	public override bool IsNeedEffect()
	{
		var lastSeqName = SequenceManager.GetLastSequenceName();
		if(lastSeqName != "Battle" && lastSeqName != "BattleResult" && lastSeqName != "Reward") {
			// バトルから復帰した時以外は評価しない
			return false;
		}

		if(DataManager.localMap._raidMode != LocalDataMap.RaidMode.Battle) {
			// レイドイベントに入ってきたのではない
			return false;
		}

		var battleResult = DataManager.raid._lastPlayedRaidResult;
		if(battleResult == MapConstants.MapBattleResult.Lose) {
			// マルチ(?)周目の途中で負けてた時、周目完了不可のため周目優先
			var enesetInfo = DataManager.raid.GetLastPlayedEnesetInfo();
			if(enesetInfo != null && enesetInfo.stamina <= 1) {
				return false;
			}
		}

		return true;
	}

	public override void InitialEffect(System.Action callback)
	{
		StartCoroutine(CoEffect(callback));
	}

	/// <summary>
	/// A win runs CoEffectResult and a loss runs CoEffectBattleLose, and both end by choosing the
	/// next state; any other result only invokes the callback and sets no state here.
	/// </summary>
	private System.Collections.IEnumerator CoEffect(System.Action callback)
	{

		var battleResult = DataManager.raid._lastPlayedRaidResult;
		if (battleResult == MapConstants.MapBattleResult.Win)
		{
			yield return StartCoroutine(CoEffectResult());
		}
		else if (battleResult == MapConstants.MapBattleResult.Lose)
		{
			yield return StartCoroutine(CoEffectBattleLose());
		}

		callback();
	}

	private System.Collections.IEnumerator CoEffectBattleLose()
	{
		// With no last played set the AP confirmation is skipped, but the next state is still
		// chosen.
		var enesetInfo = DataManager.raid.GetLastPlayedEnesetInfo();

		if (enesetInfo != null)
		{
			var enesetStamina = enesetInfo.stamina;
			yield return StartCoroutine(MapUtil.CoConfirmBattleRetireCureAP(enesetStamina));
		}

		SetNextStateAfterResult();
	}

	/// <summary>
	/// Rebuilds _curDiInfo from the current setting by id so counts and schedule reflect the
	/// battle. Success refreshes the UI and goes Idle, ErrEventFinished shows the end window, and
	/// every other code goes to Empty. The out argument is _curDiInfo itself, so after a failure it
	/// can be null or only partly filled.
	/// </summary>
	private void SetNextStateAfterResult()
	{
		if (_curDiInfo != null && _curDiInfo.setting != null)
		{
			var refreshRetCode = InitFindDispInfo(out _curDiInfo, _curDiInfo.setting.raid_id);

			if (refreshRetCode == RetCodeDisp.Success)
			{
				RefreshUI(_curDiInfo);
				_statemachine.SetNextState(State.Idle);
			}
			else if (refreshRetCode == RetCodeDisp.ErrEventFinished)
			{
				// 開催終了窓を出す
				_statemachine.SetNextState(State.ConfirmEventEnd);
			}
			else if (refreshRetCode == RetCodeDisp.ErrUnknown)
			{
				_statemachine.SetNextState(State.Empty);
			}
			else
			{
				_statemachine.SetNextState(State.Empty);
			}
		}
		else
		{
			_statemachine.SetNextState(State.Empty);
		}
	}

	/// <summary>
	/// Compares the pre-battle snapshot saved in the local map with current data. It plays, in
	/// order, the rank-up, the completion reward, the fragment count-up, the fragment composition,
	/// the skip guide and the review guide, then picks the next state. A missing snapshot, setting
	/// or set list skips straight to that last step.
	/// </summary>
	System.Collections.IEnumerator CoEffectResult()
	{
		var oldDiInfo = DataManager.localMap._oldDispRaidDetail;

		if (oldDiInfo == null)
		{
			SetNextStateAfterResult();
			yield break;
		}

		var lastPlayedDifficulty = DataManager.raid._lastPlayedRaidDifficulty;

		var oldRaidSetting = oldDiInfo.setting;
		if (oldRaidSetting == null)
		{
			SetNextStateAfterResult();
			yield break;
		}

		var oldEnesetArr = oldRaidSetting.eneset_list;
		if (oldEnesetArr == null)
		{
			SetNextStateAfterResult();
			yield break;
		}

		// Takes the first non-null set whose difficulty equals the last played one.
		EventEnesetInfo oldEnesetInfo = null;
		foreach (var eneset in oldEnesetArr) {
			if(eneset != null && eneset.difficulty == lastPlayedDifficulty) {
				oldEnesetInfo = eneset;
				break;
			}
		}

		daBattleEarning earning = DataManager.battle.earning;

		// 通常エネミー周回はランクが上がったら報酬取得演出を挿入する
		if (!oldDiInfo.setting.grow)
		{
			var curResultRank = earning.resultRank;
			// oldEnesetInfo stays null when no saved difficulty matches the last played one, and
			// then this comparison and the reward box below are skipped.
			if (oldEnesetInfo != null && curResultRank > oldEnesetInfo.result_rank)
			{
				var selectedIdx = DataManager.raid.FindLastPlayedEnesetInfoIdx();
				// A negative index means the played set is not in the list, so no row can be
				// animated.
				if (selectedIdx >= 0)
				{
					yield return StartCoroutine(CoEffectFreeRankup(selectedIdx, curResultRank));
				}
			}
		}

		// コンプリート報酬
		if(earning.quest_reward != null && oldEnesetInfo != null) {
			var itemTreasure = ItemTreasureBox.Create(cachedGameObject);
			itemTreasure.SetDepth(50);

			var dummyItem = new ItemDetail();
			dummyItem.id = earning.quest_reward.id;
			dummyItem.treasure = oldEnesetInfo.reward_data.box;
			dummyItem.type = earning.quest_reward.type;
			dummyItem.val = earning.quest_reward.val;
			itemTreasure.Initialize(dummyItem, true, true, false);

			while(!itemTreasure.IsAnimationEnd()) {
				yield return null;
			}

			WcUtil.SafeDestroyGameObject(ref itemTreasure);

			var efGetItem = PanelGetItem.Create(this.gameObject);
			efGetItem.SetDepth(50);
			efGetItem.Refresh(earning.quest_reward, PanelGetItem.MsgType.Raid);
			efGetItem.PlayEffect();
			while(!efGetItem.IsEffectEnd()) {
				yield return null;
			}

			WcUtil.SafeDestroyGameObject(ref efGetItem);
		}

		// 獲得断片数の表示
		int curFragAccumOwn = DataManager.user.player.GetUserAccumFragmentTotal(oldRaidSetting.fragment_item_id);
		// Gain is the rise in the accumulated total, e.g. accumOwn 40 before and 47 now gives 7;
		// the count then runs from own, say 10, to 17.
		int gotFragmentTotal = curFragAccumOwn - oldDiInfo.accumOwn;
		if (gotFragmentTotal > 0)
		{
			// The label is set to the final value and hidden while the count-up effect plays, then
			// shown again once the effect is done or absent.
			_raidDetail.SetOwnedFragment(oldDiInfo.own + gotFragmentTotal);
			_raidDetail.EnableOwnedFragment(false);

			Sound.SE.PlaySE("SE_FRAGMENT_COUNT_UP");
			var effect = WidgetUtil.Create<RaidEffectFragmentIncrease>("2D_WC/Prefab/Map/Raid/Panel_Raidnum_efe", cachedGameObject);
			MapCommonEffect cmnEffect = null;
			if(effect != null) {
				int oldFragmentTotal = oldDiInfo.own;
				int newFragmentTotal = oldFragmentTotal + gotFragmentTotal;
				effect.Refersh(oldFragmentTotal, newFragmentTotal);
				cmnEffect = effect.GetComponent<MapCommonEffect>();
			}

			if(cmnEffect != null) {
				while(!cmnEffect.IsDone()) {
					yield return null;
				}

				WcUtil.SafeDestroyGameObject(ref cmnEffect);
			}

			_raidDetail.EnableOwnedFragment(true);
		}

		// 断片コンプリート演出の呼び出し
		var compositeItemArr = earning.fragment_items;
		// 断片完成個数は、今のところ1らしいので、リスト先頭だけのものとして扱う.
		if (compositeItemArr != null && compositeItemArr.Length >= 1)
		{

			// 画面を暗くする演出.
			var coEffectFragmentComp = MapUtil.CoEffectFragmentCompose(
				cachedGameObject,
				VisibleAllUIForEffectCompose,
				compositeItemArr[0]);

			yield return StartCoroutine(coEffectFragmentComp);

			// アイテム獲得演出.
			for (int fragmentIndex = 0; fragmentIndex < compositeItemArr.Length; fragmentIndex++)
			{
				var itemArr = compositeItemArr[fragmentIndex];
				if (itemArr != null)
				{
					var efGetItem = PanelGetItem.Create(this.gameObject);
					efGetItem.Refresh(itemArr, PanelGetItem.MsgType.None, true);
					efGetItem.PlayEffect();
					while (!efGetItem.IsEffectEnd())
					{
						yield return null;
					}

					WcUtil.SafeDestroyGameObject(ref efGetItem);
				}
			}
			
		} 

		// レイドスキップのガイドを表示する.
		if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_RAID_SKIP_GUIDE)
		&& earning.resultRank == QuestCurrent.Rank.S) {
			var windowClose = false;
			FirstDesc.ShowFirstDesc(
				() => {
					windowClose = true;
					MapCommonInterface._panelUserInfo.SetInfo();
					_difficultScrollView.RefreshRaidSkip();
				},
				eFirstDescID.RAID_SKIP_GUIDE);

			while(!windowClose) {
				yield return null;
			}
		}

		// レビュー誘導のガイドを表示する.
		if (DataManager.gameinfo.settings.review_guide
			&& !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_REVIEW_QUESTEND)
			&& earning.resultRank == QuestCurrent.Rank.S
			&& !earning.useSkip
			&& lastPlayedDifficulty >= 3) {
			// EXTに挑戦したら表示
			var windowClose = false;
			FirstDesc.ShowFirstDesc(
				() => {
					windowClose = true;
				},
				eFirstDescID.REVIEW_RAID_QUEST);

			while(!windowClose) {
				yield return null;
			}
		}

		SetNextStateAfterResult();
	}

	/// <summary>
	/// After the row's rank-up animation ends and is destroyed, the new rank is written into the
	/// row so it stays shown.
	/// </summary>
	System.Collections.IEnumerator CoEffectFreeRankup(int selectedIdx, QuestCurrent.Rank curRank)
	{
		var questScrollView = _difficultScrollView;

		questScrollView.PlayEffectRankup(selectedIdx, curRank);
		while (!questScrollView.IsDoneEffectRankup(selectedIdx))
		{
			yield return null;
		}

		questScrollView.DestroyEffectRankup();

		questScrollView.SetResultRank(selectedIdx, curRank);
	}

	/// <summary>
	/// Lets code outside this class see that the screen wants to go home or back.
	/// </summary>
	public bool IsClickHome()
	{
		return (_statemachine.CurrentState == State.GotoHome);
	}

	public bool IsClickBack()
	{
		return (_statemachine.CurrentState == State.GotoBack);
	}


	void EnableExitBtn(bool b)
	{
		if(_goBackRoot != null) {
			_goBackRoot.SetActive(b);
		}
	}

	/// <summary>
	/// The next state is set only when the window closes, whatever its result, so the current state
	/// stays until then.
	/// </summary>
	void ShowInfoWindow(string sz, State nextState)
	{
		InfoWindow.Show((bool ret) => {
			_statemachine.SetNextState(nextState);

		}, PanelCommonDialog.TitleType.None, null, sz, "OK", null,
		true, true, PanelCommonDialog.WindowType.Type04);
	}

	/// <summary>
	/// エフェクト表示のためUIを一時的に非表示にする
	/// </summary>
	/// <param name="b"></param>
	void VisibleAllUIForEffectCompose(bool b)
	{
		SetActiveImpl(b);

		var isGrow = false;
		if (_curDiInfo != null && _curDiInfo.setting != null)
		{
			isGrow = _curDiInfo.setting.grow;
		}

		this.VisibleBG(isGrow, b);

		MapCommonInterface.VisibleUI(b, b);
	}

	/// <summary>
	/// When visible is true exactly one background shows: isGrow true turns the continuous
	/// background on and the time-drive one off; visible false hides both.
	/// </summary>
	void VisibleBG(bool isGrow, bool visible)
	{
		// ファン交流会
		if (_goTimeDriveBG != null)
		{
			((GameObject)_goTimeDriveBG).SetActive(!isGrow && visible);
		}

		// グローコン中
		WidgetUtil.SafeSetActive(_goContinuosRaidBG, isGrow && visible);
	}

	/// <summary>
	/// CoInit and every handler use _statemachine, so it must be built here before Initialize runs;
	/// states outside this list get no callbacks.
	/// </summary>
	void Awake()
	{
		WidgetUtil.SafeSetActive(_goScreenBtn, false);

		// 状態の指定
		_statemachine = new StateMachine<State>(State.None, "SeqRaid");
		_statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, ST_Idle_Exit);
		_statemachine.Add(State.Detail, ST_Detail_Enter, ST_Detail, ST_Detail_Exit);
		_statemachine.Add(State.LackofAP, ST_LackofAP_Enter, ST_LackofAP);
		_statemachine.Add(State.PreBattle, ST_PreBattle_Enter, ST_PreBattle, ST_PreBattle_Exit);
		_statemachine.Add(State.WebView, ST_WebView_Enter, ST_Webview, ST_Webview_Exit);
		_statemachine.Add(State.ConfirmUnlock, ST_ConfirmUnlock_Enter, ST_ConfirmUnlock, ST_ConfirmUnlock_Exit);
		_statemachine.Add(State.HttpUnlock, ST_HttpUnlock_Enter);
		_statemachine.Add(State.UnlockResult, ST_UnlockResult_Enter);
		_statemachine.Add(State.ConfirmHolding, ST_ConfirmHolding_Enter);
		_statemachine.Add(State.ConfirmEventEnd, ST_ConfirmEventEnd_Enter);
		_statemachine.Add(State.ConfirmNoEvent, ST_ConfirmNoEvent_Enter);
		_statemachine.Add(State.WarningNotPlayable, ST_WarningNotPlayable_Enter);
		_statemachine.Add(State.Reload, ST_Reload_Enter);
		_statemachine.Add(State.Empty, ST_Empty_Enter, ST_Empty);
	}

	void Start()
	{
		// OnDestroy removes this handler from the static event.
		SequenceManager._onChangeSequence += OnChangeScene;
	}

	void OnDestroy()
	{
		SequenceManager._onChangeSequence -= OnChangeScene;

		// Destroys the time-drive background made in CoInit and any detail subsequence still open.
		WcUtil.SafeDestroy(ref _goTimeDriveBG);

		if(_seqsubQuestDetail != null) {
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// Sets the raid mode for the next entry: Party reached through GotoParty gives SelectParty;
	/// Event, Battle or BattleResult gives Battle with the result of DeepCopy, which CoEffectResult
	/// later reads as its snapshot; anything else, including Party without GotoParty, gives
	/// MainMenu. With no raid shown, nothing is written.
	/// </summary>
	void OnChangeScene(string next, string prev)
	{
		if(next == "Party" && _statemachine.CurrentState == State.GotoParty) {

			if(_curDiInfo == null) {
				return;
			}
			DataManager.localMap.SetRaidMode(LocalDataMap.RaidMode.SelectParty, _curDiInfo);
		}
		else if(next == "Event" || next == "Battle" || next == "BattleResult") {
			if(_curDiInfo == null) {
				return;
			}
			DataManager.localMap.SetRaidMode(LocalDataMap.RaidMode.Battle, _curDiInfo.DeepCopy());
		}
		else {
			if(_curDiInfo == null) {
				return;
			}
			DataManager.localMap.SetRaidMode(LocalDataMap.RaidMode.MainMenu, _curDiInfo);
		}
	}

	/// <summary>
	/// The state machine advances only when this is called.
	/// </summary>
	public override void UpdateOutside()
	{
		_statemachine.Update();
	}



	void ResetFlg()
	{
		_subState = 0;
		_onClickScreen = false;
		_onClickInfo = false;
		_onClickBack = false;
		_onClickDifficult = false;
		_onClickDetail = false;
		_onClickUnlock = false;
		_onClickUnlockYes = false;
		_onDoneWebview = false;
	}

	void SetNextStateToIdle()
	{
		_statemachine.SetNextState(State.Idle);
	}



	enum RetCodeDisp {
		Success = 0,
		ErrUnknown,
		ErrEventFinished,	///< 終了済み.
		ErrNotPlayable,		///< プレイ不可.
	}

	/// <summary>
	/// Checks in order that the setting exists, that the server time has reached open_date, and,
	/// when not holding, that key_type and unlock_date are non-zero and unlock_date has passed;
	/// then the fragment and the current swap item must exist. For example, open_date 1000 and
	/// server time 900 gives ErrNotPlayable. ErrEventFinished is never returned here, and after a
	/// late ErrUnknown diRaid is non-null but incomplete.
	/// </summary>
	RetCodeDisp	InitFindDispInfo(out DispRaid diRaid, int raidID)
	{
		diRaid = null;

		var raidSetting = DataManager.raid.FindRaidSetting(raidID);
		if (raidSetting == null) {
			return RetCodeDisp.ErrUnknown;
		}

		var serverTime = DataManager.getServerTime();


		// イベント開催時間外: セッティングの開始時間外
		if (serverTime < raidSetting.open_date) {
			return RetCodeDisp.ErrNotPlayable;
		}


		if (!raidSetting.IsHolding()) {
			var keyType = raidSetting.key_type;
			// イベント開催時間外: 解放キータイプがnone、または、未開放.
			if (keyType == 0 || serverTime < raidSetting.unlock_date || raidSetting.unlock_date == 0) {
				return RetCodeDisp.ErrNotPlayable;
			}
		}


		diRaid = new DispRaid();
		diRaid.setting = raidSetting;

		var itemID = raidSetting.fragment_item_id;
		var fragment = DataManager.raid.GetFragment(itemID);
		if (fragment == null) {
			return RetCodeDisp.ErrUnknown;
		}

		var playerInfo = DataManager.user.player;
		diRaid.own = playerInfo.GetUserOwnFragmentTotal(itemID);
		diRaid.accumOwn = playerInfo.GetUserAccumFragmentTotal(itemID);

		diRaid.heroID = fragment.hero_id;

		var userFragmentInfo = playerInfo.GetUserFragment(itemID);
		var currentSwapItem = fragment.GetCurrentSwapItem(userFragmentInfo);
		if(currentSwapItem == null) {
			return RetCodeDisp.ErrUnknown;
		}

		diRaid.requireCnt = currentSwapItem.require_cnt;

		return RetCodeDisp.Success;
	}

	void RefreshUI(DispRaid diInfo)
	{
		if (diInfo == null)
		{
			return;
		}

		// レイド詳細
		if (_raidDetail != null)
		{
			_raidDetail.Refresh(diInfo);
		}

		// 難易度スクロール
		var raidSetting = _curDiInfo.setting;

		var serverTime = DataManager.getServerTime();
		var holdingTime = raidSetting.FindActiveHoldingTimeSchedule(serverTime);

		var unlockTime = raidSetting.unlock_data;
		// Open means an active holding schedule exists or the unlock window is open; the lock icon
		// and the texture mask show when it is not open.
		var isOpen = (
			holdingTime != null
		||	unlockTime != null && DataManager.IsOpen(unlockTime.start, unlockTime.end)
		);
		_raidDetail.LockRefresh(!isOpen);

		// 更新打サイトテクスチャ.
		if (_texCtr4SuccessiveBattles != null) {
			_texCtr4SuccessiveBattles._uiTex.color = isOpen ? Color.white : RaidConstants.s_colorMask;
		}

		if (_lockIcon != null)
		{
			WidgetUtil.SafeSetActive(_lockIcon.cachedGameObject, !isOpen);

			var keyItem = raidSetting.key_type;
			var ownKeyTotal = DataManager.user.player.GetOwnItem(keyItem);
			// Enough keys means owned at least key_num, e.g. key_num 3 with 2 owned is not enough.
			var isEnoughKey = raidSetting.key_num <= ownKeyTotal;
			_lockIcon.Refresh(keyItem, isEnoughKey);
		}

		if (_difficultScrollView != null)
		{
			// Playable is stricter than open: it needs a holding schedule whose window is open
			// now, so an unlock window alone does not make rows playable.
			var isPlayable = holdingTime != null && DataManager.IsOpen(holdingTime.start, holdingTime.end);

			_difficultScrollView.Refresh(
				raidSetting.eneset_list,
				raidSetting.clear_type,
				MapType.Raid,
				raidSetting.grow,
				isOpen,
				isPlayable
			);
		}

		var isGrow = false;
		if (diInfo != null && diInfo.setting != null)
		{
			isGrow = diInfo.setting.grow;
		}

		this.VisibleBG(isGrow, true);
	}

	/// <summary>
	/// Ends any fade started before entering, such as the one from CoInit or a return from another
	/// state.
	/// </summary>
	void ST_Idle_Enter()
	{
		ResetFlg();

		EnableExitBtn(true);

		SequenceManager.FinishTransition();

		if(_difficultScrollView != null) {
			_difficultScrollView.EnableBtnAll(true);
		}
	}

	/// <summary>
	/// Row buttons are disabled outside Idle so clicks cannot set flags mid-state.
	/// </summary>
	void ST_Idle_Exit()
	{
		if(_difficultScrollView != null) {
			_difficultScrollView.EnableBtnAll(false);
		}
	}

	/// <summary>
	/// Inputs are handled in priority order: home, back or Android back, detail, difficulty, info,
	/// then unlock, one per frame. A difficulty click with enough AP fades to black and sets
	/// PreBattle in the fade callback; without enough AP it goes to LackofAP.
	/// </summary>
	void ST_Idle()
	{
		if(_subState != 0) {
			return;
		}

		if(MapCommonInterface.DidClickedGoHome()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}
		else if(_onClickBack || SequenceManager.IsAndroidBack()) {
			// Records the time-drive event mode as Raid before leaving through back.
			DataManager.localMap.SetTimeDriveEventMode(DispTDEventInfo.EventType.Raid);
			_statemachine.SetNextStateImmediate(State.GotoBack);
			return;
		}

		if(_onClickDetail) {
			_statemachine.SetNextStateImmediate(State.Detail);
			return;
		}
		else if(_onClickDifficult) {
			_subState++;
			var enoughAp = MapUtil.CanPlayQuest(_selectedEneset.stamina);
			if(enoughAp) {
				SequenceManager.StartTransition(
					TransitionType.FadeWait,
					() => {
						_statemachine.SetNextState(State.PreBattle);
					},
					FaderType.Black
				);
			}
			else {
				_statemachine.SetNextStateImmediate(State.LackofAP);
			}
			return;
		}

		if(_onClickInfo) {
			_statemachine.SetNextStateImmediate(State.WebView);
			return;
		}
		if(_onClickUnlock) {
			// While the raid is already holding, an unlock click shows a message and goes back
			// instead of opening the key window.
			var isHolding = _curDiInfo.setting.IsHolding();
			if(isHolding) {
				_statemachine.SetNextStateImmediate(State.ConfirmHolding);
			}
			else {
				_statemachine.SetNextStateImmediate(State.ConfirmUnlock);
			}
			return;
		}
	}

	/// <summary>
	/// Builds the detail view from the clicked set, using drop list 0 and a rank from
	/// RaidUtil.CalcScore. It also writes SelectParty mode so screens opened from the detail
	/// receive the shown raid.
	/// </summary>
	void ST_Detail_Enter()
	{
		ResetFlg();

		var dropItemArr = _selectedEneset.GetDropItemArr(0);

		// 詳細表示
		SeqSubMapQuestDetail.InitDesc desc;
		desc = new SeqSubMapQuestDetail.InitDesc();
		desc._goParent = cachedTransform.parent.gameObject;
		desc._visibleUICallback = VisibleAllUIForEffectCompose;
		desc._reqChangeSeqCallback = ChangeSequence;

		var questRank = RaidUtil.CalcScore(
			_curDiInfo.setting.grow,
			_selectedEneset.score,
			_selectedEneset.grow_coef_hp,
			_selectedEneset.grow_coef_atk
		);
	
		_seqsubQuestDetail = new SeqSubMapQuestDetail(desc);
		_seqsubQuestDetail.RefreshAndBringin(
			_selectedEneset.bonus_text_list,
			dropItemArr,
			questRank,
			_selectedEneset.disp_ability_ids
		);

		// 画面遷移先でイベント情報を使うために、表示しているイベントデータをlocalmapにセットしておく.(詳細では初期値のまま使用)
		DataManager.localMap.SetRaidMode(LocalDataMap.RaidMode.SelectParty, _curDiInfo);
	}

	void ST_Detail_Exit()
	{
		if(_seqsubQuestDetail != null) {
			_seqsubQuestDetail.Delete();
			_seqsubQuestDetail = null;
		}
	}

	/// <summary>
	/// Relies on the subsequence made in ST_Detail_Enter; a request for another scene wins over
	/// home, and home wins over a normal close.
	/// </summary>
	void ST_Detail()
	{
		_seqsubQuestDetail.UpdateOutside();
		if(_seqsubQuestDetail.DidRequestOtherScene()) {
			_statemachine.SetNextStateImmediate(State.GotoOther);
			return;
		}

		if(MapCommonInterface.DidClickedGoHome()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}
		if(_seqsubQuestDetail.IsDone()) {
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}



	/// <summary>
	/// The validation component is added once and reused on later entries; ChangeSequence serves as
	/// both of its scene-change callbacks.
	/// </summary>
	void ST_LackofAP_Enter()
	{
		ResetFlg();

		if(_seqsubAPCheck == null) {
			_seqsubAPCheck = gameObject.AddComponent<SeqSubMapQuestValidation>();
		}
		_seqsubAPCheck.ProcEnter(_selectedEneset.stamina, ChangeSequence, ChangeSequence);
	}

	/// <summary>
	/// Cancel returns to Idle; completion fades to black and enters PreBattle in the fade callback,
	/// with _subState blocking repeats meanwhile.
	/// </summary>
	void ST_LackofAP()
	{
		if(_subState != 0) {
			return;
		}

		_seqsubAPCheck.UpdateOutside();

		if(_seqsubAPCheck.DidRequestOtherScene()) {
			_statemachine.SetNextStateImmediate(State.GotoOther);
			return;
		}

		if(_seqsubAPCheck.IsCancel()) {
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
		else if(_seqsubAPCheck.IsEnd()) {
			_subState++;

			SequenceManager.StartTransition(
				TransitionType.FadeWait,
				() => {
					_statemachine.SetNextStateImmediate(State.PreBattle);
				},
				FaderType.Black
			);

			return;
		}
	}


	void SetActiveImpl(bool b)
	{
		if(_goNullArr == null) {
			return;
		}
		foreach(GameObject goNull in _goNullArr) {
			if(goNull == null) {
				continue;
			}
			goNull.SetActive(b);
		}
	}



	void ST_PreBattle_Enter()
	{
		ResetFlg();

		SetupUIToPreBattle();
	}

	/// <summary>
	/// Called from ST_PreBattle_Enter and from CoInit in SelectParty mode. The subsequence
	/// component is created once, with this object as its root, and the map UI and roots are hidden
	/// while party selection is up.
	/// </summary>
	void SetupUIToPreBattle()
	{
		EnableExitBtn(false);

		if(_seqsubPreBattle == null) {
			SeqSubMapSelectHelperAndParty.InitDesc desc;
			desc = new SeqSubMapSelectHelperAndParty.InitDesc();
			desc._goNull = this.gameObject;

			_seqsubPreBattle = gameObject.AddComponent<SeqSubMapSelectHelperAndParty>();
			_seqsubPreBattle.Init(desc);
		}

		MapCommonInterface.VisibleUI(false, false);

		SetActiveImpl(false);

		_seqsubPreBattle.ProcEnter(false);
	}

	/// <summary>
	/// Restores what SetupUIToPreBattle hid.
	/// </summary>
	void ST_PreBattle_Exit()
	{
		_seqsubPreBattle.ProcExit();

		SetActiveImpl(true);
		MapCommonInterface.VisibleUI(true, true);
	}

	void ST_PreBattle()
	{
		_seqsubPreBattle.UpdateOutside();

		// Every error code, relogin need included, goes back.
		if(_seqsubPreBattle.IsError()) {

			if(_seqsubPreBattle._httpResultCode == DP_RESULT.ERR_RAID_EVENT_FINISHED
			|| _seqsubPreBattle._httpResultCode == DP_RESULT.ERR_RAID_SKIP_MIN_RANK
			|| _seqsubPreBattle._httpResultCode == DP_RESULT.ERR_RAID_SKIP_MIN_GROW
			|| _seqsubPreBattle._httpResultCode == DP_RESULT.ERR_USER_ENOUGH_SKIP_PT
			) {
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
			else if(_seqsubPreBattle._isNeedRelogin) {
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}
			else {
				_statemachine.SetNextStateImmediate(State.GotoBack);
			}

			return;
		}

		// Leaving selection returns to Idle only if the raid is still holding; otherwise the
		// event-end window is shown.
		if(_seqsubPreBattle.IsExit()) {
			if(_curDiInfo.setting.IsHolding()) {
				_statemachine.SetNextStateImmediate(State.Idle);
			}
			else {
				_statemachine.SetNextStateImmediate(State.ConfirmEventEnd);
			}
			return;
		}

		if(_seqsubPreBattle.IsPartyDecide()) {
			_statemachine.SetNextStateImmediate(State.GotoBattle);
			ChangeSequenceToBattleOrEvent();
			return;
		}

		if(_seqsubPreBattle.IsPartyConfig()) {
			// パーティ編成シーンに遷移する際に、レイドIDをセットしておく.(レイド最速周回の可否を判定するため)
			if (_curDiInfo != null && _curDiInfo.setting != null) {
				SeqParty._EventType = DispTDEventInfo.EventType.Raid;
				SeqParty._EventID = _curDiInfo.setting.raid_id;
			}
			SeqParty._mode = SeqParty.Mode.Party;

			// GotoParty is set before the scene change so OnChangeScene, seeing "Party" with this
			// state, saves SelectParty mode for the return.
			_statemachine.SetNextStateImmediate(State.GotoParty);
			
			ChangeSequence("Party", TransitionType.FadeWait);
			return;
		}
	}

	void ST_WebView_Enter()
	{
		ResetFlg();

		// User info touches are blocked while the web dialog is open and restored in
		// ST_Webview_Exit.
		MapCommonInterface._panelUserInfo.SetTouchEnable(false);


		_webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title = "INFORMATION";

		var url = DataManager.accessor.getWebURL(WebConstants.URL.EventIndexRevenant);
		// Appends the raid id as a query, e.g. raid_id 12 adds "?raid_id=12".
		url += string.Format("?raid_id={0}", _curDiInfo.setting.raid_id);
		_webDialog._url = url;


		_webDialog._doneCallback = () => {
			_onDoneWebview = true;
		};

		_webDialog.CreateAndBringin();
	}

	void ST_Webview_Exit()
	{
		MapCommonInterface._panelUserInfo.SetTouchEnable(true);

		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	void ST_Webview()
	{
		_webDialog.UpdateOutside();

		if(_onDoneWebview) {
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	void ST_ConfirmUnlock_Enter()
	{
		ResetFlg();
		// The window is made before the settings check; on an invalid setting the move to Idle
		// runs the exit handler, which destroys it.
		_confirmUnlock = WidgetUtil.Create<RaidConfirmUnlock>("2D_WC/Prefab/Map/Raid/Panel_Raid_LockWindow", cachedGameObject);

		RaidConfirmUnlock.InitDesc desc = new RaidConfirmUnlock.InitDesc();
		desc._yesClbk = (int useTotal) => {
			_onClickUnlockYes = true;
			_useRaidKeyTotal = useTotal;
		};
		// Cancel reuses _onClickBack, which ST_ConfirmUnlock reads as "go back to Idle".
		desc._noClbk = () => {
			_onClickBack = true;
		};
		_confirmUnlock.Init(desc);


		var raidSetting = _curDiInfo.setting;

		// A key count of 0, a key time of 0, or a key type other than the three raid keys cannot
		// be unlocked, so the screen returns to Idle.
		if (raidSetting.key_num == 0
		||	raidSetting.key_time == 0
		||	raidSetting.key_type != ItemCode.RAID_KEY_01 && raidSetting.key_type != ItemCode.RAID_KEY_02 && raidSetting.key_type != ItemCode.RAID_KEY_03)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}

		var keyItem = _curDiInfo.setting.key_type;
		var ownKeyTotal = DataManager.user.player.GetOwnItem(keyItem);
		_confirmUnlock.Refresh(_curDiInfo.setting, ownKeyTotal);
	}

	void ST_ConfirmUnlock_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _confirmUnlock);
	}

	void ST_ConfirmUnlock()
	{
		if (SequenceManager.IsAndroidBack())
		{
			this._statemachine.SetNextStateImmediate(State.Idle);
			return;
		}

		if(_onClickUnlockYes) {
			_statemachine.SetNextStateImmediate(State.HttpUnlock);
			return;
		}
		else if(_onClickBack) {
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	void ST_HttpUnlock_Enter()
	{
		ResetFlg();

		SendUnlock(_useRaidKeyTotal);
	}

	/// <summary>
	/// No update runs in HttpUnlock, so the screen waits until the callback. Success stores the
	/// response, updates the setting and goes to UnlockResult; failure shows an error window that
	/// returns to Idle on close, with its own message for an already-holding raid.
	/// </summary>
	void SendUnlock(int useKeyTotal)
	{
		var raidSetting = _curDiInfo.setting;
		var masterRaidID = raidSetting.raid_id;
		var keyItem = raidSetting.key_type;
		DataManager.accessor.UnlockRaid(
			(DP_RESULT result, ResRaidUnlock resData) => {
				if(this == null) {
					return;
				}

				if (result == DP_RESULT.OK)
				{
					_resRaidUnlock = resData;

					raidSetting.Refresh(resData);
					_statemachine.SetNextState(State.UnlockResult);
				}
				else
				{
					string errorMsg = string.Empty;
					if (result == DP_RESULT.ERR_RAID_EVENT_OPENED)
					{
						errorMsg = Message.Get(Message.GameInfo.RaidEventHolding);
					}
					else
					{
						errorMsg = Message.Get(Message.Error.Unknown);
					}

					SystemWindow.SetErrorWindow((bool res) => {
						_statemachine.SetNextState(State.Idle);
					}, errorMsg, "OK", null);
				}
			},
			masterRaidID,
			keyItem,
			useKeyTotal
		);
	}

	/// <summary>
	/// Builds the result text from the unlock response, e.g. end minus start of 3600 seconds shows
	/// 60 minutes. If the unlock window has not started by server time, the window and refresh are
	/// put off by one second.
	/// </summary>
	void ST_UnlockResult_Enter()
	{
		ResetFlg();

		var wndMessage = "襲来キーを消費して開放しました。\n";

		// 開催時間の直前に開放した場合、開催開始までの分だけキーが消費されることがある。
		// その旨を伝える文言を追加する。
		if(_resRaidUnlock.LimitedKeyBecauseStartSoon()) {
			// Seconds until the next start, shown in minutes, e.g. 300 seconds left shows 5.
			var remain = _resRaidUnlock.next_start - DataManager.getServerTime();
			remain /= 60;
			wndMessage += string.Format("[FF0000]※開催時間まで{0}分だったため{1}本消費しました。[-]\n", remain, _resRaidUnlock.key_num);
		}

		var minute = (_resRaidUnlock.end - _resRaidUnlock.start) / 60;
		wndMessage += string.Format("\n{0}本で[FFFF00]{1}分[-]開放しました。", _resRaidUnlock.key_num, minute);

		// 開催中とみなして情報を更新.
		var isHolding = true;
		if (_curDiInfo != null && _curDiInfo.setting != null && _curDiInfo.setting.unlock_data != null) {
			var serverTime = DataManager.getServerTime();
			if (serverTime < _curDiInfo.setting.unlock_data.start) {
				// まだ開催しないので、ちょっとDelayを置く.
				isHolding = false;
			}
		}

		if (isHolding) {
			ShowInfoWindow(wndMessage, State.Idle);
			RefreshUI(_curDiInfo);
		}
		else {
			StartCoroutine(CoRefreshUI(wndMessage));
		}

	}

	/// <summary>
	/// Delayed version of the holding branch in ST_UnlockResult_Enter.
	/// </summary>
	System.Collections.IEnumerator CoRefreshUI(string msg) {
		yield return new WaitForSeconds(1.0f);

		ShowInfoWindow(msg, State.Idle);
		// 情報を更新.
		RefreshUI(_curDiInfo);
	}

	void ST_ConfirmHolding_Enter()
	{
		ResetFlg();

		SequenceManager.FinishTransition();

		// The window closing leads to GotoBack.
		ShowInfoWindow(Message.Get(Message.GameInfo.RaidEventHolding), State.GotoBack);
	}

	void ST_ConfirmEventEnd_Enter()
	{
		ResetFlg();

		SequenceManager.FinishTransition();
		VisibleAllUIForEffectCompose(false);

		ShowInfoWindow(Message.Get(Message.GameInfo.RaidEventFinished), State.GotoBack);
	}

	/// <summary>
	/// Unlike the other message states this one leads home, since the raid cannot be played at all.
	/// </summary>
	void ST_WarningNotPlayable_Enter()
	{
		ResetFlg();

		SequenceManager.FinishTransition();
		VisibleAllUIForEffectCompose(false);

		ShowInfoWindow(
			Message.Get(Message.GameInfo.RaidBookScheduleOut),
			State.GotoHome
		);
	}

	/// <summary>
	/// Reopens the Map scene on the same raid, passing its id as the second parameter.
	/// </summary>
	void ST_Reload_Enter()
	{
		ResetFlg();

		var desc = new MapTransitionDesc();
		desc._sceneName = "Map";
		desc._mapType = MapType.Raid;
		desc._param2 = _curDiInfo.setting.raid_id;
		ChangeSequence(desc);
	}

	void ST_ConfirmNoEvent_Enter()
	{
		ResetFlg();

		SequenceManager.FinishTransition();
		VisibleAllUIForEffectCompose(false);

		ShowInfoWindow(Message.Get(Message.GameInfo.NoEvent), State.GotoBack);
	}

	/// <summary>
	/// Fallback when no raid can be shown; only the home button leads out.
	/// </summary>
	void ST_Empty_Enter()
	{
		ResetFlg();

		SetActiveImpl(false);
	}

	void ST_Empty()
	{
		if(MapCommonInterface.DidClickedGoHome()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}
		
	}

	/// <summary>
	/// 難易度ボタンを押した
	/// </summary>
	void OnClickDifficult(EventEnesetInfo eneset)
	{
		// HACK: クリックされた時はもうそれはありえない状態.
		if (_curDiInfo == null) {
			return;
		}

		_onClickDifficult = true;
		_selectedEneset	= eneset;


		// Hands the set, raid id and grow flag to the party selection subsequence through a static
		// call, so it is ready before PreBattle starts.
		var raidSetting = _curDiInfo.setting;
		var masterRaidID = raidSetting.raid_id;
		
		SeqSubMapSelectHelperAndParty.SetSelectedRaidEneset(
			_selectedEneset, masterRaidID, raidSetting.grow
		);
	}

	void OnClickDetail(EventEnesetInfo eneset)
	{
		_onClickDetail = true;
		_selectedEneset	= eneset;
	}

	public void OnClickBack()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickBack	= true;
	}

	public void OnClickInfo()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickInfo	= true;
	}

	/// <summary>
	/// Bound to the lock button by Reset.
	/// </summary>
	void OnClickConfirmUnlock()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickUnlock = true;
	}

	public void OnClickScreen()
	{
		_onClickScreen = true;
	}

	/// <summary>
	/// Unity calls this when the component is reset in the editor; it fills the serialized
	/// references by child names and binds the lock button's click.
	/// </summary>
	void Reset()
	{
		_difficultScrollView = GetComponentInChildren<RaidDifficultScrollView>();
		_raidDetail = GetComponent<RaidDetail>();

		_goBackRoot = WidgetUtil.FindChildGameObject(cachedGameObject, "btnExit");
			
		_goNullArr = new GameObject[6];
		_goNullArr[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "anchor_Right");
		_goNullArr[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "anchor_TopLeft");
		_goNullArr[2] = WidgetUtil.FindChildGameObject(cachedGameObject, "anchor_TopRight");
		_goNullArr[3] = WidgetUtil.FindChildGameObject(cachedGameObject, "PanelContinuosRaidBG");
		_goNullArr[4] = WidgetUtil.FindChildGameObject(cachedGameObject, "anchor_Left");
		_goNullArr[5] = WidgetUtil.FindChildGameObject(cachedGameObject, "anchor_Btm");
		
		_goScreenBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "ScreenBtn");
		_goContinuosRaidBG = WidgetUtil.FindChildGameObject(cachedGameObject, "Event_bg");

		_texCtr4SuccessiveBattles = WidgetUtil.FindChildByPath<TextureController>(cachedTransform,
			"anchor_Right/PanelTimeAnd/Texture_info");

		_lockIcon = GetComponentInChildren<RaidLockIcon>();

		var btn_Lock = WidgetUtil.FindChildGameObject(cachedGameObject, "Btn_Lock");
		RegisterEventTrigger.ClearAndSetClick(btn_Lock, new EventDelegate(OnClickConfirmUnlock));
	}
}
