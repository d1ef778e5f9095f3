/*
 * Drives the map's main menu panel: a set of buttons that request scene transitions, a home
 * button, and an info button that opens a news web dialog. Bringin and Dismiss play the panel
 * tween forward or backward and toggle a touch-blocking object; StandByClose must be called before
 * Bringin. A small state machine, advanced only through UpdateOutside, moves between Idle and
 * WebView using flags set by click handlers and dialog callbacks. Leaving for another scene sets
 * ToOther, which has no registered handlers. Transitions reach the owner through the callback
 * given to Bringin.
 */
using System;
using UnityEngine;

public class PanelMainMenu : BaseObject
{
	private enum State
	{
		Idle = 0,

		WebView,

		ToOther,
	}

	[SerializeField]
	private UIButton[] _menuButtons;

	[SerializeField]
	private GameObject _goCol;

	/// <summary>パネル全体のTween</summary>
	[SerializeField]
	private UITweener _tw;

	[SerializeField]
	private PanelQuestCounter _friendCounter;

	/// <summary>New!!表示を切り替える空Object</summary>
	[SerializeField]
	private GameObject _goNullMergeUP;

	/// <summary>New!!表示を切り替える空Object</summary>
	[SerializeField]
	private GameObject _goNullShopSale;

	private PanelWebDialog _webDialog;

	/// <summary>
	/// Set by the home button; this class never clears it, and the owner reads it.
	/// </summary>
	public bool _onClickGoHome;

	private MapTransitionDesc _transitionDesc;

	/// <summary>
	/// These flags are set by clicks or dialog callbacks and acted on by the state updates.
	/// ResetFlg clears all three when Idle or WebView is entered, so a click from an earlier state
	/// does not carry over.
	/// </summary>
	private bool _onClickWebView;

	private bool _onDoneWebView;

	private bool _onTransitionReq;

	private StateMachine<State> _statemachine;

	/// <summary>
	/// Set by Bringin. While it is null, menu and web dialog transitions are not reported to
	/// anyone.
	/// </summary>
	private Action<MapTransitionDesc> _onClickTransitionCallback;

	/// <summary>
	/// 開ける前用.
	/// この後にBringin関数を呼び出さないといけない.
	/// </summary>
	public void StandByClose()
	{
		if (_tw != null)
		{
			// Sampling at 0 puts the panel at the tween's start pose, and disabling the tween
			// keeps it there until Bringin plays it.
			_tw.Sample(0f, false);
			_tw.enabled = false;
		}

		WidgetUtil.SafeSetActive(_goCol, false);
	}

	/// <summary>
	/// 開く関数.
	/// </summary>
	public void Bringin(Action<MapTransitionDesc> onClickTrans)
	{
		_onClickTransitionCallback = onClickTrans;

		if (_tw != null)
		{
			_tw.tweenFactor = 0f;
			_tw.PlayForward();
		}

		WidgetUtil.SafeSetActive(_goCol, true);

		// Entering Idle clears any leftover click flags.
		_statemachine.SetNextState(State.Idle);
	}

