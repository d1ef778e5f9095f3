// Stand-in for the game server: the map's own answers (the city's fortune telling, the raids, the keys
// that open them, their battles and skips, the difficulties of the events and their wins of a day, the chain
// stories' progress and the conditions of their next chapter, a hero's quests opened when the hero joins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class MapApi
	{
		// The fortune teller (character 11) reads a fortune for three search tickets.
		const int FortuneTeller = 11, FortuneTickets = 3;
		// The ranks (QuestCurrent.Rank): none, B (the least a skip asks for), S.
		internal const int RankNone = -1, RankB = 1, RankS = 3;
		// The game's errors for a daily battle or subjugation not to be played now (its name "is not held now", back to
		// time drive), answered for a difficulty already won as often as it may be today.
		const int ErrDailyBattleEventFinished = 3502, ErrSubjugationEventFinished = 3302;
		// The game's QuestType of a hero's quests and QDCondition.Type of a hero asked for.
		const int HeroChara = 0, CondHero = 1;

		// Each event's table (data/map.json) and the key of its id, by the mode it is played in.
		static readonly Dictionary<string, string[]> Events = new Dictionary<string, string[]> {
			["daily"] = new[] { "dailyBattleList", "id" }, ["subjugation"] = new[] { "subjugationList", "subjugation_id" },
			["raid"] = new[] { "raidList", "raid_id" },
		};

		public static void Register(Router r)
		{
			r.Api("/fortune/normal", Fortune);
			r.Api("/raid/list", Raids);
			r.Api("/raid/get_data", Raids);
			r.Api("/raid/unlock", RaidUnlock);
			r.Api("/raid/entry", RaidEntry);
			r.Api("/raid/result", RaidResult);
			r.Api("/raid/skipEntry", RaidSkip);
			r.Api("/quest/finished_conditions", FinishedConditions);
		}

		/// <summary>
		/// Each chain story's progress (the master chainstoryinfo): how many of its episode's quests the user
		/// has cleared.
		/// </summary>
		public static void AddChainStories(Req req, JsonObject answer)
		{
			JsonArray progress = new JsonArray();
			foreach (JsonObject story in req.Master.Rows("chainstoryinfo", "chainstoryinfo")) {
				JsonArray quests = EpisodeQuests(req, story["story_id"].I(), story["type"].I());
				int cleared = quests.Count(q => req.User.finished.OfType<JsonObject>().Any(f => f["quest_id"].I() == q.I()));
				progress.Add(new JsonObject { ["story_id"] = story["story_id"].I(), ["clear_cnt"] = cleared });
			}
			answer.Body(Res.CHAINSTORY_INFO, Res.REPLACE, progress);
		}

		// The quests of an episode (the master episodeinfo of the id and type): a chain story's, a hero's.
		internal static JsonArray EpisodeQuests(Req req, int id, int type)
		{
			JsonObject episodes = req.Master.Rows("episodeinfo", "episodeinfo").FirstOrDefault(e => e["id"].I() == id && e["type"].I() == type);
			return episodes?["episode"]?[0]?["quest"] as JsonArray ?? new JsonArray();
		}

		/// <summary>
		/// A chain story's quest won for the first time: the story's special reward for the number of its quests now
		/// cleared is given (the game shows it as got).
		/// </summary>
		internal static void ChainStoryWon(Req req, JsonObject answer, int qid)
		{
			UserState u = req.User;
			if (u.Find(u.quests, "id", qid)?["win_cnt"].I() != 1) {
				return;
			}
			foreach (JsonObject story in req.Master.Rows("chainstoryinfo", "chainstoryinfo")) {
				JsonArray quests = EpisodeQuests(req, story["story_id"].I(), story["type"].I());
				if (!quests.Any(q => q.I() == qid)) {
					continue;
				}
				int cleared = quests.Count(q => u.finished.OfType<JsonObject>().Any(f => f["quest_id"].I() == q.I()));
				foreach (JsonObject reward in story["special_reward"].AsArray().OfType<JsonObject>().Where(r => r["clear_cnt"].I() == cleared)) {
					Grant.Give(req, answer, Grant.Detail(reward["type"].I(), reward["id"].I(), reward["val"].I()));
				}
			}
		}

		/// <summary>
		/// A hero who joins (a new card) opens the hero's quests that ask for no more than the hero at level 1 (the
		/// bond's first quest; later ones ask for a higher level).
		/// </summary>
		public static void OpenHeroQuests(Req req, int cid)
		{
			UserState u = req.User;
			foreach (JsonObject quest in req.Master.Get("questdigest")["questdigest"][HeroChara].AsArray().OfType<JsonObject>()) {
				JsonArray conds = quest["conditions"].AsArray();
				bool joins = conds.Count > 0 && conds.All(c => c["type"].I() == CondHero && c["id"].I() == cid && c["val"].I() <= 1);
				if (joins && u.Find(u.quests, "id", quest["quest_id"].I()) == null) {
					u.quests.Add(new JsonObject { ["id"] = quest["quest_id"].I(), ["type"] = HeroChara, ["win_cnt"] = 0, ["stepNow"] = -1, ["result_rank"] = -1 });
				}
			}
		}

		/// <summary>
		/// The conditions of a quest (its digest's "conditions") the user has met: a quest cleared, a
		/// character owned at the level asked for.
		/// </summary>
		static JsonObject FinishedConditions(Req req)
		{
			UserState u = req.User;
			JsonObject digest = req.Master.Get("questdigest")["questdigest"].AsArray().OfType<JsonArray>()
				.SelectMany(list => list.OfType<JsonObject>()).FirstOrDefault(q => q["quest_id"].I() == req.Int("qid"));
			JsonArray met = new JsonArray();
			foreach (JsonObject cond in (digest?["conditions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()) {
				bool done = cond["type"].I() == 0
					? u.finished.OfType<JsonObject>().Any(f => f["quest_id"].I() == cond["id"].I())
					: u.charas.OfType<JsonObject>().Any(c => c["id"].I() == cond["id"].I() && c["lv"].I() >= cond["val"].I());
				if (done) {
					met.Add(cond.DeepClone());
				}
			}
			return Res.Ok().Set("finishedConditions", met);
		}

		/// <summary>
		/// The raids (data/map.json "raidList"), each with the opening the user's keys gave it while it lasts,
		/// and those openings.
		/// </summary>
		static JsonObject Raids(Req req)
		{
			UserState u = req.User;
			JsonArray raids = req.Master.Table("raidList").AsArray();
			JsonArray unlocks = new JsonArray();
			foreach (JsonObject raid in raids.OfType<JsonObject>()) {
				foreach (JsonObject level in (raid["eneset_list"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()) {
					int wins;
					if (u.raidWins.TryGetValue(RaidLevel(raid["raid_id"].I(), level["difficulty"].I()), out wins)) {
						level["win_cnt"] = wins;
						level["result_rank"] = u.raidWins.GetValueOrDefault(EventLevel("raid", raid["raid_id"].I(), level["difficulty"].I()), RankNone);
						level["max_result_rank"] = level["result_rank"].I();
					}
				}
				int end;
				if (u.raidUnlocks.TryGetValue(raid["raid_id"].I(), out end) && UserState.Now < end) {
					raid["unlock_data"] = new JsonObject { ["start"] = u.raidUnlockStarts.GetValueOrDefault(raid["raid_id"].I(), end - raid["key_time"].I() * 60), ["end"] = end };
					unlocks.Add(new JsonObject { ["raid_id"] = raid["raid_id"].I(), ["unlock_limit"] = end });
				}
			}
			return Res.Ok().Body(Res.RAID_LIST, Res.REPLACE, raids).Body(Res.RAID_UNLOCK, Res.REPLACE, unlocks);
		}

		/// <summary>The raid's keys (key kind and count asked for) open it for its key time (minutes a key).</summary>
		static JsonObject RaidUnlock(Req req)
		{
			UserState u = req.User;
			int key = req.Int("key");
			int num = req.Int("num");
			JsonObject raid = req.Master.Table("raidList").AsArray().OfType<JsonObject>().FirstOrDefault(r => r["raid_id"].I() == req.Int("rid"));
			if (raid == null) {
				return Res.Err(Res.ERR_EVENT_NOT_FOUND);
			}
			if (num < raid["key_num"].I() || u.Item(key) < num) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(key, -num);
			int end = UserState.Now + num * raid["key_time"].I() * 60;
			// The opening counts from the second before: the game's clock, set at login in whole seconds, may lag by one.
			int start = UserState.Now - 1;
			u.raidUnlocks[raid["raid_id"].I()] = end;
			u.raidUnlockStarts[raid["raid_id"].I()] = start;
			JsonObject unlock = new JsonObject { ["key_num"] = num, ["start"] = start, ["end"] = end, ["next_start"] = 0 };
			return u.AddStatus(Raids(req)).Set("unlock_data", unlock);
		}

		// A raid's difficulty as the user's state keeps its wins.
		static string RaidLevel(int raid, int difficulty)
		{
			return raid + "/" + difficulty;
		}

		/// <summary>A raid's battle at a difficulty (kept for its result), for the difficulty's stamina.</summary>
		static JsonObject RaidEntry(Req req)
		{
			return QuestApi.Entry(req, req.Int("rid"), "raid");
		}

		// The stamina of a raid's difficulty (its eneset's "stamina"), paid.
		static bool PayRaid(Req req, int raid, int difficulty)
		{
			JsonObject level = Level(req, "raid", raid, difficulty);
			int cost = level != null ? level["stamina"].I() : 0;
			return req.User.UseStamina(cost, req.Master.Get("const")["stamina_recover"].I());
		}

		// The event (data/map.json) of the mode and id, or null for a quest.
		static JsonObject Event(Req req, string mode, int id)
		{
			string[] ev;
			if (mode == null || !Events.TryGetValue(mode, out ev)) {
				return null;
			}
			return req.Master.Table(ev[0]).AsArray().OfType<JsonObject>().FirstOrDefault(e => e[ev[1]].I() == id);
		}

		/// <summary>The difficulty (an eneset of its list) of the event played in the mode, or null for a quest.</summary>
		internal static JsonObject Level(Req req, string mode, int id, int difficulty)
		{
			JsonObject ev = Event(req, mode, id);
			return ev?["eneset_list"].AsArray().OfType<JsonObject>().FirstOrDefault(l => l["difficulty"].I() == difficulty);
		}

		// An event's difficulty as the user's state keeps the best rank it was won at ("daily:1/0"), and a daily
		// battle's or subjugation's wins of the day (of the last login: "daily:1/0@DAY"; other days' are dropped).
		static string EventLevel(string mode, int id, int difficulty)
		{
			return mode + ":" + RaidLevel(id, difficulty);
		}

		static int WinsToday(UserState u, string mode, int id, int difficulty)
		{
			int wins;
			return u.raidWins.TryGetValue(EventLevel(mode, id, difficulty) + "@" + u.lastLoginDay, out wins) ? wins : 0;
		}

		/// <summary>
		/// The game's error when a daily battle's or subjugation's difficulty has been won its "max_win_cnt"
		/// times today, else 0.
		/// </summary>
		internal static int DailyLimit(Req req, string mode, int id, int difficulty)
		{
			JsonObject level = Level(req, mode, id, difficulty);
			if (mode == "raid" || level == null || WinsToday(req.User, mode, id, difficulty) < level["max_win_cnt"].I()) {
				return 0;
			}
			return mode == "daily" ? ErrDailyBattleEventFinished : ErrSubjugationEventFinished;
		}

		/// <summary>
		/// A won event's difficulty (at the rank the result answers): a daily battle's or subjugation's win counts
		/// for the day; the difficulty's own reward is given the first time it is won at the rank its event asks
		/// for (clear_type 1: S), which the game shows as the first clear's reward. Answers the reward given, or null.
		/// </summary>
		internal static JsonNode EventWon(Req req, JsonObject answer, int id, JsonObject level)
		{
			UserState u = req.User;
			string key = EventLevel(u.playMode, id, u.playDifficulty);
			if (u.playMode != "raid") {
				foreach (string old in u.raidWins.Keys.Where(k => k.StartsWith(u.playMode + ":") && k.Contains('@') && !k.EndsWith("@" + u.lastLoginDay)).ToList()) {
					u.raidWins.Remove(old);
				}
				u.raidWins[key + "@" + u.lastLoginDay] = WinsToday(u, u.playMode, id, u.playDifficulty) + 1;
			}
			int rank = answer["result_rank"].I(), asked = Event(req, u.playMode, id)["clear_type"].I() == 1 ? RankS : 0, best;
			bool won = u.raidWins.TryGetValue(key, out best);
			if (!won || rank > best) {
				u.raidWins[key] = rank;
			}
			if (rank < asked || won && best >= asked) {
				return null;
			}
			Grant.Give(req, answer, level["reward"].DeepClone().AsObject());
			return level["reward"].DeepClone();
		}

		/// <summary>
		/// The daily battles or subjugations (data/map.json), each difficulty with its wins of today and the best
		/// rank it was won at.
		/// </summary>
		internal static JsonObject EventList(Req req, string mode, int body)
		{
			string[] ev = Events[mode];
			JsonArray events = req.Master.Table(ev[0]).AsArray();
			foreach (JsonObject e in events.OfType<JsonObject>()) {
				foreach (JsonObject level in e["eneset_list"].AsArray().OfType<JsonObject>()) {
					int best;
					level["win_cnt"] = WinsToday(req.User, mode, e[ev[1]].I(), level["difficulty"].I());
					if (req.User.raidWins.TryGetValue(EventLevel(mode, e[ev[1]].I(), level["difficulty"].I()), out best)) {
						level["result_rank"] = best;
						level["max_result_rank"] = best;
					}
				}
			}
			return Res.Ok().Body(body, Res.REPLACE, events);
		}

		/// <summary>A raid's result as a quest's; a win counts for the raid's difficulty and gives its drops.</summary>
		static JsonObject RaidResult(Req req)
		{
			int raid = req.User.playQuest;
			if (req.Int("res") == QuestApi.Win) {
				RaidWon(req.User, raid, req.User.playDifficulty);
			}
			return RaidDrops(req, QuestApi.Result(req, raid), raid);
		}

		/// <summary>
		/// A raid won gives one of each drop of its difficulty (its "drop_item_list": the raid's fragment), which the
		/// game counts from the user's fragments; the cards that fragments made are the earnings' "fragment_items".
		/// </summary>
		static JsonObject RaidDrops(Req req, JsonObject answer, int raid)
		{
			JsonObject level = Level(req, "raid", raid, req.User.playDifficulty);
			JsonArray drops = level?["drop_item_list"] is JsonArray lists && lists.Count > 0 ? lists[0]["drop_item_ary"] as JsonArray : null;
			if (req.Int("res") != QuestApi.Win || drops == null) {
				return answer;
			}
			JsonArray made = new JsonArray();
			foreach (JsonObject drop in drops.OfType<JsonObject>()) {
				Grant.Fragment(req, answer, drop["drop_id"].I(), 1, made);
			}
			answer["earns"]["fragment_items"] = made;
			return answer;
		}

		static void RaidWon(UserState u, int raid, int difficulty)
		{
			int wins;
			u.raidWins.TryGetValue(RaidLevel(raid, difficulty), out wins);
			u.raidWins[RaidLevel(raid, difficulty)] = wins + 1;
		}

		/// <summary>
		/// A skip (a difficulty the user has won before at B or better, the raid list's best rank) spends skip points
		/// and the difficulty's stamina and counts as a won raid at that best rank, with its drops.
		/// </summary>
		static JsonObject RaidSkip(Req req)
		{
			UserState u = req.User;
			int raid = req.Int("rid"), difficulty = req.Int("df");
			int num = Math.Max(1, req.Int("num"));
			int rank = u.raidWins.GetValueOrDefault(EventLevel("raid", raid, difficulty), RankNone);
			if (rank < RankB) {
				return Res.Err(Res.ERR_RAID_SKIP_MIN_RANK);
			}
			if (u.skipPt < num) {
				return Res.Err(Res.ERR_USER_ENOUGH_SKIP_PT);
			}
			if (!PayRaid(req, raid, difficulty)) {
				return Res.Err(Res.ERR_USER_NOT_ENOUGH_STAMINA);
			}
			u.skipPt -= num;
			u.playMode = "raid";
			u.playDifficulty = difficulty;
			RaidWon(u, raid, difficulty);
			req.Args["res"] = new System.Collections.Generic.List<string> { QuestApi.Win.ToString() };
			return RaidDrops(req, QuestApi.Result(req, raid, rank), raid);
		}

		/// <summary>
		/// Today's fortune: one of data/map.json "fortune", drawn by its weight, told by the fortune
		/// teller as a drama; its reward is given.
		/// </summary>
		static JsonObject Fortune(Req req)
		{
			UserState u = req.User;
			if (u.searchPt < FortuneTickets) {
				return Res.Err(Res.ERR_USER_NOT_ENOUGH_STAMINA);
			}
			u.searchPt -= FortuneTickets;
			JsonObject[] fortunes = req.Master.Table("fortune").AsArray().OfType<JsonObject>().ToArray();
			int draw = Random.Shared.Next(fortunes.Sum(f => f["weight"].I()));
			JsonObject fortune = fortunes.First(f => (draw -= f["weight"].I()) < 0);
			JsonObject reward = fortune["reward"].DeepClone().AsObject();
			JsonObject answer = Res.Ok();
			Grant.Give(req, answer, (JsonObject)reward.DeepClone());
			string teller = req.Master.Row("charainfo", "liveinfo", "cid", FortuneTeller)["name"].ToString();
			JsonObject drama = new JsonObject {
				["chapter"] = 1, ["charaList"] = new JsonArray("0," + FortuneTeller + "," + teller),
				["opening"] = new JsonArray(teller + "," + FortuneTeller + "," + fortune["text"] + ",C,0"),
				["ending"] = new JsonArray(), ["battleDrama"] = new JsonArray(), ["ver"] = 1,
			};
			return answer.Body(Res.USER_DATA, Res.OVERRIDE, u.Player()).Set("drama", drama).Set("quest_reward", reward);
		}
	}
}
