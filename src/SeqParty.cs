/*
 * Runs the party and revenant management scene with two nested state machines. The top-level State
 * chooses which panel is shown, and the SubState machine, ticked only from inside some top-level
 * handlers, polls input flags and starts server requests. Panel callbacks only record a selection
 * in _selected and raise a flag, and the current sub state reacts on its next update. Each
 * screen's enter pushes a (State, SubState) pair onto _history, which RemoveHistory and
 * ResumeLastSubState use for back navigation and for recovery after dialogs. Server calls go
 * through DataManager.accessor, and their callbacks move the sub or top state on once the reply
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GreatBattle;
using MiniJSON;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// ST_PartyEdit_Enter uses GetComponent to fetch SeqPartyTutorial from this same GameObject when a
/// tutorial is running, so that component has to sit beside this one.
/// </summary>
public class SeqParty : MonoBehaviour
{
	/// <summary>
	/// The integer value of each member indexes _headlineSpriteNameTbl and the first dimension of
	/// _menuTextTbl. Both tables have 14 rows (None through ComposeEffect), so SetMenuBtn returns
	/// early for PlayDrama and later members, and inserting or reordering members shifts which row
	/// each state reads.
	/// </summary>
	private enum State
	{
		None,
		Preload,
		PartyEdit,
		ChangeEquip,
		CharaChange,
		RevenantChange,
		RevenantList,
		RevenantInfo,
		RevenantCompose,
		PotentialSelect,
		PotentialRelease,
		CharaList,
		CharaInfo,
		ComposeEffect,
		PlayDrama,
		GreatBattleEntry,
		End
	}

	/// <summary>
	/// Read from the static _mode by SetStartState to choose the first screen and by
	/// ST_RevenantList_Enter to choose the first sub state. OnDestroy resets it to Party.
	/// </summary>
	public enum Mode
	{
		Party,
		Compose,
		Potential,
		SellOnly,
		Max
	}

	/// <summary>
	/// Passed to PanelRevenantList.CreateList and ChangeMenuTitle. List has value 0, which
	/// ChangeActivePanelRevenantList tests as "subMode != 0".
	/// </summary>
	public enum SubMode
	{
		None,
		List,
		Reinforce,
		Sell,
		Potential,
		Max
	}

	/// <summary>
	/// Sub steps inside one screen. The Req* members register only an enter handler that starts a
	/// server request, and the request's callback chooses the next sub state.
	/// </summary>
	private enum SubState
	{
		None,
		Edit,
		RevenantList,
		RevenantBase,
		RevenantChange,
		RevenantPotential,
		RevenantSell,
		RevenantInfo,
		PotentialSelect,
		CharaInfo,
		ComposeSelect,
		ReqPartySet,
		ReqCompose,
		ReqChange,
		ReqLockCard,
		ReqUnLockCard,
		ReqSellCard,
		ReqJumpQuest,
		ReqPlayDrama,
		ReqRelease,
		ReqRecover,
		WaitEventFadein,
		PlayEvent,
		EditPartyName
	}

	/// <summary>
	/// Tells ChangeActivePanelRevenantInfo which index in _selected to show: None uses _heroIdx,
	/// Material uses _iconIdx, and Potential uses _potentialHeroIdx.
	/// </summary>
	private enum SelectedType
	{
		None,
		Material,
		Potential
	}

	/// <summary>
	/// Tint choices that SetBgColor applies to _bgTexture.color.
	/// </summary>
	private enum BgColor
	{
		Gray,
		Orange,
		Blue,
		Purple,
		Max
	}

	/// <summary>
	/// One back-stack entry. It stores the top-level state and the sub state that were current when
	/// RecordHistory ran.
	/// </summary>
	private class StateHistory
	{
		public State _state;

		public SubState _subState;

		public StateHistory(State state, SubState sub)
		{
			_state = state;
			_subState = sub;
		}
	}

	/// <summary>
	/// Holds what the most recent panel callback picked, for the sub state that handles the
	/// matching flag. Index fields use -1 for nothing selected.
	/// </summary>
	private class SelectedItem
	{
		public int _questId;

		public SelectedType _type;

		public long _iconIdx;

		public long _charaIdx;

		public long _heroIdx;

		public long _potentialHeroIdx;

		public long _recoverHeroIdx;

		public long _lockHeroIdx;

		public long[] _heroIdxArray;

		public PartyManager.ListType _listType;

		public PotentialReleaseParam _potentialParam;

		public SelectedItem()
		{
			Init();
		}

		/// <summary>
		/// Restores every field to its unselected value. _listType uses ListType.Max as the empty
		/// marker, and the array and release parameter are set to null.
		/// </summary>
		public void Init()
		{
			_questId = -1;
			_iconIdx = -1L;
			_charaIdx = -1L;
			_lockHeroIdx = -1L;
			_potentialHeroIdx = -1L;
			_recoverHeroIdx = -1L;
			_heroIdx = -1L;
			_heroIdxArray = null;
			_listType = PartyManager.ListType.Max;
			_potentialParam = null;
		}
	}

	/// <summary>
	/// Prefab paths passed to Resources.Load the first time each panel's state is entered. The
	/// instance is then parented under the matching _null* anchor.
	/// </summary>
	private const string kPathPartyCharaSelect = "2D_WC/Prefab/Party/Panel_PartyCharaSelect";

	private const string kPathPartyRevenantSelect = "2D_WC/Prefab/Party/Panel_PartyRevenantSelect";

	private const string kPathRevenantList = "2D_WC/Prefab/Party/Panel_RevenantList";

	private const string kPathRevenantCompose = "2D_WC/Prefab/Party/Panel_RevenantCompose";

	private const string kPathRevenantInfo = "2D_WC/Prefab/Party/Panel_RevenantInfo";

	private const string kPathCharaList = "2D_WC/Prefab/Party/Panel_CharaList";

	public const string kPathCharaInfo = "2D_WC/Prefab/Party/Panel_CharaInfo";

	private const string kPathCardCompose = "2D_WC/Prefab/Party/Panel_CardCompose";

	private const string kPathPotentialSelect = "2D_WC/Prefab/Party/Panel_PotentialAbilityList";

	private const string _headlineBgWeaponList = "pat_title_base_orange";

	private const string _headlineBgWeaponMake = "pat_title_base_orange";

	private const string _headlineBgRevenat = "pat_title_base_sub";

	private const string _headlineBgRelater = "pat_title_base_rewriter";

	private const string _headlineBgMainParty = "pat_title_base_orange";

	/// <summary>
	/// Sprite name that OnChangeCurrentDeckCB puts on the title base when the focused deck is not
	/// the main party.
	/// </summary>
	private const string _headlineBgSubParty = "pat_title_base_Blue";

	private const string _ptnRevenant = "レブナント一覧";

	private const string _ptnRelater = "リライター一覧";

	private const string _ptnChangeEquip = "装備変更";

	private const string _ptnEndEquip = "変更終了";

	/// <summary>
	/// Headline sprite for each state, indexed by (int)State. An empty entry makes SetMenuBtn
	/// deactivate _objMenuTitle for that state. A non-empty entry becomes _menuTitleBase.spriteName
	/// before the per-state title text and colour are set.
	/// </summary>
	private readonly string[] _headlineSpriteNameTbl = new string[14]
	{
		string.Empty,
		string.Empty,
		string.Empty,
		string.Empty,
		"pat_title_base_rewriter",
		"pat_title_base_sub",
		"pat_title_base_sub",
		string.Empty,
		"pat_title_base_sub",
		"pat_title_base_sub",
		string.Empty,
		"pat_title_base_rewriter",
		string.Empty,
		string.Empty
	};

	/// <summary>
	/// Menu labels indexed by [(int)State, button]. With SubState.None, SetMenuItem turns on
	/// _btnMenu[button] for each non-empty cell and gives it the handler name "EventClickMenu0"
	/// plus (button + 1). For example, row 2 (PartyEdit) fills columns 1 and 2, which wires buttons
	/// to EventClickMenu02 and EventClickMenu03, and SubST_Edit turns those into RevenantList and
	/// CharaList.
	/// </summary>
	private readonly string[,] _menuTextTbl = new string[14, 4]
	{
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, "レブナント一覧", "リライター一覧", string.Empty },
		{ string.Empty, "レブナント一覧", "リライター一覧", string.Empty },
		{ string.Empty, "レブナント一覧", "リライター一覧", "変更終了" },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty },
		{ string.Empty, string.Empty, string.Empty, string.Empty }
	};

	public Camera _camera;

	public PanelPartyList _panelPartyList;

	public UITweener _fade;

	public UIInput _uiInput;

	public PanelSortCard _panelSortCard;

	public PartyMenuItem[] _btnMenu;

	public GameObject _objBtnMainParty;

	public GameObject _objBtnSubParty;

	public GameObject _objBtnDisableParty;

	public GameObject _objBtnCircle;

	public GameObject _objDetailCardCamera;

	public GameObject _deckInfo;

	public GameObject _costInfo;

	public GameObject _numInfo;

	public GameObject _btnBack;

	public GameObject _objMenuTitle;

	public GameObject _objMenuTitleCircle;

	public GameObject _objBase;

	public GameObject _objFade;

	/// <summary>
	/// Parent anchors under which each panel prefab is instantiated with NGUITools.AddChild the
	/// first time its state is entered. The instances are then kept and only toggled active or
	/// hidden.
	/// </summary>
	public GameObject _nullPartyCharaSelect;

	public GameObject _nullPartyRevenantSelect;

	public GameObject _nullRevenantList;

	public GameObject _nullRevenantInfo;

	public GameObject _nullRevenantCompose;

	public GameObject _nullPotentialSelect;

	public GameObject _nullPotentialRelease;

	public GameObject _nullCharaList;

	public GameObject _nullCharaInfo;

	public GameObject _nullComposeEffect;

	public GuideArrow _arrow;

	public UILabel _costNum;

	public UILabel _ownedNum;

	public UILabel _menuTitleTxt;

	public UISprite _menuTitleBase;

	public UISprite _circle;

	public UISprite _circleBase;

	public UITexture _bgTexture;

	/// <summary>
	/// Static so it can be set before this scene loads. OnDestroy resets it together with _EventID
	/// and _EventType.
	/// </summary>
	public static Mode _mode = Mode.Party;

	/// <summary>
	/// Set in Awake to the current great battle id when TransitionManager reports party editing for
	/// a great battle, and reset to -1 in OnDestroy.
	/// </summary>
	public static int _EventID = -1;

	public static DispTDEventInfo.EventType _EventType = DispTDEventInfo.EventType.None;

	private static readonly Color _headlineMainPartyColor = new Color(254f / 255f, 182f / 255f, 0f / 255f);

	private static readonly Color _headlineSubPartyColor = new Color(0.3137255f, 0.61960787f, 1f);

	private static readonly Color _headlineRevenantColor = new Color(31f / 255f, 192f / 255f, 141f / 255f);

	private static readonly Color _headlineRelaterColor = new Color(254f / 255f, 182f / 255f, 0f / 255f);

	/// <summary>
	/// Dirty flags. True means the matching panel rebuilds its list from data the next time it is
	/// shown, and the show routine clears the flag. They start true so the first show builds fully,
	/// and success callbacks of server requests set them again after data changes.
	/// </summary>
	private bool _changeCharaList = true;

	private bool _changeCharaSelectList = true;

	private bool _changeRevenantList = true;

	private bool _changeRevenantInfo = true;

	private bool _changeRevenantComposeList = true;

	private bool _changeRevenantSelectList = true;

	/// <summary>
	/// Top-level screen machine. Update ticks it every frame, and its update handlers decide
	/// whether the sub state machine runs.
	/// </summary>
	private StateMachine<State> _stateMachine;

	/// <summary>
	/// One sub state machine shared by every screen. It is updated only from top-level handlers
	/// that call _subStateMachine.Update, so a sub state left over from a screen without such a
	/// call does nothing.
	/// </summary>
	private StateMachine<SubState> _subStateMachine;

	/// <summary>
	/// Back stack of screens. Sub-state or state enter routines push onto it, RemoveHistory pops
	/// the trailing entries of the current state, and ResumeLastSubState re-enters the newest
	/// entry's sub state.
	/// </summary>
	private List<StateHistory> _history;

	/// <summary>
	/// Deck index currently shown and edited. CreatePartyData loads it from local save and clamps
	/// it, OnChangeCurrentDeckCB updates it, and RequestSetParty writes it back to local save when
	/// that deck is valid.
	/// </summary>
	private int _curPartyIdx = -1;

	/// <summary>
	/// Created in CreatePartyData and shared with every panel through its InitDesc. The panels
	/// depend on it being non-null when their state is first entered.
	/// </summary>
	private PartyManager _partyManager;

	private SelectedItem _selected = new SelectedItem();

	private SeqSubDramaReplay _dramaReplay;

	private List<daDrama> _dramaList;

	private SeqPartyTutorial _partyTutorial;

	private PanelPartyCharaSelect _panelPartyCharaSelect;

	private PanelPartyRevenantSelect _panelPartyRevenantSelect;

	private PanelRevenantList _panelRevenantList;

	private PanelRevenantInfo _panelRevenantInfo;

	private PanelRevenantCompose _panelRevenantCompose;

	private PanelCharaList _panelCharaList;

	private PanelCharaInfo _panelCharaInfo;

	private PanelCardCompose _panelCardCompose;

	private PanelPotentialSelect _panelPotentialSelect;

	private PanelPotentialRelease _panelPotentialRelease;

	/// <summary>
	/// When true, the party list panel rebuilds on the next ChangeActivePanelPartyList(true).
	/// Success callbacks that change cards or weapons set it.
	/// </summary>
	private bool _changePartyList;

	/// <summary>
	/// Set when a drama replay ends so the next info-panel show keeps the content it already has
	/// instead of reloading by index. The show routine clears it after one use.
	/// </summary>
	private bool _bViaDramaReplay;

	private int _maxPartyCost;

	private int _curPartyCost;

	private int _maxCardNum;

	private int _curCardNum;

	/// <summary>
	/// Input flags written by panel and button callbacks. ResetFlag clears them on each top-level
	/// state enter, and the active sub state checks them in a fixed priority order every frame.
	/// </summary>
	private bool _onClickExit;

	private bool _onClickSort;

	private bool _onClickMenu01;

	private bool _onClickMenu02;

	private bool _onClickMenu03;

	private bool _onClickMenu04;

	private bool _onClickHero;

	private bool _onLongTouchHero;

	private bool _onClickChara;

	private bool _onLongTouchChara;

	private bool _onEffectEnd;

	private bool _reqCompose;

	private bool _reqChangeWeapon;

	private bool _reqLockCard;

	private bool _reqUnLockCard;

	private bool _reqSellCard;

	private bool _reqJumpQuest;

	private bool _reqPlayDrama;

	private bool _reqRelease;

	private bool _reqRecover;

	/// <summary>
	/// Name of the sequence active before this one. ST_End_Enter returns to it, and the great
	/// battle flow compares it with "Battle" to choose the retry path.
	/// </summary>
	private string _lastScene;

	private bool _viaCharaChange;

	/// <summary>
	/// Becomes true once SequenceManager reports the loading transition state as Max and stays
	/// true. IsMenuBtnEnable uses it to ignore exit and menu taps while the scene is still fading
	/// in.
	/// </summary>
	private bool _menuBtnEnable;

	/// <summary>
	/// Registers states before anything can call SetNextStateImmediate. It also caches the previous
	/// sequence name while it is still the last one, and hides the base, the arrow and the party
	/// list until LoadPrefab finishes.
	/// </summary>
	private void Awake()
	{
		SetupState();
		_lastScene = SequenceManager.GetLastSequenceName();
		_objBase.gameObject.SetActive(false);
		_arrow.Hide(true);
		_panelPartyList.Hide(true);
		_history = new List<StateHistory>();
		RegisterEventTrigger.SetClick(_objBtnSubParty, new EventDelegate(EventClickMainParty));
		RegisterEventTrigger.SetClick(_btnBack, new EventDelegate(EventClickExit));
		// For great battle party editing, the name field's collider is disabled so it cannot be
		// focused. The event type and id are also recorded in the statics.
		if (TransitionManager.GetInstance().isEditParty)
		{
			_uiInput.GetComponent<BoxCollider>().enabled = false;
			_EventType = DispTDEventInfo.EventType.GreatBattle;
			_EventID = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
		}
	}

	/// <summary>
	/// Moves the detail card camera's object tree back onto the "DetailCard" layer.
	/// SubST_WaitEventFadein calls this once the drama event has started.
	/// </summary>
	private void LayerRefresh()
	{
		int num = LayerMask.NameToLayer("DetailCard");
		_objDetailCardCamera.SetLayerRecursively(num);
	}

	/// <summary>
	/// Registers enter, update and exit handlers, where null means there is no handler. Preload,
	/// GreatBattleEntry and End have no update handler, so they stay put until a coroutine or a
	/// server callback changes state.
	/// </summary>
	private void SetupState()
	{
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None, null, null, null);
		_stateMachine.Add(State.Preload, ST_Preload_Enter, null, null);
		_stateMachine.Add(State.PartyEdit, ST_PartyEdit_Enter, ST_PartyEdit, ST_PartyEdit_Exit);
		_stateMachine.Add(State.CharaChange, ST_CharaChange_Enter, ST_CharaChange, ST_CharaChange_Exit);
		_stateMachine.Add(State.RevenantChange, ST_RevenantChange_Enter, ST_RevenantChange, ST_RevenantChange_Exit);
		_stateMachine.Add(State.RevenantList, ST_RevenantList_Enter, ST_RevenantList, ST_RevenantList_Exit);
		_stateMachine.Add(State.RevenantInfo, ST_RevenantInfo_Enter, ST_RevenantInfo, ST_RevenantInfo_Exit);
		_stateMachine.Add(State.RevenantCompose, ST_RevenantCompose_Enter, ST_RevenantCompose, ST_RevenantCompose_Exit);
		_stateMachine.Add(State.PotentialSelect, ST_PotentialSelect_Enter, ST_PotentialSelect, ST_PotentialSelect_Exit);
		_stateMachine.Add(State.CharaList, ST_CharaList_Enter, ST_CharaList, ST_CharaList_Exit);
		_stateMachine.Add(State.CharaInfo, ST_CharaInfo_Enter, ST_CharaInfo, ST_CharaInfo_Exit);
		_stateMachine.Add(State.ComposeEffect, ST_ComposeEffect_Enter, ST_ComposeEffect, ST_ComposeEffect_Exit);
		_stateMachine.Add(State.PotentialRelease, ST_PotentialRelease_Enter, ST_PotentialRelease, ST_PotentialRelease_Exit);
		_stateMachine.Add(State.PlayDrama, ST_PlayDrama_Enter, ST_PlayDrama, ST_PlayDrama_Exit);
		_stateMachine.Add(State.GreatBattleEntry, ST_GreatBattleEntry_Enter, null, null);
		_stateMachine.Add(State.End, ST_End_Enter, null, null);
		_subStateMachine = new StateMachine<SubState>(SubState.None, ToString());
		_subStateMachine.Add(SubState.None, null, null, null);
		_subStateMachine.Add(SubState.Edit, SubST_Edit_Enter, SubST_Edit, null);
		_subStateMachine.Add(SubState.RevenantList, SubST_RevenantList_Enter, SubST_RevenantList, null);
		_subStateMachine.Add(SubState.RevenantBase, SubST_RevenantBase_Enter, SubST_RevenantBase, null);
		_subStateMachine.Add(SubState.RevenantChange, SubST_RevenantChange_Enter, SubST_RevenantChange, null);
		_subStateMachine.Add(SubState.RevenantPotential, SubST_RevenantPotential_Enter, SubST_RevenantPotential, null);
		_subStateMachine.Add(SubState.RevenantSell, SubST_RevenantSell_Enter, SubST_RevenantSell, null);
		// RevenantInfo, PotentialSelect, CharaInfo and ComposeSelect have no enter handler,
		// because their top-level state's enter already showed and filled the panel before
		// selecting them.
		_subStateMachine.Add(SubState.RevenantInfo, null, SubST_RevenantInfo, null);
		_subStateMachine.Add(SubState.PotentialSelect, null, SubST_PotentialSelect, null);
		_subStateMachine.Add(SubState.CharaInfo, null, SubST_CharaInfo, null);
		_subStateMachine.Add(SubState.ComposeSelect, null, SubST_ComposeSelect, null);
		_subStateMachine.Add(SubState.ReqPartySet, SubST_ReqPartySet_Enter, null, null);
		_subStateMachine.Add(SubState.ReqCompose, SubST_ReqCompose_Enter, null, null);
		_subStateMachine.Add(SubState.ReqChange, SubST_ReqChange_Enter, null, null);
		_subStateMachine.Add(SubState.ReqLockCard, SubST_ReqLockCard_Enter, null, null);
		_subStateMachine.Add(SubState.ReqUnLockCard, SubST_ReqUnLockCard_Enter, null, null);
		_subStateMachine.Add(SubState.ReqSellCard, SubST_ReqSellCard_Enter, null, null);
		_subStateMachine.Add(SubState.ReqJumpQuest, SubST_ReqJumpQuest_Enter, null, null);
		_subStateMachine.Add(SubState.ReqPlayDrama, SubST_ReqPlayDrama_Enter, null, null);
		_subStateMachine.Add(SubState.ReqRelease, SubST_ReqRelease_Enter, null, null);
		_subStateMachine.Add(SubState.ReqRecover, SubST_ReqRecover_Enter, null, null);
		_subStateMachine.Add(SubState.WaitEventFadein, null, SubST_WaitEventFadein, null);
		_subStateMachine.Add(SubState.PlayEvent, null, SubST_PlayEvent, null);
		_subStateMachine.Add(SubState.EditPartyName, SubST_EditPartyName_Enter, SubST_EditPartyName, null);
	}

	/// <summary>
	/// Entering Preload starts the LoadPrefab coroutine, which ends by calling SetStartState.
	/// </summary>
	private void Start()
	{
		_stateMachine.SetNextStateImmediate(State.Preload);
	}

	/// <summary>
	/// Only the top-level machine is ticked here. Sub states advance through the top-level update
	/// handlers that forward to _subStateMachine.Update.
	/// </summary>
	private void Update()
	{
		_stateMachine.Update();
		_arrow.UpdateArrow();
		if (!_menuBtnEnable && SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)
		{
			_menuBtnEnable = true;
		}
	}

	/// <summary>
	/// Returns true when the Android back key was handled this frame, so the caller skips its other
	/// checks. If the sort panel is open it is closed without applying a change. If an InfoWindow
	/// is showing the key is swallowed. Otherwise _onClickExit is set and is acted on next frame,
	/// bypassing the IsMenuBtnEnable gate and the exit sound that EventClickExit uses.
	/// </summary>
	private bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack(false))
		{
			return false;
		}
		if (_panelSortCard.gameObject.activeSelf)
		{
			CloseCardSortPanelCB(false);
		}
		else
		{
			if (InfoWindow.IsShow())
			{
				return true;
			}
			_onClickExit = true;
		}
		return true;
	}

	/// <summary>
	/// _onClickSort is not cleared here. It is cleared only where a sub state consumes it.
	/// </summary>
	private void ResetFlag()
	{
		_onClickExit = false;
		_onClickMenu01 = false;
		_onClickMenu02 = false;
		_onClickMenu03 = false;
		_onClickMenu04 = false;
		_onClickHero = false;
		_onLongTouchHero = false;
		_onClickChara = false;
		_onLongTouchChara = false;
		_onEffectEnd = false;
		_reqCompose = false;
		_reqChangeWeapon = false;
		_reqLockCard = false;
		_reqUnLockCard = false;
		_reqSellCard = false;
		_reqJumpQuest = false;
		_reqPlayDrama = false;
		_reqRelease = false;
		_reqRecover = false;
	}

	/// <summary>
	/// Restarts the fade tween from its first frame. Every screen's exit handler calls it so each
	/// screen change plays the fade.
	/// </summary>
	private void FadeOut()
	{
		_objFade.SetActive(true);
		_fade.ResetToBeginning();
		_fade.PlayForward();
	}

	/// <summary>
	/// The background texture is chosen by the state that is current when this runs. Each enter
	/// handler calls it, so PartyEdit gets one texture and every other screen gets the other.
	/// </summary>
	private void SetBg()
	{
		switch (_stateMachine.CurrentState)
		{
		case State.PartyEdit:
			_bgTexture.mainTexture = LoadUtil.ResourcesLoad("2D_WC/Texture/BG/bg_com_05") as Texture2D;
			break;
		default:
			_bgTexture.mainTexture = LoadUtil.ResourcesLoad("2D_WC/Texture/BG/bg_com_04") as Texture2D;
			break;
		}
	}

	/// <summary>
	/// Returns false for the transition-like states (None, Preload, ComposeEffect, PlayDrama, End),
	/// whatever _menuBtnEnable holds, so exit and menu taps do nothing there.
	/// </summary>
	private bool IsMenuBtnEnable()
	{
		switch (_stateMachine.CurrentState)
		{
		case State.ComposeEffect:
		case State.PlayDrama:
		case State.End:
		case State.None:
		case State.Preload:
			return false;
		default:
			return _menuBtnEnable;
		}
	}

	private void ST_Preload_Enter()
	{
		StartCoroutine("LoadPrefab");
	}

	/// <summary>
	/// Loads one prefab per frame through ResourceManager, yielding between loads to spread the
	/// cost. It then calls SetStartState, which enters the first real screen.
	/// </summary>
	private IEnumerator LoadPrefab()
	{
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/ButtonSort", false);
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/AbilityIcon", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/WeaponIcon", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/SaleInformation", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/CharaItem", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/CardListItem", false);
		yield return null;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Party/PartyListItem", false);
		yield return null;
		SetStartState();
		yield return null;
	}

	/// <summary>
	/// Builds the user's weapon list and a fresh PartyManager, then loads the saved battle party
	/// index. A saved value below 0 or at least PartyManager._maxPartySetNum falls back to 0; for
	/// example, -1 becomes 0.
	/// </summary>
	private void CreatePartyData()
	{
		SingletonMonoBehaviour<WeaponManager>.Instance.CreateUserWeaponList();
		_partyManager = new PartyManager();
		_curPartyIdx = MapLocalSave.GetBattlePartyIndex();
		if (_curPartyIdx >= PartyManager._maxPartySetNum || _curPartyIdx < 0)
		{
			_curPartyIdx = 0;
		}
		_panelSortCard.gameObject.SetActive(false);
		_panelSortCard.Initialize(gameObject);
	}

	/// <summary>
	/// Every PartyMenuItem is initialised with this GameObject before any state calls SetMenuBtn on
	/// them. In Party mode, PanelPartyListInit must run before PartyEdit is entered because
	/// ST_PartyEdit_Enter shows that panel, and OnChangeCurrentDeckCB then sets the title and party
	/// buttons for the focused deck. A _mode with no case, such as Max, enters no screen and stays
	/// in Preload.
	/// </summary>
	private void SetStartState()
	{
		_objBase.gameObject.SetActive(true);
		PartyMenuItem[] btnMenu = _btnMenu;
		foreach (PartyMenuItem obj in btnMenu)
		{
			obj.Initialize(gameObject);
		}
		switch (_mode)
		{
		default:
			break;
		case Mode.Party:
			CreatePartyData();
			PanelPartyListInit();
			_stateMachine.SetNextStateImmediate(State.PartyEdit);
			OnChangeCurrentDeckCB(_curPartyIdx);
			break;
		case Mode.SellOnly:
			CreatePartyData();
			_stateMachine.SetNextStateImmediate(State.RevenantList);
			break;
		case Mode.Compose:
		case Mode.Potential:
			CreatePartyData();
			_stateMachine.SetNextStateImmediate(State.RevenantList);
			break;
		}
		Sound.BGM.Play("BGM_MENU", 0f);
		// Cost and card limits are read from the user data here. UpdatePartyCost and SetOwnedInfo
		// format them against the current totals.
		_maxPartyCost = DataManager.user.player.costMax;
		_maxCardNum = DataManager.user.player.cardMax;
		SetOwnedInfo();
	}

	/// <summary>
	/// In great battle edit mode, the list's main party index is forced to 0 instead of the saved
	/// deck. All party list callbacks are routed to this object's handlers.
	/// </summary>
	private void PanelPartyListInit()
	{
		PanelPartyList.InitDesc initDesc = new PanelPartyList.InitDesc();
		initDesc._mainPartyIdx = (TransitionManager.GetInstance().isEditParty ? 0 : _curPartyIdx);
		initDesc._partyMgr = _partyManager;
		initDesc._onClickRecoverHeroCB = ReqRecoverHeroCB;
		initDesc._onClickHeroCB = OnClickHeroCB;
		initDesc._onLongTouchHeroCB = OnLongTouchHeroCB;
		initDesc._onClickCharaCB = OnClickCharaCB;
		initDesc._onLongTouchCharaCB = OnLongTouchCharaCB;
		initDesc._changeFocusDeckCB = OnChangeCurrentDeckCB;
		_panelPartyList.Hide(false);
		_panelPartyList.Initialize(initDesc);
		_changePartyList = false;
	}

	/// <summary>
	/// The tutorial component is fetched and started only on the first PartyEdit entry, because
	/// _partyTutorial stays non-null afterwards and later entries skip the block. Entering Edit
	/// last runs SubST_Edit_Enter, which records history with PartyEdit as the current state.
	/// </summary>
	private void ST_PartyEdit_Enter()
	{
		ResetFlag();
		UpdatePartyCost(_curPartyIdx);
		ChangeActivePanelPartyList(flag: true);
		SetBg();
		if (SequenceManager.IsTutorial() && _partyTutorial == null)
		{
			_partyTutorial = GetComponent<SeqPartyTutorial>();
			_partyTutorial.StartTutorial();
		}
		_subStateMachine.SetNextStateImmediate(SubState.Edit);
	}

	private void ST_PartyEdit()
	{
		_subStateMachine.Update();
	}

	/// <summary>
	/// Resets the sub state so Edit's input checks stop before the next screen's enter runs.
	/// </summary>
	private void ST_PartyEdit_Exit()
	{
		ChangeActivePanelPartyList(flag: false);
		_subStateMachine.SetNextStateImmediate(SubState.None);
		FadeOut();
	}

	/// <summary>
	/// SetMenuBtn(State.PartyEdit) shows the main, sub or disabled party button and fills the menu
	/// buttons from row 2 of _menuTextTbl. The pushed history entry is (PartyEdit, Edit), which
	/// ResumeLastSubState returns to after cancelled dialogs.
	/// </summary>
	private void SubST_Edit_Enter()
	{
		SetMenuBtn(State.PartyEdit);
		_uiInput.enabled = true;
		RecordHistory();
	}

	/// <summary>
	/// The party list panel gets the back key first. Only when it did not consume the key does this
	/// screen's own handling run and end the frame.
	/// </summary>
	private void SubST_Edit()
	{
		if (!_panelPartyList.CheckAndroidBackKey() && CheckAndroidBackKey())
		{
			return;
		}
		// Exit saves the party through ReqPartySet. In the tutorial it hands the tap to the
		// tutorial and jumps straight to End, which returns early without changing sequence.
		if (_onClickExit)
		{
			_onClickExit = false;
			_uiInput.enabled = false;
			if (IsTutorial())
			{
				_partyTutorial.OnTapGUI();
				_stateMachine.SetNextStateImmediate(State.End);
			}
			else
			{
				_subStateMachine.SetNextStateImmediate(SubState.ReqPartySet);
			}
			return;
		}
		// The checks below run in priority order, so one flag per frame wins. Hero and chara taps
		// leave their flags set because ResetFlag in the next state's enter clears them.
		if (_onClickHero)
		{
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.RevenantChange);
			return;
		}
		if (_onLongTouchHero)
		{
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
			return;
		}
		if (_onClickChara)
		{
			_changeCharaSelectList = true;
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.CharaChange);
			return;
		}
		if (_onLongTouchChara)
		{
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.CharaInfo);
			return;
		}
		if (_onClickMenu01)
		{
			return;
		}
		if (_onClickMenu02)
		{
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.RevenantList);
		}
		else if (_onClickMenu03)
		{
			_changeCharaList = true;
			_uiInput.enabled = false;
			_stateMachine.SetNextStateImmediate(State.CharaList);
		}
		else if (_reqRecover)
		{
			_reqRecover = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqRecover);
		}
		else if (_uiInput.isSelected)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_subStateMachine.SetNextStateImmediate(SubState.EditPartyName);
		}
	}

	/// <summary>
	/// There are three paths. In great battle editing after a battle, a confirmation asks whether
	/// to retry: yes calls RequestSetGreatBattleParty(false), which checks for a wiped-out party
	/// and can lead to GreatBattleEntry. No opens a second dialog whose yes sends the party with
	/// ignoreWipedOut true, ending in End and so the GreatBattle sequence, and whose no calls
	/// ResumeLastSubState to go back to Edit. Great battle editing from anywhere else sends the
	/// party directly, and normal editing uses RequestSetParty.
	/// </summary>
	private void SubST_ReqPartySet_Enter()
	{
		if (TransitionManager.GetInstance().isEditParty)
		{
			if (_lastScene == "Battle")
			{
				string abilityNames = MetaDataManager.GetInstance().GetAbilityNames(MetaDataManager.AbilityStatus.Using);
				string text = "現在のメンバーで再戦します\nよろしいですか？\n";
				text += "\n使用している決戦アビリティ\n";
				// Appends the great battle ability names currently in use, or a fixed fallback
				// text when GetAbilityNames returns null or empty.
				text = ((!abilityNames.IsNullOrEmpty()) ? (text + abilityNames) : (text + "なし"));
				InfoWindow.Show(delegate(bool sel)
				{
					if (sel)
					{
						RequestSetGreatBattleParty(ignoreWipedOut: false);
					}
					else
					{
						InfoWindow.Show(delegate(bool sel2)
						{
							if (sel2)
							{
								RequestSetGreatBattleParty(ignoreWipedOut: true);
							}
							else
							{
								ResumeLastSubState();
							}
						}, PanelCommonDialog.TitleType.None, null, "大決戦マップに戻りますか？", "はい", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
					}
				}, PanelCommonDialog.TitleType.None, null, text, "はい", "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
			}
			else
			{
				RequestSetGreatBattleParty(ignoreWipedOut: true);
			}
		}
		else
		{
			RequestSetParty();
		}
	}

	private void SubST_EditPartyName_Enter()
	{
	}

	/// <summary>
	/// Does nothing until the input loses focus. An empty value is replaced by the saved name
	/// without saving. Otherwise half-width and full-width (U+3000) spaces are stripped, and if
	/// nothing is left or Validation fails the saved name is restored. A valid result is cut to its
	/// first 12 characters and then converted with ToZenkaku. For example, "  Team A  " becomes
	/// "TeamA", and a 15-character name keeps its first 12.
	/// </summary>
	private void SubST_EditPartyName()
	{
		if (!_uiInput.isSelected)
		{
			if (_uiInput.value == null || _uiInput.value == string.Empty)
			{
				_uiInput.value = GlobalUtil.GetPartyName(_curPartyIdx);
			}
			else
			{
				string value = _uiInput.value;
				if (value != null)
				{
					string text = value.Replace(" ", string.Empty);
					text = text.Replace("　", string.Empty);
					if (text.Length == 0)
					{
						_uiInput.value = GlobalUtil.GetPartyName(_curPartyIdx);
					}
					else if (!text.Validation())
					{
						_uiInput.value = GlobalUtil.GetPartyName(_curPartyIdx);
					}
					else
					{
						if (text.Length > 12)
						{
							text = text.Substring(0, 12);
						}
						text = text.ToZenkaku();
						_uiInput.value = text;
					}
					// Persists whatever the field now holds, which is either the cleaned new name
					// or the restored old one.
					GlobalUtil.SavePartyName(_curPartyIdx, _uiInput.value);
				}
			}
			// Flags are cleared before returning to Edit so a tap that arrived while the name
			// field was focused is not acted on.
			ResetFlag();
			_subStateMachine.SetNextStateImmediate(SubState.Edit);
		}
	}

	/// <summary>
	/// The guide arrow is hidden while the party list is shown and shown when it is hidden. On
	/// show, the list is rebuilt only if _changePartyList was set since the last build.
	/// </summary>
	private void ChangeActivePanelPartyList(bool flag)
	{
		_arrow.Hide(flag);
		_panelPartyList.Hide(!flag);
		if (flag)
		{
			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: true, deckFlg: true, numFlg: false);
			SetAllMenuBtnEnable(flag: true);
			SetBgColor(BgColor.Gray);
			if (_changePartyList)
			{
				_panelPartyList.CreatePartyList(_curPartyIdx);
				_changePartyList = false;
			}
		}
	}

	/// <summary>
	/// The selection panel is created once and reused on later entries. Its _onClickTargetHeroCB is
	/// EventClickExit, so tapping the slot being replaced acts like the back button.
	/// </summary>
	private void ST_RevenantChange_Enter()
	{
		ResetFlag();
		SetBg();
		SetMenuBtn(State.RevenantChange);
		if (_panelPartyRevenantSelect == null)
		{
			PanelPartyRevenantSelect.InitDesc initDesc = new PanelPartyRevenantSelect.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickSortCB = OnClickSortCB;
			initDesc._onClickHeroCB = OnClickHeroCB;
			initDesc._onLongTouchHeroCB = OnLongTouchHeroCB;
			initDesc._onClickTargetHeroCB = EventClickExit;
			initDesc._onClickRecoverHeroCB = ReqRecoverHeroCB;
			GameObject nullPartyRevenantSelect = _nullPartyRevenantSelect;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_PartyRevenantSelect");
			GameObject obj = NGUITools.AddChild(nullPartyRevenantSelect, @object as GameObject);
			_panelPartyRevenantSelect = obj.GetComponent<PanelPartyRevenantSelect>();
			_panelPartyRevenantSelect.InitRevenantList(initDesc);
		}
		_subStateMachine.SetNextStateImmediate(SubState.RevenantChange);
	}

	private void ST_RevenantChange()
	{
		_subStateMachine.Update();
	}

	/// <summary>
	/// Clears _viaCharaChange so the next entry to RevenantChange returns to PartyEdit on exit
	/// unless that flag is set again.
	/// </summary>
	private void ST_RevenantChange_Exit()
	{
		_viaCharaChange = false;
		ChangeActivePanelPartyRevenantSelect(flag: false);
		_subStateMachine.SetNextStateImmediate(SubState.None);
		FadeOut();
	}

	/// <summary>
	/// History is recorded before the panel is shown, so the entry stores SubState.RevenantChange
	/// for ResumeLastSubState after a recover request.
	/// </summary>
	private void SubST_RevenantChange_Enter()
	{
		RecordHistory();
		ChangeActivePanelPartyRevenantSelect(flag: true);
	}

	/// <summary>
	/// On exit, RemoveHistory drops this screen's entries before returning to the calling screen,
	/// and the selection list is marked dirty so the next entry rebuilds it. When a hero tap is
	/// accepted by IsChangeRevenant, the swap is already applied in the party manager, so the party
	/// list and the selection list are both marked dirty before returning to PartyEdit.
	/// </summary>
	private void SubST_RevenantChange()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			_changeRevenantSelectList = true;
			RemoveHistory();
			if (_viaCharaChange)
			{
				_changeCharaSelectList = true;
				_stateMachine.SetNextStateImmediate(State.CharaChange);
			}
			else
			{
				_stateMachine.SetNextStateImmediate(State.PartyEdit);
			}
			return;
		}
		if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_onClickHero)
		{
			if (_partyManager.IsChangeRevenant(_selected._heroIdx))
			{
				_changePartyList = true;
				_changeRevenantSelectList = true;
				_stateMachine.SetNextStateImmediate(State.PartyEdit);
			}
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
		else if (_reqRecover)
		{
			_reqRecover = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqRecover);
		}
	}

	/// <summary>
	/// Shared by Edit and RevenantChange. RequestRecoverHero's callback calls ResumeLastSubState,
	/// which goes back to whichever of them recorded the newest history entry.
	/// </summary>
	private void SubST_ReqRecover_Enter()
	{
		RequestRecoverHero(_selected._recoverHeroIdx);
	}

	/// <summary>
	/// The dirty flag is handed to CreateSelectableRevenantList and then cleared, so a clean list
	/// is only refreshed and not rebuilt. SetTargetInfo runs first so the panel knows which slot is
	/// being replaced.
	/// </summary>
	private void ChangeActivePanelPartyRevenantSelect(bool flag)
	{
		_arrow.Hide(!flag);
		_panelPartyRevenantSelect.gameObject.SetActive(flag);
		if (flag)
		{
			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Blue);
			_panelPartyRevenantSelect.SetTargetInfo();
			_panelPartyRevenantSelect.CreateSelectableRevenantList(_changeRevenantSelectList);
			_changeRevenantSelectList = false;
		}
	}

	/// <summary>
	/// This screen has no sub state. ST_CharaChange polls the flags itself, and the history entry
	/// is recorded with whatever sub state is current, normally None after the previous screen's
	/// exit reset it.
	/// </summary>
	private void ST_CharaChange_Enter()
	{
		ResetFlag();
		SetBg();
		SetMenuBtn(State.CharaChange);
		if (_panelPartyCharaSelect == null)
		{
			PanelPartyCharaSelect.InitDesc initDesc = new PanelPartyCharaSelect.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickCharaCB = OnClickCharaCB;
			initDesc._onLongTouchCharaCB = OnLongTouchCharaCB;
			initDesc._onClickTargetCharaCB = EventClickExit;
			GameObject nullPartyCharaSelect = _nullPartyCharaSelect;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_PartyCharaSelect");
			GameObject obj = NGUITools.AddChild(nullPartyCharaSelect, @object as GameObject);
			_panelPartyCharaSelect = obj.GetComponent<PanelPartyCharaSelect>();
			_panelPartyCharaSelect.InitCharaList(initDesc);
		}
		RecordHistory();
		ChangeActivePanelPartyCharaSelect(flag: true);
	}

	/// <summary>
	/// When IsChangeLive accepts the chosen chara, the party list is marked dirty and the screen
	/// returns to PartyEdit without popping history. PartyEdit's own entry then pushes a fresh Edit
	/// entry.
	/// </summary>
	private void ST_CharaChange()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			RemoveHistory();
			_stateMachine.SetNextStateImmediate(State.PartyEdit);
		}
		else if (_onClickChara)
		{
			if (_partyManager.IsChangeLive(_selected._charaIdx))
			{
				_changePartyList = true;
				_stateMachine.SetNextStateImmediate(State.PartyEdit);
			}
		}
		else if (_onLongTouchChara)
		{
			_stateMachine.SetNextStateImmediate(State.CharaInfo);
		}
	}

	private void ST_CharaChange_Exit()
	{
		ChangeActivePanelPartyCharaSelect(flag: false);
		FadeOut();
	}

	/// <summary>
	/// The dirty flag is consumed here the same way as for the revenant selection panel.
	/// _changeCharaSelectList is set by SubST_Edit before each entry, so every entry from PartyEdit
	/// rebuilds the list.
	/// </summary>
	private void ChangeActivePanelPartyCharaSelect(bool flag)
	{
		_arrow.Hide(!flag);
		_panelPartyCharaSelect.gameObject.SetActive(flag);
		if (flag)
		{
			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Orange);
			_panelPartyCharaSelect.SetTargetInfo();
			_panelPartyCharaSelect.CreateSelectableCharaList(_changeCharaSelectList);
			_changeCharaSelectList = false;
		}
	}

	/// <summary>
	/// The panel is created once. The first sub state then depends on _mode: SellOnly starts in
	/// RevenantSell, Potential in RevenantPotential, Party and any other mode in RevenantList.
	/// Compose first tries ResumeLastSubState, so returning from RevenantCompose re-enters the
	/// newest history entry's sub state, such as RevenantBase. Only with empty history (the first
	/// entry) does it finish the scene transition and start RevenantBase.
	/// </summary>
	private void ST_RevenantList_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelRevenantList == null)
		{
			PanelRevenantList.InitDesc initDesc = new PanelRevenantList.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickSortCB = OnClickSortCB;
			initDesc._onClickHeroCB = OnClickHeroCB;
			initDesc._onClickPotentialHeroCB = OnClickPotentialHeroCB;
			initDesc._onLongTouchHeroCB = OnLongTouchHeroCB;
			initDesc._reqCardSellCB = ReqCardSellCB;
			GameObject nullRevenantList = _nullRevenantList;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_RevenantList");
			GameObject obj = NGUITools.AddChild(nullRevenantList, @object as GameObject);
			_panelRevenantList = obj.GetComponent<PanelRevenantList>();
			_panelRevenantList.Initialize(initDesc);
		}
		switch (_mode)
		{
		default:
			_subStateMachine.SetNextStateImmediate(SubState.RevenantList);
			break;
		case Mode.SellOnly:
			_subStateMachine.SetNextStateImmediate(SubState.RevenantSell);
			break;
		case Mode.Potential:
			_subStateMachine.SetNextStateImmediate(SubState.RevenantPotential);
			break;
		case Mode.Compose:
			if (!ResumeLastSubState())
			{
				if (_mode == Mode.Compose)
				{
					SequenceManager.FinishTransition();
				}
				_subStateMachine.SetNextStateImmediate(SubState.RevenantBase);
			}
			break;
		}
	}

	private void ST_RevenantList()
	{
		_subStateMachine.Update();
	}

	/// <summary>
	/// Hiding ignores the sub mode. Resetting the sub state stops the list's input checks before
	/// the next screen enters.
	/// </summary>
	private void ST_RevenantList_Exit()
	{
		ChangeActivePanelRevenantList(flag: false, SubMode.List);
		_subStateMachine.SetNextStateImmediate(SubState.None);
		FadeOut();
	}

	/// <summary>
	/// SetMenuBtn fills the menu buttons and SetAllMenuBtnEnable(false) then hides them again, so
	/// the plain list shows no mode buttons.
	/// </summary>
	private void SubST_RevenantList_Enter()
	{
		ChangeActivePanelRevenantList(flag: true, SubMode.List);
		SetMenuBtn(State.RevenantList);
		SetAllMenuBtnEnable(flag: false);
		RecordHistory();
	}

	/// <summary>
	/// A tap and a long touch both open RevenantInfo for _selected._heroIdx. Exit returns to
	/// PartyEdit and marks the list dirty so the next visit rebuilds it.
	/// </summary>
	private void SubST_RevenantList()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			RemoveHistory();
			_stateMachine.SetNextStateImmediate(State.PartyEdit);
			_changeRevenantList = true;
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_onClickHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
	}

	/// <summary>
	/// Compose-mode base selection. The Reinforce sub mode lists candidates for a base card, and
	/// SetMenuBtn with RevenantBase lays out the four mode buttons with this mode's button marked
	/// as current.
	/// </summary>
	private void SubST_RevenantBase_Enter()
	{
		ChangeActivePanelRevenantList(flag: true, SubMode.Reinforce);
		SetMenuBtn(State.RevenantList, SubState.RevenantBase);
		RecordHistory();
	}

	/// <summary>
	/// Exit here leaves the scene through End instead of popping history, because Compose mode
	/// starts from this sub state. Switching between base, potential and sell stays inside
	/// RevenantList, so no top-level enter runs ResetFlag, and the consumed menu flag is cleared
	/// here instead.
	/// </summary>
	private void SubST_RevenantBase()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_onClickHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantCompose);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
		else if (_onClickMenu03)
		{
			_onClickMenu03 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantPotential);
			FadeOut();
		}
		else if (_onClickMenu04)
		{
			_onClickMenu04 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantSell);
			FadeOut();
		}
	}

	/// <summary>
	/// The Potential sub mode lists cards for potential release, and taps arrive through
	/// OnClickPotentialHeroCB, which stores _potentialHeroIdx.
	/// </summary>
	private void SubST_RevenantPotential_Enter()
	{
		ChangeActivePanelRevenantList(flag: true, SubMode.Potential);
		SetMenuBtn(State.RevenantList, SubState.RevenantPotential);
		RecordHistory();
	}

	/// <summary>
	/// A tap goes to PotentialSelect with the card stored by OnClickPotentialHeroCB. Menu02 and
	/// Menu04 switch sub mode in place with a fade and clear their own flags.
	/// </summary>
	private void SubST_RevenantPotential()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_onClickHero)
		{
			_stateMachine.SetNextStateImmediate(State.PotentialSelect);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
		else if (_onClickMenu02)
		{
			_onClickMenu02 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantBase);
			FadeOut();
		}
		else if (_onClickMenu04)
		{
			_onClickMenu04 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantSell);
			FadeOut();
		}
	}

	/// <summary>
	/// The Sell sub mode shows the sell list. The panel collects the chosen cards and hands them
	/// over through ReqCardSellCB.
	/// </summary>
	private void SubST_RevenantSell_Enter()
	{
		ChangeActivePanelRevenantList(flag: true, SubMode.Sell);
		SetMenuBtn(State.RevenantList, SubState.RevenantSell);
		RecordHistory();
	}

	/// <summary>
	/// The list panel gets the back key first, for example to leave its own selection UI, before
	/// this screen treats it as exit. Taps in this mode only select cards for sale inside the
	/// panel, so only the long touch opens info.
	/// </summary>
	private void SubST_RevenantSell()
	{
		if (!_panelRevenantList.CheckAndroidBackKey() && CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_reqSellCard)
		{
			_reqSellCard = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqSellCard);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
		else if (_onClickMenu02)
		{
			_onClickMenu02 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantBase);
			FadeOut();
		}
		else if (_onClickMenu03)
		{
			_onClickMenu03 = false;
			_subStateMachine.SetNextStateImmediate(SubState.RevenantPotential);
			FadeOut();
		}
	}

	/// <summary>
	/// Sends the index array captured by ReqCardSellCB. RequestCardSell's callback re-enters
	/// RevenantSell on both success and failure.
	/// </summary>
	private void SubST_ReqSellCard_Enter()
	{
		RequestCardSell(_selected._heroIdxArray);
	}

	/// <summary>
	/// With the dirty flag set the list is fully rebuilt (third argument true) and the flag is
	/// cleared. With a clean flag, any sub mode other than List is still re-created with false, and
	/// plain List leaves the panel as it is. For example, switching from Reinforce to Sell with a
	/// clean flag calls CreateList(_curPartyIdx, SubMode.Sell, false).
	/// </summary>
	private void ChangeActivePanelRevenantList(bool flag, SubMode subMode = SubMode.List)
	{
		_arrow.Hide(!flag);
		_panelRevenantList.gameObject.SetActive(flag);
		if (flag)
		{
			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: true, deckFlg: true, numFlg: false);
			ChangeMenuTitle(State.RevenantList, subMode);
			SetBgColor(BgColor.Blue);
			if (_changeRevenantList)
			{
				_panelRevenantList.CreateList(_curPartyIdx, subMode, true);
				_changeRevenantList = false;
			}
			else if (subMode != 0)
			{
				_panelRevenantList.CreateList(_curPartyIdx, subMode, false);
			}
		}
	}

	/// <summary>
	/// The panel is created once. History is pushed with the sub state left by the previous exit,
	/// since this screen polls input in ST_CharaList instead of a sub state.
	/// </summary>
	private void ST_CharaList_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelCharaList == null)
		{
			PanelCharaList.InitDesc initDesc = new PanelCharaList.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickCharaCB = OnClickCharaCB;
			initDesc._onLongTouchCharaCB = OnLongTouchCharaCB;
			GameObject nullCharaList = _nullCharaList;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_CharaList");
			GameObject obj = NGUITools.AddChild(nullCharaList, @object as GameObject);
			_panelCharaList = obj.GetComponent<PanelCharaList>();
			_panelCharaList.Initialize(initDesc);
		}
		RecordHistory();
		ChangeActivePanelCharaList(flag: true);
	}

	/// <summary>
	/// A tap and a long touch both open CharaInfo for the chara stored in _selected._charaIdx.
	/// </summary>
	private void ST_CharaList()
	{
		if (CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			RemoveHistory();
			_stateMachine.SetNextStateImmediate(State.PartyEdit);
		}
		else if (_onClickChara)
		{
			_stateMachine.SetNextStateImmediate(State.CharaInfo);
		}
		else if (_onLongTouchChara)
		{
			_stateMachine.SetNextStateImmediate(State.CharaInfo);
		}
	}

	private void ST_CharaList_Exit()
	{
		ChangeActivePanelCharaList(flag: false);
		FadeOut();
	}

	/// <summary>
	/// The arrow is hidden in both directions. Menu buttons and title are set here and not in the
	/// enter handler, so they are refreshed on every show.
	/// </summary>
	private void ChangeActivePanelCharaList(bool flag)
	{
		_arrow.Hide(true);
		_panelCharaList.gameObject.SetActive(flag);
		if (flag)
		{
			_objMenuTitle.SetActive(true);
			_btnBack.SetActive(true);
			_objBase.SetActive(true);
			ChangeDispInfo(costFlg: true, deckFlg: true, numFlg: false);
			ChangeMenuTitle(State.CharaList, SubMode.List);
			SetMenuBtn(State.CharaList);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Orange);
			_panelCharaList.CreateList(_changeCharaList);
			_changeCharaList = false;
		}
	}

	/// <summary>
	/// Detail buttons are disabled when editing for a great battle. The jump-to-compose and
	/// jump-to-potential callbacks pop this screen's history entries first, so backing out of
	/// compose or potential returns to the screen that opened the info panel and not to the info
	/// panel itself. The sub state is set before RecordHistory, so the entry stores
	/// SubState.RevenantInfo, which ResumeLastSubState relies on after a failed drama request.
	/// </summary>
	private void ST_RevenantInfo_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelRevenantInfo == null)
		{
			PanelRevenantInfo.InitDesc initDesc = new PanelRevenantInfo.InitDesc();
			initDesc._camera = _camera;
			initDesc._btnEnable = !TransitionManager.GetInstance().isEditParty;
			initDesc._partyManager = _partyManager;
			initDesc._onClickExitCB = EventClickExit;
			initDesc._reqPlayDramaCB = ReqPlayDramaCB;
			// The weapon change callback is RequestWeaponChange itself, so the server request
			// starts directly from the panel without going through the ReqChange sub state.
			initDesc._reqChangeWeaponCB = RequestWeaponChange;
			initDesc._reqCardLockCB = ReqCardLockCB;
			initDesc._reqCardUnLockCB = ReqCardUnLockCB;
			initDesc._reqJumpQuestCB = ReqJumpQuestCB;
			initDesc._reqJumpComposeCB = delegate(long idx)
			{
				RemoveHistory();
				Sound.SE.PlaySE(PartyConstants.kSeFix);
				_selected._heroIdx = idx;
				_changeRevenantComposeList = true;
				_stateMachine.SetNextStateImmediate(State.RevenantCompose);
			};
			initDesc._reqJumpPotentialCB = delegate(long idx)
			{
				RemoveHistory();
				Sound.SE.PlaySE(PartyConstants.kSeFix);
				_selected._potentialHeroIdx = idx;
				_stateMachine.SetNextStateImmediate(State.PotentialSelect);
			};
			GameObject nullRevenantInfo = _nullRevenantInfo;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_RevenantInfo");
			GameObject obj = NGUITools.AddChild(nullRevenantInfo, @object as GameObject);
			_panelRevenantInfo = obj.GetComponent<PanelRevenantInfo>();
			_panelRevenantInfo.InitRevenantInfo(initDesc);
		}
		ChangeActivePanelRevenantInfo(flag: true);
		_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
		RecordHistory();
	}

	private void ST_RevenantInfo()
	{
		_subStateMachine.Update();
	}

	private void ST_RevenantInfo_Exit()
	{
		ChangeActivePanelRevenantInfo(flag: false);
		_subStateMachine.SetNextStateImmediate(SubState.None);
		FadeOut();
	}

	/// <summary>
	/// The panel gets the back key first. Exit pops this screen's entries and switches to the
	/// previous distinct state. For example, after PartyEdit and then a long touch, history is
	/// [(PartyEdit,Edit),(RevenantInfo,RevenantInfo)]; RemoveHistory drops the second entry and
	/// returns the first, and PartyEdit's own enter then pushes another Edit entry.
	/// </summary>
	private void SubST_RevenantInfo()
	{
		if (!_panelRevenantInfo.CheckAndroidBackKey() && CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			StateHistory stateHistory = RemoveHistory();
			_stateMachine.SetNextStateImmediate(stateHistory._state);
		}
		else if (_reqPlayDrama)
		{
			_reqPlayDrama = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqPlayDrama);
		}
		else if (_reqJumpQuest)
		{
			_reqJumpQuest = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqJumpQuest);
		}
		else if (_reqChangeWeapon)
		{
			_reqChangeWeapon = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqChange);
		}
		else if (_reqLockCard)
		{
			_reqLockCard = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqLockCard);
		}
		else if (_reqUnLockCard)
		{
			_reqUnLockCard = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqUnLockCard);
		}
	}

	private void SubST_ReqChange_Enter()
	{
		RequestWeaponChange();
	}

	/// <summary>
	/// Lock and unlock share RequestCardLock and differ only in the flag. The index comes from
	/// ReqCardLockCB or ReqCardUnLockCB.
	/// </summary>
	private void SubST_ReqLockCard_Enter()
	{
		RequestCardLock(_selected._lockHeroIdx, true);
	}

	private void SubST_ReqUnLockCard_Enter()
	{
		RequestCardLock(_selected._lockHeroIdx, false);
	}

	/// <summary>
	/// Sets the map's static values and then saves the party. RequestSetParty's success path enters
	/// End, which changes to _lastScene.
	/// </summary>
	private void SubST_ReqJumpQuest_Enter()
	{
		SeqMap.SetBondQuestStaticValues();
		RequestSetParty();
	}

	/// <summary>
	/// The quest id was stored by ReqPlayDramaCB from either info panel.
	/// </summary>
	private void SubST_ReqPlayDrama_Enter()
	{
		RequestPlayDrama(_selected._questId);
	}

	/// <summary>
	/// The index shown depends on how the panel was opened: a long touch on a compose material icon
	/// sets Material and shows _iconIdx, and a potential-list tap sets Potential and shows
	/// _potentialHeroIdx. Returning from a drama skips the reload because _bViaDramaReplay is set,
	/// and the flag is then cleared.
	/// </summary>
	private void ChangeActivePanelRevenantInfo(bool flag)
	{
		_arrow.Hide(true);
		_panelRevenantInfo.Hide(!flag);
		if (flag)
		{
			_objMenuTitle.SetActive(false);
			_objBase.SetActive(true);
			_btnBack.SetActive(false);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Blue);
			if (!_bViaDramaReplay)
			{
				long num = _selected._heroIdx;
				switch (_selected._type)
				{
				case SelectedType.Material:
					num = _selected._iconIdx;
					break;
				case SelectedType.Potential:
					num = _selected._potentialHeroIdx;
					break;
				}
				_panelRevenantInfo.SetInfoByIdx(num, true);
			}
			_bViaDramaReplay = false;
		}
	}

	/// <summary>
	/// Same pattern as RevenantInfo: the panel is created once, buttons are disabled in great
	/// battle editing, and the sub state is set before history is recorded so the entry stores
	/// SubState.CharaInfo.
	/// </summary>
	private void ST_CharaInfo_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelCharaInfo == null)
		{
			PanelCharaInfo.InitDesc initDesc = new PanelCharaInfo.InitDesc();
			initDesc._cam2d = _camera;
			initDesc._btnEnable = !TransitionManager.GetInstance().isEditParty;
			initDesc._partyMgr = _partyManager;
			initDesc._onClickExitCB = EventClickExit;
			initDesc._reqPlayDramaCB = ReqPlayDramaCB;
			GameObject nullCharaInfo = _nullCharaInfo;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_CharaInfo");
			GameObject obj = NGUITools.AddChild(nullCharaInfo, @object as GameObject);
			_panelCharaInfo = obj.GetComponent<PanelCharaInfo>();
			_panelCharaInfo.Initialize(initDesc);
		}
		ChangeActivePanelCharaInfo(flag: true);
		_subStateMachine.SetNextStateImmediate(SubState.CharaInfo);
		RecordHistory();
	}

	private void ST_CharaInfo()
	{
		_subStateMachine.Update();
	}

	private void ST_CharaInfo_Exit()
	{
		ChangeActivePanelCharaInfo(flag: false);
		FadeOut();
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}

	/// <summary>
	/// Exit returns to the previous distinct state through history, for example CharaList or
	/// CharaChange. A drama request moves to ReqPlayDrama, whose failure path resumes this sub
	/// state.
	/// </summary>
	private void SubST_CharaInfo()
	{
		if (!_panelCharaInfo.CheckAndroidBackKey() && CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			StateHistory stateHistory = RemoveHistory();
			_stateMachine.SetNextStateImmediate(stateHistory._state);
		}
		else if (_reqPlayDrama)
		{
			_reqPlayDrama = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqPlayDrama);
		}
	}

	/// <summary>
	/// The chara is reloaded from _selected._charaIdx unless the screen is being re-entered after a
	/// drama replay.
	/// </summary>
	private void ChangeActivePanelCharaInfo(bool flag)
	{
		_arrow.Hide(true);
		_panelCharaInfo.Hide(!flag);
		if (flag)
		{
			_objBase.SetActive(true);
			_objMenuTitle.SetActive(false);
			_btnBack.SetActive(false);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Orange);
			if (!_bViaDramaReplay)
			{
				_panelCharaInfo.SetInfo(_selected._charaIdx);
			}
			_bViaDramaReplay = false;
		}
	}

	/// <summary>
	/// _selected._heroIdx is the base card for the compose, set by a base-list tap or by the info
	/// panel's jump-to-compose callback. Tapping the base card in the panel is wired to
	/// EventClickExit, so it acts as back.
	/// </summary>
	private void ST_RevenantCompose_Enter()
	{
		ResetFlag();
		SetBg();
		SetMenuBtn(State.RevenantCompose);
		if (_panelRevenantCompose == null)
		{
			PanelRevenantCompose.InitDesc initDesc = new PanelRevenantCompose.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._onClickHeroCB = EventClickExit;
			initDesc._setArrowParamCB = SetArrowInfoCB;
			initDesc._onClickSortCB = OnClickSortCB;
			initDesc._onLongTouchHeroCB = OnLongTouchHeroCB;
			initDesc._onLongTouchIconCB = OnLongTouchIconCB;
			initDesc._reqCardComposeCB = ReqComposeCardCB;
			GameObject nullRevenantCompose = _nullRevenantCompose;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_RevenantCompose");
			GameObject obj = NGUITools.AddChild(nullRevenantCompose, @object as GameObject);
			_panelRevenantCompose = obj.GetComponent<PanelRevenantCompose>();
			_panelRevenantCompose.Initialize(initDesc);
		}
		ChangeActivePanelRevenantCompose(flag: true);
		_subStateMachine.SetNextStateImmediate(SubState.ComposeSelect);
		RecordHistory();
	}

	private void ST_RevenantCompose()
	{
		_subStateMachine.Update();
	}

	private void ST_RevenantCompose_Exit()
	{
		ChangeActivePanelRevenantCompose(flag: false);
		FadeOut();
	}

	/// <summary>
	/// Here the panel check uses "||", so the frame ends if either the panel or this screen handles
	/// the back key. This differs from the info screens, where a key consumed by the panel still
	/// lets the remaining checks run. On exit the compose list is marked dirty so re-entry rebuilds
	/// it.
	/// </summary>
	private void SubST_ComposeSelect()
	{
		if (_panelRevenantCompose.CheckAndroidBackKey() || CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			StateHistory stateHistory = RemoveHistory();
			_stateMachine.SetNextStateImmediate(stateHistory._state);
			_changeRevenantComposeList = true;
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_reqCompose)
		{
			_reqCompose = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqCompose);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
	}

	/// <summary>
	/// Sends the material card indices captured by ReqComposeCardCB together with
	/// PartyManager.CompBaseIdx.
	/// </summary>
	private void SubST_ReqCompose_Enter()
	{
		RequestCardCompose(_selected._heroIdxArray);
	}

	/// <summary>
	/// Showing rebuilds the target and list for _selected._heroIdx and consumes the dirty flag.
	/// Hiding resets the panel's compose type so the next entry starts fresh.
	/// </summary>
	private void ChangeActivePanelRevenantCompose(bool flag)
	{
		_arrow.Hide(!flag);
		_panelRevenantCompose.gameObject.SetActive(flag);
		if (flag)
		{
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Blue);
			_panelRevenantCompose.CreateTargetData(_selected._heroIdx);
			_panelRevenantCompose.CreateList(_selected._heroIdx, _changeRevenantComposeList, false);
			_changeRevenantComposeList = false;
		}
		else
		{
			_panelRevenantCompose.ResetComposeType();
		}
	}

	/// <summary>
	/// The arrow is hidden on entry and ChangeActivePanelPotentialSelect never shows it. The panel
	/// is created once, and the tapped card is wired to EventClickExit.
	/// </summary>
	private void ST_PotentialSelect_Enter()
	{
		ResetFlag();
		SetBg();
		SetMenuBtn(State.PotentialSelect);
		_arrow.Hide(true);
		if (_panelPotentialSelect == null)
		{
			PanelPotentialSelect.InitDesc initDesc = new PanelPotentialSelect.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._onClickHeroCB = EventClickExit;
			initDesc._onLongTouchHeroCB = OnLongTouchHeroCB;
			initDesc._onClickReleaseCB = ReqPotentialReleaseCB;
			GameObject nullPotentialSelect = _nullPotentialSelect;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_PotentialAbilityList");
			GameObject obj = NGUITools.AddChild(nullPotentialSelect, @object as GameObject);
			_panelPotentialSelect = obj.GetComponent<PanelPotentialSelect>();
			_panelPotentialSelect.Initialize(initDesc);
		}
		ChangeActivePanelPotentialSelect(flag: true);
		_subStateMachine.SetNextStateImmediate(SubState.PotentialSelect);
		RecordHistory();
	}

	private void ST_PotentialSelect()
	{
		_subStateMachine.Update();
	}

	private void ST_PotentialSelect_Exit()
	{
		ChangeActivePanelPotentialSelect(flag: false);
		FadeOut();
	}

	/// <summary>
	/// As in ComposeSelect, either handler consuming the back key ends the frame. A release request
	/// moves to ReqRelease with the parameter stored by ReqPotentialReleaseCB.
	/// </summary>
	private void SubST_PotentialSelect()
	{
		if (_panelPotentialSelect.CheckAndroidBackKey() || CheckAndroidBackKey())
		{
			return;
		}
		if (_onClickExit)
		{
			StateHistory stateHistory = RemoveHistory();
			_stateMachine.SetNextStateImmediate(stateHistory._state);
		}
		else if (_onClickSort)
		{
			_onClickSort = false;
			OpenCardSortPanel(_selected._listType);
		}
		else if (_reqRelease)
		{
			_reqRelease = false;
			_subStateMachine.SetNextStateImmediate(SubState.ReqRelease);
		}
		else if (_onLongTouchHero)
		{
			_stateMachine.SetNextStateImmediate(State.RevenantInfo);
		}
	}

	/// <summary>
	/// The parameter comes from the selection panel through ReqPotentialReleaseCB. Success moves to
	/// the PotentialRelease effect and failure resets the selection panel.
	/// </summary>
	private void SubST_ReqRelease_Enter()
	{
		RequestPotentialRelease(_selected._potentialParam);
	}

	/// <summary>
	/// Refresh reloads the panel for _selected._potentialHeroIdx on every show, which is how the
	/// effect screen's return to this state picks up the released potential.
	/// </summary>
	private void ChangeActivePanelPotentialSelect(bool flag)
	{
		_panelPotentialSelect.gameObject.SetActive(flag);
		if (flag)
		{
			_btnBack.SetActive(true);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
			SetAllMenuBtnEnable(flag: false);
			SetBgColor(BgColor.Blue);
			_panelPotentialSelect.Refresh(_selected._potentialHeroIdx);
		}
	}

	/// <summary>
	/// Plays the release effect. The panel is created once through PanelPotentialRelease.Create,
	/// and its end callback raises _onEffectEnd.
	/// </summary>
	private void ST_PotentialRelease_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelPotentialRelease == null)
		{
			PanelPotentialRelease.InitDesc initDesc = new PanelPotentialRelease.InitDesc();
			initDesc.onEndCB = OnPotentialEffectEnd;
			_panelPotentialRelease = PanelPotentialRelease.Create(_nullPotentialRelease);
			_panelPotentialRelease.Initialize(initDesc);
		}
		ChangeActivePanelPotentialRelease(flag: true);
	}

	/// <summary>
	/// Waits for the effect's end callback, then re-enters PotentialSelect, whose enter refreshes
	/// the panel and pushes a new history entry.
	/// </summary>
	private void ST_PotentialRelease()
	{
		if (_onEffectEnd)
		{
			_onEffectEnd = false;
			_stateMachine.SetNextStateImmediate(State.PotentialSelect);
		}
	}

	private void ST_PotentialRelease_Exit()
	{
		ChangeActivePanelPotentialRelease(flag: false);
		FadeOut();
	}

	/// <summary>
	/// _onEffectEnd is cleared before SetInfo starts the effect so a leftover signal cannot end it
	/// at once.
	/// </summary>
	private void ChangeActivePanelPotentialRelease(bool flag)
	{
		_arrow.Hide(true);
		_panelPotentialRelease.gameObject.SetActive(flag);
		if (flag)
		{
			_btnBack.SetActive(false);
			_onEffectEnd = false;
			_panelPotentialRelease.SetInfo(_selected._potentialParam);
		}
	}

	/// <summary>
	/// Plays the compose result effect. PanelCardCompose reports its end through
	/// OnComposeEffectEnd, and ST_ComposeEffect then returns to RevenantCompose, which rebuilds its
	/// list because the compose request marked it dirty.
	/// </summary>
	private void ST_ComposeEffect_Enter()
	{
		ResetFlag();
		SetBg();
		if (_panelCardCompose == null)
		{
			PanelCardCompose.InitDesc initDesc = new PanelCardCompose.InitDesc();
			initDesc._partyMgr = _partyManager;
			initDesc._onClickExitCB = OnComposeEffectEnd;
			GameObject nullComposeEffect = _nullComposeEffect;
			Object @object = Resources.Load("2D_WC/Prefab/Party/Panel_CardCompose");
			GameObject obj = NGUITools.AddChild(nullComposeEffect, @object as GameObject);
			_panelCardCompose = obj.GetComponent<PanelCardCompose>();
			_panelCardCompose.Initialize(initDesc);
		}
		ChangeActivePanelCardComposeEffect(flag: true);
	}

	private void ST_ComposeEffect()
	{
		if (_onEffectEnd)
		{
			_onEffectEnd = false;
			_stateMachine.SetNextStateImmediate(State.RevenantCompose);
		}
	}

	private void ST_ComposeEffect_Exit()
	{
		ChangeActivePanelCardComposeEffect(flag: false);
		FadeOut();
	}

	/// <summary>
	/// The flag is cleared before StartCompose so only the end of this run can move the state on.
	/// </summary>
	private void ChangeActivePanelCardComposeEffect(bool flag)
	{
		_arrow.Hide(true);
		_panelCardCompose.gameObject.SetActive(flag);
		if (flag)
		{
			_btnBack.SetActive(false);
			_onEffectEnd = false;
			_panelCardCompose.StartCompose();
		}
	}

	/// <summary>
	/// Plays the drama list fetched by RequestPlayDrama. The base UI is hidden unless the quest
	/// digest reports this as the card's first quest; if no digest is found the base stays visible.
	/// The loading transition stays open until SubST_WaitEventFadein finishes it.
	/// </summary>
	private void ST_PlayDrama_Enter()
	{
		ResetFlag();
		if (_dramaReplay == null)
		{
			_dramaReplay = new SeqSubDramaReplay();
		}
		_dramaReplay.PlayDrama(_dramaList, true);
		QuestDigest questDigest = DataManager.quest.findDigest(_selected._questId);
		int cardID = DataManager.user.player.GetCardIDByIndex(_selected._heroIdx);
		if (questDigest != null && !questDigest.IsFirstQuest(cardID))
		{
			_objBase.SetActive(false);
		}
		_subStateMachine.SetNextStateImmediate(SubState.WaitEventFadein);
	}

	/// <summary>
	/// The replay object is not a MonoBehaviour, so it is advanced from here every frame before the
	/// sub state checks for its end.
	/// </summary>
	private void ST_PlayDrama()
	{
		_dramaReplay.UpdateOutside();
		_subStateMachine.Update();
	}

	private void ST_PlayDrama_Exit()
	{
		_subStateMachine.SetNextStateImmediate(SubState.None);
	}

	/// <summary>
	/// Waits until DramaWindow has an event player whose StartEventFlag is false. It then closes
	/// the transition that RequestPlayDrama opened and restores the detail card camera layer.
	/// </summary>
	private void SubST_WaitEventFadein()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		if (eventPlayer != null && !eventPlayer.StartEventFlag)
		{
			SequenceManager.FinishTransition();
			_subStateMachine.SetNextStateImmediate(SubState.PlayEvent);
			LayerRefresh();
		}
	}

	/// <summary>
	/// When the replay ends, it restarts menu music, closes the transition, clears
	/// DataManager.drama and hides the drama window. It then returns to the screen that started the
	/// drama. PlayDrama records no history, so RemoveHistory stops at the newest entry, for example
	/// (RevenantInfo, RevenantInfo), without removing it, and _bViaDramaReplay keeps that screen's
	/// panel content.
	/// </summary>
	private void SubST_PlayEvent()
	{
		if (_dramaReplay.IsEnd())
		{
			_bViaDramaReplay = true;
			Sound.BGM.Stop(0f);
			Sound.BGM.Play("BGM_MENU", 0f);
			SequenceManager.FinishTransition();
			DataManager.drama = null;
			DramaWindow.Hide();
			StateHistory stateHistory = RemoveHistory();
			_stateMachine.SetNextStateImmediate(stateHistory._state);
		}
	}

	/// <summary>
	/// Posts a great battle entry for the current square. On OK with questInfo, the "eneset" JSON
	/// string is deserialized into a new EnesetInfo, and the key is removed before questInfo is
	/// mapped onto DataManager.battle, so that mapping carries only the other fields. A non-null
	/// "enemyContinue" restores the wave status and a null one clears it, enemy HP is clamped, and
	/// the battle is started. A second post then moves to the Battle sequence on OK.
	/// </summary>
	private void ST_GreatBattleEntry_Enter()
	{
		_fade.ResetToBeginning();
		_fade.PlayReverse();
		int squareId = MetaDataManager.GetInstance().lastResponse.squares_current;
		DataManager.accessor.postGreatBattleEntry(squareId, delegate(Dictionary<string, object> result, DP_RESULT res)
		{
			if (res == DP_RESULT.OK)
			{
				if (!result.ContainsKey("questInfo"))
				{
					return;
				}
				object obj = result["questInfo"];
				Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
				string text = dictionary["eneset"].ToString();
				dictionary.Remove("eneset");
				DataManager.battle.eneset = new EnesetInfo();
				object obj2 = Json.Deserialize(text);
				Json.ToObject(DataManager.battle.eneset, obj2);
				Json.ToObject(DataManager.battle, result["questInfo"]);
				DataManager.battle.selectedHelper = null;
				object obj3 = result["enemyContinue"];
				if (obj3 != null)
				{
					BattleManagerBridge.GetInstance()._waveStatus = new BattleManagerBridge.WaveStatusBridge();
					Json.ToObject(BattleManagerBridge.GetInstance()._waveStatus, obj3);
				}
				else
				{
					BattleManagerBridge.GetInstance()._waveStatus = null;
				}
				BattleManagerBridge.GetInstance().ClampEnemyHp(DataManager.battle.eneset);
				DataManager.battle.start(BattleMode.GreatBattle, MapType.GreatBattle, MetaDataManager.GetInstance().GetCurrentGreatBattleId());
				DataManager.accessor.postGreatBattleEntryBattle(squareId, null, delegate(Dictionary<string, object> result2, DP_RESULT res2)
				{
					SequenceManager.ShowProgressIcon(is_show: false);
					if (res2 == DP_RESULT.OK)
					{
						BattleManagerBridge.GetInstance().SetPartyCharacters();
						TransitionManager.GetInstance().GoToBattle();
						SequenceManager.ChangeSequence("Battle");
					}
				});
			}
			else
			{
				SequenceManager.ShowProgressIcon(is_show: false);
			}
		});
	}

	/// <summary>
	/// The fade is reversed before the sequence change. In the tutorial it returns and leaves the
	/// next step to the tutorial. Great battle editing ends edit mode and goes to the GreatBattle
	/// sequence, and otherwise the scene returns to _lastScene.
	/// </summary>
	private void ST_End_Enter()
	{
		_fade.ResetToBeginning();
		_fade.PlayReverse();
		if (IsTutorial())
		{
			return;
		}
		if (TransitionManager.GetInstance().isEditParty)
		{
			TransitionManager.GetInstance().EndEditParty();
			SequenceManager.ChangeSequence("GreatBattle", TransitionType.FadeWait);
		}
		else
		{
			SequenceManager.ChangeSequence(_lastScene);
		}
	}

	/// <summary>
	/// Panel callbacks such as this one only store the index, raise a flag and play a sound. The
	/// current sub state acts on the flag on its next update. Setting _type to None makes the info
	/// panel show _heroIdx.
	/// </summary>
	private void OnClickHeroCB(long idx)
	{
		_selected._heroIdx = idx;
		_selected._type = SelectedType.None;
		_onClickHero = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	/// <summary>
	/// Stores the index in _potentialHeroIdx and raises the same _onClickHero flag.
	/// SubST_RevenantPotential turns it into PotentialSelect, and _type Potential makes a later
	/// info view show this card.
	/// </summary>
	private void OnClickPotentialHeroCB(long idx)
	{
		_selected._potentialHeroIdx = idx;
		_selected._type = SelectedType.Potential;
		_onClickHero = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	private void OnLongTouchHeroCB(long idx)
	{
		_selected._heroIdx = idx;
		_selected._type = SelectedType.None;
		_onLongTouchHero = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	private void OnClickCharaCB(long idx)
	{
		_selected._charaIdx = idx;
		_onClickChara = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	private void OnLongTouchCharaCB(long idx)
	{
		_selected._charaIdx = idx;
		_onLongTouchChara = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	/// <summary>
	/// A material icon's long touch reuses _onLongTouchHero, and _type Material makes the info
	/// panel show _iconIdx instead of _heroIdx.
	/// </summary>
	private void OnLongTouchIconCB(long idx)
	{
		_selected._iconIdx = idx;
		_selected._type = SelectedType.Material;
		_onLongTouchHero = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	/// <summary>
	/// Stores which list asked for sorting so OpenCardSortPanel can show the options for that list.
	/// This callback plays no sound.
	/// </summary>
	private void OnClickSortCB(PartyManager.ListType type)
	{
		_onClickSort = true;
		_selected._listType = type;
	}

	private void OnPotentialEffectEnd()
	{
		_onEffectEnd = true;
	}

	private void OnComposeEffectEnd()
	{
		_onEffectEnd = true;
	}

	/// <summary>
	/// The array holds the chosen material card indices. RequestCardCompose converts them to card
	/// IDs before sending.
	/// </summary>
	private void ReqComposeCardCB(long[] array)
	{
		_selected._heroIdxArray = array;
		_reqCompose = true;
	}

	private void ReqPotentialReleaseCB(PotentialReleaseParam param)
	{
		_selected._potentialParam = param;
		_reqRelease = true;
	}

	/// <summary>
	/// ReqRecover reads this index when the Edit or RevenantChange sub state picks up the flag.
	/// </summary>
	private void ReqRecoverHeroCB(long idx)
	{
		_selected._recoverHeroIdx = idx;
		_reqRecover = true;
	}

	private void ReqChangeWeaponCB()
	{
		_reqChangeWeapon = true;
	}

	private void ReqCardUnLockCB(long idx)
	{
		_selected._lockHeroIdx = idx;
		_reqUnLockCard = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	private void ReqCardLockCB(long idx)
	{
		_selected._lockHeroIdx = idx;
		_reqLockCard = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	private void ReqCardSellCB(long[] idxArray)
	{
		_selected._heroIdxArray = idxArray;
		_reqSellCard = true;
	}

	/// <summary>
	/// The request is ignored, with no sound, while SeqMap.IsInSearch() returns true.
	/// </summary>
	private void ReqJumpQuestCB()
	{
		if (!SeqMap.IsInSearch())
		{
			_reqJumpQuest = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	private void ReqPlayDramaCB(int questID)
	{
		_selected._questId = questID;
		_reqPlayDrama = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
	}

	/// <summary>
	/// Stores the current pair of both machines, so it must run after the state it describes is
	/// current.
	/// </summary>
	private void RecordHistory()
	{
		_history.Add(new StateHistory(_stateMachine.CurrentState, _subStateMachine.CurrentState));
	}

	/// <summary>
	/// Removes trailing entries whose state equals the current top-level state. It returns the
	/// first earlier entry with a different state without removing it, or the last removed entry if
	/// every entry matched. With empty history it returns a new (End, None) pair so callers leave
	/// the scene. For example, with
	/// [(PartyEdit,Edit),(RevenantList,RevenantList),(RevenantInfo,RevenantInfo)] and current state
	/// RevenantInfo, it removes the third entry and returns the second.
	/// </summary>
	private StateHistory RemoveHistory()
	{
		int count = _history.Count;
		StateHistory stateHistory = null;
		if (count == 0)
		{
			stateHistory = new StateHistory(State.End, SubState.None);
		}
		else
		{
			for (int num = count - 1; num >= 0; num--)
			{
				stateHistory = _history[num];
				if (stateHistory._state != _stateMachine.CurrentState)
				{
					break;
				}
				_history.RemoveAt(num);
			}
		}
		return stateHistory;
	}

	/// <summary>
	/// Re-enters the sub state of the newest history entry without changing the top-level state,
	/// for example back to Edit after a cancelled dialog. It returns false when history is empty,
	/// which ST_RevenantList_Enter uses to detect a first entry.
	/// </summary>
	private bool ResumeLastSubState()
	{
		bool result = false;
		int count = _history.Count;
		if (count > 0)
		{
			StateHistory stateHistory = _history[count - 1];
			if (stateHistory != null)
			{
				_subStateMachine.SetNextStateImmediate(stateHistory._subState);
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Searches from the newest entry for the given state and returns its sub state, or None if the
	/// state is not in history. RequestCardLock uses it to tell whether the revenant list was last
	/// shown in Sell mode.
	/// </summary>
	private SubState GetLastSubState(State _state)
	{
		SubState result = SubState.None;
		for (int num = _history.Count - 1; num >= 0; num--)
		{
			if (_history[num]._state == _state)
			{
				result = _history[num]._subState;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Resets the statics so the next entry defaults to Party mode with no event. It flushes
	/// PlayerPrefs and releases the party and weapon managers and cached resources before unloading
	/// unused assets.
	/// </summary>
	private void OnDestroy()
	{
		_mode = Mode.Party;
		_EventID = -1;
		_EventType = DispTDEventInfo.EventType.None;
		_history.Clear();
		PlayerPrefs.Save();
		_partyManager.Destroy();
		SingletonMonoBehaviour<WeaponManager>.Instance.Destroy();
		SingletonMonoBehaviour<ResourceManager>.Instance.Clear();
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private bool IsTutorial()
	{
		if (_partyTutorial != null && _partyTutorial.IsEnabled)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows or hides the cost, deck and count info blocks independently.
	/// </summary>
	private void ChangeDispInfo(bool costFlg, bool deckFlg, bool numFlg)
	{
		_costInfo.SetActive(costFlg);
		_deckInfo.SetActive(deckFlg);
		_numInfo.SetActive(numFlg);
	}

	public static Mode GetMode()
	{
		return _mode;
	}

	/// <summary>
	/// Sets the title text for the revenant list sub modes and the chara list, and leaves it
	/// unchanged for other states. It then restarts every TweenPosition under the title so the
	/// title slides in again.
	/// </summary>
	private void ChangeMenuTitle(State state, SubMode subMode)
	{
		switch (state)
		{
		case State.RevenantList:
			switch (subMode)
			{
			case SubMode.List:
				_menuTitleTxt.text = "REVENANT";
				break;
			case SubMode.Reinforce:
				_menuTitleTxt.text = "REINFORCEMENT";
				break;
			case SubMode.Potential:
				_menuTitleTxt.text = "POTENTIAL RELEASE";
				break;
			case SubMode.Sell:
				_menuTitleTxt.text = "SELL REVENANT";
				break;
			}
			break;
		case State.CharaList:
			_menuTitleTxt.text = "REWRITER";
			break;
		}
		TweenPosition[] componentsInChildren = _objMenuTitle.GetComponentsInChildren<TweenPosition>();
		if (componentsInChildren == null)
		{
			return;
		}
		TweenPosition[] array = componentsInChildren;
		foreach (TweenPosition obj in array)
		{
			obj.ResetToBeginning();
			obj.PlayForward();
		}
	}

	private void SetArrowInfoCB(ArrowParameter param)
	{
		_arrow.SetParam(param);
	}

	private void EventClickScreen()
	{
	}

	private void EventClickMainParty()
	{
	}

	/// <summary>
	/// Also used as a panel callback for "tap the target" and "close". Taps are ignored while
	/// IsMenuBtnEnable is false, for example during the opening transition or the effect states.
	/// </summary>
	private void EventClickExit()
	{
		if (IsMenuBtnEnable())
		{
			_onClickExit = true;
			Sound.SE.PlaySE(PartyConstants.kSeExit);
		}
	}

	/// <summary>
	/// The EventClickMenu0x handlers are referenced by name: SetMenuItem passes "EventClickMenu0"
	/// plus the button number to PartyMenuItem.SetInfo, so renaming them breaks the menu buttons.
	/// </summary>
	private void EventClickMenu01()
	{
		if (IsMenuBtnEnable())
		{
			_onClickMenu01 = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	private void EventClickMenu02()
	{
		if (IsMenuBtnEnable())
		{
			_onClickMenu02 = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	private void EventClickMenu03()
	{
		if (IsMenuBtnEnable())
		{
			_onClickMenu03 = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	private void EventClickMenu04()
	{
		if (IsMenuBtnEnable())
		{
			_onClickMenu04 = true;
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	/// <summary>
	/// Returns early for states past the tables' last row. For PartyEdit, exactly one party button
	/// is shown: main for the main deck, sub for another deck with a leader, and disabled for
	/// another deck without a leader. Every other state hides all of them and the info blocks. The
	/// headline sprite then decides whether the title is shown, each state sets its own text and
	/// colour, and SetMenuItem finishes with the menu buttons.
	/// </summary>
	private void SetMenuBtn(State state, SubState sub = SubState.None)
	{
		if ((int)state >= _menuTextTbl.GetLength(0))
		{
			return;
		}
		string text = string.Empty;
		if (state == State.PartyEdit)
		{
			if (_curPartyIdx != _partyManager.MainPartyIdx)
			{
				if (_partyManager.IsLeaderExist(_curPartyIdx))
				{
					_objBtnMainParty.SetActive(false);
					_objBtnSubParty.SetActive(true);
					_objBtnDisableParty.SetActive(false);
				}
				else
				{
					_objBtnMainParty.SetActive(false);
					_objBtnSubParty.SetActive(false);
					_objBtnDisableParty.SetActive(true);
				}
			}
			else
			{
				_objBtnMainParty.SetActive(true);
				_objBtnSubParty.SetActive(false);
				_objBtnDisableParty.SetActive(false);
			}
			_objBtnCircle.SetActive(true);
			ChangeDispInfo(costFlg: true, deckFlg: true, numFlg: false);
		}
		else
		{
			_objBtnMainParty.SetActive(false);
			_objBtnSubParty.SetActive(false);
			_objBtnDisableParty.SetActive(false);
			_objBtnCircle.SetActive(false);
			ChangeDispInfo(costFlg: false, deckFlg: false, numFlg: false);
		}
		text = _headlineSpriteNameTbl[(int)state];
		_objMenuTitleCircle.SetActive(false);
		if (text.Length > 0)
		{
			_objMenuTitle.SetActive(true);
			_menuTitleBase.spriteName = text;
			switch (state)
			{
			case State.PartyEdit:
			case State.ChangeEquip:
				if (_curPartyIdx != _partyManager.MainPartyIdx)
				{
					_menuTitleBase.spriteName = "pat_title_base_Blue";
					_menuTitleTxt.text = "SUBPARTY";
					_menuTitleTxt.color = _headlineSubPartyColor;
				}
				else
				{
					_menuTitleTxt.text = "MAINPARTY";
					_menuTitleTxt.color = _headlineMainPartyColor;
				}
				break;
			case State.RevenantList:
				_menuTitleTxt.color = _headlineRevenantColor;
				break;
			case State.RevenantCompose:
				_menuTitleTxt.text = "REINFORCEMENT";
				_menuTitleTxt.color = _headlineRevenantColor;
				break;
			case State.PotentialSelect:
				_menuTitleTxt.text = "POTENTIAL RELEASE";
				_menuTitleTxt.color = _headlineRevenantColor;
				break;
			case State.RevenantChange:
				_menuTitleTxt.text = "REVENANT";
				_menuTitleTxt.color = _headlineRevenantColor;
				break;
			case State.CharaChange:
				_menuTitleTxt.text = "REWRITER";
				_menuTitleTxt.color = _headlineRelaterColor;
				break;
			case State.CharaList:
				_menuTitleTxt.text = "REWRITER";
				_menuTitleTxt.color = _headlineRelaterColor;
				break;
			}
		}
		else
		{
			_objMenuTitle.SetActive(false);
		}
		SetMenuItem(state, sub);
	}

	private bool IsMenuOpened(string menu)
	{
		return true;
	}

	/// <summary>
	/// With SubState.None, the buttons come from the state's row of _menuTextTbl, and all of them
	/// are hidden during great battle editing. The three revenant sub states use a fixed layout in
	/// which the current mode's button gets false as the third SetInfo argument (the one the table
	/// path names active) and true as the fourth, and the others get the reverse. SellOnly mode
	/// then hides all four buttons, whatever was set above.
	/// </summary>
	private void SetMenuItem(State state, SubState sub)
	{
		switch (sub)
		{
		case SubState.None:
		{
			int num = 0;
			while (num < _menuTextTbl.GetLength(1))
			{
				string text = _menuTextTbl[(int)state, num];
				if (text.Length > 0 && !TransitionManager.GetInstance().isEditParty)
				{
					bool active = IsMenuOpened(text);
					_btnMenu[num].SetInfo(text, "EventClickMenu0" + (num + 1), active, false);
				}
				else
				{
					_btnMenu[num].gameObject.SetActive(false);
				}
				num++;
			}
			break;
		}
		case SubState.RevenantBase:
			_btnMenu[0].gameObject.SetActive(false);
			_btnMenu[1].SetInfo("強化合成", "EventClickMenu02", false, true);
			_btnMenu[2].SetInfo("潜在解放", "EventClickMenu03", true, false);
			_btnMenu[3].SetInfo("売却", "EventClickMenu04", true, false);
			break;
		case SubState.RevenantPotential:
			_btnMenu[0].gameObject.SetActive(false);
			_btnMenu[1].SetInfo("強化合成", "EventClickMenu02", true, false);
			_btnMenu[2].SetInfo("潜在解放", "EventClickMenu03", false, true);
			_btnMenu[3].SetInfo("売却", "EventClickMenu04", true, false);
			break;
		case SubState.RevenantSell:
			_btnMenu[0].gameObject.SetActive(false);
			_btnMenu[1].SetInfo("強化合成", "EventClickMenu02", true, false);
			_btnMenu[2].SetInfo("潜在解放", "EventClickMenu03", true, false);
			_btnMenu[3].SetInfo("売却", "EventClickMenu04", false, true);
			break;
		}
		if (_mode == Mode.SellOnly)
		{
			_btnMenu[0].gameObject.SetActive(false);
			_btnMenu[1].gameObject.SetActive(false);
			_btnMenu[2].gameObject.SetActive(false);
			_btnMenu[3].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// With true, only the four menu buttons are re-shown. The party buttons and circle are touched
	/// only when hiding, so showing them again is left to SetMenuBtn and OnChangeCurrentDeckCB.
	/// </summary>
	private void SetAllMenuBtnEnable(bool flag)
	{
		for (int i = 0; i < _btnMenu.Length; i++)
		{
			_btnMenu[i].gameObject.SetActive(flag);
		}
		if (!flag)
		{
			_objBtnMainParty.SetActive(flag);
			_objBtnSubParty.SetActive(flag);
			_objBtnDisableParty.SetActive(flag);
			_objBtnCircle.SetActive(flag);
		}
	}

	/// <summary>
	/// Reads the total cost of _curPartyIdx and formats it with NGUI colour markup, red when the
	/// total exceeds the maximum. For example, a cost of 52 against a maximum of 50 gives
	/// "[ff0000]52[-]/50".
	/// </summary>
	private void UpdatePartyCost(int no)
	{
		_curPartyCost = _partyManager.GetTotalPartyCost(_curPartyIdx);
		string text = ((_curPartyCost > _maxPartyCost) ? "[ff0000]" : "[ffffff]");
		_costNum.text = text + _curPartyCost + "[-]/" + _maxPartyCost;
	}

	/// <summary>
	/// Called by the party list when its focused deck changes and once from SetStartState. The name
	/// field shows a fixed label during great battle editing and otherwise the deck's saved name.
	/// The title, circle colours and party buttons switch between the main-party and sub-party
	/// looks, and the sub-party case also checks whether the deck has a leader.
	/// </summary>
	public void OnChangeCurrentDeckCB(int no)
	{
		if (TransitionManager.GetInstance().isEditParty)
		{
			_uiInput.value = "大決戦";
		}
		else
		{
			_uiInput.value = GlobalUtil.GetPartyName(no);
		}
		_curPartyIdx = no;
		UpdatePartyCost(no);
		if (_curPartyIdx != _partyManager.MainPartyIdx)
		{
			_menuTitleTxt.text = "SUBPARTY";
			_menuTitleTxt.color = _headlineSubPartyColor;
			_menuTitleBase.spriteName = _headlineBgSubParty;
			_circle.color = new Color(0.14901961f, 0.26666668f, 0.64705884f);
			_circleBase.color = new Color(227f / 255f, 227f / 255f, 227f / 255f);
			if (_partyManager.IsLeaderExist(_curPartyIdx))
			{
				_objBtnMainParty.SetActive(false);
				_objBtnSubParty.SetActive(true);
				_objBtnDisableParty.SetActive(false);
			}
			else
			{
				_objBtnMainParty.SetActive(false);
				_objBtnSubParty.SetActive(false);
				_objBtnDisableParty.SetActive(true);
			}
			return;
		}
		_menuTitleTxt.text = "MAINPARTY";
		_menuTitleTxt.color = _headlineMainPartyColor;
		_menuTitleBase.spriteName = "pat_title_base_orange";
		_circle.color = new Color(227f / 255f, 227f / 255f, 227f / 255f);
		_circleBase.color = new Color(0.85490197f, 0.23921569f, 0.050980393f);
		_objBtnMainParty.SetActive(true);
		_objBtnSubParty.SetActive(false);
		_objBtnDisableParty.SetActive(false);
	}

	/// <summary>
	/// Shows the total owned cards against the card limit read in SetStartState.
	/// </summary>
	public void SetOwnedInfo()
	{
		_curCardNum = _partyManager.GetTotalCardNum();
		_ownedNum.text = _curCardNum + "/" + _maxCardNum;
	}

	/// <summary>
	/// Does nothing if the panel is already open, so repeated sort taps do not reset its options.
	/// </summary>
	private void OpenCardSortPanel(PartyManager.ListType type)
	{
		if (!_panelSortCard.gameObject.activeSelf)
		{
			_panelSortCard.gameObject.SetActive(true);
			_panelSortCard.SetInfo(type);
		}
	}

	/// <summary>
	/// The back-key path calls this with false, which only closes the panel. With true, the current
	/// screen refreshes its list: RevenantList marks its list dirty and goes through None back to
	/// the same sub state so that sub state's Enter runs again and rebuilds, compose re-sorts its
	/// list, and revenant selection rebuilds directly.
	/// </summary>
	private void CloseCardSortPanelCB(bool change)
	{
		_panelSortCard.gameObject.SetActive(false);
		if (change)
		{
			SubState subState = _subStateMachine.CurrentState;
			switch (_stateMachine.CurrentState)
			{
			case State.RevenantList:
				_changeRevenantList = true;
				_subStateMachine.SetNextStateImmediate(SubState.None);
				_subStateMachine.SetNextStateImmediate(subState);
				break;
			case State.RevenantCompose:
				_panelRevenantCompose.ResequenceList();
				break;
			case State.RevenantChange:
				_panelPartyRevenantSelect.CreateSelectableRevenantList(true);
				break;
			}
		}
	}

	/// <summary>
	/// Sets the tint of the background texture. Each screen's show routine picks one.
	/// </summary>
	private void SetBgColor(BgColor col)
	{
		switch (col)
		{
		case BgColor.Gray:
			_bgTexture.color = new Color(1f, 1f, 1f);
			break;
		case BgColor.Orange:
			_bgTexture.color = new Color(1f, 84f / 255f, 0f);
			break;
		case BgColor.Blue:
			_bgTexture.color = new Color(0f, 0.48235294f, 1f);
			break;
		case BgColor.Purple:
			_bgTexture.color = new Color(170f / 255f, 158f / 255f, 1f);
			break;
		}
	}

	/// <summary>
	/// Maps a party setup error to its message, and returns an empty string for any other value.
	/// </summary>
	private string GetSetupErrorMessage(PartyManager.SetupErrorType type)
	{
		switch (type)
		{
		case PartyManager.SetupErrorType.Leader:
			return Message.Get(Message.GameInfo.PartyLeaderNotExists);
		case PartyManager.SetupErrorType.Revenant:
			return Message.Get(Message.GameInfo.PartyLonelyCharaExists);
		case PartyManager.SetupErrorType.CostOver:
			return Message.Get(Message.GameInfo.PartyCostOver);
		case PartyManager.SetupErrorType.SameCard:
			return Message.Get(Message.GameInfo.PartySameRevenantSet);
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Starts a black fade transition and fetches drama data for the quest in its callback. With OK
	/// and a non-empty list, the list is stored and PlayDrama is entered, and the transition stays
	/// open until SubST_WaitEventFadein. Otherwise the transition is closed, an error with the
	/// numeric result is shown, and closing it clears the drama data and resumes the last sub
	/// state. The "this == null" checks use Unity's overloaded equality, which is true once this
	/// component is destroyed, so replies arriving after the scene changed do nothing.
	/// </summary>
	private void RequestPlayDrama(int questId)
	{
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
			DataManager.accessor.getDramaData(delegate(DP_RESULT res, List<daDrama> dramaList)
			{
				SequenceManager.ShowProgressIcon(is_show: false);
				if (this == null)
				{
					return;
				}
				if (res == DP_RESULT.OK && dramaList.Count > 0)
				{
					_dramaList = dramaList;
					_stateMachine.SetNextStateImmediate(State.PlayDrama);
				}
				else
				{
					string text = string.Format(Message.Get(Message.Error.PartyGetDramaFailed), (int)res);
					SequenceManager.FinishTransition();
					SystemWindow.SetErrorWindow(delegate(bool r)
					{
						if (!(this == null))
						{
							DataManager.drama = null;
							ResumeLastSubState();
						}
					}, text);
				}
			}, questId);
		}, FaderType.Black);
	}

	/// <summary>
	/// On OK, the revenant list is marked dirty only when its last recorded sub state was
	/// RevenantSell, while the party list is always marked dirty. The info panel is then reloaded
	/// for the card. On failure the info panel is reloaded too, after the error is closed, so it
	/// shows the server's state again.
	/// </summary>
	private void RequestCardLock(long idx, bool isLock)
	{
		DataManager.accessor.CardLock(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				if (GetLastSubState(State.RevenantList) == SubState.RevenantSell)
				{
					_changeRevenantList = true;
				}
				_changePartyList = true;
				_panelRevenantInfo.SetInfoByIdx(idx, false);
				_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
			}
			else
			{
				string text = string.Format(Message.Get(Message.Error.PartyCardLockFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						_panelRevenantInfo.SetInfoByIdx(idx, false);
						_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
					}
				}, text);
			}
		}, idx, isLock);
	}

	/// <summary>
	/// Captures WeaponManager.reqParam before sending so the callbacks use the same Cidx and Sidx
	/// values. The info panel is updated only if RevenantInfo is still the current state when the
	/// reply or the error dialog's close arrives.
	/// </summary>
	private void RequestWeaponChange()
	{
		WeaponManager.RequestParam param = WeaponManager.reqParam;
		DataManager.accessor.ChangeMainWeapon(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				_changeRevenantSelectList = true;
				_changePartyList = true;
				if (_stateMachine.CurrentState == State.RevenantInfo)
				{
					_panelRevenantInfo.ChangeMainWeapon(param.Sidx, true);
					_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
				}
			}
			else
			{
				string text = string.Format(Message.Get(Message.Error.PartyWeaponChangeFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null) && _stateMachine.CurrentState == State.RevenantInfo)
					{
						_panelRevenantInfo.SetInfoByIdx(param.Cidx, false);
						_subStateMachine.SetNextStateImmediate(SubState.RevenantInfo);
					}
				}, text);
			}
		}, param.Cidx, param.Sidx);
	}

	/// <summary>
	/// Snapshots money, gacha coins and token items before selling, and after OK reports each
	/// positive difference formatted with "#,0", so 12345 shows as "12,345". Closing the message
	/// removes the sold cards from the party manager, marks every revenant list dirty and re-enters
	/// RevenantSell. On failure the sell selection is reset.
	/// </summary>
	private void RequestCardSell(long[] idxArray)
	{
		int beforeMoney = DataManager.user.player.GetOwnItem(ItemCode.MONEY);
		int beforePt = DataManager.user.player.GetOwnItem(ItemCode.GACHA_COIN);
		int beforeRm = DataManager.user.player.GetOwnItem(ItemCode.TOKEN_ITEM);
		DataManager.accessor.SellCard(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				int a = DataManager.user.player.GetOwnItem(ItemCode.MONEY) - beforeMoney;
				int a2 = DataManager.user.player.GetOwnItem(ItemCode.GACHA_COIN) - beforePt;
				int a3 = DataManager.user.player.GetOwnItem(ItemCode.TOKEN_ITEM) - beforeRm;
				string arg = "売却しました。\n\n";
				if (a > 0)
				{
					arg = arg + "[FFD200]獲得マネー：" + a.ToString("#,0") + "マネー[-]\n";
				}
				if (a3 > 0)
				{
					arg = arg + "[FFD200]獲得レブナントメモリー:" + a3.ToString("#,0") + "RM[-]\n";
				}
				if (a2 > 0)
				{
					arg = arg + "[FFD200]獲得ガチャポイント:" + a2.ToString("#,0") + "pts[-]\n";
				}
				InfoWindow.Show(delegate
				{
					_partyManager.RemoveComposedCards(PartyManager.ComposeType.Sell);
					_changeRevenantComposeList = true;
					_changeRevenantSelectList = true;
					_changeRevenantList = true;
					_subStateMachine.SetNextStateImmediate(SubState.RevenantSell);
				}, PanelCommonDialog.TitleType.None, string.Empty, arg, "OK", string.Empty, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
			}
			else
			{
				string text2 = string.Format(Message.Get(Message.Error.PartyCardSellFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						_panelRevenantList.ResetSell();
						_subStateMachine.SetNextStateImmediate(SubState.RevenantSell);
					}
				}, text2);
			}
		}, idxArray);
	}

	/// <summary>
	/// Converts each material index to its card ID and sends the base index, the indices and the
	/// IDs together. On OK the consumed materials are removed from the party manager, every
	/// affected list is marked dirty, and the compose effect plays. On failure the compose panel is
	/// rebuilt and selection resumes.
	/// </summary>
	private void RequestCardCompose(long[] idxArray)
	{
		long compBaseIdx = _partyManager.CompBaseIdx;
		int[] array = new int[idxArray.Length];
		for (int i = 0; i < idxArray.Length; i++)
		{
			CardInfo cardInfoByIndex = DataManager.user.player.GetCardInfoByIndex(idxArray[i]);
			array[i] = cardInfoByIndex.ID;
		}
		DataManager.accessor.execCompose(delegate(DP_RESULT res)
		{
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				_changeRevenantList = true;
				_changeRevenantComposeList = true;
				_changeRevenantSelectList = true;
				_changePartyList = true;
				_partyManager.RemoveComposedCards(PartyManager.ComposeType.Resource);
				_stateMachine.SetNextStateImmediate(State.ComposeEffect);
			}
			else
			{
				string text = string.Format(Message.Get(Message.Error.PartyCardComposeFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						_changeRevenantComposeList = true;
						ChangeActivePanelRevenantCompose(flag: true);
						_subStateMachine.SetNextStateImmediate(SubState.ComposeSelect);
					}
				}, text);
			}
		}, compBaseIdx, idxArray, array);
	}

	/// <summary>
	/// On OK, every list that shows potential data is marked dirty and the release effect plays. On
	/// failure, the selection panel is reset and its sub state re-entered.
	/// </summary>
	private void RequestPotentialRelease(PotentialReleaseParam param)
	{
		DataManager.accessor.UpgradePotential(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				_changeRevenantList = true;
				_changeRevenantComposeList = true;
				_changeRevenantSelectList = true;
				_changePartyList = true;
				_stateMachine.SetNextStateImmediate(State.PotentialRelease);
			}
			else
			{
				string text = string.Format(Message.Get(Message.Error.PotentialReleaseFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						_panelPotentialSelect.Reset();
						_subStateMachine.SetNextStateImmediate(SubState.PotentialSelect);
					}
				}, text, "閉じる");
			}
		}, param);
	}

	/// <summary>
	/// On OK, refreshes the great battle party info and marks the lists dirty. PartyEdit is not
	/// re-entered here, so its panel is rebuilt immediately before the last sub state resumes.
	/// </summary>
	private void RequestRecoverHero(long idx)
	{
		DataManager.accessor.LifeRecover(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				GreatBattle.DataLoader.GetInstance().SetPartyInfo();
				_changeRevenantSelectList = true;
				_changePartyList = true;
				if (_stateMachine.CurrentState == State.PartyEdit)
				{
					ChangeActivePanelPartyList(flag: true);
				}
				ResumeLastSubState();
			}
			else
			{
				string text = string.Format(Message.Get(Message.Error.GBBattleLifeRecoverFailed), (int)res);
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						ResumeLastSubState();
					}
				}, text, "閉じる");
			}
		}, idx);
	}

	/// <summary>
	/// Works on the main party only. Unless ignoreWipedOut is set, a wiped-out party shows an error
	/// and returns to Edit. The Revenant setup error is the only one handled locally and the rest
	/// go to the server. On OK after a battle, ignoreWipedOut true ends the scene and false
	/// refreshes party members and enters GreatBattleEntry. Outside a battle, OK ends the scene.
	/// The duplicate card, no leader and cost over codes are mapped to their messages and then
	/// resume the last sub state.
	/// </summary>
	private void RequestSetGreatBattleParty(bool ignoreWipedOut)
	{
		List<long> partyMemberHeroIdx = _partyManager.GetPartyMemberHeroIdx(_partyManager.MainPartyIdx);
		if (!ignoreWipedOut && PartyDataBridge.GetInstance().IsPartyWipedOut(partyMemberHeroIdx))
		{
			SystemWindow.SetErrorWindow(delegate
			{
				if (!(this == null))
				{
					_subStateMachine.SetNextStateImmediate(SubState.Edit);
				}
			}, "戦闘可能なレブナントをセットしてください\nパーティ編成に戻ります", "閉じる");
			return;
		}
		PartyManager.SetupErrorType setupErrorType = _partyManager.CheckPartyMember(_partyManager.MainPartyIdx);
		if (setupErrorType == PartyManager.SetupErrorType.Revenant)
		{
			SystemWindow.SetErrorWindow(delegate(bool ret)
			{
				if (!(this == null) && ret)
				{
					ResumeLastSubState();
				}
			}, "レブナントがセットされていないリライターがいます\n\nレブナントをセットするか\nリライターをはずしてください", "閉じる");
		}
		else
		{
			SequenceManager.ShowProgressIcon(is_show: true);
			DataManager.accessor.postGreatBattleParties(_partyManager.setDeck.getDeckStatus(_partyManager.MainPartyIdx), delegate(Dictionary<string, object> result, DP_RESULT res)
			{
				SequenceManager.ShowProgressIcon(is_show: false);
				if (this == null)
				{
					return;
				}
				if (res == DP_RESULT.OK)
				{
					if (_lastScene == "Battle")
					{
						if (ignoreWipedOut)
						{
							_stateMachine.SetNextStateImmediate(State.End);
						}
						else
						{
							PartyDataBridge.GetInstance().UpdatePartyMember();
							_stateMachine.SetNextStateImmediate(State.GreatBattleEntry);
						}
					}
					else
					{
						_stateMachine.SetNextStateImmediate(State.End);
					}
				}
				else if (res == DP_RESULT.ERR_GBBATTLE_DUPLICATE_HERO_CARD_ERROR || res == DP_RESULT.ERR_GBBATTLE_DECK_NO_LEADER || res == DP_RESULT.ERR_CARD_COST_OVER)
				{
					Dictionary<DP_RESULT, string> errorMsgs = new Dictionary<DP_RESULT, string>
					{
						{
							DP_RESULT.ERR_GBBATTLE_DUPLICATE_HERO_CARD_ERROR,
							Message.GetErrorMsg(Message.Error.GBBattleInvalidHeroCardError, res)
						},
						{
							DP_RESULT.ERR_GBBATTLE_DECK_NO_LEADER,
							Message.GetErrorMsg(Message.Error.GBBattleNoLeaderError, res)
						},
						{
							DP_RESULT.ERR_CARD_COST_OVER,
							Message.GetErrorMsg(Message.Error.GBBattleCostOverError, res)
						}
					};
					InfoWindow.Show(delegate
					{
						ResumeLastSubState();
					}, PanelCommonDialog.TitleType.None, null, errorMsgs[res], "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
				}
			});
		}
	}

	/// <summary>
	/// A nonzero setup error on the main party shows a two-button dialog. Confirming shows a second
	/// notice and then ends the scene, and declining resumes editing. The focused deck is saved
	/// locally as the battle party only when it passes the same check. The server call is skipped
	/// when no registration is needed, the main deck index matches the user's current deck, and the
	/// weapon change form is empty. A server error shows a message, with a dedicated one for
	/// ERR_CARD_NOT_HAVE_CARDS, and then resumes the last sub state.
	/// </summary>
	private void RequestSetParty()
	{
		PartyManager.SetupErrorType setupErrorType = _partyManager.CheckPartyMember(_partyManager.MainPartyIdx);
		if (setupErrorType != 0)
		{
			SystemWindow.SetErrorWindow(delegate(bool ret)
			{
				if (!(this == null))
				{
					if (ret)
					{
						SystemWindow.SetErrorWindow(delegate(bool ret2)
						{
							if (!(this == null) && ret2)
							{
								_stateMachine.SetNextStateImmediate(State.End);
							}
						}, "変更内容は全てキャンセルされ、\n元のパーティ編成に戻りました。");
					}
					else
					{
						ResumeLastSubState();
					}
				}
			}, GetSetupErrorMessage(setupErrorType), "はい", "いいえ");
			return;
		}
		bool needRegistParty = _partyManager.NeedRegistParty;
		bool flag = DataManager.user.player.deck.nowDeckIdx != _partyManager.MainPartyIdx;
		string text = _partyManager.makeChangeWeaponForm();
		setupErrorType = _partyManager.CheckPartyMember(_curPartyIdx);
		if (setupErrorType == 0)
		{
			MapLocalSave.SetBattlePartyIndex(_curPartyIdx);
		}
		if (!needRegistParty && !flag && text.Length == 0)
		{
			_stateMachine.SetNextStateImmediate(State.End);
			return;
		}
		SequenceManager.ShowProgressIcon(is_show: true);
		DataManager.accessor.setParties(delegate(DP_RESULT res)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (this == null)
			{
				return;
			}
			if (res == DP_RESULT.OK)
			{
				_stateMachine.SetNextStateImmediate(State.End);
			}
			else
			{
				string text2 = string.Format(Message.Get(Message.Error.PartySetFailed), (int)res);
				if (res == DP_RESULT.ERR_CARD_NOT_HAVE_CARDS)
				{
					text2 = "パーティの設定に失敗しました。\n\nメンバーを空にすることはできません。\n再度設定してください。";
				}
				SystemWindow.SetErrorWindow(delegate
				{
					if (!(this == null))
					{
						ResumeLastSubState();
					}
				}, text2);
			}
		}, _partyManager.MainPartyIdx, _partyManager.setDeck, null, null, text);
	}

	/// <summary>
	/// These public accessors return null or false until the matching panel has been created on
	/// first entry to its state.
	/// </summary>
	public RevenantConfirmWindow GetRevenantChangeConfirmWindow()
	{
		if (_panelPartyRevenantSelect != null)
		{
			return _panelPartyRevenantSelect.GetConfirmWindow();
		}
		return null;
	}

	public bool IsEndCharaSelectFadeIn()
	{
		if (_panelPartyCharaSelect != null)
		{
			return _panelPartyCharaSelect.IsEndFadeIn();
		}
		return false;
	}

	public bool IsEndRevenantSelectFadeIn()
	{
		if (_panelPartyRevenantSelect != null)
		{
			return _panelPartyRevenantSelect.IsEndFadeIn();
		}
		return false;
	}

	public bool IsEndCharaListFadeIn()
	{
		if (_panelCharaList != null)
		{
			return _panelCharaList.IsEndFadeIn();
		}
		return false;
	}

	public bool IsEndRevenantListFadeIn()
	{
		if (_panelRevenantList != null)
		{
			return _panelRevenantList.IsEndFadeIn();
		}
		return false;
	}

	public CharaItem GetSelectCharaItem(int id)
	{
		if (_panelPartyCharaSelect != null)
		{
			return _panelPartyCharaSelect.GetCharaItem(id);
		}
		return null;
	}

	public CharaItem GetCharaListItem(int idx)
	{
		if (_panelCharaList != null)
		{
			return _panelCharaList.GetCharaItem(idx);
		}
		return null;
	}

	public CardListItem GetSelectCardListItem(int id)
	{
		if (_panelPartyRevenantSelect != null)
		{
			return _panelPartyRevenantSelect.GetCardListItem(id);
		}
		return null;
	}

	public CardListItem GetRevenantListItem(int idx)
	{
		if (_panelRevenantList != null)
		{
			return _panelRevenantList.GetCardListItem(idx);
		}
		return null;
	}

	public GameObject GetExitBtn()
	{
		return _btnBack;
	}

	public void SetPartyCharaTouchEnable(bool flag)
	{
	}

	/// <summary>
	/// Returns null before CreatePartyData has created the manager, and otherwise the result of
	/// DeepCopy on the manager's deck.
	/// </summary>
	public PartyDeck GetPartyDeck()
	{
		if (_partyManager != null)
		{
			return _partyManager.setDeck.DeepCopy();
		}
		return null;
	}

	/// <summary>
	/// idx is not range-checked. SetMenuItem itself assumes at least four buttons.
	/// </summary>
	public PartyMenuItem GetMenuItem(int idx)
	{
		return _btnMenu[idx];
	}
}
