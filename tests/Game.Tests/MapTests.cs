using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The map's screens and the stories: home's banners and missions, the past's places and
// quests, the search's partners and fortune telling, time drive's pages, the chain story (its drama and battle
// chapters, its special reward), the daily battle (its cost, pay and daily limit), raids (key, battle, skip), the hero
// quest, a drama played in the Event scene and the story's clear effects; each job from its screen to the server's
// answer.
[Collection("game")]
public class MapTests
{
	readonly GameFixture _game;

	public MapTests(GameFixture game)
	{
		_game = game;
	}

	static JsonObject QuestOf(JsonObject user, int id)
	{
		return user["quests"].AsArray().OfType<JsonObject>().FirstOrDefault(q => (int)q["id"] == id);
	}

	static object Field(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null)
				return f.GetValue(target);
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	// A user past the tutorial (its first chapter's quests cleared): the main story's next battle, a free quest, the
	// fortune teller's quest, the chain story and the hero quests the server opened for the user's heroes open; the
	// city's four places and the past town; a finished mission, a raid key, search and skip tickets, the partners
	// ナギサ and シンゴ.
	static void PastTheTutorial(JsonObject user)
	{
		var quests = new JsonArray();
		var finished = new JsonArray();
		foreach (int id in new[] { 10010001, 10010002, 10010003, 10010801 })
		{
			quests.Add(new JsonObject { ["id"] = id, ["type"] = 2, ["win_cnt"] = 1, ["stepNow"] = 1, ["result_rank"] = 3 });
			finished.Add(new JsonObject { ["quest_id"] = id, ["quest_type"] = 2 });
		}
		var opened = new[] { (10020001, 2), (40010001, 4), (90110001, 9), (20010001, 1) }
			.Concat(user["quests"].AsArray().Where(q => (int)q["type"] == 0).Select(q => ((int)q["id"], 0)));
		foreach (var (id, type) in opened.ToList())
			quests.Add(new JsonObject { ["id"] = id, ["type"] = type, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
		user["quests"] = quests;
		user["finished"] = finished;
		user["places"] = new JsonArray(
			new JsonObject { ["area_id"] = 1, ["place_id"] = new JsonArray(1, 2, 3, 4) },
			new JsonObject { ["area_id"] = 11, ["place_id"] = new JsonArray(1) });
		foreach (JsonObject mission in user["missions"].AsArray().OfType<JsonObject>())
		{
			bool done = (int)mission["mission_id"] == 1;
			mission["num"] = done ? 1 : 0;
			mission["status"] = done ? 2 : 1;
		}
		user["items"]["200001"] = 1;
		user["searchPt"] = user["searchMax"].GetValue<int>();
		user["skipPt"] = user["skipMax"].GetValue<int>();
		user["stmRefillTime"] = 0;
		user["raidUnlocks"] = new JsonObject();
		user["raidWins"] = new JsonObject();
		JsonArray charas = user["charas"].AsArray();
		charas.Remove(charas.OfType<JsonObject>().FirstOrDefault(c => (int)c["id"] == 11));
		foreach (int id in new[] { 2, 3 })
		{
			if (charas.OfType<JsonObject>().Any(c => (int)c["id"] == id))
				continue;
			charas.Add(new JsonObject
			{
				["idx"] = id, ["id"] = id, ["hp"] = 1000, ["atk"] = 100, ["lv"] = 1, ["ability_lv"] = new JsonArray(1),
				["mvpCount"] = 0, ["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100,
			});
		}
	}

	// The user past the tutorial (and as the test sets it up), logged in again, on the map's home with its notices read.
	void OpenMap(Action<JsonObject> edit = null)
	{
		_game.LogInPastTheTutorial(user =>
		{
			PastTheTutorial(user);
			edit?.Invoke(user);
		});
		// the tutorial's dramas are over for a user past it (the login cut it short)
		DataManager.drama = null;
		Until(() => Scene == "Map" && Host.Find("Panel_Home(Clone)") != null, "the map's home");
		Settle();
	}

	// Waits, reading and closing what comes over the screen (first-time guides, notices with OK alone, effects that
	// wait for a touch), as a user does.
	void Until(Func<bool> condition, string what, int frames = 30000)
	{
		_game.Until(() => { CloseNotice(); return condition(); }, what, frames);
	}

	static bool CloseNotice()
	{
		if (Time.frameCount % 20 != 0)
			return false;
		if (Host.Find("InfoWindow(Clone)/_buttonCancel") == null && Host.Tap("InfoWindow(Clone)/_buttonOK"))
			return true;
		// a battle's result goes on with a touch
		if (Scene == "BattleResult")
		{
			FingerGestures.SimulateTap(Vector2.zero);
			return true;
		}
		foreach (string path in new[] { "Panel_FirstDescTexture(Clone)/_evTrigger", "Panel_Map_LoginBonus(Clone)/btnOK",
			"HomeGreatBattleDialog(Clone)/btnOK", "btnScreen", "Fade_BG" })
		{
			if (Host.Tap(path))
				return true;
		}
		return false;
	}

	// Until nothing has come over the screen for a while.
	void Settle()
	{
		int quiet = 0;
		_game.Until(() =>
		{
			if (Time.frameCount % 20 != 0)
				return false;
			quiet = CloseNotice() ? 0 : quiet + 20;
			return quiet >= 300;
		}, "the notices read", 30000);
	}

	// Taps until the game answers (a screen takes taps once it waits for them).
	void TapUntil(string path, Func<bool> answered, string what)
	{
		Until(GameFixture.Tapping(path, answered), what);
	}

	// A drama: its title touched away, each line's dialog tapped on until the condition holds; the lines read.
	List<string> PlayDrama(Func<bool> until)
	{
		var lines = new List<string>();
		Until(() =>
		{
			string line = Label("_nameLabel") + ": " + Label("_messageLabel");
			if (!string.IsNullOrEmpty(Label("_messageLabel")) && !lines.Contains(line))
				lines.Add(line);
			if (Time.frameCount % 30 == 0)
			{
				Host.Tap("TouchScreen");
				Host.Tap("_dialogCollider");
			}
			return until();
		}, "the drama to its end");
		return lines;
	}

	void OpenTimeDrive()
	{
		TapUntil("btnTimeDrive", () => Host.Find("Panel_TimeDrive(Clone)") != null, "time drive");
		Settle();
	}

	// An event of time drive's event page (01 the raid, 02 the subjugation, 03 the daily battle).
	void OpenEvent(string row, string screen)
	{
		OpenTimeDrive();
		Host.Tap("btnEvent");
		Host.Frames(100);
		TapUntil("_eventScrollView/Grid/" + row, () => Host.Find(screen) != null, screen);
		Settle();
	}

	void OpenSearch()
	{
		TapUntil("mGoMainEfParentForCity", () => Host.Find("Panel_Search(Clone)") != null, "the search");
		Settle();
	}

	// A difficulty, then a helper: the party select.
	void ChooseHelper(string difficulty)
	{
		TapUntil(difficulty, () => Host.Find("HelperInfoElem(Clone)/_goBtnSelectHelper") != null, "the helpers");
		TapUntil("HelperInfoElem(Clone)/_goBtnSelectHelper", () => PartyStep() == "SelectParty", "the party select");
	}

	// The step of the screen's helper and party select.
	static string PartyStep()
	{
		var step = UnityEngine.Object.FindObjectOfType<SeqSubMapSelectHelperAndParty>();
		return step != null ? Field(Field(step, "_stateMachine"), "_currentKey").ToString() : null;
	}

	// The party decided: the event's entry is sent and its battle begins.
	void Decide()
	{
		TapUntil("mPanelPartySelect/btnDecide", () => Scene == "Battle", "the battle");
	}

	// The battle won on auto, the helper's friend request declined, until the condition holds.
	void WinOnAuto(Func<bool> until, string what)
	{
		Until(() => BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the battle");
		PlayerManager.Instance.SetAutoPlay(true);
		Until(() =>
		{
			if (Time.frameCount % 30 == 0)
				Host.Tap("InfoWindow(Clone)/_buttonCancel");
			return until();
		}, what);
	}

	[Fact]
	public void HomeShowsTheServersBannersAndMissionsAndAFinishedMissionPaysItsReward()
	{
		OpenMap();
		Assert.NotEmpty(DataManager.gameinfo.banner);
		Assert.NotNull(Host.Find("Panel_Home(Clone)/_newsScrollView/elem00"));
		Assert.Equal("1", Label("mDialyMissionIcon/_labelLeftMission"));
		int presents = _game.ServerUser()["presents"].AsArray().Count;

		TapUntil("mDialyMissionIcon", () => Host.Find("tabNormalMission") != null, "the missions");
		TapUntil("tabNormalMission", () => Host.Find("_scrollViewMissionNormal/elem000/_spriteBg") != null, "the normal missions");
		Host.Tap("_scrollViewMissionNormal/elem000/_spriteBg");
		_game.Until(() => (Label("InfoWindow(Clone)/_txtMessage") ?? "").Contains("プレゼントボックス"), "the reward's notice");
		Assert.Equal(presents + 1, _game.ServerUser()["presents"].AsArray().Count);
		Assert.Equal(3, (int)_game.ServerUser()["missions"].AsArray().OfType<JsonObject>().First(m => (int)m["mission_id"] == 1)["status"]);
	}

	[Fact]
	public void ThePastShowsItsPlacesAndAPlacesQuests()
	{
		OpenMap();
		OpenTimeDrive();
		TapUntil("_eraScrollView/Grid/01", () => Host.Find("Panel_PastMap") != null, "the past");
		Settle();
		Assert.Equal("城下町", Label("mSelectPlaceScrollView/_uitable/elem00/_labelPlaceName"));

		TapUntil("null_main/btnRoot", () => Label("_uiTable/elem00/_labelQuestTitle") != null, "the place's quests");
		Assert.Equal("商店街の異変", Label("_uiTable/elem00/_labelQuestTitle"));
		Assert.Equal("5", Label("_uiTable/elem00/_labelAp"));
	}

	// A free quest is won again and again: won, it stays on its chapter, and its detail keeps its level and drops; the
	// win adds one of each drop its detail lists (a stamina drink and a search ticket), as the game reads them.
	[Fact]
	public void AWonFreeQuestKeepsItsLevelAndDrops()
	{
		OpenMap(user => user["quests"].AsArray().Add(new JsonObject { ["id"] = 40010002, ["type"] = 4, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 }));
		int[] drops = { 14, 18 };
		int[] before = drops.Select(id => DataManager.user.player.GetOwnItem(id)).ToArray();
		OpenTimeDrive();
		TapUntil("_eraScrollView/Grid/01", () => Host.Find("Panel_PastMap") != null, "the past");
		TapUntil("null_main/btnRoot", () => Label("_uiTable/elem01/_labelQuestTitle") == "城下町の見回り", "the place's quests");
		ChooseHelper("_uiTable/elem01");
		Decide();
		WinOnAuto(() => Scene == "Map" && Label("_uiTable/elem01/_labelQuestTitle") != null, "the place's quests again");
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 40010002)["win_cnt"]);
		Assert.Equal(before.Select(n => n + 1), drops.Select(id => DataManager.user.player.GetOwnItem(id)));
		TapUntil("_uiTable/elem01/info_btn", () => Host.Find("Panel_Quest_SelectInfo(Clone)/btnClose") != null, "the quest's detail");
		Assert.Equal(("1200", "スタミナドリンク\n探索チケット"), (Label("_labelRecommendScore"), Label("_labelDropItems")));
	}

	[Fact]
	public void AnUnknownPartnersDramaPlaysAndThePartnerJoins()
	{
		OpenMap();
		OpenSearch();
		// the partner not yet met, among those the list shows
		var search = UnityEngine.Object.FindObjectOfType<SeqSearch>();
		var partners = (List<DispSearchSelectPartner>)Field(Host.Find("_partnerScrollView").GetComponent<SearchSelectPartnerScrollView>(), "_diInfoList");
		int unknown = partners.FindIndex(p => p._type == DispSearchSelectPartner.Type.Unknown);
		Assert.Equal(11, partners[unknown]._cid);
		TapUntil("_partnerScrollView/elem" + unknown.ToString("00"), () => Field(search, "_selectedPartner") == partners[unknown], "the partner chosen");
		TapUntil("mPartnerDetail/btnDecide", () => Label("mPlaceDetail/_labelQuestName") == "公園の占い師", "the partner's place");

		TapUntil("_nullBtnGo", () => Scene == "Event", "the drama");
		List<string> lines = PlayDrama(() => Scene == "Map");
		Assert.Contains(lines, line => line.StartsWith("ナギサ: 公園に、よく当たる占い師がいるんだって。"));
		Until(() => _game.ServerUser()["charas"].AsArray().OfType<JsonObject>().Any(c => (int)c["id"] == 11), "the partner joined");
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 90110001)["win_cnt"]);
		Assert.NotNull(DataManager.user.player.GetCharaInfoByID(11));
	}

