/*
 * Runs the options menu screen as a per-frame state machine on a Unity component. Awake registers
 * enter, update and exit callbacks for each State, Start requests the intro state and wires the
 * top button list, and Update ticks the machine once per frame. Each list or settings state
 * creates a panel under a shared parent on enter, polls it every frame, returns to Idle when the
 * panel reports it has ended, and destroys it on exit. The web states share one dialog and talk
 * back through flags that every enter clears, while leaving for another scene ends in OtherScene
 * or End, which unload textures.
 */
using System;
using System.IO;
using UnityEngine;

public class SeqOption : MonoBehaviour
{
	/// <summary>
	/// Keys of the state machine; None is the initial state and is also the value that ProcCommon
	/// treats as no target from the top button list.
	/// </summary>
	public enum State
	{
		None,
		In,
		Idle,
		ScenarioList,
		RevenantList,
		WeaponList,
		ItemList,
		Config,
		EditName,
		Help,
		News,
		OfficialWeb,
		TransferID,
		DownloadAll,
		Contact,
		Agreement,
		Credit,
		License,
		OtherScene,
		End,
	}

	/// <summary>
	/// Opened in the external browser by the OfficialWeb state; nothing else in this class reads
	/// it.
	/// </summary>
	private const string _officialWebUrl = "http://worldchain.example/";

	private OptionEffectIn _optionEffectIn;

	/// <summary>
	/// Parent object for every created list panel, found by name in Awake; GameObject.Find returns
	/// null when no active object has that name.
	/// </summary>
	private GameObject _goNull;

	private PanelOptionScenario _panelOptionScenario;

	private PanelOptionRevenant _panelOptionRevenant;

	private PanelOptionWeapon _panelOptionWeapon;

	private PanelOptionItem _panelOptionItem;

	private PanelOptionConfig _panelOptionConfig;

	private PanelOptionEditName _panelOptionEditName;

	private PanelOptionTransferID _panelOptionTransferID;

	private PanelOptionDownloadAll _panelOptionDownloadAll;

	/// <summary>
	/// Written by the web dialog's transition callback, then read by ST_WebView to pick the next
	/// state and by ST_OtherScene_Enter to change scene.
	/// </summary>
	private MapTransitionDesc _transitionDesc;

	/// <summary>
	/// Set by the web dialog's transition callback and acted on by ST_WebView; ResetFlg clears it
	/// on each state enter.
	/// </summary>
	private bool _onTransitionReq;

	/// <summary>
	/// Set when the web dialog reports it is done, which sends ST_WebView back to Idle unless a
	/// transition was also requested.
	/// </summary>
	private bool _onDoneWebview;

	private bool _onClickGoHome;

	/// <summary>
	/// Set together with _selectedIdx by the top button callback and consumed only by ProcCommon.
	/// </summary>
	private bool _onClickElem;

	private int _selectedIdx;

	/// <summary>
	/// Starts true and is cleared by whichever of the Scenario or Revenant states is entered first,
	/// so only that first Bringin call receives true.
	/// </summary>
	private bool _firstOptionScenario = true;

	private StateMachine<SeqOption.State> _stateMachine;

	/// <summary>
	/// Only one web dialog exists at a time; every web state creates it on enter and
	/// ST_WebView_Exit destroys it.
	/// </summary>
	private PanelWebDialog _webDialog;

	public static void ClearStaticValues()
	{
	}

