/*
 * Runs the map's search screen as a state machine. CoInit loads the background bundle, builds a
 * DispSearchCache, picks a starting partner, preloads partner textures and voices, then sets up
 * the drag background, place icons and partner list before queuing the first state. UI callbacks
 * only set click flags and the chosen partner or place; the state handlers driven by UpdateOutside
 * read those flags and move between states, and each registered Enter handler calls ResetFlg
 * first. A successful EntryQuest stores pre-quest snapshots in DataManager.localMap and switches
 * to the "Event" sequence. On the way back in DramaResult mode, InitialEffect plays result effects
 * that compare those snapshots with current data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Overrides _type, Initialize, IsNeedEffect, InitialEffect and UpdateOutside from _BaseSeqSubMap;
/// every state handler runs from UpdateOutside, so nothing advances unless the owner calls it each
/// frame.
/// </summary>
public class SeqSearch : _BaseSeqSubMap
{
	/// <summary>
	/// Awake registers handlers for only some of these states; GotoDrama and GotoParty are set just
	/// before ChangeSequence, and GotoHome and GotoPast are end states that IsGotoHome and
	/// IsGotoPast report.
	/// </summary>
	private enum State
	{
		None = 0,

		FirstTips,
		SelectPartnerIN,
		SelectPartner,
		SelectPartnerOUT,
		LiveDetail,
		AutoScroll,
		Idle,
		IdleMainOrUnknownOrLimited,
		ConfirmLackOfAP,
		HttpEntryQuest,
		FortuneTelling,

		DebugEffectOpen,
		DebugEffectDramaResult,
		GotoDrama,
		GotoPast,
		GotoHome,
		GotoParty,
	}

	// ------------------------------------------------------------
	// constant

	public const string kResPath = "2D_WC/Prefab/Map/Search/Panel_Search";
	/// <summary>
	/// Fallback character ID used by FindInitialDispPartner when the saved last partner ID is 1 or
	/// less, or isn't among the player's characters.
	/// </summary>
	public const int kDefaultPartnerCharID = 3;

	// ------------------------------------------------------------
	// serialize members

	[SerializeField] private SearchPlaceIconContainer _placeIconContainer = null;
	/// <summary>
	/// Shared by ST_AutoScroll and CoEffectOpen: its value is copied into _dragBg each frame, and
	/// tweenFactor reaching 1 marks the end of a scroll.
	/// </summary>
	[SerializeField] private TweenPosition _twPosForAutoScroll = null;
	[SerializeField] private GameObject _goAnchorCenter = null;
	/// <summary>
	/// Toggled together by SetActiveImpl to hide this screen's own objects while the character info
	/// panel or fortune telling is showing; null entries are skipped.
	/// </summary>
	[SerializeField] private GameObject[] _goNullArr = null;

	// ------------------------------------------------------------
	// member

	private SearchBgBuilder _bgBuilder = null;
	private SearchDragBg _dragBg = null;
	private PanelCharaInfo _panelCharaInfo = null;
	/// <summary>
	/// Set to this object in CoInit and used as the parent of the character info panel, ability
	/// effects and item panels.
	/// </summary>
	private GameObject _goNull = null;
	/// <summary>
	/// Built once in CoInit from _bgBuilder; supplies partner entries, the place list per partner
	/// and the fixed places for Main, Unknown and KizunaLimited partners.
	/// </summary>
	private DispSearchCache _dispSearchCache = null;
	/// <summary>
	/// Click flags set by UI callbacks and read by the current state's update handler; ResetFlg
	/// clears them on every state entry, so a click made during an animation doesn't fire in the
	/// next state.
	/// </summary>
	private bool _onClickPartner = false;
	private bool _onHoldPartner = false;
	private bool _onClickDecidePartner = false;
	private bool _onClickKizunaLimited = false;
	private bool _onClickMain = false;
	private bool _onClickPlaceIcon = false;
	private bool _onClickGoSearch = false;
	private bool _onClickBack = false;
	private bool _onClickFortuneTelling = false;
	private int _substate = 0;
	/// <summary>
	/// Place that AutoScroll, IdleMainOrUnknownOrLimited, ConfirmLackOfAP and HttpEntryQuest act
	/// on; these dereference it, so it must be set before entering them. ShowUIForSelectPartner
	/// clears it.
	/// </summary>
	private DispSearchPlaceInfoWithQuest _selectedPlaceInfo = null;
	private StateMachine<SeqSearch.State> _statemachine = null;
	/// <summary>
	/// True only while CoEffectItemGet waits for its panel; the tutorial queries IsStartItemGet and
	/// IsEndItemGet read it.
	/// </summary>
	private bool _isItemGetEffect = false;
	/// <summary>
	/// Partner whose places the icons show. Click callbacks overwrite it at once, before the state
	/// handler acts on the click.
	/// </summary>
	private DispSearchSelectPartner _selectedPartner = null;
	/// <summary>
	/// Exists only between ST_FortuneTelling_Enter and ST_FortuneTelling_Exit.
	/// </summary>
	private SeqSubFortuneTelling _seqsubFortuneTelling = null;

	/// <summary>
	/// When true, the next Idle or IdleMainOrUnknownOrLimited entry rebuilds the icons for
	/// _selectedPartner, and the flag is then cleared. Set after a partner decision or a successful
	/// quest entry; CoEffect clears it so result effects keep the icons already built.
	/// </summary>
	private bool _needRefershPlaceIcons = true;

	// ------------------------------------------------------------
	// method

	public override _BaseSeqSubMap.Type _type
	{
		get
		{
			return _BaseSeqSubMap.Type.Search;
		}
	}

	/// <summary>
	/// Returns at once; the screen is ready only when CoInit calls callback.
	/// </summary>
	public override void Initialize(Action callback)
	{
		StartCoroutine(CoInit(callback));
	}

	private IEnumerator CoInit(Action callback)
	{
		Sound.BGM.Play("BGM_FIELD_02", 0f);

		MapCommonInterface.ProcEnter(MapCommonInterface.ProcState.Search);

		// CoConfirmNextStory may overwrite this area ID before moving to GotoPast.
		SeqMap._currentAreaID = 1;

		_goNull = this.cachedGameObject;

		//
		// ready for common interface 
		//
		SearchCommonInterface cmnInterface = SingletonMonoBehaviour<SearchCommonInterface>.Instance;
		// Hides the common search UI first; each state reveals the parts it needs.
		cmnInterface.SetActiveAll(false);

		//
		// ready for details
		//
		InitPlaceDetail();
		InitPartnerDetail();

		//
		// banner event bg (packed)
		//
		daMap mstMap = DataManager.map;
		daAreaInfo mstAreaInfo = mstMap.getArea(1);
		AssetBundleManager abMgr = AssetBundleManager.Instance;
		// The bundle is requested and the coroutine yields one frame at a time until the manager
		// reports every load finished; the builder is created only after that wait, and
		// DispSearchCache and the starting partner are derived from it afterwards.
		abMgr.LoadRequest(typeof (GameObject), "Bundle/Prefab", "search_bg_001");

		while (!abMgr.IsLoadFinish()) {
			yield return null;
		}

		_bgBuilder = WidgetUtil.Create<SearchBgBuilder>("2D_WC/Prefab/Map/Search/SearchBgBuilder");
		_bgBuilder.CreateBg();

		//
		// data base for searching
		//
		_dispSearchCache = new DispSearchCache(_bgBuilder);

		//
		// find initial LiveCahra
		//
		_selectedPartner = FindInitialDispPartner(DataManager.localMap._searchMode, _dispSearchCache);

		//
		// preload texture, sounds and other stuffs
		//
		{
			// Starts loading the stand texture and voice of every listed partner;
			// ST_SelectPartnerOUT_Enter plays the select voice only if it has finished loading.
			List<DispSearchSelectPartner> diInfoList = _dispSearchCache.GetDispPartnerInfoList();
			for (int i = 0; i < diInfoList.Count; ++i) {
				DispSearchSelectPartner diInfo = diInfoList[i];
				string sz = TextureManager.GetPartyCharaStandFileName(diInfo._cid);
				TextureManager.LoadPartyCharaStand(sz);
				Sound.Voice.LoadVoice(diInfo._cid);
			}

			// Main and KizunaLimited entries also use character 1's stand and voice, loaded once
			// if either entry exists.
			if (_dispSearchCache.DoExistPartner(DispSearchSelectPartner.Type.Main) ||
				_dispSearchCache.DoExistPartner(DispSearchSelectPartner.Type.KizunaLimited)) {
				string sz = TextureManager.GetPartyCharaStandFileName(1);
				TextureManager.LoadPartyCharaStand(sz);
				Sound.Voice.LoadVoice(1);
			}
		}

		// 
		//	load wait
		// order is special
		//
		while (!AssetBundleManager.Instance.IsLoadFinish()) {
			yield return null;
		}

		//
		// start builder
		//
		InitDragBG(_bgBuilder, _placeIconContainer, _dragBg);
		CreatePlaceIcons(_selectedPartner, _bgBuilder, _placeIconContainer);

		CreateSelectPartnerList(_dispSearchCache);

		// 
		// ready for bg
		//
		if (DataManager.localMap._searchMode == LocalDataMap.SearchMode.DramaResult) {
			SearchCommonInterface._selectPartnerCtr.ForceSelect(_selectedPartner); // イベント後はUIクラスとマネージャーでキャラクターの方を一致させないといけないのでイベントで設定されたキャラクターを選ぶ
			SearchPartnerDetail partnerDetail = SearchCommonInterface._partnerDetail;
			// Clears any up-effect left visible on the partner detail.
			if (partnerDetail != null) {
				partnerDetail.DismissUPEffect();
			}
		}

		// In DramaResult mode the state machine stays in None while InitialEffect runs, and the
		// result coroutines queue the next state themselves.
		State nextState = DecideInitialState(DataManager.localMap._searchMode);
		_statemachine.SetNextState(nextState);

		// Called only after the first state is queued, so the owner sees a machine with a state
		// pending.
		callback();
	}

	/// <summary>
	/// Priority: in DramaResult mode, the partner saved before the quest; then Main when a main
	/// quest exists in area 1; then KizunaLimited when present; then the saved last partner ID.
	/// Example: saved ID 1 becomes 3; saved ID 7 that no owned character has also becomes 3.
	/// </summary>
	private DispSearchSelectPartner FindInitialDispPartner(LocalDataMap.SearchMode mode, DispSearchCache diSearchCache)
	{
		if (mode == LocalDataMap.SearchMode.DramaResult) {
			DispSearchSelectPartner oldPartner = DataManager.localMap._searchPartner;
			DispSearchSelectPartner.Type type = oldPartner._type;
			int oldCid = oldPartner._cid;

			DispSearchSelectPartner diInfo = null;
			switch (type) {
				case DispSearchSelectPartner.Type.Main:
				case DispSearchSelectPartner.Type.Chara:
				case DispSearchSelectPartner.Type.KizunaLimited:
					diInfo = diSearchCache.GetDispPartnerInfo(type, oldCid);
					break;
				case DispSearchSelectPartner.Type.Unknown:
					// An Unknown partner is looked up as a Chara entry with the same ID; when
					// nothing matches, the priority checks below decide.
					diInfo = diSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.Chara, oldCid);
					break;
				default:
					break;
			}

			if (diInfo != null) {
				return diInfo;
			}
		}

		//
		// priority check
		//
		daQuest mstQuest = DataManager.quest;
		if (mstQuest.DoExistMainQuest() && mstQuest.GetMainQuestAreaID() == 1) {
			return diSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.Main);
		} else if (diSearchCache.DoExistPartner(DispSearchSelectPartner.Type.KizunaLimited)) {
			return diSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.KizunaLimited);
		}

		//
		// last played partner
		//
		int cid = MapLocalSave.GetInt(MapLocalSave.Key.LastPartnerCharID);
		if (cid <= 1) {
			cid = kDefaultPartnerCharID;
		}
		bool bExistChara = false;
		CharaInfo[] chara = DataManager.user.player.chara;
		if (chara != null) {
			// Null entries are skipped, and a null character array counts as not found.
			bExistChara = chara.Any(p => p != null && p.ID == cid);
		}
		if (!bExistChara) {
			cid = kDefaultPartnerCharID;
		}

		return diSearchCache.GetDispPartnerInfo(cid);
	}

	private void InitPlaceDetail()
	{
		SearchPlaceDetail detail = SearchCommonInterface._placeDetail;
		if (detail != null) {
			detail.cachedGameObject.SetActive(true);
			detail.Init();
		}
	}

	private void InitPartnerDetail()
	{
		SearchPartnerDetail detail = SearchCommonInterface._partnerDetail;
		if (detail != null) {
			detail.DismissUPEffect();
		}
	}

	/// <summary>
	/// The drag moves the 3D camera's transform between the builder's left and right limit
	/// transforms; the scroll criterion is a GUI world position turned into viewport coordinates by
	/// the GUI camera.
	/// </summary>
	private void InitDragBG(SearchBgBuilder bgBuilder, SearchPlaceIconContainer placeIconContainer, SearchDragBg dragBG)
	{
		Camera camera3d = bgBuilder.GetComponentInChildren<Camera>();

		//
		// drag bg
		//
		_BaseDragBg.InitDesc initDesc = new _BaseDragBg.InitDesc();
		initDesc._camera = camera3d;

		Vector3 scrollCriteriaWorldPos = SingletonMonoBehaviour<SearchCommonInterface>.Instance.GetDragScrollCriteriaPos();
		Camera cameraGUI = MapCommonInterface._cameraGUI;
		initDesc._scrollCriteria = cameraGUI.WorldToViewportPoint(scrollCriteriaWorldPos);

		initDesc._trDragTarget = camera3d.transform;
		// Any drag cancels the current selection: ignore zones are cleared, the place detail and
		// up-effect are dismissed and icon selection animations stop.
		initDesc._onDragStart = () =>
		{
			_dragBg.ClearIgnoreInfo();
			SearchCommonInterface._placeDetail.Dismiss();
			SearchCommonInterface._partnerDetail.DismissUPEffect();
			placeIconContainer.StopAnimSelectionAll();
		};
		initDesc._onDragEnd = null;

		// After the drag setup, the auto-scroll offset that ST_AutoScroll_Enter subtracts from a
		// place position is recomputed from both cameras.
		dragBG.Init(initDesc, bgBuilder._trCameraLimitLeft, bgBuilder._trCameraLimitRight);

		//
		// ready for drag bg
		//
		SingletonMonoBehaviour<SearchCommonInterface>.Instance.RefreshAutoScrollDstOffset(cameraGUI, camera3d);
	}

	/// <summary>
	/// Icons start in Simple mode with no selection animation, and ST_Idle_Enter later switches
	/// them to Detail; icon taps go to OnClickPlaceIcon.
	/// </summary>
	private void CreatePlaceIcons(DispSearchSelectPartner diPartner, SearchBgBuilder bgBuilder, SearchPlaceIconContainer placeIconContainer)
	{
		SearchPlaceIconContainer.InitDesc initDesc = new SearchPlaceIconContainer.InitDesc();
		initDesc._camera3D = bgBuilder.GetComponentInChildren<Camera>();
		initDesc._cameraGUI = MapCommonInterface._cameraGUI;
		initDesc._onClickElem = OnClickPlaceIcon;

		placeIconContainer.Init(initDesc);

		List<DispSearchPlaceInfoWithQuest> diInfoList = _dispSearchCache.GetDispPlaceInfoWithQuest(diPartner);
		placeIconContainer.Refresh(diInfoList);

		placeIconContainer.UpdatePosition();

		placeIconContainer.StopAnimSelectionAll();
		placeIconContainer.SetUIModeAll(SearchPlaceIcon.Mode.Simple);
	}

	/// <summary>
	/// Returns without building anything when the controller is missing.
	/// </summary>
	private void CreateSelectPartnerList(DispSearchCache diSearchCache)
	{
		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr == null) {
			return;
		}

		//
		//for back ground
		//
		UIButton btnDummyBack = WidgetUtil.Create<UIButton>("2D_WC/Prefab/Common/Button_Back", ctr.GetNullBack());
		// A back button is created under the controller's back node and routed to OnClickBack, the
		// same flag that the select and idle states read.
		GameObject goDummyBack = btnDummyBack.gameObject;
		UIEventTrigger evDummyBack = goDummyBack.GetComponent<UIEventTrigger>();
		if (evDummyBack != null) {
			evDummyBack.onClick.Add(new EventDelegate(OnClickBack));
		}

		SearchSelectPartnerController.InitDesc initDesc = new SearchSelectPartnerController.InitDesc();
		initDesc._onClickCallback = OnClickPartner;
		initDesc._onClickDecideCallback = OnClickDecidePartner;
		initDesc._onClickKizunaLimitedCallback = OnClickKizunaLimited;
		initDesc._onClickMainCallback = OnClickMain;
		initDesc._onHoldCallback = OnHoldPartner;
		initDesc._onClickFortuneTellingClbk = OnClickFortuneTelling;
		// The controller reports through these callbacks; they only set flags or _selectedPartner,
		// and ST_SelectPartner acts on them.
		ctr.Init(initDesc);

		// The controller receives the full partner list, the Main and KizunaLimited entries, the
		// limited icon, and whether fortune telling is open and playable.
		ctr.Refresh(
			diSearchCache.GetDispPartnerInfoList(),
			diSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.Main),
			diSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.KizunaLimited),
			diSearchCache.GetDispLimitedIcon(),
			diSearchCache._openFortuneTelling,
			SearchUtil.IsPlayableFortuneTelling());
	}

	/// <summary>
	/// Home, Past, MainMenu and Party start at FirstTips, and DramaResult keeps that default too;
	/// any other mode goes straight to SelectPartnerIN. FirstTips itself jumps to SelectPartnerIN
	/// once the guide flag is set.
	/// </summary>
	private State DecideInitialState(LocalDataMap.SearchMode mode)
	{
		State state = State.FirstTips;
		switch (mode) {
			case LocalDataMap.SearchMode.Home:
			case LocalDataMap.SearchMode.Past:
			case LocalDataMap.SearchMode.MainMenu:
			case LocalDataMap.SearchMode.Party:
				state = State.FirstTips;
				break;

			case LocalDataMap.SearchMode.DramaResult: {
					QuestProgressInfo qpi = DataManager.quest.lastPlayedQuest;
					if (qpi != null) {
						if (qpi._qd != null) {
							switch (qpi._qd.type) {
								case QuestType.LiveChara:
								case QuestType.Main:
								case QuestType.Limited:
									break;
								default:
									break;
							}
						}
					}
				}
				break;

			default:
				state = State.SelectPartnerIN;
				break;
		}

		return state;
	}

	public override bool IsNeedEffect()
	{
		return (DataManager.localMap._searchMode == LocalDataMap.SearchMode.DramaResult);
	}

	/// <summary>
	/// The saved partner is read before the mode switches to Home, so a later entry doesn't replay
	/// the result; CoEffect keeps running after this returns and calls callback at its end.
	/// </summary>
	public override void InitialEffect(Action callback)
	{
		DispSearchSelectPartner oldDiPartner = DataManager.localMap._searchPartner;
		StartCoroutine(CoEffect(callback, oldDiPartner, _dispSearchCache));

		DataManager.localMap.SetSearchMode(LocalDataMap.SearchMode.Home);
	}

	/// <summary>
	/// Runs the result coroutine matching the saved partner's type and waits for it, then re-reads
	/// _selectedPartner from the cache, falling back to Home-mode priorities when the old entry is
	/// gone.
	/// </summary>
	private IEnumerator CoEffect(Action callback, DispSearchSelectPartner oldDiPartner, DispSearchCache diSearchCache)
	{
		// Icons keep their current list during the effects; CoEffectOpen hides and shows a single
		// icon itself.
		_needRefershPlaceIcons = false;
		SearchCommonInterface.SetActivePanelTitle(false);
		if (_placeIconContainer != null) {
			_placeIconContainer.SetUIModeAll(SearchPlaceIcon.Mode.Simple);
		}

		DispSearchSelectPartner.Type type = oldDiPartner._type;

		// main
		if (type == DispSearchSelectPartner.Type.Main) {
			yield return StartCoroutine(CoEffectQuestResultMain());
		}
		// partner
		else if (type == DispSearchSelectPartner.Type.Chara) {
			yield return StartCoroutine(CoEffectQuestResultLiveChara(oldDiPartner._cid));
		}
		// unknown
		else if (type == DispSearchSelectPartner.Type.Unknown) {
			yield return StartCoroutine(CoEffectQuestResultUnknownChara());
		}
		// limited
		else if (type == DispSearchSelectPartner.Type.KizunaLimited) {
			yield return StartCoroutine(CoEffectQuestResultLimited());
		}

		SearchCommonInterface.SetActivePanelTitle(true);

		// パートナー情報更新
		_selectedPartner = diSearchCache.GetDispPartnerInfo(oldDiPartner._type, oldDiPartner._cid);
		// A null lookup means the pre-quest partner no longer has an entry of the same type and
		// ID.
		if (_selectedPartner == null) {
			_selectedPartner = FindInitialDispPartner(LocalDataMap.SearchMode.Home, diSearchCache);
		}

		callback();
	}

	/// <summary>
	/// IsGotoHome and IsGotoPast report whether the machine has reached those end states.
	/// </summary>
	public bool IsGotoHome()
	{
		return _statemachine.CurrentState == State.GotoHome;
	}

	public bool IsGotoPast()
	{
		return _statemachine.CurrentState == State.GotoPast;
	}

	/// <summary>
	/// The next state is applied only when the dialog closes, whatever it returns.
	/// </summary>
	private void ShowInfoWindow(string msg, State nextState)
	{
		InfoWindow.Show(
			(ret) =>
			{
				_statemachine.SetNextState(nextState);
			},
			PanelCommonDialog.TitleType.None, null, msg, "OK", null,
			true, true, PanelCommonDialog.WindowType.Type04
			);
	}

	private void SetActiveImpl(bool b)
	{
		if (_goNullArr == null) {
			return;
		}

		foreach (GameObject go in _goNullArr) {
			if (go == null) {
				continue;
			}
			go.SetActive(b);
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; it looks up
	/// btnGoSearch by name and appends OnClickGoSearch to its click list.
	/// </summary>
	private void Reset()
	{
		GameObject go = GameObject.Find("btnGoSearch");
		UIEventTrigger ev = go.GetComponent<UIEventTrigger>();
		ev.onClick.Add(new EventDelegate(OnClickGoSearch));
	}

	/// <summary>
	/// The state machine is built here, before Initialize can queue a state.
	/// </summary>
	private void Awake()
	{
		_dragBg = GetComponent<SearchDragBg>();
		//
		//		ready statemachine
		//
		_statemachine = new StateMachine<State>(State.None, "SeqSearch");

		_statemachine.Add(State.FirstTips, ST_FirstTips_Enter);
		_statemachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, ST_Idle_Exit);
		_statemachine.Add(State.AutoScroll, ST_AutoScroll_Enter, ST_AutoScroll);
		_statemachine.Add(State.IdleMainOrUnknownOrLimited, ST_IdleMain_Enter, ST_IdleMain, ST_IdleMain_Exit);
		_statemachine.Add(State.ConfirmLackOfAP, ST_ConfirmLackOfAP_Enter);
		_statemachine.Add(State.HttpEntryQuest, ST_HttpEntryQuest_Enter);
		_statemachine.Add(State.SelectPartnerIN, ST_SelectPartnerIN_Enter, ST_SelectPartnerIN);
		_statemachine.Add(State.SelectPartner, ST_SelectPartner_Enter, ST_SelectPartner);
		_statemachine.Add(State.SelectPartnerOUT, ST_SelectPartnerOUT_Enter, ST_SelectPartnerOUT, ST_SelectPartnerOUT_Exit);
		_statemachine.Add(State.LiveDetail, ST_LiveDetail_Enter, ST_LiveDetail, ST_LiveDetail_Exit);
		_statemachine.Add(State.FortuneTelling, ST_FortuneTelling_Enter, ST_FortuneTelling, ST_FortuneTelling_Exit);
		_statemachine.Add(State.GotoPast, ST_GotoPast_Enter);
		// GotoHome has no handlers, so the machine rests there while IsGotoHome reports it.
		_statemachine.Add(State.GotoHome, null);
	}

	/// <summary>
	/// _bgBuilder is created without a parent, so its object is destroyed here explicitly.
	/// </summary>
	private void OnDestroy()
	{
		if (_bgBuilder != null) {
			Destroy(_bgBuilder.cachedGameObject);
			_bgBuilder = null;
		}
	}

	public override void UpdateOutside()
	{
		_statemachine.Update();
	}

	/// <summary>
	/// Called at the start of every Enter handler; besides the flags it zeroes _substate.
	/// </summary>
	private void ResetFlg()
	{
		_onClickDecidePartner = false;
		_onClickKizunaLimited = false;
		_onClickMain = false;
		_onClickPartner = false;
		_onHoldPartner = false;
		_onClickPlaceIcon = false;
		_onClickGoSearch = false;
		_onClickBack = false;
		_onClickFortuneTelling = false;
		_substate = 0;
	}

	private bool IsNeedFirstTipsBonds()
	{
		return !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_SEARCHBONDS_GUIDE);
	}

	/// <summary>
	/// When the guide has already been read, moves on at once without starting the coroutine.
	/// </summary>
	private void ST_FirstTips_Enter()
	{
		ResetFlg();

		if (!IsNeedFirstTipsBonds()) {
			_statemachine.SetNextStateImmediate(State.SelectPartnerIN);
			return;
		}

		StartCoroutine(CoFirstTips());
	}

	/// <summary>
	/// Rechecks the flag and always ends by queuing SelectPartnerIN.
	/// </summary>
	private IEnumerator CoFirstTips()
	{
		if (IsNeedFirstTipsBonds()) {
			yield return StartCoroutine(CoFirstTipsImpl(eFirstDescID.SEARCHBONDS_GUIDE));
		}

		_statemachine.SetNextState(State.SelectPartnerIN);
	}

	/// <summary>
	/// Wraps the guide's callback into a wait: the coroutine yields each frame until the callback
	/// sets bDone.
	/// </summary>
	private IEnumerator CoFirstTipsImpl(eFirstDescID e)
	{
		bool bDone = false;
		FirstDesc.ShowFirstDesc(() =>
		{
			// Unity's destroyed-object check: if the screen was destroyed while the guide was
			// open, bDone stays false, and the coroutine stopped with the object never resumes.
			if (this == null) {
				return;
			}
			bDone = true;
		},
			e);

		while (!bDone) {
			yield return null;
		}
	}

	/// <summary>
	/// Idle is the free-browse state for ordinary partners: UI, back button and partner detail are
	/// shown, drag is enabled and icons switch to Detail mode.
	/// </summary>
	private void ST_Idle_Enter()
	{
		ResetFlg();

		MapCommonInterface.VisibleUI(true, true, false);
		WidgetUtil.SafeSetActive(SearchCommonInterface._goBack, true);
		WidgetUtil.SafeSetActive(SearchCommonInterface._partnerDetail, true);
		if (SearchCommonInterface._partnerDetail != null) {
			SearchCommonInterface._partnerDetail.TwPlayForIdle();
			SearchCommonInterface._partnerDetail.EnableBtnChara(true);
		}

		_dragBg.EnableDrag(true);
		SearchPlaceDetail placeDetail = SearchCommonInterface._placeDetail;
		// An 80-unit circle around the place detail's Go button, in the GUI camera's local space,
		// is registered as a zone the drag handler ignores.
		if (placeDetail && placeDetail.IsBtnActive()) {
			Vector3 btnGoWorldPos = placeDetail.GetBtnGoWorldPos();
			Vector3 v3WorldPos = MapCommonInterface._cameraGUI.transform.InverseTransformPoint(btnGoWorldPos);
			DragBgIgnoreInfoCircle info = new DragBgIgnoreInfoCircle(v3WorldPos, 80.0f);
			_dragBg.AddIgnoreInfo(info);
		}

		if (_needRefershPlaceIcons) {
			List<DispSearchPlaceInfoWithQuest> diInfoList = _dispSearchCache.GetDispPlaceInfoWithQuest(_selectedPartner);
			_placeIconContainer.Refresh(diInfoList);
		}
		_needRefershPlaceIcons = false;

		if (_placeIconContainer != null) {
			_placeIconContainer.SetUIModeAll(SearchPlaceIcon.Mode.Detail);
		}
	}

	/// <summary>
	/// Undoes ST_Idle_Enter: drag off, ignore zones cleared, map UI and back button hidden.
	/// </summary>
	private void ST_Idle_Exit()
	{
		_dragBg.EnableDrag(false);
		_dragBg.ClearIgnoreInfo();

		MapCommonInterface.VisibleUI(false, false, false);
		WidgetUtil.SafeSetActive(SearchCommonInterface._goBack, false);
		if (SearchCommonInterface._partnerDetail != null) {
			SearchCommonInterface._partnerDetail.EnableBtnChara(false);
		}
	}

	/// <summary>
	/// Drag and icon positions update every frame before input is checked. Order: home button, then
	/// back (UI or Android) returns to partner select, then an icon tap scrolls to that place, then
	/// Go with a place chosen enters the quest.
	/// </summary>
	private void ST_Idle()
	{
		_dragBg.UpdateOutside();
		_placeIconContainer.UpdatePosition();

		if (MapCommonInterface.DidClickedGoHome()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}

		// In Idle, back returns to partner selection rather than leaving the screen.
		if (_onClickBack || SequenceManager.IsAndroidBack()) {
			_statemachine.SetNextStateImmediate(State.SelectPartnerIN);
			return;
		}

		if (_onClickPlaceIcon) {
			_statemachine.SetNextStateImmediate(State.AutoScroll);
			return;
		}

		if (_selectedPlaceInfo != null && _onClickGoSearch) {
			_statemachine.SetNextStateImmediate(State.HttpEntryQuest);
			return;
		}
	}

	/// <summary>
	/// Variant for Main, Unknown and KizunaLimited partners: no drag and a single focused place, so
	/// _selectedPlaceInfo must be set on entry, as ST_SelectPartnerOUT and CoEffectQuestResultMain
	/// do before the scroll.
	/// </summary>
	private void ST_IdleMain_Enter()
	{
		ResetFlg();

		MapCommonInterface.VisibleUI(true, true, false);
		WidgetUtil.SafeSetActive(SearchCommonInterface._goBack, true);
		WidgetUtil.SafeSetActive(SearchCommonInterface._partnerDetail, true);
		if (SearchCommonInterface._partnerDetail != null) {
			SearchCommonInterface._partnerDetail.TwPlayForIdle();
			SearchCommonInterface._partnerDetail.EnableBtnChara(true);
		}

		if (_needRefershPlaceIcons) {
			List<DispSearchPlaceInfoWithQuest> diInfoList = _dispSearchCache.GetDispPlaceInfoWithQuest(_selectedPartner);
			_placeIconContainer.Refresh(diInfoList);
			_placeIconContainer.UpdatePosition();
		}
		_needRefershPlaceIcons = false;

		if (_placeIconContainer != null) {
			// Focuses only the selected place, using its _placeID.
			_placeIconContainer.SetUIModeSingleForcus(_selectedPlaceInfo._placeID);
		}
	}

	private void ST_IdleMain_Exit()
	{
		MapCommonInterface.VisibleUI(false, false, false);
		WidgetUtil.SafeSetActive(SearchCommonInterface._goBack, false);
		if (SearchCommonInterface._partnerDetail != null) {
			SearchCommonInterface._partnerDetail.EnableBtnChara(false);
		}
	}

	/// <summary>
	/// The place is fixed in this state, so Go enters the quest without checking
	/// _selectedPlaceInfo.
	/// </summary>
	private void ST_IdleMain()
	{
		if (MapCommonInterface.DidClickedGoHome()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}

		if (_onClickBack || SequenceManager.IsAndroidBack()) {
			_statemachine.SetNextStateImmediate(State.SelectPartnerIN);
			return;
		}

		if (_onClickGoSearch) {
			_statemachine.SetNextStateImmediate(State.HttpEntryQuest);
			return;
		}
	}

	/// <summary>
	/// Touch stays disabled until the scroll ends. The place detail and the partner's up-effect for
	/// the quest's three parameters are brought in while the camera moves.
	/// </summary>
	private void ST_AutoScroll_Enter()
	{
		ResetFlg();

		MapCommonInterface.DisableTouch();

		Transform trDragTarget = _dragBg.GetDragTarget();
		Vector3 src = trDragTarget.position;
		// Target is the place's world position minus the auto-scroll offset, keeping the camera's
		// z. Example: place (10, 2, 5), offset (3, 0, 0), camera z -20 gives (7, 2, -20).
		Vector3 dst = _selectedPlaceInfo._wpos - SingletonMonoBehaviour<SearchCommonInterface>.Instance.GetAutoScrollDstOffset();
		dst.z = src.z;

		_twPosForAutoScroll.from = src;
		_twPosForAutoScroll.to = dst;
		_twPosForAutoScroll.tweenFactor = 0f;
		_twPosForAutoScroll.PlayForward();

		SearchPlaceDetail placeDetail = SearchCommonInterface._placeDetail;
		if (placeDetail != null) {
			placeDetail.cachedGameObject.SetActive(true);
			placeDetail.Refresh(_selectedPlaceInfo);
			placeDetail.Bringin();
		}

		SearchPartnerDetail partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			QuestDigest qd = _selectedPlaceInfo._qd;
			partnerDetail.BringinUPEffect(qd.attacker_param, qd.rider_param, qd.shooter_param);
		}
	}

	/// <summary>
	/// Each frame the drag target follows the tween value and icons follow the camera.
	/// </summary>
	private void ST_AutoScroll()
	{
		_dragBg.SetPosition(_twPosForAutoScroll.value);

		_placeIconContainer.UpdatePosition();

		// At the end touch returns and the place icon plays its selection animation; the next
		// state follows the controller's current selection: IdleMainOrUnknownOrLimited for Main,
		// Unknown and KizunaLimited, Idle for other types or when nothing is selected.
		if (_twPosForAutoScroll.tweenFactor >= 1f) {
			MapCommonInterface.EnableTouch();

			int placeID = _selectedPlaceInfo._placeID;
			_placeIconContainer.PlayAnimSelection(placeID);

			State nextState = State.Idle;
			DispSearchSelectPartner selectedPartnerInfo = SearchCommonInterface._selectPartnerCtr.GetSelectedPartnerInfo();
			if (selectedPartnerInfo != null) {
				switch (selectedPartnerInfo._type) {
					case DispSearchSelectPartner.Type.Main:
					case DispSearchSelectPartner.Type.Unknown:
					case DispSearchSelectPartner.Type.KizunaLimited:
						nextState = State.IdleMainOrUnknownOrLimited;
						break;
					default:
						nextState = State.Idle;
						break;
				}
			}
			_statemachine.SetNextStateImmediate(nextState);
			return;
		}
	}

	private void ST_ConfirmLackOfAP_Enter()
	{
		ResetFlg();

		// After the dialog, main-type places return to the single-place idle and other places to
		// Idle.
		State nextState = (_selectedPlaceInfo.IsMainType()) ? State.IdleMainOrUnknownOrLimited : State.Idle;
		ShowInfoWindow("残り回数が不足しているため、この施設へ行くことができません", nextState);
	}

	/// <summary>
	/// The quest ID comes from the selected place; OnEndEntryQuest receives the result.
	/// </summary>
	private void ST_HttpEntryQuest_Enter()
	{
		ResetFlg();

		QuestDigest qd = _selectedPlaceInfo._qd;
		DataManager.accessor.EntryQuest(OnEndEntryQuest, qd.quest_id, 0, 0, 0);
	}

	/// <summary>
	/// On success, flags icons for refresh and either returns to Idle when no drama data exists, or
	/// hands the drama to SeqEvent, switches to DramaResult mode, saves pre-quest snapshots and
	/// moves to the Event sequence. On failure an error dialog leads to GotoHome.
	/// </summary>
	private void OnEndEntryQuest(DP_RESULT result, string msg)
	{
		// Unity's destroyed-object check, since the response may arrive after this screen has
		// gone.
		if (this == null) {
			return;
		}

		if (result == DP_RESULT.OK) {
			_needRefershPlaceIcons = true;

			daDrama mstDrama = DataManager.drama;
			if (mstDrama == null) {
				_statemachine.SetNextState(State.Idle);
			} else {
				_statemachine.SetNextStateImmediate(State.GotoDrama);
				SeqEvent.SetDramaInfo(mstDrama.dramaID, mstDrama.chapter, mstDrama);

				//
				// for Result
				//
				LocalDataMap localMap = DataManager.localMap;
				localMap.SetSearchMode(LocalDataMap.SearchMode.DramaResult);

				// Unknown partners store only the partner. Others store deep copies of the
				// partner's and character 1's CharaInfo, the open flag of each area-1 place in
				// place_id order, and ECubeGiven; the result coroutines compare these against
				// current data, and DoNeedEffectOpen matches the flags by index.
				DispSearchSelectPartner oldPartner = _selectedPartner;
				if (oldPartner._type == DispSearchSelectPartner.Type.Unknown) {
					localMap.SetSearchOldInfoUnknown(oldPartner);
				} else {
					PlayerInfo pi = DataManager.user.player;
					CharaInfo oldCharaInfo = _selectedPartner._liveCharaInfo;
					CharaInfo oldPlayerInfo = pi.GetCharaInfoByID(1);
					daMap mstMap = DataManager.map;
					PlaceCurrent placeCurrent = mstMap.FindPlaceCurrent(1);
					int[] placeIDArr = placeCurrent.place_id;
					bool[] placeStateArr = new bool[placeIDArr.Length];
					for (int i = 0; i < placeIDArr.Length; ++i) {
						int placeID = placeIDArr[i];
						placeStateArr[i] = SearchUtil.IsPlaceOpen(placeID);
					}
					int oldECube = DataManager.user.player.ECubeGiven;

					localMap.SetSearchOldInfo(oldCharaInfo.DeepCopy(), oldPlayerInfo.DeepCopy(), placeStateArr, oldECube, oldPartner);
				}

				// GotoDrama was set just before, so no idle state handles input during the fade.
				ChangeSequence("Event", TransitionType.FadeWait);
			}
		} else {
			// Quest-not-arrival and stamina errors map to their own messages; any other failure
			// shows the Unknown error.
			Message.Error errType = Message.Error.Unknown;
			if (result == DP_RESULT.ERR_QUEST_NOT_ARRIVAL) {
				errType = Message.Error.QuestFinished;
			} else if (result == DP_RESULT.ERR_USER_NOT_ENOUGH_STAMINA) {
				errType = Message.Error.SearchLackofTicket;
			}

			SystemWindow.SetErrorWindow(
				(res) =>
				{
					_statemachine.SetNextState(State.GotoHome);
				},
				Message.Get(errType)
				);
		}
	}

	/// <summary>
	/// Puts the screen into partner selection: place detail dismissed, _selectedPlaceInfo cleared,
	/// controller showing _selectedPartner and icons in Simple mode. Touch is disabled until
	/// ST_SelectPartner_Enter.
	/// </summary>
	private void ST_SelectPartnerIN_Enter()
	{
		ResetFlg();

		ShowUIForSelectPartner();

		MapCommonInterface.DisableTouch();

		SearchPartnerDetail partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			partnerDetail.TwPlayForSelectPartner();
		}

		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null) {
			ctr.Bringin();
		}
	}

	/// <summary>
	/// Moves on once the controller's slide-in animation finishes.
	/// </summary>
	private void ST_SelectPartnerIN()
	{
		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null && ctr.IsDoneSlideAnim()) {
			_statemachine.SetNextStateImmediate(State.SelectPartner);
			return;
		}
	}

	private void ShowUIForSelectPartner()
	{
		if (SearchCommonInterface._placeDetail != null) {
			SearchCommonInterface._placeDetail.Dismiss();
		}
		SearchCommonInterface.SetActivePanelTitle(false);
		_selectedPlaceInfo = null;

		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null) {
			ctr.cachedGameObject.SetActive(true);
			ctr.ForceSelect(_selectedPartner);
		}

		SearchPartnerDetail partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			partnerDetail.cachedGameObject.SetActive(true);
			partnerDetail.DismissUPEffect();
			partnerDetail.EnableBtnChara(true);
		}

		if (_placeIconContainer != null) {
			_placeIconContainer.StopAnimSelectionAll();
			_placeIconContainer.SetUIModeAll(SearchPlaceIcon.Mode.Simple);
		}

		MapCommonInterface.VisibleUI(false, false, false);
	}

	/// <summary>
	/// Touch returns here, after the slide-in, and the main-quest loop animation starts on the
	/// controller.
	/// </summary>
	private void ST_SelectPartner_Enter()
	{
		ResetFlg();

		MapCommonInterface.EnableTouch();

		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null) {
			ctr.PlayMainQuestAnimLoop();
		}
	}

	/// <summary>
	/// Back here leaves the screen (GotoHome), whereas back in the idle states returns here.
	/// </summary>
	private void ST_SelectPartner()
	{
		if (_onClickBack || SequenceManager.IsAndroidBack()) {
			_statemachine.SetNextStateImmediate(State.GotoHome);
			return;
		}

		if (_onClickDecidePartner) {
			_statemachine.SetNextStateImmediate(State.SelectPartnerOUT);
			return;
		}

		// The Main and KizunaLimited callbacks already set _selectedPartner, so ForceSelect syncs
		// the controller before the slide-out reads its selection.
		if (_onClickMain || _onClickKizunaLimited) {
			SearchCommonInterface._selectPartnerCtr.ForceSelect(_selectedPartner);
			_statemachine.SetNextStateImmediate(State.SelectPartnerOUT);
			return;
		}

		if (_onClickFortuneTelling) {
			_statemachine.SetNextStateImmediate(State.FortuneTelling);
			return;
		}

		// A hold opens the character detail for the held partner.
		if (_onHoldPartner) {
			SearchCommonInterface._selectPartnerCtr.ForceSelect(_selectedPartner);
			_statemachine.SetNextStateImmediate(State.LiveDetail);
			return;
		}

		// A plain tap only syncs the controller and stays here; the flag is cleared by hand
		// because ResetFlg runs only on state entry.
		if (_onClickPartner) {
			_onClickPartner = false;
			SearchCommonInterface._selectPartnerCtr.ForceSelect(_selectedPartner);
			return;
		}
	}

	/// <summary>
	/// Starts the slide-out with touch disabled; the partner detail switches to its idle tween.
	/// </summary>
	private void ST_SelectPartnerOUT_Enter()
	{
		ResetFlg();

		MapCommonInterface.DisableTouch();

		SearchPartnerDetail partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			partnerDetail.TwPlayForIdle();
		}

		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null) {
			ctr.Dismiss();
		}

		// セリフ再生 select
		DispSearchSelectPartner diInfo = ctr.GetSelectedPartnerInfo();
		if (diInfo != null) {
			int cid = diInfo._cid;
			// The select voice plays only if that character's voice has finished loading, after
			// stopping any voice already playing.
			if (Sound.Voice.IsFinishLoadVoice(cid)) {
				string goToExplorationVoiceID = SearchUtil.GetSelectVoiceStr(cid);

				Sound.Voice.StopAll();
				Sound.Voice.PlayVoice(cid, goToExplorationVoiceID);
			}
		}
	}

	/// <summary>
	/// Touch returns, the controller is hidden and the title shown again.
	/// </summary>
	private void ST_SelectPartnerOUT_Exit()
	{
		MapCommonInterface.EnableTouch();
		WidgetUtil.SafeSetActive(SearchCommonInterface._selectPartnerCtr, false);

		SearchCommonInterface.SetActivePanelTitle(true);

		if (SearchCommonInterface._partnerDetail != null) {
			SearchCommonInterface._partnerDetail.EnableBtnChara(false);
		}
	}

	/// <summary>
	/// After the slide-out, commits the controller's selection: its ID is saved as the last partner
	/// and icons are flagged for refresh.
	/// </summary>
	private void ST_SelectPartnerOUT()
	{
		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null && ctr.IsDoneSlideAnim()) {
			//
			//decide
			//
			DispSearchSelectPartner diInfo = ctr.GetSelectedPartnerInfo();

			int selectedCharID = diInfo._cid;

			_needRefershPlaceIcons = true;
			_selectedPartner = diInfo;

			MapLocalSave.SetInt(MapLocalSave.Key.LastPartnerCharID, selectedCharID);
			// Main, Unknown and KizunaLimited partners have a fixed place looked up in the cache
			// (Unknown by character ID), and the camera scrolls to it.
			if (diInfo._type == DispSearchSelectPartner.Type.Main) {
				_selectedPlaceInfo = _dispSearchCache.FindDispMainInfo();
				_statemachine.SetNextStateImmediate(State.AutoScroll);
			} else if (diInfo._type == DispSearchSelectPartner.Type.Unknown) {
				_selectedPlaceInfo = _dispSearchCache.FindDispMeetInfo(selectedCharID);
				_statemachine.SetNextStateImmediate(State.AutoScroll);
			} else if (diInfo._type == DispSearchSelectPartner.Type.KizunaLimited) {
				_selectedPlaceInfo = _dispSearchCache.FindDispKizunaLimitedInfo();
				_statemachine.SetNextStateImmediate(State.AutoScroll);
			} else {
				// Ordinary partners have no preset place and start in free-browse Idle.
				_selectedPlaceInfo = null;
				_statemachine.SetNextStateImmediate(State.Idle);
			}

			return;
		}
	}

	/// <summary>
	/// The character info panel is created once and reused; its exit button sets _onClickBack,
	/// which ST_LiveDetail reads.
	/// </summary>
	private void ST_LiveDetail_Enter()
	{
		ResetFlg();

		if (_panelCharaInfo == null) {
			PanelCharaInfo.InitDesc initDesc = new PanelCharaInfo.InitDesc();
			initDesc._cam2d = MapCommonInterface._cameraGUI;
			initDesc._btnEnable = false;
			initDesc._partyMgr = new PartyManager();
			initDesc._onClickExitCB = () =>
			{
				Sound.SE.PlaySE("SE_CANCEL");
				_onClickBack = true;
			};
			initDesc._reqPlayDramaCB = null;

			_panelCharaInfo = WidgetUtil.Create<PanelCharaInfo>("2D_WC/Prefab/Party/Panel_CharaInfo", _goNull);
			_panelCharaInfo.Initialize(initDesc);
		}

		// Hides this screen's objects and background and shows the LiveDetail map background;
		// ST_LiveDetail_Exit undoes this in reverse order.
		SetActiveImpl(false);
		_bgBuilder.SetActiveImpl(false);
		MapCommonInterface.ShowBG(MapBgController.Mode.LiveDetail);
		_panelCharaInfo.gameObject.SetActive(true);
		_panelCharaInfo.SetInfo(_selectedPartner._cid);
	}

	private void ST_LiveDetail_Exit()
	{
		_panelCharaInfo.gameObject.SetActive(false);
		MapCommonInterface.HideBG();
		_bgBuilder.SetActiveImpl(true);
		SetActiveImpl(true);
	}

	private void ST_LiveDetail()
	{
		// The Android back flag is cleared here before returning to partner selection.
		if (SequenceManager.IsAndroidBack()) {
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.SelectPartnerIN);
			return;
		}

		if (_onClickBack) {
			_statemachine.SetNextStateImmediate(State.SelectPartnerIN);
			return;
		}
	}

	/// <summary>
	/// Only sets the past mode; the machine stays in GotoPast with no update handler.
	/// </summary>
	private void ST_GotoPast_Enter()
	{
		ResetFlg();
		DataManager.localMap.SetPastMode(LocalDataMap.PastMode.Search);
	}

	/// <summary>
	/// A new sub-sequence is created on each entry and deleted on exit.
	/// </summary>
	private void ST_FortuneTelling_Enter()
	{
		ResetFlg();

		_seqsubFortuneTelling = new SeqSubFortuneTelling();
		SeqSubFortuneTelling.InitDesc initDesc = new SeqSubFortuneTelling.InitDesc();
		initDesc._goNull = cachedGameObject;
		initDesc._doneClbk = null;
		initDesc._visibleClbk = OnVisibleForFortuneTelling;
		initDesc._refreshBtnClbk = OnRefreshFortuneBtn;
		// Fortune telling counts as open when the player owns a character with ID 11.
		initDesc._open = DataManager.user.player.chara.Any(p => p.ID == 11);
		_seqsubFortuneTelling.Play(initDesc);
	}

	/// <summary>
	/// Toggles this screen's objects, its background and the map UI together.
	/// </summary>
	private void OnVisibleForFortuneTelling(bool b)
	{
		SetActiveImpl(b);
		_bgBuilder.SetActiveImpl(b);

		MapCommonInterface.VisibleUI(b, b, false);
	}

	/// <summary>
	/// Refreshes the controller's fortune button with the cache's open flag and whether it is
	/// playable.
	/// </summary>
	private void OnRefreshFortuneBtn()
	{
		SearchSelectPartnerController ctr = SearchCommonInterface._selectPartnerCtr;
		if (ctr != null) {
			ctr.RefreshFortuneBtn(_dispSearchCache._openFortuneTelling, SearchUtil.IsPlayableFortuneTelling());
		}
	}

	private void ST_FortuneTelling_Exit()
	{
		_seqsubFortuneTelling.Delete();
		_seqsubFortuneTelling = null;
	}

	/// <summary>
	/// Returns straight to SelectPartner, since the controller is still shown.
	/// </summary>
	private void ST_FortuneTelling()
	{
		_seqsubFortuneTelling.UpdateOutside();
		if (_seqsubFortuneTelling.IsDone()) {
			_statemachine.SetNextStateImmediate(State.SelectPartner);
		}
	}

	// ------------------------------------------------------------
	// on click

	private void OnClickPlaceIcon(DispSearchPlaceInfoWithQuest info)
	{
		// The place is stored at once; ST_Idle turns the flag into AutoScroll on its next update.
		_onClickPlaceIcon = true;
		_selectedPlaceInfo = info;

		TutorialManager.MapTapGUI();
	}

	/// <summary>
	/// Public, so other objects can route a back click here.
	/// </summary>
	public void OnClickBack()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickBack = true;
	}

	private void OnClickDecidePartner()
	{
		_onClickDecidePartner = true;
	}

	public void OnClickGoSearch()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickGoSearch = true;
	}

	/// <summary>
	/// The Main and KizunaLimited buttons replace _selectedPartner with the cache's entry of that
	/// type.
	/// </summary>
	private void OnClickKizunaLimited()
	{
		_onClickKizunaLimited = true;
		_selectedPartner = _dispSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.KizunaLimited);
	}

	private void OnClickMain()
	{
		_onClickMain = true;
		_selectedPartner = _dispSearchCache.GetDispPartnerInfo(DispSearchSelectPartner.Type.Main);
	}

	/// <summary>
	/// Tap and hold both store the partner immediately; ST_SelectPartner decides what happens next.
	/// </summary>
	private void OnClickPartner(DispSearchSelectPartner diInfo)
	{
		_onClickPartner = true;
		_selectedPartner = diInfo;
	}

	private void OnHoldPartner(DispSearchSelectPartner diInfo)
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onHoldPartner = true;
		_selectedPartner = diInfo;
	}

	private void OnClickFortuneTelling()
	{
		_onClickFortuneTelling = true;
	}

	// ------------------------------------------------------------
	// tutorial

	public bool IsReady()
	{
		// True only in Idle; the single-place idle state doesn't count as ready.
		return (_statemachine.CurrentState == State.Idle);
	}

	public bool IsReadyConfirm()
	{
		return false;
	}

	public bool IsStartItemGet()
	{
		return _isItemGetEffect;
	}

	/// <summary>
	/// Plain negation of IsStartItemGet, so it is also true before any item effect has started.
	/// </summary>
	public bool IsEndItemGet()
	{
		return !IsStartItemGet();
	}

	/// <summary>
	/// Returns null when no icon container is assigned.
	/// </summary>
	public GameObject GetSearchElem(DispSearchPlaceInfoWithQuest.Type findType, bool isQuest)
	{
		if (_placeIconContainer != null) {
			return _placeIconContainer.GetElem(findType, isQuest);
		}

		return null;
	}

	public GameObject GetSearchConfirmOK()
	{
		return null;
	}

	/// <summary>
	/// Returns the common back button only when the SearchCommonInterface singleton exists.
	/// </summary>
	public GameObject GetSearchStopBtn()
	{
		SearchCommonInterface tmp = SingletonMonoBehaviour<SearchCommonInterface>.Instance;
		if (tmp != null) {
			return SearchCommonInterface._goBack;
		}
		return null;
	}

	// ------------------------------------------------------------
	// effect

	private void ST_EffectQuestResult_Enter()
	{
		ResetFlg();

		_needRefershPlaceIcons = false;
		SearchCommonInterface.SetActivePanelTitle(false);
		if (_placeIconContainer != null) {
			_placeIconContainer.SetUIModeAll(SearchPlaceIcon.Mode.Simple);
		}

		DispSearchSelectPartner.Type type = DataManager.localMap._searchPartner._type;

		// main
		if (type == DispSearchSelectPartner.Type.Main) {
			StartCoroutine(CoEffectQuestResultMain());
		}
		// partner
		else if (type == DispSearchSelectPartner.Type.Chara) {
			StartCoroutine(CoEffectQuestResultLiveChara(DataManager.localMap._searchPartner._cid));
		}
		// unknown
		else if (type == DispSearchSelectPartner.Type.Unknown) {
			StartCoroutine(CoEffectQuestResultUnknownChara());
		}
	}

	private void ST_EffectQuestResult_Exit()
	{
		SearchCommonInterface.SetActivePanelTitle(true);
	}

	/// <summary>
	/// Order: joined-character effect, drama result for character 1, level-up effects, item reward,
	/// place-open effect, next-story dialog. It ends by scrolling to the main place when the next
	/// main quest is in area 1, otherwise GotoHome.
	/// </summary>
	private IEnumerator CoEffectQuestResultMain()
	{
		// get
		CharaInfo gotCharaInfo = DataManager.localMap._searchAppendedCharaInfo;
		if (gotCharaInfo != null) {
			yield return StartCoroutine(CoEffectGotRelater(gotCharaInfo.ID));

			// パーティ編成を促す
			if (gotCharaInfo.ID == 4) {
				// Character 4 joining triggers the prompt to open party formation.
				yield return StartCoroutine(CoEffectConfirmIfGoParty());
			}
		}

		// main
		CharaInfo playerCharaInfo = DataManager.user.player.GetCharaInfoByID(1);
		QuestProgressInfo qpi = DataManager.quest.lastPlayedQuest;
		CharaInfo oldCharaInfo = DataManager.localMap._searchOldPlayer;
		yield return StartCoroutine(CoEffectDramaResult(playerCharaInfo, qpi._qd.name, oldCharaInfo));

		// ability
		int cid = 1;
		int oldLV = DataManager.localMap._searchOldPlayer.lv;
		// A level rise against the snapshot plays the level-up effect, then either the first
		// ability whose level rose or, when none rose, the E-cube reward.
		if (playerCharaInfo.lv > oldLV) {
			Sound.SE.PlaySE("SE_ABILITY_GET");
			yield return StartCoroutine(CoEffectFriendshipLVUP(cid));

			// ability_lv from the snapshot is compared index by index with the current levels.
			int[] oldAbilityLVArr = DataManager.localMap._searchOldPlayer.ability_lv;
			int newAbilityIdx = -1;
			if (DoNeedEffectNewAbility(playerCharaInfo, oldAbilityLVArr, out newAbilityIdx)) {
				yield return StartCoroutine(CoEffectAbilityLVUP(playerCharaInfo, newAbilityIdx));
			} else {
				yield return StartCoroutine(CoEffectLVUPReward(playerCharaInfo));
			}
		}

		// item
		if (DataManager.localMap._searchAppendedCharaInfo == null) {
			ItemDetail item = DataManager.quest._lastCompletedReward;
			if (item != null) {
				yield return StartCoroutine(CoEffectItemGet(item, PanelGetItem.MsgType.Main));
			}
		}

		// open
		int openPlaceID = -1;
		// Icons aren't refreshed again for the opened place; CoEffectOpen shows it itself.
		if (DoNeedEffectOpen(out openPlaceID)) {
			_needRefershPlaceIcons = false;
			yield return StartCoroutine(CoEffectOpen(openPlaceID));
		}

		// story confirm
		if (DoNeedConfirmNextStory()) {
			yield return StartCoroutine(CoConfirmNextStory());

			// Choosing yes in the dialog sets GotoPast, and the coroutine stops there without
			// queuing another state.
			if (_statemachine.CurrentState == State.GotoPast) {
				yield break;
			}
		}

		daQuest mstQuest = DataManager.quest;
		int nextAreaID = 0;
		int nextPlaceID = 0;
		// The main place is looked up in the cache and reached through AutoScroll, which then ends
		// in the single-place idle state.
		bool bExistMain = mstQuest.GetMainQuestAreaAndPlaceID(ref nextAreaID, ref nextPlaceID);
		if (bExistMain && nextAreaID == 1) {
			WidgetUtil.SafeSetActive(SearchCommonInterface._goBack, true);
			WidgetUtil.SafeSetActive(SearchCommonInterface._partnerDetail, true);

			_selectedPlaceInfo = _dispSearchCache.FindDispMainInfo();
			_statemachine.SetNextState(State.AutoScroll);
		} else {
			_statemachine.SetNextState(State.GotoHome);
		}
	}

	/// <summary>
	/// Same as the main flow but for the chosen partner, compared against the saved partner
	/// snapshot; it always ends in Idle.
	/// </summary>
	private IEnumerator CoEffectQuestResultLiveChara(int selectedCharaID)
	{
		// get
		CharaInfo gotCharaInfo = DataManager.localMap._searchAppendedCharaInfo;
		if (gotCharaInfo != null) {
			yield return StartCoroutine(CoEffectGotRelater(gotCharaInfo.ID));
		}

		// live chara
		CharaInfo charaInfo = DataManager.user.player.GetCharaInfoByID(selectedCharaID);
		QuestProgressInfo qpi = DataManager.quest.lastPlayedQuest;
		CharaInfo oldCharaInfo = DataManager.localMap._searchOldPartner;
		yield return StartCoroutine(CoEffectDramaResult(charaInfo, qpi._qd.name, oldCharaInfo));

		int oldLV = DataManager.localMap._searchOldPartner.lv;
		if (charaInfo.lv > oldLV) {
			// The partner's voice is loaded and awaited before the level-up effect starts.
			Sound.Voice.LoadVoice(selectedCharaID);
			while (!Sound.Voice.IsFinishLoadVoice(selectedCharaID)) {
				yield return null;
			}

			Sound.SE.PlaySE("SE_ABILITY_GET");
			yield return StartCoroutine(CoEffectFriendshipLVUP(selectedCharaID));

			int[] oldAbilityLVArr = DataManager.localMap._searchOldPartner.ability_lv;
			int newAbilityIdx = -1;
			if (DoNeedEffectNewAbility(charaInfo, oldAbilityLVArr, out newAbilityIdx)) {
				yield return StartCoroutine(CoEffectAbilityLVUP(charaInfo, newAbilityIdx));
			} else {
				yield return StartCoroutine(CoEffectLVUPReward(charaInfo));
			}
		}

		_statemachine.SetNextState(State.Idle);
	}

	private IEnumerator CoEffectQuestResultUnknownChara()
	{
		// get
		CharaInfo gotCharaInfo = DataManager.localMap._searchAppendedCharaInfo;
		if (gotCharaInfo != null) {
			yield return StartCoroutine(CoEffectGotRelater(gotCharaInfo.ID));

			// open fortune
			if (gotCharaInfo.ID == 11) {
				// Character 11 joining shows a dialog about fortune telling opening.
				yield return StartCoroutine(CoEffectOpenFortuneTelling());
			}
		}

		_statemachine.SetNextState(State.Idle);
	}

	/// <summary>
	/// Waits for the dialog to close, whichever button is pressed.
	/// </summary>
	private IEnumerator CoEffectOpenFortuneTelling()
	{
		bool bDone = false;
		InfoWindow.Show(
			(b) =>
			{
				bDone = true;
			},
			PanelCommonDialog.TitleType.None, null, "CITYで「占いの館」が解放されました！", "OK", null,
			true, true, PanelCommonDialog.WindowType.Type04
			);
		while (!bDone) {
			yield return null;
		}
	}

	/// <summary>
	/// Shows only the item reward; unlike the other result coroutines it queues no state.
	/// </summary>
	private IEnumerator CoEffectQuestResultLimited()
	{
		// item
		ItemDetail item = DataManager.quest._lastCompletedReward;
		if (item != null) {
			yield return StartCoroutine(CoEffectItemGet(item, PanelGetItem.MsgType.Limited));
		}
	}

	/// <summary>
	/// Created under this object and destroyed once IsEnd is true; when creation fails nothing
	/// plays and the coroutine ends.
	/// </summary>
	private IEnumerator CoEffectGotRelater(int cid)
	{
		MapEffectGetRelater effect = WidgetUtil.Create<MapEffectGetRelater>("2D_WC/Prefab/Map/Search/Panel_Map_Get_Relater", cachedGameObject);
		if (effect != null) {
			effect.Refresh(cid);
			while (!effect.IsEnd()) {
				yield return null;
			}
			WcUtil.SafeDestroyGameObject(ref effect);
		}
	}

	/// <summary>
	/// On yes the search data is cleared, Party mode set and the Party sequence started, and
	/// bDialogDone stays false, so this coroutine keeps waiting until the screen is torn down. On
	/// no it returns to the result flow.
	/// </summary>
	private IEnumerator CoEffectConfirmIfGoParty()
	{
		bool bDialogDone = false;

		string msg = "新たなリライターが仲間になりました\r\nパーティ編成画面へ移行しますか？";
		InfoWindow.Show(
			(sel) =>
			{
				if (sel) {
					LocalDataMap localMap = DataManager.localMap;
					localMap.ClearSearch();
					localMap.SetSearchMode(LocalDataMap.SearchMode.Party);

					_statemachine.SetNextStateImmediate(State.GotoParty);
					SeqParty._mode = SeqParty.Mode.Party;
					ChangeSequence("Party", TransitionType.FadeWait);
				} else {
					bDialogDone = true;
				}
			},
			PanelCommonDialog.TitleType.None, null, msg, "はい", "いいえ",
			true, true, PanelCommonDialog.WindowType.Type04
			);

		while (!bDialogDone) {
			yield return null;
		}
	}

	/// <summary>
	/// Loads the character's stand texture into the effect's TextureController, waits for IsDone,
	/// then destroys the effect.
	/// </summary>
	private IEnumerator CoEffectFriendshipLVUP(int cid)
	{
		MapCommonEffect ef = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Search/SearchEfFriendshipLVUP", _goAnchorCenter);
		if (ef != null) {
			TextureController texCtrStand = WidgetUtil.GetComponentInChildrenWarn<TextureController>(ef);
			if (texCtrStand != null) {
				string texName = TextureManager.GetPartyCharaStandFileName(cid);
				TextureManager.LoadPartyCharaStand(texName);
				texCtrStand.LoadWaitAndSet(texName);
			}

			while (!ef.IsDone()) {
				yield return null;
			}
		}

		WcUtil.SafeDestroyGameObject(ref ef);
	}

	/// <summary>
	/// Shows the quest name and the character's live parameters, comparing the current CharaInfo
	/// with the snapshot.
	/// </summary>
	private IEnumerator CoEffectDramaResult(CharaInfo charaInfo, string questName, CharaInfo oldCharaInfo)
	{
		SearchEffectDramaResult ef = WidgetUtil.Create<SearchEffectDramaResult>("2D_WC/Prefab/Map/Search/SearchEfDramaResult", _goAnchorCenter);
		if (ef != null) {
			liveCharaParameter param = DataManager.live.get(charaInfo.ID);

			ef.RefreshAndPlay(charaInfo, param, oldCharaInfo, questName);

			while (!ef.IsDone()) {
				yield return null;
			}
		}

		WcUtil.SafeDestroyGameObject(ref ef);
	}

	private IEnumerator CoEffectAbilityLVUP(CharaInfo charaInfo, int abilityIdx)
	{
		MapEffectNewAbility efNewAbility = WidgetUtil.Create<MapEffectNewAbility>("2D_WC/Prefab/Map/Search/Panel_Map_Get_Ability", _goNull);
		if (efNewAbility == null) {
			yield break;
		}
		// When RefreshAndPlay reports failure, the panel is destroyed at once without waiting.
		bool bSuccess = efNewAbility.RefreshAndPlay(charaInfo, abilityIdx);
		if (bSuccess) {
			while (!efNewAbility.IsEnd()) {
				yield return null;
			}
		}

		WcUtil.SafeDestroyGameObject(ref efNewAbility);
	}

	/// <summary>
	/// Shows the E-cubes gained through the level-up alone, as a stone item.
	/// </summary>
	private IEnumerator CoEffectLVUPReward(CharaInfo charaInfo)
	{
		MapEffectNewAbility efNewAbility = WidgetUtil.Create<MapEffectNewAbility>("2D_WC/Prefab/Map/Search/Panel_Map_Get_Ability", _goNull);
		if (efNewAbility == null) {
			yield break;
		}

		int oldECubeTotal = DataManager.localMap._searchOldECubeTotal;
		int newECubeTotal = DataManager.user.player.ECubeGiven;

		// クエスト達成報酬分はここでいらない
		ItemDetail item = new ItemDetail();
		item.type = TreasureKind.stone;

		// Gain since the snapshot minus any stone quest reward. Example: 100 before, 130 now,
		// quest reward 20 stones shows 10; a non-stone reward subtracts nothing.
		int gotECubeTotal = newECubeTotal - oldECubeTotal;
		ItemDetail itemQuest = DataManager.quest._lastCompletedReward;
		if (itemQuest != null) {
			if (itemQuest.type == TreasureKind.stone) {
				gotECubeTotal -= itemQuest.val;
			}
		}
		item.val = gotECubeTotal;

		bool bSuccess = efNewAbility.RefreshAndPlay(charaInfo, item);
		if (bSuccess) {
			while (!efNewAbility.IsEnd()) {
				yield return null;
			}
		}

		WcUtil.SafeDestroyGameObject(ref efNewAbility);
	}

	/// <summary>
	/// _isItemGetEffect stays true from the panel's creation until its effect ends.
	/// </summary>
	private IEnumerator CoEffectItemGet(ItemDetail item, PanelGetItem.MsgType msgType)
	{
		if (item != null) {
			_isItemGetEffect = true;
			PanelGetItem efItem = CreateAndPlayGetItemEffect(item, msgType);
			if (efItem != null) {
				while (!efItem.IsEffectEnd()) {
					yield return null;
				}
			}
			_isItemGetEffect = false;
			WcUtil.SafeDestroyGameObject(ref efItem);
		}
	}

	/// <summary>
	/// Returns the index of the first ability whose level rose. Example: old [1, 2, 0], new [1, 3,
	/// 1] gives index 1 and true; equal arrays give -1 and false.
	/// </summary>
	private bool DoNeedEffectNewAbility(
		CharaInfo charaInfo,
		int[] oldPsvSkillLvArr,
		out int newPsvSkillIdx
		)
	{
		int[] psvSkillLvArr = charaInfo.ability_lv;

		newPsvSkillIdx = -1;
		// Loops over the current array and indexes the old one with it, so the old array must be
		// at least as long.
		for (int i = 0; i < psvSkillLvArr.Length; ++i) {
			int oldLv = oldPsvSkillLvArr[i];
			if (psvSkillLvArr[i] > oldLv) {
				newPsvSkillIdx = i;
				break;
			}
		}

		return (newPsvSkillIdx != -1);
	}

	private PanelGetItem CreateAndPlayGetItemEffect(ItemDetail item, PanelGetItem.MsgType msgType)
	{
		if (item == null) {
			return null;
		}

		// Depth 50 places the panel at that drawing depth; Refresh and PlayEffect start it, and
		// the caller polls IsEffectEnd.
		PanelGetItem ret = PanelGetItem.Create(_goNull);
		ret.SetDepth(50);
		ret.Refresh(item, msgType);
		ret.PlayEffect();

		return ret;
	}

	/// <summary>
	/// Reports the first area-1 place that was closed in the snapshot and is open now. Example: old
	/// flags [true, false, false] with the second place now open returns that place's ID. A later
	/// opened place isn't reported.
	/// </summary>
	private bool DoNeedEffectOpen(out int openPlaceID)
	{
		openPlaceID = -1;

		bool[] oldPlaceStateArr = DataManager.localMap._searchOldPlaceStateArr;
		// Without a snapshot array nothing counts as opened.
		if (oldPlaceStateArr == null) {
			return false;
		}

		PlaceCurrent pc = DataManager.map.FindPlaceCurrent(1);
		int[] placeIDArr = pc.place_id;
		for (int i = 0; i < placeIDArr.Length; ++i) {
			int placeID = placeIDArr[i];
			// Matches by index, so place_id must have the same order as when the snapshot was
			// taken.
			if (!oldPlaceStateArr[i]) {
				if (SearchUtil.IsPlaceOpen(placeID)) {
					openPlaceID = placeID;
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// If the opened place isn't in the current partner's list, queues Idle and stops without any
	/// effect.
	/// </summary>
	private IEnumerator CoEffectOpen(int placeID)
	{
		List<DispSearchPlaceInfoWithQuest> diInfoList = _dispSearchCache.GetDispPlaceInfoWithQuest(_selectedPartner);
		DispSearchPlaceInfoWithQuest diInfo4PlaceIcon = diInfoList.Find(p => p._placeID == placeID);
		if (diInfo4PlaceIcon == null) {
			_statemachine.SetNextState(State.Idle);
			yield break;
		}

		// visible off
		SingletonMonoBehaviour<SearchCommonInterface>.Instance.SetActiveAll(false);
		// UI and touch are off for the whole sequence; touch returns at the end.
		MapCommonInterface.VisibleUI(false, false, false);
		MapCommonInterface.DisableTouch();

		// The real icon is hidden while the release effect shows its own copy, and shown again
		// afterwards.
		_placeIconContainer.VisiblePlaceIcon(placeID, false);

		Transform trDragTarget = _dragBg.GetDragTarget();
		Vector3 src = trDragTarget.position;
		// Scrolls straight to the place position, without the auto-scroll offset that
		// ST_AutoScroll_Enter subtracts.
		Vector3 dst = diInfo4PlaceIcon._wpos;
		dst.z = src.z;

		_twPosForAutoScroll.from = src;
		_twPosForAutoScroll.to = dst;
		_twPosForAutoScroll.tweenFactor = 0f;

		_twPosForAutoScroll.PlayForward();

		// Same per-frame following as ST_AutoScroll, plus one final position set after the tween
		// reaches 1.
		while (_twPosForAutoScroll.tweenFactor < 1f) {
			_dragBg.SetPosition(_twPosForAutoScroll.value);
			_placeIconContainer.UpdatePosition();
			yield return null;
		}

		_dragBg.SetPosition(_twPosForAutoScroll.value);
		_placeIconContainer.UpdatePosition();

		// The effect icon is placed at the real icon's position and drawn in Simple mode.
		Vector3 worldPos = _placeIconContainer.FindPlaceIconPosition(placeID);
		MapCommonEffect efPlaceIcon = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Search/SearchEfReleasePlaceIcon", cachedGameObject);
		SearchPlaceIcon placeIconView = efPlaceIcon.GetComponent<SearchPlaceIcon>();
		placeIconView.Refresh(diInfo4PlaceIcon);
		placeIconView.SetUIMode(SearchPlaceIcon.Mode.Simple);
		placeIconView.cachedTransform.position = worldPos;

		worldPos = _bgBuilder.GetPlacePos(placeID);
		MapCommonEffect efParticle = WidgetUtil.Create<MapCommonEffect>("Effect_WC/Prefab/Search/ue_search_release_a");

		// Waits until both the icon effect and the particle effect are done.
		while (!efPlaceIcon.IsDone() || !efParticle.IsDone()) {
			yield return null;
		}
		WcUtil.SafeDestroyGameObject(ref efPlaceIcon);
		WcUtil.SafeDestroyGameObject(ref efParticle);

		_placeIconContainer.VisiblePlaceIcon(placeID, true);

		MapCommonEffect efMessage = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Search/SearchMessage", cachedGameObject);
		UILabel label = efMessage.GetComponentInChildren<UILabel>();
		if (label != null) {
			daPlaceInfo plcInfo = DataManager.map.FindPlaceInfo(1, placeID);
			// The message names the opened place from the area-1 place data.
			label.text = string.Format("「{0}」へ行けるようになりました。", plcInfo.name);
		}
		while (!efMessage.IsDone()) {
			yield return null;
		}
		WcUtil.SafeDestroyGameObject(ref efMessage);

		MapCommonInterface.EnableTouch();
	}

	/// <summary>
	/// True when a next main quest exists and is either in another area or in area 1 at a place
	/// other than the last played quest's. Example: next (1, 6) after a quest at place 5 gives
	/// true; next (1, 5) gives false; next (2, any) gives true.
	/// </summary>
	private bool DoNeedConfirmNextStory()
	{
		int nextAreaID = 0;
		int nextPlaceID = 0;
		bool bExist = DataManager.quest.GetMainQuestAreaAndPlaceID(ref nextAreaID, ref nextPlaceID);
		if (!bExist) {
			return false;
		}

		if (nextAreaID != 1) {
			return true;
		}

		QuestProgressInfo pi = DataManager.quest.lastPlayedQuest;
		if (pi == null) {
			return false;
		}
		if (pi._qd == null) {
			return false;
		}
		if (nextPlaceID != pi._qd.place_id) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Another area gets a yes/no dialog; the same area gets an OK-only notice. Either way the
	/// coroutine waits until the dialog closes.
	/// </summary>
	private IEnumerator CoConfirmNextStory()
	{
		int areaID = 0;
		int placeID = 0;
		bool bExist = DataManager.quest.GetMainQuestAreaAndPlaceID(ref areaID, ref placeID);
		daAreaInfo mstAreaInfo = DataManager.map.getArea(areaID);
		daPlaceInfo mstPlaceInfo = DataManager.map.FindPlaceInfo(areaID, placeID);

		string message = null;

		bool bDialogDone = false;
		if (areaID != 1) {
			message = string.Format(Message.Get(Message.GameInfo.MainStoryOpen), mstAreaInfo.name, mstPlaceInfo.name);

			InfoWindow.Show(
					(sel) =>
					{
						if (sel) {
							// Yes switches the current area to the quest's area and enters
							// GotoPast, which CoEffectQuestResultMain checks for afterwards.
							SeqMap._currentAreaID = areaID;
							_statemachine.SetNextStateImmediate(State.GotoPast);
						}
						bDialogDone = true;
					},
					PanelCommonDialog.TitleType.None, null, message, "はい", "いいえ",
					true, true, PanelCommonDialog.WindowType.Type04
					);
		} else {
			message = string.Format("{0}の{1}に\n新しいクエストが発生しました。", mstAreaInfo.name, mstPlaceInfo.name);

			InfoWindow.Show(
					(sel) =>
					{
						bDialogDone = true;
					},
					PanelCommonDialog.TitleType.None, null, message, "OK", null,
					true, true, PanelCommonDialog.WindowType.Type04
					);
		}

		while (!bDialogDone) {
			yield return null;
		}
	}
}
