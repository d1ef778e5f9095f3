// Stand-in for the game server: gives the user a reward (an ItemDetail {type, id, val}: card,
// character, item, stone, weapon, core, a raid's fragment) and adds the body node that shows the change to the game.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class Grant
	{
		// The game's TreasureKind numbers.
		public const int CARD = 0, ITEM = 3, STONE = 4, CHARA = 7, WEAPON = 8, POTENTIAL_ITEM = 14;

		public static JsonObject Detail(int type, int id, int val)
		{
			return new JsonObject { ["type"] = type, ["id"] = id, ["val"] = val };
		}

		/// <summary>A new card (CardInfo) from the hero master data, at level 1; the hero's first quests open.</summary>
		public static JsonObject NewCard(Req req, int cid)
		{
			MapApi.OpenHeroQuests(req, cid);
			JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", cid);
			int weapon = hero != null ? hero["main_weapon_id"].I() : -1;
			return new JsonObject {
				["idx"] = req.User.NewIdx(), ["type"] = 0, ["flag"] = 0, ["id"] = cid,
				["hp"] = hero != null ? hero["inihp"].I() : 100, ["atk"] = hero != null ? hero["iniap"].I() : 10,
				["lv"] = 1, ["maxlv"] = hero != null ? hero["maxlv"].I() : 50, ["limit_break"] = 0,
				["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100,
				["skillid"] = hero != null ? hero["ability_id"].DeepClone() : new JsonArray(), ["potentialLv"] = new JsonArray(0, 0, 0),
				["weapons"] = new JsonArray(
					new JsonObject { ["wid"] = weapon, ["abilities"] = new JsonArray() },
					new JsonObject { ["wid"] = -1, ["abilities"] = new JsonArray() },
					new JsonObject { ["wid"] = -1, ["abilities"] = new JsonArray() }),
				["primary_widx"] = 0, ["main_weapon_id"] = weapon,
				["sellPrice"] = hero != null ? hero["sell_item_val"].I() : 100, ["is_new"] = true, ["locked"] = false,
			};
		}

		/// <summary>A new character (CharaInfo), at level 1; its index is its id, as the great battle's party reads a
		/// rewriter's id as its index.</summary>
		public static JsonObject NewChara(Req req, int cid)
		{
			return new JsonObject {
				["idx"] = cid, ["id"] = cid, ["hp"] = 1000, ["atk"] = 100, ["lv"] = 1,
				["ability_lv"] = new JsonArray(1, 0), ["mvpCount"] = 0,
				["attacker_param"] = 100, ["rider_param"] = 100, ["shooter_param"] = 100, ["exp"] = 0, ["disp_exp"] = 0, ["next_exp"] = 100,
			};
		}

		/// <summary>A new weapon from the weapon master data, with its price.</summary>
		public static JsonObject NewWeapon(Req req, int wid)
		{
			JsonObject weapon = req.Master.Row("weaponlist", "weaponlist", "id", wid);
			return new JsonObject {
				["idx"] = req.User.NewIdx(), ["id"] = wid, ["abilities"] = new JsonArray(), ["locked"] = false,
				["sell_gold"] = weapon != null ? weapon["sell_gold"].I() : 100,
			};
		}

		/// <summary>
		/// Gives one reward and adds its node to the answer. New cards are appended, so the game also
		/// lists them as obtained.
		/// </summary>
		public static void Give(Req req, JsonObject answer, JsonObject detail)
		{
			UserState u = req.User;
			int type = detail["type"].I();
			int id = detail["id"].I();
			int val = detail["val"].I();
			switch (type) {
			case CARD: {
				JsonArray added = new JsonArray();
				for (int i = 0; i < val; i++) {
					JsonObject card = NewCard(req, id);
					card["is_new"] = u.Find(u.cards, "id", id) == null;
					u.cards.Add(card);
					added.Add(card.DeepClone());
					// A new card whose id has a meeting drama (tables "cardDramas") brings it, for the reward scene to play.
					JsonNode drama = req.Master.Tables["cardDramas"]?[id.ToString()];
					if ((bool)card["is_new"] && drama != null) added[added.Count - 1]["drama"] = drama.DeepClone();
				}
				answer.Body(Res.CARD_LIST, Res.APPEND, added);
				// a hero who joins brings the hero's quests (the character quest list), which the game reads from any answer
				if (added.Any(c => (bool)c["is_new"])) {
					QuestApi.AddQuestLists(u, answer);
				}
				break;
			}
			case CHARA:
				if (u.Find(u.charas, "id", id) == null) {
					JsonObject chara = NewChara(req, id);
					u.charas.Add(chara);
					answer.Body(Res.CHARACTER_LIST, Res.APPEND, new JsonArray(chara.DeepClone()));
				}
				break;
			case WEAPON: {
				JsonArray added = new JsonArray();
				for (int i = 0; i < val; i++) {
					JsonObject weapon = NewWeapon(req, id);
					u.weapons.Add(weapon);
					added.Add(weapon.DeepClone());
				}
				answer.Body(Res.WEAPON_LIST, Res.APPEND, added);
				break;
			}
			case POTENTIAL_ITEM: {
				int cnt;
				u.cores[id] = (u.cores.TryGetValue(id, out cnt) ? cnt : 0) + val;
				answer.Body(Res.USER_CORE_DATA, Res.OVERRIDE, new JsonArray(new JsonObject { ["id"] = id, ["cnt"] = u.cores[id] }));
				break;
			}
			case STONE:
				u.stoneGiven += val;
				answer.Body(Res.STONE_CNT, Res.REPLACE, u.StoneCnt());
				break;
			default:
				u.AddItem(id, val);
				answer.Body(Res.ITEM_LIST, Res.OVERRIDE, new JsonArray(new JsonObject { ["item_id"] = id, ["cnt"] = u.Item(id) }));
				break;
			}
		}

		/// <summary>
		/// A raid's fragments (RaidUserFragmentInfo): the count and the total got rise. A count that reaches its swap
		/// step's require_cnt (master raidinfo "fragment") composes: the count is taken, swap_cnt_idx moves on (to no
		/// step past the last, which the game would not find), and the hero's card goes to the present box, as the game
		/// tells it; each card made is added to made (the earnings' "fragment_items").
		/// </summary>
		public static void Fragment(Req req, JsonObject answer, int id, int val, JsonArray made)
		{
			UserState u = req.User;
			JsonObject own = u.Find(u.fragments, "item_id", id);
			if (own == null) {
				u.fragments.Add(own = new JsonObject { ["item_id"] = id, ["cnt"] = 0, ["total_cnt"] = 0, ["swap_cnt_idx"] = 0 });
			}
			own["cnt"] = own["cnt"].I() + val;
			own["total_cnt"] = own["total_cnt"].I() + val;
			JsonObject fragment = req.Master.Row("raidinfo", "fragment", "id", id);
			JsonArray steps = fragment?["swap_item"] as JsonArray ?? new JsonArray();
			int step;
			while ((step = own["swap_cnt_idx"].I()) < steps.Count && own["cnt"].I() >= steps[step]["require_cnt"].I()) {
				own["cnt"] = own["cnt"].I() - steps[step]["require_cnt"].I();
				own["swap_cnt_idx"] = Math.Min(step + 1, steps.Count - 1);
				JsonObject card = Detail(CARD, fragment["hero_id"].I(), 1);
				Present(u, (string)fragment["name"], card);
				made.Add(card.DeepClone());
			}
			answer.Body(Res.USER_FRAGMENT_LIST, Res.OVERRIDE, new JsonArray(own.DeepClone()));
			if (made.Count > 0) {
				answer.Body(Res.TMP_DATA, Res.REPLACE, u.TmpData());
			}
		}

		/// <summary>Puts a reward into the present box.</summary>
		public static void Present(UserState u, string title, JsonObject detail)
		{
			u.presents.Add(new JsonObject {
				["idx"] = u.NewIdx(), ["title"] = title, ["text"] = title, ["name"] = title, ["data"] = detail,
			});
		}
	}
}
