// Stand-in for the game server: quests, dramas and battles (quest, daily battle, subjugation; raids in MapApi,
// fortune), continue and stamina recovery. A win pays out and opens the next quests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class QuestApi
	{
		// The game's QuestType numbers used here.
		const int HeroChara = 0, Main = 2, Free = 4, LiveChara = 9;
		internal const int Win = 1;
		// The gacha points a battle's energy makes, by its rank (QuestCurrent.Rank C, B, A, S), as PanelResult
		// shows them.
		static readonly float[] RankRates = { 1.0f, 1.3f, 1.6f, 2.0f };
		// A continue's price in stones, as the lose panel shows and checks it.
		const int ContinueStones = 10;
		// The stamina recovery's type of the drink of 10 (ITEMUSE_TYPE) and the AP a vial of it gives.
		const int Drink10 = 2;
		internal const int Drink10AP = 10;

		public static void Register(Router r)
		{
			r.Api("/tutorial/entry", req => Entry(req, TutorialQuest(req), "quest"));
			r.Api("/quest/entry_battle_quest", req => Entry(req, req.Int("qid"), "quest"));
			r.Api("/quest/entry_drama_quest", req => Entry(req, req.Int("qid"), "quest"));
			r.Api("/quest/result_battle_quest", req => Result(req, req.Int("qid")));
			r.Api("/quest/result_drama_quest", req => Result(req, req.Int("qid")));
			r.Api("/quest/drama", QuestDramas);
			r.Api("/quest/skip", req => Res.Ok());
			r.Api("/daily_battle/get", req => MapApi.EventList(req, "daily", Res.DAILY_BATTLE_LIST));
			r.Api("/daily_battle/entry", req => Entry(req, req.Int("id"), "daily"));
			r.Api("/daily_battle/result", req => Result(req, req.User.playQuest));
			r.Api("/subjugation/list", req => MapApi.EventList(req, "subjugation", Res.SUBJUGATION_LIST));
			r.Api("/subjugation/entry", req => Entry(req, req.Int("s_id"), "subjugation"));
			r.Api("/subjugation/result", req => Result(req, req.User.playQuest));
			r.Api("/user/continue", Continue);
			r.Api("/user/recover_ap", RecoverAP);
		}

		////////////////////////////////////////////////////////////////
		// Quest lists
		////////////////////////////////////////////////////////////////
		/// <summary>
		/// The open quests (QuestCurrent) as the main, character and other quest lists; the main list holds
		/// the main quests not yet cleared, the next one first; the character list the heroes' and partners' stories.
		/// </summary>
		public static void AddQuestLists(UserState u, JsonObject answer)
		{
			IEnumerable<JsonObject> quests = u.quests.OfType<JsonObject>();
			Func<JsonObject, bool> chara = q => q["type"].I() == HeroChara || q["type"].I() == LiveChara;
			answer.Body(Res.MAIN_QUEST_LIST, Res.REPLACE, List(quests.Where(q => q["type"].I() == Main && q["win_cnt"].I() == 0)))
				.Body(Res.CHARA_QUEST_LIST, Res.REPLACE, List(quests.Where(chara)))
				.Body(Res.OTHER_QUEST_LIST, Res.REPLACE, List(quests.Where(q => q["type"].I() != Main && !chara(q))));
		}

		static JsonArray List(IEnumerable<JsonObject> items)
		{
			return new JsonArray(items.Select(i => i.DeepClone()).ToArray());
		}

		public static JsonArray Finished(UserState u)
		{
			return u.finished.DeepClone().AsArray();
		}

		// The quest's digest (master "questdigest", one list per quest type), with its "type".
		static JsonObject Digest(Req req, int qid)
		{
			JsonArray lists = req.Master.Get("questdigest")["questdigest"].AsArray();
			for (int type = 0; type < lists.Count; type++) {
				JsonObject d = lists[type].AsArray().OfType<JsonObject>().FirstOrDefault(q => q["quest_id"].I() == qid);
				if (d != null) {
					d["type"] = type;
					return d;
				}
			}
			return null;
		}

		// During the tutorial the quest is the one the current step plays (tables.json "tutorialQuest").
		static int TutorialQuest(Req req)
		{
			JsonNode qid = req.Master.Tables["tutorialQuest"][req.Int("tid").ToString()];
			return qid != null ? qid.I() : 0;
		}

		////////////////////////////////////////////////////////////////
		// Entry and result
		////////////////////////////////////////////////////////////////
		/// <summary>
		/// Pays the stamina (in the city, area 1, search tickets; an event's difficulty "df" its own, while the
		/// difficulty may still be played today) and answers the battle set-up:
		/// "questInfo" with the enemy set, the party's cards and characters (as JSON text the game
		/// hashes) and a time stamp, and the quest's drama when it has one.
		/// </summary>
		internal static JsonObject Entry(Req req, int id, string mode)
		{
			UserState u = req.User;
			int cost = 0;
			JsonObject digest = mode == "quest" ? Digest(req, id) : null;
			if (digest != null) {
				cost = digest["stamina"].I();
			}
			JsonObject level = MapApi.Level(req, mode, id, req.Int("df"));
			if (level != null) {
				int limit = MapApi.DailyLimit(req, mode, id, req.Int("df"));
				if (limit != 0) {
					return Res.Err(limit);
				}
				cost = level["stamina"].I();
				u.playDifficulty = req.Int("df");
			}
			int recover = req.Master.Get("const")["stamina_recover"].I();
			if (digest != null && digest["area_id"].I() == 1) {
				if (u.searchPt < cost) {
					return Res.Err(Res.ERR_USER_NOT_ENOUGH_STAMINA);
				}
				u.searchPt -= cost;
			} else if (!u.UseStamina(cost, recover)) {
				return Res.Err(Res.ERR_USER_NOT_ENOUGH_STAMINA);
			}
			u.playQuest = id;
			u.playMode = mode;
			u.playParty = req.Int("pt");
			// A quest entered is played from its first chapter (-1, not yet played, becomes 0).
			JsonObject current = digest != null ? u.Find(u.quests, "id", id) : null;
			if (current != null) {
				current["stepNow"] = Math.Max(0, current["stepNow"].I());
			}

			JsonObject answer = Res.Ok().Body(Res.USER_DATA, Res.OVERRIDE, u.Player());
			JsonNode drama = req.Master.Tables["dramas"][id.ToString()];
			if (drama != null) {
				drama = drama.DeepClone();
				drama["dramaID"] = id;
				answer["drama"] = drama;
			}
			bool dramaOnly = digest != null && digest["kind_prm"] != null && digest["kind_prm"].I() == 0;
			if (!dramaOnly) {
				int pt = req.Int("pt");
				JsonArray party = u.deck["deck" + pt]?["party"] as JsonArray ?? new JsonArray();
				IEnumerable<long> heroes = party.Select(m => m["hero"].L()).Where(x => x >= 0);
				IEnumerable<long> lives = party.Select(m => m["live"].L()).Where(x => x >= 0);
				JsonArray cards = List(u.cards.OfType<JsonObject>().Where(c => heroes.Contains(c["idx"].L())));
				JsonArray charas = List(u.charas.OfType<JsonObject>().Where(c => lives.Contains(c["idx"].L())));
				JsonArray hero = new JsonArray(
					new JsonObject { ["type"] = Res.CARD_LIST, ["proc"] = Res.OVERRIDE, ["data"] = cards },
					new JsonObject { ["type"] = Res.CHARACTER_LIST, ["proc"] = Res.OVERRIDE, ["data"] = charas });
				// A tutorial step's lesson battle has its own enemies (tutorial.json "tutorialEnesets", by step).
				JsonNode eneset = (req.Args.ContainsKey("tid") ? req.Master.Tables["tutorialEnesets"][req.Int("tid").ToString()] : null)
					?? req.Master.Tables["enesets"][id.ToString()] ?? req.Master.Tables["enesets"]["default"];
				answer["questInfo"] = new JsonObject {
					["id"] = id, ["eneset"] = eneset.ToJsonString(), ["hero"] = hero.ToJsonString(),
					["live"] = charas.ToJsonString(), ["timestamp"] = UserState.Now.ToString(),
					["stamina"] = cost, ["waveMax"] = eneset["wave"].AsArray().Count, ["partyIdx"] = pt,
				};
			}
			return answer;
		}

		/// <summary>
		/// A win (res 1, or an OK drama) pays the quest's exp (to the user and the party's heroes), money
		/// and its reward once, moves the quest one chapter on (cleared at its digest's chapter_cnt; a free quest, won
		/// again and again, stays on its last chapter, whose level and drops the game shows), marks it
		/// cleared and opens the quests that follow it, not yet played (stepNow -1) (tables.json
		/// "questOpen"). A battle's rank is the number of bonus conditions met (rb0-rb2: none C, all three S;
		/// a drama sends none and is S, a skip keeps the rank given), the best kept; its energy (bp) times the rank's
		/// rate turns into gacha points.
		/// A loss gives back seven tenths of the stamina paid, as the game tells the user, kept past the maximum.
		/// </summary>
		internal static JsonObject Result(Req req, int qid, int skipRank = MapApi.RankS)
		{
			UserState u = req.User;
			int res = req.Int("res");
			JsonObject answer = Res.Ok();
			JsonObject earns = new JsonObject { ["exp"] = 0, ["gold"] = 0, ["treasure"] = new JsonArray() };
			JsonObject level = MapApi.Level(req, u.playMode, qid, u.playDifficulty);
			u.playQuest = 0;
			if (res == Win) {
				JsonObject digest = Digest(req, qid);
				int stamina = level != null ? level["stamina"].I() : digest != null ? digest["stamina"].I() : 5;
				int exp = stamina * 10;
				int gold = stamina * 50;
				bool battle = req.Args.ContainsKey("rb0");
				int rank = battle ? req.Int("rb0") + req.Int("rb1") + req.Int("rb2") : skipRank;
				u.AddExp(exp);
				u.AddItem(10, gold);
				u.AddItem(11, (int)(req.Int("bp") * RankRates[rank]));
				if (battle) {
					earns["bonus"] = new JsonObject { ["rb0"] = req.Int("rb0") == 1, ["rb1"] = req.Int("rb1") == 1, ["rb2"] = req.Int("rb2") == 1 };
				}
				earns["exp"] = exp;
				earns["gold"] = gold;
				earns["chara_exp"] = CardExp(req, exp, answer);
				JsonObject current = u.Find(u.quests, "id", qid);
				bool first = current == null || current["win_cnt"].I() == 0;
				if (current != null) {
					current["win_cnt"] = current["win_cnt"].I() + 1;
					current["result_rank"] = Math.Max(current["result_rank"].I(), rank);
					current["stepNow"] = Math.Min(digest["chapter_cnt"].I() - (digest["type"].I() == Free ? 1 : 0), Math.Max(0, current["stepNow"].I()) + 1);
				}
				if (first) {
					JsonNode reward = req.Master.Tables["questReward"][qid.ToString()];
					if (reward != null) {
						Grant.Give(req, answer, reward.DeepClone().AsObject());
						earns["quest_reward"] = reward.DeepClone();
					}
					if (digest != null && !u.finished.OfType<JsonObject>().Any(f => f["quest_id"].I() == qid)) {
						u.finished.Add(new JsonObject { ["quest_id"] = qid, ["quest_type"] = digest["type"].I() });
					}
					JsonNode open = req.Master.Tables["questOpen"][qid.ToString()];
					foreach (JsonNode next in open != null ? open.AsArray() : new JsonArray()) {
						JsonObject d = Digest(req, next.I());
						if (d != null && u.Find(u.quests, "id", next.I()) == null) {
							u.quests.Add(new JsonObject { ["id"] = next.I(), ["type"] = d["type"].I(), ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
						}
					}
				}
				earns["treasure"] = Drops(req, digest, answer);
				answer.Set("result_rank", rank);
				CountMissions(req, answer);
				UserApi.TutorialQuestWon(req, qid, answer);
			} else {
				// an event's difficulty gives back of its own stamina, as its screen tells the user
				JsonObject digest = Digest(req, qid);
				int paid = level != null ? level["stamina"].I() : digest != null && digest["area_id"].I() != 1 ? digest["stamina"].I() : 0;
				u.AddStamina(paid * 7 / 10, req.Master.Get("const")["stamina_recover"].I());
			}
			if (res == Win && level != null) {
				earns["quest_reward"] = MapApi.EventWon(req, answer, qid, level);
			} else if (res == Win) {
				MapApi.ChainStoryWon(req, answer, qid);
			}
			u.AddStatus(answer);
			AddQuestLists(u, answer);
			MapApi.AddChainStories(req, answer);
			return answer.Set("earns", earns).Set("finished_quest", Finished(u));
		}

		// Each hero of the party entered gets the quest's exp times the bonus the battle gave it for how it
		// fought (eb0, eb1 ... in the party's order); its exp table sets its level.
		static JsonArray CardExp(Req req, int exp, JsonObject answer)
		{
			UserState u = req.User;
			JsonArray party = u.deck["deck" + u.playParty]?["party"] as JsonArray ?? new JsonArray();
			JsonArray gained = new JsonArray(), cards = new JsonArray();
			foreach (JsonObject card in party.Select(m => u.Find(u.cards, "idx", m["hero"].L())).Where(c => c != null)) {
				int add = exp * req.Int("eb" + gained.Count, 1);
				PartyApi.SetExp(req, card, card["exp"].I() + add);
				gained.Add(add);
				cards.Add(card.DeepClone());
			}
			answer.Body(Res.CARD_LIST, Res.OVERRIDE, cards);
			return gained;
		}

		// One drop for each treasure the battle carried home (a "t" per treasure's owner): the quest's
		// drop list in turn, or a little money when it has none.
		static JsonArray Drops(Req req, JsonObject digest, JsonObject answer)
		{
			JsonArray drops = new JsonArray();
			JsonArray list = digest?["drop_item_list"] is JsonArray lists && lists.Count > 0 ? lists[0]["drop_item_ary"] as JsonArray : null;
			int count = req.Args.ContainsKey("t") ? req.Args["t"].Count : 0;
			for (int i = 0; i < count; i++) {
				JsonObject detail = list != null && list.Count > 0
					? Grant.Detail(list[i % list.Count]["drop_type"].I(), list[i % list.Count]["drop_id"].I(), 1)
					: Grant.Detail(Grant.ITEM, 10, 100);
				Grant.Give(req, answer, (JsonObject)detail.DeepClone());
				drops.Add(detail);
			}
			return drops;
		}

		// Quest-clearing missions (category 0) count a win; one that reaches its number is finished.
		static void CountMissions(Req req, JsonObject answer)
		{
			JsonArray changed = new JsonArray();
			foreach (JsonObject mission in req.User.missions.OfType<JsonObject>()) {
				JsonObject master = req.Master.Row("missionlist", "missionlist", "id", mission["mission_id"].L());
				if (master == null || master["category"].I() != 0 || mission["status"].I() != 1) continue;
				mission["num"] = mission["num"].I() + 1;
				if (mission["num"].I() >= master["num"].I()) mission["status"] = 2;
				changed.Add(mission.DeepClone());
			}
			answer.Body(Res.MISSION_LIST, Res.OVERRIDE, changed);
		}

		static JsonObject QuestDramas(Req req)
		{
			int qid = req.Int("qid");
			JsonNode drama = req.Master.Tables["dramas"][qid.ToString()];
			JsonArray list = new JsonArray();
			if (drama != null) {
				list.Add(new JsonObject { ["chapter"] = 1, ["drama"] = drama.DeepClone() });
			}
			return Res.Ok().Set("drama_list", list);
		}

		////////////////////////////////////////////////////////////////
		// Helpers, continue, stamina
		////////////////////////////////////////////////////////////////
		// Continuing a battle costs ten stones (PanelResultLose), or a stamina drink by type.
		static JsonObject Continue(Req req)
		{
			bool paid = req.Int("type") == 0 ? req.User.UseStones(ContinueStones) : Pay(req.User, req.Int("type"));
			if (!paid) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			return req.User.AddStatus(Res.Ok());
		}

		// Full stamina for a stone or a drink; the drink of 10 (type 0 stone, 1 drink, 2 the drink of 10, val of them)
		// gives 10 AP a vial.
		static JsonObject RecoverAP(Req req)
		{
			UserState u = req.User;
			int times = Math.Max(1, req.Int("val", 1));
			for (int i = 0; i < times; i++) {
				if (!Pay(u, req.Int("type"))) {
					return Res.Err(Res.ERR_NOT_ENOUGH);
				}
			}
			if (req.Int("type") == Drink10) {
				u.AddStamina(times * Drink10AP, req.Master.Get("const")["stamina_recover"].I());
			} else {
				u.stmRefillTime = UserState.Now;
			}
			return u.AddStatus(Res.Ok()).Set("recovery_val", u.staminaMax);
		}

		static bool Pay(UserState u, int type)
		{
			if (type == 0) {
				return u.UseStones(1);
			}
			int item = type == 1 ? 14 : 17;
			if (u.Item(item) < 1) {
				return false;
			}
			u.AddItem(item, -1);
			return true;
		}
	}
}
