// Stand-in for the game server: login (a new UUID creates the user), all of the user's data, the day
// change, the tutorial steps, flags, names, the account transfer and the Noah id.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class UserApi
	{
		// The game's TutorialManager.Step.TutorialEnd; from there on the tutorial counts as finished.
		const int TutorialEnd = 10;
		const int TutorialFinished = 1024;

		public static void Register(Router r)
		{
			r.Open("/user/login", Login);
			r.Open("/user/trans_account", TransAccount);
			r.Api("/user/all_data", AllData);
			r.Api("/user/day_proceed", DayProceed);
			r.Api("/user/set_flag", req => { req.User.clientFlag = req.Int("flag"); return PlayerOverride(req); });
			r.Api("/user/set_option", req => { req.User.optionFlag = req.Int("flag"); return PlayerOverride(req); });
			r.Api("/user/set_age", req => { req.User.year = req.Int("year"); req.User.month = req.Int("month"); return PlayerOverride(req); });
			r.Api("/user/rename", Rename);
			r.Api("/user/update_nid", req => { req.User.noahID = req.Str("nid"); return Res.Ok(); });
			r.Api("/user/get_account", GetAccount);
			r.Api("/user/set_password", SetPassword);
			r.Api("/user/incentive", Incentive);
			r.Api("/user/get_available_event", AvailableEvent);
			r.Api("/user/book", Book);
			r.Api("/tutorial", Tutorial);
			r.Api("/tutorial/extra", req => { req.User.extra_tutorial = req.Int("tid") + 1; return PlayerOverride(req); });
		}

		static JsonObject PlayerOverride(Req req)
		{
			return Res.Ok().Body(Res.USER_DATA, Res.OVERRIDE, req.User.Player());
		}

		static int Today { get { return (UserState.Now + 9 * 3600) / 86400; } }

		////////////////////////////////////////////////////////////////
		// Login
		////////////////////////////////////////////////////////////////
		static JsonObject Login(Req req)
		{
			string uuid = req.Str("uuid");
			if (string.IsNullOrEmpty(uuid)) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			if (req.Store.User == null || req.Store.User.uuid != uuid) {
				req.Store.User = req.User = NewUser(req, uuid);
			}
			UserState u = req.User;
			if (u.banned) {
				return Res.Err(Res.ERR_USER_BAN).Set("text", "このプレイヤーＩＤはご利用を停止しています");
			}
			u.sid = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			JsonArray bonus = DayChange(req);
			return Res.Ok().Set("sid", u.sid).Set("uid", u.uid).Set("news", string.Empty)
				.Set("login_bonus", bonus).Set("offset_sec", 0)
				.Set("dungeon_event", new JsonArray()).Set("shop_msg", string.Empty);
		}

		/// <summary>
		/// The first login of a day counts it and puts the day's login bonus (the entry of the bonus's
		/// calendar for this login count) into the present box; the calendar is shown once (null on
		/// later logins of the same day). Days count from the end of the tutorial (its last step logs
		/// in again).
		/// </summary>
		static JsonArray DayChange(Req req)
		{
			UserState u = req.User;
			if (u.lastLoginDay == Today || u.tutorial < TutorialFinished) {
				return null;
			}
			u.lastLoginDay = Today;
			u.loginTotal++;
			JsonObject bonus = req.Master.Table("loginBonus").AsObject();
			JsonArray days = bonus["bonus_data"].AsArray();
			int day = (u.loginTotal - 1) % days.Count;
			Grant.Present(u, (string)bonus["title"], (JsonObject)days[day].DeepClone());
			bonus["continuous"] = day + 1;
			return new JsonArray(bonus);
		}

		// The new user starts with tables.json "newUser": stones, items, one character and card in
		// party 1, the first places and quests open, the friend requests of other players ("offers").
		static UserState NewUser(Req req, string uuid)
		{
			JsonObject t = req.Master.Tables["newUser"].AsObject();
			UserState u = new UserState {
				uuid = uuid, uid = Random.Shared.Next(100000, 999999), open_id = Random.Shared.Next(100000000, 999999999),
				create_time = UserState.Now, stmRefillTime = UserState.Now,
				lv = t["lv"].I(), stoneGiven = t["stoneGiven"].I(), staminaMax = t["staminaMax"].I(),
				searchMax = t["searchMax"].I(), searchPt = t["searchMax"].I(), skipMax = t["skipMax"].I(),
				skipPt = t["skipMax"].I(), costMax = t["costMax"].I(), cardMax = t["cardMax"].I(),
				weaponMax = t["weaponMax"].I(), friendMax = t["friendMax"].I(), optionFlag = t["optionFlag"].I(),
				places = t["places"].DeepClone().AsArray(), quests = t["quests"].DeepClone().AsArray(),
				missions = t["missions"].DeepClone().AsArray(),
				offers = t["offers"].AsArray().Select(o => o.I()).ToList(),
			};
			foreach (var kv in t["items"].AsObject()) {
				u.items[int.Parse(kv.Key)] = kv.Value.I();
			}
			Req make = new Req { User = u, Master = req.Master };
			foreach (JsonNode cid in t["charas"].AsArray()) {
				u.charas.Add(Grant.NewChara(make, cid.I()));
			}
			foreach (JsonNode cid in t["cards"].AsArray()) {
				u.cards.Add(Grant.NewCard(make, cid.I()));
			}
			for (int i = 0; i < 9; i++) {
				JsonArray party = new JsonArray();
				for (int j = 0; j < 4; j++) {
					bool first = i == 0 && j == 0;
					party.Add(new JsonObject { ["live"] = first ? u.charas[0]["idx"].L() : -1, ["hero"] = first ? u.cards[0]["idx"].L() : -1 });
				}
				u.deck["deck" + i] = new JsonObject { ["party"] = party };
			}
			u.deck["nowDeckIdx"] = 0;
			return u;
		}

		/// <summary>All of the user's data, in the order the game applies it (the player first).</summary>
		static JsonObject AllData(Req req)
		{
			UserState u = req.User;
			JsonObject answer = Res.Ok()
				.Body(Res.USER_DATA, Res.REPLACE, u.Player())
				.Body(Res.CHARACTER_LIST, Res.REPLACE, u.charas.DeepClone())
				.Body(Res.CARD_LIST, Res.REPLACE, u.cards.DeepClone())
				.Body(Res.WEAPON_LIST, Res.REPLACE, u.weapons.DeepClone())
				.Body(Res.ITEM_LIST, Res.REPLACE, u.ItemList())
				.Body(Res.STONE_CNT, Res.REPLACE, u.StoneCnt())
				.Body(Res.USER_DECK, Res.REPLACE, u.deck.DeepClone())
				.Body(Res.GAME_DATA, Res.REPLACE, new JsonObject { ["global"] = req.Master.Table("global") })
				.Body(Res.TMP_DATA, Res.REPLACE, u.TmpData())
				.Body(Res.PLACE_LIST, Res.REPLACE, u.places.DeepClone())
				.Body(Res.USER_PARAM, Res.REPLACE, OfferedCount(u))
				.Body(Res.MISSION_LIST, Res.REPLACE, u.missions.DeepClone())
				.Body(Res.USER_CORE_DATA, Res.REPLACE, u.CoreList())
				.Body(Res.USER_FRAGMENT_LIST, Res.REPLACE, u.fragments.DeepClone())
				.Body(Res.GACHA_LIST, Res.REPLACE, LotteryApi.SimpleList(req));
			QuestApi.AddQuestLists(u, answer);
			MapApi.AddChainStories(req, answer);
			GreatBattleApi.AddData(req, answer);
			return answer.Set("finished_quest", QuestApi.Finished(u)).Set("eventList", req.Master.Table("eventList"))
				.Set("not_received_greatbattle_id", -1);
		}

		// The count of requests to the user that the main menu shows (the game's FriendOfferedCount).
		internal static JsonObject OfferedCount(UserState u)
		{
			return new JsonObject { ["friend_offered"] = new JsonObject { ["cnt"] = u.offers.Count, ["validtime"] = UserState.Now + 3600 } };
		}

		// A new day since the last login: counted like a login; the same day: nothing changed.
		static JsonObject DayProceed(Req req)
		{
			if (req.User.lastLoginDay == Today) {
				return Res.Err(Res.ERR_API_NOT_MODIFIED);
			}
			DayChange(req);
			return Res.Ok().Body(Res.USER_DATA, Res.OVERRIDE, req.User.Player()).Body(Res.TMP_DATA, Res.REPLACE, req.User.TmpData());
		}

		////////////////////////////////////////////////////////////////
		// Tutorial
		////////////////////////////////////////////////////////////////
		/// <summary>
		/// Step tid is done: the user moves to the next step (past TutorialEnd the tutorial is
		/// finished). A name given is stored; at the lottery step the tutorial's draw is made; a
		/// party sent (l0/h0) is stored as party 1. tables.json "tutorialRewards" gives what each step adds.
		/// </summary>
		static JsonObject Tutorial(Req req)
		{
			UserState u = req.User;
			int tid = req.Int("tid");
			JsonObject answer = Res.Ok();
			string name = req.Str("name");
			if (name != null) {
				if (name.Trim().Length == 0 || name.Length > 12) return Res.Err(Res.ERR_USER_INVALID_NAME);
				u.name = name;
				u.heroName = req.Str("hero") ?? u.heroName;
			}
			if (req.Args.ContainsKey("l0")) {
				PartyApi.StoreParty(u, 0, req.Longs("l0"), req.Longs("h0"));
				answer.Body(Res.USER_DECK, Res.REPLACE, u.deck.DeepClone());
			}
			if (u.tutorial == tid) {
				StepDone(req, answer);
			}
			return answer.Body(Res.USER_DATA, Res.OVERRIDE, u.Player());
		}

		/// <summary>
		/// A win of the quest that the current step plays (tables.json "tutorialQuest": the prologue's
		/// battle, the dramas, the tutorial battles) finishes that step, as /tutorial does for the others.
		/// </summary>
		public static void TutorialQuestWon(Req req, int qid, JsonObject answer)
		{
			JsonNode quest = req.Master.Tables["tutorialQuest"][req.User.tutorial.ToString()];
			if (quest != null && quest.I() == qid) {
				StepDone(req, answer);
			}
		}

		// The current step's rewards are given and the user moves to the next step.
		static void StepDone(Req req, JsonObject answer)
		{
			UserState u = req.User;
			JsonNode rewards = req.Master.Tables["tutorialRewards"][u.tutorial.ToString()];
			if (rewards != null) {
				foreach (JsonObject detail in rewards.AsArray().OfType<JsonObject>()) {
					Grant.Give(req, answer, (JsonObject)detail.DeepClone());
				}
			}
			u.tutorial = u.tutorial >= TutorialEnd ? TutorialFinished : u.tutorial + 1;
			OpenPlaces(req, answer);
		}

		// The places of the quests open to the user open with them (a quest's digest names its area and place), as the
		// tutorial's steps move on to the past town's quests.
		static void OpenPlaces(Req req, JsonObject answer)
		{
			UserState u = req.User;
			int opened = 0;
			foreach (JsonObject quest in req.Master.Get("questdigest")["questdigest"].AsArray().SelectMany(list => list.AsArray().OfType<JsonObject>())) {
				if (u.Find(u.quests, "id", quest["quest_id"].L()) == null) continue;
				JsonObject area = u.Find(u.places, "area_id", quest["area_id"].L());
				if (area == null) u.places.Add(area = new JsonObject { ["area_id"] = quest["area_id"].I(), ["place_id"] = new JsonArray() });
				JsonArray places = area["place_id"].AsArray();
				if (!places.Any(p => p.I() == quest["place_id"].I())) {
					places.Add(quest["place_id"].I());
					opened++;
				}
			}
			if (opened > 0) answer.Body(Res.PLACE_LIST, Res.REPLACE, u.places.DeepClone());
		}

		static JsonObject Rename(Req req)
		{
			string name = req.Str("name");
			string hero = req.Str("hero");
			if ((name != null && (name.Trim().Length == 0 || name.Length > 12)) || (hero != null && hero.Trim().Length == 0)) {
				return Res.Err(Res.ERR_USER_INVALID_NAME);
			}
			req.User.name = name ?? req.User.name;
			req.User.heroName = hero ?? req.User.heroName;
			return PlayerOverride(req);
		}

		////////////////////////////////////////////////////////////////
		// Account transfer
		////////////////////////////////////////////////////////////////
		static JsonObject GetAccount(Req req)
		{
			UserState u = req.User;
			if (u.account == null) {
				u.account = u.open_id.ToString();
			}
			return Res.Ok().Set("account", u.account).Set("pass_validtime", u.pass_validtime);
		}

		// A password lets the account move to another device for seven days.
		static JsonObject SetPassword(Req req)
		{
			string pass = req.Str("pass");
			if (string.IsNullOrEmpty(pass) || pass.Length < 4) {
				return Res.Err(Res.ERR_USER_INVALID_PASSWORD);
			}
			req.User.password = pass;
			req.User.pass_validtime = UserState.Now + 7 * 86400;
			return Res.Ok().Set("pass_validtime", req.User.pass_validtime);
		}

		static JsonObject TransAccount(Req req)
		{
			UserState u = req.Store.User;
			if (u == null || u.account == null || u.account != req.Str("id")) {
				return Res.Err(Res.ERR_USER_NON_EXIST_ACCOUNT);
			}
			if (u.password == null || u.password != req.Str("pass")) {
				return Res.Err(Res.ERR_USER_INVALID_PASSWORD);
			}
			if (u.pass_validtime < UserState.Now) {
				return Res.Err(Res.ERR_USER_EXPIRED_PASSWORD);
			}
			u.uuid = req.Str("uuid");
			u.password = null;
			u.pass_validtime = 0;
			return Res.Ok();
		}

		////////////////////////////////////////////////////////////////
		// Events, incentives, the book
		////////////////////////////////////////////////////////////////
		// An incentive of a kind is given once, into the present box.
		static JsonObject Incentive(Req req)
		{
			string type = req.Str("type") ?? string.Empty;
			if (req.User.incentives.ContainsKey(type)) {
				return Res.Err(Res.ERR_USER_FINISH_INCENTIVE);
			}
			req.User.incentives[type] = UserState.Now;
			foreach (JsonObject detail in req.Master.Table("incentiveReward").AsArray().OfType<JsonObject>()) {
				Grant.Present(req.User, type, (JsonObject)detail.DeepClone());
			}
			return Res.Ok().Body(Res.TMP_DATA, Res.REPLACE, req.User.TmpData());
		}

		static JsonObject AvailableEvent(Req req)
		{
			JsonObject answer = Res.Ok().Set("eventList", req.Master.Table("eventList")).Set("nextUpdateTime", UserState.Now + 3600);
			QuestApi.AddQuestLists(req.User, answer);
			MapApi.AddChainStories(req, answer);
			return answer;
		}

		// Finished quests and the cards owned, for the book: a row (CardProgress) per card kind, with the highest
		// level of its copies, its character episode's (type 0, HeroChara) quests open to the user and the skills its
		// copies learned.
		static JsonObject Book(Req req)
		{
			UserState u = req.User;
			JsonArray cards = new JsonArray(u.cards.OfType<JsonObject>().GroupBy(c => c["id"].I()).Select(copies => {
				JsonArray quests = MapApi.EpisodeQuests(req, copies.Key, 0);
				return (JsonNode)new JsonObject {
					["cid"] = copies.Key, ["lv"] = copies.Max(c => c["lv"].I()),
					["quest"] = new JsonArray(quests.Where(q => u.Find(u.quests, "id", q.L()) != null).Select(q => (JsonNode)q.I()).ToArray()),
					["skillid"] = new JsonArray(copies.SelectMany(c => c["skillid"].AsArray()).Select(s => s.I()).Distinct().Select(s => (JsonNode)s).ToArray()),
				};
			}).ToArray());
			return Res.Ok().Set("finished_quest", QuestApi.Finished(u)).Set("card_list", cards);
		}
	}
}