	[Fact]
	public void FortuneTellingTakesThreeTicketsAndGivesTheFortunesReward()
	{
		// the fortune teller met
		OpenMap(user =>
		{
			QuestOf(user, 90110001)["win_cnt"] = 1;
			user["charas"].AsArray().Add(new JsonObject
			{
				["idx"] = 11, ["id"] = 11, ["hp"] = 1000, ["atk"] = 100, ["lv"] = 1, ["ability_lv"] = new JsonArray(1),
				["mvpCount"] = 0, ["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100,
			});
		});
		OpenSearch();
		JsonObject before = _game.ServerUser();

		TapUntil("_colBtnFortuneTelling", () => Host.Find("null_btn_yes") != null, "the fortune teller's question");
		TapUntil("null_btn_yes", () => Host.Find("DramaWindow(Clone)") != null, "the fortune teller");
		List<string> lines = PlayDrama(() => Host.Find("DramaWindow(Clone)") == null);
		Assert.Contains(lines, line => line.StartsWith("ミコト: 今日の運勢は"));
		JsonObject after = _game.ServerUser();
		Assert.Equal((int)before["searchPt"] - 3, (int)after["searchPt"]);
		Assert.True(after["presents"].AsArray().Count > before["presents"].AsArray().Count || (int)after["stoneGiven"] > (int)before["stoneGiven"]
			|| new[] { "10", "14" }.Any(id => (int?)after["items"][id] > ((int?)before["items"][id] ?? 0)), "the fortune's reward is given");
		// fewer than three tickets left: the fortune teller takes no more
		Settle();
		Assert.False(Host.Find("_colBtnFortuneTelling").GetComponent<Collider>().enabled);
	}

	// Before the fortune teller is met, her house shows what opens it; its OK closes the notice and the city takes taps.
	[Fact]
	public void FortuneTellingBeforeItsHouseOpensShowsWhatOpensItUntilOK()
	{
		OpenMap();
		OpenSearch();
		const string notice = "ChainQuestConditionNormal(Clone)", condition = "null_cond1_0/ChainQuestConditionElem(Clone)/_labelCond";
		TapUntil("_colBtnFortuneTelling", () => Label(condition) != null, "the notice");
		Assert.Contains("「ミコト」", Label(condition));
		TapUntil(notice + "/null/Null_pattern_00/btnOK", () => Host.Find(notice) == null, "the notice closed");
		TapUntil("_colBtnFortuneTelling", () => Host.Find(notice) != null, "the notice again");
	}

	// The chain story's first chapter is a drama, which opens the second, a battle; the second's win is the story's
	// second clear, which pays the story's special reward for it (5 stones).
	[Fact]
	public void AChainStorysDramaChapterOpensItsBattleChapterWhoseWinPaysTheSpecialReward()
	{
		OpenMap();
		OpenTimeDrive();
		Host.Tap("btnChainStory");
		Host.Frames(100);
		TapUntil("_chainstoryScrollView/Grid/00", () => Host.Find("Panel_ChainStory(Clone)") != null, "the chain story");
		Settle();
		TapUntil("_chainQuestScrollView/_table/00", () => Host.Find("_buttonOK") != null, "the chapter's question");
		TapUntil("_buttonOK", () => Scene == "Event", "the chapter's drama");
		PlayDrama(() => Scene == "Map");
		Until(() => QuestOf(_game.ServerUser(), 20010002) != null, "the next chapter open");
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 20010001)["win_cnt"]);
		Until(() => Host.Find("Panel_ChainStory(Clone)") != null, "the chain story again");

