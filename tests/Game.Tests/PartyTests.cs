using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The party, card growth and weapon jobs (issue 12): decks edited and kept, incomplete decks refused, the card
// list sorted and filtered, the deck filled by auto edit, cards composed, locked, sold and their potentials
// released, weapons equipped, made main, locked and sold.
[Collection("game")]
public class PartyTests
{
	readonly GameFixture _game;

	public PartyTests(GameFixture game)
	{
		_game = game;
	}

	void Until(Func<bool> condition, string what)
	{
		_game.Until(condition, what, 100000);
	}

	// The user past the tutorial, with the leader alone in the deck, 3000 money and no rings, and the characters,
	// cards, weapons and cores the test gives, logged in again, in the scene (the party scene in the mode given).
	void Open(string scene, Action<JsonObject> set, SeqParty.Mode mode = SeqParty.Mode.Party)
	{
		_game.LogInPastTheTutorial(user =>
		{
			user["costMax"] = 30;
			user["items"]["10"] = 3000;
			user["items"]["16"] = 0;
			user["cards"] = new JsonArray(user["cards"][0].DeepClone());
			user["charas"] = new JsonArray(user["charas"][0].DeepClone());
			user["weapons"] = new JsonArray();
			user["cores"] = new JsonObject();
			JsonArray party = user["deck"]["deck0"]["party"].AsArray();
			for (int i = 0; i < party.Count; i++)
				party[i] = new JsonObject { ["live"] = i == 0 ? user["charas"][0]["idx"].DeepClone() : -1, ["hero"] = i == 0 ? user["cards"][0]["idx"].DeepClone() : -1 };
			set(user);
		});
		Until(() => Scene == "Map", "the map");
		SeqParty._mode = mode;
		SequenceManager.ChangeSequence(scene);
		Until(() => Scene == scene, "the " + scene + " scene");
		Host.Frames(300);
	}

	// A copy of the user's first card (or character) as another one of master id, with an index of its own; a
	// card has its hero's first hp, attack, sell price and weapon.
	static long Add(JsonObject user, string list, int id)
	{
		long idx = (long)user["nextIdx"];
		user["nextIdx"] = idx + 1;
		JsonObject copy = user[list][0].DeepClone().AsObject();
		copy["idx"] = idx;
		copy["id"] = id;
		heroCharaParameter hero = DataManager.hero.get(id);
		if (list == "cards")
		{
			copy["hp"] = hero.inihp;
			copy["atk"] = hero.iniap;
			copy["sellPrice"] = hero.sell_item_val;
			copy["main_weapon_id"] = hero.main_weapon_id;
			copy["weapons"][0]["wid"] = hero.main_weapon_id;
		}
		user[list].AsArray().Add(copy);
		return idx;
	}

	static long Weapon(JsonObject user, int id)
	{
		long idx = (long)user["nextIdx"];
		user["nextIdx"] = idx + 1;
		user["weapons"].AsArray().Add(new JsonObject { ["idx"] = idx, ["id"] = id, ["abilities"] = new JsonArray(), ["locked"] = false, ["sell_gold"] = 100 });
		return idx;
	}

	static JsonObject Find(JsonObject user, string list, long idx)
	{
		return user[list].AsArray().OfType<JsonObject>().FirstOrDefault(o => (long)o["idx"] == idx);
	}

	// A finger's touch: pressed and released on the object, then its click (the card lists act on press and release).
	static void Touch(GameObject go)
	{
		UICamera.Notify(go, "OnPress", true);
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
	}

	static void Touch(string path)
	{
		Touch(Host.Find(path));
	}

