/*
 * Runs the weapon screen as two nested state machines. The top-level State chooses which panel is
 * shown: the weapon list, the equip panel, weapon info, Revenant info or drama playback. The
 * SubState machine is updated only from the active top-level state's update method. Panel
 * callbacks and menu buttons set bool flags and store ids in _selected. Each sub-state update then
 * reads those flags, and the first match switches state or enters a Req* sub-state, which sends a
 * server request whose reply moves the sub-state on. _lastState and _lastSubState record where to
 * return after info panels and dramas.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SeqWeapon : MonoBehaviour {
	/// <summary>
	/// Only None, Preload, WeaponList, WeaponEquip, WeaponInfo, RevenantInfo, PlayDrama and End get
	/// handlers in SetupState; ChangeMenuTitle also tests RecipeList and MaterialList.
	/// </summary>
	public enum State {
		None,
		Preload,
		WeaponList,
		WeaponEquip,
		WeaponMakeEff,
		WeaponInfo,
		RecipeList,
		MaterialList,
		RevenantInfo,
		PlayDrama,
		End,
	};
	
	/// <summary>
	/// Picks which list tab ST_WeaponList_Enter opens when no earlier tab was recorded; Max matches
	/// no case there.
	/// </summary>
	public enum Mode {
		Equip,
		List,
		Sell,
		Max
	}

	/// <summary>
	/// Runs inside a top-level state. The Req* entries have only an enter handler, so they sit idle
	/// until the server reply's callback picks the next sub-state.
	/// </summary>
	public enum SubState {
		None,
		List,
		ListEquip,
		ListSell,
		EquipSelect,  // 装備枠みかた武器選択
		ReqEquip,
		RecipeSelect,  // 素材レシピ選択
		ReqMake,
		ReqSell,
		WeaponInfo,
		ReqLockWeapon,
		ReqUnLockWeapon,
		ReqRecycle,
		RevenantInfo,
		ReqChange,
		ReqLockCard,
		ReqUnLockCard,
		ReqPlayDrama,
		WaitEventFadein,
		PlayEvent,
	}
	
	/// <summary>
	/// Being static, this is shared by every instance and kept when the component is destroyed. 0
	/// casts to Mode.Equip, so that is the default tab.
	/// </summary>
	public static Mode _mode = 0;

	// プレファブ名や素材名はSeqGacha.csから転用
	private const string kPathWeaponList = "2D_WC/Prefab/Party/Panel_WeaponList";
	/// <summary>
	/// Each panel prefab is loaded with Resources.Load on its state's first entry and added as a
	/// child of the matching _null* anchor below.
	/// </summary>
	private const string kPathRevenantInfo = "2D_WC/Prefab/Party/Panel_RevenantInfo";
	public const string kPathWeaponInfo = "2D_WC/Prefab/Party/Panel_WeaponInfo";
	private const string kPathRecipeList = "2D_WC/Prefab/Party/Panel_RecipeList";
	private const string kPathMaterialList = "2D_WC/Prefab/Party/Panel_MaterialList";
	private const string kPathWeaponMake = "2D_WC/Prefab/Party/Panel_WeaponMake";
	private const string kPathWeaponEquip = "2D_WC/Prefab/Party/Panel_WeaponEquip";

	public Camera _camera;
	public UITweener _fade;

	public GameObject _nullMaterialList;
	public GameObject _nullRecipeList;
	public GameObject _nullWeaponInfo;
	public GameObject _nullWeaponList;
	public GameObject _nullWeaponEquip;
	public GameObject _nullWeaponMake;
	public GameObject _nullRevenantInfo;

	public PanelSortCard _panelSortCard;
	public PanelSortWeapon _panelSortWeapon;

	/// <summary>
	/// Indexes 0 to 3 are used, so at least four items are required. Item 0 is hidden, and items 1
	/// to 3 are the equip, list and sell tabs.
	/// </summary>
	public PartyMenuItem[] _btnMenu;
	public GameObject _btnBack;
	public GameObject _objMenuTitle;
	public GameObject _objMenuTitleCircle;
	public GameObject _objBase;
	public GameObject _objFade;
	public GuideArrow _arrow;
	public UILabel _menuTitleTxt;
	public UITexture _bgTexture;
	
	/// <summary>
	/// The top-level machine is updated every frame from Update; the sub-state machine is updated
	/// only through ST_WeaponList, ST_WeaponEquip, ST_WeaponInfo, ST_RevenantInfo and ST_PlayDrama.
	/// </summary>
	StateMachine<State> _stateMachine;
	StateMachine<SubState> _subStateMachine;
	
	/// <summary>
	/// The sequence that was active before this one; ST_End_Enter changes back to it.
	/// </summary>
	string _lastScene;
	/// <summary>
	/// The top-level state to return to when weapon info is closed or a drama ends.
	/// </summary>
	State _lastState;
	State _rootState;
	/// <summary>
	/// The list tab to resume in ST_WeaponList_Enter; None means choose by _mode. It also restores
	/// the Revenant sub-state after a failed drama fetch.
	/// </summary>
	SubState _lastSubState;

	PartyManager _partyManager;
	SeqSubDramaReplay _dramaReplay;
	List<daDrama> _dramaList;
	
	// パーティ編成を管理するPanel群
	PanelRevenantInfo _panelRevenantInfo;
	PanelWeaponInfo _panelWeaponInfo;
	PanelWeaponList _panelWeaponList;
	PanelWeaponEquip _panelWeaponEquip;

	// 各機能ボタン
	bool _onClickExit;
	/// <summary>
	/// Set by callbacks between frames and read by the current sub-state's update. ResetFlag clears
	/// them whenever a panel state is entered, so a click does not carry into a new screen.
	/// </summary>
	bool _onClickWeapon;
	bool _onLongTouchWeapon;
	bool _onClickMenu02;
	bool _onClickMenu03;
	bool _onClickMenu04;
	
	/// <summary>
	/// One-shot requests. Each handler clears its flag before switching, because sub-state changes
	/// do not call ResetFlag.
	/// </summary>
	bool _reqSellWeapon;
	bool _reqEquipWeapon;
	bool _reqChangeWeapon;
	bool _reqRecycleWeapon;
	bool _reqLockWeapon;
	bool _reqUnLockWeapon;
	bool _reqLockCard;
	bool _reqUnLockCard;
	bool _reqPlayDrama;
	
	/// <summary>
	/// Holds the ids chosen by callbacks until the Req* enter method sends them to the server.
	/// </summary>
	SelectedItem _selected = new SelectedItem();
	/// <summary>
	/// Init marks every id as unset with -1 and drops the sell array; the constructor calls it, so
	/// a new instance starts unset.
	/// </summary>
	private class SelectedItem {
		public long[] _weaponIdxArray;
		public long _weaponIdx;
		public long _heroIdx;
		public int _questId;

		public int _weaponId;		// レシピ用

		public SelectedItem() {
			Init();
		}

		public void Init() {
			_questId = -1;
			_weaponId = -1;
			_heroIdx = -1;
			_weaponIdx = -1;
			_weaponIdxArray = null;
		}
	}

	/// <summary>
	/// True means the weapon list must be rebuilt the next time it is shown. It starts true so the
	/// first display builds it, and sales, equips and sort changes set it again.
	/// </summary>
	bool _changeWeaponList = true;
	/// <summary>
	/// Same as above for the Revenant list in the equip panel; ChangeActivePanelWeaponEquip clears
	/// it after the rebuild.
	/// </summary>
	bool _changeWeaponEquip = true;
	/// <summary>
	/// Passed to the weapon info panel. It is false while the equip screen is active and restored
	/// when the equip screen is left by exit.
	/// </summary>
	bool _lockEnable = true;

	#region MONO
	/// <summary>
	/// Sets up the state machines here so that Start's transition to Preload has registered
	/// targets. The previous sequence name is read here, before any transition runs.
	/// </summary>
	void Awake() {
		SetupState();

		_arrow.Hide(true);
		_lastScene = SequenceManager.GetLastSequenceName();

		RegisterEventTrigger.SetClick(_btnBack, new EventDelegate(EventClickExit));
	}

	/// <summary>
	/// Each Add takes the enter, update and exit handlers in that order, and null means none.
	/// Preload has no update because the LoadPrefab coroutine advances it.
	/// </summary>
	void SetupState() {
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.Preload, ST_Preload_Enter, null, ST_Preload_Exit);
		_stateMachine.Add(State.WeaponList, ST_WeaponList_Enter, ST_WeaponList, ST_WeaponList_Exit);
		_stateMachine.Add(State.WeaponEquip, ST_WeaponEquip_Enter, ST_WeaponEquip, ST_WeaponEquip_Exit);
		_stateMachine.Add(State.WeaponInfo, ST_WeaponInfo_Enter, ST_WeaponInfo, ST_WeaponInfo_Exit);
		_stateMachine.Add(State.RevenantInfo, ST_RevenantInfo_Enter, ST_RevenantInfo, ST_RevenantInfo_Exit);
		_stateMachine.Add(State.PlayDrama, ST_PlayDrama_Enter, ST_PlayDrama, ST_PlayDrama_Exit);
		_stateMachine.Add(State.End, ST_End_Enter);
		
		_subStateMachine = new StateMachine<SubState>(SubState.None, this.ToString());
		_subStateMachine.Add(SubState.None);
		_subStateMachine.Add(SubState.List, SubST_List_Enter, SubST_List);
		_subStateMachine.Add(SubState.ListEquip, SubST_ListEquip_Enter, SubST_ListEquip);
		_subStateMachine.Add(SubState.ListSell, SubST_ListSell_Enter, SubST_ListSell);
		_subStateMachine.Add(SubState.ReqSell, SubST_ReqSell_Enter);

		_subStateMachine.Add(SubState.EquipSelect, null, SubST_EquipSelect);
		_subStateMachine.Add(SubState.ReqEquip, SubST_ReqEquip_Enter);

		_subStateMachine.Add(SubState.WeaponInfo, null, SubST_WeaponInfo);
		_subStateMachine.Add(SubState.ReqRecycle, SubST_ReqRecycle_Enter);
		_subStateMachine.Add(SubState.ReqLockWeapon, SubST_ReqLockWeapon_Enter);
		_subStateMachine.Add(SubState.ReqUnLockWeapon, SubST_ReqUnLockWeapon_Enter);

		_subStateMachine.Add(SubState.RevenantInfo, null, SubST_RevenantInfo);
		_subStateMachine.Add(SubState.ReqChange, SubST_ReqChange_Enter);
		_subStateMachine.Add(SubState.ReqLockCard, SubST_ReqLockCard_Enter);
		_subStateMachine.Add(SubState.ReqUnLockCard, SubST_ReqUnLockCard_Enter);
		_subStateMachine.Add(SubState.ReqPlayDrama, SubST_ReqPlayDrama_Enter);
		_subStateMachine.Add(SubState.WaitEventFadein, null, SubST_WaitEventFadein);
		_subStateMachine.Add(SubState.PlayEvent, null, SubST_PlayEvent);
	}

	/// <summary>
	/// The first transition happens here rather than in Awake, so scene objects have finished their
	/// own Awake calls first.
	/// </summary>
	void Start() {
		_stateMachine.SetNextStateImmediate(State.Preload);
	}

	/// <summary>
	/// Only the top-level machine is ticked. In Preload and End, which have no update handler,
	/// sub-state logic does not run.
	/// </summary>
	void Update() {
		_stateMachine.Update();
		_arrow.UpdateArrow();
	}

	/// <summary>
	/// Saves PlayerPrefs, releases the party and weapon managers and the resource cache, and only
	/// then unloads unused assets and forces a collection.
	/// </summary>
	void OnDestroy() {
		// PlayerPrefs をしょっちゅう DISK アクセスしているのをまとめてやります。
		PlayerPrefs.Save();

		// TEMP: 拠点メインから移植
		_partyManager.Destroy();

		// TEMP: ShopSceneから移植
		SingletonMonoBehaviour<WeaponManager>.Instance.Destroy();
		
		SingletonMonoBehaviour<ResourceManager>.Instance.Clear();
		
		//! Unload不要アセットの廃棄
		Resources.UnloadUnusedAssets();
		//! GarbageCollectionの強制実行
		GC.Collect();
	}

	/// <summary>
	/// Restarts the fade tween from its beginning, so each call replays it. It is called on every
	/// panel-state exit and every tab switch.
	/// </summary>
	void FadeOut() {
		_objFade.SetActive(true);
		_fade.ResetToBeginning();
		_fade.PlayForward();
	}
	#endregion

	#region State Trigger
	/// <summary>
	/// Clears every input and request flag listed above, but not _selected, so the ids chosen
	/// before a state change stay available to the next state.
	/// </summary>
	void ResetFlag() {
		_onClickExit = false;
		_onClickWeapon = false;
		_onLongTouchWeapon = false;
		_onClickMenu02 = false;
		_onClickMenu03 = false;
		_onClickMenu04 = false;

		_reqSellWeapon = false;
		_reqChangeWeapon = false;
		_reqEquipWeapon = false;
		_reqLockCard = false;
		_reqUnLockCard = false;
		_reqLockWeapon = false;
		_reqUnLockWeapon = false;
		_reqRecycleWeapon = false;

		_reqPlayDrama = false;
	}
	#endregion

	#region State Methods
	/// <summary>
	/// The machine stays in Preload until LoadPrefab itself switches to WeaponList.
	/// </summary>
	void ST_Preload_Enter() {
		StartCoroutine("LoadPrefab");
	}
	
	/// <summary>
	/// Runs once when Preload is left and does the scene-wide setup that later states use: the user
	/// weapon and recipe lists, the _partyManager passed to the equip and Revenant panels, the
	/// hidden sort panels and the menu buttons. Setting _lastSubState to None makes the first list
	/// entry choose its tab from _mode.
	/// </summary>
	void ST_Preload_Exit() {
		Sound.BGM.Play("BGM_MENU", 0.0f);

		SequenceManager.FinishTransition();

		SingletonMonoBehaviour<WeaponManager>.Instance.CreateUserWeaponList();
		SingletonMonoBehaviour<WeaponManager>.Instance.CreateUserRecipeList();

		_partyManager = new PartyManager();

		_panelSortWeapon.gameObject.SetActive(false);
		_panelSortWeapon.Initialize(this.gameObject);

		_panelSortCard.gameObject.SetActive(false);
		_panelSortCard.Initialize(this.gameObject);

		_objBase.gameObject.SetActive(true);
		
		foreach (PartyMenuItem btn in _btnMenu) {
			btn.Initialize(this.gameObject);
		}

		SetBgColor(BgColor.Purple);

		SetMenuBtn();
		// At this point the sub-state has not been set to a list tab, so DispMenuBtn only toggles
		// visibility and its label switch matches no case.
		DispMenuBtn(true);
		_lastSubState = SubState.None;
	}

	/// <summary>
	/// Loads one or two prefabs per frame and yields in between to spread the load over several
	/// frames. Its last step leaves Preload, which runs ST_Preload_Exit.
	/// </summary>
	IEnumerator LoadPrefab() {
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/ButtonSort", false);
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/AbilityIcon", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/WeaponIcon", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/WeaponListItem", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/CardAbilityInfo", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/CardListItem", false);
		yield return null;

		_stateMachine.SetNextStateImmediate(State.WeaponList);
		yield return null;
	}
	#endregion
	
#region WeaponList
	/// <summary>
	/// Creates the list panel on first entry and wires its callbacks; later entries reuse it. The
	/// tab to open comes from _lastSubState, or from _mode when that is None. For example, exiting
	/// the equip screen sets _lastSubState to ListEquip, so the list reopens on the equip tab.
	/// </summary>
	void ST_WeaponList_Enter() {
		ResetFlag();
		
		if (_panelWeaponList == null) {
			PanelWeaponList.InitDesc initDesc = new PanelWeaponList.InitDesc();
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._setSellArrayCB = ReqWeaponSellCB;
			initDesc._onClickWeaponCB = OnClickWeaponCB;
			initDesc._onLongTouchWeaponCB = OnLongTouchWeaponCB;
			initDesc._onClickSortCB = OpenWeaponSortPanelCB;
			
			GameObject obj = NGUITools.AddChild(_nullWeaponList, Resources.Load(kPathWeaponList) as GameObject);
			_panelWeaponList = obj.GetComponent<PanelWeaponList>();
			_panelWeaponList.Initialize(initDesc);
		}
		// If _mode holds a value with no case, such as Max, next stays None.
		SubState next = _lastSubState;
		
		if (next == SubState.None) {			// 戻りの場合、履歴を参照
			switch (_mode) {
			case Mode.Equip:
				next = SubState.ListEquip;
				break;
			case Mode.List:
				next = SubState.List;
				break;
			case Mode.Sell:
				next = SubState.ListSell;
				break;
			}
		}
		
		_subStateMachine.SetNextStateImmediate(next);
	}
	
	void ST_WeaponList() {
		_subStateMachine.Update();
	}
	
	/// <summary>
	/// Reads the current sub-state before resetting it to None, so the next entry resumes the same
	/// tab. Swapping these two lines would always record None.
	/// </summary>
	void ST_WeaponList_Exit() {
		ChangeActivePanelWeaponList(false);

		_lastSubState = _subStateMachine.CurrentState;
		
		_subStateMachine.SetNextStateImmediate(SubState.None);
	
		FadeOut();
	}

	void SubST_List_Enter() {
		ChangeActivePanelWeaponList(true);
		DispMenuBtn(true);
	}
	
	/// <summary>
	/// Checks the flags in priority order, and only the first one set is handled this frame. Menu03
	/// is not tested because List is already the current tab. A tap and a long touch both open
	/// weapon info, with _lastState recording WeaponList as the way back.
	/// </summary>
	void SubST_List() {
		if (CheckAndroidBackKey()) return;

		if (_onClickExit) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_onClickWeapon) {
			_lastState = _stateMachine.CurrentState;
			_stateMachine.SetNextStateImmediate(State.WeaponInfo);
		} else if (_onLongTouchWeapon) {
			_lastState = _stateMachine.CurrentState;
			_stateMachine.SetNextStateImmediate(State.WeaponInfo);
		} else if (_onClickMenu02) {
			// Cleared by hand because changing sub-state does not call ResetFlag; left set, it
			// would switch tabs again on the next frame.
			_onClickMenu02 = false;
			_subStateMachine.SetNextStateImmediate(SubState.ListEquip);
			FadeOut();
		} else if (_onClickMenu04) {
			_onClickMenu04 = false;
			_subStateMachine.SetNextStateImmediate(SubState.ListSell);
			FadeOut();
		}
	}
	
	/// <summary>
	/// Shows the first-time weapon guide only while the READ_WEAPON_GUIDE client flag is unset.
	/// </summary>
	void SubST_ListEquip_Enter() {
		ChangeActivePanelWeaponList(true, PanelWeaponList.Mode.Equip);
		DispMenuBtn(true);

		// 初回説明
		if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_WEAPON_GUIDE)) {
			FirstDesc.ShowFirstDesc(() => {
					// Unity's overloaded == is true for a destroyed component, so this returns if
					// the screen was torn down before the guide closed.
					if (this == null) {
						return;
					}
			}, eFirstDescID.WEAPON_GUIDE);
		}

	}
	
	/// <summary>
	/// A tap opens the equip screen and marks the list for rebuilding, since the equip may change
	/// it. A long touch records both the state and the tab before opening weapon info.
	/// </summary>
	void SubST_ListEquip() {
		if (CheckAndroidBackKey()) return;

		if (_onClickExit) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_onClickWeapon) {
			// 変更後、戻ってきた時用に情報更新フラグもつ
			_changeWeaponList = true;
			
			_stateMachine.SetNextStateImmediate(State.WeaponEquip);
		} else if (_onLongTouchWeapon) {
			_lastState = _stateMachine.CurrentState;
			_lastSubState = _subStateMachine.CurrentState;
			_stateMachine.SetNextStateImmediate(State.WeaponInfo);
		} else if (_onClickMenu03) {
			_onClickMenu03 = false;
			_subStateMachine.SetNextStateImmediate(SubState.List);
			FadeOut();
		} else if (_onClickMenu04) {
			_onClickMenu04 = false;
			_subStateMachine.SetNextStateImmediate(SubState.ListSell);
			FadeOut();
		}
	}
	
	void SubST_ListSell_Enter() {
		ChangeActivePanelWeaponList(true, PanelWeaponList.Mode.Sell);
		DispMenuBtn(true);
	}

	/// <summary>
	/// The list panel gets the back key first; only if it does not consume the key does this
	/// screen's own handling run.
	/// </summary>
	void SubST_ListSell() {
		if (_panelWeaponList.CheckAndroidBackKey() || CheckAndroidBackKey())
			return;

		if (_onClickExit) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_reqSellWeapon) {
			_reqSellWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqSell);
		} else if (_onLongTouchWeapon) {
			_lastState = _stateMachine.CurrentState;
			_lastSubState = _subStateMachine.CurrentState;
			_stateMachine.SetNextStateImmediate(State.WeaponInfo);
		} else if (_onClickMenu02) {
			_onClickMenu02 = false;
			_subStateMachine.SetNextStateImmediate(SubState.ListEquip);
			FadeOut();
		} else if (_onClickMenu03) {
			_onClickMenu03 = false;
			_subStateMachine.SetNextStateImmediate(SubState.List);
			FadeOut();
		}
	}
	
	/// <summary>
	/// Sends the indexes that ReqWeaponSellCB stored. The sub-state then waits here until
	/// RequestWeaponSell's callback returns to ListSell.
	/// </summary>
	void SubST_ReqSell_Enter() {
		RequestWeaponSell(_selected._weaponIdxArray);
	}
	
	// Panel制御メソッド
	void ChangeActivePanelWeaponList(bool flag, PanelWeaponList.Mode mode = PanelWeaponList.Mode.List) {
		_arrow.Hide(!flag);
		_panelWeaponList.gameObject.SetActive(flag);

		if (flag) {
			ChangeMenuTitle();

			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			_objBase.SetActive(true);

			SetBgColor(BgColor.Purple);
			
			if (_changeWeaponList) { // 売却・改造を終えてリストに戻ってきた時のみリストを刷新する
				SingletonMonoBehaviour<WeaponManager>.Instance.CreateUserWeaponList();
			}
			
			_panelWeaponList.CreateWeaponList(mode, _changeWeaponList);
			_changeWeaponList = false;
		} 
	}
	#endregion
	
#region WeaponEquip

	/// <summary>
	/// _lockEnable goes false for as long as this screen is active. The panel's weapon-click
	/// callback is wired to EventClickExit, so a weapon tap there acts like exit.
	/// </summary>
	void ST_WeaponEquip_Enter() {
		_lockEnable = false;
		ResetFlag();

		if (_panelWeaponEquip == null) {

			PanelWeaponEquip.InitDesc initDesc = new PanelWeaponEquip.InitDesc();
			initDesc._partyManager = _partyManager;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickWeaponCB = EventClickExit;
			initDesc._onLongTouchWeaponCB = OnLongTouchWeaponCB;
			initDesc._onLongTouchRevenantCB = GoRevenantInfoCB;
			initDesc._onClickSortCB = OpenCardSortPanelCB;
			initDesc._onClickEquipFinishCB = OnClickEquipFinishCB;
			initDesc._reqEquipWeaponCB = ReqEquipWeaponCB;
			initDesc._reqChangeWeaponCB = ReqChangeWeaponCB;
			
			GameObject obj = NGUITools.AddChild(_nullWeaponEquip, Resources.Load(kPathWeaponEquip) as GameObject);
			_panelWeaponEquip = obj.GetComponent<PanelWeaponEquip>();
			_panelWeaponEquip.Initialize(initDesc);
		}
		
		// Enters EquipSelect before the panel is filled, using the weapon index chosen by
		// OnClickWeaponCB in the list.
		_subStateMachine.SetNextStateImmediate(SubState.EquipSelect);
		
		ChangeActivePanelWeaponEquip(true, _selected._weaponIdx);
	}
	
	void ST_WeaponEquip() {
		_subStateMachine.Update();
	}
	
	void ST_WeaponEquip_Exit() {
		ChangeActivePanelWeaponEquip(false);
		
		_subStateMachine.SetNextStateImmediate(SubState.None);
		
		FadeOut();
	}
	
	/// <summary>
	/// The back key, or the panel's own back handling, feeds into exit. Exit restores _lockEnable,
	/// makes the list resume on the equip tab and marks the Revenant list for rebuilding. Equip and
	/// change requests run through their Req* sub-states.
	/// </summary>
	void SubST_EquipSelect() {
		if (_panelWeaponEquip.CheckAndroidBackKey() || CheckAndroidBackKey())
			return;
		if (_onClickExit) {
			_lockEnable = true;
			_lastSubState = SubState.ListEquip;
			// 変更後、戻ってきた時用に情報更新フラグもつ
			_changeWeaponEquip = true;
			_stateMachine.SetNextStateImmediate(State.WeaponList);
		} else if (_onLongTouchWeapon) {
			_lastState = _stateMachine.CurrentState;
			_stateMachine.SetNextStateImmediate(State.WeaponInfo);
		} else if (_reqEquipWeapon) {
			_reqEquipWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqEquip);
		} else if (_reqChangeWeapon) {
			_reqChangeWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqChange);
		}
	}
	
	void SubST_ReqEquip_Enter() {
		RequestWeaponEquip();
	}
	
	void SubST_ReqChange_Enter() {
		RequestWeaponChange();
	}
	
	// Panel制御メソッド
	void ChangeActivePanelWeaponEquip(bool flag, long idx = 0) {
		_arrow.Hide(!flag);
		_panelWeaponEquip.gameObject.SetActive(flag);
		_objMenuTitle.SetActive(flag);

		if (flag) {
			SingletonMonoBehaviour<WeaponManager>.Instance.CreateUserWeaponList();
			
			_panelWeaponEquip.CreateTargetData(idx);
			_panelWeaponEquip.CreateRevenantList(_changeWeaponEquip);
			_changeWeaponEquip = false;
			
			DispMenuBtn(false);
			
			_btnBack.SetActive(true);
			_objBase.SetActive(true);
		}
	}
#endregion
	
#region WeaponInfo
	/// <summary>
	/// Creates the info panel once; its exit button uses EventClickExit, so SubST_WeaponInfo
	/// handles closing.
	/// </summary>
	void ST_WeaponInfo_Enter() {
		ResetFlag();
		
		if (_panelWeaponInfo == null) {
			PanelWeaponInfo.InitDesc initDesc = new PanelWeaponInfo.InitDesc();
			initDesc._onClickExitCB = EventClickExit;
			initDesc._reqWeaponRecycleCB = ReqWeaponRecycleCB;
			initDesc._reqWeaponLockCB = ReqWeaponLockCB;
			initDesc._reqWeaponUnLockCB = ReqWeaponUnLockCB;
		
			GameObject obj = NGUITools.AddChild(_nullWeaponInfo, Resources.Load(kPathWeaponInfo) as GameObject);
			_panelWeaponInfo = obj.GetComponent<PanelWeaponInfo>();
			_panelWeaponInfo.Initialize(initDesc);
		}
		
		_subStateMachine.SetNextStateImmediate(SubState.WeaponInfo);
		
		ChangeActivePanelWeaponInfo(true);
	}
	
	void ST_WeaponInfo() {
		_subStateMachine.Update();
	}
	
	void ST_WeaponInfo_Exit() {
		ChangeActivePanelWeaponInfo(false);
		
		_subStateMachine.SetNextStateImmediate(SubState.None);
		
		FadeOut();
	}
	
	/// <summary>
	/// Exit returns to the recorded _lastState, or to _rootState when the recorded state is
	/// WeaponInfo itself. Each request flag is cleared before its Req* sub-state is entered.
	/// </summary>
	void SubST_WeaponInfo() {
		if (CheckAndroidBackKey())
			return;
		if (_onClickExit) {
			if (_lastState == State.WeaponInfo) {
				_stateMachine.SetNextStateImmediate(_rootState);
			} else {
				_stateMachine.SetNextStateImmediate(_lastState);
			}

		} else if (_reqRecycleWeapon) {
			_reqRecycleWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqRecycle);
		} else if (_reqLockWeapon) {
			_reqLockWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqLockWeapon);
		} else if (_reqUnLockWeapon) {
			_reqUnLockWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqUnLockWeapon);
		}
	}
	
	void SubST_ReqRecycle_Enter() {
		RequestWeaponRecycle(_selected._weaponIdx);
	}
	
	/// <summary>
	/// Lock and unlock share RequestWeaponLock and differ only in the bool passed to it.
	/// </summary>
	void SubST_ReqLockWeapon_Enter() {
		RequestWeaponLock(_selected._weaponIdx, true);
	}
	void SubST_ReqUnLockWeapon_Enter() {
		RequestWeaponLock(_selected._weaponIdx, false);
	}
	// Panel制御メソッド
	void ChangeActivePanelWeaponInfo(bool flag) {
		_arrow.Hide(true);

		_objMenuTitle.SetActive(false);
		
		_panelWeaponInfo.gameObject.SetActive(flag);

		if (flag) {
			
			DispMenuBtn(false);
			
			_btnBack.SetActive(false);
			_objBase.SetActive(true);
			
			SetBgColor(BgColor.Purple);

			// The lock controls follow _lockEnable, which is false when this was opened from the
			// equip screen.
			_panelWeaponInfo.SetInfoByIdx(_selected._weaponIdx, _lockEnable);
		}
	}
#endregion
	
#region RevenantInfo
	/// <summary>
	/// Entered from GoRevenantInfoCB after a long touch in the equip panel. The panel shares
	/// _partyManager and the camera.
	/// </summary>
	void ST_RevenantInfo_Enter() {
		ResetFlag();
		
		if (_panelRevenantInfo == null) {
			PanelRevenantInfo.InitDesc initDesc = new PanelRevenantInfo.InitDesc();
			initDesc._camera = _camera;
			initDesc._partyManager = _partyManager;
			initDesc._onClickExitCB = EventClickExit;
			initDesc._reqChangeWeaponCB = ReqChangeWeaponCB;
			initDesc._reqCardLockCB = ReqCardLockCB;
			initDesc._reqCardUnLockCB = ReqCardUnLockCB;
			initDesc._reqPlayDramaCB = ReqPlayDramaCB;
			initDesc._reqJumpQuestCB = ReqJumpQuestCB;

			GameObject obj = NGUITools.AddChild(_nullRevenantInfo, Resources.Load(kPathRevenantInfo) as GameObject);
			_panelRevenantInfo = obj.GetComponent<PanelRevenantInfo>();
			_panelRevenantInfo.InitRevenantInfo(initDesc);
		}
		
		_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
		
		ChangeActivePanelRevenantInfo(true);
	}
	
	void ST_RevenantInfo() {
		_subStateMachine.Update();
	}
	
	void ST_RevenantInfo_Exit() {
		ChangeActivePanelRevenantInfo(false);
		
		_subStateMachine.SetNextStateImmediate(SubState.None);
		
		FadeOut();
	}

	/// <summary>
	/// Exit always returns to WeaponEquip. Before a drama request, both the state and the sub-state
	/// are saved so that playback, or a failed fetch, can return to this screen.
	/// </summary>
	void SubST_RevenantInfo() {
		if (_panelRevenantInfo.CheckAndroidBackKey() || CheckAndroidBackKey())
			return;
		if (_onClickExit) { // キャンセル
			_stateMachine.SetNextStateImmediate(State.WeaponEquip);
		} else if (_reqPlayDrama) {
			_reqPlayDrama = false;
			_lastState = _stateMachine.CurrentState;
			_lastSubState = _subStateMachine.CurrentState;
			_subStateMachine.SetNextStateImmediate(SubState.ReqPlayDrama);
		} else if (_reqChangeWeapon) {
			_reqChangeWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqChange);
		} else if (_reqLockCard) {
			_reqLockCard = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqLockCard);
		} else if (_reqUnLockCard) {
			_reqUnLockCard = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqUnLockCard);
		}
	}

	void SubST_ReqLockCard_Enter() {
		RequestCardLock(_selected._heroIdx, true);
	}
	void SubST_ReqUnLockCard_Enter() {
		RequestCardLock(_selected._heroIdx, false);
	}
	
	void SubST_ReqPlayDrama_Enter() {
		RequestPlayDrama(_selected._questId);
	}

	// Panel制御メソッド
	void ChangeActivePanelRevenantInfo(bool flag) {
		_arrow.Hide(true);

		_objMenuTitle.SetActive(false);
		
		_panelRevenantInfo.Hide(!flag);
		
		if (flag) {
			
			DispMenuBtn(false);
			
			_btnBack.SetActive(false);
			_objBase.SetActive(true);
			
			SetBgColor(BgColor.Blue);

			_panelRevenantInfo.SetInfoByIdx(_selected._heroIdx, true);
		}
	}
#endregion
	
#region PlayDrama
	/// <summary>
	/// The replay object is created once and reused. _objBase is hidden during playback, and the
	/// sub-state waits for the event fade-in.
	/// </summary>
	void ST_PlayDrama_Enter() {
		ResetFlag();

		if (_dramaReplay == null) {
			_dramaReplay = new SeqSubDramaReplay();
		}
		_dramaReplay.PlayDrama(_dramaList, true);

		_objBase.SetActive(false);
		_subStateMachine.SetNextStateImmediate(SubState.WaitEventFadein);
	}
	
	/// <summary>
	/// The replay advances before the sub-state, so IsEnd in SubST_PlayEvent sees this frame's
	/// progress.
	/// </summary>
	void ST_PlayDrama() {
		_dramaReplay.UpdateOutside();
		_subStateMachine.Update();
	}
	
	void ST_PlayDrama_Exit() {
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}
	
	/// <summary>
	/// Waits until an event player exists and its StartEventFlag is false, then finishes the
	/// transition that RequestPlayDrama started.
	/// </summary>
	void SubST_WaitEventFadein() {
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		if (eventPlayer != null && eventPlayer.StartEventFlag == false) {
			SequenceManager.FinishTransition();
			_subStateMachine.SetNextStateImmediate(SubState.PlayEvent);
		}
	}
	
	/// <summary>
	/// When the drama ends, restores the menu BGM, finishes the transition, clears
	/// DataManager.drama, hides the window and returns to _lastState, which SubST_RevenantInfo set.
	/// </summary>
	void SubST_PlayEvent() {
		if (_dramaReplay.IsEnd()) {
			
			Sound.BGM.Stop();
			Sound.BGM.Play("BGM_MENU", 0.0f);

			SequenceManager.FinishTransition();

			DataManager.drama = null;
			DramaWindow.Hide();
			
			_stateMachine.SetNextStateImmediate(_lastState);
		}
	}
#endregion

	void ST_End_Enter() {
		SequenceManager.ChangeSequence(_lastScene);
	}

#region REQUEST
	
	/// <summary>
	/// Every request method follows the same pattern: hide the progress icon, return if the screen
	/// is destroyed, then branch on the result. Here both success and failure reload the card by
	/// idx and return to RevenantInfo; on failure that happens only after the error dialog closes.
	/// </summary>
	void RequestCardLock(long idx, bool isLock) {
		DataManager.accessor.CardLock((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) { // success
				_panelRevenantInfo.SetInfoByIdx(idx, false);
				_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
			} else { // failed
				// The error text includes the numeric result code, formatted from the DP_RESULT
				// value.
				string message = string.Format(Message.Get(Message.Error.PartyCardLockFailed), (int)res);
				SystemWindow.SetErrorWindow((bool r) => {
					if (this == null) {
						return;
					}
					_panelRevenantInfo.SetInfoByIdx(idx, false);
					_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
				}, message, "OK", null);
			}
		}, idx, isLock);
	}

	/// <summary>
	/// After a successful lock change, the list is marked for rebuilding only when it was opened
	/// from the list and the list is in sell mode, because lock state affects the sell sort. The
	/// info panel is then reloaded in both outcomes.
	/// </summary>
	void RequestWeaponLock(long idx, bool isLock) {
		DataManager.accessor.WeaponLock((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) { // success
				if ((_lastState == State.WeaponInfo && _rootState == State.WeaponList) || 
				    _lastState == State.WeaponList) {
					if (PanelWeaponList._mode == PanelWeaponList.Mode.Sell) {
						_changeWeaponList = true;	// 売却のソートに影響するので
					}
				}
				
				_panelWeaponInfo.SetInfoByIdx(idx, _lockEnable);
				_subStateMachine.SetNextStateImmediate(SubState.WeaponInfo);
			} else { // failed
				string message = string.Format(Message.Get(Message.Error.WeaponLockFailed), (int)res);
				SystemWindow.SetErrorWindow((bool r) => {
					if (this == null) {
						return;
					}
					_panelWeaponInfo.SetInfoByIdx(idx, _lockEnable);
					_subStateMachine.SetNextStateImmediate(SubState.WeaponInfo);
				}, message, "OK", null);
			}
		}, idx, isLock);
	}
	
	void RequestWeaponMake(int recipeId) {
		
	}
	
	void RequestWeaponRecycle(long idx) {
		
	}
	
	/// <summary>
	/// Sends character, weapon and slot indexes from WeaponManager.reqParam. On success the weapon
	/// is removed from the user weapon list, the panel shows the result, and both lists are marked
	/// for rebuilding.
	/// </summary>
	void RequestWeaponEquip() {
		WeaponManager.RequestParam param = WeaponManager.reqParam;
		DataManager.accessor.EquipWeapon((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) { // success
				SingletonMonoBehaviour<WeaponManager>.Instance.RemoveWeapon(param.Widx);
				
				_panelWeaponEquip.EquipSuccess(param);
				
				// 戻った時にリスト刷新の合図出しとく
				_changeWeaponList = true;
				_changeWeaponEquip = true;	// 装備適正のソートに影響するので
				
				_subStateMachine.SetNextStateImmediate(SubState.EquipSelect);
			} else { // failed
				string message = string.Format(Message.Get(Message.Error.WeaponEquipFailed), (int)res);
				SystemWindow.SetErrorWindow((bool r) => {
					if (this == null) {
						return;
					}
					_subStateMachine.SetNextStateImmediate(SubState.EquipSelect);
				}, message, "OK", null);
			}
		}, param.Cidx, param.Widx, param.Sidx);
	}
	
	/// <summary>
	/// Used from both the equip screen and Revenant info. The callback checks which top-level state
	/// is current and returns to that screen's selection sub-state. On failure the Revenant panel
	/// reloads the card by Cidx, and the equip panel is reset.
	/// </summary>
	void RequestWeaponChange() {
		WeaponManager.RequestParam param = WeaponManager.reqParam;
		DataManager.accessor.ChangeMainWeapon((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) { // success
				// The RevenantInfo screen is refreshed on success here. The equip screen returns to
				// its selection sub-state.
				if (_stateMachine.CurrentState == State.RevenantInfo) {
					_panelRevenantInfo.ChangeMainWeapon(param.Sidx, true);
					_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
				} else if (_stateMachine.CurrentState == State.WeaponEquip) {
					_subStateMachine.SetNextStateImmediate(SubState.EquipSelect);
				}
				
			} else { // failed
				string message = string.Format(Message.Get(Message.Error.WeaponChangeFailed), (int)res);
				SystemWindow.SetErrorWindow((bool r) => {
					if (this == null) {
						return;
					}
					if (_stateMachine.CurrentState == State.RevenantInfo) {
						_panelRevenantInfo.SetInfoByIdx(param.Cidx, false);
						_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
					} else if (_stateMachine.CurrentState == State.WeaponEquip) {
						_panelWeaponEquip.Reset();
						_subStateMachine.SetNextStateImmediate(SubState.EquipSelect);
					}
				}, message, "OK", null);
			}
		}, param.Cidx, param.Sidx);
	}
	
	/// <summary>
	/// The reward is the money after the sale minus the money before the request. For example,
	/// 12000 before and 15500 after shows 3500, formatted with "#,0" as "3,500". Sold weapons leave
	/// the user list only when the dialog is closed.
	/// </summary>
	void RequestWeaponSell(long[] idxAry) {
		int beforeMoney = DataManager.user.player.GetOwnItem(ItemCode.MONEY);
		DataManager.accessor.SellWeapon((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) { // success
				int reward = DataManager.user.player.GetOwnItem(ItemCode.MONEY) - beforeMoney;
				string detail = "売却しました。\n\n[FFD200]獲得マネー：" + reward.ToString("#,0") + "マネー[-]\n";
				InfoWindow.Show((bool selct) => {
					// 売却済みアイテムを武器リストから削除
					SingletonMonoBehaviour<WeaponManager>.Instance.RemoveWeaponArray(idxAry);
					
					_changeWeaponList = true;
					_subStateMachine.SetNextStateImmediate(SubState.ListSell);
				}, PanelCommonDialog.TitleType.None, string.Empty, detail, "OK", string.Empty, true, true, PanelCommonDialog.WindowType.Type04);
			} else { // failed
				string message = string.Format(Message.Get(Message.Error.WeaponSellFailed), (int)res);
				SystemWindow.SetErrorWindow((bool r) => {
					if (this == null) {
						return;
					}
					// Clears the panel's sell selection so the list is usable again after the
					// error.
					_panelWeaponList.ResetSell();
					
					_subStateMachine.SetNextStateImmediate(SubState.ListSell);
				}, message, "OK", null);
			}
		}, idxAry);
	}

	/// <summary>
	/// Fades to black first and fetches the drama inside the fade callback. On success the
	/// transition stays open until SubST_WaitEventFadein finishes it. A failure, or an OK result
	/// with an empty list, finishes the transition immediately and returns to the saved sub-state
	/// after the dialog closes.
	/// </summary>
	void RequestPlayDrama(int questId) {
		SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				DataManager.accessor.getDramaData((DP_RESULT res, List<daDrama>dramaList) => {
					SequenceManager.ShowProgressIcon(false);
					if (this == null) {
						return;
					}
					if (res == DP_RESULT.OK && dramaList.Count > 0) {
						_dramaList = dramaList;
						_stateMachine.SetNextStateImmediate(State.PlayDrama);
					} else {
						string message = string.Format(Message.Get(Message.Error.PartyGetDramaFailed), (int)res);
						SequenceManager.FinishTransition();
						SystemWindow.SetErrorWindow((bool r) => {
							if (this == null) {
								return;
							}
							DataManager.drama = null;
							_subStateMachine.SetNextStateImmediate(_lastSubState);
						}, message, "OK", null);
					}
				}, questId);
		}, FaderType.Black);
	}
#endregion
	
#region PANELS
	/// <summary>
	/// The top-level state is checked first. The default branch titles the three list tabs by
	/// sub-state, and other sub-states keep the old text. The title's position tweens then restart.
	/// </summary>
	void ChangeMenuTitle() {
		switch (_stateMachine.CurrentState) {
		default:
			switch (_subStateMachine.CurrentState) {
			case SubState.List:
				_menuTitleTxt.text = "WEAPON";
				break;
			case SubState.ListEquip:
				_menuTitleTxt.text = "WEAPON SET";
				break;
			case SubState.ListSell:
				_menuTitleTxt.text = "SELL WEAPON";
				break;
			}
			break;
		case State.RecipeList:
			_menuTitleTxt.text = "製作";
			break;
		case State.MaterialList:
			_menuTitleTxt.text = "素材";
			break;
		}
		
		var tweens = _objMenuTitle.GetComponentsInChildren<TweenPosition>();
		if (tweens != null) {
			foreach (var item in tweens) {
				item.ResetToBeginning();
				item.PlayForward();
			}
		}
	}
	
	enum BgColor {
		Gray,
		Orange,
		Blue,
		Purple,
		Max
	}
	
	/// <summary>
	/// Channels are written as 0 to 255 and divided by 255f; for example, Blue's 123 / 255 gives
	/// about 0.482. Gray sets plain white, and Max leaves the color unchanged.
	/// </summary>
	void SetBgColor(BgColor col) {
		switch (col) {
		case BgColor.Gray:
			_bgTexture.color = new Color(1f, 1f, 1f);
			break;
		case BgColor.Orange:
			_bgTexture.color = new Color(1f, 84 / 255f, 0, 1f);
			break;
		case BgColor.Blue:
			_bgTexture.color = new Color(0, 123 / 255f, 1f, 1f);
			break;
		case BgColor.Purple:
			_bgTexture.color = new Color(170 / 255f, 158 / 255f, 1f, 1f);
			break;
		}
	}
	
	/// <summary>
	/// Buttons 1 to 3 name their handlers as strings. They were initialized with this gameObject in
	/// ST_Preload_Exit.
	/// </summary>
	void SetMenuBtn() {
		_btnMenu[0].gameObject.SetActive(false);
		_btnMenu[1].SetInfo(string.Empty, "EventClickMenu02", enabled, false);
		_btnMenu[2].SetInfo(string.Empty, "EventClickMenu03", enabled, false);
		_btnMenu[3].SetInfo(string.Empty, "EventClickMenu04", enabled, false);
	}
	
	/// <summary>
	/// Toggles buttons 1 to 3 together. For the current tab's button the two trailing flags are
	/// swapped compared with the other two buttons. Other sub-states leave the labels as they were.
	/// </summary>
	void DispMenuBtn(bool flag) {
		for (int i=1; i<4; ++i) {
			_btnMenu[i].gameObject.SetActive(flag);
		}
		
		switch (_subStateMachine.CurrentState) {
		case SubState.List:
			_btnMenu[1].SetInfo("武器セット", "EventClickMenu02", true, false);
			_btnMenu[2].SetInfo("武器一覧", "EventClickMenu03", false, true);
			_btnMenu[3].SetInfo("武器売却", "EventClickMenu04", true, false);
			break;
		case SubState.ListEquip:
			_btnMenu[1].SetInfo("武器セット", "EventClickMenu02", false, true);
			_btnMenu[2].SetInfo("武器一覧", "EventClickMenu03", true, false);
			_btnMenu[3].SetInfo("武器売却", "EventClickMenu04", true, false);
			break;
		case SubState.ListSell:
			_btnMenu[1].SetInfo("武器セット", "EventClickMenu02", true, false);
			_btnMenu[2].SetInfo("武器一覧", "EventClickMenu03", true, false);
			_btnMenu[3].SetInfo("武器売却", "EventClickMenu04", false, true);
			break;
		}
	}

		#region Sort
	void SetArrowInfoCB(ArrowParameter param) {
			_arrow.SetParam(param);
		}
	
	/// <summary>
	/// Does nothing if the sort panel is already open, so a second click cannot reset it.
	/// </summary>
	void OpenWeaponSortPanelCB(WeaponManager.ListType type) {
		if (!_panelSortWeapon.gameObject.activeSelf) {
			_panelSortWeapon.gameObject.SetActive(true);
			_panelSortWeapon.SetInfo(type);
		}
	}
	
	/// <summary>
	/// When the sort changed while on the list, the sub-state is bounced to None and back. This
	/// re-runs the tab's enter method and rebuilds the list without going through ResetFlag.
	/// </summary>
	void CloseWeaponSortPanelCB(bool change) {
		_panelSortWeapon.gameObject.SetActive(false);
		
		if (change) {
			var current = _subStateMachine.CurrentState;
			if (_stateMachine.CurrentState == State.WeaponList) {
				_changeWeaponList = true;
				// フラグはメニューの戻りなどに影響するので状態設定作り直さず
				_subStateMachine.SetNextStateImmediate(SubState.None);
				_subStateMachine.SetNextStateImmediate(current);
			}
		}
	}
	
	void OpenCardSortPanelCB(PartyManager.ListType type) {
		if (!_panelSortCard.gameObject.activeSelf) {
			_panelSortCard.gameObject.SetActive(true);
			_panelSortCard.SetInfo(type);
		}
	}
	
	/// <summary>
	/// A changed card sort rebuilds the Revenant list only while the equip screen is active.
	/// </summary>
	void CloseCardSortPanelCB(bool change) {
		_panelSortCard.gameObject.SetActive(false);
		
		if (change) {
			if (_stateMachine.CurrentState == State.WeaponEquip) {
				_panelWeaponEquip.CreateRevenantList(true);
			}
		}
	}
		#endregion

	/// <summary>
	/// Treated as exit, so SubST_EquipSelect returns to the list.
	/// </summary>
	void OnClickEquipFinishCB() {
		_onClickExit = true;
	}
		#region PanelWeaponEquip
	void ReqChangeWeaponCB() {
		_reqChangeWeapon = true;
	}
	
	void ReqEquipWeaponCB() {
		_reqEquipWeapon = true;
	}
		#endregion
		#region PanelWeaponList
	/// <summary>
	/// The array is kept until SubST_ReqSell_Enter sends it.
	/// </summary>
	void ReqWeaponSellCB(long[] array) {
		_selected._weaponIdxArray = array;
		_reqSellWeapon = true;
	}
		#endregion
		#region PanelWeaponInfo
	void ReqWeaponRecycleCB(long idx) {
		_selected._weaponIdx = idx;
		_reqRecycleWeapon = true;
	}
	/// <summary>
	/// Lock and unlock callbacks store the target and play the confirm sound; the request itself is
	/// sent on the next sub-state update.
	/// </summary>
	void ReqWeaponLockCB(long idx) {
		_selected._weaponIdx = idx;
		_reqLockWeapon = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
	void ReqWeaponUnLockCB(long idx) {
		_selected._weaponIdx = idx;
		_reqUnLockWeapon = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
		#endregion
		#region PanelRevenantInfo
	void ReqCardLockCB(long idx) {
		_selected._heroIdx = idx;
		_reqLockCard = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
	void ReqCardUnLockCB(long idx) {
		_selected._heroIdx = idx;
		_reqUnLockCard = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
		#endregion
	/// <summary>
	/// Both weapon callbacks record the index, which the equip and info panels read on entry.
	/// </summary>
	void OnClickWeaponCB(WeaponListItem item) {
		_selected._weaponIdx = item.Idx;
		_onClickWeapon = true;
	}

	void OnLongTouchWeaponCB(WeaponListItem item) {
		_selected._weaponIdx = item.Idx;
		_onLongTouchWeapon = true;
	}
	
	/// <summary>
	/// Unlike the other callbacks, this switches the top-level state directly instead of setting a
	/// flag.
	/// </summary>
	void GoRevenantInfoCB(CardListItem item) {
		_selected._heroIdx = item.GetCardInfo().idx;
		_stateMachine.SetNextStateImmediate(State.RevenantInfo);
	}

	void OnFinishedWeaponMakeEffect() {
		_stateMachine.SetNextStateImmediate(State.WeaponInfo);
	}
	
	/// <summary>
	/// Does nothing while the map reports a search in progress. Otherwise it sets the map's quest
	/// values and ends this screen, which returns to _lastScene.
	/// </summary>
	void ReqJumpQuestCB() {
		if (!SeqMap.IsInSearch()) {
			Sound.SE.PlaySE(PartyConstants.kSeFix);
			SeqMap.SetBondQuestStaticValues();
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}
	
	void ReqPlayDramaCB(int questID) {
		_selected._questId = questID;
		_reqPlayDrama = true;
		
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

#endregion
	
#region Event Trigger
	/// <summary>
	/// Shared by the back button and several panels' exit callbacks; each sub-state decides where
	/// exit leads.
	/// </summary>
	void EventClickExit() {
		_onClickExit = true;
		Sound.SE.PlaySE(PartyConstants.kSeExit);
	}
	void EventClickMenu02() {
		_onClickMenu02 = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
	void EventClickMenu03() {
		_onClickMenu03 = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}
	void EventClickMenu04() {
		_onClickMenu04 = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

#endregion

#region BUTTON GET
	public PartyMenuItem GetMenuItem(int idx) {
		return _btnMenu[idx];
	}
	
	/// <summary>
	/// These accessors return null until the matching panel has been created on its state's first
	/// entry.
	/// </summary>
	public WeaponListItem GetWeaponListItem(int id) {
		return _panelWeaponList != null? _panelWeaponList.GetWeaponListItem(id) : null;
	}
	
	public CardListItem GetCardListItem(int id) {
		return _panelWeaponEquip != null? _panelWeaponEquip.GetCardListItem(id) : null;
	}
	
	public WeaponIcon GetEquipSlot(int idx) {
		return _panelWeaponEquip != null? _panelWeaponEquip.GetEquipSlot(idx) : null;
	}

	public GameObject GetEquipBtn() {
		return _panelWeaponEquip != null? _panelWeaponEquip.GetEquipBtn() : null;
	}
	public GameObject GetEquipCloseBtn() {
		return _panelWeaponEquip != null? _panelWeaponEquip.GetEquipCloseBtn() : null;
	}
	public GameObject GetEquipConfirmBtn() {
		return _panelWeaponEquip != null? _panelWeaponEquip.GetEquipConfirmBtn() : null;
	}

	public GameObject GetExitBtn() {
		return _btnBack;
	}
	
	public GameObject GetWeaponInfoExitBtn() {
		return _panelWeaponInfo != null? _panelWeaponInfo.GetExitBtn() : null;
	}

	/// <summary>
	/// This screen builds no recipe list or make confirm window (RequestWeaponMake sends nothing),
	/// so there is nothing to point at.
	/// </summary>
	public RecipeListItem GetRecipeListItem(int id) {
		return null;
	}

	public GameObject GetCreateWeaponOKBtn() {
		return null;
	}
	
#endregion

#region CHECK
	/// <summary>
	/// Each check returns false unless its panel's state is current, so a hidden panel never
	/// reports itself as ready.
	/// </summary>
	public bool IsEndWeaponListFadeIn() {
		if (_stateMachine.CurrentState == State.WeaponList) {
			return _panelWeaponList.IsEndFadeIn();
		}
		return false;
	}
	
	public bool IsEndEquipListFadeIn() {
		if (_stateMachine.CurrentState == State.WeaponEquip) {
			return _panelWeaponEquip.IsEndFadeIn();
		}
		return false;
	}

	public bool IsEndWeaponInfoFadeIn() {
		if (_stateMachine.CurrentState == State.WeaponInfo) {
			return _panelWeaponInfo.IsEndFadeIn();
		}
		return false;
	}

	/// <summary>
	/// The recipe list and the make effect are never entered as states here, so these stay false.
	/// </summary>
	public bool IsEndRecipeListFadeIn() {
		return false;
	}

	public bool IsEndMakeEffectFadeIn() {
		return false;
	}

	public bool IsOpenCreateConfirmWindow() {
		return false;
	}

	public bool IsOpenEquipWindow() {
		if (_stateMachine.CurrentState == State.WeaponEquip) {
			return _panelWeaponEquip.IsOpenEquipWindow();
		}
		return false;
	}

	public bool IsOpenEquipConfirmWindow() {
		if (_stateMachine.CurrentState == State.WeaponEquip) {
			return _panelWeaponEquip.IsOpenEquipConfirmWindow();
		}
		return false;
	}

	public bool IsOpenEquipResultWindow() {
		if (_stateMachine.CurrentState == State.WeaponEquip) {
			return _panelWeaponEquip.IsOpenEquipResultWindow();
		}
		return false;
	}

#endregion

	/// <summary>
	/// Returns true when a back press was consumed, and callers then skip this frame's flag checks.
	/// An open weapon sort panel is closed first, then an open card sort panel. Otherwise the press
	/// sets _onClickExit, which the sub-state handles on the next frame.
	/// </summary>
	bool CheckAndroidBackKey()
	{
		if(!SequenceManager.IsAndroidBack(false))
			return false;

		if(_panelSortWeapon.gameObject.activeSelf)
		{
			CloseWeaponSortPanelCB(false);
			return true;
		}
		else
		if(_panelSortCard.gameObject.activeSelf)
		{
			CloseCardSortPanelCB(false);
			return true;
		}

		_onClickExit = true;
		return true;
	}
}
