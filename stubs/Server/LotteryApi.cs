// Stand-in for the game server: the gacha (a draw pays its price and adds cards), the present box
// (receiving gives the reward) and mission rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class LotteryApi
	{
		// The game's GachaButtonInfo.PayType numbers.
		const int PayStone = 0, PayTicket = 1, PayPoint = 2, PayPaidStone = 3;
		const int MissionFinish = 2, MissionGotReward = 3;

		public static void Register(Router r)
		{
			r.Api("/gacha/list", GachaList);
			r.Api("/gacha/lot", Lot);
			r.Api("/gacha/box_reset", req => { req.User.gachaDraws.Remove(req.Int("gacha_id")); return GachaList(req); });
			r.Api("/present/list", req => Res.Ok().Body(Res.PRESENT_LIST, Res.REPLACE, req.User.presents.DeepClone()));
			r.Api("/present/recv", Receive);
			r.Api("/mission/reward", MissionReward);
		}

		// The open gachas (tables.json "gacha", without the server's "pool") with this user's draws.
		static JsonObject GachaList(Req req)
		{
			int now = UserState.Now;
			JsonArray list = new JsonArray();
			JsonArray simple = new JsonArray();
			foreach (JsonObject g in req.Master.Table("gacha").AsArray().OfType<JsonObject>()) {
				if (g["starttime"].I() > now || now >= g["endtime"].I()) continue;
				g.Remove("pool");
				int drawn;
				req.User.gachaDraws.TryGetValue(g["gacha_id"].I(), out drawn);
				foreach (JsonObject button in g["button"].AsArray().OfType<JsonObject>()) {
					button["total_buy_cnt"] = drawn;
				}
				simple.Add(new JsonObject { ["gacha_id"] = g["gacha_id"].DeepClone(), ["type"] = g["type"].DeepClone(), ["kind"] = g["kind"].DeepClone(), ["name"] = g["name"].DeepClone(), ["open"] = true });
				list.Add(g.DeepClone());
			}
			return Res.Ok().Set("gacha_list", list).Body(Res.GACHA_LIST, Res.REPLACE, simple);
		}

		/// <summary>
		/// Pays the button's price (stones, tickets or gacha points) and draws its number of cards
		/// from the gacha's pool at random; the cards are appended so the game shows them.
		/// </summary>
		static JsonObject Lot(Req req)
		{
			UserState u = req.User;
			int gachaId = req.Int("gacha_id");
			JsonObject gacha = req.Master.Table("gacha").AsArray().OfType<JsonObject>().FirstOrDefault(g => g["gacha_id"].I() == gachaId);
			JsonObject setting = gacha?["button"].AsArray().OfType<JsonObject>()
				.Select(b => b["setting"] as JsonObject).FirstOrDefault(s => s != null && s["id"].I() == req.Int("button_id"));
			if (setting == null) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			int price = setting["price"].I();
			int count = setting["lot_cnt"].I();
			if (u.cards.Count + count > u.cardMax) {
				return Res.Err(Res.ERR_USER_OVER_CARD_MAX_LIMIT);
			}
			bool paid;
			switch (setting["type"].I()) {
			case PayStone: paid = u.UseStones(price); break;
			case PayPaidStone: paid = u.stonePay >= price && u.UseStones(price); break;
			case PayTicket: paid = Spend(u, 15, price); break;
			case PayPoint: paid = Spend(u, 11, price); break;
			default: paid = false; break;
			}
			if (!paid) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			JsonArray pool = gacha["pool"].AsArray();
			JsonObject answer = Res.Ok();
			for (int i = 0; i < count; i++) {
				Grant.Give(req, answer, Grant.Detail(Grant.CARD, pool[Random.Shared.Next(pool.Count)].I(), 1));
			}
			int drawn;
			u.gachaDraws.TryGetValue(gachaId, out drawn);
			u.gachaDraws[gachaId] = drawn + 1;
			return u.AddStatus(answer);
		}

		static bool Spend(UserState u, int item, int cnt)
		{
			if (u.Item(item) < cnt) return false;
			u.AddItem(item, -cnt);
			return true;
		}

		/// <summary>
		/// Receives the presents asked for (p=idx ...): each is removed from the box and given. A card
		/// that would pass the card limit stays in the box.
		/// </summary>
		static JsonObject Receive(Req req)
		{
			UserState u = req.User;
			JsonObject answer = Res.Ok();
			JsonArray removed = new JsonArray();
			List<JsonObject> given = new List<JsonObject>();
			foreach (long idx in req.Longs("p")) {
				JsonObject present = u.Find(u.presents, "idx", idx);
				if (present == null) continue;
				JsonObject data = present["data"].AsObject();
				if (data["type"].I() == Grant.CARD && u.cards.Count + data["val"].I() > u.cardMax) continue;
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
					Grant.Give(req, answer, (JsonObject)detail.DeepClone());
					rewards.Add(detail.DeepClone());
				}
			}
			return u.AddStatus(answer.Body(Res.MISSION_LIST, Res.OVERRIDE, changed)).Set("reward", rewards);
		}
	}
}
