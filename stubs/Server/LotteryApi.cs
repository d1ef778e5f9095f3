// Stand-in for the game server: the gacha (data/lottery.json: the open gachas and their buttons; the
// cards drawn come from the master gachainfo), the present box (receiving gives the reward) and
// mission rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class LotteryApi
	{
		// The game's GachaButtonInfo.PayType and GachaInfo.LotteryType numbers.
		const int PayStone = 0, PayTicket = 1, PayPoint = 2, PayPaidStone = 3, PayStoneTicket = 4;
		const int TypeEra = 2;
		const int ItemGachaCoin = 11, ItemGachaTicket = 15;
		// The game's DP_RESULT for a gacha that cannot be paid, drawn or reset.
		const int ErrNotEnough = 202, ErrInvalidGacha = 203, ErrFinished = 204, ErrResetCount = 208;
		// An era box: SSR copies take box indexes 0..3, the SR pack's copies follow from 4, then the R pack's.
		const int BoxSrStart = 4;
		const int MissionFinish = 2, MissionGotReward = 3;

		public static void Register(Router r)
		{
			r.Api("/gacha/list", GachaList);
			r.Api("/gacha/lot", Lot);
			r.Api("/gacha/box_reset", BoxReset);
			r.Api("/present/list", req => Res.Ok().Body(Res.PRESENT_LIST, Res.REPLACE, req.User.presents.DeepClone()));
			r.Api("/present/recv", Receive);
			r.Api("/mission/reward", MissionReward);
		}

		static IEnumerable<JsonObject> Gachas(Req req)
		{
			return req.Master.Table("gacha").AsArray().OfType<JsonObject>();
		}

		// This user's record of a gacha: draws, the step of each step-up button, the era box.
		internal static JsonObject Record(UserState u, JsonObject gacha)
		{
			string id = gacha["gacha_id"].I().ToString();
			JsonObject record = u.gachas[id] as JsonObject;
			if (record == null) {
				u.gachas[id] = record = new JsonObject { ["draws"] = 0, ["steps"] = new JsonObject() };
				JsonObject box = gacha["boxinfo"] as JsonObject;
				if (box != null) {
					record["box"] = new JsonObject {
						["boxflag"] = 0L, ["boxflag2"] = 0L, ["sr_pack_idx"] = box["sr_pack_idx"].I(),
						["r_pack_idx"] = box["r_pack_idx"].I(), ["rest_reset_cnt"] = box["rest_reset_cnt"].I(),
					};
				}
			}
			return record;
		}

		// The setting a button shows now: its own, or a step-up button's current step.
		static JsonObject Setting(JsonObject button, JsonObject record, int slot)
		{
			JsonArray steps = button["steps"] as JsonArray;
			if (steps == null) return button["setting"].AsObject();
			int step = record["steps"][slot.ToString()]?.I() ?? 0;
			return steps[Math.Min(step, steps.Count - 1)].AsObject();
		}

		static bool Open(UserState u, JsonObject gacha)
		{
			JsonObject condition = gacha["condition"] as JsonObject;
			return condition == null || u.finished.OfType<JsonObject>().Any(f => f["quest_id"].I() == condition["id"].I());
		}

		/// <summary>
		/// The gachas being held, each with its buttons as this user sees them (step-up buttons at
		/// their step) and an era gacha's box; the short list says which are open.
		/// </summary>
		static JsonObject GachaList(Req req)
		{
			UserState u = req.User;
			int now = UserState.Now;
			JsonArray list = new JsonArray();
			foreach (JsonObject gacha in Gachas(req)) {
				if (gacha["starttime"].I() > now || now >= gacha["endtime"].I()) continue;
				JsonObject record = Record(u, gacha);
				JsonObject info = (JsonObject)gacha.DeepClone();
				JsonArray buttons = new JsonArray();
				JsonArray slots = gacha["button"].AsArray();
				for (int slot = 0; slot < slots.Count; slot++) {
					JsonArray steps = slots[slot]["steps"] as JsonArray;
					int step = record["steps"][slot.ToString()]?.I() ?? 0;
					buttons.Add(new JsonObject {
						["enable"] = steps == null || step < steps.Count, ["recover_time"] = 0,
						["buy_cnt"] = record["draws"].I(), ["total_buy_cnt"] = record["draws"].I(),
						["step"] = step + 1, ["setting"] = Setting(slots[slot].AsObject(), record, slot).DeepClone(),
					});
				}
				info["button"] = buttons;
				info.Remove("condition");
				if (record["box"] != null) info["boxinfo"] = record["box"].DeepClone();
				list.Add(info);
			}
			return Res.Ok().Set("gacha_list", list).Body(Res.GACHA_LIST, Res.REPLACE, SimpleList(req));
		}

		/// <summary>The gachas being held, whether each is open to this user, and what opens it.</summary>
		public static JsonArray SimpleList(Req req)
		{
			int now = UserState.Now;
			JsonArray simple = new JsonArray();
			foreach (JsonObject gacha in Gachas(req)) {
				if (gacha["starttime"].I() > now || now >= gacha["endtime"].I()) continue;
				simple.Add(new JsonObject {
					["gacha_id"] = gacha["gacha_id"].I(), ["type"] = gacha["type"].I(), ["kind"] = gacha["kind"].I(),
					["name"] = gacha["name"].DeepClone(), ["open"] = Open(req.User, gacha), ["condition"] = gacha["condition"]?.DeepClone(),
				});
			}
			return simple;
		}

		/// <summary>
		/// Pays the button's price (stones, tickets or gacha coins) and draws its number of cards from
		/// the gacha's master data: by the lists' rates (a step-up step's own lists where the master
		/// has them), or, for an era gacha, from what is left in the box. Cards past the card limit
		/// go to the present box and are listed apart (as cards, and as what was sent there). A step-up
		/// button moves to its next step.
		/// </summary>
		static JsonObject Lot(Req req)
		{
			UserState u = req.User;
			int gachaId = req.Int("gacha_id");
			JsonObject gacha = Gachas(req).FirstOrDefault(g => g["gacha_id"].I() == gachaId && g["type"].I() == req.Int("type"));
			JsonObject master = req.Master.Rows("gachainfo", "gachainfo").FirstOrDefault(g => g["gacha_id"].I() == gachaId && g["type"].I() == req.Int("type"));
			if (gacha == null || master == null || !Open(u, gacha)) {
				return Res.Err(ErrInvalidGacha);
			}
			JsonObject record = Record(u, gacha);
			JsonArray slots = gacha["button"].AsArray();
			int slot = Enumerable.Range(0, slots.Count).FirstOrDefault(i => Setting(slots[i].AsObject(), record, i)["id"].I() == req.Int("button_id"), -1);
			if (slot < 0) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			JsonObject setting = Setting(slots[slot].AsObject(), record, slot);
			JsonArray steps = slots[slot]["steps"] as JsonArray;
			int step = record["steps"][slot.ToString()]?.I() ?? 0;
			if (steps != null && step >= steps.Count) {
				return Res.Err(ErrFinished);
			}
			int count = setting["lot_cnt"].I();
			List<JsonObject> drawn = gacha["type"].I() == TypeEra ? DrawFromBox(master, record["box"].AsObject(), count) : Draw(master, step + 1, count);
			if (drawn.Count < count) {
				return Res.Err(ErrFinished);
			}
			if (!Pay(u, setting["type"].I(), setting["price"].I())) {
				return Res.Err(ErrNotEnough);
			}
			if (gacha["type"].I() == TypeEra) {
				record["box"] = Taken(record["box"].AsObject(), drawn);
			}

			JsonObject answer = Res.Ok();
			JsonArray presentCards = new JsonArray();
			JsonArray presents = new JsonArray();
			foreach (JsonObject card in drawn) {
				if (u.cards.Count < u.cardMax) {
					Grant.Give(req, answer, Grant.Detail(Grant.CARD, card["id"].I(), 1));
					continue;
				}
				JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", card["id"].I());
				presentCards.Add(new JsonObject {
					["cid"] = card["id"].I(), ["type"] = 0, ["is_new"] = u.Find(u.cards, "id", card["id"].I()) == null,
					["lv"] = 1, ["hp"] = hero?["inihp"].I() ?? 1, ["atk"] = hero?["iniap"].I() ?? 1,
				});
				Grant.Present(u, (string)gacha["name"], Grant.Detail(Grant.CARD, card["id"].I(), 1));
				presents.Add(Grant.Detail(Grant.CARD, card["id"].I(), 1));
			}
			record["draws"] = record["draws"].I() + 1;
			if (steps != null) {
				record["steps"][slot.ToString()] = step + 1;
			}
			if (presentCards.Count > 0) {
				answer.Set("present_card_list", presentCards).Set("present_list", presents).Body(Res.TMP_DATA, Res.REPLACE, u.TmpData());
			}
			return u.AddStatus(answer);
		}

		// A list by the lists' rates, then a card of it; a step's own lists (lottery_group_list) first.
		static List<JsonObject> Draw(JsonObject master, int step, int count)
		{
			JsonObject group = master["lottery_group_list"].AsArray().OfType<JsonObject>().FirstOrDefault(g => g["step"].I() == step);
			JsonObject[] lists = (group ?? master)["list"].AsArray().OfType<JsonObject>().Where(l => l["card_ary"].AsArray().Count > 0).ToArray();
			double total = lists.Sum(l => (double)l["rate"]);
			List<JsonObject> drawn = new List<JsonObject>();
			for (int i = 0; i < count && total > 0; i++) {
				double pick = Random.Shared.NextDouble() * total;
				JsonObject list = lists.First(l => (pick -= (double)l["rate"]) < 0 || l == lists[lists.Length - 1]);
				JsonArray cards = list["card_ary"].AsArray();
				drawn.Add(cards[Random.Shared.Next(cards.Count)].AsObject());
			}
			return drawn;
		}

		// The box's copies not yet drawn, each with its box index: the SSR list (list 0), then the
		// chosen SR and R packs.
		internal static List<JsonObject> BoxLeft(JsonObject master, JsonObject box)
		{
			JsonArray lists = master["list"].AsArray();
			List<JsonObject> left = new List<JsonObject>();
			int srCount = lists[box["sr_pack_idx"].I()]["card_ary"].AsArray().Sum(c => c["cnt"].I());
			int[] starts = { 0, BoxSrStart, BoxSrStart + srCount };
			int[] packs = { 0, box["sr_pack_idx"].I(), box["r_pack_idx"].I() };
			for (int p = 0; p < packs.Length; p++) {
				int index = starts[p];
				foreach (JsonObject card in lists[packs[p]]["card_ary"].AsArray().OfType<JsonObject>()) {
					for (int n = 0; n < card["cnt"].I(); n++, index++) {
						if (!Taken(box, index)) left.Add(new JsonObject { ["id"] = card["id"].I(), ["index"] = index });
					}
				}
			}
			return left;
		}

		static List<JsonObject> DrawFromBox(JsonObject master, JsonObject box, int count)
		{
			List<JsonObject> left = BoxLeft(master, box);
			List<JsonObject> drawn = new List<JsonObject>();
			for (int i = 0; i < count && left.Count > 0; i++) {
				int pick = Random.Shared.Next(left.Count);
				drawn.Add(left[pick]);
				left.RemoveAt(pick);
			}
			return drawn;
		}

		// Box indexes 0..63 are bits of boxflag, 64 and on of boxflag2.
		static bool Taken(JsonObject box, int index)
		{
			long flags = box[index < 64 ? "boxflag" : "boxflag2"].L();
			return (flags & (1L << (index % 64))) != 0;
		}

		static JsonObject Taken(JsonObject box, List<JsonObject> drawn)
		{
			JsonObject next = (JsonObject)box.DeepClone();
			foreach (JsonObject card in drawn) {
				int index = card["index"].I();
				string key = index < 64 ? "boxflag" : "boxflag2";
				next[key] = next[key].L() | (1L << (index % 64));
			}
			return next;
		}

		// Given stones go before paid ones; a stone-or-ticket button takes one ticket while there is one.
		static bool Pay(UserState u, int type, int price)
		{
			switch (type) {
			case PayStone: return u.UseStones(price);
			case PayPaidStone: return u.stonePay >= price && u.UseStones(price);
			case PayTicket: return Spend(u, ItemGachaTicket, price);
			case PayPoint: return Spend(u, ItemGachaCoin, price);
			case PayStoneTicket: return Spend(u, ItemGachaTicket, 1) || u.UseStones(price);
			default: return false;
			}
		}

		static bool Spend(UserState u, int item, int cnt)
		{
			if (u.Item(item) < cnt) return false;
			u.AddItem(item, -cnt);
			return true;
		}

		/// <summary>
		/// Empties an era gacha's box and fills it from the packs chosen (sr_pack_idx, r_pack_idx),
		/// while resets are left.
		/// </summary>
		static JsonObject BoxReset(Req req)
		{
			JsonObject gacha = Gachas(req).FirstOrDefault(g => g["gacha_id"].I() == req.Int("gacha_id") && g["type"].I() == TypeEra);
			if (gacha == null) {
				return Res.Err(ErrInvalidGacha);
			}
			JsonObject box = Record(req.User, gacha)["box"].AsObject();
			if (box["rest_reset_cnt"].I() <= 0) {
				return Res.Err(ErrResetCount);
			}
			box["boxflag"] = 0L;
			box["boxflag2"] = 0L;
			box["sr_pack_idx"] = req.Int("sr_pack_idx");
			box["r_pack_idx"] = req.Int("r_pack_idx");
			box["rest_reset_cnt"] = box["rest_reset_cnt"].I() - 1;
			return GachaList(req);
		}

		/// <summary>
		/// Receives the presents asked for (p=idx ...): each is removed from the box and given. A card
		/// that would pass the card limit (with the cards received before it) stays in the box.
		/// </summary>
		static JsonObject Receive(Req req)
		{
			UserState u = req.User;
			JsonObject answer = Res.Ok();
			JsonArray removed = new JsonArray();
			List<JsonObject> given = new List<JsonObject>();
			int cards = u.cards.Count;
			foreach (long idx in req.Longs("p")) {
				JsonObject present = u.Find(u.presents, "idx", idx);
				if (present == null) continue;
				JsonObject data = present["data"].AsObject();
				if (data["type"].I() == Grant.CARD && cards + data["val"].I() > u.cardMax) continue;
				if (data["type"].I() == Grant.CARD) cards += data["val"].I();
				u.presents.Remove(present);
				removed.Add(new JsonObject { ["idx"] = idx });
				given.Add((JsonObject)data.DeepClone());
			}
			answer.Body(Res.PRESENT_LIST, Res.REMOVE, removed);
			foreach (JsonObject data in given) {
				Grant.Give(req, answer, data);
			}
			return u.AddStatus(answer).Body(Res.TMP_DATA, Res.REPLACE, u.TmpData());
		}

		/// <summary>Gives the reward of each finished mission asked for (m=id ...) once.</summary>
		static JsonObject MissionReward(Req req)
		{
			UserState u = req.User;
			JsonObject answer = Res.Ok();
			JsonArray rewards = new JsonArray();
			JsonArray changed = new JsonArray();
			foreach (long id in req.Longs("m")) {
				JsonObject mission = u.Find(u.missions, "mission_id", id);
				if (mission == null || mission["status"].I() != MissionFinish) continue;
				mission["status"] = MissionGotReward;
				changed.Add(mission.DeepClone());
				JsonObject master = req.Master.Row("missionlist", "missionlist", "id", id);
				foreach (JsonObject detail in master?["reward"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>()) {
					Grant.Present(u, (string)master["title"], (JsonObject)detail.DeepClone());
					rewards.Add(detail.DeepClone());
				}
			}
			return u.AddStatus(answer.Body(Res.MISSION_LIST, Res.OVERRIDE, changed)).Set("reward", rewards)
				.Body(Res.TMP_DATA, Res.REPLACE, u.TmpData());
		}
	}
}
