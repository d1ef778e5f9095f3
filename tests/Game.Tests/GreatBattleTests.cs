using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The great battle job: the briefing, the party check and level choice, the board from its master
// data (treasure, token, item and dice squares, the branch, the enemy's square), the battle given up, the party's edit
// from the board and its revival items, the rematch won, the HP square and the goal, retiring, and what lands in the
// user's state.
[Collection("game")]
public class GreatBattleTests
{
	readonly GameFixture _game;

	public GreatBattleTests(GameFixture game)
	{
		_game = game;
	}

	JsonObject Run { get { return _game.ServerUser()["greatBattle"]["run"].AsObject(); } }

	// The run's count of the event's item (1 the points, 2 the revival item).
	int Items(string id) { return _game.ServerUser()["greatBattle"]["items"][id]?.GetValue<int>() ?? 0; }

	// A revenant of the run (its HP and lives).
	JsonObject Card(long idx) { return _game.ServerUser()["greatBattle"]["cards"].AsArray().OfType<JsonObject>().First(c => c["idx"].GetValue<long>() == idx); }

	void Until(Func<bool> condition, string what)
	{
		_game.Until(() => { CloseGuide(); return condition(); }, what, 100000);
	}

	// A first-time guide or a notice over the screen (the map's login bonus, dice, tickets) is read and closed, as a
	// user does.
	static void CloseGuide()
	{
		if (Time.frameCount % 20 != 0)
			return;
		Host.Tap("Panel_FirstDescTexture(Clone)/_evTrigger");
		Host.Tap("Panel_Map_LoginBonus(Clone)/btnOK");
		Host.Tap("HomeGreatBattleDialog(Clone)/btnOK");
		// a notice (a window with OK alone)
		if (Host.Find("InfoWindow(Clone)/_buttonCancel") == null)
			Host.Tap("InfoWindow(Clone)/_buttonOK");
	}

	// Taps until the game answers (a screen takes taps once it waits for them).
	void TapUntil(string path, Func<bool> answered, string what)
	{
		Until(GameFixture.Tapping(path, answered), what);
	}

	// The user past the tutorial and new to the event, logged in again (the day's dice are given), on the map's
	// great battle screen.
	void OpenBriefing()
	{
		_game.LogInPastTheTutorial(user =>
		{
			user.Remove("greatBattle");
			// a revenant out of the party, standing when the party falls (with every revenant down the run ends)
			JsonObject card = user["cards"][0].DeepClone().AsObject();
			card["idx"] = (long)user["nextIdx"];
			user["nextIdx"] = (long)user["nextIdx"] + 1;
			user["cards"].AsArray().Add(card);
		});
		ToTheBriefing();
	}

	// From the map to its great battle screen (the briefing).
	void ToTheBriefing()
	{
		Until(() => Scene == "Map", "the map");
		// the tutorial's dramas are over for a user past it (the login cut it short)
		DataManager.drama = null;
		SeqMap._currentMapType = MapType.GreatBattle;
		SequenceManager.ChangeSequence("Map");
		Until(() => Host.Find("Panel_GbtElem(Clone)") != null && Host.Find("Panel_FirstDescTexture(Clone)") == null, "the briefing");
	}

	static bool DiceReady
	{
		get
		{
			var board = UnityEngine.Object.FindObjectOfType<SeqGreatBattle>();
			return SeqGreatBattle.IsTouchEnable(board) && Host.Find("_diceButton") != null && Host.Find("Panel_FirstDescTexture(Clone)") == null
				&& Host.Find("GreatBattle_GetItem(Clone)") == null;
		}
	}

	// One roll: the piece goes on to the next square (every square of the board stops it) and the server is told.
	int Roll()
	{
		Until(() => DiceReady, "the dice");
		int from = Run["squares_current"].GetValue<int>();
		Host.Tap("_diceButton");
		Until(() => Run["squares_current"].GetValue<int>() != from, "the next square");
		return Run["squares_current"].GetValue<int>();
	}