	/// <summary>
	/// 閉じる関数.
	/// </summary>
	public void Dismiss()
	{
		if (_tw != null)
		{
			_tw.tweenFactor = 1f;
			_tw.PlayReverse();
		}

		WidgetUtil.SafeSetActive(_goCol, false);

		// 念の為WebViewも殺しておく
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	private void Awake()
	{
		// _twは別途タイマーで動かしているので初期有効、無効は関係無い..
		WidgetUtil.SafeSetActive(_goCol, false);

		// The machine starts in Idle, and only Idle and WebView have handlers.
		_statemachine = new StateMachine<State>(State.Idle, "mainmenu");
		_statemachine.Add(State.Idle,    ST_Idle_Enter,    ST_Idle, null);
		_statemachine.Add(State.WebView, ST_WebView_Enter, ST_WebView, ST_WebView_Exit);
	}

	private void Start()
	{
		// All menu buttons are enabled each time the component starts.
		foreach (var btn in _menuButtons)
		{
			btn.isEnabled = true;
		}

		Refresh();
	}

	public void Refresh()
	{
		// 友達数更新
		if (_friendCounter != null)
		{
			int num = DataManager.user.offeredCount.cnt;
			_friendCounter.SetNum(num);
		}

		// New表示更新
		if (_goNullMergeUP != null)
		{
			var campaign = DataManager.gameinfo.campaigninfo;
			// Each link of the campaign chain is checked, so a missing campaign, compose or
			// base_up section hides the badge instead of throwing.
			bool isOpen = campaign != null &&
			              campaign.compose != null &&
			              campaign.compose.base_up != null &&
			              campaign.compose.base_up.IsOpen();

			_goNullMergeUP.SetActive(isOpen);
		}
		if (_goNullShopSale != null)
		{
			bool isOpen = DataManager.gameinfo.IsAnyIncentiveOpened();
			_goNullShopSale.SetActive(isOpen);
		}
	}

	public void UpdateOutside()
	{
		_statemachine.Update();
	}

	private void ResetFlg()
	{
		_onClickWebView = false;
		_onDoneWebView = false;
		_onTransitionReq = false;
	}

	#region ST_Idle

	private void ST_Idle_Enter()
	{
		ResetFlg();
	}

	private void ST_Idle()
	{
		// A click on the info button takes effect on the next UpdateOutside, which switches to
		// WebView at once.
		if (_onClickWebView == true)
		{
			_statemachine.SetNextStateImmediate(State.WebView);
			return;
		}
	}

	#endregion

	#region ST_WebView

	private void ST_WebView_Enter()
	{
		ResetFlg();

		// The dialog's callbacks only set flags, and ST_WebView acts on them during the next
		// update.
		_webDialog = WidgetUtil.Create<PanelWebDialog>(
			"2D_WC/Prefab/Common/Panel_Web");
		_webDialog._title = "INFORMATION";
		_webDialog._url = DataManager.accessor.getWebURL(
			WebConstants.URL.News);

		_webDialog._doneCallback = () =>
		{
			_onDoneWebView = true;
		};

		_webDialog._transitionCallback = (desc) =>
		{
			_onTransitionReq = true;
			_transitionDesc = desc;
		};

		// 生成してのイン
		_webDialog.CreateAndBringin();
	}

	private void ST_WebView_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _webDialog);
	}

	private void ST_WebView()
	{
		// The dialog advances only through this call, so it runs only while the machine is in
		// WebView and UpdateOutside is being called.
		_webDialog.UpdateOutside();

		// 遷移要求だけ受けとる..
		if (_onTransitionReq == true)
		{
			// If a transition request and a done signal arrive in the same frame, the transition
			// wins. ST_WebView_Exit, registered for leaving WebView, destroys the dialog.
			if (_onClickTransitionCallback != null)
			{
				_onClickTransitionCallback(_transitionDesc);
			}

			_statemachine.SetNextStateImmediate(State.ToOther);
			return;
		}

		if (_onDoneWebView == true)
		{
			_statemachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	#endregion

	private void OnClickMenuParty()
	{
		// 拠点
		OnClickElem("Party", 0, TransitionType.FadeWait);
	}

	private void OnClickMenuShop()
	{
		OnClickElem("Shop", 0, TransitionType.Fade);
	}

	private void OnClickMenuLottery()
	{
		LotteryGlobalParam.SetTransitionParamMainMenu();
		OnClickElem("Lottery", 0, TransitionType.Fade);
	}

	private void OnClickMenuCompose()
	{
		OnClickElem("Party", 1, TransitionType.FadeWait);
	}

	private void OnClickMenuOption()
	{
		OnClickElem("Option", 0, TransitionType.Fade);
	}

	private void OnClickMenuWeapon()
	{
		OnClickElem("Weapon", 0, TransitionType.FadeWait);
	}

	private void OnClickMenuFriend()
	{
		OnClickElem("Friend", 0, TransitionType.Fade);
	}

	private void OnClickMenuHome()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickGoHome = true;

		if (SequenceManager.IsTutorial() == true)
		{
			TutorialManager.MapTapGUI();
		}
	}

	private void OnClickMenuInfo()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickWebView = true;
	}

	private void OnClickElem(string nextScene, int param2 = 0,
		TransitionType transType = TransitionType.Fade)
	{
		// During the tutorial the menu buttons only play the sound and notify the tutorial; no map
		// mode is saved and no transition is requested.
		if (SequenceManager.IsTutorial() == true)
		{
			// サウンド再生..
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

			// チュートリアルを制御: マップ要素を選択
			TutorialManager.MapTapGUI();
		}
		else
		{
			// Records that the player left the current map type through the main menu, keeping the
			// selected event or chain story ID where that mode needs one. Other map types record
			// nothing.
			var localMap = DataManager.localMap;
			var cunnetMapType = SeqMap._currentMapType;
			if (cunnetMapType == MapType.Search)
			{
				localMap.SetSearchMode(LocalDataMap.SearchMode.MainMenu);
			}
			else if (cunnetMapType == MapType.Past)
			{
				localMap.SetPastMode(LocalDataMap.PastMode.MainMenu);
			}
			else if (cunnetMapType == MapType.TimeDrive)
			{
				localMap.SetTimeDriveBondQuestMode(LocalDataMap.TDBondQuestMode.MainMenu);
			}
			else if (cunnetMapType == MapType.Raid)
			{
				localMap.SetRaidMode(LocalDataMap.RaidMode.MainMenu, localMap._selectedEventID);
			}
			else if (cunnetMapType == MapType.Subjugation)
			{
				localMap.SetSubjudationMode(LocalDataMap.SubjuMode.MainMenu, localMap._selectedEventID);
			}
			else if (cunnetMapType == MapType.ChainStory)
			{
				localMap.SetChainStoryMode(LocalDataMap.ChainStoryMode.MainMenu, localMap._selectedChainStoryID);
			}

			// サウンド再生..
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

			// シーン遷移
			if (_onClickTransitionCallback != null)
			{
				// The compose button sends scene "Party" with _param2 1 and FadeWait, while the
				// party button sends "Party" with 0.
				var tranDesc = new MapTransitionDesc();
				tranDesc._sceneName = nextScene;
				tranDesc._param2 = param2;
				tranDesc._trasType = transType;
				_onClickTransitionCallback(tranDesc);
			}

			// Moves to ToOther even when no transition callback is set.
			_statemachine.SetNextState(State.ToOther);
		}
	}

	public bool IsEndOpen()
	{
		// Reaches true only after the forward play started by Bringin finishes.
		return _tw.tweenFactor >= 1f;
	}

	public UIButton GetMenuPartyBtn()
	{
		// The indices follow the callback order in Reset: 0 party, 2 weapon, 3 lottery
		// (GetMenuGachaBtn), 4 friend (GetMenuExchangeBtn), 7 home.
		return _menuButtons[0];
	}

	public UIButton GetMenuWeaponBtn()
	{
		return _menuButtons[2];
	}

	public UIButton GetMenuGachaBtn()
	{
		return _menuButtons[3];
	}

	public UIButton GetMenuExchangeBtn()
	{
		return _menuButtons[4];
	}

	public UIButton GetMenuHomeBtn()
	{
		return _menuButtons[7];
	}

	private void Reset()
	{
		// Button paths are numbered from 1, so i = 0 finds menuItem_01, and cbs[i] gives each
		// button its handler. The path order and the callback order must match.
		var n = 9;

		_menuButtons = new UIButton[n];

		var cbs = new EventDelegate.Callback[]{
			OnClickMenuParty,
			OnClickMenuCompose,
			OnClickMenuWeapon,
			OnClickMenuLottery,
			OnClickMenuFriend,
			OnClickMenuShop,
			OnClickMenuOption,
			OnClickMenuHome,
			OnClickMenuInfo,
		};

		for (int i = 0; i < n; i++)
		{
			var btn = WidgetUtil.FindChildByPath<UIButton>(cachedTransform,
				"Null_MenuItems/menuItem/menuItem_0" + (i + 1));

			_menuButtons[i] = btn;

			RegisterEventTrigger.ClearAndSetClick(
				btn.gameObject, new EventDelegate(cbs[i]));
		}

		// 変わらないので
		_goCol = GameObject.Find("TouchBlock");
		_tw = GetComponent<UITweener>();
		_friendCounter = WidgetUtil.FindChildByPath<PanelQuestCounter>(cachedTransform,
			"Null_MenuItems/Panel_QuestCounter");

		_goNullMergeUP = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_SynthesisCampaign");
		_goNullShopSale = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_Sale");
	}
}
