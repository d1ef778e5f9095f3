// Stand-in for the game server: the great battle event. The user's run (difficulty, battle level, square,
// stopped squares, party, dice rolled, items held), the event's dice and items and the revenants' HP are kept
// in the state, from the board in master "greatbattleinfo" and the table data/greatbattle.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class GreatBattleApi
	{
		// The game's TreasureKind.greatbattle_item, MasterData.ItemType, AbilityStatus and BattleResult.Win.
		const int GREATBATTLE_ITEM = 15, TOKEN_ITEM = 1, LIFE_ITEM = 2, AVAILABLE = 1, USING = 2, WIN = 1, ABILITY_MAX = 3;
		const int MONEY = 10, GACHA_COIN = 11;
		// The game's tutorial step once the tutorial is over.
		const int TutorialFinished = 1024;
		const int ERR_CARD_COST_OVER = 317, ERR_EVENT_FINISHED = 3703, ERR_NOT_DICE = 3705, ERR_CONDITION = 3706,
			ERR_NO_USER_DATA = 3707, ERR_DUPLICATE_HERO = 3708, ERR_DECK_COST_OVER = 3709, ERR_ENTRY = 3710,
			ERR_NO_PARTY_IDX = 3711, ERR_NO_LEADER = 3713, ERR_BATTLE_LV = 3716, ERR_SQUARES = 3717, ERR_LACK_ITEM = 3722;

		static JsonObject _table;

		public static void Register(Router r)
		{
			r.Api("/greatbattle/list", List);
			r.Api("/greatbattle/start", Start);
			r.Api("/greatbattle/entry", Entry);
			r.Api("/greatbattle/dice", Dice);
			r.Api("/greatbattle/entry_ability", EntryAbility);
			r.Api("/greatbattle/entry_battle", EntryBattle);
			r.Api("/greatbattle/result", Result);
			r.Api("/greatbattle/parties", Parties);
			r.Api("/greatbattle/parties_all", PartiesAll);
			r.Api("/greatbattle/recover_life", RecoverLife);
			r.Api("/greatbattle/end", End);
		}

		static JsonObject Table
		{
			get { return _table ?? (_table = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "greatbattle.json"))).AsObject()); }
		}

		////////////////////////////////////////////////////////////////
		// State
		////////////////////////////////////////////////////////////////
		// The event now open (tables.json "eventList", type GreatBattle), or 0.
		static int OpenEvent(Req req)
		{
			int now = UserState.Now;
			JsonObject ev = req.Master.Table("eventList").AsArray().OfType<JsonObject>()
				.FirstOrDefault(e => e["type"].I() == 3 && e["start"].I() <= now && now <= e["end"].I());
			return ev != null ? ev["id"].I() : 0;
		}

		// The great battle part of the user: "run" (the game's GREATBATTLE_DATA), "dice" and "items" by id,
		// "cards" (each revenant's HP and lives), "results" (per difficulty), "earns" of the run, the last
		// run's "lastEarns", the day the dice were last given.
		static JsonObject State(Req req)
		{
			UserState u = req.User;
			if (u.greatBattle == null || u.greatBattle["run"] == null) {
				u.greatBattle = new JsonObject {
					["run"] = new JsonObject {
						["greatbattle_id"] = 0, ["difficulty_current"] = -1, ["difficulty_max"] = 0,
						["battle_lv_current"] = 1, ["battle_lv_max"] = 1, ["battle_lv_max_before"] = 1, ["battle_status"] = 0,
						["squares_current"] = 0, ["squares_step"] = new JsonArray(), ["step"] = 0, ["goal_cnt"] = 0,
						["retire_cnt"] = 0, ["bulging_eyes"] = 0, ["dice_get_num"] = 0, ["party"] = new JsonArray(),
						["treasure"] = null, ["ability_id_list"] = new JsonArray(), ["ability_status_list"] = new JsonArray(), ["ability_over"] = 0,
					},
					["dice"] = new JsonObject(), ["items"] = new JsonObject(), ["cards"] = new JsonArray(),
					["results"] = new JsonArray(), ["earns"] = new JsonObject(), ["diceDay"] = 0,
				};
			}
			JsonObject gb = u.greatBattle;
			int id = OpenEvent(req);
			if (id != 0 && gb["run"]["greatbattle_id"].I() != id) {
				gb["run"]["greatbattle_id"] = id;
			}
			return gb;
		}

		static JsonObject Run(Req req) { return State(req)["run"].AsObject(); }

		static bool Playing(JsonObject run) { return run["difficulty_current"].I() >= 0; }

		static JsonObject Setting(Req req)
		{
			return req.Master.Row("greatbattleinfo", "greatbattleSetting", "greatbattle_id", Run(req)["greatbattle_id"].I());
		}

		static JsonObject Difficulty(Req req, int difficulty)
		{
			JsonObject setting = Setting(req);
			return setting?["difficulty_list"].AsArray().OfType<JsonObject>().FirstOrDefault(d => d["difficulty"].I() == difficulty);
		}

		// The route of the event (route_id is the greatbattle_id).
		static List<JsonObject> Squares(Req req)
		{
			JsonObject route = req.Master.Row("greatbattleinfo", "greatbattleRoute", "route_id", Run(req)["greatbattle_id"].I());
			return route != null ? route["squares"].AsArray().OfType<JsonObject>().ToList() : new List<JsonObject>();
		}

		static JsonObject Square(Req req, int id) { return Squares(req).FirstOrDefault(s => s["id"].I() == id); }

		static bool Stepped(JsonObject run, int id) { return run["squares_step"].AsArray().Any(s => s["id"].I() == id); }

		static int Count(JsonObject byId, int id) { return byId[id.ToString()]?.I() ?? 0; }

		static void Add(JsonObject byId, int id, int cnt) { byId[id.ToString()] = Math.Max(0, Count(byId, id) + cnt); }

		// The item of the event with that type (token or life recovery), from master "greatbattleItem".
		static int ItemOfType(Req req, int type)
		{
			JsonObject item = req.Master.Rows("greatbattleinfo", "greatbattleItem")
				.FirstOrDefault(i => i["greatbattle_id"].I() == Run(req)["greatbattle_id"].I() && i["type"].I() == type);
			return item != null ? item["id"].I() : 0;
		}

		static int DiceId(Req req)
		{
			JsonObject dice = req.Master.Rows("greatbattleinfo", "greatbattleDice").FirstOrDefault(d => d["greatbattle_id"].I() == Run(req)["greatbattle_id"].I());
			return dice != null ? dice["id"].I() : 0;
		}

		////////////////////////////////////////////////////////////////
		// Body nodes
		////////////////////////////////////////////////////////////////
		static JsonArray ByIdList(JsonObject byId, string key)
		{
			return new JsonArray(byId.Select(kv => (JsonNode)new JsonObject { [key] = int.Parse(kv.Key), ["cnt"] = kv.Value.I() }).ToArray());
		}

		// The run, the dice and the items; dice given with this answer are told once.
		static JsonObject Data(Req req, JsonObject answer)
		{
			JsonObject gb = State(req);
			answer.Body(Res.GREATBATTLE_DATA, Res.OVERRIDE, gb["run"].DeepClone())
				.Body(Res.GREATBATTLE_DICE, Res.REPLACE, ByIdList(gb["dice"].AsObject(), "dice_id"))
				.Body(Res.GREATBATTLE_ITEM, Res.REPLACE, ByIdList(gb["items"].AsObject(), "item_id"));
			gb["run"]["dice_get_num"] = 0;
			return answer;
		}

		// Every card as a revenant of the event: its HP and lives in the run (full when not yet hurt).
		static JsonArray Cards(Req req, bool all)
		{
			JsonObject gb = State(req);
			JsonArray cards = gb["cards"].AsArray();
			foreach (JsonObject card in req.User.cards.OfType<JsonObject>()) {
				if (req.User.Find(cards, "idx", card["idx"].L()) == null) {
					int lives = Table["lifeCnt"].I();
					cards.Add(new JsonObject { ["idx"] = card["idx"].L(), ["hp_current"] = card["hp"].I(), ["life_cnt"] = lives, ["life_cnt_max"] = lives, ["awakening"] = 0 });
				}
			}
			return all ? cards.DeepClone().AsArray() : new JsonArray(PartyCards(req).Select(c => c.DeepClone()).ToArray());
		}

		static List<JsonObject> PartyCards(Req req)
		{
			List<long> heroes = Run(req)["party"].AsArray().Select(m => m["hero"].L()).Where(h => h > 0).ToList();
			return State(req)["cards"].AsArray().OfType<JsonObject>().Where(c => heroes.Contains(c["idx"].L())).ToList();
		}

		/// <summary>
		/// The run on login: while the event is open the day's dice are given once (to a user past the
		/// tutorial), and the run, dice and items are sent.
		/// </summary>
		public static void AddData(Req req, JsonObject answer)
		{
			if (OpenEvent(req) == 0) {
				return;
			}
			JsonObject gb = State(req);
			int today = (UserState.Now + 9 * 3600) / 86400;
			if (gb["diceDay"].I() != today && req.User.tutorial >= TutorialFinished) {
				gb["diceDay"] = today;
				Add(gb["dice"].AsObject(), DiceId(req), Table["dailyDice"].I());
				gb["run"]["dice_get_num"] = Table["dailyDice"].I();
			}
			Data(req, answer);
		}

		////////////////////////////////////////////////////////////////
		// Briefing and start
		////////////////////////////////////////////////////////////////
		// One row per difficulty of the event: its best result (-1 unplayed) and the battle level reached.
		static JsonObject List(Req req)
		{
			if (OpenEvent(req) == 0 || OpenEvent(req) != req.Int("greatbattle_id", OpenEvent(req))) {
				return Res.Err(ERR_EVENT_FINISHED);
			}
			JsonObject gb = State(req);
			// A board reloaded (DataLoader) has its piece on its square and no move pending: a roll not played out is dropped.
			gb["run"]["bulging_eyes"] = 0;
			JsonArray results = gb["results"].AsArray();
			int count = Setting(req)["difficulty_list"].AsArray().Count;
			while (results.Count < count) {
				results.Add(new JsonObject { ["result_rank"] = -1, ["battle_lv"] = 0 });
			}
			return Data(req, Res.Ok().Body(Res.GREATBATTLE_LIST, Res.REPLACE, results.DeepClone())
				.Body(Res.GREATBATTLE_CARD_LIST, Res.REPLACE, Cards(req, true)));
		}

		/// <summary>
		/// A party is refused without a leader, with a card twice, over the cost limit or with a card the
		/// difficulty's regulation does not allow; otherwise null.
		/// </summary>
		static JsonObject CheckParty(Req req, JsonArray party, int regulationId, int noLeader, int costOver)
		{
			UserState u = req.User;
			if (party.Count == 0 || party[0]["live"].L() <= 0) {
				return Res.Err(noLeader);
			}
			List<long> heroes = party.Select(m => m["hero"].L()).Where(h => h > 0).ToList();
			if (heroes.Distinct().Count() != heroes.Count) {
				return Res.Err(ERR_DUPLICATE_HERO);
			}
			int cost = 0;
			foreach (long h in heroes) {
				JsonObject card = u.Find(u.cards, "idx", h);
				JsonObject hero = card != null ? req.Master.Row("charainfo", "heroinfo", "cid", card["id"].I()) : null;
				if (hero == null) {
					return Res.Err(ERR_NO_PARTY_IDX);
				}
				JsonObject regulation = req.Master.Row("regulationinfo", "regulationinfo", "regulation_id", regulationId);
				JsonObject lv = regulation?["lv"].AsObject();
				if (lv != null && (lv["range"].I() == 2 ? card["lv"].I() < lv["val"].I() : lv["range"].I() == 1 && card["lv"].I() > lv["val"].I())) {
					return Res.Err(ERR_CONDITION);
				}
				cost += hero["cost"].I();
			}
			return cost > u.costMax ? Res.Err(costOver) : null;
		}

		/// <summary>
		/// A run starts on square 1 of the route with party party_idx, at a battle level the difficulty
		/// allows; every revenant starts with full HP and its lives.
		/// </summary>
		static JsonObject Start(Req req)
		{
			if (OpenEvent(req) == 0) {
				return Res.Err(ERR_EVENT_FINISHED);
			}
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			int difficulty = req.Int("difficulty");
			int battleLv = req.Int("battle_lv");
			JsonObject diff = Difficulty(req, difficulty);
			if (diff == null || difficulty > run["difficulty_max"].I()) {
				return Res.Err(ERR_CONDITION);
			}
			JsonArray results = gb["results"].AsArray();
			int reached = difficulty < results.Count ? results[difficulty]["battle_lv"].I() : 0;
			if (battleLv < diff["battle_lv_start"].I() || battleLv > Math.Max(reached, diff["battle_lv_start"].I())) {
				return Res.Err(ERR_BATTLE_LV);
			}
			if (Count(gb["dice"].AsObject(), DiceId(req)) <= 0) {
				return Res.Err(ERR_NOT_DICE);
			}
			JsonArray party = req.User.deck["deck" + req.Int("party_idx")]?["party"] as JsonArray;
			if (party == null) {
				return Res.Err(ERR_NO_PARTY_IDX);
			}
			JsonObject refused = CheckParty(req, party, diff["regulation_id"].I(), ERR_NO_LEADER, ERR_DECK_COST_OVER);
			if (refused != null) {
				return refused;
			}
			run["difficulty_current"] = difficulty;
			run["battle_lv_current"] = battleLv;
			run["battle_lv_max_before"] = Math.Max(reached, diff["battle_lv_start"].I());
			run["battle_lv_max"] = run["battle_lv_max_before"].I();
			run["battle_status"] = 0;
			run["squares_current"] = 1;
			run["squares_step"] = new JsonArray();
			run["step"] = 0;
			run["retire_cnt"] = 0;
			run["bulging_eyes"] = 0;
			run["party"] = party.DeepClone();
			run["treasure"] = null;
			run["ability_id_list"] = new JsonArray();
			run["ability_status_list"] = new JsonArray();
			run["ability_over"] = 0;
			gb["cards"] = new JsonArray();
			gb["earns"] = new JsonObject { ["treasure"] = new JsonArray() };
			gb.Remove("enemyHp");
			if (difficulty < results.Count && results[difficulty]["result_rank"].I() < 0) {
				results[difficulty]["result_rank"] = 0;
			}
			return Data(req, Res.Ok().Body(Res.GREATBATTLE_CARD_LIST, Res.REPLACE, Cards(req, true)));
		}

		////////////////////////////////////////////////////////////////
		// The board
		////////////////////////////////////////////////////////////////
		// One die, 1 to 4 (the faces the dice roll shows); the run's dice count goes down by one.
		static JsonObject Dice(Req req)
		{
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			if (!Playing(run)) {
				return Res.Err(ERR_NO_USER_DATA);
			}
			if (Count(gb["dice"].AsObject(), DiceId(req)) <= 0) {
				return Res.Err(ERR_NOT_DICE);
			}
			if (req.Int("squares_id") != run["squares_current"].I()) {
				return Res.Err(ERR_SQUARES);
			}
			Add(gb["dice"].AsObject(), DiceId(req), -1);
			run["bulging_eyes"] = 1 + Random.Shared.Next(4);
			return Data(req, Res.Ok());
		}

		/// <summary>
		/// The piece stops on squares_id. An enemy not yet beaten answers the battle set-up (the enemy set,
		/// the party's cards and characters, what is left of the enemy from a lost battle and the wave it was
		/// lost in). Any other square is stepped on once: its treasure, event or dice are given.
		/// </summary>
		static JsonObject Entry(Req req)
		{
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			JsonObject square = Square(req, req.Int("squares_id"));
			if (!Playing(run)) {
				return Res.Err(ERR_NO_USER_DATA);
			}
			if (square == null) {
				return Res.Err(ERR_SQUARES);
			}
			int id = square["id"].I();
			run["squares_current"] = id;
			// The piece stopped: the roll that brought it is spent (the game's goal sends the end with no entry).
			run["bulging_eyes"] = 0;
			run["treasure"] = null;
			JsonObject answer = Res.Ok();
			if (square["enemy_id"].I() != 0 && !Stepped(run, id)) {
				answer["questInfo"] = QuestInfo(req, square);
				answer["enemyContinue"] = gb["enemyHp"] != null ? new JsonObject { ["wave_seq"] = gb["enemyWave"].I(), ["enemy"] = gb["enemyHp"].DeepClone() } : null;
			} else if (!Stepped(run, id)) {
				Step(req, square);
				if (square["treasure_id"].I() != 0) {
					GiveTreasure(req, answer, square);
				}
				if (square["event_id"].I() != 0) {
					Event(req, answer, square);
				}
				Add(gb["dice"].AsObject(), DiceId(req), square["dice_num"].I());
			}
			return Data(req, answer.Body(Res.GREATBATTLE_CARD_LIST, Res.OVERRIDE, Cards(req, false)));
		}

		// The stopped square is kept; step is how far along the route (in squares from the start to the
		// goal) the run has come, in percent.
		static void Step(Req req, JsonObject square)
		{
			JsonObject run = Run(req);
			run["squares_step"].AsArray().Add(new JsonObject { ["id"] = square["id"].I() });
			int done = Distance(req, Square(req, 1), square["id"].I());
			int rest = Distance(req, square, 0);
			run["step"] = Math.Max(run["step"].I(), done * 100 / Math.Max(1, done + rest));
		}

		// The fewest squares from one square to another (to a goal when the id is 0).
		static int Distance(Req req, JsonObject from, int to)
		{
			List<JsonObject> ring = new List<JsonObject> { from };
			for (int d = 0; ring.Count > 0 && d < 1000; d++) {
				if (ring.Any(s => to == 0 ? s["next_ids"].AsArray().Count == 0 : s["id"].I() == to)) {
					return d;
				}
				ring = ring.SelectMany(s => s["next_ids"].AsArray().Select(n => Square(req, n.I()))).Where(s => s != null).ToList();
			}
			return 0;
		}

		// The square's treasure (data/greatbattle.json "treasures") is given and kept for the result; token
		// items count up the event's points and pay the token rewards passed.
		static void GiveTreasure(Req req, JsonObject answer, JsonObject square)
		{
			JsonNode found = Table["treasures"][square["treasure_id"].I().ToString()];
			if (found == null) {
				return;
			}
			JsonObject detail = found.DeepClone().AsObject();
			if (detail["type"].I() == GREATBATTLE_ITEM) {
				AddItem(req, answer, detail["id"].I(), detail["val"].I());
			} else {
				Grant.Give(req, answer, detail.DeepClone().AsObject());
			}
			detail["treasure"] = square["treasure_type"].I();
			Run(req)["treasure"] = detail.DeepClone();
			State(req)["earns"]["treasure"].AsArray().Add(detail);
		}

		// An event item of the great battle; tokens pay the rewards (master "greatbattleTokenReward") passed.
		static void AddItem(Req req, JsonObject answer, int itemId, int cnt)
		{
			JsonObject items = State(req)["items"].AsObject();
			int before = Count(items, itemId);
			Add(items, itemId, cnt);
			JsonObject rewards = req.Master.Rows("greatbattleinfo", "greatbattleTokenReward").FirstOrDefault(t => t["token_id"].I() == itemId);
			foreach (JsonObject reward in rewards != null ? rewards["reward_list"].AsArray().OfType<JsonObject>() : new JsonObject[0]) {
				if (before < reward["token_val"].I() && reward["token_val"].I() <= before + cnt) {
					Grant.Give(req, answer, Grant.Detail(Kind((string)reward["type"]), reward["id"].I(), reward["val"].I()));
				}
			}
		}

		// A TreasureKind given by name in the master data ("item", "stone", "card" ...).
		static int Kind(string name)
		{
			string[] kinds = { "card", "card_rf", "card_lb", "item", "stone", "event_point", "material", "chara", "weapon" };
			return Array.IndexOf(kinds, name);
		}

		/// <summary>
		/// The square's event (master "greatbattleEvent"): "Hp" heals (or hurts) the party by odds of each
		/// one's HP, "TokenGrant" gives the points of the square at the run's battle level, "RevenantParam"
		/// gives the ability value as an item (beyond three, the player must drop one).
		/// </summary>
		static void Event(Req req, JsonObject answer, JsonObject square)
		{
			JsonObject ev = req.Master.Row("greatbattleinfo", "greatbattleEvent", "event_id", square["event_id"].I());
			JsonObject run = Run(req);
			switch (ev != null ? (string)ev["type"] : null) {
			case "Hp":
				foreach (JsonObject card in PartyCards(req)) {
					int max = req.User.Find(req.User.cards, "idx", card["idx"].L())["hp"].I();
					int hp = card["hp_current"].I();
					if (hp > 0) {
						card["hp_current"] = Math.Clamp((int)Math.Floor(hp + max * ev["odds"].GetValue<double>()), 1, max);
					}
				}
				break;
			case "TokenGrant":
				JsonObject dist = Setting(req)["token_distribution_list"].AsArray().OfType<JsonObject>().FirstOrDefault(d => d["lv"].I() == run["battle_lv_current"].I());
				int token = (int)Math.Floor((dist != null ? dist["val"].I() : 0) * square["rate"].GetValue<double>());
				AddItem(req, answer, ItemOfType(req, TOKEN_ITEM), token);
				break;
			case "RevenantParam":
				if (run["ability_id_list"].AsArray().Count >= ABILITY_MAX) {
					run["ability_over"] = 1;
					State(req)["pendingAbility"] = ev["value"].I();
				} else {
					run["ability_id_list"].AsArray().Add(ev["value"].I());
					run["ability_status_list"].AsArray().Add(AVAILABLE);
				}
				break;
			}
		}

		/// <summary>
		/// With too many items, item idx is dropped: one of those held, which the square's new item then
		/// takes the place of, or (idx past them) the new one.
		/// </summary>
		static JsonObject EntryAbility(Req req)
		{
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			int idx = req.Int("idx");
			if (run["ability_over"].I() == 0 || gb["pendingAbility"] == null) {
				return Res.Err(ERR_LACK_ITEM);
			}
			if (idx < run["ability_id_list"].AsArray().Count) {
				run["ability_id_list"][idx] = gb["pendingAbility"].I();
				run["ability_status_list"][idx] = AVAILABLE;
			}
			run["ability_over"] = 0;
			gb.Remove("pendingAbility");
			return Data(req, Res.Ok());
		}

		// The battle set-up as the quest entry answers it, with the run's party and the square's enemies
		// (data/greatbattle.json "enesets" by the square's enemy_id, the square's cid fighting),
		// made stronger by the run's battle level (master "greatbattleCorrection").
		static JsonObject QuestInfo(Req req, JsonObject square)
		{
			JsonObject correction = req.Master.Rows("greatbattleinfo", "greatbattleCorrection")
				.FirstOrDefault(c => c["correction_id"].I() == Setting(req)["correction_id"].I())?["corrections"].AsArray().OfType<JsonObject>()
				.FirstOrDefault(c => c["lv"].I() == Run(req)["battle_lv_current"].I());
			UserState u = req.User;
			JsonArray party = Run(req)["party"].AsArray();
			List<long> heroes = party.Select(m => m["hero"].L()).Where(x => x > 0).ToList();
			List<long> lives = party.Select(m => m["live"].L()).Where(x => x > 0).ToList();
			JsonArray cards = new JsonArray(u.cards.OfType<JsonObject>().Where(c => heroes.Contains(c["idx"].L())).Select(c => c.DeepClone()).ToArray());
			JsonArray charas = new JsonArray(u.charas.OfType<JsonObject>().Where(c => lives.Contains(c["idx"].L())).Select(c => c.DeepClone()).ToArray());
			JsonArray hero = new JsonArray(
				new JsonObject { ["type"] = Res.CARD_LIST, ["proc"] = Res.OVERRIDE, ["data"] = cards },
				new JsonObject { ["type"] = Res.CHARACTER_LIST, ["proc"] = Res.OVERRIDE, ["data"] = charas });
			JsonObject eneset = (Table["enesets"][square["enemy_id"].I().ToString()] ?? req.Master.Tables["enesets"]["default"]).DeepClone().AsObject();
			foreach (JsonObject enemy in eneset["wave"].AsArray().SelectMany(w => w["enemy"].AsArray()).OfType<JsonObject>()) {
				enemy["eneid"] = square["cid"].I() != 0 ? square["cid"].I() : enemy["eneid"].I();
			}
			return new JsonObject {
				["id"] = square["quest_id"].I(), ["eneset"] = eneset.ToJsonString(), ["hero"] = hero.ToJsonString(),
				["live"] = charas.ToJsonString(), ["timestamp"] = UserState.Now.ToString(),
				["stamina"] = 0, ["waveMax"] = eneset["wave"].AsArray().Count, ["partyIdx"] = 0,
				["rule"] = new JsonObject { ["strength_hp"] = correction?["hp"].GetValue<double>() ?? 1.0, ["strength_atk"] = correction?["atk"].GetValue<double>() ?? 1.0 },
			};
		}

		// The battle on the square begins (a rematch after a loss); the items chosen (ability_use) are used.
		static JsonObject EntryBattle(Req req)
		{
			JsonObject run = Run(req);
			JsonObject square = Square(req, req.Int("squares_id"));
			if (!Playing(run) || square == null || square["enemy_id"].I() == 0 || Stepped(run, square["id"].I())) {
				return Res.Err(ERR_ENTRY);
			}
			List<long> use = req.Longs("ability_use");
			JsonArray statuses = run["ability_status_list"].AsArray();
			for (int i = 0; i < use.Count && i < statuses.Count; i++) {
				if (use[i] > 0 && statuses[i].I() == AVAILABLE) {
					statuses[i] = USING;
				}
			}
			run["battle_status"] = 1;
			return Data(req, Res.Ok());
		}

		/// <summary>
		/// The party's HP after the battle is kept; a revenant that falls spends a life. A win steps on the square,
		/// gives its treasure and uses up the items in use; a loss keeps what is left of the enemy (each by its
		/// enemyIdx) and the wave it was lost in (wc, from 1) for the rematch and counts the retired revenants.
		/// </summary>
		static JsonObject Result(Req req)
		{
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			JsonObject square = Square(req, run["squares_current"].I());
			if (!Playing(run) || square == null || run["battle_status"].I() == 0) {
				return Res.Err(ERR_NO_USER_DATA);
			}
			foreach (JsonNode hp in JsonNode.Parse(req.Str("hero_hp") ?? "[]").AsArray()) {
				JsonObject card = req.User.Find(gb["cards"].AsArray(), "idx", hp["hero_idx"].L());
				if (card != null) {
					if (card["hp_current"].I() > 0 && hp["hp_current"].I() <= 0) {
						card["life_cnt"] = Math.Max(0, card["life_cnt"].I() - 1);
					}
					card["hp_current"] = Math.Max(0, hp["hp_current"].I());
					card["awakening"] = hp["awakening"].I();
				}
			}
			JsonObject answer = Res.Ok();
			if (req.Int("res") == WIN) {
				run["battle_status"] = 0;
				gb.Remove("enemyHp");
				Step(req, square);
				if (square["treasure_id"].I() != 0) {
					GiveTreasure(req, answer, square);
				}
				JsonArray ids = run["ability_id_list"].AsArray(), statuses = run["ability_status_list"].AsArray();
				for (int i = statuses.Count - 1; i >= 0; i--) {
					if (statuses[i].I() == USING) {
						ids.RemoveAt(i);
						statuses.RemoveAt(i);
					}
				}
			} else {
				gb["enemyHp"] = JsonNode.Parse(req.Str("enemy_hp") ?? "[]");
				gb["enemyWave"] = req.Int("wc");
				run["retire_cnt"] = run["retire_cnt"].I() + req.Int("retire_cnt");
			}
			return Data(req, req.User.AddStatus(answer).Body(Res.GREATBATTLE_CARD_LIST, Res.OVERRIDE, Cards(req, false)));
		}

		// A revenant down is brought back with full HP and its life for one revival item (master "greatbattleItem"
		// of type 2) of the run's items.
		static JsonObject RecoverLife(Req req)
		{
			JsonObject card = req.User.Find(State(req)["cards"].AsArray(), "idx", req.Long("cidx"));
			int item = ItemOfType(req, LIFE_ITEM);
			if (card == null || Count(State(req)["items"].AsObject(), item) <= 0) {
				return Res.Err(ERR_LACK_ITEM);
			}
			Add(State(req)["items"].AsObject(), item, -1);
			card["hp_current"] = req.User.Find(req.User.cards, "idx", card["idx"].L())["hp"].I();
			card["life_cnt"] = Math.Min(card["life_cnt_max"].I(), card["life_cnt"].I() + 1);
			return Data(req, Res.Ok().Body(Res.GREATBATTLE_CARD_LIST, Res.OVERRIDE, new JsonArray(card.DeepClone())));
		}

		////////////////////////////////////////////////////////////////
		// The party
		////////////////////////////////////////////////////////////////
		// One member of the run's party changes (deck_idx: hero_idx, live_idx).
		static JsonObject Parties(Req req)
		{
			JsonArray party = Run(req)["party"].AsArray().DeepClone().AsArray();
			int i = req.Int("deck_idx");
			while (party.Count <= i) party.Add(new JsonObject { ["live"] = -1, ["hero"] = -1 });
			party[i] = new JsonObject { ["live"] = req.Long("live_idx", -1), ["hero"] = req.Long("hero_idx", -1) };
			return SetParty(req, party).Body(Res.USER_DATA, Res.OVERRIDE, req.User.Player());
		}

		// The whole party of the run (hero_idx and live_idx in order).
		static JsonObject PartiesAll(Req req)
		{
			JsonArray party = new JsonArray();
			List<long> heroes = req.Longs("hero_idx"), lives = req.Longs("live_idx");
			for (int i = 0; i < Math.Max(heroes.Count, lives.Count); i++) {
				party.Add(new JsonObject { ["live"] = i < lives.Count ? lives[i] : -1, ["hero"] = i < heroes.Count ? heroes[i] : -1 });
			}
			return SetParty(req, party);
		}

		static JsonObject SetParty(Req req, JsonArray party)
		{
			JsonObject run = Run(req);
			JsonObject diff = Difficulty(req, run["difficulty_current"].I());
			if (!Playing(run) || diff == null) {
				return Res.Err(ERR_NO_USER_DATA);
			}
			JsonObject refused = CheckParty(req, party, diff["regulation_id"].I(), ERR_NO_LEADER, ERR_CARD_COST_OVER);
			if (refused != null) {
				return refused;
			}
			run["party"] = party;
			return Data(req, Res.Ok().Body(Res.GREATBATTLE_CARD_LIST, Res.OVERRIDE, Cards(req, false)));
		}

		////////////////////////////////////////////////////////////////
		// The end
		////////////////////////////////////////////////////////////////
		// Whether the last roll reaches a goal from the run's square (stopping where the board stops it).
		static bool ReachesGoal(Req req, JsonObject from, int pips)
		{
			if (from == null) return false;
			if (from["next_ids"].AsArray().Count == 0) return true;
			if (pips <= 0) return false;
			return from["next_ids"].AsArray().Any(n => {
				JsonObject next = Square(req, n.I());
				return next != null && (next["next_ids"].AsArray().Count == 0 || (next["force_stop"].I() != 1 && ReachesGoal(req, next, pips - 1)));
			});
		}

		/// <summary>
		/// The run ends (at the goal, or retired) and is paid: money and gacha points for the way come,
		/// at the goal the main rewards (master main_reward_list, each with its amount), the difficulty's clear
		/// bonus tokens (paying the token rewards they pass), the next difficulty and a higher battle level
		/// (the clear bonus when few revenants retired). The earnings (greatbattle_earns) are answered until
		/// another run.
		/// </summary>
		static JsonObject End(Req req)
		{
			JsonObject gb = State(req);
			JsonObject run = gb["run"].AsObject();
			JsonObject answer = Res.Ok();
			if (Playing(run)) {
				int difficulty = run["difficulty_current"].I();
				JsonObject diff = Difficulty(req, difficulty);
				bool goal = ReachesGoal(req, Square(req, run["squares_current"].I()), run["bulging_eyes"].I()) && run["battle_status"].I() == 0;
				int stops = run["squares_step"].AsArray().Count;
				int gold = stops * Table["goldPerStep"].I(), point = stops * Table["pointPerStep"].I();
				Grant.Give(req, answer, Grant.Detail(Grant.ITEM, MONEY, gold));
				Grant.Give(req, answer, Grant.Detail(Grant.ITEM, GACHA_COIN, point));
				JsonArray rewards = new JsonArray();
				JsonArray results = gb["results"].AsArray();
				JsonObject result = difficulty < results.Count ? results[difficulty].AsObject() : new JsonObject { ["result_rank"] = 0, ["battle_lv"] = 0 };
				if (goal) {
					run["step"] = 100;
					run["goal_cnt"] = run["goal_cnt"].I() + 1;
					foreach (JsonObject main in Setting(req)["main_reward_list"].AsArray().OfType<JsonObject>()) {
						JsonObject detail = Grant.Detail(Kind((string)main["type"]), main["id"].I(), main["val"].I());
						Grant.Give(req, answer, detail.DeepClone().AsObject());
						rewards.Add(detail);
					}
					AddItem(req, answer, ItemOfType(req, TOKEN_ITEM), diff["clear_bonus_token"].I());
					int bonus = diff["clear_bonus_battle_lv"].AsArray().OfType<JsonObject>()
						.Where(b => b["regulation_type"].I() == 1 && run["retire_cnt"].I() <= b["regulation_val"].I()).Sum(b => b["bonus"].I());
					int raised = Math.Min(diff["battle_lv_max"].I(), run["battle_lv_current"].I() + diff["clear_base_battle_lv"].I() + bonus);
					run["battle_lv_max"] = Math.Max(run["battle_lv_max_before"].I(), raised);
					result["result_rank"] = Math.Max(1, result["result_rank"].I());
					run["difficulty_max"] = Math.Min(Math.Max(run["difficulty_max"].I(), difficulty + 1), Setting(req)["difficulty_list"].AsArray().Count - 1);
				}
				result["battle_lv"] = Math.Max(result["battle_lv"].I(), run["battle_lv_max"].I());
				gb["lastEarns"] = new JsonObject {
					["step"] = run["step"].I(), ["battle_lv"] = run["battle_lv_max"].I(), ["point"] = point, ["gold"] = gold,
					["greatbattle_reward"] = rewards, ["treasure"] = gb["earns"]["treasure"].DeepClone(),
					["battle_lv_reward"] = new JsonArray(), ["fragment_items"] = new JsonArray(),
				};
				run["difficulty_current"] = -1;
				run["squares_current"] = 0;
				run["squares_step"] = new JsonArray();
				run["battle_status"] = 0;
				gb["cards"] = new JsonArray();
				req.User.AddStatus(answer);
			}
			if (gb["lastEarns"] == null) {
				return Res.Err(ERR_NO_USER_DATA);
			}
			return Data(req, answer.Set("greatbattle_earns", gb["lastEarns"].DeepClone()));
		}
	}
}
