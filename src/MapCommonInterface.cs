/*
 * Gives static access to one scene-resident instance that owns the map's shared UI: main menu,
 * user-info panel, background controller, party-select panel, menu button and GUI camera. Each
 * accessor and command first checks that the singleton exists, and otherwise returns null or false
 * or does nothing. Init creates the touch controller, so EnableTouch and DisableTouch have no
 * effect before it runs. ProcEnter records the current state and looks up which UI parts to show
 * in a table indexed by that state.
 */
using UnityEngine;

public class MapCommonInterface : SingletonMonoBehaviour<MapCommonInterface>
{
	public enum ProcState
	{
		Home,
		DailyBattle,
		Search,
		Past,
		Raid,
		Subjugation,
		PastQuestList,
		SelectHelper,
		TimeDrive,
		Timeleap,
		GreatBattle
	}

	/// <summary>
	/// One row of visibility flags, passed unchanged to VisibleUI by ProcEnter.
	/// </summary>
	private class ViewInfo
	{
		public bool _visibleMenu;

		public bool _visibleUserInfo;

		public bool _visiblePremium;

		public ViewInfo(bool bMenu, bool bUserInfo, bool bPremiumInfo)
		{
			_visibleMenu = bMenu;
			_visibleUserInfo = bUserInfo;
			_visiblePremium = bPremiumInfo;
		}
	}

	/// <summary>
	/// Indexed by (int)ProcState, so the row order and the count of 11 must match the enum; a state
	/// added without a row makes ProcEnter index past the end. Only Home shows premium info, and
	/// Search, Past, SelectHelper and Timeleap hide both the menu and the user info.
	/// </summary>
	private static readonly ViewInfo[] s_viewInfoArr = new ViewInfo[11]
	{
		new ViewInfo(true, true, true),
		new ViewInfo(true, true, false),
		new ViewInfo(false, false, false),
		new ViewInfo(false, false, false),
		new ViewInfo(true, true, false),
		new ViewInfo(true, true, false),
		new ViewInfo(true, true, false),
		new ViewInfo(false, false, false),
		new ViewInfo(true, true, false),
		new ViewInfo(false, false, false),
		new ViewInfo(true, true, false)
	};

	[SerializeField]
	private PanelMainMenu mMainMenu;

	[SerializeField]
	private PanelUserInfo mPanelUserInfo;

	[SerializeField]
	private MapBgController mBgCtr;

	[SerializeField]
	private PanelMapPartySelect mPanelPartySelect;

	[SerializeField]
	private GameObject mGoMenuBtn;

	[SerializeField]
	private BoxCollider mColMenuBtn;

	[SerializeField]
	private Camera mCameraGui;

	/// <summary>
	/// Created by Init and null until then.
	/// </summary>
	private UICameraController _uiCamCtr;

	/// <summary>
	/// Static and set only by ProcEnter, so it keeps its last value after ProcExit.
	/// </summary>
	public static ProcState _curProcState
	{
		get;
		private set;
	}

	public static PanelMainMenu _mainMenu
	{
		get
		{
			return (!SingletonMonoBehaviour<MapCommonInterface>.Exists()) ? null : SingletonMonoBehaviour<MapCommonInterface>.Instance.mMainMenu;
		}
	}

	public static GameObject _menuBtn
	{
		get
		{
			return (!SingletonMonoBehaviour<MapCommonInterface>.Exists()) ? null : SingletonMonoBehaviour<MapCommonInterface>.Instance.mGoMenuBtn;
		}
	}

	public static PanelUserInfo _panelUserInfo
	{
		get
		{
			return (!SingletonMonoBehaviour<MapCommonInterface>.Exists()) ? null : SingletonMonoBehaviour<MapCommonInterface>.Instance.mPanelUserInfo;
		}
	}

	public static PanelMapPartySelect _partySelect
	{
		get
		{
			return (!SingletonMonoBehaviour<MapCommonInterface>.Exists()) ? null : SingletonMonoBehaviour<MapCommonInterface>.Instance.mPanelPartySelect;
		}
	}

	public static Camera _cameraGUI
	{
		get
		{
			return (!SingletonMonoBehaviour<MapCommonInterface>.Exists()) ? null : SingletonMonoBehaviour<MapCommonInterface>.Instance.mCameraGui;
		}
	}

	/// <summary>
	/// Reads the click flag kept on the main menu; ResetGoHomeFlg clears it.
	/// </summary>
	public static bool DidClickedGoHome()
	{
		if (!SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			return false;
		}
		return SingletonMonoBehaviour<MapCommonInterface>.Instance.mMainMenu._onClickGoHome;
	}

