// Stand-in for the game server: the map's own answers (the city's fortune telling).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class MapApi
	{
		// The fortune teller (character 11) reads a fortune for three search tickets.
		const int FortuneTeller = 11, FortuneTickets = 3;

		public static void Register(Router r)
		{
			r.Api("/fortune/normal", Fortune);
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