		int stones = (int)_game.ServerUser()["stoneGiven"];
		ChooseHelper("_chainQuestScrollView/_table/01");
		Decide();
		WinOnAuto(() => Scene == "Map" && Host.Find("Panel_ChainStory(Clone)") != null, "the chain story after the battle");
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 20010002)["win_cnt"]);
		Assert.Equal(stones + 5, (int)_game.ServerUser()["stoneGiven"]);
		Settle();
	}

	// A daily battle's difficulty (初級: 5 AP, won 3 times a day at most) costs its own AP; its win pays the money its
	// result shows and, the first time, the first clear's reward shown after it; won as often as it may be today, it is
	// not entered (nor paid for).
	[Fact]
	public void ADailyBattlesDifficultyCostsAndPaysItsOwnUntilItsDailyLimit()
	{
		OpenMap();
		int money = DataManager.user.player.money;
		OpenEvent("03", "Panel_DailyBattle(Clone)");
		ChooseHelper("_difficultScrollView/elem00/_btnColSelect");
		Decide();
		LetTheClockCatchUp();
		Assert.Equal(DataManager.user.player.staminaMax - 5, DataManager.user.player.staminaNow);
		string pay = null, reward = null;
		WinOnAuto(() => (pay = Kept("_userGoldNum", pay)) != null && (reward = Kept("Panel_GetItem/_labelItemNum", reward)) != null
			&& Scene == "Map", "the first clear's reward");
		Assert.Equal(money + Shown(pay) + Shown(reward), DataManager.user.player.money);
		Assert.True(Shown(pay) > 0 && Shown(reward) > 0, "the win and the first clear pay");

		for (int won = 1; won < 3; won++)
		{
			Settle();
			ChooseHelper("_difficultScrollView/elem00/_btnColSelect");
			Decide();
			WinOnAuto(() => Scene == "Map" && Host.Find("Panel_DailyBattle(Clone)") != null, "the daily battle again");
		}
		Settle();
		int refill = DataManager.user.player.stmRefillTime;
		ChooseHelper("_difficultScrollView/elem00/_btnColSelect");
		TapUntil("mPanelPartySelect/btnDecide", () => (Label("SystemWindow/_message") ?? "").Contains("現在行われておりません"), "the entry refused");
		TapUntil("SystemWindow/_btnOK", () => Host.Find("Panel_TimeDrive(Clone)") != null, "time drive");
		// logged in again, the game holds the user's AP as the server keeps it
		StartUpTests.BackToTitle(_game);
		StartUpTests.LogIn(_game);
		Assert.Equal(refill, DataManager.user.player.stmRefillTime);
	}

	// The label's text once it shows one, else the text kept from before.
	static string Kept(string path, string kept)
	{
		string text = Label(path);
		return string.IsNullOrEmpty(text) ? kept : text;
	}

	// A sum of money as a label shows it ("＋1,500", "×500").
	static int Shown(string label)
	{
		return int.Parse(System.Text.RegularExpressions.Regex.Replace(label, "[^0-9]", ""));
	}

	// Two keys open the locked raid for two hours, and the raid list read again keeps it open.
	[Fact]
	public void ARaidOpenedWithTwoKeysStaysOpenForTwoHours()
	{
		OpenMap(user => user["items"]["200001"] = 2);
		TapUntil("_raidBookIcon/_btn", () => Host.Find("Panel_RaidBook(Clone)") != null, "the raid book");
		Settle();
		Host.Tap("btnAll");
		Host.Frames(60);
		TapUntil("PageAll/_grid/02", () => Host.Find("Panel_Raid(Clone)") != null, "the locked raid");
		Settle();
		TapUntil("Btn_Lock", () => Host.Find("Button_OK") != null, "the key's question");
		Host.Tap("Button_Plus");
		Host.Frames(5);
		Host.Tap("Button_OK");
		Until(() => Label("Panel_Raid(Clone)/_labelHoldingTime") == "あと2時間", "the raid open for two hours");
		TapUntil("_goBackRoot", () => Host.Find("Panel_Raid(Clone)") == null, "the raid book");
		TapUntil("PageAll/_grid/02", () => Host.Find("Panel_Raid(Clone)") != null, "the raid again");
		Settle();
		Assert.Equal("あと2時間", Label("Panel_Raid(Clone)/_labelHoldingTime"));
	}

	// The skip (of a difficulty won before at B) keeps the rank it was won at, with no reward of the raid's first clear
	// at S, spends a ticket and pays the money its result shows; its fragment, the tenth, makes the hero's card; the
	// next difficulty's battle is entered for its own AP.
	[Fact]
	public void AWonRaidDifficultyIsSkippedAndARaidsBattleIsEntered()
	{
		// AP for the skip (10) and the next difficulty's battle (20)
		OpenMap(user =>
		{
			user["raidWins"] = new JsonObject { ["1/0"] = 1, ["raid:1/0"] = (int)QuestCurrent.Rank.B };
			user["clientFlag"] = (long)user["clientFlag"] | (long)USER_FLAGS.READ_RAID_SKIP_GUIDE;
			user["staminaMax"] = 30;
			user["fragments"] = new JsonArray(new JsonObject { ["item_id"] = 300001, ["cnt"] = 9, ["total_cnt"] = 9, ["swap_cnt_idx"] = 0 });
		});
		OpenEvent("01", "Panel_Raid(Clone)");
		ChooseHelper("_difficultScrollView/elem00/_btnColSelect");
		TapUntil("mPanelPartySelect/_btnSkip/btnSkip", () => Host.Find("Panel_Quest_SkipInfo(Clone)/btnOK") != null, "the skip's question");
		Assert.Equal("2", Label("Panel_Quest_SkipInfo(Clone)/_NextTicket"));
		int money = DataManager.user.player.money;
		TapUntil("Panel_Quest_SkipInfo(Clone)/btnOK", () => Scene == "BattleResult", "the skip's result");
		Assert.Equal(QuestCurrent.Rank.B, DataManager.battle.earning.resultRank);
		Assert.Null(DataManager.battle.earning.quest_reward);
		ItemDetail made = DataManager.battle.earning.fragment_items.Single();
		RaidUserFragmentInfo own = DataManager.user.player.GetUserFragment(300001);
		Assert.Equal((TreasureKind.card, 2002, 0, 10, 1), (made.type, made.id, own.cnt, own.total_cnt, own.swap_cnt_idx));
		string pay = null;
		Until(() => (pay = Kept("_userGoldNum", pay)) != null, "the skip's pay");
		Until(() => Scene == "Map" && Host.Find("Panel_Raid(Clone)") != null, "the raid again");
		Assert.Equal(money + Shown(pay), DataManager.user.player.money);
		Assert.Equal(2, DataManager.user.player.skipPt);

		Settle();
		ChooseHelper("_difficultScrollView/elem01/_btnColSelect");
		int ap = DataManager.user.player.staminaNow;
		Decide();
		LetTheClockCatchUp();
		Assert.Equal((BattleMode.Raid, 1, ap - 20), (DataManager.battle.getBattleMode(), DataManager.raid._lastPlayedRaidDifficulty, DataManager.user.player.staminaNow));
	}

	[Fact]
	public void TheMainStorysDramaPlaysAndTheStorysClearEffectFollows()
	{
		OpenMap(user =>
		{
			JsonObject battle = QuestOf(user, 10020001);
			battle["win_cnt"] = 1;
			battle["result_rank"] = 3;
			user["finished"].AsArray().Add(new JsonObject { ["quest_id"] = 10020001, ["quest_type"] = 2 });
			user["quests"].AsArray().Add(new JsonObject { ["id"] = 10020002, ["type"] = 2, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
		});
		OpenSearch();
		TapUntil("_mainQuestElem/_cmnBtn", () => Label("mPlaceDetail/_labelQuestName") == "商店街の夜明け", "the main story's place");
		TapUntil("_nullBtnGo", () => Scene == "Event", "the drama");
		Until(() => Label("_txtDramaTitle") == "商店街の夜明け", "the drama's title");
		PlayDrama(() => Scene == "EffectMainQuestClear");
		Until(() => Label("_storyProgressNow") == "6", "the story's progress");
		Assert.Equal("商店街の夜明け", Label("null_elem03/Mode1/_title"));
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 10020002)["win_cnt"]);
		TapUntil("btnScreen", () => Scene == "Map", "the map");
	}

	// The hero quest is open for the user's first hero (its card the new user's), as the server opened it, new until played
	// (its question's marks: one for its one chapter, not yet lit).
	[Fact]
	public void AHeroQuestFromTimeDrivePlaysItsDramaAndBattleAndTheHeroQuestsClearEffectFollows()
	{
		Func<bool> newMark = () => ((UISprite)Field(Host.Find("_bondQuestScrollView/_uiGrid/00").GetComponent<TDBondQuestElem>(), "_spriteNew")).enabled;
		OpenMap();
		Assert.NotNull(QuestOf(_game.ServerUser(), 31001001));
		OpenTimeDrive();
		Host.Tap("btnBondQuest");
		Host.Frames(100);
		Assert.True(newMark());
		TapUntil("_uiGrid/00", () => Host.Find("TDBondQuestConfirm(Clone)") != null, "the hero quest's question");
		Assert.Equal(new[] { true, false, false, false }, ((UISprite[])Field(Host.Find("TDBondQuestConfirm(Clone)").GetComponent<TDBondQuestConfirm>(), "_spriteProgressOffArr")).Select(mark => mark.enabled));
		TapUntil("TDBondQuestConfirm(Clone)/btnYes", () => Host.Find("HelperInfoElem(Clone)/_goBtnSelectHelper") != null, "the helpers");
		TapUntil("HelperInfoElem(Clone)/_goBtnSelectHelper", () => PartyStep() == "SelectParty", "the party select");
		TapUntil("mPanelPartySelect/btnDecide", () => Scene == "Event", "the drama");
		PlayDrama(() => Scene == "Battle");
		WinOnAuto(() => Scene == "Event", "the ending's drama");
		Assert.Contains("見習い剣士: 守れた……。もう見習いとは呼ばせない。", PlayDrama(() => Scene == "EffectHeroQuestClear"));
		Until(() => Label("rev_name/LabelName") == "見習い剣士" && Label("null_elem00/Mode1/_title") == "見習いの誓い", "the hero's clear effect");
		TapUntil("btnScreen", () => Scene == "Map", "the map");
		Assert.Equal(1, (int)QuestOf(_game.ServerUser(), 31001001)["win_cnt"]);
		Until(() => Label("Panel_TimeDrive(Clone)/_seqsubBondQuest/_bondQuestScrollView/_uiGrid/00/_labelName") == "見習い剣士", "the hero quests again");
		// played to its last chapter, the quest is cleared and no longer new
		Assert.True(DataManager.quest.getDigestProgress(31001001).IsComplete());
		Assert.False(newMark());
	}

	// With the time-travelling hero's quest open too, the hero page shows a row for each hero quest.
	[Fact]
	public void TimeDrivesHeroPageShowsARowForEachHeroQuest()
	{
		OpenMap(user =>
		{
			if (QuestOf(user, 33001001) == null)
				user["quests"].AsArray().Add(new JsonObject { ["id"] = 33001001, ["type"] = 0, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
		});
		OpenTimeDrive();
		Host.Tap("btnBondQuest");
		Until(() => Label("_bondQuestScrollView/_uiGrid/00/_labelName") != null, "the hero page");
		Assert.Equal("2", Label("_questCnt4BondQuest/_labelNum"));
		Assert.Equal(new[] { "時渡りの英雄", "見習い剣士" }, new[] { "00", "01" }.Select(row => Label("_bondQuestScrollView/_uiGrid/" + row + "/_labelName")).OrderBy(name => name, StringComparer.Ordinal));
	}

	[Fact]
	public void TheMainMenuOpensAndItsItemGoesToItsScene()
	{
		OpenMap();
		TapUntil("PanelMenuBtn/Menu_Tab", () => MapCommonInterface._mainMenu.IsEndOpen(), "the menu open");
		Host.Tap("menuItem/menuItem_04");
		Until(() => Scene == "Lottery", "the lottery");
	}

}