	public static void ResetGoHomeFlg()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			SingletonMonoBehaviour<MapCommonInterface>.Instance.mMainMenu._onClickGoHome = false;
		}
	}

	public static void EnableColMenuBtn(bool b)
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			SingletonMonoBehaviour<MapCommonInterface>.Instance.mColMenuBtn.enabled = b;
		}
	}

	public static void EnableTouch()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			UICameraController uiCamCtr = SingletonMonoBehaviour<MapCommonInterface>.Instance._uiCamCtr;
			if (uiCamCtr != null)
			{
				uiCamCtr.EnableTouch();
			}
		}
	}

	public static void DisableTouch()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			UICameraController uiCamCtr = SingletonMonoBehaviour<MapCommonInterface>.Instance._uiCamCtr;
			if (uiCamCtr != null)
			{
				uiCamCtr.DisableTouch();
			}
		}
	}

	public static void ShowHeroDetailBG()
	{
		ShowBG(MapBgController.Mode.HeroDetail);
	}

	/// <summary>
	/// Show is called before Switch, so a background hidden by HideBG or Init becomes visible again
	/// in the requested mode.
	/// </summary>
	public static void ShowBG(MapBgController.Mode e)
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			MapBgController mapBgController = SingletonMonoBehaviour<MapCommonInterface>.Instance.mBgCtr;
			if (mapBgController != null)
			{
				mapBgController.Show();
				mapBgController.Switch(e);
			}
		}
	}

	public static void HideBG()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			MapBgController mapBgController = SingletonMonoBehaviour<MapCommonInterface>.Instance.mBgCtr;
			if (mapBgController != null)
			{
				mapBgController.Hide();
			}
		}
	}

	public static void RefreshUserInfo()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			PanelUserInfo panelUserInfo = SingletonMonoBehaviour<MapCommonInterface>.Instance.mPanelUserInfo;
			if (panelUserInfo != null)
			{
				panelUserInfo.SetInfo();
			}
		}
	}

	/// <summary>
	/// The menu button and the menu panel share one flag, and showing them also calls StandByClose
	/// on the menu. Premium visibility is applied to the user-info panel before the panel itself is
	/// shown or hidden.
	/// </summary>
	public static void VisibleUI(bool bMenu, bool bUserInfo, bool bPremiumInfo = false)
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			WidgetUtil.SafeSetActive(SingletonMonoBehaviour<MapCommonInterface>.Instance.mGoMenuBtn, bMenu);
			PanelMainMenu mainMenu = SingletonMonoBehaviour<MapCommonInterface>.Instance.mMainMenu;
			WidgetUtil.SafeSetActive(mainMenu, bMenu);
			if (bMenu && mainMenu != null)
			{
				mainMenu.StandByClose();
			}
			PanelUserInfo mPanelUserInfo = SingletonMonoBehaviour<MapCommonInterface>.Instance.mPanelUserInfo;
			mPanelUserInfo.SetVisiblePremiumInfo(bPremiumInfo);
			WidgetUtil.SafeSetActive(mPanelUserInfo, bUserInfo);
		}
	}

	/// <summary>
	/// Hides party select and the background, then stores a freshly initialised touch controller; a
	/// second call replaces the previous controller.
	/// </summary>
	public static void Init()
	{
		if (SingletonMonoBehaviour<MapCommonInterface>.Exists())
		{
			PanelMapPartySelect partySelect = SingletonMonoBehaviour<MapCommonInterface>.Instance.mPanelPartySelect;
			if (partySelect != null)
			{
				partySelect.SetActiveImpl(false);
			}
			MapBgController mapBgController = SingletonMonoBehaviour<MapCommonInterface>.Instance.mBgCtr;
			if (mapBgController != null)
			{
				mapBgController.Hide();
			}
			UICameraController uICameraController = new UICameraController();
			uICameraController.Init();
			SingletonMonoBehaviour<MapCommonInterface>.Instance._uiCamCtr = uICameraController;
		}
	}

	/// <summary>
	/// The state is recorded even when the singleton is missing. Example: ProcEnter(ProcState.Raid)
	/// reads row 4 and shows the menu and user info without premium info.
	/// </summary>
	public static void ProcEnter(ProcState e)
	{
		_curProcState = e;
		ViewInfo viewInfo = s_viewInfoArr[(int)e];
		VisibleUI(viewInfo._visibleMenu, viewInfo._visibleUserInfo, viewInfo._visiblePremium);
	}

	/// <summary>
	/// Does something only while the tutorial runs, where it notifies the tutorial manager of a map
	/// GUI tap.
	/// </summary>
	public static void ProcExit(ProcState e)
	{
		if (SequenceManager.IsTutorial())
		{
			TutorialManager.MapTapGUI();
		}
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; it fills the
	/// serialized references by searching the open scene. An object named PanelMenuBtn must exist,
	/// because its transform is read without a check.
	/// </summary>
	private void Reset()
	{
		mMainMenu = Object.FindObjectOfType<PanelMainMenu>();
		mPanelUserInfo = Object.FindObjectOfType<PanelUserInfo>();
		mBgCtr = Object.FindObjectOfType<MapBgController>();
		mPanelPartySelect = Object.FindObjectOfType<PanelMapPartySelect>();
		mGoMenuBtn = GameObject.Find("PanelMenuBtn");
		mColMenuBtn = WidgetUtil.FindChildByPath<BoxCollider>(mGoMenuBtn.transform, "Menu_Tab");
		GameObject gameObject = GameObject.Find("UI_CameraGUI");
		if (gameObject != null)
		{
			mCameraGui = WidgetUtil.GetComponentWarn<Camera>(gameObject);
		}
	}
}
