using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The quest and battle job, driven from the screens as the quest script goes: the map's past era, the
// place of the main story's quest, the quest, a helper and the party, the battle to its result, and back to the map.
[Collection("game")]
public class BattleTests
{
	const int Quest = 10020001;

	readonly GameFixture _game;

	public BattleTests(GameFixture game)
	{
		_game = game;
	}

	static JsonObject QuestOf(JsonObject user)
	{
		return user["quests"].AsArray().OfType<JsonObject>().FirstOrDefault(q => (int)q["id"] == Quest);
	}

	static JsonObject Card(JsonObject user, long idx)
	{
		return user["cards"].AsArray().OfType<JsonObject>().First(c => (long)c["idx"] == idx);
	}

	static int Item(JsonObject user, int id)
	{
		return user["items"][id.ToString()] is JsonNode count ? (int)count : 0;
	}

	// The user past the tutorial (its first chapter's quests cleared, the past town open, the partners the home shows)
	// with the quest, the main story's next, not yet won; logged in again, on the map's home.
	void OpenMap(Action<JsonObject> edit = null)
	{
		_game.LogInPastTheTutorial(user =>
		{
			var quests = new JsonArray();
			var finished = new JsonArray();
			foreach (int id in new[] { 10010001, 10010002, 10010003, 10010801 })
			{
				quests.Add(new JsonObject { ["id"] = id, ["type"] = 2, ["win_cnt"] = 1, ["stepNow"] = 1, ["result_rank"] = 3 });
				finished.Add(new JsonObject { ["quest_id"] = id, ["quest_type"] = 2 });
			}
			quests.Add(new JsonObject { ["id"] = Quest, ["type"] = 2, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
			user["quests"] = quests;
			user["finished"] = finished;
			user["places"] = new JsonArray(new JsonObject { ["area_id"] = 1, ["place_id"] = new JsonArray(1, 4) },
				new JsonObject { ["area_id"] = 11, ["place_id"] = new JsonArray(1) });
			JsonArray charas = user["charas"].AsArray();
			foreach (int id in new[] { 2, 3 }.Where(id => !charas.OfType<JsonObject>().Any(c => (int)c["id"] == id)))
			{
				charas.Add(new JsonObject { ["idx"] = id, ["id"] = id, ["hp"] = 1000, ["atk"] = 100, ["lv"] = 1, ["ability_lv"] = new JsonArray(1),
					["mvpCount"] = 0, ["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100 });
			}
			edit?.Invoke(user);
		});
		// the tutorial's dramas are over for a user past it (the login cut it short)
		DataManager.drama = null;
		TapUntil(null, () => Scene == "Map" && Host.Find("Panel_Home(Clone)") != null, "the map's home");
	}

	// Taps the object now and then until the game answers (with no object, waits), closing what comes over the map
	// (first-time guides, notices with OK alone, the login bonus, the great battle's dice) as a user does.
	void TapUntil(string path, Func<bool> answered, string what)
	{
		_game.Until(() =>
		{
			if (answered())
				return true;
			if (Time.frameCount % 20 == 0 && (Host.Find("InfoWindow(Clone)/_buttonCancel") != null || !Host.Tap("InfoWindow(Clone)/_buttonOK")))
			{
				foreach (string notice in new[] { "Panel_FirstDescTexture(Clone)/_evTrigger", "Panel_Map_LoginBonus(Clone)/btnOK", "HomeGreatBattleDialog(Clone)/btnOK", "btnScreen", "Fade_BG" })
					Host.Tap(notice);
			}
			if (path != null && Time.frameCount % 30 == 0)
				Host.Tap(path);
			return false;
		}, what, 30000);
	}

	// From the map to the quest, as the quest script goes: TIME DRIVE, the past era, the place of the main story's
	// quest, its row.
	void TapTheQuest(Func<bool> answered, string what)
	{
		TapUntil("btnTimeDrive", () => Host.Find("_eraScrollView/Grid/01") != null, "time drive");
		TapUntil("_eraScrollView/Grid/01", () => Host.Find("null_main/btnRoot") != null, "the past");
		TapUntil("null_main/btnRoot", () => Label("_uiTable/elem00/_labelQuestTitle") == "商店街の異変", "the place's quests");
		TapUntil("_uiTable/elem00", answered, what);
	}

	// The quest with the first helper (a hero with a musou) and the party shown: its battle begun.
	void EnterTheBattle(string helperHero = null)
	{
		TapTheQuest(() => Host.Find("HelperInfoElem(Clone)/_goBtnSelectHelper") != null, "the helpers");
		int row = 1;
		if (helperHero != null)
			_game.Until(() => (row = Enumerable.Range(1, 9).FirstOrDefault(i => Label("HelperInfoElem(Clone)/_infoStatusRoot/_labelReveName#" + i) == helperHero)) > 0, helperHero + " among the helpers");
		TapUntil("HelperInfoElem(Clone)/_goBtnSelectHelper#" + row, () => Label("mPanelPartySelect/_labelTitle") == "商店街の異変", "the party select");
		TapUntil("mPanelPartySelect/btnDecide", () => Scene == "Battle", "the battle");
		_game.Until(() => BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle
			&& !EnemyManager.Instance.IsWaveInterval(), "the first wave", 10000);
	}

	// A win on auto play: the helper asks to be a friend (no); the heroes' exp, then the user's exp, money, bonuses
	// (a level-up's window, a hero's or the user's rank with its first-time guide, closed with a touch).
	[Fact]
	public void AWonBattleSendsItsResultAndTheResultShowsThePayOut()
	{
		OpenMap();
		JsonObject before = _game.ServerUser();
		EnterTheBattle();
		PlayerManager.Instance.SetAutoPlay(true);
		// The helper flicked in: a rescue, which fails the condition of none.
		Host.Drag("_nullHelper/PanelSummonChara", 0, 200);
		_game.Until(() => RecordManager.Instance.GetSummonNum() > 0, "the helper's rescue");
		_game.Until(() =>
		{
			Host.Tap("InfoWindow(Clone)/_buttonCancel");
			return Scene == "BattleResult" && Host.Find("CardExp_0") != null;
		}, "the heroes' exp", 30000);
		// The first hero's exp gained, its digits read left to right on the sprites shown.
		UISprite[] digits = Host.Find("CardExp_0").GetComponent<PanelResultExp>()._numSpr;
		Assert.Equal(DataManager.battle.earning.chara_exp[0].ToString(), string.Concat(digits.Where(s => s.gameObject.activeSelf).Select(s => s.spriteName.Last())));
		Func<Func<bool>, Func<bool>> closingLevelUps = done => () =>
		{
			if (Time.frameCount % 30 == 0 && !Host.Tap("Panel_FirstDescTexture(Clone)/_evTrigger"))
				FingerGestures.SimulateTap(Vector2.zero);
			return done();
		};
		_game.Until(closingLevelUps(() => Label("_userExpNum") is string exp && exp.Length > 0), "the win's result", 30000);
		Assert.Equal("＋50", Label("_userExpNum"));
		// The rank is the number of bonus conditions the battle met (the rescue failed the one without); its energy
		// times the rank's rate becomes gacha points.
		daBattleEarning earning = DataManager.battle.earning;
		bool[] met = { earning.bonus.rb0, earning.bonus.rb1, earning.bonus.rb2 };
		Assert.False(earning.bonus.rb1);
		Assert.Equal(met.Count(m => m), (int)earning.resultRank);
		Assert.Equal("btl_res_resuit_chainrank_0" + (3 - (int)earning.resultRank), Host.Find("BonusRank0").GetComponent<UISprite>().spriteName);
		_game.Until(closingLevelUps(() => Scene == "Map"), "the map again", 10000);

		JsonObject after = _game.ServerUser();
		Assert.Equal(1, (int)QuestOf(after)["win_cnt"]);
		Assert.Equal((int)earning.resultRank, (int)QuestOf(after)["result_rank"]);
		float rate = new[] { 1.0f, 1.3f, 1.6f, 2.0f }[(int)earning.resultRank];
		Assert.Equal(Item(before, (int)ItemCode.GACHA_COIN) + (int)(earning.battlePoint * rate), Item(after, (int)ItemCode.GACHA_COIN));
		foreach (JsonNode member in after["deck"]["deck" + (int)after["playParty"]]["party"].AsArray().Where(m => (long)m["hero"] > 0))
		{
			JsonObject card = Card(after, (long)member["hero"]);
			Assert.True((int)card["exp"] > (int)Card(before, (long)member["hero"])["exp"], "the hero's exp is paid");
			Assert.Equal(((int)card["lv"], (int)card["exp"]), (DataManager.user.player.GetCardInfoByIndex((long)member["hero"]).lv, DataManager.user.player.GetCardInfoByIndex((long)member["hero"]).exp));
		}
		Assert.NotEqual(((int)before["lv"], (int)before["exp"]), ((int)after["lv"], (int)after["exp"]));
		Assert.Equal(((int)after["lv"], (int)after["exp"]), (DataManager.user.player.lv, DataManager.user.player.exp));
		Assert.True(Item(after, (int)ItemCode.STAMINA_DRINK) > Item(before, (int)ItemCode.STAMINA_DRINK), "the treasure's drop (a stamina drink) is paid");
	}

	// A lost battle (its heroes too weak to stand, on manual play; all fallen, it is lost whatever the helper called
	// in does, as the helper does not count): the lose panel's continue takes the ten stones it
	// shows and the battle goes on; given up from the pause menu, the loss is reported: nothing is paid, and seven
	// tenths of the AP come back, kept past the maximum (the 5 AP paid from the 4 held past it and 1 of it, the 3 back
	// fill it and keep 2 past it).
	[Fact]
	public void ALostBattleIsContinuedForTenStonesThenGivenUpAndGivesBackAP()
	{
		JsonNode charas = null;
		OpenMap(user =>
		{
			// no partner fits its hero, so the heroes' HP and attack (their weapons' too) fall to one
			charas = user["charas"].DeepClone();
			foreach (JsonObject chara in user["charas"].AsArray().OfType<JsonObject>())
				foreach (string job in new[] { "attacker_param", "rider_param", "shooter_param" })
					chara[job] = 0;
			user["stoneGiven"] = 25;
			user["stonePay"] = 0;
			user["stmRefillTime"] = 0;
			user["overflow_stamina"] = 4;
		});
		EnterTheBattle();
		PlayerManager.Instance.SetAutoPlay(false);
		JsonObject entered = _game.ServerUser();
		_game.Until(() => Host.Tap("_nullContinuePanel/btnOK"), "the lose panel", 30000);
		_game.Until(() => Host.Find("_nullContinuePanel/btnOK") == null && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the battle again");
		_game.Until(() => Host.Tap("_pauseButton") && Host.Find("PauseInfo(Clone)/btnRetire") != null, "the pause menu");
		Host.Tap("PauseInfo(Clone)/btnRetire");
		_game.Until(() =>
		{
			Host.Tap("InfoWindow(Clone)/_buttonOK");
			return Scene == "Map";
		}, "the map again", 10000);

		JsonObject after = _game.ServerUser();
		Assert.Equal(15, (int)after["stoneGiven"]);
		Assert.Equal(0, (int)QuestOf(after)["win_cnt"]);
		Assert.Equal((int)entered["exp"], (int)after["exp"]);
		LetTheClockCatchUp();
		Assert.Equal(DataManager.user.player.staminaMax + 2, DataManager.user.player.staminaNow);
		// the heroes as strong as before and no AP past the maximum, for the tests after
		_game.EditServerUser(user => { user["charas"] = charas.DeepClone(); user["overflow_stamina"] = 0; });
	}

	// With the touch stop option on (its default), a finger on the battlefield pauses the battle and lifting it
	// lets the battle go on.
	[Fact]
	public void ATouchOnTheFieldPausesTheBattleUntilTheFingerLifts()
	{
		OpenMap();
		EnterTheBattle();
		Host.Frames(2); // the field takes touches from the frame after the battle begins

		var point = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 3f);
		FingerGestures.SimulateDown(point);
		Assert.True(PauseManager.IsPause);
		FingerGestures.SimulateUp(point);
		Assert.False(PauseManager.IsPause);
	}

	// The team special: the helper's hero has a musou (its card's skills from the hero's data), so the gauge is
	// enabled; flicked up, its strike hits every enemy on the field.
	[Fact]
	public void TheHelpersMusouIsFlickedFromItsGaugeAndStrikesTheEnemies()
	{
		OpenMap();
		// no helper used in the last twelve hours (the device's record of their use gone), so every helper is offered
		System.IO.File.Delete(FileLoader.GetDocumentsPath() + "/helper.data3");
		DataManager.battle.ClearProgress();
		EnterTheBattle("時渡りの英雄");
		Assert.True(MusouManager.Instance.IsEnableMusou());
		_game.Until(() => CharacterManager.Instance.GetEnemies().Any(e => e.IsTargetable()), "an enemy on the field");
		CharaBehavior[] targets = CharacterManager.Instance.GetEnemies().Where(e => e.IsTargetable()).ToArray();
		Host.Drag("_musouGauge/_buttonFull", 0, 200);
		// The battle waits while the cut-in plays; then the strike (four times the helper's attack) fells them.
		_game.Until(() => !InterfaceManager.Instance.GetMusouCutIn().IsCutInEnd(), "the musou's cut-in");
		_game.Until(() => InterfaceManager.Instance.GetMusouCutIn().IsCutInEnd(), "the musou's strike");
		Assert.True(MusouManager.Instance.IsFinished);
		Assert.All(targets, enemy => Assert.False(enemy.IsAlive()));
	}

	// Too little AP for the quest: its check offers the recovery list; a stamina drink used there fills the AP on the
	// server, and the helpers are offered (then left, back to the quest list).
	[Fact]
	public void TooLittleAPIsRecoveredWithADrinkBeforeTheQuest()
	{
		OpenMap(user =>
		{
			user["staminaMax"] = 20;
			user["stmRefillTime"] = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 18 * 480);
			user["items"]["14"] = 2;
		});
		Assert.Equal(2, DataManager.user.player.staminaNow);
		TapTheQuest(() => Host.Find("btnUse#2") != null, "the recovery list");
		TapUntil("btnUse#2", () => Host.Find("InfoWindow(Clone)/_buttonCancel") != null, "the drink's question");
		TapUntil("InfoWindow(Clone)/_buttonOK", () => Host.Find("HelperInfoElem(Clone)/_goBtnSelectHelper") != null, "the helpers");

		Assert.Equal(1, (int)_game.ServerUser()["items"]["14"]);
		LetTheClockCatchUp();
		Assert.Equal(DataManager.user.player.staminaMax, DataManager.user.player.staminaNow);
		TapUntil("Panel_HelperSelect/btnExit", () => Host.Find("_uiTable/elem00") != null, "the quest list");
	}

	// AP from the 10-AP drink past the maximum is kept and spent first: at 1 AP of 6, the 5-AP quest asks one vial
	// (11 of 6), and the quest entered leaves the full 6.
	[Fact]
	public void TenAPDrinksPastTheMaximumAreKeptAndSpentFirst()
	{
		int max = 0;
		OpenMap(user =>
		{
			max = (int)user["staminaMax"];
			user["staminaMax"] = 6;
			user["stmRefillTime"] = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5 * 480 - 60);
			user["items"]["17"] = 1;
		});
		TapTheQuest(() => Host.Find("item00/btnUse") != null, "the recovery list");
		TapUntil("item00/btnUse", () => Host.Find("InfoWindow(Clone)/_buttonCancel") != null, "the vial's question");
		TapUntil("InfoWindow(Clone)/_buttonOK", () => Host.Find("HelperInfoElem(Clone)/_goBtnSelectHelper") != null, "the helpers");
		LetTheClockCatchUp();
		Assert.Equal(11, DataManager.user.player.staminaNow);
		TapUntil("HelperInfoElem(Clone)/_goBtnSelectHelper", () => Label("mPanelPartySelect/_labelTitle") == "商店街の異変", "the party select");
		TapUntil("mPanelPartySelect/btnDecide", () => Scene == "Battle", "the battle");
		Assert.Equal(6, DataManager.user.player.staminaNow);
		_game.EditServerUser(user => user["staminaMax"] = max); // the maximum as before, for the tests after
	}

	// A card box over its quest threshold: tapping the quest warns with three choices (no, compose, shop), and no
	// leaves the map as it was, the quest not entered.
	[Fact]
	public void AFullCardBoxWarnsBeforeTheQuestAndNoStaysOnTheMap()
	{
		int cardMax = 0;
		OpenMap(user =>
		{
			cardMax = (int)user["cardMax"];
			user["cardMax"] = user["cards"].AsArray().Count;
		});
		TapTheQuest(() => Host.Find("MapQuestInvalidDialog(Clone)/PostWindow01/table/Null_Buttons/Button2") != null, "the warning");
		Assert.Equal(new[] { "いいえ", "合成へ", "ショップ" }, Enumerable.Range(0, 3).Select(i => Label("Null_Buttons/Button" + i + "/Label")));
		int stamina = DataManager.user.player.staminaNow;
		Host.Tap("Null_Buttons/Button0");
		Host.Frames(60);
		Assert.Null(Host.Find("MapQuestInvalidDialog(Clone)"));
		Assert.Equal(("Map", stamina), (Scene, DataManager.user.player.staminaNow));
		TapUntil("_uiTable/elem00", () => Host.Find("MapQuestInvalidDialog(Clone)") != null, "the warning again");
		Host.Tap("Null_Buttons/Button0");
		_game.EditServerUser(user => user["cardMax"] = cardMax); // the box as large as before, for the tests after
	}
}