	private void Awake()
	{
		this._goNull = GameObject.Find("null_panel");
		this._optionEffectIn = base.GetComponent<OptionEffectIn>();
		// Starts in None, which has no callbacks, so nothing runs until Start requests In.
		this._stateMachine = new StateMachine<SeqOption.State>(SeqOption.State.None, base.ToString());
		this._stateMachine.Add(SeqOption.State.None, null, null, null);
		this._stateMachine.Add(SeqOption.State.In, new Action(this.ST_In_Enter), new Action(this.ST_In), null);
		this._stateMachine.Add(SeqOption.State.Idle, new Action(this.ST_Idle_Enter), new Action(this.ST_Idle), new Action(this.ST_Idle_Exit));
		this._stateMachine.Add(SeqOption.State.ScenarioList, new Action(this.ST_Scenario_Enter), new Action(this.ST_Scenario), new Action(this.ST_Scenario_Exit));
		this._stateMachine.Add(SeqOption.State.RevenantList, new Action(this.ST_Revenant_Enter), new Action(this.ST_Revenant), new Action(this.ST_Revenant_Exit));
		this._stateMachine.Add(SeqOption.State.WeaponList, new Action(this.ST_Weapon_Enter), new Action(this.ST_Weapon), new Action(this.ST_Weapon_Exit));
		this._stateMachine.Add(SeqOption.State.ItemList, new Action(this.ST_Item_Enter), new Action(this.ST_Item), new Action(this.ST_Item_Exit));
		this._stateMachine.Add(SeqOption.State.Config, new Action(this.ST_Config_Enter), new Action(this.ST_Config), new Action(this.ST_Config_Exit));
		this._stateMachine.Add(SeqOption.State.EditName, new Action(this.ST_EditName_Enter), new Action(this.ST_EditName), new Action(this.ST_EditName_Exit));
		// Help, News, Contact, Agreement, Credit and License share ST_WebView and ST_WebView_Exit;
		// only their enter methods differ, by title and URL.
		this._stateMachine.Add(SeqOption.State.Help, new Action(this.ST_Help_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		// OfficialWeb has no exit callback because its enter opens the browser and leaves at once.
		this._stateMachine.Add(SeqOption.State.OfficialWeb, new Action(this.ST_OfficialWeb_Enter), new Action(this.ST_OfficialWeb), null);
		this._stateMachine.Add(SeqOption.State.TransferID, new Action(this.ST_TransferID_Enter), new Action(this.ST_TransferID), new Action(this.ST_TransferID_Exit));
		this._stateMachine.Add(SeqOption.State.DownloadAll, new Action(this.ST_DownloadAll_Enter), new Action(this.ST_DownloadAll), new Action(this.ST_DownloadAll_Exit));
		this._stateMachine.Add(SeqOption.State.News, new Action(this.ST_News_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		this._stateMachine.Add(SeqOption.State.Contact, new Action(this.ST_Contact_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		this._stateMachine.Add(SeqOption.State.Agreement, new Action(this.ST_Agreement_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		this._stateMachine.Add(SeqOption.State.Credit, new Action(this.ST_Credit_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		this._stateMachine.Add(SeqOption.State.License, new Action(this.ST_License_Enter), new Action(this.ST_WebView), new Action(this.ST_WebView_Exit));
		// OtherScene and End only have enter callbacks, so once a scene change is requested the
		// machine does nothing further each frame.
		this._stateMachine.Add(SeqOption.State.OtherScene, new Action(this.ST_OtherScene_Enter), null, null);
		this._stateMachine.Add(SeqOption.State.End, new Action(this.ST_End_Enter), null, null);
	}

	private void Start()
	{
		Sound.BGM.Play("BGM_MENU", 0f);
		// Queued with SetNextState, while every later transition in this class uses
		// SetNextStateImmediate.
		this._stateMachine.SetNextState(SeqOption.State.In);
		OptionTopButtonList topButtonList = OptionCommonInterface.instance.GetTopButtonList();
		// The click callback only records the flag and index; the state change itself happens in
		// ProcCommon during the Idle update.
		topButtonList.CreateBtn(delegate(int idx)
		{
			this._onClickElem = true;
			this._selectedIdx = idx;
		});
	}

	/// <summary>
	/// Returns true after requesting the Map sequence and forcing End, so callers can return early
	/// and run nothing else that frame.
	/// </summary>
	private bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack(false))
		{
			return false;
		}
		SequenceManager.ChangeSequence("Map");
		this._stateMachine.SetNextStateImmediate(SeqOption.State.End);
		return true;
	}

	private void Update()
	{
		this._stateMachine.Update();
	}

	/// <summary>
	/// Called first in every enter except End so that clicks, web callbacks or an exit press from
	/// the previous state cannot trigger in the new one; it also clears the exit flag held on the
	/// shared OptionCommonInterface.
	/// </summary>
	private void ResetFlg()
	{
		this._onTransitionReq = false;
		this._onDoneWebview = false;
		this._onClickElem = false;
		this._onClickGoHome = false;
		OptionCommonInterface.instance._onClickExit = false;
	}

	/// <summary>
	/// The exit button wins over a top button click. A click is looked up through the button list,
	/// and a result of None or the current state is ignored; in that case _onClickElem stays set
	/// and is re-checked each frame until the next ResetFlg. For example, a click whose index maps
	/// to Config while in Idle moves straight to Config.
	/// </summary>
	private bool ProcCommon()
	{
		if (OptionCommonInterface.instance._onClickExit)
		{
			// Uses the FadeWait transition, unlike the back key and go-home paths, which call
			// ChangeSequence without a transition type.
			SequenceManager.ChangeSequence("Map", TransitionType.FadeWait);
			this._stateMachine.SetNextStateImmediate(SeqOption.State.End);
			return true;
		}
		if (this._onClickElem)
		{
			SeqOption.State currentState = this._stateMachine.CurrentState;
			OptionTopButtonList topButtonList = OptionCommonInterface.instance.GetTopButtonList();
			SeqOption.State nextState = topButtonList.GetNextState(this._selectedIdx);
			if (nextState != SeqOption.State.None && nextState != currentState)
			{
				this._stateMachine.SetNextStateImmediate(nextState);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true after requesting the Map sequence and forcing End when the go-home flag is set;
	/// the list states call it last in their update.
	/// </summary>
	private bool ProcGoHome()
	{
		if (this._onClickGoHome)
		{
			SequenceManager.ChangeSequence("Map");
			this._stateMachine.SetNextStateImmediate(SeqOption.State.End);
			return true;
		}
		return false;
	}

	private void ST_In_Enter()
	{
		this.ResetFlg();
		// Starts the intro animation; ST_In waits for it to finish before moving to Idle.
		this._optionEffectIn.PlayIn();
		OptionEffectBtnsFader effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();
		effectBtnsFader.FadeinAll();
	}

	private void ST_In()
	{
		if (this._optionEffectIn.IsEndAnim())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
		}
	}

	private void ST_Idle_Enter()
	{
		this.ResetFlg();
		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.GetHeader().SetTitle("OPTION");
		OptionEffectBtnsFader effectBtnsFader = instance.GetEffectBtnsFader();
		effectBtnsFader.FadeinAll();
		// Runs on every return to Idle, so the item buttons are refreshed after each sub-screen
		// closes.
		instance.GetTopButtonList().RefreshItemButton();
	}

	private void ST_Idle_Exit()
	{
	}

	/// <summary>
	/// Only Idle consults ProcCommon, so the top buttons and exit button take effect only from
	/// here; a click made while a sub-panel is open is cleared by ResetFlg when Idle is next
	/// entered.
	/// </summary>
	private void ST_Idle()
	{
		if (this.CheckAndroidBackKey())
		{
			return;
		}
		if (this.ProcCommon())
		{
			return;
		}
	}

	private void ST_Scenario_Enter()
	{
		this.ResetFlg();
		// The null check reuses an existing panel, but the exit method destroys it, so a panel is
		// normally created fresh on each entry.
		if (this._panelOptionScenario == null)
		{
			this._panelOptionScenario = PanelOptionScenario.Create(this._goNull);
		}
		this._panelOptionScenario.Bringin(this._firstOptionScenario);
		this._firstOptionScenario = false;
	}

	private void ST_Scenario_Exit()
	{
		// Unlike the other list exits, this one calls no Dismiss and goes through the WcUtil
		// helper.
		WcUtil.SafeDestroyGameObject<PanelOptionScenario>(ref this._panelOptionScenario);
	}

	private void ST_Scenario()
	{
		// The panel is updated before IsEnd is checked, so a panel that ends during this update
		// returns to Idle in the same frame; this state has no panel back-key check.
		this._panelOptionScenario.UpdateOutside();
		if (this._panelOptionScenario.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_Revenant_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionRevenant == null)
		{
			this._panelOptionRevenant = PanelOptionRevenant.Create(this._goNull);
		}
		// Shares the first-entry flag with the Scenario state.
		this._panelOptionRevenant.Bringin(this._firstOptionScenario);
		this._panelOptionRevenant.setPanelCommonHeaderTitle("REVENANT");
		this._firstOptionScenario = false;
	}

	private void ST_Revenant_Exit()
	{
		if (this._panelOptionRevenant != null)
		{
			this._panelOptionRevenant.Dismiss();
			// Dismiss runs before the object is destroyed, and the field is nulled so the next
			// enter creates a new panel.
			UnityEngine.Object.Destroy(this._panelOptionRevenant.cachedGameObject);
			this._panelOptionRevenant = null;
		}
	}

	private void ST_Revenant()
	{
		// The panel handles the back key itself; when it does, nothing else runs for this state
		// this frame.
		if (this._panelOptionRevenant.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionRevenant.UpdateOutside();
		if (this._panelOptionRevenant.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_Weapon_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionWeapon == null)
		{
			// Loaded by prefab path through WidgetUtil rather than a Create method on the panel
			// type.
			this._panelOptionWeapon = WidgetUtil.Create<PanelOptionWeapon>("2D_WC/Prefab/Option/Weapon/PanelOptionWeapon", this._goNull);
		}
		// Always passes true, whatever the first-entry flag holds.
		this._panelOptionWeapon.Bringin(true);
		this._panelOptionWeapon.setPanelCommonHeaderTitle("WEAPON");
	}

	private void ST_Weapon_Exit()
	{
		if (this._panelOptionWeapon != null)
		{
			// Destroyed without a Dismiss call, as in the Item exit.
			UnityEngine.Object.Destroy(this._panelOptionWeapon.cachedGameObject);
			this._panelOptionWeapon = null;
		}
	}

	private void ST_Weapon()
	{
		this._panelOptionWeapon.UpdateOutside();
		if (this._panelOptionWeapon.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_Item_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionItem == null)
		{
			this._panelOptionItem = PanelOptionItem.Create(this._goNull);
		}
		this._panelOptionItem.Bringin();
		this._panelOptionItem.setPanelCommonHeaderTitle("OPTION");
	}

	private void ST_Item_Exit()
	{
		if (this._panelOptionItem != null)
		{
			UnityEngine.Object.Destroy(this._panelOptionItem.cachedGameObject);
			this._panelOptionItem = null;
		}
	}

	private void ST_Item()
	{
		if (this._panelOptionItem.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionItem.UpdateOutside();
		if (this._panelOptionItem.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_Config_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionConfig == null)
		{
			// Loaded by prefab path, like the Weapon panel.
			this._panelOptionConfig = WidgetUtil.Create<PanelOptionConfig>("2D_WC/Prefab/Option/Config/PanelOptionConfig", this._goNull);
		}
		this._panelOptionConfig.BringIn();
		this._panelOptionConfig.setPanelCommonHeaderTitle("OPTION");
	}

	private void ST_Config_Exit()
	{
		if (this._panelOptionConfig != null)
		{
			this._panelOptionConfig.Dismiss();
			UnityEngine.Object.Destroy(this._panelOptionConfig.cachedGameObject);
			this._panelOptionConfig = null;
		}
	}

	private void ST_Config()
	{
		if (this._panelOptionConfig.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionConfig.UpdateOutside();
		if (this._panelOptionConfig.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_EditName_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionEditName == null)
		{
			this._panelOptionEditName = PanelOptionEditName.Create(this._goNull);
		}
		this._panelOptionEditName.Bringin();
		this._panelOptionEditName.setPanelCommonHeaderTitle("OPTION");
	}

	private void ST_EditName_Exit()
	{
		if (this._panelOptionEditName != null)
		{
			this._panelOptionEditName.Dismiss();
			UnityEngine.Object.Destroy(this._panelOptionEditName.cachedGameObject);
			this._panelOptionEditName = null;
		}
	}

	private void ST_EditName()
	{
		if (this._panelOptionEditName.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionEditName.UpdateOutside();
		if (this._panelOptionEditName.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_TransferID_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionTransferID == null)
		{
			this._panelOptionTransferID = PanelOptionTransferID.Create(this._goNull);
		}
		this._panelOptionTransferID.Bringin();
		this._panelOptionTransferID.setPanelCommonHeaderTitle("OPTION");
	}

	private void ST_TransferID_Exit()
	{
		if (this._panelOptionTransferID != null)
		{
			this._panelOptionTransferID.Dismiss();
			UnityEngine.Object.Destroy(this._panelOptionTransferID.cachedGameObject);
			this._panelOptionTransferID = null;
		}
	}

	private void ST_TransferID()
	{
		if (this._panelOptionTransferID.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionTransferID.UpdateOutside();
		if (this._panelOptionTransferID.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_DownloadAll_Enter()
	{
		this.ResetFlg();
		if (this._panelOptionDownloadAll == null)
		{
			this._panelOptionDownloadAll = PanelOptionDownloadAll.Create(this._goNull);
		}
		this._panelOptionDownloadAll.Bringin();
		this._panelOptionDownloadAll.setPanelCommonHeaderTitle("OPTION");
	}

	private void ST_DownloadAll_Exit()
	{
		if (this._panelOptionDownloadAll != null)
		{
			this._panelOptionDownloadAll.Dismiss();
			UnityEngine.Object.Destroy(this._panelOptionDownloadAll.cachedGameObject);
			this._panelOptionDownloadAll = null;
		}
	}

	private void ST_DownloadAll()
	{
		if (this._panelOptionDownloadAll.CheckAndroidBackKey())
		{
			return;
		}
		this._panelOptionDownloadAll.UpdateOutside();
		if (this._panelOptionDownloadAll.IsEnd())
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			return;
		}
		if (this.ProcGoHome())
		{
			return;
		}
	}

	private void ST_News_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("INFORMATION", WebConstants.URL.News);
	}

	/// <summary>
	/// Builds the shared web dialog, takes its URL from DataManager for the given key, and hooks
	/// callbacks that only set flags for ST_WebView to act on. News passes "INFORMATION" as its
	/// title; the other web states pass "OPTION".
	/// </summary>
	private void CreateAndBringWebview(string title, WebConstants.URL e)
	{
		// Created with no parent argument, unlike the list panels, which are placed under _goNull.
		this._webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
		this._webDialog._title = title;
		this._webDialog._url = DataManager.accessor.getWebURL(e);
		this._webDialog._doneCallback = delegate
		{
			this._onDoneWebview = true;
		};
		this._webDialog._transitionCallback = delegate(MapTransitionDesc desc)
		{
			this._onTransitionReq = true;
			this._transitionDesc = desc;
		};
		this._webDialog.CreateAndBringin();
	}

	private void ST_WebView_Exit()
	{
		WcUtil.SafeDestroyGameObject<PanelWebDialog>(ref this._webDialog);
	}

	private void ST_WebView()
	{
		// A transition request is checked before the done flag, so if both are set the transition
		// wins. A target scene named "Option" returns to Idle instead of reloading this screen,
		// and any other name goes through OtherScene.
		this._webDialog.UpdateOutside();
		if (this._onTransitionReq)
		{
			if (this._transitionDesc._sceneName == "Option")
			{
				this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
			}
			else
			{
				this._stateMachine.SetNextStateImmediate(SeqOption.State.OtherScene);
			}
		}
		else if (this._onDoneWebview)
		{
			this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
		}
	}

	private void ST_News()
	{
	}

	private void ST_Contact_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("OPTION", WebConstants.URL.Contact);
	}

	private void ST_Contact()
	{
	}

	private void ST_Agreement_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("OPTION", WebConstants.URL.Agreement);
	}

	private void ST_Agreement()
	{
	}

	private void ST_Credit_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("OPTION", WebConstants.URL.Credit);
	}

	private void ST_Credit()
	{
	}

	private void ST_License_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("OPTION", WebConstants.URL.License);
	}

	private void ST_License()
	{
	}

	private void ST_Help_Enter()
	{
		this.ResetFlg();
		this.CreateAndBringWebview("OPTION", WebConstants.URL.Help);
	}

	private void ST_Help()
	{
	}

	private void ST_OfficialWeb_Enter()
	{
		this.ResetFlg();
		// The page opens outside the game, and the machine returns to Idle straight away, so
		// ST_OfficialWeb never has work to do.
		Application.OpenURL(_officialWebUrl);
		this._stateMachine.SetNextStateImmediate(SeqOption.State.Idle);
	}

	private void ST_OfficialWeb()
	{
	}

	private void ST_OtherScene_Enter()
	{
		this.ResetFlg();
		// Textures are unloaded before the sequence change, and PreChangeSequence runs on the
		// stored descriptor before its scene name and transition type are passed on.
		TextureManager.UnloadResources(0, true);
		this._transitionDesc.PreChangeSequence();
		SequenceManager.ChangeSequence(this._transitionDesc._sceneName, this._transitionDesc._trasType);
	}

	private void ST_End_Enter()
	{
		// Reached from the back key, the exit button or go-home, each of which has already
		// requested the Map sequence before entering End.
		TextureManager.UnloadResources(0, true);
	}
}