	static string Text(string path)
	{
		GameObject go = Host.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	// A request through the game's data accessor, waited for.
	DP_RESULT Call(Action<Action<DP_RESULT>> request)
	{
		DP_RESULT? result = null;
		request(res => result = res);
		Until(() => result != null, "the server's answer");
		return result.Value;
	}

	static SeqParty Party { get { return UnityEngine.Object.FindObjectOfType<SeqParty>(); } }

	bool PartyReady()
	{
		return Party != null && Host.Find("_panelPartyList/_evTrigger") != null && Party._panelPartyList.IsEndFadeIn() && Host.Find("_btnBack") != null;
	}

	[Fact]
	public void AMemberSwappedInIsSavedAndShownOnTheNextVisit()
	{
		long chara = 0, card = 0;
		Open("Party", u => { chara = Add(u, "charas", 2); card = Add(u, "cards", 1002); });
		Until(PartyReady, "the decks");
		Touch("_deck0/_nullPartyItem1/PartyListItem(Clone)/_evTriggerRev");
		Until(() => Party.GetSelectCharaItem(2) != null, "the character list");
		Touch(Party.GetSelectCharaItem(2)._evTrigger.gameObject);
		Until(() => PartyReady() && Party._panelPartyList.GetCardListItem(1).LiveIdx == chara, "the character in the deck");
		Touch("_deck0/_nullPartyItem1/PartyListItem(Clone)/_evTriggerRev");
		Until(() => Party.GetSelectCardListItem(1002) != null, "the card list");
		Touch(Party.GetSelectCardListItem(1002)._evTriggerRevenant.gameObject);
		Until(() => Host.Find("RevenantChangeWindow(Clone)/_evTriggerYes") != null, "the change window");
		Host.Frames(30); // the window opens
		Host.Tap("RevenantChangeWindow(Clone)/_evTriggerYes");
		Until(() => PartyReady() && Party._panelPartyList.GetCardListItem(1).HeroIdx == card, "the card in the deck");
		Host.Tap("_btnBack");
		Until(() => Scene == "Map", "the map after saving");

		JsonNode slot = _game.ServerUser()["deck"]["deck0"]["party"][1];
		Assert.Equal(chara, (long)slot["live"]);
		Assert.Equal(card, (long)slot["hero"]);
		SequenceManager.ChangeSequence("Party");
		Until(() => Scene == "Party" && PartyReady(), "the decks on the next visit");
		Assert.Equal(card, Party._panelPartyList.GetCardListItem(1).HeroIdx);
		Assert.Equal(chara, Party._panelPartyList.GetCardListItem(1).LiveIdx);
	}

	// Each deck the rules refuse is held at the exit with the game's message; the saved deck stays as it was.
	[Theory]
	[InlineData("cost", Message.GameInfo.PartyCostOver)]
	[InlineData("leader", Message.GameInfo.PartyLeaderNotExists)]
	[InlineData("revenant", Message.GameInfo.PartyLonelyCharaExists)]
	public void AnIncompleteDeckIsRefusedWithTheGamesMessage(string fault, Message.GameInfo message)
	{
		JsonNode saved = null;
		Open("Party", u =>
		{
			long chara = Add(u, "charas", 2), card = Add(u, "cards", 2002);
			JsonArray party = u["deck"]["deck0"]["party"].AsArray();
			JsonNode leader = party[0].DeepClone();
			party[1] = new JsonObject { ["live"] = chara, ["hero"] = fault == "revenant" ? -1 : card };
			if (fault == "cost") u["costMax"] = 10;
			if (fault == "leader") party[0] = new JsonObject { ["live"] = -1, ["hero"] = -1 };
			saved = u["deck"].DeepClone();
		});
		Until(PartyReady, "the decks");
		Host.Tap("_btnBack");
		Until(() => Text("SystemWindow/_message") != null, "the refusal");
		Assert.Equal(Message.Get(message), Text("SystemWindow/_message"));
		Host.Tap("SystemWindow/_btnCancel");
		Until(PartyReady, "the decks again");
		Assert.Equal(saved.ToJsonString(), _game.ServerUser()["deck"].ToJsonString());
	}

	[Fact]
	public void SortAndFilterReorderTheCardList()
	{
		Open("Party", u => { Add(u, "cards", 1002); Add(u, "cards", 2002); Add(u, "cards", 2075); });
		Until(PartyReady, "the decks");
		Host.Tap("_btnMenu1/_evTrigger");
		Until(() => Host.Find("_grid/03/_revenantName") != null, "the card list");
		Sort("_sortTypeBtn8", "_sortOrderBtn1"); // HP, descending
		Until(() => Text("_grid/00/_revenantName") == "渚の盾騎士", "the list by HP");
		string[] names = Enumerable.Range(0, 4).Select(i => Text("_grid/0" + i + "/_revenantName")).ToArray();
		Assert.Equal(new[] { "渚の盾騎士", "辻の魔導士", "見習い剣士", "街の弓使い" }, names);

		Sort("_filterRarityBtn2"); // rarity 3
		Until(() => Host.Find("_grid/02/_revenantName") == null, "the list of rarity 3");
		Assert.Equal("辻の魔導士", Text("_grid/01/_revenantName"));
		Sort("_filterRarityBtn2");
	}

	// The sort panel opened from the list's sort button, the buttons chosen and OK.
	void Sort(params string[] buttons)
	{
		Host.Tap("_nullSortBtn/ButtonSort(Clone)");
		Until(() => Host.Find("_panelSortCard/_evTriggerOK") != null, "the sort panel");
		foreach (string button in buttons)
			Host.Tap(button + "/_evTrigger");
		Host.Tap("_panelSortCard/_evTriggerOK");
	}

	[Fact]
	public void AutoEditFillsTheDeck()
	{
		Open("Party", u => { Add(u, "charas", 2); Add(u, "charas", 3); Add(u, "cards", 1002); Add(u, "cards", 2002); });
		Until(PartyReady, "the decks");
		Host.Tap("_panelPartyList/_evTrigger");
		Until(() => Host.Find("_evTriggerEditPartyAtk") != null, "the auto edit panel");
		Host.Frames(30);
		Host.Tap("_evTriggerEditPartyAtk");
		Host.Frames(30);
		Host.Tap("_btnBack");
		Until(() => Scene == "Map", "the map after saving");

		JsonArray party = _game.ServerUser()["deck"]["deck0"]["party"].AsArray();
		Assert.Equal(3, party.Count(m => (long)m["live"] > 0 && (long)m["hero"] > 0));
		Assert.Equal(3, party.Select(m => (long)m["hero"]).Where(h => h > 0).Distinct().Count());
	}

	[Fact]
	public void ComposeRaisesTheBaseForItsMaterialAndMoney()
	{
		long material = 0;
		Open("Party", u => material = Add(u, "cards", 2075), SeqParty.Mode.Compose);
		long baseIdx = (long)_game.ServerUser()["cards"][0]["idx"];
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.execCompose(cb, baseIdx, new[] { material }, new[] { 2075 })));

