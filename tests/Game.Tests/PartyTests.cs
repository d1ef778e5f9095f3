using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameFixture;

// The party, card growth and weapon jobs, driven through the party and weapon scenes: decks
// edited and kept, incomplete decks refused, the card list sorted and filtered, a rewriter's record, the deck
// filled by auto edit, cards composed, locked, sold and their potentials released, weapons equipped, made main,
// locked and sold, the weapon list filtered.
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

	// A copy of the user's first card (or character) as another one of master id, with an index of its own (a
	// character's is its id, as the server gives it); a card has its hero's first hp, attack, sell price and weapon.
	static long Add(JsonObject user, string list, int id)
	{
		long idx = list == "charas" ? id : (long)user["nextIdx"];
		user["nextIdx"] = (long)user["nextIdx"] + 1;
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

	static SeqParty Party { get { return UnityEngine.Object.FindObjectOfType<SeqParty>(); } }

	bool PartyReady()
	{
		return Party != null && Host.Find("_panelPartyList/_evTrigger") != null && Party._panelPartyList.IsEndFadeIn() && Host.Find("_btnBack") != null;
	}

	// The character list, seven characters wider than its window, dragged to its end (choosing no one, only the left
	// arrow on), where its last character is chosen.
	[Fact]
	public void AMemberSwappedInIsSavedAndShownOnTheNextVisit()
	{
		long chara = 0, card = 0;
		Open("Party", u => { foreach (int id in new[] { 2, 3, 4, 5, 6 }) Add(u, "charas", id); chara = Add(u, "charas", 11); card = Add(u, "cards", 1002); });
		Until(PartyReady, "the decks");
		Touch("_deck0/_nullPartyItem1/PartyListItem(Clone)/_evTriggerRev");
		Until(() => Party.GetSelectCharaItem(11) != null, "the character list");
		Host.Drag("CharaItem_01/_evTrigger", -300, 0);
		Host.Frames(1);
		Assert.Equal((true, false), (Party._arrow._leftArrow.enabled, Party._arrow._rightArrow.enabled));
		Touch("CharaItem_06/_evTrigger");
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

	// A drag that starts on a row of a list that fits its window leaves the row: no one is chosen, the deck is kept.
	[Fact]
	public void ADragOffARowOfAListThatFitsChoosesNoOne()
	{
		Open("Party", u => Add(u, "charas", 2));
		Until(PartyReady, "the decks");
		Touch("_deck0/_nullPartyItem1/PartyListItem(Clone)/_evTriggerRev");
		Until(() => Party.GetSelectCharaItem(2) != null, "the character list");
		Host.Drag("CharaItem_01/_evTrigger", -300, 0);
		Host.Frames(60);
		Assert.Equal(-1, Party._panelPartyList.GetCardListItem(1).LiveIdx);
	}

	// Decks 2-9 are reached by dragging the deck list (round: right of the first lies the ninth, which the other
	// tests leave alone): the ninth deck, filled by auto edit, is saved and, complete, kept as the deck for battles (the
	// quest's party select and entry take it); the next visit opens on it.
	[Fact]
	public void AnotherDeckReachedByDraggingIsEditedAndKeptForBattles()
	{
		Open("Party", u => { });
		long chara = (long)_game.ServerUser()["charas"][0]["idx"], card = (long)_game.ServerUser()["cards"][0]["idx"];
		Until(PartyReady, "the decks");
		Host.Drag("_deck0/_nullPartyItem0/PartyListItem(Clone)/_evTriggerLive", 700, 0);
		Until(() => Text("_uiInput/label") == "パーティ9", "the ninth deck");
		Host.Tap("_panelPartyList/_evTrigger");
		Until(() => Host.Find("_evTriggerEditPartyAtk") != null, "the auto edit panel");
		Host.Frames(30);
		Host.Tap("_evTriggerEditPartyAtk");
		Until(() => Party._panelPartyList.GetCardListItem(32).HeroIdx == card, "the ninth deck filled");
		Host.Tap("_btnBack");
		Until(() => Scene == "Map", "the map after saving");

		JsonNode leader = _game.ServerUser()["deck"]["deck8"]["party"][0];
		Assert.Equal(chara, (long)leader["live"]);
		Assert.Equal(card, (long)leader["hero"]);
		Assert.Equal(8, MapLocalSave.GetBattlePartyIndex());
		SequenceManager.ChangeSequence("Party");
		Until(() => Scene == "Party" && PartyReady() && Text("_uiInput/label") == "パーティ9", "the ninth deck on the next visit");

		// Dragged back, the first deck is the one for battles again (as the other tests expect).
		Host.Drag("_deck8/_nullPartyItem0/PartyListItem(Clone)/_evTriggerLive", -700, 0);
		Until(() => Text("_uiInput/label") == "パーティ1", "the first deck");
		Host.Tap("_btnBack");
		Until(() => Scene == "Map", "the map");
		Assert.Equal(0, MapLocalSave.GetBattlePartyIndex());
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

		Sort("_filterRarityBtn3"); // rarity 4
		Until(() => Host.Find("_grid/02/_revenantName") == null, "the list of rarity 4");
		Assert.Equal("辻の魔導士", Text("_grid/01/_revenantName"));
		Sort("_filterRarityBtn3", "_filterWeaponBtn4"); // bows
		Until(() => Host.Find("_grid/01/_revenantName") == null, "the list of bow holders");
		Assert.Equal("街の弓使い", Text("_grid/00/_revenantName"));
		Sort("_filterWeaponBtn4");
	}

	// The sort panel (the card list's or the weapon list's) opened from the list's sort button, the buttons chosen and OK.
	void Sort(params string[] buttons)
	{
		Host.Tap("_nullSortBtn/ButtonSort(Clone)");
		string ok = null;
		Until(() => (ok = new[] { "_panelSortCard/_evTriggerOK", "_panelSortWeapon/_evTriggerOK" }.FirstOrDefault(p => Host.Find(p) != null)) != null, "the sort panel");
		foreach (string button in buttons)
			Host.Tap(button + "/_evTrigger");
		Host.Tap(ok);
	}

	// A rewriter's record from the rewriter list: its ability rows, profile and name; back returns to the list.
	[Fact]
	public void ARewritersRecordOpensAndClosesFromTheList()
	{
		Open("Party", u => Add(u, "charas", 3));
		Until(PartyReady, "the decks");
		Host.Tap("_btnMenu2/_evTrigger");
		Until(() => Text("CharaItem_01/_relaterName") == "シンゴ", "the rewriter list");
		Assert.Equal(DataManager.user.player.heroName, Text("CharaItem_00/_relaterName"));
		Host.Tap("CharaItem_01/_evTrigger");
		Until(() => Text("Panel_CharaInfo(Clone)/_charaNameTxt") == "シンゴ", "the rewriter's record");
		Assert.Equal(2, Host.ActiveObjects().Count(o => o.name == "RewriterAbilityListItem(Clone)"));
		Host.Tap("Panel_CharaInfo(Clone)/_evTriggerBack");
		Until(() => Host.Find("Panel_CharaInfo(Clone)") == null && Host.Find("CharaItem_01/_evTrigger") != null, "the rewriter list again");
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

	// The material is the twelfth of the list (after eleven of rarity 3), brought on by a drag.
	[Fact]
	public void ComposeRaisesTheBaseForItsMaterialAndMoney()
	{
		long material = 0;
		Open("Party", u =>
		{
			for (int i = 0; i < 11; i++)
				Add(u, "cards", 1002);
			material = Add(u, "cards", 2075);
		}, SeqParty.Mode.Compose);
		long baseIdx = (long)_game.ServerUser()["cards"][0]["idx"];
		Until(() => Text("_grid/00/_revenantName") == "見習い剣士", "the revenants to grow");
		Host.Tap("_grid/00/_evTriggerRevenant");
		Until(() => Text("ComposeIcon_000/_nameTxt") == "街の弓使い", "the materials");
		Host.Drag("ComposeIcon_005/_evTrigger", -600, 0);
		Until(() => Text("ComposeIcon_011/_nameTxt") == "辻の魔導士", "the twelfth material");
		Host.Tap("ComposeIcon_011/_evTrigger");
		Host.Tap("_objBtnSelectOk");
		Until(() => Host.Find("Panel_ComposeConfirm(Clone)/_evTriggerYes") != null, "the confirmation");
		Host.Tap("Panel_ComposeConfirm(Clone)/_evTriggerYes");
		Until(() => Host.Find("Null_Rev_Compose(Clone)/_evTrigger") != null, "the compose effect");

		JsonObject user = _game.ServerUser();
		Assert.Null(Find(user, "cards", material));
		Assert.Equal(7, (int)Find(user, "cards", baseIdx)["lv"]); // 2400 exp of a rarity 4 across jobs: 2160
		Assert.Equal(2900, (int)user["items"]["10"]);
	}

	// The lock from the card's record in the revenant list; the sale from the compose screen's tab, where the
	// locked card can't be chosen.
	[Fact]
	public void ALockedCardStaysAndASoldOnePays()
	{
		long kept = 0, sold = 0;
		Open("Party", u => { kept = Add(u, "cards", 1002); sold = Add(u, "cards", 2002); });
		JsonObject before = _game.ServerUser();
		Until(PartyReady, "the decks");
		Host.Tap("_btnMenu1/_evTrigger");
		Until(() => Row("街の弓使い") != null, "the revenant list");
		Host.Tap(Row("街の弓使い") + "/_evTriggerRevenant");
		Until(() => Host.Find("Panel_RevenantInfo(Clone)/_objBtnLock") != null, "the card's record");
		Host.Tap("_objBtnLock");
		Until(() => DataManager.user.player.GetCardInfoByIndex(kept).locked, "the card locked");
		Assert.True((bool)Find(_game.ServerUser(), "cards", kept)["locked"]);
		Host.Tap("_objBtnExit");
		Until(() => Host.Find("_objBtnLock") == null && Row("街の弓使い") != null, "the revenant list again");
		Host.Tap("_btnBack");
		Until(PartyReady, "the decks");
		Host.Tap("_btnBack");
		Until(() => Scene == "Map", "the map");

		SeqParty._mode = SeqParty.Mode.Compose;
		SequenceManager.ChangeSequence("Party");
		TapUntil("_btnMenu3/_evTrigger", () => Host.Find("_objSellBtn") != null, "the revenants to sell");
		string row = Row("渚の盾騎士");
		Host.Tap(row + "/_evTriggerRevenant");
		UILabel tag = Host.Find(row).GetComponentInChildren<CardSelectState>()._stateTxt;
		Assert.True(tag.gameObject.activeInHierarchy && tag.text == "選択中");
		Host.Tap(row + "/_evTriggerRevenant");
		Assert.False(tag.gameObject.activeInHierarchy); // un-chosen, the row shows no tag
		Sell(Row("街の弓使い") + "/_evTriggerRevenant", Row("渚の盾騎士") + "/_evTriggerRevenant");

		JsonObject user = _game.ServerUser();
		Assert.NotNull(Find(user, "cards", kept));
		Assert.Null(Find(user, "cards", sold));
		Assert.Equal(3000 + (int)Find(before, "cards", sold)["sellPrice"], (int)user["items"]["10"]);
		Assert.Equal(3, (int)user["items"]["16"]); // the rarity 4 hero's rings
		Host.Tap("InfoWindow(Clone)/_buttonOK");
	}

	// The rows chosen for sale, sold with the sale button and its confirmation, up to the sale's result.
	void Sell(params string[] rows)
	{
		foreach (string row in rows)
			Host.Tap(row);
		Host.Tap("_objSellBtn");
		Until(() => Host.Find("Panel_ComposeConfirm(Clone)/_evTriggerYes") != null, "the sale's confirmation");
		Host.Tap("Panel_ComposeConfirm(Clone)/_evTriggerYes");
		Until(() => Host.Find("InfoWindow(Clone)/_buttonOK") != null, "the sale's result");
	}

	// Taps the object until the game answers, as a user would on a screen still fading in.
	void TapUntil(string path, Func<bool> answered, string what)
	{
		Until(GameFixture.Tapping(path, answered), what);
	}

	// The path of the list's row that shows the card's (or, by its label, the weapon's) name.
	static string Row(string name, string label = "_revenantName")
	{
		for (int i = 0; i < 10; i++)
			if (Text("_grid/0" + i + "/" + label) == name)
				return "_grid/0" + i;
		return null;
	}

	[Fact]
	public void APotentialIsReleasedForItsCoresAndMoney()
	{
		Open("Party", u => u["cores"] = new JsonObject { ["1"] = 1 }, SeqParty.Mode.Potential);
		long card = (long)_game.ServerUser()["cards"][0]["idx"];
		Until(() => Host.Find("_grid/00/_evTriggerRevenant") != null, "the revenants with potentials");
		Host.Tap("_grid/00/_evTriggerRevenant");
		Until(() => Host.Find("PotentialAbilityListItem(Clone)/_objBtn/_evTriggerBtn") != null, "the card's potentials");
		Host.Tap("PotentialAbilityListItem(Clone)/_objBtn/_evTriggerBtn");
		Until(() => Host.Find("PotentialAbilityReleaseWindow(Clone)/_objBtnYes/_evTriggerYes") != null, "the release window");
		Host.Tap("PotentialAbilityReleaseWindow(Clone)/_objBtnYes/_evTriggerYes");
		Until(() => Host.Find("Null_Rev_PotentialityAbility(Clone)/_evTrigger") != null, "the release effect");

		JsonObject user = _game.ServerUser();
		Assert.Equal(1, (int)Find(user, "cards", card)["potentialLv"][0]);
		Assert.Equal(0, (int)user["cores"]["1"]);
		Assert.Equal(2500, (int)user["items"]["10"]);
		// with no cores left the window offers only Close
		Until(() => !Host.Tap("Null_Rev_PotentialityAbility(Clone)/_evTrigger"), "the potentials again");
		Host.Tap("PotentialAbilityListItem(Clone)/_objBtn/_evTriggerBtn");
		Until(() => Host.Find("PotentialAbilityReleaseWindow(Clone)/_objBtnClose/_evTriggerClose") != null, "the window short of cores");
		Assert.Null(Host.Find("PotentialAbilityReleaseWindow(Clone)/_objBtnYes/_evTriggerYes"));
	}

	// In the weapon scene: the sword set in the card's second slot (it becomes the main one), the first slot made
	// main again from the card's record (held open), the bow locked from its record, and the bow and the lance
	// chosen for sale: only the lance is sold.
	[Fact]
	public void AWeaponIsEquippedMadeMainLockedAndSold()
	{
		long sword = 0, bow = 0, lance = 0;
		SeqWeapon._mode = SeqWeapon.Mode.Equip;
		Open("Weapon", u => { sword = Weapon(u, 10200); bow = Weapon(u, 20100); lance = Weapon(u, 30100); });
		long card = (long)_game.ServerUser()["cards"][0]["idx"];
		Until(() => Row("鋼の剣", "_weaponName") != null || Host.Find("Panel_FirstDescTexture(Clone)/_evTrigger") != null, "the weapons to set");
		while (Host.Find("Panel_FirstDescTexture(Clone)/_evTrigger") != null)
		{
			Host.Tap("Panel_FirstDescTexture(Clone)/_evTrigger");
			Host.Frames(30);
		}
		Host.Tap(Row("鋼の剣", "_weaponName") + "/_evTrigger");
		Until(() => Host.Find("Panel_WeaponEquip(Clone)/_grid/00/_evTriggerRevenant") != null, "the revenants that hold a sword");
		Host.Tap("Panel_WeaponEquip(Clone)/_grid/00/_evTriggerRevenant");
		Host.Frames(30);
		Host.Tap("_equipWeapon1icon/_evTriggerIcon");
		Host.Tap("_btnEquip");
		Until(() => Host.Find("Panel_EquipConfirm(Clone)/_btnYes") != null, "the equip confirmation");
		Host.Tap("Panel_EquipConfirm(Clone)/_btnYes");
		Until(() => Find(_game.ServerUser(), "weapons", sword) == null, "the sword set");
		Assert.Equal(1, (int)Find(_game.ServerUser(), "cards", card)["primary_widx"]);

		Host.Hold("Panel_WeaponEquip(Clone)/_grid/00/_evTriggerRevenant", 60);
		Until(() => Host.Find("Panel_RevenantInfo(Clone)/_evTriggerSlot0") != null, "the card's record");
		Host.Tap("Panel_RevenantInfo(Clone)/_evTriggerSlot0");
		Until(() => DataManager.user.player.GetCardInfoByIndex(card).primary_widx == 0, "the first slot main again");
		Assert.Equal(0, (int)Find(_game.ServerUser(), "cards", card)["primary_widx"]);
		Host.Tap("_objBtnExit");
		TapUntil("Panel_WeaponEquip(Clone)/_btnClose", () => Host.Find("_btnMenu2/_evTrigger") != null, "the weapon list");
		TapUntil("_btnMenu2/_evTrigger", () => PanelWeaponList._mode == PanelWeaponList.Mode.List && Row("短弓", "_weaponName") != null, "the weapon list");
		Host.Tap(Row("短弓", "_weaponName") + "/_evTrigger");
		Until(() => Host.Find("Panel_WeaponInfo(Clone)/_objBtnLock") != null, "the bow's record");
		Host.Tap("_objBtnLock");
		Until(() => DataManager.user.player.GetWeapon(bow).locked, "the bow locked");
		Host.Tap("_objBtnExit");
		TapUntil("_btnMenu3/_evTrigger", () => PanelWeaponList._mode == PanelWeaponList.Mode.Sell && Row("長槍", "_weaponName") != null, "the weapons to sell");
		Sell(Row("短弓", "_weaponName") + "/_evTrigger", Row("長槍", "_weaponName") + "/_evTrigger");

		JsonObject user = _game.ServerUser();
		Assert.NotNull(Find(user, "weapons", bow));
		Assert.Null(Find(user, "weapons", lance));
		Assert.Equal(3100, (int)user["items"]["10"]);
		Host.Tap("InfoWindow(Clone)/_buttonOK");
	}

	// The weapon list filtered by kind (bows) and by rarity (the second, D): each shows its one weapon.
	[Fact]
	public void TheWeaponListFiltersByKindAndRarity()
	{
		SeqWeapon._mode = SeqWeapon.Mode.List;
		Open("Weapon", u => { Weapon(u, 10200); Weapon(u, 20100); });
		Until(() => Row("鋼の剣", "_weaponName") != null && Row("短弓", "_weaponName") != null, "the weapon list");
		Sort("_filterWeaponBtn4");
		Until(() => Row("鋼の剣", "_weaponName") == null, "the bows");
		Assert.Equal("_grid/00", Row("短弓", "_weaponName"));
		Sort("_filterWeaponBtn4", "_filterRarityBtn1");
		Until(() => Row("短弓", "_weaponName") == null, "the weapons of rarity 2");
		Assert.Equal("_grid/00", Row("鋼の剣", "_weaponName"));
		Sort("_filterRarityBtn1");
	}
}
