using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The shop, option and friend jobs: goods bought and boxes extended with stones, the RM exchange
// paid in revenant memory up to its goods' limit, the store's birthday, the name, the push switch and a volume kept,
// the revenant list, the transfer password and the title's transfer panel, friends found, asked, accepted, refused
// and removed, a quest's helpers.
[Collection("game")]
public class ShopTests
{
	readonly GameFixture _game;

	public ShopTests(GameFixture game)
	{
		_game = game;
	}

	// Frames run far faster than the server's answers arrive, so a wait allows many; it ends as soon as the game is there.
	void Until(Func<bool> condition, string what)
	{
		_game.Until(condition, what, 100000);
	}

	// The user past the tutorial as the test sets it on the server, logged in again so the game reads it, in the scene.
	void Open(string scene, Action<JsonObject> set)
	{
		_game.LogInPastTheTutorial(user =>
		{
			set(user);
		});
		Until(() => Scene == "Map", "the map");
		SequenceManager.ChangeSequence(scene);
		Until(() => Scene == scene, "the " + scene + " scene");
		Host.Frames(30); // the scene's scripts start
	}

	static string Text(string path)
	{
		GameObject go = Host.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	// Taps the object until the message it leads to is there (as a user would, while the screen is busy), then
	// taps OK until that message is gone; returns its text.
	string TapForMessage(string path, string message = "InfoWindow(Clone)/_txtMessage", string ok = "InfoWindow(Clone)/_buttonOK")
	{
		TapUntil(path, () => Text(message) != null, "the message after " + path);
		string text = Text(message);
		TapUntil(ok, () => Text(message) != text, "the message to close");
		return text;
	}

	void TapUntil(string path, Func<bool> done, string what)
	{
		Until(() =>
		{
			if (done())
				return true;
			Host.Tap(path);
			return false;
		}, what);
	}

	void OpenShop(int stones, Action<JsonObject> set = null)
	{
		Open("Shop", user => { user["stoneGiven"] = stones; user["stonePay"] = 0; set?.Invoke(user); });
		// The first visit's guide, then the banner list (the shop opens on the tab last shown).
		Until(() =>
		{
			if (Host.Find("InfoWindow(Clone)") == null && Host.Find("Elem03Rev/btnPrice") != null)
				return true;
			if (!Host.Tap("InfoWindow(Clone)/_buttonOK"))
				Host.Tap("_shopTab/tabShop");
			return false;
		}, "the banner list");
	}

	[Fact]
	public void GoodsAndBoxExtensionsArePaidInStonesAndTooFewStonesAreRefused()
	{
		OpenShop(24);
		JsonObject before = _game.ServerUser();
		// the banners, more than their window holds, dragged on and back to their start: only the right arrow shows
		GuideArrow arrows = Host.Find("shop/PanelArrow").GetComponent<GuideArrow>();
		Host.Drag("Elem01Sale/btnInfo", -300, 0);
		Host.Drag("Elem01Sale/btnInfo", 300, 0);
		Host.Frames(1);
		Assert.Equal((false, true), (arrows._leftArrow.enabled, arrows._rightArrow.enabled));

		TapForMessage("Elem00Sale/btnPrice");
		Until(() => DataManager.user.player.ECubeTotal == 19, "the goods' price paid");
		TapForMessage("Elem03Rev/btnPrice");
		TapForMessage("InfoWindow(Clone)/_buttonOK");
		JsonObject user = _game.ServerUser();
		Assert.Equal(9, (int)user["stoneGiven"]);
		Assert.Equal((int)before["items"]["14"] + 1, (int)user["items"]["14"]);
		Assert.Equal((int)before["cardMax"] + 5, (int)user["cardMax"]);
		Assert.Equal((int)user["cardMax"], DataManager.user.player.cardMax);

		Assert.Equal(Message.Get(Message.GameInfo.ShopWarningLackofECubeWeapon), TapForMessage("Elem04Weap/btnPrice"));
		Assert.Equal((int)before["weaponMax"], (int)_game.ServerUser()["weaponMax"]);
		Assert.Equal(9, DataManager.user.player.ECubeTotal);
	}

	// The RM tab's goods (探索チケット, 5 tokens, 3 at most): the exchange asks for revenant memory, the item it costs,
	// and takes it; at the goods' limit its row says so and its button is off (with tokens enough for more); the list
	// scrolls to its last goods.
	[Fact]
	public void TheRMExchangeAsksForRevenantMemoryAndPaysInItUpToTheGoodsLimit()
	{
		OpenShop(0, user => user["items"]["16"] = 20);
		TapUntil("tabRM", () => Host.Find("rm/_scrollView/Table/elem00") != null, "the RM tab");
		Assert.Equal("3/3", Text("rm/_scrollView/Table/elem00/param/bought_num/Label_01"));
		int tickets = (int?)_game.ServerUser()["items"]["18"] ?? 0;
		for (int i = 0; i < 3; i++)
		{
			TapUntil("rm/_scrollView/Table/elem00/btnPrice", () => Host.Find("_confrimExchange/Window") != null, "the exchange's question");
			string memory = DataManager.item.GetName((int)ItemCode.TOKEN_ITEM);
			Assert.Equal(string.Format("交換には{0}が必要なのだ。\n交換するであるか？", memory), Text("Null_Message/Label_Message"));
			Assert.Equal(DataManager.item.GetUnit((int)ItemCode.TOKEN_ITEM) + "で交換！", Text("Null_Price/Label_Price00"));
			TapUntil("Button_yes", () => Host.Find("Button_ok") != null, "the exchange's result");
			TapUntil("Button_ok", () => Host.Find("Button_ok") == null, "the result to close");
		}
		Until(() => Text("PanelOwnRM/_labelRM") == "5", "the tokens shown spent");
		Assert.Equal(5, (int)_game.ServerUser()["items"]["16"]);
		Assert.Equal(tickets + 3, (int)_game.ServerUser()["items"]["18"]);

		Until(() => Text("rm/_scrollView/Table/elem00/param/bought_num/Label_01") == "0/3", "the goods' limit reached");
		Assert.Equal("購入済み", Text("rm/_scrollView/Table/elem00/LabelMessage"));
		Assert.False(Host.Tap("rm/_scrollView/Table/elem00/btnPrice"));
		Host.Frames(60);
		Assert.Null(Host.Find("_confrimExchange/Window"));

		// Four goods, more than the window holds: a drag brings the last on, at the list's end; its info names it.
		Host.Drag("rm/_scrollView/Table/elem00/btnInfo", -300, 0);
		Host.Frames(1);
		GuideArrow arrows = Host.Find("rm/_guideArrow").GetComponent<GuideArrow>();
		Assert.Equal((true, false), (arrows._leftArrow.enabled, arrows._rightArrow.enabled));
		TapUntil("rm/_scrollView/Table/elem03/btnInfo", () => Text("ShopItemDetail(Clone)/null_/LabelName") == "スキップチケット", "the last goods' detail");
	}

	// From the map as a user out of AP, stamina drinks and stones: TIME DRIVE, the past, the main story's place
	// and its quest, whose AP check offers stones from the store.
	void OpenPastQuest()
	{
		Until(() => Scene == "Map", "the map");
		// the tutorial's dramas are over for a user past it (the login cut it short), as MapTests has it
		DataManager.drama = null;
		string[] notices = { "InfoWindow(Clone)/_buttonOK", "Panel_FirstDescTexture(Clone)/_evTrigger", "Panel_Map_LoginBonus(Clone)/btnOK",
			"HomeGreatBattleDialog(Clone)/btnOK", "btnScreen", "Fade_BG" };
		foreach (var (tap, next) in new[] { ("btnTimeDrive", "_eraScrollView/Grid/01"), ("_eraScrollView/Grid/01", "null_main/btnRoot"),
			("null_main/btnRoot", "_uiTable/elem00") })
		{
			Until(() =>
			{
				if (Host.Find(next) != null)
					return true;
				if (Time.frameCount % 30 == 0 && !notices.Any(Host.Tap))
					Host.Tap(tap);
				return false;
			}, next);
		}
		Host.Frames(60);
		Host.Tap("_uiTable/elem00");
	}

	// The main story's first quests won and its next one open in the past town's place; a second character (the home
	// shows one of the characters after the first), as the tutorial leaves them.
	static void PastQuestOpen(JsonObject user)
	{
		JsonArray charas = user["charas"].AsArray();
		if (charas.Count < 2)
		{
			charas.Add(new JsonObject { ["idx"] = 2, ["id"] = 2, ["hp"] = 1000, ["atk"] = 100, ["lv"] = 1, ["ability_lv"] = new JsonArray(1),
				["mvpCount"] = 0, ["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100 });
		}
		user["places"] = new JsonArray(
			new JsonObject { ["area_id"] = 1, ["place_id"] = new JsonArray(1, 2, 3, 4) },
			new JsonObject { ["area_id"] = 11, ["place_id"] = new JsonArray(1) });
		JsonArray quests = user["quests"].AsArray();
		quests.Remove(quests.FirstOrDefault(q => (int)q["id"] == 10020001));
		JsonObject[] won = quests.OfType<JsonObject>().Where(q => (int)q["type"] == 2).ToArray();
		foreach (JsonObject quest in won)
			quest["win_cnt"] = 1;
		user["finished"] = new JsonArray(won.Select(q => (JsonNode)new JsonObject { ["quest_id"] = (int)q["id"], ["quest_type"] = 2 }).ToArray());
		quests.Add(new JsonObject { ["id"] = 10020001, ["type"] = 2, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
	}

	// The store is asked for stones when a quest's AP cannot be paid otherwise: the age is asked first, the birthday
	// turned on its drums is the one kept, and the store, which takes no payment, adds no stones.
	[Fact]
	public void TheStoreAsksTheBirthdayOnceAndKeepsTheOneChosen()
	{
		_game.LogInPastTheTutorial(user =>
		{
			PastQuestOpen(user);
			user["stoneGiven"] = 0;
			user["stonePay"] = 0;
			user["items"]["14"] = 0;
			user["items"]["17"] = 0;
			user["year"] = 0;
			user["month"] = 0;
			user["stmRefillTime"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400;
		});
		OpenPastQuest();
		TapUntil("_dialogShortECube/Button_OK", () => Text("InfoWindow(Clone)/_txtMessage")?.StartsWith("有料") == true, "the age's notice");
		TapUntil("InfoWindow(Clone)/_buttonOK", () => Host.Find("Null_Birthday_00/Input") != null, "the birthday's question");
		Host.Frames(60);
		TapUntil("Null_Birthday_00/Input", () => Host.Find("PanelDrumYear") != null, "the drums");
		Host.Frames(60);
		// The drums turned up by three years and one month, from 1990 and January (a row is 60 pixels).
		Host.Drag("PanelDrumYear/Grid/1990", 0, 180);
		Host.Drag("PanelDrumMonth/Grid/01", 0, 60);
		TapUntil("Null/PostWindow01/Null_Items/Null_Buttons/Button_OK", () => Host.Find("PanelDrumYear") == null, "the drums to close");
		Until(() => Text("PanelShopAgeConfirmation_info(Clone)/_labelYear") != null, "the birthday's question again");
		Assert.Equal(("1993", "2"), (Text("_labelYear"), Text("_labelMonth")));
		Host.Frames(60);
		TapUntil("PanelShopAgeConfirmation_info(Clone)/PostWindow01/Null_Items/Null_Buttons/Button_OK",
			() => Host.Find("PanelShopAgeConfirmation_info(Clone)") == null, "the birthday sent");
		Until(() => DataManager.user.player.year != 0, "the birthday kept");
		Assert.Equal((1993, 2), ((int)_game.ServerUser()["year"], (int)_game.ServerUser()["month"]));

		// The thanks, the packs, the store's answer: no stones.
		Until(() =>
		{
			if (Time.frameCount % 30 == 0 && !Host.Tap("InfoWindow(Clone)/_buttonOK"))
				Host.Tap("ShopECubeElem(Clone)");
			return Host.Find("PanelShopECubeList(Clone)") == null && Host.Find("ShopECubeElem(Clone)") == null && Host.Find("InfoWindow(Clone)") == null
				&& Host.Find("_dialogShortECube/Button_OK") == null && Time.frameCount % 30 == 15;
		}, "the store to close");
		Assert.Equal(0, DataManager.user.player.ECubeTotal);
		Assert.Equal(0, (int)_game.ServerUser()["stoneGiven"] + (int)_game.ServerUser()["stonePay"]);
	}

	// Opens a panel from the option menu and lets its opening play out (taps on a field while it opens are not seen).
	void OpenOption(string button, string part)
	{
		TapUntil("_topBtnList/" + button, () => Host.Find(part) != null, "the panel with " + part);
		Host.Frames(120);
	}

	// Types into a field as a user does: a touch gives it the focus, the typing ends by giving the focus up.
	void TypeInto(string path, string text)
	{
		Host.Tap(path);
		Host.Frames(2);
		Host.Type(path, text);
		Host.Frames(2);
	}

	[Fact]
	public void TheNameEditRefusesABlankNameAndRenamesAndThePushSwitchIsKept()
	{
		Open("Option", user => { user["name"] = "テスト"; user["heroName"] = "ヒーロー"; user["optionFlag"] = 0; });
		PlayerPrefs.SetInt("PushRecover", 0);
		OpenOption("btn03", "null_Edit/null_playerName");
		TypeInto("null_Edit/null_playerName", "\u3000");
		Assert.Equal(string.Format(Message.Get(Message.Error.OptionInvalidName), "７"), TapForMessage("null_Edit/btnSend"));
		Host.Frames(2);
		TypeInto("null_Edit/null_playerName", "ゆうしゃ");
		TapForMessage("null_Edit/btnSend");
		Assert.Equal("ゆうしゃ", (string)_game.ServerUser()["name"]);
		Assert.Equal("ゆうしゃ", DataManager.user.player.name);

		Host.Frames(2);
		TapUntil("_cmnExit", () => Host.Find("null_Edit") == null, "the name edit to close");
		OpenOption("btn02", "pushAPCure/btn");
		Host.Tap("pushAPCure/btn");
		TapUntil("_cmnExit", () => Host.Find("pushAPCure/btn") == null, "the config to close");
		Until(() => ((int)_game.ServerUser()["optionFlag"] & (int)OPTION_FLAGS.NOTIFY_FULL_RECOVER) != 0, "the switch kept on the server");
		Assert.Equal(1, PlayerPrefs.GetInt("PushRecover"));
	}

	// The music's slider dragged along its bar sets its volume, which the config shows again when it is opened again.
	[Fact]
	public void AVolumeSetOnItsSliderIsKept()
	{
		Open("Option", user => { });
		PlayerPrefs.SetFloat("volbgm", 0.5f);
		OpenOption("btn02", "_sliderBGM/_uiSlider");
		Host.Drag("_sliderBGM/_uiSlider", -90, 0);
		Assert.Equal("2", Text("_sliderBGM/_labelVol"));
		TapUntil("_cmnExit", () => Host.Find("_sliderBGM/_uiSlider") == null, "the config to close");
		OpenOption("btn02", "_sliderBGM/_uiSlider");
		Assert.Equal("2", Text("_sliderBGM/_labelVol"));
		Host.Drag("_sliderBGM/_uiSlider", 30, 0);
		Assert.Equal("3", Text("_sliderBGM/_labelVol"));
		TapUntil("_cmnExit", () => Host.Find("_sliderBGM/_uiSlider") == null, "the config to close");
	}

	// Download-all on a device that lacks a delivered file: the check asks for the file list once, fetches the file and
	// says the download is done.
	[Fact]
	public void DownloadAllFetchesAFileTheDeviceLacksAndSaysItIsDone()
	{
		Open("Option", user => { });
		OpenOption("btn08", "null_DownloadAll/btn/com_btn_blue");
		string font = AssetBundleManager.GetBundleSaveRoot() + "Font/wc_font.bdl";
		if (File.Exists(font))
			File.Delete(font);
		Host.Tap("null_DownloadAll/btn/com_btn_blue");
		Until(() => Text("InfoWindow(Clone)/_txtMessage") != null, "the check's answer");
		Host.Frames(300);
		Assert.Equal("ダウンロードが完了しました。", Text("InfoWindow(Clone)/_txtMessage"));
		Assert.True(File.Exists(font));
		TapUntil("InfoWindow(Clone)/_buttonOK", () => Host.Find("InfoWindow(Clone)") == null, "the message to close");
		TapUntil("_cmnExit", () => Host.Find("null_DownloadAll") == null, "the download panel to close");
	}

	// The revenant list counts the revenants owned (the user's card kinds among the twelve) and opens an owned one's
	// profile; no fragment counts in the stories' mode, the switch shows fragments, the sort button orders the list by name.
	[Fact]
	public void TheRevenantListShowsTheOwnedRevenantsAndSwitchesAndSorts()
	{
		Open("Option", user => { });
		int owned = _game.ServerUser()["cards"].AsArray().Select(c => (int)c["id"]).Distinct().Count();
		OpenOption("btn06", "OptionRevenantAllLevel(Clone)/_labelTotal");
		Assert.Equal(owned + "/12", Text("OptionRevenantAllLevel(Clone)/_labelTotal"));
		Until(() => Host.Find("OptionRevenantCharList(Clone)/Grid/00/SpriteBg") != null, "the rows");
		Assert.Null(Host.Find("_fragmentNow"));

		TapUntil("_switch", () => Text("_SwitchLabel") == "フラグメント", "the fragments");
		TapUntil("btnSort", () => Host.Find("Panel_SortCard_opt/_sortTypeBtn10/_evTrigger") != null, "the sort panel");
		Host.Tap("Panel_SortCard_opt/_sortTypeBtn10/_evTrigger");
		TapUntil("Panel_SortCard_opt/_evTriggerOK", () => Host.Find("Panel_SortCard_opt/_evTriggerOK") == null, "the sort panel to close");
		Until(() => Text("OptionRevenantCharList(Clone)/_labelSort") == "五十音順", "the list sorted by name");
		TapUntil("_cmnExit", () => Host.Find("OptionRevenantCharList(Clone)") == null, "the list to close");
	}

	[Fact]
	public void ATransferPasswordLetsTheAccountMoveOnceFromTheTitlesPanel()
	{
		Open("Option", user => { user["password"] = null; user["pass_validtime"] = 0; });
		OpenOption("btn09", "null_TransferID/null_pass");
		TypeInto("null_TransferID/null_pass", "abc123");
		Until(() => Text("null_passRe/inputForm/LabelID") == "確認のため再入力してください", "the second field");
		TypeInto("null_TransferID/null_passRe", "abc123");
		TapForMessage("null_TransferID/btnSend");
		string account = (string)_game.ServerUser()["account"];
		Assert.Equal("abc123", (string)_game.ServerUser()["password"]);

		// The title's transfer panel: the back key closes it.
		StartUpTests.BackToTitle(_game);
		const string panel = "Panel_TransAccount(Clone)";
		TapUntil("_btnTransfer", () => Host.Find(panel) != null, "the transfer panel");
		Host.Frames(60);
		EngineHost.PressKey(KeyCode.Escape);
		Until(() => Host.Find(panel) == null && Host.Find("_btnTransfer") != null, "the title again");

		// An ID of five letters does not pass the panel's rule: start stays off, nothing is sent.
		TapUntil("_btnTransfer", () => Host.Find(panel) != null, "the transfer panel");
		Host.Frames(60);
		TypeInto(panel + "/_inputID", "12345");
		TypeInto(panel + "/_inputPassword", "abc123");
		Host.Tap(panel + "/_btnGameStart");
		Host.Frames(300);
		Assert.Null(Host.Find("InfoWindow(Clone)"));
		TypeInto(panel + "/_inputID", account);
		TypeInto(panel + "/_inputPassword", "xyz789");
		Assert.StartsWith("IDもしくはパスワードが違います", TapForMessage(panel + "/_btnGameStart"));
		TypeInto(panel + "/_inputPassword", "abc123");
		Assert.StartsWith("アカウントの引き継ぎに成功しました", TapForMessage(panel + "/_btnGameStart"));
		Until(() => Scene == "Map", "the map with the account moved");
		Assert.Null((string)_game.ServerUser()["password"]);
	}

	// Friends: an offer to one who is a friend already is refused with the game's message; the change button shows the
	// requests' abilities instead of their status; a request accepted and one refused leave the request list and its
	// count (the tab's too); a friend removed.
	[Fact]
	public void FriendsAreAskedAcceptedRefusedAndRemovedAndTheRequestsCounted()
	{
		Open("Friend", user => { user["friends"] = new JsonArray(500001); user["offers"] = new JsonArray(500002, 500003); });
		TapUntil("btnSearch", () => Host.Find("_uiInputFriendID") != null, "the search");
		Host.Frames(2);
		TypeInto("_uiInputFriendID", "123456781");
		const string register = "FriendConfirmRegister(Clone)/PostWindow01/Null_Buttons/Button_OK";
		TapUntil("_searchButton", () => Host.Find(register) != null, "the player found");
		Assert.Equal("ハルカ", Text("FriendConfirmRegister(Clone)/_goNull/HelperInfoElem(Clone)/_labelCharaName"));
		Assert.Equal(Message.Get(Message.Error.FriendOfferToFriend), TapForMessage(register, "SystemWindow/_message", "SystemWindow/_btnOK"));

		TapUntil("btnNotice", () => Text("Grid/00/_labelCharaName") == "ミオ", "the requests");
		// ミオ played 600 s before the server's answer; the game's clock, set at login in whole seconds, may be a second behind.
		Assert.Contains(Text("Grid/00/_goNullLastPlayedTime/_labelLastPlayedTime"), new[] { "10分前", "9分前" });
		TapUntil("btnChange", () => Text("Grid/00/_infoAbilityRoot/_labelReveName") == "時渡りの英雄", "the requests' abilities");
		Assert.Null(Host.Find("Grid/00/_infoStatusRoot/_labelHp"));
		TapUntil("btnChange", () => Host.Find("Grid/00/_infoStatusRoot/_labelHp") != null, "the requests' status");
		TapForMessage("Grid/00/_goBtnFriendAccept");
		Until(() => Text("Grid/00/_labelCharaName") == "ユウト" && Host.Find("Grid/01/_labelCharaName") == null, "the request accepted gone");
		Until(() => Text("_friendReqCounter/_labelNum") == "1", "the tab's count lowered");
		Assert.Equal(1, DataManager.user.offeredCount.cnt);
		Assert.True(DataManager.user.isFriend(500003));
		TapForMessage("Grid/00/_goBtnFriendReject");
		Until(() => DataManager.user.offeredCount.cnt == 0, "the request refused gone");
		Assert.Empty(DataManager.user.offeredList);

		TapUntil("btnManage", () => Host.Find("_panelManage/_friendList/Grid/00/_goBtnFriendRemove") != null, "the friends");
		TapForMessage("_panelManage/_friendList/Grid/00/_goBtnFriendRemove");
		Until(() => DataManager.user.player.friendCnt == 1, "a friend removed");
		TapUntil("btnNotice", () => Host.Find("_friendReqCounter") == null, "the requests counted again");
	}

	// A quest's helpers are the other players as the friend screens show them: each its own revenant, each with the
	// coins its help brings (a friend's more), not when it last played.
	[Fact]
	public void AQuestsHelpersAreThePlayersWithTheirRevenantsAndCoins()
	{
		// ハルカ a friend, and the AP full (other tests change both)
		_game.LogInPastTheTutorial(user => { PastQuestOpen(user); user["friends"] = new JsonArray(500001); user["stmRefillTime"] = 0; });
		OpenPastQuest();
		Until(() => Host.Find("Panel_HelperSelect/HelperInfoElem(Clone)") != null, "the helpers");
		var rows = UnityEngine.Object.FindObjectsOfType<HelperInfoElem>().ToDictionary(
			row => row.transform.Find("_labelCharaName").GetComponent<UILabel>().text,
			row => (row.transform.Find("_infoStatusRoot/_labelReveName").GetComponent<UILabel>().text, row.transform.Find("_goNullGachaPt/_labelGachaPt").GetComponent<UILabel>().text));
		Assert.Equal(("森の槍兵", "5"), rows["ユウト"]);
		Assert.Equal("10", rows["ハルカ"].Item2);
		Assert.Equal("5", rows["ミオ"].Item2);
		Assert.Null(Host.Find("_labelLastPlayedTime"));
	}
}
