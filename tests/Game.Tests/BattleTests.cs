using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static GameFixture;

// The quest and battle job (issue 10): a quest entered as the party select sends it, fought through BattleManager
// to its result, the result scene showing what the server paid (the heroes' exp, the user's), and back to the map.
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

	// The user past the tutorial with the quest open (as the tutorial's wins leave it), logged in again, on the map.
	void OpenMap(System.Action<JsonObject> edit = null)
	{
		_game.LogInPastTheTutorial(user =>
		{
			if (QuestOf(user) == null)
				user["quests"].AsArray().Add(new JsonObject { ["id"] = Quest, ["type"] = 2, ["win_cnt"] = 0, ["stepNow"] = 0, ["result_rank"] = -1 });
			edit?.Invoke(user);
		});
		_game.Until(() => Scene == "Map", "the map");
	}

	[Fact]
	public void AWonBattleSendsItsResultAndTheResultShowsThePayOut()
	{
		OpenMap();
		JsonObject before = _game.ServerUser();

		DP_RESULT? entry = null;
		DataManager.accessor.EntryQuest((result, message) => entry = result, Quest);
		_game.Until(() => entry != null, "the quest's entry");
		Assert.Equal(DP_RESULT.OK, entry);
		SequenceManager.ChangeSequence("Battle");
		_game.Until(() => Scene == "Battle" && BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the battle", 10000);
		PlayerManager.Instance.SetAutoPlay(true);
		// The heroes' exp first (a level-up's window closed with a touch), then the user's.
		_game.Until(() => Scene == "BattleResult" && Host.Find("CardExp_0") != null, "the heroes' exp", 30000);
		// A level-up's window (a hero's, or the user's rank, with its first-time guide) is closed with a touch.
		Func<Func<bool>, Func<bool>> closingLevelUps = done => () =>
		{
			if (UnityEngine.Time.frameCount % 30 == 0 && !Host.Tap("Panel_FirstDescTexture(Clone)/_evTrigger"))
				FingerGestures.SimulateTap(UnityEngine.Vector2.zero);
			return done();
		};
		_game.Until(closingLevelUps(() => Host.Find("_userExpNum") != null && Host.Find("_userExpNum").GetComponent<UILabel>().text.Length > 0), "the win's result", 30000);
		Assert.Equal("＋50", Host.Find("_userExpNum").GetComponent<UILabel>().text);
		_game.Until(closingLevelUps(() => Scene == "Map"), "the map again", 10000);

		JsonObject after = _game.ServerUser();
		Assert.Equal((int)QuestOf(before)["win_cnt"] + 1, (int)QuestOf(after)["win_cnt"]);
		foreach (JsonNode member in after["deck"]["deck" + (int)after["playParty"]]["party"].AsArray().Where(m => (long)m["hero"] > 0))
		{
			JsonObject card = Card(after, (long)member["hero"]);
			Assert.True((int)card["exp"] > (int)Card(before, (long)member["hero"])["exp"], "the hero's exp is paid");
			Assert.Equal(((int)card["lv"], (int)card["exp"]), (DataManager.user.player.GetCardInfoByIndex((long)member["hero"]).lv, DataManager.user.player.GetCardInfoByIndex((long)member["hero"]).exp));
		}
		Assert.NotEqual(((int)before["lv"], (int)before["exp"]), ((int)after["lv"], (int)after["exp"]));
		Assert.Equal(((int)after["lv"], (int)after["exp"]), (DataManager.user.player.lv, DataManager.user.player.exp));
		Assert.True((int)after["items"]["14"] > (int)before["items"]["14"], "the treasure's drop (a stamina drink) is paid");
	}

	// A lost battle (its heroes too weak to stand) shows the lose panel; declining to continue and giving up reports
	// the loss: nothing is paid, and seven tenths of the AP come back.
	[Fact]
	public void ALostBattleIsGivenUpFromTheLosePanelAndGivesBackAP()
	{
		OpenMap(user =>
		{
			foreach (JsonObject card in user["cards"].AsArray().OfType<JsonObject>())
			{
				card["hp"] = 1;
				card["atk"] = 1;
			}
		});
		DP_RESULT? entry = null;
		DataManager.accessor.EntryQuest((result, message) => entry = result, Quest);
		_game.Until(() => entry != null, "the quest's entry");
		JsonObject entered = _game.ServerUser();
		SequenceManager.ChangeSequence("Battle");
		_game.Until(() => Host.Find("_nullContinuePanel/btnCancel") != null, "the lose panel", 30000);
		Host.Tap("_nullContinuePanel/btnCancel");
		_game.Until(() => Host.Find("InfoWindow(Clone)/_buttonOK") != null, "the give-up question");
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		_game.Until(() =>
		{
			Host.Tap("InfoWindow(Clone)/_buttonOK");
			return Scene == "Map";
		}, "the map again", 10000);

		JsonObject after = _game.ServerUser();
		Assert.Equal((int)QuestOf(entered)["win_cnt"], (int)QuestOf(after)["win_cnt"]);
		Assert.Equal((int)entered["exp"], (int)after["exp"]);
		int recover = DataManager.config.stamina_recover;
		Assert.Equal((int)entered["stmRefillTime"] - 5 * 7 / 10 * recover, (int)after["stmRefillTime"]);
	}

	// With the touch stop option on (its default), a finger on the battlefield pauses the battle and lifting it
	// lets the battle go on.
	[Fact]
	public void ATouchOnTheFieldPausesTheBattleUntilTheFingerLifts()
	{
		OpenMap();
		DP_RESULT? entry = null;
		DataManager.accessor.EntryQuest((result, message) => entry = result, Quest);
		_game.Until(() => entry != null, "the quest's entry");
		SequenceManager.ChangeSequence("Battle");
		_game.Until(() => Scene == "Battle" && BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the battle", 10000);
		_game.Until(() => !EnemyManager.Instance.IsWaveInterval(), "the first wave");
		Host.Frames(2); // the field takes touches from the frame after the battle begins

		var point = new UnityEngine.Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 3f);
		FingerGestures.SimulateDown(point);
		Assert.True(PauseManager.IsPause);
		FingerGestures.SimulateUp(point);
		Assert.False(PauseManager.IsPause);
	}

	// Too little AP for a quest: the check before the battle offers the recovery list; a stamina drink used there
	// fills the AP on the server, and the quest may be played.
	[Fact]
	public void TooLittleAPIsRecoveredWithADrinkBeforeTheQuest()
	{
		OpenMap(user =>
		{
			user["staminaMax"] = 20;
			user["stmRefillTime"] = (int)(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 18 * 480);
			user["items"]["14"] = 2;
		});
		Assert.Equal(2, DataManager.user.player.staminaNow);
		var check = Host.Find("Map").AddComponent<SeqSubMapQuestValidation>();
		check.ProcEnter(5, null, null);
		_game.Until(() =>
		{
			check.UpdateOutside();
			if (UnityEngine.Time.frameCount % 20 == 0)
			{
				Host.Tap("btnUse#2");
				Host.Tap("InfoWindow(Clone)/_buttonOK");
			}
			return check.IsEnd();
		}, "the quest allowed", 3000);

		Assert.Equal(1, (int)_game.ServerUser()["items"]["14"]);
		Assert.Equal(DataManager.user.player.staminaMax, DataManager.user.player.staminaNow);
	}
}
