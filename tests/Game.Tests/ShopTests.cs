using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The shop, option and friend jobs (issue 13): goods bought and boxes extended with stones, stones asked of a store
// that takes no payment, the name and the push switch kept, the transfer password, friends found, asked, accepted,
// refused and removed.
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

	void OpenShop(int stones)
	{
		Open("Shop", user => { user["stoneGiven"] = stones; user["stonePay"] = 0; });
		// The first visit's guide, then the banner list.
		Until(() => Host.Tap("InfoWindow(Clone)/_buttonOK") || Host.Find("Elem03Rev/btnPrice") != null, "the shop");
		Until(() => Host.Find("InfoWindow(Clone)") == null && Host.Find("Elem03Rev/btnPrice") != null, "the banner list");
	}

	[Fact]
	public void GoodsAndBoxExtensionsArePaidInStonesAndTooFewStonesAreRefused()
	{
		OpenShop(24);
		JsonObject before = _game.ServerUser();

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

	[Fact]
	public void StonesAskTheAgeOnceAndTheStoreThatTakesNoPaymentAddsNone()
	{
		OpenShop(10);
		SeqSubBilling billing = new SeqSubBilling();
		billing.Init(new SeqSubBilling.InitDesc { _goNull = GameObject.Find("anchor_buyEcubeList"), _depthOffset = 10 });
		billing.Bringin();

		string[] taps = { "InfoWindow(Clone)/_buttonOK", "PanelShopAgeConfirmation_info(Clone)/PostWindow01/Null_Items/Null_Buttons/Button_OK",
			"ShopECubeElem(Clone)" };
		string answer = null;
		// Through the age notice, the birthday confirmation, the registration's thanks, the packs and the store's answer.
		Until(() =>
		{
			billing.UpdateOutside();
			if (billing.IsEnd())
				return true;
			string text = Text("InfoWindow(Clone)/_txtMessage");
			if (text != null && !text.StartsWith("有料") && !text.StartsWith("ありがとう"))
				answer = text;
			foreach (string tap in taps)
				Host.Tap(tap);
			return false;
		}, "the purchase to end");

		Assert.Equal("購入できませんでした", answer);
		JsonObject user = _game.ServerUser();
		Assert.Equal(1990, (int)user["year"]);
		Assert.Equal(10, (int)user["stoneGiven"] + (int)user["stonePay"]);
		Assert.False(DataManager.user.player.IsNeedRegisterBirthday());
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

	[Fact]
	public void ATransferPasswordLetsTheAccountMoveOnceAndAWrongOneIsRefused()
	{
		Open("Option", user => { user["password"] = null; user["pass_validtime"] = 0; });
		OpenOption("btn09", "null_TransferID/null_pass");
		TypeInto("null_TransferID/null_pass", "abc123");
		Until(() => Text("null_passRe/inputForm/LabelID") == "確認のため再入力してください", "the second field");
		TypeInto("null_TransferID/null_passRe", "abc123");
		TapForMessage("null_TransferID/btnSend");
		string account = (string)_game.ServerUser()["account"];
		Assert.Equal("abc123", (string)_game.ServerUser()["password"]);

		DP_RESULT? wrong = null, right = null, again = null;
		DataManager.accessor.transAccount(res => wrong = res, account, "xyz789");
		Until(() => wrong != null, "the wrong password's answer");
		DataManager.accessor.transAccount(res => right = res, account, "abc123");
		Until(() => right != null, "the transfer");
		DataManager.accessor.transAccount(res => again = res, account, "abc123");
		Until(() => again != null, "the second transfer");
		Assert.Equal(DP_RESULT.ERR_USER_INVALID_PASSWORD, wrong);
		Assert.Equal(DP_RESULT.OK, right);
		Assert.Equal(DP_RESULT.ERR_USER_INVALID_PASSWORD, again);
	}

	[Fact]
	public void FriendsAreFoundByIDAskedAcceptedRefusedAndRemoved()
	{
		Open("Friend", user => { user["friends"] = new JsonArray(); user["offers"] = new JsonArray(500002, 500003); });
		TapUntil("btnSearch", () => Host.Find("_uiInputFriendID") != null, "the search");
		Host.Frames(2);
		TypeInto("_uiInputFriendID", "999");
		Assert.Equal(Message.Get(Message.Error.FriendNotFound), TapForMessage("_searchButton", "SystemWindow/_message", "SystemWindow/_btnOK"));
		TypeInto("_uiInputFriendID", "123456781");
		const string register = "FriendConfirmRegister(Clone)/PostWindow01/Null_Buttons/Button_OK";
		TapUntil("_searchButton", () => Host.Find(register) != null, "the player found");
		Assert.Equal("ハルカ", Text("FriendConfirmRegister(Clone)/_goNull/HelperInfoElem(Clone)/_labelCharaName"));
		Assert.Equal("このプレイヤーにフレンド申請を送りました", TapForMessage(register));
		Assert.Contains(500001, _game.ServerUser()["friends"].AsArray().Select(f => (int)f));

		TapUntil("btnNotice", () => Text("Grid/00/_labelCharaName") == "ミオ", "the requests");
		TapForMessage("Grid/00/_goBtnFriendAccept");
		Until(() => Text("Grid/00/_labelCharaName") == "ユウト", "the other request");
		TapForMessage("Grid/00/_goBtnFriendReject");
		Until(() => _game.ServerUser()["offers"].AsArray().Count == 0, "the requests answered");
		Assert.Equal(new[] { 500001, 500003 }, _game.ServerUser()["friends"].AsArray().Select(f => (int)f).OrderBy(f => f));

		TapUntil("btnManage", () => Host.Find("_panelManage/_friendList/Grid/00/_goBtnFriendRemove") != null, "the friends");
		TapForMessage("_panelManage/_friendList/Grid/00/_goBtnFriendRemove");
		Until(() => DataManager.user.player.friendCnt == 1, "a friend removed");
		Assert.Equal(new[] { 500001 }, _game.ServerUser()["friends"].AsArray().Select(f => (int)f));
	}
}
