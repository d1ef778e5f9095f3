// Stand-in for the game server: the great battle event. The user's run (difficulty, battle level,
// square, step, party, dice) is kept in the state and sent back as the great battle data node.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class GreatBattleApi
	{
		public static void Register(Router r)
		{
			r.Api("/greatbattle/list", List);
			r.Api("/greatbattle/start", Start);
			r.Api("/greatbattle/entry", req => Move(req, 0));
			r.Api("/greatbattle/dice", req => Move(req, 1 + Random.Shared.Next(6)));
			r.Api("/greatbattle/entry_ability", req => Move(req, 0));
			r.Api("/greatbattle/entry_battle", req => Move(req, 0));
			r.Api("/greatbattle/result", Result);
			r.Api("/greatbattle/parties", Parties);
			r.Api("/greatbattle/parties_all", PartiesAll);
			r.Api("/greatbattle/recover_life", req => Data(req.User, Res.Ok()));
			r.Api("/greatbattle/end", End);
		}

		static JsonObject Run(UserState u)
		{
			if (u.greatBattle == null) {
				u.greatBattle = new JsonObject {
					["greatbattle_id"] = 0, ["difficulty_current"] = -1, ["difficulty_max"] = 0,
					["battle_lv_current"] = 1, ["battle_lv_max"] = 1, ["battle_status"] = 0,
					["squares_current"] = 0, ["squares_step"] = new JsonArray(), ["step"] = 0, ["goal_cnt"] = 0,
					["retire_cnt"] = 0, ["dice_get_num"] = 0, ["party"] = new JsonArray(),
				};
			}
			return u.greatBattle;
		}

		static JsonObject Data(UserState u, JsonObject answer)
		{
			return answer.Body(Res.GREATBATTLE_DATA, Res.OVERRIDE, Run(u).DeepClone());
		}

		static JsonObject List(Req req)
		{
			JsonObject run = Run(req.User);
			run["greatbattle_id"] = req.Int("greatbattle_id");
			JsonArray infos = new JsonArray(new JsonObject { ["result_rank"] = -1, ["battle_lv"] = run["battle_lv_max"].I() });
			return Data(req.User, Res.Ok().Body(Res.GREATBATTLE_LIST, Res.REPLACE, infos));
		}

		// A run starts on square 0 with party party_idx of the user's decks.
		static JsonObject Start(Req req)
		{
			UserState u = req.User;
			JsonObject run = Run(u);
			run["difficulty_current"] = req.Int("difficulty");
			run["difficulty_max"] = Math.Max(run["difficulty_max"].I(), req.Int("difficulty"));
			run["battle_lv_current"] = Math.Max(1, req.Int("battle_lv"));
			run["squares_current"] = 0;
			run["step"] = 0;
			run["retire_cnt"] = 0;
			JsonArray party = u.deck["deck" + req.Int("party_idx")]?["party"] as JsonArray ?? new JsonArray();
			run["party"] = party.DeepClone();
			return Data(u, Res.Ok());
		}

		// The run moves forward by the dice's pips (0 for an entry on the square asked for).
		static JsonObject Move(Req req, int pips)
		{
			JsonObject run = Run(req.User);
			if (req.Args.ContainsKey("squares_id")) {
				run["squares_current"] = req.Int("squares_id");
			}
			run["step"] = run["step"].I() + pips;
			run["dice_get_num"] = 0;
			return Data(req.User, Res.Ok().Set("dice", pips));
		}

		// A win raises the battle level reached; a loss counts the retired characters.
		static JsonObject Result(Req req)
		{
			JsonObject run = Run(req.User);
			if (req.Int("res") == 1) {
				run["battle_lv_max"] = Math.Max(run["battle_lv_max"].I(), run["battle_lv_current"].I() + 1);
				run["dice_get_num"] = 1;
			} else {
				run["retire_cnt"] = run["retire_cnt"].I() + req.Int("retire_cnt");
			}
			return Data(req.User, req.User.AddStatus(Res.Ok()));
		}

		// One member of the run's party changes.
		static JsonObject Parties(Req req)
		{
			JsonArray party = Run(req.User)["party"].AsArray();
			int i = req.Int("deck_idx");
			while (party.Count <= i) party.Add(new JsonObject { ["live"] = -1, ["hero"] = -1 });
			party[i] = new JsonObject { ["live"] = req.Long("live_idx", -1), ["hero"] = req.Long("hero_idx", -1) };
			return Data(req.User, Res.Ok().Body(Res.USER_DATA, Res.OVERRIDE, req.User.Player()));
		}

		static JsonObject PartiesAll(Req req)
		{
			JsonArray party = new JsonArray();
			var heroes = req.Longs("hero_idx");
			var lives = req.Longs("live_idx");
			for (int i = 0; i < Math.Max(heroes.Count, lives.Count); i++) {
				party.Add(new JsonObject { ["live"] = i < lives.Count ? lives[i] : -1, ["hero"] = i < heroes.Count ? heroes[i] : -1 });
			}
			Run(req.User)["party"] = party;
			return Data(req.User, Res.Ok());
		}

		// The run ends; its reached level stays for the next one.
		static JsonObject End(Req req)
		{
			JsonObject run = Run(req.User);
			run["difficulty_current"] = -1;
			run["squares_current"] = 0;
			run["step"] = 0;
			return Data(req.User, req.User.AddStatus(Res.Ok()));
		}
	}
}
