/*
 * Runs the present box screen as a state machine built in Awake and advanced every frame from
 * Update. Entering HttpGet fetches the present list from the server. Idle and Select then poll
 * flags that the button handlers and list callbacks set, and turn a tap, a checked selection or a
 * receive-all request into a list of present IDs that HttpRecieve sends. A successful receive goes
 * either to the Reward sequence, when new cards arrived, or to PresentRecvMsg. PresentRecvMsg
 * compares what was requested with what arrived and offers compose, sell or shop screens when an
 * ownership cap blocked part of it. Static counters outlive the screen, so a later fetch can show
 * that summary after returning from Reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqPresent : MonoBehaviour
{
	private const string CardMessage = "レブナントの";

	private const string WeaponMessage = "武器の";

	private const string sShopMessage = "ショップで、所持上限を開放しますか？\n";

	private const string bShopMessage = "ショップ";

	private const string sPartyMessage = "合成か売却をおこないますか？\n";

	private const string bPartyMessage = "合成/売却";

	private const string sWeaponMessage = "武器を売却しますか？\n";

	private const string bWeaponMessage = "武器";

	private const string ErrorMessage = "エラーが発生したため、\n";

	private const string OverMessage = "所持数が上限に達しているため、\n一部のプレゼントのみ受け取りました。\n";

	/// <summary>
	/// Added to the current card or weapon cap in IsCardLimitOwnReve and IsWeaponLimitOwnReve; when
	/// the sum passes the configured limit, the cap dialogs drop the shop option.
	/// </summary>
	private readonly int kExpandNum = 5;

	private bool _afterAwake;

	private StateMachine<State> _stateMachine;

	/// <summary>
	/// IDs for the next receive request, filled only through recvAdd so the local SelectInfo list
	/// stays parallel with it; ST_HttpRecv_Enter sends it as an array.
	/// </summary>
	private List<long> _recvIDList = new List<long>();

	/// <summary>
	/// Set whenever a fetch or receive finishes; the next Idle entry consumes it to rebuild the
	/// list and restore the scroll position.
	/// </summary>
	private bool _needRefreshScrollView;

	/// <summary>
	/// The click flags below are set by the button handlers and read by ST_Idle or ST_Select on a
	/// later Update. ResetFlg clears them on each state entry, so a tap made during a dialog or
	/// request is dropped when the next state begins.
	/// </summary>
	private bool _onClickExit;

	private bool _onCLickRecvAllWithoutReve;

	private bool _onClickRecvAll;

	private bool _onClickRecvSelected;

	private bool _onClickElem;

	/// <summary>
	/// The plate last tapped; read only when _onClickElem is set.
	/// </summary>
	private PresentInfo _selectedPresentInfo;

	/// <summary>
	/// These statics outlive the component, so values recorded before switching to the Reward
	/// sequence are still there when the screen is rebuilt; the -1 set by ClearPresentCounts fails
	/// the &gt; 0 test in SendGetPresent.
	/// </summary>
	private static int _lastRecvItemCount;

	private static int _lastRecvCardCount;

	private static int _lastPresentInfoTotal;

	private static int _lastRecvPresentInfoTotal;

	/// <summary>
	/// IDs requested in the last receive, kept statically alongside the counters.
	/// </summary>
	private static List<long> _lastReceivedIDList = new List<long>();

	[SerializeField]
	private PresentUserOwnInfo _userOwnInfo;

	[SerializeField]
	private PresentInfoTotal _presentInfoTotal;

	[SerializeField]
	private PresentInfoList _presentInfoList;

	[SerializeField]
	private GameObject _goBtnRecvSelected;

	[SerializeField]
	private GameObject _goBtnSelectAll;

	[SerializeField]
	private GameObject _goBtnExit;

	[SerializeField]
	private UILabel _labelRecvSelected;

	[SerializeField]
	private UIButtonColor _btnSelectAllWithoutReve;

	[SerializeField]
	private Collider _colSelectAllWithoutReve;

	[SerializeField]
	private GameObject _goNull;

	private SeqPresentTutorial _presentTutorial;

	/// <summary>
	/// Scroll position saved after a single-present receive and applied on the next Idle entry. It
	/// is static so it survives a trip to the Reward sequence; OnDestroy resets it to 0 when
	/// leaving for the map.
	/// </summary>
	private static float s_localYWhenReceiveSingle;

	public enum SellType
	{
		Revenant,
		Weapon
	}

	private enum State
	{
		None,
		HttpGet,
		PresentRecvMsg,
		Idle,
		Select,
		HttpRecieve,
		ConfirmNoPresentExceptCard,
		ConfirmNoPresent,
		ReturnToMap,
		End
	}

	/// <summary>
	/// Resets the cross-visit counters to -1 and empties the ID list. SendGetPresent calls it when
	/// the list changed but the previous sequence was not Reward, so stale counts are not shown as
	/// a receive result.
	/// </summary>
	public static void ClearPresentCounts()
	{
		_lastRecvItemCount = -1;
		_lastRecvCardCount = -1;
		_lastPresentInfoTotal = -1;
		_lastRecvPresentInfoTotal = -1;
		if (_lastReceivedIDList != null)
		{
			_lastReceivedIDList.Clear();
		}
	}

	/// <summary>
	/// Hooks the list's plate and checkbox callbacks to this component and registers a handler set
	/// per state, with HttpGet passed as the starting state. None and End get no handlers, so End
	/// only holds the screen while the sequence changes.
	/// </summary>
	private void Awake()
	{
		PresentInfoList.InitDesc initDesc = new PresentInfoList.InitDesc();
		initDesc._onClicKPlate = OnClcikPlate;
		initDesc._onClickItem = OnClickItem;
		_presentInfoList.Init(initDesc);
		_stateMachine = new StateMachine<State>(State.HttpGet, ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.HttpGet, ST_HttpGet_Enter);
		_stateMachine.Add(State.PresentRecvMsg, ST_PresentRecvMsg_Enter);
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
		_stateMachine.Add(State.Select, ST_Select_Enter, ST_Select);
		_stateMachine.Add(State.HttpRecieve, ST_HttpRecv_Enter);
		_stateMachine.Add(State.ConfirmNoPresentExceptCard, ST_ConfirmNoPresentExceptCard_Enter);
		_stateMachine.Add(State.ConfirmNoPresent, ST_ConfirmNoPresent_Enter);
		_stateMachine.Add(State.ReturnToMap, ST_ReturnToMap_Enter);
		_stateMachine.Add(State.End);
	}

	/// <summary>
	/// Shows the stored present count against a display cap of 200 before any fetch, and sets
	/// _afterAwake so the first Idle entry may show the near-full warning. In tutorial mode the
	/// sibling SeqPresentTutorial component is started; ST_Idle later forwards exit taps to it.
	/// </summary>
	private void Start()
	{
		_presentInfoList.Dismiss();
		int presentCnt = DataManager.user.player.presentCnt;
		_presentInfoTotal.SetTotal(presentCnt, 200);
		_afterAwake = true;
		_userOwnInfo.Refresh();
		_goBtnRecvSelected.SetActive(false);
		if (SequenceManager.IsTutorial())
		{
			_presentTutorial = GetComponent<SeqPresentTutorial>();
			_presentTutorial.StartTutorial();
		}
	}

	private void Update()
	{
		_stateMachine.Update();
	}

	private void OnDestroy()
	{
		// Only a departure to the map clears the saved scroll position; leaving for Reward keeps
		// it, so the list reopens where it was.
		if (_stateMachine.CurrentState == State.ReturnToMap)
		{
			s_localYWhenReceiveSingle = 0f;
		}
	}

	private void ResetFlg()
	{
		_onClickExit = false;
		_onClickElem = false;
		_onCLickRecvAllWithoutReve = false;
		_onClickRecvAll = false;
		_onClickRecvSelected = false;
	}

	/// <summary>
	/// Empties the ID list and the locally stored selection info together, keeping them in step.
	/// </summary>
	private void recvClear()
	{
		_recvIDList.Clear();
		DataManager.localPresent._lastReceivedSelectInfo.Clear();
	}

	/// <summary>
	/// Each present goes into both lists: its ID for the request, and its ID, value and type for
	/// the later cap and shortfall checks.
	/// </summary>
	private void recvAdd(PresentInfo info)
	{
		_recvIDList.Add(info.idx);
		DataManager.localPresent._lastReceivedSelectInfo.Add(new LocalDataPresent.SelectInfo(info.idx, info.data.val, info.data.type));
	}

	/// <summary>
	/// True when raising the card cap by kExpandNum would pass config.card_limit. Example:
	/// card_limit 300 and cardMax 296 give 301 &gt; 300, so true and the dialog offers only compose
	/// or sell; cardMax 295 gives 300, false, and the shop option is offered.
	/// </summary>
	private bool IsCardLimitOwnReve()
	{
		PlayerInfo player = DataManager.user.player;
		int cardMax = player.cardMax;
		daConfig config = DataManager.config;
		return cardMax + kExpandNum > config.card_limit;
	}

	/// <summary>
	/// Same test for weapons, against config.weapon_limit.
	/// </summary>
	private bool IsWeaponLimitOwnReve()
	{
		PlayerInfo player = DataManager.user.player;
		int weaponMax = player.weaponMax;
		daConfig config = DataManager.config;
		return weaponMax + kExpandNum > config.weapon_limit;
	}

	/// <summary>
	/// OK-only dialog; the state machine moves to nextState only when it is closed, so the screen
	/// waits in its current state meanwhile.
	/// </summary>
	private void ShowInfoWindow(string msg, State nextState)
	{
		InfoWindow.Show(delegate
		{
			_stateMachine.SetNextState(nextState);
		}, PanelCommonDialog.TitleType.None, null, msg, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
	}

	/// <summary>
	/// Yes/no dialog. Yes leaves for the named sequence; for Weapon it also puts that screen in
	/// sell mode and uses FadeWait. No returns to nextState. Callers that want the Party screen in
	/// compose mode set SeqParty._mode before calling.
	/// </summary>
	private void ShowInfoWindowToSequence(string msg, State nextState, string sequence, string buttonName)
	{
		InfoWindow.Show(delegate(bool ret)
		{
			if (ret)
			{
				if (sequence == "Weapon")
				{
					SeqWeapon._mode = SeqWeapon.Mode.Sell;
					SequenceManager.ChangeSequence(sequence, TransitionType.FadeWait);
				}
				else
				{
					SequenceManager.ChangeSequence(sequence);
				}
			}
			else
			{
				_stateMachine.SetNextState(nextState);
			}
		}, PanelCommonDialog.TitleType.None, null, msg, buttonName, "いいえ", true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
	}

	/// <summary>
	/// Three-button dialog. Index 0 returns to nextState, index 1 opens Party in compose mode or
	/// Weapon in sell mode depending on sellType, and index 2 opens the shop tab. alignParam, when
	/// given, carries the received reward lines; null shows only the message.
	/// </summary>
	private void ShowInfoWindowToSequenceExpandable(string msg, State nextState, SellType sellType, List<AlignWindow.AlignParam> alignParam)
	{
		AlignWindow.InitDesc3Btns initDesc3Btns = new AlignWindow.InitDesc3Btns();
		initDesc3Btns.alignParam = alignParam;
		initDesc3Btns.btn0 = "いいえ";
		if (sellType == SellType.Revenant)
		{
			initDesc3Btns.btn1 = Message.Get(Message.GameInfo.ToCompose);
		}
		else
		{
			initDesc3Btns.btn1 = Message.Get(Message.GameInfo.ToSell);
		}
		initDesc3Btns.btn2 = Message.Get(Message.GameInfo.ToShop);
		initDesc3Btns.goParent = _goNull;
		initDesc3Btns.message = msg;
		initDesc3Btns.callback = delegate(int idx)
		{
			switch (idx)
			{
			case 0:
				_stateMachine.SetNextState(nextState);
				break;
			case 1:
				if (sellType == SellType.Revenant)
				{
					SeqParty._mode = SeqParty.Mode.Compose;
					SequenceManager.ChangeSequence("Party", TransitionType.Fade);
				}
				else if (sellType == SellType.Weapon)
				{
					SeqWeapon._mode = SeqWeapon.Mode.Sell;
					SequenceManager.ChangeSequence("Weapon", TransitionType.FadeWait);
				}
				break;
			case 2:
				SeqShop._selectedTabIdx = ShopTab.TabType.Shop;
				SequenceManager.ChangeSequence("Shop", TransitionType.Fade);
				break;
			}
		};
		AlignWindow.Show3Btns(initDesc3Btns);
	}

	/// <summary>
	/// AlignMessage variant of the OK dialog, so received reward lines are shown with the text.
	/// </summary>
	private void ShowInfoWindow(AlignWindow.AlignMessage alignMsg, State nextState)
	{
		AlignWindow.Show(delegate
		{
			_stateMachine.SetNextState(nextState);
		}, PanelCommonDialog.TitleType.None, null, alignMsg.message, "OK", null, alignMsg.param, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true);
	}

	/// <summary>
	/// AlignMessage variant of the yes/no dialog, with the same routing.
	/// </summary>
	private void ShowInfoWindowToSequence(AlignWindow.AlignMessage alignMsg, State nextState, string sequence, string buttonName)
	{
		AlignWindow.Show(delegate(bool ret)
		{
			if (ret)
			{
				if (sequence == "Weapon")
				{
					SeqWeapon._mode = SeqWeapon.Mode.Sell;
					SequenceManager.ChangeSequence(sequence, TransitionType.FadeWait);
				}
				else
				{
					SequenceManager.ChangeSequence(sequence);
				}
			}
			else
			{
				_stateMachine.SetNextState(nextState);
			}
		}, PanelCommonDialog.TitleType.None, null, alignMsg.message, buttonName, "いいえ", alignMsg.param, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true);
	}

	private void ST_HttpGet_Enter()
	{
		ResetFlg();
		SendGetPresent();
	}

	private void SendGetPresent()
	{
		SequenceManager.ShowProgressIcon();
		DataManager.accessor.getPresentList(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (!(this == null))
			{
				if (result == DP_RESULT.OK || result == DP_RESULT.ERR_API_NOT_MODIFIED)
				{
					_needRefreshScrollView = true;
					PresentInfo[] presentList = DataManager.user.player.presentList;
					int num = presentList?.Length ?? 0;
					// A previous receive is reported only when both counters are positive and the
					// list size changed. Example: 30 presents with 10 requested, list now 20; 30
					// != 20, so after Reward the summary appears, and from any other sequence the
					// counters are cleared instead.
					if (_lastRecvPresentInfoTotal > 0 && _lastPresentInfoTotal > 0 && _lastPresentInfoTotal != num)
					{
						if (SequenceManager.GetLastSequenceName() == "Reward")
						{
							_stateMachine.SetNextState(State.PresentRecvMsg);
						}
						else
						{
							ClearPresentCounts();
							_stateMachine.SetNextState(State.Idle);
						}
					}
					else
					{
						_stateMachine.SetNextState(State.Idle);
					}
				}
				else
				{
					// A failed fetch shows the error and leaves for the map once the dialog is
					// closed.
					ShowInfoWindow(Message.Get(Message.Error.PresentGetFail), State.ReturnToMap);
				}
			}
		});
	}

	private void ST_PresentRecvMsg_Enter()
	{
		ResetFlg();
		List<ItemDetail> lastReceivedItemList = DataManager.localPresent._lastReceivedItemList;
		int count = lastReceivedItemList.Count;
		int lastRecvPresentInfoTotal = _lastRecvPresentInfoTotal;
		if (count >= lastRecvPresentInfoTotal)
		{
			AlignWindow.AlignMessage rewardAlignMessage = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
			ShowInfoWindow(rewardAlignMessage, State.Idle);
			return;
		}
		List<long> lastReceivedIdxList = DataManager.localPresent._lastReceivedIdxList;
		List<LocalDataPresent.SelectInfo> lastReceivedSelectInfo = DataManager.localPresent._lastReceivedSelectInfo;
		TreasureKind treasureKind = TreasureKind.item;
		string msg = null;
		PlayerInfo player = DataManager.user.player;
		int num = 0;
		int num2 = 0;
		foreach (LocalDataPresent.SelectInfo item in lastReceivedSelectInfo)
		{
			// Cards of every kind are summed against the card cap. Weapons are summed
			// against the weapon cap.
			if (item._kind == TreasureKind.card || item._kind == TreasureKind.card_rf || item._kind == TreasureKind.card_lb)
			{
				num += item._value;
			}
			else if (item._kind == TreasureKind.weapon)
			{
				num2 += item._value;
			}
			// treasureKind starts as item, and this test only passes while it is still item. So
			// the first requested gift missing from the received list sets the kind.
			if (treasureKind == TreasureKind.item)
			{
				bool flag = false;
				foreach (long item2 in lastReceivedIdxList)
				{
					if (item2 == item._idx)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					treasureKind = item._kind;
				}
			}
		}
		// A null array counts as 0 owned. A cap is treated as reached when owned plus incoming is
		// at or above it; for example, 95 owned plus 5 incoming with cardMax 100.
		int num3 = ((player.card != null) ? player.card.Length : 0);
		int num4 = ((player.weapon != null) ? player.weapon.Length : 0);
		// treasureKind is still item here when every requested ID was found in the received list;
		// it still enters the card branch, which returns only if the card cap is hit. Otherwise
		// control falls to the weapon test and, failing that, to the generic message.
		if (treasureKind == TreasureKind.item || treasureKind == TreasureKind.card || treasureKind == TreasureKind.card_rf || treasureKind == TreasureKind.card_lb)
		{
			if (num > 0 && num3 + num >= player.cardMax)
			{
				msg = "レブナントの" + msg;
				if (IsCardLimitOwnReve())
				{
					// Nothing was received, so the failure text replaces the partial-receipt line
					// and no reward list is attached.
					if (count == 0)
					{
						msg = msg + Message.Get(Message.Error.PresentRecvFailOverOwnLimit) + "合成か売却をおこないますか？\n";
						SeqParty._mode = SeqParty.Mode.Compose;
						ShowInfoWindowToSequence(msg, State.Idle, "Party", "合成/売却");
						return;
					}
					msg += "所持数が上限に達しているため、\n一部のプレゼントのみ受け取りました。\n合成か売却をおこないますか？\n";
					SeqParty._mode = SeqParty.Mode.Compose;
					AlignWindow.AlignMessage rewardAlignMessage2 = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
					rewardAlignMessage2.message = msg;
					ShowInfoWindowToSequence(rewardAlignMessage2, State.Idle, "Party", "合成/売却");
				}
				else if (count == 0)
				{
					msg = msg + Message.Get(Message.Error.PresentRecvFailOverOwnLimit) + "ショップで、所持上限を開放しますか？\n";
					ShowInfoWindowToSequenceExpandable(msg, State.Idle, SellType.Revenant, null);
				}
				else
				{
					msg += "所持数が上限に達しているため、\n一部のプレゼントのみ受け取りました。\nショップで、所持上限を開放しますか？\n";
					AlignWindow.AlignMessage rewardAlignMessage3 = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
					ShowInfoWindowToSequenceExpandable(msg, State.Idle, SellType.Revenant, rewardAlignMessage3.param);
				}
				return;
			}
		}
		// Reached for a weapon shortfall, or when the card branch did not return.
		if (treasureKind == TreasureKind.weapon && num2 > 0 && num4 + num2 >= player.weaponMax)
		{
			msg = "武器の" + msg;
			if (IsWeaponLimitOwnReve())
			{
				if (count == 0)
				{
					msg = msg + Message.Get(Message.Error.PresentRecvFailOverOwnLimit) + "武器を売却しますか？\n";
					ShowInfoWindowToSequence(msg, State.Idle, "Weapon", "武器");
				}
				else
				{
					msg += "所持数が上限に達しているため、\n一部のプレゼントのみ受け取りました。\n武器を売却しますか？\n";
					AlignWindow.AlignMessage rewardAlignMessage4 = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
					rewardAlignMessage4.message = msg;
					ShowInfoWindowToSequence(rewardAlignMessage4, State.Idle, "Weapon", "武器");
				}
			}
			else if (count == 0)
			{
				msg = msg + Message.Get(Message.Error.PresentRecvFailOverOwnLimit) + "ショップで、所持上限を開放しますか？\n";
				ShowInfoWindowToSequenceExpandable(msg, State.Idle, SellType.Weapon, null);
			}
			else
			{
				msg += "所持数が上限に達しているため、\n一部のプレゼントのみ受け取りました。\nショップで、所持上限を開放しますか？\n";
				AlignWindow.AlignMessage rewardAlignMessage5 = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
				ShowInfoWindowToSequenceExpandable(msg, State.Idle, SellType.Weapon, rewardAlignMessage5.param);
			}
		}
		else
		{
			// Any other shortfall, or one the caps do not explain, gets this message; the state
			// returns to Idle either way.
			msg = "不明なエラーが発生したため、\n";
			if (count == 0)
			{
				msg += "プレゼントを受け取れませんでした。";
				ShowInfoWindow(msg, State.Idle);
				return;
			}
			msg += "一部のプレゼントのみ受け取りました。\n";
			AlignWindow.AlignMessage rewardAlignMessage6 = ItemDetailParam.GetRewardAlignMessage(lastReceivedItemList);
			rewardAlignMessage6.message = msg;
			ShowInfoWindow(rewardAlignMessage6, State.Idle);
		}
	}

	private int GetReceivedPresentInfoCount()
	{
		int num = _lastRecvPresentInfoTotal;
		PresentInfo[] presentList = DataManager.user.player.presentList;
		for (int i = 0; i < _lastReceivedIDList.Count; i++)
		{
			for (int j = 0; j < presentList.Length; j++)
			{
				if (_lastReceivedIDList[i] == presentList[j].idx)
				{
					num--;
				}
			}
		}
		return num;
	}

	private void ST_Idle_Enter()
	{
		ResetFlg();
		_presentInfoList.Bringin();
		if (_needRefreshScrollView)
		{
			_needRefreshScrollView = false;
			_presentInfoList.Refresh(DataManager.user.player.presentList);
			_presentInfoList.ForceScroll(s_localYWhenReceiveSingle);
		}
		int presentCnt = DataManager.user.player.presentCnt;
		_presentInfoTotal.SetTotal(presentCnt, 200);
		if (_afterAwake && presentCnt >= 175)
		{
			InfoWindow.Show(delegate
			{
			}, PanelCommonDialog.TitleType.None, null, "プレゼントボックス内のアイテム数が\n上限に近づいています。\n[FF0000]上限を超えると古いものから削除されます。[-]\n\n削除される前にアイテムを受け取ってください。", "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0);
		}
		_afterAwake = false;
		_userOwnInfo.Refresh();
		_presentInfoList.EnablePlataButtonAll(true);
		EnableTwoSelectAllButtons(b: true);
		_goBtnRecvSelected.SetActive(false);
	}

	private void EnableTwoSelectAllButtons(bool b)
	{
		UIButtonColor.State state = ((!b) ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal);
		_btnSelectAllWithoutReve.SetState(state, immediate: true);
		_colSelectAllWithoutReve.enabled = b;
		_goBtnSelectAll.SetActive(b);
	}

	private void ST_Idle()
	{
		if (!SequenceManager.IsTutorial() && DataManager.user.player.presentCnt == 0)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmNoPresent);
		}
		else
		{
			if (_onClickExit)
			{
				if (SequenceManager.IsTutorial())
				{
					_presentTutorial.OnTapGUI();
				}
				else
				{
					_stateMachine.SetNextStateImmediate(State.ReturnToMap);
				}
				return;
			}
			if (SequenceManager.IsAndroidBack(false))
			{
				SequenceManager.SetAndroidBack(false);
				if (!InfoWindow.IsShow())
				{
					_stateMachine.SetNextStateImmediate(State.ReturnToMap);
				}
			}
			if (_presentInfoList.GetSelectedPresentInfoTotal() >= 1)
			{
				_stateMachine.SetNextStateImmediate(State.Select);
			}
			else if (_onClickElem)
			{
				// A single tap records counts as for a one-present receive; _lastPresentInfoTotal
				// = 1 is what later makes SendRecievePresent save the scroll position.
				recvClear();
				recvAdd(_selectedPresentInfo);
				_lastPresentInfoTotal = 1;
				_lastRecvPresentInfoTotal = 1;
				_lastReceivedIDList.Clear();
				_lastReceivedIDList.AddRange(_recvIDList);
				_lastRecvCardCount = 0;
				_lastRecvItemCount = 0;
				if (_selectedPresentInfo.data.IsCardType)
				{
					_lastRecvCardCount += _selectedPresentInfo.data.val;
				}
				else
				{
					_lastRecvItemCount += _selectedPresentInfo.data.val;
				}
				_stateMachine.SetNextStateImmediate(State.HttpRecieve);
			}
			else if (_onClickRecvAll)
			{
				ProcRecvAll();
				_stateMachine.SetNextStateImmediate(State.HttpRecieve);
			}
			else if (_onCLickRecvAllWithoutReve)
			{
				ProcRecvAllWithoutReve();
				if (_recvIDList.Count >= 1)
				{
					_stateMachine.SetNextStateImmediate(State.HttpRecieve);
				}
				else
				{
					_stateMachine.SetNextStateImmediate(State.ConfirmNoPresentExceptCard);
				}
			}
		}
	}

	private void ProcRecvAll()
	{
		recvClear();
		int present_recv = DataManager.config.present_recv;
		PresentInfo[] presentList = DataManager.user.player.presentList;
		for (int num = presentList.Length - 1; num >= 0; num--)
		{
			recvAdd(presentList[num]);
			if (_recvIDList.Count >= present_recv)
			{
				break;
			}
		}
		_lastReceivedIDList.Clear();
		_lastReceivedIDList.AddRange(_recvIDList);
		_lastPresentInfoTotal = presentList.Length;
		_lastRecvPresentInfoTotal = _recvIDList.Count;
		_lastRecvCardCount = 0;
		_lastRecvItemCount = 0;
		for (int num2 = presentList.Length - 1; num2 >= 0; num2--)
		{
			if (presentList[num2].data.IsCardType)
			{
				_lastRecvCardCount += presentList[num2].data.val;
			}
			else
			{
				_lastRecvItemCount += presentList[num2].data.val;
			}
		}
	}

	private void ProcRecvAllWithoutReve()
	{
		recvClear();
		int present_recv = DataManager.config.present_recv;
		PresentInfo[] presentList = DataManager.user.player.presentList;
		for (int num = presentList.Length - 1; num >= 0; num--)
		{
			if (!presentList[num].data.IsCardType)
			{
				recvAdd(presentList[num]);
				if (_recvIDList.Count >= present_recv)
				{
					break;
				}
			}
		}
		_lastPresentInfoTotal = presentList.Length;
		_lastRecvCardCount = 0;
		_lastRecvPresentInfoTotal = _recvIDList.Count;
		_lastReceivedIDList.Clear();
		_lastReceivedIDList.AddRange(_recvIDList);
		_lastRecvItemCount = 0;
		for (int num2 = presentList.Length - 1; num2 >= 0; num2--)
		{
			if (!presentList[num2].data.IsCardType)
			{
				_lastRecvItemCount += presentList[num2].data.val;
			}
		}
	}

	private void ST_Select_Enter()
	{
		ResetFlg();
		EnableTwoSelectAllButtons(b: false);
		_goBtnRecvSelected.SetActive(true);
		_presentInfoList.EnablePlataButtonAll(false);
	}

	private void ST_Select()
	{
		if (DataManager.user.player.presentCnt == 0)
		{
			_stateMachine.SetNextStateImmediate(State.ConfirmNoPresent);
		}
		else if (_presentInfoList.GetSelectedPresentInfoTotal() == 0)
		{
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
		else if (_onClickExit)
		{
			_stateMachine.SetNextStateImmediate(State.ReturnToMap);
		}
		else if (_onClickRecvSelected)
		{
			ProcRecvSelected();
			_stateMachine.SetNextStateImmediate(State.HttpRecieve);
		}
	}

	private void ProcRecvSelected()
	{
		recvClear();
		List<PresentInfo> selectedList = _presentInfoList.GetSelectedList();
		selectedList.ForEach(delegate(PresentInfo p)
		{
			recvAdd(p);
		});
		_lastReceivedIDList.Clear();
		_lastReceivedIDList.AddRange(_recvIDList);
		_lastRecvPresentInfoTotal = _recvIDList.Count;
		_lastPresentInfoTotal = DataManager.user.player.presentList.Length;
		_lastRecvItemCount = 0;
		_lastRecvCardCount = 0;
		foreach (PresentInfo item in selectedList)
		{
			if (item.data.IsCardType)
			{
				_lastRecvCardCount += item.data.val;
			}
			else
			{
				_lastRecvItemCount += item.data.val;
			}
		}
	}

	private void ST_HttpRecv_Enter()
	{
		ResetFlg();
		SendRecievePresent(_recvIDList.ToArray());
	}

	private void SendRecievePresent(long[] presentIDArr)
	{
		SequenceManager.ShowProgressIcon();
		s_localYWhenReceiveSingle = 0f;
		DataManager.accessor.receivePresent(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(is_show: false);
			if (!(this == null))
			{
				_needRefreshScrollView = true;
				if (result == DP_RESULT.OK)
				{
					if (_lastPresentInfoTotal == 1)
					{
						s_localYWhenReceiveSingle = _presentInfoList.GetCurrentScrollViewLocalY();
					}
					if (SeqReward.GetNewCardListLength() >= 1)
					{
						_stateMachine.SetNextState(State.End);
						SequenceManager.ChangeSequence("Reward");
					}
					else
					{
						_stateMachine.SetNextState(State.PresentRecvMsg);
					}
				}
				else
				{
					// On failure, the stored selection is summed per cap as in
					// ST_PresentRecvMsg_Enter, with no received list involved. The card cap is
					// checked first, then weapons, and only when neither is hit does the message
					// come from the result code.
					string msg = null;
					List<LocalDataPresent.SelectInfo> lastReceivedSelectInfo = DataManager.localPresent._lastReceivedSelectInfo;
					PlayerInfo player = DataManager.user.player;
					int num = 0;
					int num2 = 0;
					foreach (LocalDataPresent.SelectInfo item in lastReceivedSelectInfo)
					{
						if (item._kind == TreasureKind.card || item._kind == TreasureKind.card_rf || item._kind == TreasureKind.card_lb)
						{
							num += item._value;
						}
						else if (item._kind == TreasureKind.weapon)
						{
							num2 += item._value;
						}
					}
					int num3 = ((player.card != null) ? player.card.Length : 0);
					int num4 = ((player.weapon != null) ? player.weapon.Length : 0);
					if (num > 0 && num3 + num >= player.cardMax)
					{
						msg = "レブナントの" + Message.Get(Message.Error.PresentRecvFailOverOwnLimit);
						if (IsCardLimitOwnReve())
						{
							SeqParty._mode = SeqParty.Mode.Compose;
							ShowInfoWindowToSequence(msg + "合成か売却をおこないますか？\n", State.Idle, "Party", "合成/売却");
						}
						else
						{
							ShowInfoWindowToSequenceExpandable(msg + "ショップで、所持上限を開放しますか？\n", State.Idle, SellType.Revenant, null);
						}
					}
					else if (num2 > 0 && num4 + num2 >= player.weaponMax)
					{
						msg = "武器の" + Message.Get(Message.Error.PresentRecvFailOverOwnLimit);
						if (IsWeaponLimitOwnReve())
						{
							ShowInfoWindowToSequence(msg + "武器を売却しますか？\n", State.Idle, "Weapon", "武器");
						}
						else
						{
							ShowInfoWindowToSequenceExpandable(msg + "ショップで、所持上限を開放しますか？\n", State.Idle, SellType.Weapon, null);
						}
					}
					else
					{
						msg = Message.GetErrorMsg(Message.Error.PresentRecvFail, result);
						ShowInfoWindow(msg, State.Idle);
					}
				}
			}
		}, presentIDArr);
	}

	private void ST_ConfirmNoPresentExceptCard_Enter()
	{
		ResetFlg();
		// Closing the dialog returns to Idle.
		ShowInfoWindow(Message.Get(Message.GameInfo.PresentNoPresentExceptCard), State.Idle);
	}

	private void ST_ConfirmNoPresent_Enter()
	{
		ResetFlg();
		// Closing the dialog leaves for the map, since the box is empty.
		ShowInfoWindow(Message.Get(Message.GameInfo.PresentNoPresent), State.ReturnToMap);
	}

	private void ST_ReturnToMap_Enter()
	{
		ResetFlg();
		TextureManager.UnloadResources(0, true);
		SequenceManager.ChangeSequence("Map");
	}

	public void OnClickExit()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickExit = true;
	}

	public void OnClickRecvAllWithoutReve()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onCLickRecvAllWithoutReve = true;
	}

	public void OnClickRecvAll()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickRecvAll = true;
	}

	public void OnClickRecvSelected()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickRecvSelected = true;
	}

	private void OnClcikPlate(PresentInfo info)
	{
		_onClickElem = true;
		_selectedPresentInfo = info;
	}

	private void OnClickItem(PresentInfo info, bool isChecked)
	{
		if (!(_labelRecvSelected == null))
		{
			int selectedPresentInfoTotal = _presentInfoList.GetSelectedPresentInfoTotal();
			_labelRecvSelected.text = $"選択中のみ\n受け取る\n{selectedPresentInfoTotal}/{DataManager.config.present_recv}";
		}
	}

	public GameObject GetRevenantElem()
	{
		// Returns null when the list reference is missing.
		if (_presentInfoList != null)
		{
			return _presentInfoList.GetRevenantElem();
		}
		return null;
	}

	public GameObject GetExitBtn()
	{
		return _goBtnExit;
	}

	public bool IsEndFadeIn()
	{
		// True once the screen has settled in Idle.
		return _stateMachine.CurrentState == State.Idle;
	}
}
