// Stand-in for the game server: parties, cards (compose, sell, lock, weapons, potential), weapons
// (produce, recycle, sell, lock), box extension and item use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class PartyApi
	{
		const int MONEY = 10, STAMINA_DRINK = 14, STAMINA_DRINK10 = 17, SEARCH_TICKET = 18;

		public static void Register(Router r)
		{
			r.Api("/user/parties", Parties);
			r.Api("/card/compose", Compose);
			r.Api("/card/sell", req => Sell(req, req.User.cards, req.Longs("c"), Res.CARD_LIST));
			r.Api("/card/update_lock", req => Change(req, req.User.cards, req.Long("cidx"), Res.CARD_LIST, c => c["locked"] = req.Int("lock") == 1));
			r.Api("/card/equip_weapon", EquipWeapon);
			r.Api("/card/change_primary_slot", req => Change(req, req.User.cards, req.Long("cidx"), Res.CARD_LIST, c => c["primary_widx"] = req.Int("e_slot_idx")));
			r.Api("/card/upgrade_potential", UpgradePotential);
			r.Api("/card/extend", req => Extend(req, u => u.cardMax += 5));
			r.Api("/weapon/extend", req => Extend(req, u => u.weaponMax += 5));
			r.Api("/weapon/produce", Produce);
			r.Api("/weapon/recycle", req => Sell(req, req.User.weapons, new List<long> { req.Long("base_widx") }, Res.WEAPON_LIST));
			r.Api("/weapon/sell", req => Sell(req, req.User.weapons, req.Longs("widxs"), Res.WEAPON_LIST));
			r.Api("/weapon/update_lock", req => Change(req, req.User.weapons, req.Long("widx"), Res.WEAPON_LIST, w => w["locked"] = req.Int("lock") == 1));
			r.Api("/item/use", UseItem);
		}

		/// <summary>Party pt: live (character) and hero (card) index pairs, in order.</summary>
		public static void StoreParty(UserState u, int pt, List<long> lives, List<long> heroes)
		{
			JsonArray party = new JsonArray();
			for (int i = 0; i < Math.Max(lives.Count, heroes.Count); i++) {
				party.Add(new JsonObject { ["live"] = i < lives.Count ? lives[i] : -1, ["hero"] = i < heroes.Count ? heroes[i] : -1 });
			}
			u.deck["deck" + pt] = new JsonObject { ["party"] = party };
		}

		// Every party sent (lN/hN) is stored; pt becomes the party in use.
		static JsonObject Parties(Req req)
		{
			UserState u = req.User;
			for (int i = 0; i < 9; i++) {
				if (req.Args.ContainsKey("l" + i) || req.Args.ContainsKey("h" + i)) {
					StoreParty(u, i, req.Longs("l" + i), req.Longs("h" + i));
				}
			}
			u.deck["nowDeckIdx"] = req.Int("pt");
			return Res.Ok().Body(Res.USER_DECK, Res.REPLACE, u.deck.DeepClone());
		}

		static JsonObject Change(Req req, JsonArray list, long idx, int type, Action<JsonObject> change)
		{
			JsonObject o = req.User.Find(list, "idx", idx);
			if (o == null) return Res.Err(Res.ERR_API_WRONG_FORMAT);
			change(o);
			return Res.Ok().Body(type, Res.OVERRIDE, new JsonArray(o.DeepClone()));
		}

		/// <summary>
		/// The materials (mt=idx ...) go into the base card (ba): 100 exp each, 100 money each; the
		/// base levels up every 100 exp up to its max level.
		/// </summary>
		static JsonObject Compose(Req req)
		{
			UserState u = req.User;
			JsonObject card = u.Find(u.cards, "idx", req.Long("ba"));
			List<long> materials = req.Longs("mt").Where(m => m != req.Long("ba")).ToList();
			if (card == null || materials.Any(m => u.Find(u.cards, "idx", m) == null)) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			if (u.Item(MONEY) < materials.Count * 100) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(MONEY, -materials.Count * 100);
			JsonArray removed = new JsonArray();
			foreach (long m in materials) {
				u.Remove(u.cards, "idx", m);
				removed.Add(new JsonObject { ["idx"] = m });
			}
			int exp = card["exp"].I() + materials.Count * 100;
			int lv = card["lv"].I();
			while (exp >= 100 && lv < card["maxlv"].I()) {
				exp -= 100;
				lv++;
				card["hp"] = card["hp"].I() + 10;
				card["atk"] = card["atk"].I() + 2;
			}
			card["lv"] = lv;
			card["exp"] = exp;
			card["disp_exp"] = exp;
			JsonObject answer = Res.Ok().Body(Res.CARD_LIST, Res.REMOVE, removed)
				.Body(Res.CARD_LIST, Res.OVERRIDE, new JsonArray(card.DeepClone()));
			return u.AddStatus(answer).Set("result", "success");
		}

		// Sold cards or weapons leave the box and pay their sell price (sellPrice, sell_gold).
		static JsonObject Sell(Req req, JsonArray list, List<long> idxs, int type)
		{
			UserState u = req.User;
			JsonArray removed = new JsonArray();
			foreach (long idx in idxs) {
				JsonObject o = u.Find(list, "idx", idx);
				if (o == null || (o["locked"] != null && (bool)o["locked"])) continue;
				list.Remove(o);
				JsonNode price = o["sellPrice"] ?? o["sell_gold"];
				u.AddItem(MONEY, price != null ? price.I() : 100);
				removed.Add(new JsonObject { ["idx"] = idx });
			}
			return u.AddStatus(Res.Ok().Body(type, Res.REMOVE, removed));
		}

		// A card's weapon slot takes the weapon's kind.
		static JsonObject EquipWeapon(Req req)
		{
			JsonObject weapon = req.User.Find(req.User.weapons, "idx", req.Long("e_widx"));
			int slot = req.Int("e_slot_idx");
			return Change(req, req.User.cards, req.Long("cidx"), Res.CARD_LIST, c => {
				JsonArray weapons = c["weapons"].AsArray();
				if (weapon != null && slot >= 0 && slot < weapons.Count) {
					weapons[slot]["wid"] = weapon["id"].I();
				}
			});
		}

		static JsonObject UpgradePotential(Req req)
		{
			int slot = req.Int("pidx");
			int count = Math.Max(1, req.Int("upgrade_cnt"));
			return Change(req, req.User.cards, req.Long("cidx"), Res.CARD_LIST, c => {
				JsonArray lv = c["potentialLv"].AsArray();
				while (lv.Count <= slot) lv.Add(0);
				lv[slot] = lv[slot].I() + count;
			});
		}

		// Five more places for ten stones (the price the shop asks).
		static JsonObject Extend(Req req, Action<UserState> extend)
		{
			if (!req.User.UseStones(10)) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			extend(req.User);
			return req.User.AddStatus(Res.Ok());
		}

		// A weapon of recipe wid for 500 money.
		static JsonObject Produce(Req req)
		{
			UserState u = req.User;
			if (u.weapons.Count >= u.weaponMax) {
				return Res.Err(Res.ERR_USER_OVER_WEAPON_MAXLIMIT);
			}
			if (u.Item(MONEY) < 500) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(MONEY, -500);
			JsonObject answer = Res.Ok();
			Grant.Give(req, answer, Grant.Detail(Grant.WEAPON, req.Int("wid"), 1));
			return u.AddStatus(answer);
		}

		// Stamina drinks fill the stamina, search tickets add search points; the item is used up.
		static JsonObject UseItem(Req req)
		{
			UserState u = req.User;
			int item = req.Int("item");
			int val = Math.Max(1, req.Int("val"));
			if (u.Item(item) < val) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(item, -val);
			if (item == STAMINA_DRINK || item == STAMINA_DRINK10) {
				u.stmRefillTime = UserState.Now;
			} else if (item == SEARCH_TICKET) {
				u.searchPt = Math.Min(u.searchMax, u.searchPt + val);
			}
			return u.AddStatus(Res.Ok());
		}
	}
}
