using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;
using Xunit;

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

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	static JsonObject QuestOf(JsonObject user)
	{
		return user["quests"].AsArray().OfType<JsonObject>().FirstOrDefault(q => (int)q["id"] == Quest);
	}

	static JsonObject Card(JsonObject user, long idx)
	{
		return user["cards"].AsArray().OfType<JsonObject>().First(c => (long)c["idx"] == idx);
	}

	// The user past the tutorial with the quest open (as the tutorial's wins leave it), logged in again, on the map.
	void OpenMap()
	{
		StartUpTests.LogIn(_game);
		StartUpTests.BackToTitle(_game);
		_game.EditServerUser(user =>
		{
			user["tutorial"] = 1024;
			if (QuestOf(user) == null)
				user["quests"].AsArray().Add(new JsonObject { ["id"] = Quest, ["type"] = 2, ["win_cnt"] = 0, ["stepNow"] = 0, ["result_rank"] = -1 });
		});
		StartUpTests.LogIn(_game);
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
		_game.Until(() =>
		{
			if (LevelUpWindow.IsShow() && UnityEngine.Time.frameCount % 30 == 0)
				FingerGestures.SimulateTap(UnityEngine.Vector2.zero);
			return Host.Find("_userExpNum") != null && Host.Find("_userExpNum").GetComponent<UILabel>().text.Length > 0;
		}, "the win's result", 30000);
		Assert.Equal("＋50", Host.Find("_userExpNum").GetComponent<UILabel>().text);
		_game.Until(() => Scene == "Map", "the map again", 10000);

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
}
