using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The lottery, present box and login bonus jobs: draws paid from the user's state and shown through
// the reward scene, the era box and its reset, the login bonus landing in the present box and received from it;
// the step-up gacha's rate list and its draws from its page, cards past a full card box sent to the present box,
// and a new card's meeting drama.
[Collection("game")]
public class LotteryTests
{
	/// <summary>
	/// Injected by xUnit from the "game" collection; the same instance and its running game serve
	/// every test here.
	/// </summary>
	readonly GameFixture _game;

	public LotteryTests(GameFixture game)
	{
		_game = game;
	}

	// The user past the tutorial as the test sets it on the server, logged in again so the game reads it, in the scene.
	void Open(string scene, Action<JsonObject> set)
	{
		// The fixture writes the tutorial flag before calling set, so a test's own edit can still
		// change anything, that flag included.
		_game.LogInPastTheTutorial(user =>
		{
			set(user);
		});
		// The login always lands on the map, so other scenes are reached from there by a sequence
		// change, waiting until the active scene's name matches.
		_game.Until(() => Scene == "Map", "the map");
		if (scene != "Map")
		{
			SequenceManager.ChangeSequence(scene);
			_game.Until(() => Scene == scene, "the " + scene + " scene");
		}
	}

	void OpenLottery(Action<JsonObject> set)
	{
		Open("Lottery", set);
		// Waiting for Idle means the fade-in is over and UI input is on, so the first tap a test
		// makes is not dropped.
		_game.Until(() => Idle, "the lottery screen");
	}

	void OpenPresentBox()
	{
		SequenceManager.ChangeSequence("Present");
		// Same readiness check as Idle, for the present box's own sequence object.
		_game.Until(() => Scene == "Present" && UnityEngine.Object.FindObjectOfType<SeqPresent>().IsEndFadeIn() && UICamera.inputOn, "the present box");
	}

	/// <summary>
	/// Reads the SeqLottery in the scene, so it is only evaluated while the Lottery scene is
	/// active.
	/// </summary>
	static bool Idle { get { return UnityEngine.Object.FindObjectOfType<SeqLottery>().IsEndFadeIn() && UICamera.inputOn; } }

	// The normal gacha chosen from the top icons.
	void ChooseNormal()
	{
		Host.Tap("mTopIconScrollView/02");
		_game.Until(() => Idle && Host.Find("LotteryBtnNormal(Clone)") != null, "the normal gacha");
	}

