/*
 * Connects game code to the game server. Most public methods build an API path, query string or
 * WWWForm, start a ServerProvider coroutine on this component, and in its callback read the
 * response's "res" into a DP_RESULT before calling the caller's delegate. Responses usually pass
 * through dispatchServerData, which walks the "body" tree and hands each typed node to the parser
 * at that index in _bodyParserArr; those parsers update the DataManager stores. Awake must run
 * first, because it creates the shared provider and the parser table. Battle entry calls store
 * hashes that the result calls send back, and master-data loaders parse on a Thread they return.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// A MonoBehaviour because every request runs as a Unity coroutine started on this component. The
/// GameObject must stay active for a response callback to run after its request returns.
/// </summary>
public class DataAccessor : MonoBehaviour
{
	/// <summary>
	/// Holds the first DataAccessor whose Awake ran. Any later instance sees it set and skips all
	/// setup.
	/// </summary>
	private static DataAccessor _inst;
	/// <summary>
	/// Static, so every DataAccessor shares the provider that the first Awake adds. Calls made
	/// before that Awake find it null.
	/// </summary>
	private static ServerProvider _provider = null;
	/// <summary>
	/// Transaction id that FinishPurchase is currently reporting; empty means nothing is in flight.
	/// It is set before stonePurchase starts and cleared in that call's callback, so a repeat call
	/// with the same id during the wait returns at once.
	/// </summary>
	private string _nowTransactionID = string.Empty;
	/// <summary>
	/// Indexed by the numeric RES_TYPE in each body node's "type" field. A null slot means nodes of
	/// that type are counted but not parsed. Only the instance that ran Awake's setup fills this
	/// array.
	/// </summary>
	private BaseBodyParser[] _bodyParserArr;

	/// <summary>
	/// Raised by stonePurchase after every purchase response. It receives the parsed "present_list"
	/// items, or null when the response has no such key.
	/// </summary>
	public event Action<ItemDetail[]> _eventGetAdditionalPresentWhenPurchase;
	////////////////////////////////////////////////////////////////
	// Initialize Methods
	////////////////////////////////////////////////////////////////
	public string getWebURL(WebConstants.URL e) {
		// Joins the provider's host and the enum's path with one slash. A host H and a path P give
		// "H/P", so the path must not begin with a slash or the result gets two.
		return _provider.ServerHost + "/" + WebConstants.GetURLStr(e);
	}

	/// <summary>
	/// Same join as the enum overload, but takes a path the caller has already built.
	/// </summary>
	public string getWebURL (string path) {
		return _provider.ServerHost + "/" + path;
	}

	/// <summary>
	/// Only the first instance does any setup. A second component returns early and keeps a null
	/// parser array and no provider of its own.
	/// </summary>
	private void Awake () {
		if (null != _inst) {
			return;
		}

		_inst = this;

		// The provider is added to this same GameObject, so the two components share one lifetime.
		_provider = this.gameObject.AddComponent<ServerProvider>();

		// The length of 49 covers indexes 0 to 48. processServerData checks each type against
		// Length, so a type above 48 is reported but not parsed. The quest and chain-story parsers
		// take DataManager lists when they are built, so those stores must already exist when
		// Awake runs.
		_bodyParserArr = new BaseBodyParser[49]
		{
			new BodyParserUserData(),				// 0		USER_DATA
			new BodyParserCardList(),				// 1		CARD_LIST
			new BodyParserItemList(),				// 2		ITEM_LIST
			new BodyParserFriendList(),				// 3		FRIEND_LIST
			new BodyParserPlaceList(),				// 4		PLACE_LIST
			new BodyParserMainQuestList(DataManager.quest._mainQuestList),	// 5		MAIN_QUEST_LIST
			new BodyParserCharaQuestList(DataManager.quest._charaQuestList),// 6		CHARA_QUEST_LIST
			new BaseBodyParserQuest(DataManager.quest._otherQuestList),		// 7		OTHER_QUEST_LIST
			new BodyParserHelpList(),			// 8		HELP_LIST
			new BodyParserFriendOfferedList(),	// 9		FRIEND_OFFERED_LIST
			new BodyParserRaidList(),			// 10		RAID_LIST
			new BodyParserGetCardID(),			// 11		GET_CARD_IDS
			new BodyParserTmpData(),			// 12		TMP_DATA
			new BodyParserPresentList(),		// 13		PRESENT_LIST
			new BodyParserGameData(),			// 14		GAME_DATA
			new BodyParserStoneCnt(),			// 15		STONE_CNT
			null,								// 16
			null,								// 17
			null,								// 18
			new BodyParserUserParam(),			// 19		USER_PARAM
			new BodyParserUserDeck(),			// 20		USER_DECK
			new BodyParserWeaponList(),			// 21		WEAPON_LIST
			new BodyParserWeaponRecipe(),		// 22		WEAPON_RECIPE_KEEPING_NUM_LIST
			new BodyParserMaterialList(),		// 23		MATERIAL_LIST
			new BodyParserMissionList(),		// 24		MISSION_LIST
			new BodyParserDailyBattleList(),	// 25		DAILY_BATTLE_LIST
			new BodyParserUserCoreData(),		// 26		USER_POTENTIAL_ITEM_DATA
			null,								// 27
			new BodyParserCharacterList(),		// 28		USER_HERO_DATA
			new BodyParserGreatBattleItem(),	// 29
			new BodyParserGreatBattleDice(),	// 30
			new BodyParserOwnedWeaponData(),	// 31
			new BodyParserGachaList(),			// 32
			new BodyParserUserFragmentList(),	// 33
			null,								// 34
			null,								// 35
			new BodyParserRaidUnlock(),			// 36
			new BodyParserSubjugationList(),	// 37
			new BodyParserGreatBattleData(),	// 38
			new BaseBodyParserQuest(DataManager.quest._chainCollaboList),	// 39		QUEST_CHAIN_COLLABO
			new BaseBodyParserQuest(DataManager.quest._chainEventList),		// 40		QUEST_CHAIN_EVENT
			new BodyParserChainStoryProgress(DataManager.chainStory.gaChainStoryInfoList),          // 41   CHAINSTORY_INFO_PLAYER
            new BodyParserChainStoryProgress(DataManager.chainStory.gaChainStoryInfoListCollabo),   // 42   CHAINSTORY_INFO_PLAYER_CB
            new BodyParserChainStoryProgress(DataManager.chainStory.gaChainStoryInfoListEvent),     // 43   CHAINSTORY_INFO_PLAYER_EV
            new BodyParserGreatBattleCardList(),// 44		GREATBATTLE_CARD_LIST
            new BodyParserGreatBattleList(),    // 45		GREATBATTLE_LIST
            new BaseBodyParserQuest(DataManager.quest._limitedQuestList),   // 46       QUEST_LIMITED
			new BaseBodyParserQuest(DataManager.quest._greatBtlQuestList),  // 47       QUEST_GREATBATTLE
			new BodyParserMonthlyPurchase(),    // 48       MONTHLY_PURCHASE
		};
	}


	/// <summary>
	/// Exposes the shared static provider. It is null until the first Awake has run.
	/// </summary>
	public ServerProvider provider {
		get { return _provider; }
	}

	private void CheckInstance () {
		return;
	}

	////////////////////////////////////////////////////////////////
	// Get Server Info
	////////////////////////////////////////////////////////////////	
	private DP_RESULT getAPIResult (Dictionary<string, object> result) {
		// Falls back to ERR_UNKNOWN when "res" is missing. The value goes through ToString and
		// int.Parse, so both a boxed number and a numeric string work, but non-numeric text throws
		// FormatException. The dictionary itself must be non-null.
		DP_RESULT res = DP_RESULT.ERR_UNKNOWN;
		object ret;

		if (result.TryGetValue ("res", out ret)) {
			res = (DP_RESULT)(int.Parse (ret.ToString ()));
		}

        return res;
	}

	/// <summary>
	/// Thin pass-throughs to the provider's download bookkeeping. Handles come from requestDownload
	/// and are owned by the provider.
	/// </summary>
	public void releaseDownload (int handle) {
		CheckInstance();
		_provider.releaseDownload (handle);
	}

	public DownloadInfo getDownloadInfo (int handle) {
		CheckInstance();
		return _provider.getDownloadInfo (handle);
	}

	public int requestDownload (DeliverFileInfo fileinfo) {
		CheckInstance();
		return _provider.requestDownload (fileinfo);
	}

	public void downloadFileUnmanaged (Action<WebClient> wc, DeliverFileInfo info) {
		CheckInstance();
		// The provider's coroutine runs on this component, so the download stops if this
		// GameObject is disabled or destroyed.
		StartCoroutine (_provider.downloadFileUnmanaged (wc, info));
	}

	public void startDownload (Action<DP_RESULT> resultCallBack, int handle) {
		CheckInstance();
		// Forwards the provider's download result unchanged to the caller once the coroutine for
		// this handle finishes.
		StartCoroutine (_provider.downloadFile (
			(result) => {
				DeliverFileInfo info = _provider.getDownloadInfo(handle).info;

				resultCallBack (result);
			}, handle
		)
		);
	}

	/// <summary>
	/// Unlike getAPIResult, this unboxes "res" directly with an int cast. The value must therefore
	/// be boxed as exactly an int; any other numeric type or a string throws InvalidCastException.
	/// </summary>
	public void GetContentsRoot(Action<DP_RESULT> resultCallBack, bool processError) {
		CheckInstance();
		StartCoroutine(_provider.GetContentsRoot(
			(obj) => {
				Dictionary<string, object> result = obj as Dictionary<string, object>;
				DP_RESULT res = DP_RESULT.ERR_UNKNOWN;
				object resObj;

				if (result.TryGetValue("res", out resObj)) {
					res = (DP_RESULT)(int)resObj;
				}

				resultCallBack(res);
			},
			processError
		));
	}

	public void startLogin (Action<DP_RESULT> resultCallBack, bool processError) {
		CheckInstance();
		// Success is decided by the provider's checkLogin on the raw response, not by
		// getAPIResult, and no body is dispatched here.
		StartCoroutine(_provider.login(
			(data) => {
				// ログイン要求が完了
				DP_RESULT result = _provider.checkLogin (data);
				resultCallBack(result);
			},
			processError
		));
	}

	/// <summary>
	/// Checks the node for "type", "proc" and "data" in that order and returns TYPE_ERROR,
	/// PROC_ERROR or DATA_ERROR for the first key that is missing. For example, a node with type 2
	/// and proc REPLACE is passed to the item-list parser's Replace, and 2 is returned.
	/// </summary>
	private RES_TYPE processServerData (Dictionary<string, object> node) {
		object val;
		if (!node.TryGetValue ("type", out val)) {
			return RES_TYPE.TYPE_ERROR;
		}
		
		object val_proc;
		if (!node.TryGetValue ("proc", out val_proc)) {
			return RES_TYPE.PROC_ERROR;
		}

		object val_data;
		if (!node.TryGetValue ("data", out val_data)) {
			return RES_TYPE.DATA_ERROR;
		}

		// Both fields are parsed through ToString and int.Parse, so numbers and numeric strings
		// are both accepted.
		RES_TYPE type = (RES_TYPE)(int.Parse (val.ToString ()));
		RES_PROC process = (RES_PROC)(int.Parse (val_proc.ToString ()));

		// A type below 0 or at least the array length skips parsing, but the method still returns
		// it, so callers that look in the returned list still see it.
		if (0 <= (int)type && (int)type < _bodyParserArr.Length) {
			BaseBodyParser parser = _bodyParserArr[(int)type];

			if (null != parser) {
				// Only these three quest types raise the update flag. The chain, limited and
				// great-battle quest parsers update their lists without setting it.
				if (type == RES_TYPE.CHARA_QUEST_LIST ||
				    type == RES_TYPE.MAIN_QUEST_LIST ||
				    type == RES_TYPE.OTHER_QUEST_LIST) {
					DataManager.quest.isQuestUpdated = true;
				}

				// A proc value outside these four cases calls no parser method, but the type is
				// still returned as if it had been handled.
				switch (process) {
					case RES_PROC.REPLACE:
						parser.Replace (val_data);
						break;
					case RES_PROC.OVERRIDE:
						parser.Override (val_data);
						break;
					case RES_PROC.APPEND:
						parser.Append (val_data);
						break;
					case RES_PROC.REMOVE:
						parser.Remove (val_data);
						break;
				}

				return type;
			}
		}

		return type;
	}

	/// <summary>
	/// Returns null when the response has no "body". Callers that test the list must check for null
	/// first, as getHelperList and the friend-list methods do.
	/// </summary>
	public List<RES_TYPE> dispatchServerData ( Dictionary<string, object> data) {
		if(!data.ContainsKey("body"))
		{
			return null;
		}
		
		return dispatchServerDataReEnt (data["body"], null);
	}

	/// <summary>
	/// Walks the body recursively. Lists are flattened depth-first, each dictionary is one node,
	/// and strings, numbers and nulls are skipped. Every result goes into the single list passed
	/// down. For example, a body of [ {type 1}, [ {type 2}, {type 3} ] ] yields [1, 2, 3].
	/// </summary>
	private List<RES_TYPE> dispatchServerDataReEnt (object data, List<RES_TYPE> res) {
		List<RES_TYPE> tmp = (null == res) ? new List<RES_TYPE>() : res;

		if (data is List<object>) {
			List<object> list = data as List<object>;
			foreach (object obj in list) {
				dispatchServerDataReEnt(obj, tmp);
			}
		} else if (data is Dictionary<string, object>) {
			Dictionary<string, object> node = data as Dictionary<string, object>;

			tmp.Add (processServerData(node));
		}

		return tmp;
	}

	////////////////////////////////////////////////////////////////
	// Tutorial Related Methods
	////////////////////////////////////////////////////////////////
	public void proceedTutorialWithName (Action<DP_RESULT> resultCallBack, int step, string userName, string heroName) {
		// userName and heroName are optional; a null leaves out its query parameter, and non-null
		// values are escaped before they are appended.
		CheckInstance();
		string url = "/tutorial?tid=" + step;
		if(null != userName)
		{
			url = url + "&name=" + Uri.EscapeUriString(userName);
		}
		if(null != heroName)
		{
			url = url + "&hero=" + Uri.EscapeUriString(heroName);
		}
		StartCoroutine(_provider.callAPI(url, (data) => {
			// APIが完了
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			// The body is dispatched before the tutorial check below, so the check reads the
			// tutorial step the server has just sent back.
			dispatchServerData (result);

			// チュートリアル終了
			if (DataManager.user.player.tutorial > 256) {
				TutorialManager.FinishTutorial ();
			}
			resultCallBack (res);
		}));
	}

	/// <summary>
	/// When a deck is given, party index 0 is always sent. The form repeats field l0 once per party
	/// slot with every live value first, then h0 once per slot with every hero value, so the server
	/// must pair them by position. A three-slot party sends l0, l0, l0, h0, h0, h0.
	/// </summary>
	public void proceedTutorial (Action<DP_RESULT> resultCallBack, int step, PartyDeck deck, bool reentry = false) {
		CheckInstance();
		WWWForm extraForm = null;
		string url = "/tutorial?tid=" + step;
		// retry_flag=1 is added only when reentry is true; otherwise the parameter is left out.
		if (reentry) {
			url += "&retry_flag=1";
		}
		if (deck != null) {
			int pt = 0;
			url = url + "&pt=" + pt;
			extraForm = new WWWForm();
			PartyDeck.DeckStatus status = deck.getDeckStatus(pt);
			for (int i = 0; i < status.party.Length; ++i) {
				extraForm.AddField ("l" + pt, status.party[i].live.ToString ());
			}
			for (int i = 0; i < status.party.Length; ++i) {
				extraForm.AddField ("h" + pt, status.party[i].hero.ToString ());
			}
		}
		StartCoroutine(_provider.callAPI(url, (data) => {
			// APIが完了
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);

			// チュートリアル終了
			if (DataManager.user.player.tutorial > 256) {
				TutorialManager.FinishTutorial ();
			}
			resultCallBack (res);
		}, extraForm));
	}

	/// <summary>
	/// Same flow as proceedTutorial but on the extra tutorial path. It sends no form and does not
	/// check whether the tutorial has ended.
	/// </summary>
	public void proceedExtraTutorial (Action<DP_RESULT> resultCallBack, int step, bool reentry) {
		CheckInstance();
		string url = "/tutorial/extra?tid=" + step;
		if (reentry) {
			url += "&retry_flag=1";
		}

		StartCoroutine (_provider.callAPI (url, (data) => {
			// APIが完了
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);

			resultCallBack (res);
		}));
	}

	////////////////////////////////////////////////////////////////
	// User Data Getting
	////////////////////////////////////////////////////////////////
	public void checkDayProceed (Action<DP_RESULT> resultCallBack) {
		// The response is dispatched whatever res is, so any body the server sends is applied even
		// on an error code.
		CheckInstance();
		StartCoroutine (_provider.checkDayProceed ((data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);
	
			resultCallBack (res);
		}));
	}

	public bool isNeedRelogin() {
		return _provider.isNeedRelogin();
	}

	/// <summary>
	/// The body is dispatched first. Then three top-level keys outside the body are read, each only
	/// if present: finished quests, the event list and the not-yet-received great battle id.
	/// </summary>
	public void updateAllData (Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		StartCoroutine (_provider.callAPI ("/user/all_data", (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);

			object obj;

			if (result.TryGetValue ("finished_quest", out obj)) {
				DataManager.quest.CheckQuestFinished (obj);
			}
			if (result.TryGetValue ("eventList", out obj)) {
				DataManager.user.eventList = Json.ToObjectArray<AvailableEventInfo[]>(obj);
			}

			if (result.TryGetValue("not_received_greatbattle_id", out obj))
			{
				// Convert.ToInt32 accepts any boxed numeric type or a numeric string, unlike the
				// direct int casts used elsewhere in this class.
				GreatBattle.MetaDataManager.GetInstance().notReceivedGreatbattleId = Convert.ToInt32(obj);
			}

			resultCallBack (res);
		}));
	}

	public void updateUserFlag (Action<DP_RESULT> resultCallBack, USER_FLAGS flag) {
		CheckInstance();
		// The bit is ORed into the local flags before the request and is not undone if the request
		// fails. The URL carries the whole combined value: flags 5 with a new flag 2 send 7.
		DataManager.user.player.clientFlag |= (int)flag;

		StartCoroutine(_provider.callAPIErrorIgnore ("/user/set_flag?flag=" + DataManager.user.player.clientFlag, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);
			resultCallBack (res);
		}));
	}

	/// <summary>
	/// Sends the current optionFlag as it is, so the caller must change
	/// DataManager.user.player.optionFlag before calling this.
	/// </summary>
	public void updateOptionFlag (Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		StartCoroutine(_provider.callAPIErrorIgnore ("/user/set_option?flag=" + DataManager.user.player.optionFlag, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);
			resultCallBack (res);
		}));
	}

	public void getHelperList (Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		// Local cache check: a helper master that has not expired lets the list be rebuilt from
		// memory without a request.
		if (DataManager.battle.helperMaster != null && DataManager.battle.helperValidTime >= DataManager.getServerTime ()) {
			DataManager.battle.updateHelperList ();

			// Enough helpers means strictly more than HelperMinimum. With a minimum of 3, four
			// helpers return ERR_API_NOT_MODIFIED with no request, while three fall through and
			// fetch again.
			if (DataManager.battle.helper.Length > DataManager.battle.HelperMinimum) {
				resultCallBack (DP_RESULT.ERR_API_NOT_MODIFIED);
				return;
			} else {
				// helper数が足りなくなったので、サーバに情報を取り直しにいく
			}
		}
		StartCoroutine (_provider.callAPI ("/user/help", (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				List<RES_TYPE> resList = dispatchServerData (result);

				// An OK response whose body has no HELP_LIST node is reported as ERR_NOT_FOUND,
				// and the helper array is cleared to null.
				if (resList != null && resList.Contains (RES_TYPE.HELP_LIST)) {
					DataManager.battle.updateHelperList ();
				} else {
					res = DP_RESULT.ERR_NOT_FOUND;
					DataManager.battle.helper = null;
				}
			}
			resultCallBack (res);
		}, null, ErrorRetry.Normal
		));
	}

	/// <summary>
	/// The body is not dispatched here. Only gacha_list is read, and it replaces the stored list
	/// only when the key is present.
	/// </summary>
	public void GetLotteryList(Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		string url = "/gacha/list";
		StartCoroutine(_provider.callAPI(url, (data) => {
			// APIが完了
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			object obj;
			if (res == DP_RESULT.OK) {
				// サーバからガチャリストを得る
				if (result.TryGetValue("gacha_list", out obj)) {
					DataManager.lottery.gacha_list = MiniJSON.Json.ToObjectArray<GachaInfo[]>(obj);
				}
			}
			resultCallBack(res);
		}));
	}

	public void PlayLottery(Action<DP_RESULT, ItemDetail[]> resultCallBack, int gachaID, int type, int btnID) {
		CheckInstance();
		string url = "/gacha/lot?gacha_id=" + gachaID + "&type=" + type + "&button_id=" + btnID;
		// During the tutorial the gacha parameters are dropped and a fixed tutorial step is called
		// instead.
		if (SequenceManager.IsTutorial()) url = "/tutorial?tid=" + 6;
		StartCoroutine(_provider.callAPI(url, (data) => {
			// APIが完了
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			ItemDetail[] presentList = null;
			if (res == DP_RESULT.OK) {
				// The local reward store is cleared before dispatch, so _rewardCardList holds only
				// the cards that this draw's body adds.
				DataManager.localReward.Clear();
				dispatchServerData(result);
				SeqReward.ClearNewCardList();
				// Each non-null card the parsers added is queued for the reward sequence, in list
				// order.
				List<CardInfo> cList = DataManager.localReward._rewardCardList;
				foreach (CardInfo c in cList) {
					if (c == null) {
						continue;
					}
					SeqReward.AddCardList(c);
				}
				// Extra cards listed in "present_card_list" are turned into new CardInfo objects
				// and queued after the body's cards.
				if (result.ContainsKey("present_card_list")) {
					object cardList = result["present_card_list"];
					PresentCardInfo[] presentCardList = Json.ToObjectArray<PresentCardInfo[]>(cardList);
					foreach (PresentCardInfo p in presentCardList) {
						SeqReward.AddCardList(new CardInfo(p.type, p.cid) {
							is_new = p.is_new,
							lv = p.lv,
							HP = p.hp,
							ATK = p.atk,
						});
					}
				}

				object obj = null;
				if (result.TryGetValue("present_list", out obj)) {
					// presentList stays null unless the call succeeded and the response had
					// "present_list".
					presentList = Json.ToObjectArray<ItemDetail[]>(obj);
				}
			}
			resultCallBack(res, presentList);
		}));
	}

	/// <summary>
	/// The gacha is identified by its id, plus two pack indexes named by their query parameters. On
	/// OK the body is dispatched before gacha_list replaces the stored list.
	/// </summary>
	public void ResetLottery(Action<DP_RESULT> resultCallBack, int gachaID, int RPackID, int SRPackID) {
		CheckInstance();
		string url = "/gacha/box_reset?gacha_id=" + gachaID + "&r_pack_idx=" + RPackID + "&sr_pack_idx=" + SRPackID;
		StartCoroutine(_provider.callAPI(url, (data) => {
			// APIが完了
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			object obj;
			if (res == DP_RESULT.OK) {
				dispatchServerData(result);

				// サーバからガチャリストを得る
				if (result.TryGetValue("gacha_list", out obj)) {
					DataManager.lottery.gacha_list = MiniJSON.Json.ToObjectArray<GachaInfo[]>(obj);
				}
			}
			resultCallBack(res);
		}));
	}

	/// <summary>
	/// On OK it dispatches the body, replaces the event list if one was sent, stores
	/// nextUpdateTime, and clears the forced-refresh flag that dramaResult and battleResult raise
	/// after a main quest.
	/// </summary>
	public void GetAvailableEvent(Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		string url = "/user/get_available_event";
		StartCoroutine (_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);

			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
				
				//サーバからイベントリストを得る
				object obj = null;
				if (result.TryGetValue("eventList", out obj)) {
					DataManager.user.eventList = Json.ToObjectArray<AvailableEventInfo[]>(obj);
				}

				//次の更新時間を取得
				if(result.TryGetValue("nextUpdateTime", out obj)) {
					// int.Parse through ToString, so a boxed number or a numeric string are both
					// accepted.
					DataManager.user.nextUpdateTime = int.Parse(obj.ToString());
				}

				// イベントクエストリストの強制更新
				DataManager.localMap._flgForceGetAvailableEvent = false;
			}
			resultCallBack(res);
		}));
	}

	////////////////////////////////////////////////////////////////
	// Raid Related Methods
	////////////////////////////////////////////////////////////////
	public void GetRaidList (Action<DP_RESULT> resultCallBack) {
		// Uses the shared helper: infinite retry, and the body is dispatched only on OK.
		SimpleApiImpl("/raid/list", resultCallBack);
	}

	public void GetRaidInfo (Action<DP_RESULT> resultCallback, int raidID) {
		SimpleApiImpl("/raid/get_data?rid=" + raidID, resultCallback);
	}

	/// <summary>
	/// keyType is sent as its integer value. unlockData stays null unless the call succeeded and
	/// the response had "unlock_data".
	/// </summary>
	public void UnlockRaid (Action<DP_RESULT, ResRaidUnlock> resultClbk, int raidID, ItemCode keyType, int keyTotal)
	{
		string url = string.Format("/raid/unlock?rid={0}&key={1}&num={2}", raidID, (int)keyType, keyTotal);
		CheckInstance();
		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			ResRaidUnlock unlockData = null;

			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
				object obj;
				// 解放成功
				if (result.TryGetValue("unlock_data", out obj))
				{
					unlockData = new ResRaidUnlock();
					Json.ToObject(unlockData, obj);
				}
			}
			resultClbk(res, unlockData);
		}));
	}

	public void SkipRaidEntry (Action<DP_RESULT, daBattleEarning> resultCallBack, int id, int difficulty, int num) {
		string url = string.Format("/raid/skipEntry?rid={0}&df={1}&num={2}", id, difficulty, num);
		CheckInstance();
		// A deep copy of the player taken before the request. processBattleEarning compares it
		// with the updated player to get the before and after values.
		PlayerInfo playerPrev = DataManager.user.player.DeepCopy();
		daBattleEarning earning = null;
		StartCoroutine(_provider.callAPI(url, (data) => {			
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {				
				DataManager.drama = null;
				SeqReward.ClearNewCardList();
				dispatchServerData (result);
				// The raid is entered and then left with a win around the earning calculation, so
				// the raid store goes through the same entry and exit steps as a played battle.
				// The earning uses 0 battle points and is marked as skipped.
				DataManager.raid.EnterRaid(id, difficulty);
				earning = processBattleEarning(result, playerPrev, 0, true);
				DataManager.raid.ExitRaid(BattleResult.Win);
			}
			resultCallBack(res, earning);
		}));
	}

	////////////////////////////////////////////////////////////////
	// Daily Battle Related Methods
	////////////////////////////////////////////////////////////////
	public void GetDailyBattleInfo(Action<DP_RESULT> resultCallback, int id ) {
		// Uses the shared helper: infinite retry, and the body is dispatched only on OK.
		SimpleApiImpl("/daily_battle/get?id=" + id, resultCallback);
	}

	////////////////////////////////////////////////////////////////
	// Subjugation Related Methods
	////////////////////////////////////////////////////////////////
	public void GetSubjugationList(Action<DP_RESULT> resultCallback ) {
		SimpleApiImpl("/subjugation/list", resultCallback);
	}

	////////////////////////////////////////////////////////////////
	// Weapon Related Methods
	////////////////////////////////////////////////////////////////
	public void ProduceWeapon (Action<DP_RESULT> resultCallBack, int recipeId) {
		// The gh parameter is always sent as 0. Only recipeId varies.
		CheckInstance();

		string url = "/weapon/produce?gh=" + 0 + "&wid=" + recipeId;
		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);

			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
			}

			resultCallBack(res);
		}));
	}

	public void RecycleWeapon (Action<DP_RESULT> resultCallBack, Int64 weaponIdx) {
		CheckInstance();

		string url = "/weapon/recycle?base_widx=" + weaponIdx;
		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);

			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
			}

			resultCallBack(res);
		}));
	}

	/// <summary>
	/// Each index becomes a repeated widxs parameter. The first uses "?" and the rest "&amp;", so
	/// [4, 9] gives "/weapon/sell?widxs=4&amp;widxs=9", and an empty array sends the bare path.
	/// </summary>
	public void SellWeapon (Action<DP_RESULT> resultCallBack, Int64[] weapons) {
		CheckInstance();

		string url = "/weapon/sell";
		bool isFirstParam = true;

		foreach(long widx in weapons) {
			url += (isFirstParam ? "?" : "&") + "widxs=" + widx;
			isFirstParam = false;
		}

		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);

			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
			}

			resultCallBack(res);
		}));
	}



	////////////////////////////////////////////////////////////////
	// Quest符号化対応
	////////////////////////////////////////////////////////////////
	public void GetQuestFinishedConditions(Action<DP_RESULT, GameFinishedCondition[]> resultCallback, int questID)
	{
		// On OK it dispatches the body and returns the parsed "finishedConditions". The array is
		// null when the call fails or the key is missing.
		CheckInstance();

		string url = "/quest/finished_conditions?qid="+questID;

		StartCoroutine(_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			GameFinishedCondition[] finishedConditions = null;

			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				object obj;
				if(result.TryGetValue("finishedConditions", out obj))
				{
					finishedConditions = Json.ToObjectArray<GameFinishedCondition[]>(obj);
				}
			}
			resultCallback(res, finishedConditions);
		}));
	}

	////////////////////////////////////////////////////////////////
	// Battle Related Methods
	////////////////////////////////////////////////////////////////
	public void EntryQuest (Action<DP_RESULT, string> resultCallBack, int questID, int chainStoryId = 0, int helperID = 0, int partyIdx = 0) {
		// An unknown quest id gives -1 for both type and kind. -1 is not Drama, so such a quest
		// takes the battle path and sends type=-1 in the URL.
		CheckInstance();

		QuestDigest questInfo = DataManager.quest.findDigest(questID);
		QuestType type = (QuestType)((questInfo != null) ? (int)questInfo.type : -1);
		QuestKindPrm prm = (QuestKindPrm)((questInfo != null) ? (int)questInfo.kind_prm : -1);

		string url = string.Empty;
		if (prm == QuestKindPrm.Drama) {
			// In the tutorial the drama path calls the tutorial entry with the player's current
			// tutorial step and sends no party index.
			if (SequenceManager.IsTutorial()) {
				url = "/tutorial/entry?tid=" + DataManager.user.player.tutorial;
			} else {
				url = "/quest/entry_drama_quest?type=" + (int)type + "&qid=" + questID;
				url = url + "&pt="+partyIdx;
			}
			StartCoroutine(_provider.callAPI (url, (data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				if (res == DP_RESULT.OK) {
					// Drama entry skips processBattleEntry. It clears the enemy set and the old
					// drama, then loads a new one only if the response has "drama".
					dispatchServerData (result);
					DataManager.drama = null;

					object dramaData;
					if (result.TryGetValue("drama", out dramaData)) {
						DataManager.drama = new daDrama();
						Json.ToObject(DataManager.drama, dramaData);
					}
					DataManager.battle.eneset = null;
					DataManager.quest.enterQuest (questID);
				}
				// alertText is always empty for drama quest entry
				resultCallBack (res, null);
			}));
		} else {
			if (SequenceManager.IsTutorial()) {
				// The battle path sends the helper and the party index both inside and outside the
				// tutorial; only the base path changes.
				url = "/tutorial/entry?tid=" + DataManager.user.player.tutorial + "&fid=" + helperID;
			} else {
				url = "/quest/entry_battle_quest?type=" + (int)type + "&qid=" + questID + "&fid=" + helperID;
			}
			url = url + "&pt="+partyIdx;
			StartCoroutine(_provider.callAPI (url, (data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				if (res == DP_RESULT.OK) {
					dispatchServerData (result);
					// res is replaced by the outcome of processBattleEntry, so an OK response
					// without a complete questInfo becomes ERR_BATTLE_ENTRY_FAILURE. The drama,
					// enterQuest and battle start steps below still run in that case.
					res = processBattleEntry (result, questID);
					DataManager.drama = null;

					object dramaData;
					if (result.TryGetValue("drama", out dramaData)) {
						DataManager.drama = new daDrama();
						Json.ToObject(DataManager.drama, dramaData);
					}
					DataManager.quest.enterQuest (questID);
					// The three chain quest types start on the chain-story map with chainStoryId.
					// Every other type starts with no map and id -1.
					if(type == QuestType.Chain || type == QuestType.ChainCollabo || type == QuestType.ChainEvent ) {
						DataManager.battle.start(BattleMode.Quest, MapType.ChainStory, chainStoryId);
					} else {
						DataManager.battle.start(BattleMode.Quest, MapType.None, -1);
					}
                }
				// Stays null when the response has no "text", whereas the raid, daily and
				// subjugation entries default it to an empty string.
				string alertText = null;
				if (result.ContainsKey ("text")) {
					alertText = result["text"].ToString ();
				}
				resultCallBack (res, alertText);
			}));
		}
	}

	/// <summary>
	/// The result of processBattleEntry is not used, and quest id 0 is passed. After the enemy set
	/// and hashes are stored, the raid store and the battle are started with the raid id.
	/// </summary>
	public void raidEntry (Action<DP_RESULT, string, BattleMode> resultCallBack, int raidID, int difficulty, int helperID, int partyIdx) {
		CheckInstance();
		string url = "/raid/entry?" + "rid=" + raidID + "&df=" + difficulty + "&fid=" + helperID + "&pt="+partyIdx;
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				processBattleEntry (result, 0);
				DataManager.drama = null;

				DataManager.raid.EnterRaid (raidID, difficulty);
				DataManager.battle.start(BattleMode.Raid, MapType.Raid, raidID);
			}
			string alertText = string.Empty;
			if (result.ContainsKey ("text")) {
				alertText = result["text"].ToString ();
			}
			resultCallBack (res, alertText, BattleMode.Raid);
		}));
	}

	/// <summary>
	/// Same flow as raidEntry, but it also loads a drama from the response when one is present
	/// before entering the daily battle.
	/// </summary>
	public void dailyBattleEntry (Action<DP_RESULT, string, BattleMode> resultCallBack, int id, int difficulty, int helperID, int partyIdx) {
		CheckInstance();
		string url = "/daily_battle/entry?" + "id=" + id + "&df=" + difficulty + "&fid=" + helperID + "&pt="+partyIdx;
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				processBattleEntry (result, 0);
				DataManager.drama = null;
				object dramaData;
				if (result.TryGetValue("drama", out dramaData)) {
					DataManager.drama = new daDrama();
					Json.ToObject(DataManager.drama, dramaData);
				}
				DataManager.dailyBattle.EnterDailyBattle (id, difficulty);
				DataManager.battle.start(BattleMode.DailyBattle, MapType.DailyBattle, id);
			}
			string alertText = string.Empty;
			if (result.ContainsKey ("text")) {
				alertText = result["text"].ToString ();
			}
			resultCallBack (res, alertText, BattleMode.DailyBattle);
		}));
	}

	/// <summary>
	/// Same flow as raidEntry, except that DataManager.drama is left unchanged.
	/// </summary>
	public void subjugationEntry (Action<DP_RESULT, string, BattleMode> resultCallBack, int subjuID, int difficulty, int helperID, int partyIdx) {
		CheckInstance();
		string url = "/subjugation/entry?" + "s_id=" + subjuID + "&df=" + difficulty + "&fid=" + helperID + "&pt="+partyIdx;
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				processBattleEntry (result, 0);
				DataManager.subjugation.EnterSubjugation(subjuID, difficulty);
				DataManager.battle.start(BattleMode.Subjugation, MapType.Subjugation, subjuID);
			}
			string alertText = string.Empty;
			if (result.ContainsKey ("text")) {
				alertText = result["text"].ToString ();
			}
			resultCallBack (res, alertText, BattleMode.Subjugation);
		}));
	}

	/// <summary>
	/// Needs a "questInfo" object holding "eneset", "hero", "live" and "timestamp". Each of the
	/// first three is a JSON document sent as a string; if any key is missing the method returns
	/// ERR_BATTLE_ENTRY_FAILURE and changes nothing.
	/// </summary>
	private DP_RESULT processBattleEntry (Dictionary<string, object> result, int questId) {
		DP_RESULT res = DP_RESULT.ERR_BATTLE_ENTRY_FAILURE;
		if (result.ContainsKey ("questInfo")) {
			Dictionary<string, object> questInfo = result ["questInfo"] as Dictionary<string, object>;
			if (questInfo.ContainsKey ("eneset") &&
				questInfo.ContainsKey ("hero") &&
				questInfo.ContainsKey ("live") &&
				questInfo.ContainsKey ("timestamp")) {
				// 敵と味方のキャラセットのデータをとる
				string eneset = questInfo["eneset"].ToString ();
				// The raw strings are kept so the hashes below are computed over the exact text
				// the server sent.
				string hero = questInfo["hero"].ToString ();
				string live = questInfo["live"].ToString ();
				string timestamp = questInfo["timestamp"].ToString ();
				// These three keys are removed before questInfo is mapped onto DataManager.battle
				// below, so that mapping never sees them; timestamp stays.
				questInfo.Remove ("eneset");
				questInfo.Remove ("hero");
				questInfo.Remove ("live");
				DataManager.battle.eneset = new EnesetInfo ();
				object json_data = Json.Deserialize (eneset);
				Json.ToObject (DataManager.battle.eneset, json_data);
				// The hashes are later sent back as eh, ch and lh by battleResult and
				// postGreatBattleResult. The live-set hash uses the same hash function as the hero
				// set.
				DataManager.battle.lastEnesetHash = NativePlugin.GetHashEn (eneset, timestamp);
				DataManager.battle.lastCharaSetHash = NativePlugin.GetHashCh (hero, timestamp);
				DataManager.battle.lastLiveSetHash = NativePlugin.GetHashCh (live, timestamp);

				// The hero payload is wrapped as a "body" so that dispatchServerData applies its
				// nodes through the normal parsers.
				string heroBody = "{\"body\":" + hero + "}";
				
				Dictionary<string,object> bodyData = MiniJSON.Json.Deserialize (heroBody) as Dictionary<string,object>;
				dispatchServerData (bodyData);
				// This mapping must come before SetEneset, because DataManager.battle.id is filled
				// from questInfo here.
				MiniJSON.Json.ToObject (DataManager.battle, result ["questInfo"]);
				EnemyManager.SetEneset(DataManager.battle.id, DataManager.battle.eneset);
				res = DP_RESULT.OK;
			}
		}
		return res;
	}

	/// <summary>
	/// Same as processBattleEntry but reads the top-level response. Only "eneset" and "timestamp"
	/// are required, and only the enemy hash is computed.
	/// </summary>
	private DP_RESULT processRandomBattleEntry (Dictionary<string, object> result, int enesetId) {
		DP_RESULT res = DP_RESULT.ERR_BATTLE_ENTRY_FAILURE;
		if (result.ContainsKey ("eneset") && result.ContainsKey("timestamp")) {
			// 敵のキャラセットのデータをとる
			string eneset = result["eneset"].ToString ();
			// "eneset" is removed before the whole response is mapped onto DataManager.battle two
			// steps later.
			string timestamp = result["timestamp"].ToString ();
			result.Remove ("eneset");

			DataManager.battle.eneset = new EnesetInfo ();
			object json_data = Json.Deserialize (eneset);
			Json.ToObject (DataManager.battle.eneset, json_data);
			DataManager.battle.lastEnesetHash = NativePlugin.GetHashEn (eneset, timestamp);

			Json.ToObject (DataManager.battle, result);
			// An "id" in the response is parsed and overrides the battle id that the mapping above
			// set, so SetEneset is keyed by it.
			if(result.ContainsKey("id"))
			{
				string realEnesetId = result["id"].ToString();
				DataManager.battle.id = int.Parse(realEnesetId);
			}

			EnemyManager.SetEneset(DataManager.battle.id, DataManager.battle.eneset);
			res = DP_RESULT.OK;
		}
		return res;
	}

	/// <summary>
	/// Must run after the response has been dispatched, so DataManager.user.player holds the new
	/// values while playerPrev holds the old ones. The result is also stored in
	/// DataManager.battle.earning.
	/// </summary>
	private daBattleEarning processBattleEarning (object data, PlayerInfo playerPrev,
		int battlePt, bool skip = false) {
		Dictionary<string, object> result = data as Dictionary<string, object>;
		daBattleEarning earning = new daBattleEarning ();
		
		object val;
		if (result.TryGetValue("earns", out val)) {
			Json.ToObject (earning, val);
		}

		if (result.TryGetValue("recovery_val", out val)) {
			earning.recoverAP = int.Parse(val.ToString());
		}

		if (result.TryGetValue("result_rank", out val)) {
			// The direct int cast needs "result_rank" to be boxed as exactly an int.
			earning.resultRank = (QuestCurrent.Rank)(int)val;
		}

		// 非表示なクエスト報酬
		// クエスト報酬（通貨）はDataManagerに即反映してしまうので、算出しておく
		int moneyCalc = 0;
		// A quest reward that is item 10 counts as money and item 11 as gacha points. Its value is
		// taken off the now values below, so the shown gain leaves that reward out.
		int gachaPtCalc = 0;
		if (earning.quest_reward != null) {
			ItemDetail quest_reward = earning.quest_reward;
			if (quest_reward.type == TreasureKind.item && quest_reward.id == 10) {
				moneyCalc = quest_reward.val;
			}
			if (quest_reward.type == TreasureKind.item && quest_reward.id == 11) {
				gachaPtCalc = quest_reward.val;
			}
		}

		earning.prevLv = playerPrev.lv;
		earning.nowLv = DataManager.user.player.lv;
		earning.prevFriendMax = playerPrev.friendMax;
		earning.nowFriendMax = DataManager.user.player.friendMax;

		int prevExp = playerPrev.disp_exp;
		int prevNextExp = playerPrev.next_exp;
		int nowExp = DataManager.user.player.disp_exp;
		int nowNextExp = DataManager.user.player.next_exp;

		// ここだけ空白にしておくと、Playerのlvが1（新規登録直後）
		// のとき、0除算してしまう
		if (nowNextExp == 0) nowNextExp = 1;
		// A next_exp of 0 is replaced by 1, so the division below cannot divide by zero.
		if (prevNextExp == 0) prevNextExp = 1;

		// Example: disp_exp 30 and next_exp 120 give a rate of 0.25 and expToNext 90. Rates above
		// 1 are clamped to 1.
		earning.nowExpRate = ((float)nowExp) / ((float)nowNextExp);
		earning.prevExpRate = ((float)prevExp) / ((float)prevNextExp);
		earning.expToNext = nowNextExp - nowExp;
		if (earning.nowExpRate > 1.0f) earning.nowExpRate = 1.0f;
		if (earning.prevExpRate > 1.0f) earning.prevExpRate = 1.0f;

		// これはそのままサーバから最新の値を設定する
		earning.prevStamina = playerPrev.staminaMax;
		// The stamina and cost maxima are copied from the snapshot and from the current player as
		// they are.
		earning.nowStamina = DataManager.user.player.staminaMax;
		earning.prevCost = playerPrev.costMax;
		earning.nowCost = DataManager.user.player.costMax;

		// これはクエスト報酬で所持数が変動する可能性がある
		earning.prevMoney = playerPrev.money;
		// Example: money 3500 after the battle and a money quest reward of 500 give nowMoney 3000.
		earning.nowMoney = DataManager.user.player.money - moneyCalc;

		earning.prevGachaPt = playerPrev.gachaPt;
		earning.nowGachaPt = DataManager.user.player.gachaPt - gachaPtCalc;

		int cnt = 0;
		// バトル前に編成していたカードを取得し、増減を計上する
		int pt = MapLocalSave.GetBattlePartyIndex ();
		// The party is read from the snapshot, using the party index saved for the battle, so
		// cards that changed during the battle are still matched.
		PartyDeck.DeckStatus deck = playerPrev.deck.getDeckStatus (pt);
		int deckCount = deck.party.Length;

		// Sized for every slot, then cut down to the number of slots whose hero is not -1. A
		// three-slot party with one empty slot ends with two entries.
		earning.chara = new CharaResultInfo[deckCount];
		foreach (PartyDeck.DeckInfo info in deck.party) {
			if (info.hero != -1) {
				earning.chara [cnt] = new CharaResultInfo ();
				earning.chara[cnt].Create(playerPrev.GetCardInfoByIndex (info.hero), DataManager.user.player.GetCardInfoByIndex (info.hero), info.live, null);
				checkNewHeroBondQuest (ref earning.chara[cnt]);
				cnt++;
			}
		}
		System.Array.Resize<CharaResultInfo> (ref earning.chara, cnt);

		// 入手カードリストを生成。Resultシーンでシーケンスが進行する
		SeqReward.ClearNewCardList();
		// Each card-type treasure is matched once, by ID, to the first card in the local reward
		// list. That same CardInfo is queued val times, and Remove is called once per loop pass.
		if (earning.treasure != null) {
			foreach (ItemDetail item in earning.treasure) {
				var treasure = item;
				if (treasure.IsCardType) {
					CardInfo card = DataManager.localReward._rewardCardList.Find(x => x.ID == treasure.id);
					for (var i = 0; i < treasure.val; ++i) {
						SeqReward.AddCardList(card);
						DataManager.localReward._rewardCardList.Remove(card);
					}
				}
			}
		}

		earning.battlePoint = battlePt;
		earning.useSkip = skip;
		DataManager.battle.earning = earning;

		return earning;
	}

	private void ProcessQuestReward (object data) {
		
	}

	/// <summary>
	/// Compares only the first ability level. True means it changed between the two infos.
	/// </summary>
	public bool checkPersonalAbility (CharaInfo prevInfo, CharaInfo nowInfo) {
		return (!(prevInfo.ability_lv [0] == nowInfo.ability_lv [0]));
	}

	/// <summary>
	/// Scans the newly opened chara quests for one whose episode belongs to info's character and
	/// that has a chara condition for that character with a value above 1. The break leaves only
	/// the condition loop, so when several quests match, the last one wins.
	/// </summary>
	public void checkNewHeroBondQuest (ref CharaResultInfo info) {
		List<QuestDigest> questDiffList = DataManager.quest.getCharaQuestDiff ();
		info.newOpenedQuest = null;

		if (questDiffList != null) {
			foreach (QuestDigest quest in questDiffList) {
				if (quest != null) {
					EpisodeDesc epDesc = DataManager.episode.getEpisodeDesc (quest.quest_id);
					if (epDesc != null && epDesc.id == info.charaID) {
						if (quest.conditions != null) {
							for (int i = 0; i < quest.conditions.Length; i++) {
								if (quest.conditions [i] != null) {
									if (quest.conditions [i].type == QDCondition.Type.chara) {
										if (quest.conditions [i].id == info.charaID) {
											//
											// 親密度解放クエストはvalueが１
											//
											if (quest.conditions [i].val > 1) {
												info.newOpenedQuest = quest;
												break;	//	新規クエスト発見
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public void checkNewLiveBondQuest (ref CharaResultInfo info) {
		List<QuestDigest> questDiffList = DataManager.quest.getCharaQuestDiff ();
		info.newOpenedQuest = null;
		foreach (QuestDigest quest in questDiffList) {
			EpisodeDesc epDesc = DataManager.episode.getEpisodeDesc (quest.quest_id);
			// Takes the first new quest whose episode id matches the character, with no condition
			// check.
			if (epDesc.id == info.charaID) {
				info.newOpenedQuest = quest;
				break;	//	新規クエスト発見
			}
		}
	}

	////////////////////////////////////////////////////////////////
	// Drama Related Methods
	////////////////////////////////////////////////////////////////
	public void dramaResult (Action<DP_RESULT> resultCallBack, 
		DramaResult dramaResult, long[] cidxArray) {

		// The drama hash is sent as ch when there is one. qid falls back to 0 when no quest was
		// last played. Each card index in cidxArray adds a repeated pidx_ary parameter.
		CheckInstance();
		
		WWWForm form = new WWWForm ();
		if (DataManager.drama.lastCharaSetHash != null) {
			form.AddField ("ch", DataManager.drama.lastCharaSetHash);
		}
		int qid = 0;
		if (DataManager.quest != null && DataManager.quest.lastPlayedQuest != null) {
			qid = DataManager.quest.lastPlayedQuest.quest_id;
		}
		string url = string.Format ("/quest/result_drama_quest?qid={0}&res={1}", qid, (int)dramaResult);

		if (cidxArray != null) {
			for(int i = 0; i < cidxArray.Length; ++i) {
				url = url + "&pidx_ary=" + cidxArray[i];
			}
		}

		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);

			if (res == DP_RESULT.OK) {
				// The last-completed reward is cleared first, so a reward from an earlier run is
				// not kept when this response has no "earns".
				DataManager.quest._lastCompletedReward = null;//  repeat時にクリア報酬が引き継がれる不具合対応000000181

				object obj;
				//獲得したクエスト報酬を取得
				if (result.TryGetValue ("earns", out obj)) {
					daBattleEarning earning = new daBattleEarning();
					Json.ToObject (earning, obj);
					// The quest reward is given the quest's reward box list before it is stored as
					// the last completed reward. When either is null it is stored without one.
					ItemDetail treasure = earning.quest_reward;
					QuestDigest qd = DataManager.quest.lastPlayedQuest._qd;
					if (treasure != null && qd != null) {
						treasure.treasure = qd.reward_data.box;
					}
					DataManager.quest._lastCompletedReward = treasure;
				}
				
				// The body is dispatched after the reward is read and before exitQuest, so the
				// quest store ends the quest with the updated data.
				dispatchServerData (result);
				DataManager.quest.exitQuest(dramaResult);
				if (null != DataManager.quest)
				{
					QuestProgressInfo qPrInfo = DataManager.quest.lastPlayedQuest;
					if ( null != qPrInfo )
					{
						// Finishing a main quest sets the flag that makes the next
						// GetAvailableEvent fetch again.
						if ( QuestType.Main == qPrInfo.type )
						{
							DataManager.localMap._flgForceGetAvailableEvent = true;
						}
					}
				}
				// One specific quest id also raises a flag on the local map.
				if (qid == 10012201)
				{
					DataManager.localMap._needEfReleaseRaidBook = true;
				}
			}
			resultCallBack (res);
		}, form));
	}
	
	/// <summary>
	/// The mode and a deep copy of the player are taken before the request, so the earning is
	/// computed against the state before the battle. The three stored hashes are added to the form
	/// when set.
	/// </summary>
	public void battleResult (Action<DP_RESULT, daBattleEarning> resultCallBack, 
		BattleResult battleResult, RecordManager.SendData sendData, string battleLog) {
		CheckInstance();

		BattleMode mode = DataManager.battle.getBattleMode();
		PlayerInfo playerPrev = DataManager.user.player.DeepCopy();
		daBattleEarning earning = null;
		
		WWWForm form = new WWWForm ();
		if (DataManager.battle.lastEnesetHash != null) {
			form.AddField ("eh", DataManager.battle.lastEnesetHash);
		}
		if (DataManager.battle.lastCharaSetHash != null) {
			form.AddField ("ch", DataManager.battle.lastCharaSetHash);
		}
		if (DataManager.battle.lastLiveSetHash != null) {
			form.AddField ("lh", DataManager.battle.lastLiveSetHash);
		}
		
		string url = string.Empty;
		if (mode == BattleMode.Quest) {
			int qstId = 0;
			if (DataManager.quest != null && DataManager.quest.lastPlayedQuest != null) {
				qstId = DataManager.quest.lastPlayedQuest.quest_id;
			}
			url = string.Format ("/quest/result_battle_quest?qid={0}&res={1}", qstId, (int)battleResult);
		} else if (mode == BattleMode.Raid) {
			url = string.Format ("/raid/result?res={0}", (int)battleResult);
		} else if (mode == BattleMode.Subjugation) {
			url = string.Format ("/subjugation/result?res={0}", (int)battleResult);
		} else if (mode == BattleMode.DailyBattle) {
			url = string.Format ("/daily_battle/result?res={0}", (int)battleResult);
		}
		// RecordManager receives the URL by reference and may change it before the request is
		// sent. The URL stays empty if the mode is none of the four handled.
		SingletonMonoBehaviour<RecordManager>.Instance.SetSendResultData (ref url, battleResult, sendData);

		int battlePoint = 0;
		if (sendData != null)
			battlePoint = sendData.battlePoint;
		// The battle log is always sent, even when it is null or empty.
		form.AddField ("battlelog", battleLog);
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				SeqReward.ClearNewCardList ();
				dispatchServerData (result);
				earning = processBattleEarning (result, playerPrev, battlePoint);
				// For quests the last-completed reward is cleared first and set again only when
				// the earning has a quest reward and the quest digest is known.
				if (mode == BattleMode.Quest) {
                    //日付が変わると、完了したクエストの報酬リストがnullになる不具合修正000000181
                    DataManager.quest._lastCompletedReward = null;
                    if (DataManager.quest.lastPlayedQuest != null)
                    {
                        //現在プレイ中のクエスト情報を取得
                        QuestDigest qd = DataManager.quest.lastPlayedQuest._qd;
                        if (qd != null)
                        {
                            //報酬データがnullなら処理しない
                            if (earning != null && earning.quest_reward != null)
                            {
                                // The reward is given the quest's reward box list so the result
                                // screen can show both together.
                                ItemDetail treasure = earning.quest_reward;
                                //報酬欄アイテムリストを保存
                                treasure.treasure = qd.reward_data.box;
                                //報酬を保存
                                DataManager.quest._lastCompletedReward = treasure;
                            }
                        }
                    }

					// Like dramaResult, ending a main quest forces the next event-list fetch; the
					// other modes just leave their own store.
					DataManager.quest.exitQuest (battleResult);
					if (null != DataManager.quest)
					{
						QuestProgressInfo qPrInfo = DataManager.quest.lastPlayedQuest;
						if ( null != qPrInfo )
						{
							if ( QuestType.Main == qPrInfo.type )
							{
								DataManager.localMap._flgForceGetAvailableEvent = true;
							}
						}
					}
				} else if (mode == BattleMode.Raid) {
					DataManager.raid.ExitRaid (battleResult);
				} else if (mode == BattleMode.Subjugation) {
					DataManager.subjugation.ExitSubjugation(battleResult);
				} else if (mode == BattleMode.DailyBattle) {
					DataManager.dailyBattle.ExitDailyBattle (battleResult);
				}
			}
			resultCallBack (res, earning);
		}, form));
	}

	////////////////////////////////////////////////////////////////
	// Player Rename
	////////////////////////////////////////////////////////////////
	public void playerRename (Action<DP_RESULT> resultCallBack, string userName, string heroName) {
		// The first parameter present takes "?" and the second "&". Only a hero name gives
		// "/user/rename?hero=...", and both null send the bare path.
		CheckInstance();
		string url = "/user/rename";
		bool isFirstParam = true;
		if (null != userName || null != heroName) {
			if (null != userName) {
				url = url + "?name=" + Uri.EscapeUriString(userName);
				isFirstParam = false;
			}
			if (null != heroName) {
				url += (isFirstParam ? "?" : "&") + "hero=" + Uri.EscapeUriString(heroName);
			}
		}
		SimpleApiImpl(url, resultCallBack);
	}

	////////////////////////////////////////////////////////////////
	// Battle Continue
	////////////////////////////////////////////////////////////////
	public void battleContinue (Action<DP_RESULT> resultCallBack, int qid, int bid, ITEMUSE_TYPE type) {
		CheckInstance();

		// A qid or bid of -1 leaves out that parameter. Type 2 with qid -1 and bid 5 gives
		// "/user/continue?type=2&bid=5".
		string url = "/user/continue?type=" + (int)type +
			((qid != -1) ? "&qid=" + qid : string.Empty) +
			((bid != -1) ? "&bid=" + bid : string.Empty);
		StartCoroutine (_provider.callAPI(url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			dispatchServerData (result);
			resultCallBack (res);
		}));
	}

	/// <summary>
	/// Both overloads go through SimpleApiImpl; the second also sends an amount as val.
	/// </summary>
	public void recoverAP (Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type) {
		CheckInstance();
		SimpleApiImpl(string.Format("/user/recover_ap?type={0}", (int)type), resultCallBack);
	}

	public void recoverAP (Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int val) {
		CheckInstance();
		SimpleApiImpl(string.Format("/user/recover_ap?type={0}&val={1}", (int)type, val), resultCallBack);
	}

	////////////////////////////////////////////////////////////////
	// Module
	////////////////////////////////////////////////////////////////
	public void execCompose (Action<DP_RESULT> resultCallBack, 
		long baseidx, long[] materials, int[] materialId) {
		// The base card is deep-copied before the request so the result can compare old and new
		// stats. Only the material card indexes are sent; materialId is used only for the local
		// result info.
		CheckInstance();
		// 合成前にパラメータを取る
		CardInfo before = DataManager.user.player.GetCardInfoByIndex (baseidx).DeepCopy ();

		string url = "/card/compose?ba=" + baseidx;
		foreach (long cidx in materials) {
			url = url + "&mt=" + cidx;
		}

		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);

				// Total power is recalculated after dispatch because the base card's stats may
				// have changed.
				DataManager.user.player.deck.CalcTotalPower();

				CardInfo after = DataManager.user.player.GetCardInfoByIndex (baseidx);
				CharaResultInfo info = new CharaResultInfo();
				info.Create(before, after, 0, materialId);
				object objTmp;
				checkNewHeroBondQuest( ref info );
				
				// successMode is SUCCESS only when "result" is exactly the string "success". A
				// missing key, a null or any other value gives FAIL.
				if(result.TryGetValue("result", out objTmp))
				{
					if (objTmp != null && objTmp.ToString() == "success") {
						info.successMode = CHARA_SUCSESS_MODE.SUCCESS;
					} else {
						info.successMode = CHARA_SUCSESS_MODE.FAIL;
					}
				}
				else
				{
					info.successMode = CHARA_SUCSESS_MODE.FAIL;
				}
				
				// The result info is stored for the screen that shows it, and the updated card is
				// written back to the player.
				DataManager.user.player.reinforceResult = info;

				DataManager.user.player.SetCardInfo (after);
			}
			resultCallBack (res);
		}));
	}

	////////////////////////////////////////////////////////////////
	// Equip/LockAndUntied
	////////////////////////////////////////////////////////////////
	public void EquipWeapon (Action<DP_RESULT> resultCallBack, 
		Int64 cidx, Int64 widx, int slotIdx) {
		// On OK it dispatches the body and recalculates the deck's total power, because equipment
		// changes card stats. ChangeMainWeapon and UpgradePotential do the same.
		CheckInstance();
		
		string url = "/card/equip_weapon?cidx=" + cidx +
			"&e_widx=" + widx + "&e_slot_idx=" + slotIdx;
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				
				DataManager.user.player.deck.CalcTotalPower();
			}
			
			resultCallBack (res);
		}));
	}

	public void ChangeMainWeapon (Action<DP_RESULT> resultCallBack, 
		Int64 cidx, int slotIdx) {
		CheckInstance();

		string url = "/card/change_primary_slot?cidx=" + cidx + "&e_slot_idx=" + slotIdx;
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				
				DataManager.user.player.deck.CalcTotalPower();
			}
			
			resultCallBack (res);
		}));
	}

	/// <summary>
	/// isLock is sent as 1 or 0, and the body is dispatched only on OK. CardLock below works the
	/// same way for cards.
	/// </summary>
	public void WeaponLock (Action<DP_RESULT> resultCallBack, Int64 widx, bool isLock) {
		CheckInstance();
		
		string url = "/weapon/update_lock?widx=" + widx + "&lock=" + (isLock ? 1 : 0);
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
			}
			
			resultCallBack (res);
		}));
	}

	public void CardLock (Action<DP_RESULT> resultCallBack, Int64 cidx, bool isLock) {
		CheckInstance();
		
		string url = "/card/update_lock?cidx=" + cidx + "&lock=" + (isLock ? 1 : 0);
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
			}
			
			resultCallBack (res);
		}));
	}

	public void UpgradePotential (Action<DP_RESULT> resultCallBack, PotentialReleaseParam param)
	{
		CheckInstance();

		// Slot and count go in the query string. param.json is sent as a form field, so the
		// request carries a body.
		string url = "/card/upgrade_potential?cidx=" + param.heroIdx + "&pidx=" + param.slotIdx + "&upgrade_cnt=" + param.upgrade_num;

		WWWForm form = new WWWForm();
		form.AddField("upgrade_data", param.json);

		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				DataManager.user.player.deck.CalcTotalPower();
			}
			
			resultCallBack (res);
		}, form));
	}

	/// <summary>
	/// Calls the same endpoint as postGreatBattleRecoverLife but returns only the result code.
	/// </summary>
	public void LifeRecover(Action<DP_RESULT> resultCallBack, Int64 idx)
	{
		CheckInstance();
		string url = "/greatbattle/recover_life?cidx=" + idx;
		StartCoroutine(_provider.callAPI(url, (data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			if (res == DP_RESULT.OK)
			{
				dispatchServerData(result);
			}
			resultCallBack(res);
		}));
	}

	public void setParties (Action<DP_RESULT> resultCallBack, int mainIdx, PartyDeck deck, 
		long[] lockCards, long[] unlockCards, string changeWeaponForm)
	{
		CheckInstance();
		
		string url = "/user/parties?pt=" + mainIdx;
		WWWForm extraForm = new WWWForm();

		bool change = false;

		if (deck != null) {
			// Every deck from 0 to 8 is compared with the player's current deck. A deck is sent
			// only if it changed or is the main one.
			for (int i = 0; i < 9; ++i) {
				change = false;
				if (i == mainIdx) {
					change = true;
				}
				// src can be null when the player has no deck at that index. Then any slot in dest
				// with a live other than -1 counts as a change.
				PartyDeck.DeckStatus src = DataManager.user.player.deck.getDeckStatus(i);
				PartyDeck.DeckStatus dest = deck.getDeckStatus(i);
				// The live values are compared first. A shorter current party or a differing live
				// at any slot marks a change.
				for (int j = 0; j < dest.party.Length; ++j) {
					if (src == null) {
						if (dest.party[j].live == -1) {
							continue;
						}
						// dest has some values but src does not have, so change
						change = true;
						break;
					}
					else if (src.party.Length < dest.party.Length) {
						// party size is different: must change
						change = true;
						break;
					} else if (src.party[j] == null || src.party[j].live != dest.party[j].live) {
						// member changed
						change = true;
						break;
					}
				}
				// The hero values are checked only when no live value changed, using the same
				// rules.
				if (!change) {
					for (int j = 0; j < dest.party.Length; ++j) {
						if (src == null) {
							if (dest.party[j].hero == -1) {
								continue;
							}
							// dest has some values but src does not have, so change
							change = true;
							break;
						}
						else if (src.party.Length < dest.party.Length) {
							// party size is different: must change
							change = true;
							break;
						} else if (src.party[j] == null || src.party[j].hero != dest.party[j].hero) {
							// member changed
							change = true;
							break;
						}
					}
				}

				// A changed deck sends its live values as repeated li and then its hero values as
				// repeated hi. Deck 2 with three slots sends l2 three times, then h2 three times.
				if (change) {
					for (int j = 0; j < dest.party.Length; ++j) {
						extraForm.AddField ("l" + i, dest.party[j].live.ToString ());
					}
					for (int j = 0; j < dest.party.Length; ++j) {
						extraForm.AddField ("h" + i, dest.party[j].hero.ToString ());
					}
				}
			}
		}

		// changeWeaponForm must not be null, because Length is read. An empty string adds no cw
		// field.
		if (changeWeaponForm.Length != 0) {
			extraForm.AddField ("cw", changeWeaponForm);
		}

		StartCoroutine(_provider.callAPI (url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult (result);
			// Dispatch and the total power recalculation run whatever res is.
			dispatchServerData (result);

			//全体攻撃力を再計算
			DataManager.user.player.deck.CalcTotalPower();

			resultCallBack (res);
		}, extraForm));
	}

	/// <summary>
	/// Each card index becomes a repeated c parameter. An empty array sends the bare path.
	/// </summary>
	public void SellCard (Action<DP_RESULT> resultCallBack, Int64[] cardList) {
		CheckInstance();
		bool isFirstParam = true;
		string url = "/card/sell";
		
		foreach(Int64 c in cardList) {
			url += (isFirstParam ? "?" : "&") + "c=" + c;
			isFirstParam = false;
		}
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
			}
			
			resultCallBack (res);
		}));
	}

	/// <summary>
	/// Both box extensions use the shared helper with no parameters.
	/// </summary>
	public void extendCardBox (Action<DP_RESULT> resultCallBack) {
		SimpleApiImpl("/card/extend", resultCallBack);
	}

	public void extendWeaponBox (Action<DP_RESULT> resultCallBack) {
		SimpleApiImpl("/weapon/extend", resultCallBack);
	}

	////////////////////////////////////////////////////////////////
	// Item Use API
	////////////////////////////////////////////////////////////////
	public void useItem (Action<DP_RESULT> resultCallBack, ItemCode itemID, int val) {
		// The item code is sent as its integer value. setAge below also goes through
		// SimpleApiImpl.
		SimpleApiImpl(string.Format ("/item/use?item={0}&val={1}", (int)itemID, val), resultCallBack);
	}

	public void setAge (Action<DP_RESULT> resultCallBack, int year, int month) {
		string url = "/user/set_age?year=" + year + "&month=" + month;
		SimpleApiImpl(url, resultCallBack);
	}

	////////////////////////////////////////////////////////////////
	// Stone Shop Related methods
	////////////////////////////////////////////////////////////////
	public void checkStoneListUnityEditor(Action<DP_RESULT, ShopStoneDetailInfo[]> resultCallBack) {
		// The body is dispatched whatever res is before the shop list is read.
		CheckInstance();
		StartCoroutine(_provider.checkStoneListUnityEditor(
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(result);
				dispatchServerData(result);
				
				daStoneShopItem daShop = new daStoneShopItem ();
				if (result.ContainsKey ("itemlist")) {
					// The whole response is mapped onto daShop, not just "itemlist". Without that
					// key the callback gets the item list's default value.
					Json.ToObject (daShop, result);
				}
				resultCallBack(res, daShop.itemlist);
			}
		));
	}

	/// <summary>
	/// The os parameter is always android. The whole response is mapped onto DataManager.shop only
	/// on OK with a "purchase" key.
	/// </summary>
	public void checkStoneListMobile(Action<DP_RESULT> resultCallBack) {
		string url = "/shop/purchase?os=android";
		CheckInstance();
		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				if (result.ContainsKey ("purchase")) {
					Json.ToObject (DataManager.shop, result);
				}
			}
			
			resultCallBack(res);
		}));
	}

	////////////////////////////////////////////////////////////////
	// Item Shop Related methods
	////////////////////////////////////////////////////////////////
	public void checkShopItem(Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		// The cached list is kept when it was last fetched on the same day and its validtime is
		// still in the future; then the request is skipped and ERR_API_NOT_MODIFIED is returned.
		if (DataManager.isSameDay(DataManager._lastShopUpdateTime) &&
			DataManager.shop.validtime > DataManager.getServerTime()) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		} else {
			// The fetch time is written before the request is sent, whatever the response turns
			// out to be.
			DataManager._lastShopUpdateTime = DataManager.getServerTime();
		}

		string url = "/shop/list?os=android";
		StartCoroutine(_provider.callAPI(url, (data) => 
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			dispatchServerData (result);
			if (result.ContainsKey ("list")) {
				Json.ToObject (DataManager.shop, result);
			}
			// A response without "validtime" sets it to 0, so the next check fetches again.
			if( ! result.ContainsKey( "validtime" ) )
			{
				DataManager.shop.validtime = 0;
			}
			resultCallBack(res);
		}, null, ErrorRetry.Normal));
	}

	/// <summary>
	/// The item and count go in the query string, and the body is dispatched whatever res is.
	/// </summary>
	public void purchaseShopItem(Action<DP_RESULT> resultCallBack, int item, int num) {
		CheckInstance();
		string url = "/shop/buy?g="+ item +"&c="+ num;
		StartCoroutine(_provider.callAPI(url, (data)=>{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			dispatchServerData(result);
			resultCallBack(res);
		}));
	}


	////////////////////////////////////////////////////////////////
	// Friend Methods
	////////////////////////////////////////////////////////////////
	public void friendCommand (Action<DP_RESULT> resultCallBack, 
		FRIEND_OPERATION ope, int FriendID) {
		// The operation's integer value indexes this array, so it must be 0, 1 or 2. Any other
		// value throws IndexOutOfRangeException.
		CheckInstance();

		string[] commands = {
			"accept",	// チェックボタンを押して、アクセプトしたとき
			"release",	// 鍵マークが押して解除したとき
			"offer"		// フレンド申請を即行うとき（対戦後などに行われる）
		};

		string url = "/friend/" + commands[(int)ope] + "?fid=" + FriendID;
		SimpleApiImpl(url, resultCallBack);
	}

	public void friendRemoveOffer (Action<DP_RESULT> resultCallBack, int[] fidArray) {
		CheckInstance();

		string url = "/friend/remove_offer";
		// The first id takes "?" and the rest "&". An empty array sends the bare path.
		for(int i = 0; i < fidArray.Length; ++i) {
			url += ((i == 0) ? "?" : "&") + "fid=" + fidArray[i];
		}
		SimpleApiImpl(url, resultCallBack);
	}

	public void getFriendList (Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		List<FriendInfo> friends = DataManager.user.friendList;
		// The cached list is used only when it exists, its count matches the player's friend
		// count, and the expiry time has not passed.
		bool isExpiredInMemory = friends == null ||
			friends.Count != DataManager.user.player.friendCnt ||
			DataManager.getServerTime () > DataManager.user.FriendListExpire;

		if (isExpiredInMemory == false) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}

		StartCoroutine (_provider.callAPI("/friend/list",
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);

				List<RES_TYPE> resList = dispatchServerData (result);

				// A response whose body has no FRIEND_LIST node becomes ERR_NOT_FOUND, whatever
				// the server's own code was.
				if (resList != null && resList.Contains (RES_TYPE.FRIEND_LIST)) {

				} else {
					res = DP_RESULT.ERR_NOT_FOUND;
				}
				
				resultCallBack(res);
			}, null, ErrorRetry.Normal)
		);
	}

	/// <summary>
	/// Uses the error-ignoring call, and the body is dispatched whatever res is.
	/// </summary>
	public void FriendOfferAfterBattle (Action<DP_RESULT> resultCallBack, int FriendID) {
		CheckInstance();
		string url = "/friend/offer?fid=" + FriendID;
		StartCoroutine (_provider.callAPIErrorIgnore(url,
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				dispatchServerData(result);
				resultCallBack(res);
			}));
	}
	
	public void getFriendOfferedList (Action<DP_RESULT> resultCallBack) {
		CheckInstance();

		bool isExpiredInMemory = false;

		// サーバにOfferの件数のみをたずねる

		if (DataManager.user.offeredList == null) {
			// With no offered list in memory, the server is always asked.
			isExpiredInMemory = true;
		}
		else {
			int now = DataManager.getServerTime();
			// Otherwise the list is fetched again when either expiry time has passed or the offer
			// count differs from the list length.
			isExpiredInMemory = (now > DataManager.user.OfferedListExpire) || (now > DataManager.user.offeredCount.validtime) ||
				((DataManager.user.offeredCount != null) && (DataManager.user.offeredCount.cnt != DataManager.user.offeredList.Count));
		}

		if (isExpiredInMemory == false) {
			resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
			return;
		}
		
		StartCoroutine (_provider.callAPI("/friend/offered",
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				
				List<RES_TYPE> resList = dispatchServerData (result);

				if (resList != null && resList.Contains (RES_TYPE.FRIEND_OFFERED_LIST)) {
				} else {
					res = DP_RESULT.ERR_NOT_FOUND;
				}

				resultCallBack(res);
			}, null, ErrorRetry.Normal)
		);
	}
	
	public void searchFriend (Action<DP_RESULT, FriendInfo> resultCallBack, string FriendID) {
		CheckInstance();
		string url = "/friend/search?oid=" + FriendID;
		
		StartCoroutine (_provider.callAPI (url,
			(data) => {
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult (result);
				dispatchServerData (result);

				FriendInfo target = null;
				object objVal = null;
				// A response without "friend" becomes ERR_FRIEND_NON_EXIST_REQUEST_UID, even if
				// the server reported OK.
				if ( result.TryGetValue("friend",out objVal ) )
				{
					target = new FriendInfo();
					Json.ToObject (target, objVal);
					
					// update runs after mapping, so the friend's own fields are filled before it
					// reads them.
					target.update();
				}
				else
				{
					res = DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID;
				}

				resultCallBack (res, target);
			}, null, ErrorRetry.Normal));
	}

	////////////////////////////////////////////////////////////////
	// Present Related
	////////////////////////////////////////////////////////////////
	public void getPresentList (Action<DP_RESULT> resultCallBack) {
		// The body is dispatched whatever res is, with normal retry.
		CheckInstance();
		
		StartCoroutine (_provider.callAPI ("/present/list",
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);

				dispatchServerData (result);

				resultCallBack (res);
			}, null, ErrorRetry.Normal
		));
	}

	public void receivePresent (Action<DP_RESULT> resultCallBack, Int64[] getList)
	{
		CheckInstance();
		bool isFirstParam = true;
		string url = "/present/recv";
		
		foreach(Int64 c in getList) {
			url += (isFirstParam ? "?" : "&") + "p=" + c;
			isFirstParam = false;
		}
		
		StartCoroutine (_provider.callAPI (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			
			if (res == DP_RESULT.OK) {
				// The reward store is cleared before dispatch so the list holds only this call's
				// cards. The request retries without limit.
				LocalDataReward lr = DataManager.localReward;
				lr.Clear ();
				dispatchServerData (result);

				// 配ったカードを入手カードリストとして積む。Resultシーンで表示される
				List<CardInfo> cList = lr._rewardCardList;
				SeqReward.ClearNewCardList();
				foreach (CardInfo c in cList) {
					if (c == null) {
						continue;
					}
					// Only Chara cards are queued for the result screen; other card types and null
					// entries are skipped.
					if (c.type != CardType.Chara) {
						continue;	// リストに積むのは通常カードのみ
					}
					SeqReward.AddCardList(c);
				}
			}
			
			resultCallBack (res);
		}, null, ErrorRetry.Infinite));
	}

	////////////////////////////////////////////////////////////////
	// Mission Reward
	////////////////////////////////////////////////////////////////
	public void missionReward (Action<DP_RESULT, ItemDetail[]> resultCallBack, int[] mission_ids) 
	{
		// Every id adds "m=id&". [3, 7] gives "/mission/reward?m=3&m=7&", and an empty array gives
		// "/mission/reward?".
		CheckInstance();
		string url = "/mission/reward?";

		foreach(int mid in mission_ids) {
			url += "m=" + mid + "&";
		}

		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);

			ItemDetail[] reward = null;
			if (res == DP_RESULT.OK) {
				dispatchServerData (result);
				object val;
				if(result.TryGetValue("reward", out val))
				{
					reward = Json.ToObjectArray<ItemDetail[]>(val);
				}
			}
			resultCallBack(res, reward);
		}));
	}

	////////////////////////////////////////////////////////////////
	// TMP Related
	////////////////////////////////////////////////////////////////
	public void refreshTmpData(Action<DP_RESULT> resultCallBack) {
		// Uses the error-ignoring call, and the body is dispatched whatever res is.
		CheckInstance();

		StartCoroutine(_provider.callAPIErrorIgnore("/tmp", (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			dispatchServerData(result);
			resultCallBack(res);
		}));
	}

	public void reportScenarioPlay(int qid, string dramaName, int skipped) {
		CheckInstance();

		int questType = (int)DataManager.quest.getType(qid);
		string url = "/quest/skip?type=" + questType + "&qid=" + qid + "&c=" + dramaName + "&b=" + skipped;
		// The report is sent with no callback work, so nothing waits for it or looks at its
		// result.
		StartCoroutine(_provider.callAPIErrorIgnore(url, (data) => {
			return;
		}));
	}

	/// <summary>
	/// Always passes a list to the callback, which is empty when the call fails or has no
	/// "drama_list".
	/// </summary>
	public void getDramaData(Action<DP_RESULT, List<daDrama> >resultCallBack, int qid) {
		CheckInstance();

		string url = "/quest/drama?type=" + (int)DataManager.quest.getType(qid) + "&qid=" + qid;

		StartCoroutine(_provider.callAPI(url, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			List<daDrama> dramaList = new List<daDrama>();
			object obj;
			if (res == DP_RESULT.OK) {
				if (result.TryGetValue("drama_list", out obj)) {
					List<object> arr = obj as List<object>;
					foreach (object o in arr) {
						daDrama d = new daDrama();
						Dictionary<string, object> node = o as Dictionary<string,object>;
						int chapter = -1;
						object tmp;
						// An entry missing either "chapter" or "drama" is skipped. The server's
						// chapter number is stored one lower, so chapter 1 becomes 0.
						if (node.TryGetValue("chapter", out tmp) && node.TryGetValue("drama", out obj)) {
							chapter = int.Parse(tmp.ToString()) - 1;
							Json.ToObject (d, obj);
							if (d != null) {
								d.chapter = chapter;
								d.dramaID = qid;
								dramaList.Add(d);
							}
						}
					}
				}
			}
			resultCallBack(res, dramaList);
		}, null, ErrorRetry.Normal));
	}

	////////////////////////////////////////////////////////////////
	// Player's Played Progress
	////////////////////////////////////////////////////////////////
	public void getUserPlayedProgress(Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.callAPI ("/user/book",
			(data) => {
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult (result);
				
				if (res == DP_RESULT.OK) {
					dispatchServerData (result);
					if (result.ContainsKey("finished_quest")) {
						DataManager.quest.CheckQuestFinished (result["finished_quest"]);
					}
					if (result.ContainsKey("card_list")) {
						DataManager.user.player.CheckCardProgress(result["card_list"]);
					}
				}
				resultCallBack (res);
			}, null, ErrorRetry.Normal));
	}

    public void stonePurchase(Action<DP_RESULT> resultCallBack, bool isAndroid, string transactionID, string receipt, string signature)
    {
        CheckInstance();

        // The body is dispatched whatever res is. The purchase event then fires before the
        // caller's callback.
        StartCoroutine(_provider.stonePurchase(
            (data) =>
            {
                Dictionary<string, object> result = data as Dictionary<string, object>;
                DP_RESULT res = getAPIResult(result);
                dispatchServerData(result);
				object obj = null;
				ItemDetail[] additionalPresent = null;
				if (result.TryGetValue ("present_list", out obj)) {
					additionalPresent = Json.ToObjectArray<ItemDetail[]>(obj);
				}
				if (_eventGetAdditionalPresentWhenPurchase != null) {
					_eventGetAdditionalPresentWhenPurchase(additionalPresent);
				}
                resultCallBack(res);
            },
            isAndroid, transactionID, receipt, signature
        ));
    }

	private void FinishPurchase(string transactionId) {
		// Only the same id in flight is turned away. A different id replaces the stored one and
		// starts a second report.
		if (_nowTransactionID == transactionId) {
			return; // ロック中
		}
		_nowTransactionID = transactionId;
		DataManager.accessor.stonePurchase(
			(res) => {
				// OK and ERR_PURCHASE_ALREADY_INSERTED both close the store transaction and report
				// success. Any other code leaves the transaction open and reports a server
				// failure.
				if (res == DP_RESULT.OK) {
					PurchasePlugin.FinishTransaction(transactionId);
					PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.SUCCEEDED);
				} else if (res == DP_RESULT.ERR_PURCHASE_ALREADY_INSERTED) {
					PurchasePlugin.FinishTransaction(transactionId);
					PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.SUCCEEDED);
				} else {
					PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.FAILED_SERVER);
				}
				// The lock is cleared whatever the result, so the same id can be reported again
				// later.
				_nowTransactionID = string.Empty; // unlock
			}, true, transactionId, PurchasePlugin.GetReceipt(transactionId), PurchasePlugin.GetSignature(transactionId)
		);
	}

	////////////////////////////////////////////////////////////////
	// Game Information / Event Banner
	////////////////////////////////////////////////////////////////
	public void getEventBanner (Action<DP_RESULT> resultCallBack) {
		// The body is dispatched whatever res is. The banner and incentive lists are replaced only
		// when their keys are present.
		CheckInstance();
		
		StartCoroutine (_provider.callAPIErrorIgnore ("/data/banner",
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				
				dispatchServerData (result);
				daGameInfo info = DataManager.gameinfo;
				if (result.ContainsKey ("bannerinfo")) {
					info.banner = Json.ToObjectArray<BannerInfo[]> (result ["bannerinfo"]);
				}
				// The campaign info is cleared first, so it is null unless this response carries
				// one.
				info.campaigninfo = null;
				if (result.ContainsKey ("campaigninfo")) {
					CampaignInfo campainfo = new CampaignInfo();
					Json.ToObject( campainfo , result ["campaigninfo"]);
					info.campaigninfo = campainfo;
				}

				if (result.ContainsKey ("incentiveinfo")) {
				    info.incentiveinfo = Json.ToObjectArray<IncentiveInfo[]> (result ["incentiveinfo"]);
				}
				
				resultCallBack (res);
			}));
	}

	//////////////////////////////////////////////////////////////////
	// ATOM RESOLVER
	//////////////////////////////////////////////////////////////////
	public void checkATOMReward (Action<DP_RESULT, string> resultCallBack, string param) {
		// param is appended straight after the path, so the caller must supply any leading "?" or
		// "/".
		CheckInstance();
		StartCoroutine(_provider.callAPI("/atom" + param, (data) => {
			string msg = "キャンペーンリワードを獲得しました。\nプレゼントボックスを確認してください";
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			dispatchServerData(result);
			// The fixed default message is replaced by "msg" only when the call succeeds and that
			// key is present.
			if (res == DP_RESULT.OK && result.ContainsKey("msg")) {
				msg = result["msg"].ToString();
			}
			resultCallBack(res, msg);
		}));
	}
	//////////////////////////////////////////////////////////////////
	// PLAYBIT VERIFY
	//////////////////////////////////////////////////////////////////
	public void checkPlaybitReward(Action<DP_RESULT, string> resultCallBack, string param) {
		// param is appended straight after the path. The message passed back is always empty.
		CheckInstance();
		StartCoroutine(_provider.callAPI("/playbit" + param, (data) => {
			string msg = string.Empty;
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			dispatchServerData(result);
			resultCallBack(res, msg);
		}));
	}

	//////////////////////////////////////////////////////////////////
	// NOAH 
	//////////////////////////////////////////////////////////////////


	// <summary>
	/// Noah IDをサーバーに送信
	/// </summary>
	/// <param name="resultCallBack"></param>
	/// <param name="NoahID"></param>
	public void sendNoahID(Action<DP_RESULT> resultCallBack , string NoahID)
	{
		// The id is sent as nid with the error-ignoring call.
		CheckInstance();
		string url = "/user/update_nid?nid=" + NoahID;

		StartCoroutine(_provider.callAPIErrorIgnore (url, (data) => {
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult (result);
			// The session keeps the id only on OK and only when it is not the string "0".
			if ((res == DP_RESULT.OK) && (NoahID != "0")) {
				DataManager.session.noahID=NoahID;
			}

			resultCallBack (res);
		}));
	}


	////////////////////////////////////////////////////////////////
	// Trans Account
	////////////////////////////////////////////////////////////////
	public void getTransAccount(Action<DP_RESULT> resultCallBack) {	
		// When "account" is present, the whole response is mapped onto a new UserAccount that
		// replaces the stored one.
		CheckInstance();
	
		StartCoroutine(_provider.callAPI("/user/get_account",
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				
				if (res == DP_RESULT.OK) {
					dispatchServerData(result);

					if (result.ContainsKey ("account")) {
						DataManager.user.account = new UserAccount();
						Json.ToObject (DataManager.user.account, result);
					}
				}
				resultCallBack(res);
			}, null, ErrorRetry.Normal));
	}
	
	public void setTransPassword(Action<DP_RESULT> resultCallBack, string passwd) {
		CheckInstance();

		StartCoroutine(_provider.transPassword(
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				
				if (res == DP_RESULT.OK) {
					// サーバ上の「このパスワードに変更していい時間（秒）」をここに設定する
					if (result.ContainsKey ("pass_validtime")) {
						// Needs DataManager.user.account to be non-null, as set by
						// getTransAccount, whenever the response carries "pass_validtime".
						DataManager.user.account.pass_validtime = int.Parse (result["pass_validtime"].ToString ());
					}
				}
				resultCallBack(res);
			},
			passwd
		));
	}

	/// <summary>
	/// Nothing is dispatched; only the result code is passed back.
	/// </summary>
	public void transAccount(Action<DP_RESULT> resultCallBack, string transferID, string passwd) {
		CheckInstance();

		StartCoroutine(_provider.transAccount(
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				resultCallBack(res);
			},
			transferID, passwd
		));
	}

	/// <summary>
	/// title is sent as the type parameter. Only the result code is returned, with unlimited retry.
	/// </summary>
	public void getIncentive (Action<DP_RESULT> resultCallBack, string title) {
		CheckInstance();
		
		StartCoroutine(_provider.callAPI("/user/incentive?type=" + title,
			(data) => {
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult (result);
				resultCallBack(res);
			}, null, ErrorRetry.Infinite));
	}

	////////////////////////////////////////////////////////////////
	// Master Data: Informations
	////////////////////////////////////////////////////////////////
	public void getConstConfig(Action<DP_RESULT, Thread> resultCallBack) {
		// Requests master data "const" with version 0. On OK the body is dispatched on the main
		// thread, and then the whole response is mapped onto DataManager.config on a new thread.
		Action<object> callback = (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			Thread th = null;
			
			if (res == DP_RESULT.OK) {
				dispatchServerData(result);
				th = new Thread(() => {
					MiniJSON.Json.ToObject(DataManager.config, result);
				});
				th.Start();
				// Sleep(0) only gives up the rest of the time slice so the worker can start. The
				// caller gets the Thread and must wait for it before reading the config; it is
				// null when the call failed.
				Thread.Sleep(0);
			}
			
			resultCallBack(res, th);
		};
		StartCoroutine(_provider.masterDataGet(callback, "const", 0));
	}

	public void getDeliverFileList(Action<DP_RESULT> resultCallBack, ErrorRetry retryMode) {
		CheckInstance();
		
		StartCoroutine(_provider.getDeliverList(
			(data, hash) => {
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					// The receive time is updated on OK even if "files" turns out to be missing
					// below.
					DataManager.updateDeliverReceivedTime();	// 取っていい
					if (!result.ContainsKey("files")) {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					} else {
						// The data file path is updated before the server file list is processed,
						// together with the hash the provider passed in.
						DataManager.file.updateDataFilePath ();
						DataManager.file.processServerBundleFileList(result, hash);
					}
				}
				resultCallBack(res);
			}, retryMode
		));
	}

	public void getDeliverFileListThread(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.getDeliverList(
			(data, hash) => {
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				Thread th = null;
				
				if (res == DP_RESULT.OK) {
					DataManager.updateDeliverReceivedTime();	// 取っていい
					if (!result.ContainsKey("files")) {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					} else {
						// The path update stays on the main thread, and only the list processing
						// moves to the worker. This variant always retries without limit.
						DataManager.file.updateDataFilePath ();
						th = new Thread(() =>
						{
							DataManager.file.processServerBundleFileList(result, hash);
						});
						th.Start();
						Thread.Sleep(0);
					}
				}
				resultCallBack(res, th);
			}, ErrorRetry.Infinite
		));
	}
	
	public void getTutorialBundleFiles(Action<DP_RESULT, List<string>> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.getTutorialFiles(
			(data) => {
				Dictionary<string,object> result = data as Dictionary<string, object>;
				DP_RESULT res = getAPIResult(result);
				List<string> tutorialFiles = new List<string>();

				if (res == DP_RESULT.OK) {
					if (!result.ContainsKey("files")) {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					} else {
						// "files" maps each directory to a list of names. {"a": ["x", "y"]} gives
						// "a/x" and "a/y".
						Dictionary<string, object> path2FileNames = result["files"] as Dictionary<string, object>;
						foreach(KeyValuePair<string, object> pair in path2FileNames) {
							List<object> objArr = pair.Value as List<object>;
							foreach(object obj in objArr) {
								string file = pair.Key+"/"+obj.ToString();
								tutorialFiles.Add(file);
							}
						}
					}
				}
				resultCallBack(res, tutorialFiles);
			}
		));
	}

	/// <summary>
	/// Asks the provider for "charainfo" at the version listed in gameinfo. On OK every section
	/// below is filled on one worker thread that is handed back to the caller.
	/// </summary>
	public void getMasterCharaInfo(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
		(data) => {
			Thread thread = null;
			Dictionary<string,object> result = data as Dictionary<string,object>;
			
			DP_RESULT res = getAPIResult(result);
			
			
			if (res == DP_RESULT.OK) {
				thread = new Thread(() => {
					if (result.ContainsKey("liveinfo")) {
						// Each store is cleared on the worker right before it is refilled, and
						// only when its key is present. A section missing from the response keeps
						// its old data.
						DataManager.live.clear();
						daLive_ live_ = new daLive_();
						Json.ToObject(live_, result);
						live_.ToObject (DataManager.live);
						DataManager.live.SortList();
					}
					if (result.ContainsKey("livecharacomment")) {
						MstLiveCommentInfo[] comments = 
							Json.ToObjectArray<MstLiveCommentInfo[]>( result["livecharacomment"]);
						DataManager.liveComment.SetLiveCharaComment(comments);
					}
					if (result.ContainsKey("heroinfo")) {
						DataManager.hero.clear();
						daHero_ hero_ = new daHero_();
						Json.ToObject(hero_, result);
						hero_.ToObject (DataManager.hero);
						DataManager.hero.SortList();
					}
					if (result.ContainsKey("enemyinfo")) {
						DataManager.enemy.clear();
						daEnemy_ enemy_ = new daEnemy_();
						Json.ToObject(enemy_, result);
						enemy_.ToObject (DataManager.enemy);
						DataManager.enemy.SortList();
					}
					if (result.ContainsKey("horseinfo")) {
						DataManager.other.clear();
						daOther_ other_ = new daOther_();
						Json.ToObject(other_, result);
						other_.ToObject (DataManager.other);
						DataManager.other.SortList();
					}
					if (result.ContainsKey("reinforceexp")) {
						DataManager.reinforceExp.clear();
						daReinforceExp_ exp_ = new daReinforceExp_();
						Json.ToObject(exp_, result);
						exp_.ToObject (DataManager.reinforceExp);
					}
					if (result.ContainsKey("exptable")) {
						DataManager.expTable.clear();
						daExpTable_ table_ = new daExpTable_();
						Json.ToObject(table_, result);
						table_.ToObject (DataManager.expTable);
					}

					if (result.ContainsKey("charaability")) {
						DataManager.liveAbility.Clear();
						daLiveAbility_ abil_ = new daLiveAbility_();
						Json.ToObject(abil_, result);
						abil_.ToObject (DataManager.liveAbility);
					}
					if (result.ContainsKey("potentialiteminfo")) {
						DataManager.core.Clear();
						daCore_ abil_ = new daCore_();
						Json.ToObject(abil_, result);
						abil_.ToObject (DataManager.core);
						DataManager.core.SortList();
					}
				});
				thread.Start();
				Thread.Sleep(0);
			}

			resultCallBack(res, thread);
		}, "charainfo", DataManager.gameinfo.version.charainfo
		
		));
	}

	public void getMasterMotionList(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);

				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("motionlist")) {
						thread = new Thread(() => {
							DataManager.motionlist.ToObjectChara(result["motionlist"]);
							// The skill motion list is optional; a missing "motionlist" alone
							// gives ERR_DATA_MISMATCH.
							if (result.ContainsKey("skillmotionlist")) {
								DataManager.motionlist.ToObjectSkill(result["skillmotionlist"]);
							}
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "motionlist", DataManager.gameinfo.version.motionlist
		));
	}

	public void getMasterWeaponList(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("weaponlist")) {
						// The weapon store is cleared on the main thread before the worker starts.
						// The worker then maps the same response onto both the weapon and the
						// material stores.
						DataManager.weapon.clear();
						thread = new Thread(() => {
							Json.ToObject (DataManager.weapon, result);
							Json.ToObject (DataManager.weaponMaterial, result);
							DataManager.weapon.SortList();
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "weaponlist", DataManager.gameinfo.version.weaponlist
		
		));
	}

	public void getMasterRaidInfoList(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				if (res == DP_RESULT.OK) {
					// From API version 1.4 on, "raidtype" is required along with "fragment" and
					// "setting"; before that it is optional.
					if (DataManager.gameinfo.apiVer >= 1.4M) {
						if (result.ContainsKey("fragment") && result.ContainsKey("setting") && result.ContainsKey("raidtype")) {
							thread = new Thread(() => {
								DataManager.raid.fragment = Json.ToObjectArray<RaidFragment[]>(result["fragment"]);
								DataManager.raid.setting = Json.ToObjectArray<RaidSettingSimple[]>(result["setting"]);
								DataManager.raid.raidType = Json.ToObjectArray<RaidType[]>(result["raidtype"]);
							});
							thread.Start();
							Thread.Sleep(0);
						} else {
							res = DP_RESULT.ERR_DATA_MISMATCH;
						}
					} else if (result.ContainsKey("fragment") && result.ContainsKey("setting")) {
						thread = new Thread(() => {
							DataManager.raid.fragment = Json.ToObjectArray<RaidFragment[]>(result["fragment"]);
							DataManager.raid.setting = Json.ToObjectArray<RaidSettingSimple[]>(result["setting"]);
							if (result.ContainsKey("raidtype")) {
								DataManager.raid.raidType = Json.ToObjectArray<RaidType[]>(result["raidtype"]);
							}
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "raidinfo", DataManager.gameinfo.version.raidinfo
		));
	}

	/// <summary>
	/// Needs "abilitylist". The store is cleared on the main thread, and the worker fills and sorts
	/// it.
	/// </summary>
	public void getMasterAbilityList(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("abilitylist")) {
						DataManager.ability.clear();
						thread = new Thread(() => {
							daAbility_ ability_ = new daAbility_();
							Json.ToObject(ability_, result);
							ability_.ToObject (DataManager.ability);
							DataManager.ability.SortList();
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "abilitylist", DataManager.gameinfo.version.abilitylist
		));
	}
	
	/// <summary>
	/// Needs "episodeinfo". The store is cleared on the main thread, and the worker builds the list
	/// from the whole response.
	/// </summary>
	public void getMasterEpisodeData(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);

				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("episodeinfo")) {
						DataManager.episode.clear();
						thread = new Thread(() => {
							DataManager.episode.createEpisodeList(result);
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "episodeinfo", DataManager.gameinfo.version.episodeinfo
		));
	}

	public void getMasterQuestData(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("questdigest") && 
					    result.ContainsKey("helpmessagelist") && 
					    result.ContainsKey("questpartlist") && 
					    result.ContainsKey("bonustext")) {
						// All four keys are required. The quest master data is cleared on the main
						// thread before the worker fills it.
						DataManager.quest.ClearMasterData ();

						thread = new Thread(() => {
							DataManager.quest.questMessageList = Json.ToObjectArray<QuestMessageList[]>(result["helpmessagelist"]);
							DataManager.quest.questPartList = Json.ToObjectArray<QuestPartList[]>(result["questpartlist"]);
						
							List<object> questDigest = result["questdigest"] as List<object>;
							// The episode store receives the digest list before the quest store
							// builds its own digest from it.
							DataManager.episode.mergeQuestInfo(questDigest);
							DataManager.quest.createQuestDigest(questDigest);
							Json.ToObject(DataManager.battleBonus, result);

							if(result.ContainsKey("questmainlast")) {
								Json.ToObject(DataManager.quest.questMainLast, result["questmainlast"]);
							}
						});
						thread.Start ();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "questdigest", DataManager.gameinfo.version.questdigest
		));
	}
	/// <summary>
	/// Needs both "area" and "place". The map store is cleared on the main thread, and the worker
	/// builds the area info.
	/// </summary>
	public void getMasterPlaceInfo(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("area") && result.ContainsKey("place")) {
						DataManager.map.clear();
						thread = new Thread (() => {
							DataManager.map.createAreaInfo(result);
						});
						thread.Start ();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "worldinfo", DataManager.gameinfo.version.worldinfo
		));
	}

	/// <summary>
	/// Needs "itemlist". The item store is cleared on the main thread, and the worker maps the
	/// whole response onto it.
	/// </summary>
	public void getMasterItemList(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("itemlist")) {
						DataManager.item.clear();
						thread = new Thread(() => {
							Json.ToObject(DataManager.item, result);
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "itemlist", DataManager.gameinfo.version.itemlist
		));
	}

	public void getMasterBossInfo(Action<DP_RESULT, Thread> resultCallBack) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("battleaiinfo")) {
						thread = new Thread(() => {
							daBattleAI_J battleAI_ = new daBattleAI_J();
							// Only the "battleaiinfo" subtree is mapped, not the whole response.
							Json.ToObject(battleAI_, result["battleaiinfo"]);
							battleAI_.ToObject (DataManager.battleAI);
							DataManager.battleAI.SortList();
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "battleaiinfo", DataManager.gameinfo.version.battleaiinfo
		));
	}

	public void getMasterMonthlyPurchaseItem(Action<DP_RESULT, Thread> resultCallBack)
	{
		// Before API version 1.6 no request is made: an empty thread is started and OK is returned
		// at once, so callers can wait on it like any other master load.
		if ( DataManager.gameinfo.apiVer < 1.6M) {
			Thread tread = null;
			tread = new Thread(() => {
				
			});
			tread.Start();
			Thread.Sleep(0);
			resultCallBack(DP_RESULT.OK, tread);
			return;
		}

		CheckInstance();
		StartCoroutine(_provider.masterDataGet(
			(data) => {
				Thread thread = null;
				Dictionary<string,object> result = data as Dictionary<string,object>;
				DP_RESULT res = getAPIResult(result);
				
				if (res == DP_RESULT.OK) {
					if (result.ContainsKey("purchaseMonthly")) {
						thread = new Thread(() => {
							DataManager.shop.purchaseMonthly = Json.ToObjectArray<MonthlyItemParam[]>(result["purchaseMonthly"]);
						});
						thread.Start();
						Thread.Sleep(0);
					} else {
						res = DP_RESULT.ERR_DATA_MISMATCH;
					}
				}
				resultCallBack(res, thread);
			}, "purchaseinfo", DataManager.gameinfo.version.purchaseinfo
		));
	}
	/// <summary>
	/// These wrappers call the generic loader, whose data name is both the master requested and the
	/// key the response must contain.
	/// </summary>
	public void getMasterMissionInfo(Action<DP_RESULT, Thread> resultCallBack) {
		getMasterInfoImpl(resultCallBack, "missionlist", DataManager.gameinfo.version.missionlist, DataManager.mission);
	}

	public void getMasterTipsInfo(Action<DP_RESULT, Thread> resultCallBack) {
		getMasterInfoImpl(resultCallBack, "tipsinfo", DataManager.gameinfo.version.tipsinfo, DataManager.tips);
	}
	
	public void getMasterGachaInfo(Action<DP_RESULT, Thread> resultCallback ) {
		getMasterInfoImpl (resultCallback, "gachainfo", DataManager.gameinfo.version.gachainfo, DataManager.gachainfo );
	}

	public void getMasterChainStoryInfo(Action<DP_RESULT, Thread> resultCallback ) {
		getMasterInfoImpl (resultCallback, "chainstoryinfo", DataManager.gameinfo.version.chainstoryinfo, DataManager.chainStory );
	}

	public void getMasterSubjugationInfo(Action<DP_RESULT, Thread> resultCallback) {
		getMasterInfoImpl (resultCallback, "subjugationinfo", DataManager.gameinfo.version.subjugationinfo, DataManager.subjugation );
	}

	public void getMasterRegulationInfo(Action<DP_RESULT, Thread> resultCallback ) {
		getMasterInfoImpl (resultCallback, "regulationinfo", DataManager.gameinfo.version.regulationinfo, DataManager.regulation );
	}
	
	/// <summary>
	/// Needs "greatbattleSetting". The store is cleared on the main thread, and the worker maps the
	/// whole response and sorts it.
	/// </summary>
	public void getMasterGreatBattleInfo(Action<DP_RESULT, Thread> resultCallback) {
		CheckInstance();
		StartCoroutine(_provider.masterDataGet(
				(data) =>
				{
					Thread th = null;
					Dictionary<string, object> result = data as Dictionary<string, object>;
					DP_RESULT res = getAPIResult(result);

					if (res == DP_RESULT.OK)
					{
						if (result.ContainsKey("greatbattleSetting"))
						{
							DataManager.greatBattle.clear();
							th = new Thread(() =>
							{
								Json.ToObject(DataManager.greatBattle, result);
								DataManager.greatBattle.SortList();
							});
							th.Start();
							Thread.Sleep(0);
						}
						else
						{
							res = DP_RESULT.ERR_DATA_MISMATCH;
						}
					}
					resultCallback(res, th);
				}, "greatbattleinfo", DataManager.gameinfo.version.greatbattleinfo
			));
	}
	
	public void getMasterChainStoryBGInfo(Action<DP_RESULT, Thread> resultCallback ) {
		getMasterInfoImpl (resultCallback, "chainstoryBginfo", DataManager.gameinfo.version.chainstoryBginfo, DataManager.chainStoryBG );
	}
	
	////////////////////////////////////////////////////////////////
	// GREATBATTLE
	////////////////////////////////////////////////////////////////
	public void getGreatBattleList(int greatBattleId, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		// The id is sent as a form field. The body is dispatched whatever res is, and the raw
		// response is also handed to the caller.
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("greatbattle_id", greatBattleId);

		StartCoroutine(_provider.callAPI ("/greatbattle/list",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	/// <summary>
	/// All three values are sent as form fields. The rest works like getGreatBattleList.
	/// </summary>
	public void postGreatBattleStart(int difficulty, int partyIndex, int battle_lv, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("difficulty", difficulty);
		form.AddField("party_idx", partyIndex);
		form.AddField("battle_lv", battle_lv);

		StartCoroutine(_provider.callAPI("/greatbattle/start",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	/// <summary>
	/// Only the square id is sent. The rest works like getGreatBattleList.
	/// </summary>
	public void postGreatBattleEntry(int squareId, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("squares_id", squareId);

		StartCoroutine(_provider.callAPI("/greatbattle/entry",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	public void postGreatBattleEntryBattle(int squareId, int[] abilityUse, Action<Dictionary<string, object>, DP_RESULT> resultCallBack = null)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("squares_id", squareId);
		string url = string.Empty;

		if (abilityUse != null)
		{
			bool isFirstParam = true;
			for (int i = 0; i < abilityUse.Length; ++i)
			{
				// Each ability entry becomes a repeated ability_use query parameter, while
				// squares_id goes in the form.
				url += (isFirstParam ? "?" : "&") + "ability_use=" + abilityUse[i];
				isFirstParam = false;
			}
		}

		StartCoroutine(_provider.callAPI("/greatbattle/entry_battle" + url,
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);

			// Unlike the other great battle posts, the body is dispatched only on OK. The callback
			// is optional.
			if (res == DP_RESULT.OK)
			{
				List<RES_TYPE> resList = dispatchServerData(result);
			}

			if (resultCallBack != null)
			{
				resultCallBack(result, res);
			}
		}, form, ErrorRetry.Infinite));
	}

	/// <summary>
	/// Only the square id is sent. The rest works like getGreatBattleList, and
	/// postGreatBattleEntryAbility also sends the index.
	/// </summary>
	public void postGreatBattleDice(int squareId, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("squares_id", squareId);

		StartCoroutine(_provider.callAPI("/greatbattle/dice",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	public void postGreatBattleEntryAbility(int squareId, int index, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("squares_id", squareId);
		form.AddField("idx", index);

		StartCoroutine(_provider.callAPI("/greatbattle/entry_ability",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	public void postGreatBattleResult(BattleResult battleResult, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm form = new WWWForm();
		form.AddField("res", (int)battleResult);
		// wc carries the battle's waveMax. The three entry hashes follow when they are set.
		form.AddField("wc", DataManager.battle.waveMax);
		if (DataManager.battle.lastEnesetHash != null)
		{
			form.AddField("eh", DataManager.battle.lastEnesetHash);
		}
		if (DataManager.battle.lastCharaSetHash != null)
		{
			form.AddField("ch", DataManager.battle.lastCharaSetHash);
		}
		if (DataManager.battle.lastLiveSetHash != null)
		{
			form.AddField("lh", DataManager.battle.lastLiveSetHash);
		}
		{
			// バトルログ
			form.AddField("battlelog", SingletonMonoBehaviour<RecordManager>.Instance.CreateBattleLog());
		}

		{
			// On a loss, every player still alive is added to the dead count: one dead and two
			// alive give 3.
			int retireCnt = SingletonMonoBehaviour<RecordManager>.Instance.GetDeadNum();
			if (battleResult != BattleResult.Win)
			{
				List<CharaBehavior> mePls = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
				retireCnt += mePls.Count(pl => pl.IsAlive());
			}
			form.AddField("retire_cnt", retireCnt);
		}
		form.AddField("hero_hp", GreatBattle.BattleManagerBridge.GetInstance().GetPartyCharacterHpJson(SingletonMonoBehaviour<MusouManager>.Instance.Result));

		// Enemy HP is sent only when the battle was not won.
		if (battleResult != BattleResult.Win)
		{
			form.AddField("enemy_hp", GreatBattle.BattleManagerBridge.GetInstance().GetEnemyHpJson());
		}

		StartCoroutine(_provider.callAPI("/greatbattle/result",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, form, ErrorRetry.Infinite));
	}

	public void postGreatBattleParties(int targetIndex, long newRevenantId, long newRewriterIdx, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm extraForm = new WWWForm();
		extraForm.AddField("deck_idx", targetIndex);
		// The hero index is sent as text so the full long value is kept, while the live index is
		// cast to int.
		extraForm.AddField("hero_idx", newRevenantId.ToString());
		extraForm.AddField("live_idx", (int)newRewriterIdx);

		StartCoroutine(_provider.callAPI("/greatbattle/parties",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);

			// A response whose body has no USER_DATA node becomes ERR_NOT_FOUND.
			if (resList != null && resList.Contains(RES_TYPE.USER_DATA))
			{

			}
			else
			{
				res = DP_RESULT.ERR_NOT_FOUND;
			}

			resultCallBack(result, res);
		}, extraForm, ErrorRetry.Infinite));
	}

	public void postGreatBattleParties(PartyDeck.DeckStatus deck, Action<Dictionary<string, object>, DP_RESULT> resultCallBack)
	{
		CheckInstance();
		WWWForm extraForm = new WWWForm();
		// The fields go in slot order as hero then live, so the server pairs them by position: two
		// slots send hero, live, hero, live.
		for (int j = 0; j < deck.party.Length; j++)
		{
			extraForm.AddField("hero_idx", deck.party[j].hero.ToString());
			extraForm.AddField("live_idx", deck.party[j].live.ToString());
		}

		StartCoroutine(_provider.callAPI("/greatbattle/parties_all",
		(data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(result, res);
		}, extraForm, ErrorRetry.Infinite));
	}

	public void postGreatBattleRecoverLife(Int64 cidx, Action<Dictionary<string, object>, DP_RESULT> resultCallBack = null)
	{
		CheckInstance();
		// Same endpoint as LifeRecover. The body is dispatched only on OK, and the callback is
		// optional.
		string url = "/greatbattle/recover_life?cidx=" + cidx;
		StartCoroutine(_provider.callAPI(url, (data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
			if (res == DP_RESULT.OK)
			{
				List<RES_TYPE> resList = dispatchServerData(result);
			}
			if (resultCallBack != null)
			{
				resultCallBack(result, res);
			}
		}));
	}

	/// <summary>
	/// The local reward store is cleared before dispatch, so it holds only what this response adds.
	/// </summary>
	public void postGreatBattleEnd(Action<DP_RESULT, Dictionary<string, object>> resultCallBack)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/greatbattle/end", (data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);

			// 入手カードの削除
			DataManager.localReward.Clear();

			List<RES_TYPE> resList = dispatchServerData(result);
			resultCallBack(res, result);
		}));
	}

	public void FortuneNormal(Action<DP_RESULT, ItemDetail> resultCallback)
	{
		CheckInstance();
		StartCoroutine(_provider.callAPI("/fortune/normal", (data) =>
		{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT res = getAPIResult(result);
		
			List<RES_TYPE> resList = dispatchServerData(result);

			// The drama is cleared and loaded again only when the response has "drama". The reward
			// is null unless "quest_reward" is present.
			DataManager.drama = null;
			object dramaData;
			if (result.TryGetValue("drama", out dramaData)) {
				DataManager.drama = new daDrama();
				Json.ToObject(DataManager.drama, dramaData);
			}

			ItemDetail reward = null;
			if (result.TryGetValue("quest_reward", out dramaData))
			{
				reward = new ItemDetail();
				Json.ToObject(reward, dramaData);
			}

			resultCallback(res, reward);
		}, null, ErrorRetry.Infinite));
	}

	////////////////////////////////////////////////////////////////
	// Master Data: General Methods
	////////////////////////////////////////////////////////////////
	public void getMasterInfoImpl(Action<DP_RESULT, Thread> resultCallBack, string dataName, int serverVerTime, object output) {
		// Maps the whole response onto output on a worker thread. Which keys are used depends on
		// output's own type; dataName only has to be present.
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
		(data) => {
			Thread thread = null;
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			
			if (res == DP_RESULT.OK) {
				if (result.ContainsKey(dataName)) {
					thread = new Thread(() => {
						Json.ToObject(output, result);
					});
					thread.Start();
					Thread.Sleep(0);
				} else {
					res = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack(res, thread);
		}, dataName, serverVerTime));
	}
	
	public void getMasterInfoImpl(Action<DP_RESULT, Thread> resultCallBack, string dataName, int serverVerTime, Func<Dictionary<string, object>, bool> procValidation, Action<Dictionary<string, object>> procSerialize) {
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(
		(data) => {
			Thread thread = null;
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			
			if (res == DP_RESULT.OK) {
				// The check runs on the main thread, and only procSerialize moves to the worker. A
				// false check gives ERR_DATA_MISMATCH and no thread.
				if (procValidation(result)) {
					thread = new Thread(() => {
						procSerialize(result);
					});
					thread.Start();
					Thread.Sleep(0);
				} else {
					res = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack(res, thread);
		}, dataName, serverVerTime));
	}

	public void SimpleApiImpl (string api, Action<DP_RESULT> resultCallBack) {
		CheckInstance();
		StartCoroutine(_provider.callAPI(api, (data) => {
			Dictionary<string,object> result = data as Dictionary<string,object>;
			DP_RESULT res = getAPIResult(result);
			// Shared helper for endpoints whose response only needs dispatching. It retries
			// without limit and dispatches the body only on OK.
			if (res == DP_RESULT.OK) {
				dispatchServerData(result);	
			}
			resultCallBack(res);
		}, null, ErrorRetry.Infinite));
	}

	////////////////////////////////////////////////////////////////
	// Debug / Tutorial Data
	////////////////////////////////////////////////////////////////
	public class FortuneDrama {
		public int fortune_drama_id;
		public int fortune_id;
		public int[] chara_list;
		public string name = string.Empty;
		public daDrama drama;
	}
	public static void SetTutorialBattle(string fileName) {
		// Local only, with no request. It clears the player's characters and cards, removes deck
		// 0, and adds fixed debug characters and cards.
		DataManager.user.player.chara = null;
		DataManager.user.player.card = null;
		DataManager.user.player.deck.remove(0);

		// ダミーデータを入れておく
		DataManager.user.player.AddCharaDebug(3);
		DataManager.user.player.AddCharaDebug(4);
		DataManager.user.player.AddCharaDebug(5);
		DataManager.user.player.AddCharaDebug(6);
	
		DataManager.user.player.AddCardDebug(3050, 7600, 600, 61014);
		DataManager.user.player.AddCardDebug(4002, 6620, 750, 51005);
		DataManager.user.player.AddCardDebug(2033, 6200, 850, 31028);
		DataManager.user.player.AddCardDebug(2012, 7300, 1200, 11020);
	}

	public void sendCrashReports() {
	}

	public void getDebugQuestMaster(Action<DP_RESULT, QuestMaster[]> resultCallBack) {
		StartCoroutine(_provider.masterDataGet(
         (data)=>
         {
		 	Dictionary<string, object> result = data as Dictionary<string, object>;
		 	// The result is OK whenever "questinfo" is present, because the response's "res" is
		 	// never read here.
		 	DP_RESULT res = DP_RESULT.OK;
		 	QuestMaster[] qInfo = null;
		 
		 	if (result.ContainsKey ("questinfo")) {
			 	List<object> arr = result ["questinfo"] as List<object>;
			 	qInfo = new QuestMaster[arr.Count];
			 	for (int i = 0; i < arr.Count; i++) {
				 	Dictionary<string, object> h = arr [i] as Dictionary<string, object>;
				 	qInfo [i] = new QuestMaster ();
				 	Json.ToObject (qInfo [i], h);
				 	if (qInfo [i].drama != null) {
					 		int chapterCount = qInfo [i].drama.chapter_list.Length;
					 		// One row is made per entry in chapter_list. A row whose chapter name
					 		// is not in chapter_data_list stays null, so with ["c1", "c2"] and
					 		// only c1 present, row 1 is null.
					 		qInfo [i].drama.dramadata = new string[chapterCount][];

					 		int chapter = 0;
					 		foreach(string chapterName in qInfo [i].drama.chapter_list ) {
						 			if (h.ContainsKey ("drama")) {
							 			Dictionary<string, object> dramaData = h ["drama"] as Dictionary<string, object>;
							 			if (dramaData.ContainsKey ("chapter_data_list")) {
								 				Dictionary<string, object> chapterList = dramaData ["chapter_data_list"] as Dictionary<string, object>;
								 				if (chapterList.ContainsKey (chapterName)) {
									 					List<object> sceneList = chapterList [chapterName] as List<object>;
									 					qInfo[i].drama.dramadata[chapter] = new string[sceneList.Count];
									 					for (int sc = 0; sc < sceneList.Count; ++sc) {
										 						qInfo [i].drama.dramadata [chapter] [sc] = sceneList [sc] as string;
										 					}
									 				}
								 			}
						 			}
						 			chapter++;
					 		}
				 		}
			 	}
		 	} else {
			 	res = DP_RESULT.ERR_DATA_MISMATCH;
		 	}

		 	resultCallBack (res, qInfo);
         },
		"questinfo", 0
		));
	}
}