	[Fact]
	public void TheBoardIsPlayedFromTheBriefingThroughItsSquaresToTheResult()
	{
		OpenBriefing();
		int money = DataManager.user.player.money;
		TapUntil("Panel_GbtElem(Clone)", () => Host.Find("_btnStart") != null, "the party select");
		Host.Tap("_btnPartyCheck");
		Host.Frames(5);
		Host.Tap("_btnOK");
		Host.Frames(5);
		Host.Tap("_btnStart");
		Until(() => Host.Find("_btnYes") != null, "the battle level");
		Host.Tap("_btnYes");
		Until(() => Scene == "GreatBattle" && DiceReady, "the board");
		Assert.Equal(1, Run["squares_current"].GetValue<int>());

		// A treasure of revival items, a treasure (money), a token event (points and a token reward), an item event, a
		// dice square.
		Assert.Equal(2, Roll());
		Until(() => Items("2") == 3, "the revival items");
		Assert.Equal(3, Roll());
		Until(() => DataManager.user.player.money == money + 500, "the treasure's money");
		Assert.Equal(4, Roll());
		Until(() => Host.Find("GreatBattle_GetItem(Clone)") != null, "the token reward");
		Host.Tap("GreatBattle_GetItem(Clone)");
		Until(() => DataManager.user.player.money == money + 1500, "the token reward's money");
		Assert.Equal(25, Items("1"));
		Assert.Equal(5, Roll());
		Assert.Equal(9001, Run["ability_id_list"][0].GetValue<int>());
		int dice = _game.ServerUser()["greatBattle"]["dice"]["1"].GetValue<int>();
		Assert.Equal(6, Roll());
		Assert.Equal(dice - 1 + 2, _game.ServerUser()["greatBattle"]["dice"]["1"].GetValue<int>());
		Assert.Equal(7, Roll());

		// The branch waits for a square to be touched; the first way leads to the enemy's square and its encounter.
		Until(() => DiceReady, "the dice");
		Host.Tap("_diceButton");
		Until(() => Host.Find("Square/_selectable(Clone)") != null, "the branch's ways");
		Vector3 way = Camera.main.WorldToScreenPoint(Host.Find("Square/_selectable(Clone)").transform.position);
		FingerGestures.SimulateTap(new Vector2(way.x, way.y));
		Until(() => Run["squares_current"].GetValue<int>() == 8, "the enemy's square");
		Until(() => Host.Find("_infoView/_enemyScoreLabel").GetComponent<UILabel>().text.Length > 0, "the encounter");

		// The battle, with the item chosen, is given up from its pause: the party falls, the server keeps each enemy's
		// HP by its index and the wave it was lost in, and "マップへ" goes back to the board.
		Host.Tap("_infoView/_btnStart");
		Until(() => Host.Find("GreatBattle_Item_Menu(Clone)/_btnOK") != null, "the items");
		Host.Tap("GreatBattle_Item_Menu(Clone)/_btnButton1");
		Host.Tap("GreatBattle_Item_Menu(Clone)/_btnOK");
		Until(() => Scene == "Battle" && BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the battle");
		TapUntil("_pauseButton", () => Host.Find("btnRetire") != null, "the pause");
		Host.Tap("btnRetire");
		Until(() => Host.Find("InfoWindow(Clone)/_buttonCancel") != null, "the give-up question");
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		Until(() => Host.Find("InfoWindow(Clone)/_txtButtonCancel")?.GetComponent<UILabel>().text == "マップへ", "the party question");
		Host.Tap("InfoWindow(Clone)/_buttonCancel");
		Until(() => Scene == "GreatBattle" && Host.Find("_battleEncount/_btnMap") != null && UICamera.inputOn, "the board");
		JsonObject lost = _game.ServerUser()["greatBattle"].AsObject();
		Assert.Equal(new[] { 1, 2 }, lost["enemyHp"].AsArray().Select(e => e["enemyIdx"].GetValue<int>()));
		Assert.Equal(1, lost["enemyWave"].GetValue<int>());

		// A member of the party on the board opens the party's edit, where the revival items bring the fallen back.
		Host.Tap("_battleEncount/_btnMap");
		TapUntil("_nullChara0/GreatBattle_CharaStatus(Clone)", () => Scene == "Party" && Host.Find("_deck0/_nullPartyItem3/PartyListItem(Clone)") != null
			&& Host.Find("Panel_FirstDescTexture(Clone)") == null, "the party's edit");
		JsonArray party = Run["party"].AsArray();
		for (int i = 0; i < party.Count; i++)
		{
			int items = Items("2");
			if (party[i]["hero"].GetValue<long>() <= 0)
				continue;
			TapUntil("_deck0/_nullPartyItem" + i + "/PartyListItem(Clone)/_evTriggerRecover", () => Host.Find("InfoWindow(Clone)/_buttonCancel") != null, "the revival question");
			Host.Tap("InfoWindow(Clone)/_buttonOK");
			Until(() => Items("2") == items - 1, "the revival");
		}
		Assert.All(party.Where(m => m["hero"].GetValue<long>() > 0),
			m => Assert.True(Card(m["hero"].GetValue<long>())["hp_current"].GetValue<int>() > 0));
		Host.Tap("_btnBack");
		Until(() => Scene == "GreatBattle" && Host.Find("_infoView/_btnStart") != null, "the board");

		// The rematch begins at the wave the battle was lost in, each enemy with its own HP left; it is won on auto: the
		// square is stepped on, its points given and the item used up. The HP square heals the party; the goal ends the
		// run (its clear waits for a touch), pays the way come and the main rewards and opens the next difficulty.
		TapUntil("_infoView/_btnStart", () => Host.Find("GreatBattle_Item_Dialog(Clone)/_btnOK") != null, "the items in use");
		Host.Tap("GreatBattle_Item_Dialog(Clone)/_btnOK");
		Until(() => Scene == "Battle" && BattleManager.Exists() && BattleManager.Instance.GetState() == BattleManager.State.Battle, "the rematch");
		foreach (JsonObject enemy in lost["enemyHp"].AsArray().OfType<JsonObject>())
			Assert.Equal(enemy["hp_current"].GetValue<int>(), EnemyManager.Instance.EnemyParams.First(e => e.cardIndex == enemy["enemyIdx"].GetValue<int>()).hp);
		PlayerManager.Instance.SetAutoPlay(true);
		Until(() => Scene == "GreatBattle" && Run["squares_step"].AsArray().Any(s => s["id"].GetValue<int>() == 8), "the win");
		Assert.Empty(Run["ability_id_list"].AsArray());
		Assert.Equal(55, Items("1"));
		Assert.Equal(9, Roll());
		long leader = Run["party"][0]["hero"].GetValue<long>();
		Assert.Equal(DataManager.user.player.GetCardInfoByIndex(leader).HP, Card(leader)["hp_current"].GetValue<int>());
		int board = DataManager.user.player.money;
		Roll();
		Until(() => { FingerGestures.SimulateTap(new Vector2(Screen.width / 2, Screen.height / 2)); return Scene == "Map"; }, "the map");
		GreatBattle.MetaDataManager meta = GreatBattle.MetaDataManager.GetInstance();
		Assert.Equal(1, meta.lastResponse.goal_cnt);
		Assert.Equal(1, meta.lastResponse.difficulty_max);
		Assert.True(DataManager.user.player.money > board, "the goal pays");
		Assert.Equal(55 + 20, meta.GetToken());

		// The next difficulty's run is broken off from its menu and resumed from the briefing on square 10 (the branch's
		// other way: the user's state edited); a roll stops on 11, next to the goal. Retiring there ends the run: the
		// result scene's end request pays the way come, no clear, and goes back to the briefing.
		TapUntil("Panel_GbtElem(Clone)#2", () => Host.Find("_btnStart") != null, "the next difficulty's party select");
		Assert.Equal(1, meta.lastResponseInfos[0].result_rank);
		Host.Tap("_btnStart");
		Until(() => Host.Find("_btnYes") != null, "the battle level");
		Host.Tap("_btnYes");
		Until(() => Scene == "GreatBattle" && DiceReady, "the board");
		Assert.Equal(1, Run["difficulty_current"].GetValue<int>());
		Host.Tap("_retireButton");
		Until(() => Host.Find("GreatBattle_Dialog_Menu(Clone)/_btn1") != null, "the menu");
		Host.Tap("GreatBattle_Dialog_Menu(Clone)/_btn1");
		TapUntil("InfoWindow(Clone)/_buttonOK", () => Scene == "Map" && Host.Find("Panel_GbtElem(Clone)") != null, "the briefing");
		_game.EditServerUser(user => user["greatBattle"]["run"]["squares_current"] = 10);
		Resume();
		Assert.Equal(11, Roll());
		Retire();
		Assert.Equal(-1, Run["difficulty_current"].GetValue<int>());
		Assert.Equal(1, meta.lastResponse.goal_cnt);
		Assert.Equal(55 + 20, meta.GetToken());

		// A roll the game never plays out: the run put back on 11 (the user's state edited), resumed after a new login, and
		// a roll there left while the piece moves (the game sent back to its title, as when the app closes); logged in again
		// and resumed, the board is reloaded with the piece on 11 and no move pending, and retiring is no clear either.
		StartUpTests.BackToTitle(_game);
		_game.EditServerUser(user => { user["greatBattle"]["run"]["difficulty_current"] = 1; user["greatBattle"]["run"]["squares_current"] = 11; });
		StartUpTests.LogIn(_game);
		ToTheBriefing();
		Resume();
		Host.Tap("_diceButton");
		Until(() => Run["bulging_eyes"].GetValue<int>() > 0, "the roll");
		StartUpTests.BackToTitle(_game);
		StartUpTests.LogIn(_game);
		ToTheBriefing();
		Resume();
		Retire();
		Assert.Equal(1, meta.lastResponse.goal_cnt);
		Assert.Equal(55 + 20, meta.GetToken());
	}

	// The next difficulty's run in progress resumed from the briefing once it takes taps (its fade over): the row, the
	// question, one yes.
	void Resume()
	{
		Until(() => UICamera.inputOn && Host.Find("Panel_GbtElem(Clone)#2") != null, "the briefing's taps");
		Host.Tap("Panel_GbtElem(Clone)#2");
		Until(() => Host.Find("GreatBattle_Dialog_Resumption(Clone)/_btnYes") != null, "the resume question");
		Host.Tap("GreatBattle_Dialog_Resumption(Clone)/_btnYes");
		Until(() => Scene == "GreatBattle" && DiceReady, "the board");
	}

	// Retiring from the board's menu (終了 and OK): the result scene's end request, then the briefing.
	void Retire()
	{
		TapUntil("_retireButton", () => Host.Find("GreatBattle_Dialog_Menu(Clone)/_btn2") != null, "the menu");
		Host.Tap("GreatBattle_Dialog_Menu(Clone)/_btn2");
		Until(() => Host.Find("InfoWindow(Clone)/_buttonOK") != null, "the retire question");
		Host.Frames(30);
		Host.Tap("InfoWindow(Clone)/_buttonOK");
		Until(() => Scene == "Map" && Host.Find("Panel_GbtElem(Clone)") != null, "the briefing");
	}
}