		JsonObject user = _game.ServerUser();
		Assert.Null(Find(user, "cards", material));
		Assert.Equal(5, (int)Find(user, "cards", baseIdx)["lv"]); // 1200 exp of a rarity 3 across jobs: 1080
		Assert.Equal(2900, (int)user["items"]["10"]);
		Assert.Equal(5, DataManager.user.player.GetCardInfoByIndex(baseIdx).lv);

		long second = 0;
		Open("Party", u => { second = Add(u, "cards", 1002); u["items"]["10"] = 100; }, SeqParty.Mode.Compose);
		Assert.NotEqual(DP_RESULT.OK, Call(cb => DataManager.accessor.execCompose(cb, baseIdx, new[] { second }, new[] { 1002 })));
		Assert.NotNull(Find(_game.ServerUser(), "cards", second));
	}

	[Fact]
	public void ALockedCardStaysAndASoldOnePays()
	{
		long kept = 0, sold = 0;
		Open("Party", u => { kept = Add(u, "cards", 1002); sold = Add(u, "cards", 2002); }, SeqParty.Mode.SellOnly);
		JsonObject before = _game.ServerUser();
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.CardLock(cb, kept, true)));
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.SellCard(cb, new[] { kept, sold })));

		JsonObject user = _game.ServerUser();
		Assert.True((bool)Find(user, "cards", kept)["locked"]);
		Assert.Null(Find(user, "cards", sold));
		Assert.Equal(3000 + (int)Find(before, "cards", sold)["sellPrice"], (int)user["items"]["10"]);
		Assert.Equal(3, DataManager.user.player.GetOwnItem(ItemCode.TOKEN_ITEM)); // the rarity 3 hero's rings
	}

	[Fact]
	public void APotentialIsReleasedForItsCoresAndMoney()
	{
		Open("Party", u => u["cores"] = new JsonObject { ["1"] = 1 }, SeqParty.Mode.Potential);
		long card = (long)_game.ServerUser()["cards"][0]["idx"];
		PotentialReleaseParam release = new PotentialReleaseParam { heroIdx = card, slotIdx = 0, upgrade_num = 1, json = "[{\"id\":1,\"cnt\":1}]" };
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.UpgradePotential(cb, release)));
		Assert.Equal(1, DataManager.user.player.GetCardInfoByIndex(card).GetPotentialLv(0));
		Assert.Equal(0, DataManager.user.player.GetOwnedCoreNum(1));
		Assert.Equal(2500, DataManager.user.player.money);

		// No core left: the next level is refused and nothing changes.
		Assert.NotEqual(DP_RESULT.OK, Call(cb => DataManager.accessor.UpgradePotential(cb, release)));
		Assert.Equal(1, (int)Find(_game.ServerUser(), "cards", card)["potentialLv"][0]);
	}

	[Fact]
	public void AWeaponIsEquippedMadeMainLockedAndSold()
	{
		long sword = 0, bow = 0;
		Open("Weapon", u => { sword = Weapon(u, 10200); bow = Weapon(u, 20100); });
		long card = (long)_game.ServerUser()["cards"][0]["idx"];
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.EquipWeapon(cb, card, sword, 1)));
		CardInfo info = DataManager.user.player.GetCardInfoByIndex(card);
		Assert.Equal(10200, info.main_weapon);
		Assert.Null(DataManager.user.player.GetWeapon(sword));
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.ChangeMainWeapon(cb, card, 0)));
		Assert.Equal(10100, DataManager.user.player.GetCardInfoByIndex(card).main_weapon);

		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.WeaponLock(cb, bow, true)));
		Call(cb => DataManager.accessor.SellWeapon(cb, new[] { bow }));
		Assert.NotNull(Find(_game.ServerUser(), "weapons", bow));
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.WeaponLock(cb, bow, false)));
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.SellWeapon(cb, new[] { bow })));
		Assert.Null(Find(_game.ServerUser(), "weapons", bow));
		Assert.Equal(3100, (int)_game.ServerUser()["items"]["10"]);
	}
}