	// The era gacha chosen from the era list, its first-time guide closed.
	void ChooseEra()
	{
		Host.Tap("mTopIconScrollView/01");
		_game.Until(() => Idle && Host.Find("mEraScrollView/00") != null, "the era list");
		Host.Tap("mEraScrollView/00");
		// Taps the guide's trigger until the guide is gone and the client flag is set; once the
		// flag is set, a later ChooseEra goes straight through.
		TapUntil(() => Idle && Host.Find("LotteryBtnStoneTicket(Clone)") != null && Host.Find("Panel_FirstDescTexture(Clone)") == null
			&& DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_LOTTERYSTORY_GUIDE), "the era gacha", "Panel_FirstDescTexture(Clone)/_evTrigger");
	}

	// Taps a draw button and its confirmation, then through the reward scene back to the lottery.
	void Draw(string button, string dialog)
	{
		Host.Tap(button);
		// The wait ends on the first frame Host.Tap returns true for the dialog's OK button.
		_game.Until(() => Host.Tap(dialog + "/Button_OK"), "the confirmation");
		_game.Until(() => Scene == "Reward", "the reward scene");
		// The reward scene shows these buttons one after another; every path is tapped each frame,
		// and any that are not on screen are passed over.
		TapUntil(() => Scene == "Lottery" && Idle, "the lottery again",
			"mGoScreenButton", "Panel_GetCardList(Clone)/Button_OK", "_objBtnExit");
	}

	// Taps whichever of the objects is on screen, as a user would, until the condition holds.
	void TapUntil(Func<bool> done, string what, params string[] paths)
	{
		// Unlike GameFixture.Tapping, this taps on every frame, and it allows 6000 frames instead
		// of the fixture's default 3000.
		_game.Until(() =>
		{
			if (done())
				return true;
			foreach (string path in paths)
				Host.Tap(path);
			return false;
		}, what, 6000);
	}

	static int BoxLeft()
	{
		// The remaining count comes from the client's own display class fed with gacha 2's data,
		// so it matches what the screen would show.
		DispLotteryEraBoxContents box = new DispLotteryEraBoxContents();
		box.Refresh(DataManager.lottery.gacha_list.First(g => g.gacha_id == 2));
		return box._leftTotal;
	}

	static JsonObject[] MasterCards(int gachaId)
	{
		// Reads the master data copied next to the test assembly and flattens every list of the
		// gacha into one array of card objects; First throws if the id is absent.
		return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "master", "gachainfo.json")))["gachainfo"]
			.AsArray().First(g => (int)g["gacha_id"] == gachaId)["list"].AsArray()
			.SelectMany(l => l["card_ary"].AsArray()).Select(c => c.AsObject()).ToArray();
	}

	[Fact]
	public void ADrawPaysItsPriceAndTheDrawnCardJoinsTheUsersCards()
	{
		// With 250 of item 11, one normal draw leaves 50, which the client reports as gachaPt and
		// the server saves under items["11"].
		OpenLottery(user => user["items"]["11"] = 250);
		ChooseNormal();
		int cards = DataManager.user.player.card.Length;

		Draw("null_btn2/btn0/LotteryBtnNormal(Clone)", "_dialogConfirmNormal");

		Assert.Equal(50, DataManager.user.player.gachaPt);
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		// The drawn card is appended at the end of the client's card array, so Last is the new
		// one.
		int drawn = DataManager.user.player.card.Last().ID;
		Assert.Contains(MasterCards(1), c => (int)c["id"] == drawn);
		JsonObject user = _game.ServerUser();
		Assert.Equal(50, (int)user["items"]["11"]);
		Assert.Equal(cards + 1, user["cards"].AsArray().Count);
	}

	[Fact]
	public void TooFewStonesShowTheMessageAndTakeNothing()
	{
		OpenLottery(user =>
		{
			user["stoneGiven"] = 100;
			user["items"]["15"] = 0;
			user["finished"] = new JsonArray(new JsonObject { ["quest_id"] = 10010001, ["quest_type"] = 2 });
		});
		ChooseEra();

		Host.Tap("null_btn2/btn1/LotteryBtnStoneTicket(Clone)");
		_game.Until(() => Host.Find("InfoWindow(Clone)/_txtMessage")?.GetComponent<UILabel>().text == "Eキューブが足りません。", "the message");
		Host.Tap("InfoWindow(Clone)/_buttonOK");

		// Nothing is spent: both the client total and the server's stoneGiven stay at 100.
		Assert.Equal(100, DataManager.user.player.ECubeTotal);
		Assert.Equal(100, (int)_game.ServerUser()["stoneGiven"]);
	}

	[Fact]
	public void AnEraDrawTakesACardFromTheBoxWhichResetsOnce()
	{
		OpenLottery(user =>
		{
			// One ticket (item 15) and no saved gacha state, so the era box starts full at 80.
			user["items"]["15"] = 1;
			user["gachas"] = new JsonObject();
			user["finished"] = new JsonArray(new JsonObject { ["quest_id"] = 10010001, ["quest_type"] = 2 });
		});
		ChooseEra();
		Assert.Equal(80, BoxLeft());
		Assert.Equal("1", Host.Find("_boxContents/null_ssr3/_labelLeft").GetComponent<UILabel>().text);

		Draw("null_btn2/btn0/LotteryBtnStoneTicket(Clone)", "_dialogConfirmNormal");
		Assert.Equal(0, LotteryUtil.GetTicketTotal());
		// One draw uses the only ticket and takes one card out of the box: 80 becomes 79.
		Assert.Equal(79, BoxLeft());

		ChooseEra();
		// Returns the reset's message so that the two calls below can be told apart: the first
		// reset succeeds, the second on the same day is refused.
		Func<string> reset = () =>
		{
			Host.Tap("Btn_Reset");
			_game.Until(() => Host.Tap("InfoWindow(Clone)/_buttonOK"), "the reset question");
			// The pack choice is only tapped once the reset question's window has closed.
			_game.Until(() => Host.Find("InfoWindow(Clone)") == null && Host.Tap("LotteryChoosePack(Clone)/Button_OK"), "the packs");
			_game.Until(() => Host.Find("InfoWindow(Clone)/_txtMessage") != null, "the reset's answer");
			string answer = Host.Find("InfoWindow(Clone)/_txtMessage").GetComponent<UILabel>().text;
			Host.Tap("InfoWindow(Clone)/_buttonOK");
			_game.Until(() => Host.Find("InfoWindow(Clone)") == null && Idle, "the era gacha");
			return answer;
		};
		Assert.StartsWith("ＢＯＸの枚数をリセットしました", reset());
		Assert.Equal(80, BoxLeft());
		Assert.Equal("今日はこれ以上リセットできません", reset());
	}

	// A present as the server keeps it.
	static JsonObject Present(long idx, int type, int id, int val)
	{
		// The shape the server saves: data.type picks what is given, with id and val; this file
		// uses type 0 with a card id and type 4 with an amount.
		return new JsonObject { ["idx"] = idx, ["title"] = "テスト", ["text"] = "テスト", ["name"] = "テスト",
			["data"] = new JsonObject { ["type"] = type, ["id"] = id, ["val"] = val } };
	}

	[Fact]
	public void TheLoginBonusLandsInThePresentBoxAndPresentsAreReceivedOneAndAll()
	{
		Open("Map", user =>
		{
			// Zeroing the last login day and the total makes this login the day's first, so the
			// session holds exactly one bonus (Single throws otherwise), with a continuous count
			// of 1.
			user["lastLoginDay"] = 0;
			user["loginTotal"] = 0;
			user["presents"] = new JsonArray(Present(900001, 4, 0, 50), Present(900002, 0, 1003, 1));
		});
		GameLoginBonus bonus = DataManager.session.login_bonus.Single();
		Assert.Equal(1, bonus.continuous);
		OpenPresentBox();
		// The newest first: the day's bonus, the card, the stones.
		PresentInfo[] presents = DataManager.user.player.presentList;
		Assert.Equal(3, presents.Length);
		Assert.Equal(bonus.bonus_data[0].id, presents.Last().data.id);
		Assert.Equal(bonus.bonus_data[0].val, presents.Last().data.val);
		int cards = DataManager.user.player.card.Length;
		int coins = DataManager.user.player.gachaPt;
		int stones = DataManager.user.player.ECubeTotal;

		// Receives the single card present (1003): the card count goes up by one and the box goes
		// from 3 presents to 2.
		Host.Tap("Grid/01/btn_green");
		_game.Until(() => Host.Tap("InfoWindow(Clone)/_buttonOK"), "what was received");
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(1003, DataManager.user.player.card.Last().ID);
		Assert.Equal(2, DataManager.user.player.presentCnt);

		_game.Until(() => Host.Find("InfoWindow(Clone)") == null && UnityEngine.Object.FindObjectOfType<SeqPresent>().IsEndFadeIn(), "the list again");
		Host.Tap("_goBtnSelectAll");
		// Receive-all takes the two that are left, the stones' 50 and the bonus, leaving the
		// server's list empty.
		_game.Until(() => DataManager.user.player.presentCnt == 0, "the rest received");
		Assert.Equal(coins + 400, DataManager.user.player.gachaPt);
		Assert.Equal(stones + 50, DataManager.user.player.ECubeTotal);
		Assert.Empty(_game.ServerUser()["presents"].AsArray());
	}

	[Fact]
	public void TheStepUpGachaListsItsRatesAndIsDrawnStepByStepFromItsPage()
	{
		OpenLottery(user =>
		{
			// 100 stones pay for steps costing 10, 20 and 30, leaving 40; the steps give 1, 3 and
			// 5 cards, 9 in all, and the last 5 are all 3001.
			user["stoneGiven"] = 100;
			user["gachas"] = new JsonObject();
		});
		Host.Tap("mTopIconScrollView/00");
		TapUntil(() => Idle && Host.Find("ステップ1 1回 10個") != null && Host.Find("Panel_FirstDescTexture(Clone)") == null,
			"the step-up gacha", "Panel_FirstDescTexture(Clone)/_evTrigger");

		// The rate list: the SSR share of the list's rates, and the SSR frame's hero sure to come.
		Host.Tap("mGoBtnRate");
		_game.Until(() => Host.Find("_trTable/00002/_labelRate") != null, "the rate list");
		Assert.Equal("10.00%", Host.Find("_trTable/00002/_labelRate").GetComponent<UILabel>().text);
		Assert.Equal("100.00%", Host.Find("_trTable/52000001/_labelRate").GetComponent<UILabel>().text); // the frame's first SSR
		Host.Tap("btnClose");
		_game.Until(() => Host.Find("_trTable/00002") == null && Idle, "the gacha again");

		int cards = DataManager.user.player.card.Length;
		foreach (string step in new[] { "ステップ1 1回 10個", "ステップ2 3回 20個", "ステップ3 5回 30個" })
		{
			// Each step's button is found by an object named after its label and tapped as soon as
			// it is there.
			_game.Until(() => Host.Tap(step), step);
			_game.Until(() => Host.Tap("_dialogConfirmECube/Button_OK"), "the confirmation");
			_game.Until(() => Scene == "Reward", "the reward scene");
			TapUntil(() => Scene == "Lottery" && Idle, "the lottery again", "mGoScreenButton", "mGoSkipButton", "_dialogCollider",
				"Panel_GetCardList(Clone)/Button_OK", "_objBtnExit");
		}

		Assert.Equal(40, DataManager.user.player.ECubeTotal);
		Assert.Equal(cards + 9, DataManager.user.player.card.Length);
		Assert.All(DataManager.user.player.card.Skip(cards + 4), card => Assert.Equal(3001, card.ID));
		Assert.Equal(3, (int)_game.ServerUser()["gachas"]["3"]["steps"]["0"]);
	}

	[Fact]
	public void ADrawPastAFullCardBoxSendsTheCardToThePresentBoxAndSaysSo()
	{
		OpenLottery(user =>
		{
			user["items"]["11"] = 200;
			// cardMax equal to the current count leaves no room, so the drawn card goes to the
			// present list, which starts empty so that Single below finds it.
			user["cardMax"] = user["cards"].AsArray().Count;
			user["presents"] = new JsonArray();
		});
		ChooseNormal();
		int cards = DataManager.user.player.card.Length;

		Host.Tap("null_btn2/btn0/LotteryBtnNormal(Clone)");
		// With the card box full, the draw is confirmed through the warning dialog rather than the
		// normal one.
		_game.Until(() => Host.Tap("_dialogConfirmWithWarn/Button_OK"), "the confirmation");
		_game.Until(() => Scene == "Reward", "the reward scene");
		TapUntil(() => Scene == "Lottery" && Host.Find("InfoWindow(Clone)/_txtMessage") != null && UICamera.inputOn, "the message",
			"mGoScreenButton", "Panel_GetCardList(Clone)/Button_OK", "_objBtnExit");
		Assert.StartsWith("以下をプレゼントBOXに送りました", Host.Find("InfoWindow(Clone)/_txtMessage").GetComponent<UILabel>().text);
		int sent = (int)_game.ServerUser()["presents"].AsArray().Single()["data"]["id"];
		// The message's row shows the name of the hero whose card was sent.
		Assert.Equal(DataManager.hero.get(sent).name, Host.Find("Align(Clone)/Label_Left").GetComponent<UILabel>().text);
		Assert.Equal(cards, DataManager.user.player.card.Length);
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		// Raising the limit again lets later tests in the shared world receive cards.
		_game.EditServerUser(user => user["cardMax"] = 100);
	}

	// Receiving all with room for one more card takes one card; the other stays in the box, and the game offers no,
	// compose or the shop.
	[Fact]
	public void ReceivingAllPastAFullCardBoxTakesOnlyTheCardsThatFit()
	{
		Open("Map", user =>
		{
			// Room for exactly one card: of the two 1001 presents, one is taken and the other
			// stays on the server.
			user["cardMax"] = user["cards"].AsArray().Count + 1;
			user["presents"] = new JsonArray(Present(900004, 0, 1001, 1), Present(900005, 0, 1001, 1));
		});
		int cards = DataManager.user.player.card.Length;
		OpenPresentBox();

		Host.Tap("_goBtnSelectAll");
		_game.Until(() => Host.Find("Null_Buttons/Button0") != null, "the full box's dialog");
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Single(_game.ServerUser()["presents"].AsArray());
		Host.Tap("Null_Buttons/Button0");
		// Raising the limit again lets later tests in the shared world receive cards.
		_game.EditServerUser(user => user["cardMax"] = 100);
	}

	[Fact]
	public void ANewCardWithAMeetingDramaLeadsFromThePresentBoxIntoTheRewardSceneWhichPlaysIt()
	{
		Open("Map", user =>
		{
			JsonArray cards = user["cards"].AsArray();
			// Every copy of card 3001 is removed, and later quest 33001001, so the hero arrives as
			// new; ToList copies the matches before the array is changed.
			foreach (JsonNode card in cards.Where(c => (int)c["id"] == 3001).ToList())
				cards.Remove(card);
			JsonArray quests = user["quests"].AsArray();
			foreach (JsonNode quest in quests.Where(q => (int)q["id"] == 33001001).ToList())
				quests.Remove(quest);
			user["presents"] = new JsonArray(Present(900003, 0, 3001, 1));
		});
		OpenPresentBox();

		Host.Tap("_goBtnSelectAll");
		_game.Until(() => Scene == "Reward", "the reward scene");
		// The drama is recognised by the opening of its message label; the null check keeps the
		// wait false until the dialog exists.
		TapUntil(() => Host.Find("Null_Dialog_R/Drama_Dialog(Clone)/_messageLabel")?.GetComponent<UILabel>().text.StartsWith("時の彼方から") == true,
			"the card's drama", "mGoScreenButton");
		TapUntil(() => Scene == "Present" && Host.Find("InfoWindow(Clone)/_buttonOK") != null && UICamera.inputOn, "the present box again", "_dialogCollider", "_objBtnExit");
		Assert.Equal(3001, DataManager.user.player.card.Last().ID);
		// the hero's own quest comes with the hero, for time drive's hero page
		Assert.Contains(DataManager.quest._charaQuestList, q => q.id == 33001001);
		Assert.Empty(_game.ServerUser()["presents"].AsArray());
		// Closing the last window leaves the present box idle for the next test.
		Host.Tap("InfoWindow(Clone)/_buttonOK");
	}
}
