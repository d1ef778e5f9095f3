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
		const int MONEY = 10, GACHA_COIN = 11, TOKEN_ITEM = 16, STAMINA_DRINK = 14, STAMINA_DRINK10 = 17, SEARCH_TICKET = 18;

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
		/// The materials (mt=idx ...) go into the base card (ba) for lv * 100 money each. Each gives the
		/// reinforce exp of its rarity and 1000 more for each level above 1, nine tenths of it when its job
		/// differs; one of the base's own kind breaks its limit once more (five more levels). The exp
		/// table of the base's exp type gives the new level; hp and atk grow with it toward the maximum.
		/// </summary>
		static JsonObject Compose(Req req)
		{
			UserState u = req.User;
			JsonObject card = u.Find(u.cards, "idx", req.Long("ba"));
			List<JsonObject> materials = req.Longs("mt").Where(m => m != req.Long("ba")).Select(m => u.Find(u.cards, "idx", m)).ToList();
			if (card == null || materials.Count == 0 || materials.Any(m => m == null || (bool)m["locked"])) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			int price = card["lv"].I() * 100 * materials.Count;
			if (u.Item(MONEY) < price) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(MONEY, -price);
			JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", card["id"].I());
			JsonArray removed = new JsonArray();
			int exp = card["exp"].I();
			foreach (JsonObject m in materials) {
				JsonObject mHero = req.Master.Row("charainfo", "heroinfo", "cid", m["id"].I());
				JsonObject rein = req.Master.Rows("charainfo", "reinforceexp").FirstOrDefault(r => r["rarity"].I() == mHero["rarity"].I());
				int add = (rein != null ? rein["reinforce_exp"].I() : 0) + (m["lv"].I() - 1) * 1000;
				exp += mHero["job_type"].I() == hero["job_type"].I() ? add : add * 9 / 10;
				if (m["id"].I() == card["id"].I() && card["limit_break"].I() < hero["limit_break"].I()) {
					card["limit_break"] = card["limit_break"].I() + 1;
					card["maxlv"] = card["maxlv"].I() + 5;
				}
				u.cards.Remove(m);
				removed.Add(new JsonObject { ["idx"] = m["idx"].L() });
			}
			SetExp(req, card, exp);
			JsonObject answer = Res.Ok().Body(Res.CARD_LIST, Res.REMOVE, removed)
				.Body(Res.CARD_LIST, Res.OVERRIDE, new JsonArray(card.DeepClone()));
			return u.AddStatus(answer).Set("result", "success");
		}

		/// <summary>
		/// The card's exp is exp: the exp table of its hero's exp type gives its level (up to its maxlv);
		/// hp and atk grow with the level toward the hero's maximum, then by limithp/limitap a level above it.
		/// </summary>
		internal static void SetExp(Req req, JsonObject card, int exp)
		{
			JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", card["id"].I());
			JsonArray table = req.Master.Rows("charainfo", "exptable").First(t => t["exp_type"].I() == hero["exp_type"].I())["table"].AsArray();
			int lv = 1;
			while (lv - 1 < table.Count && table[lv - 1].I() <= exp) lv++;
			lv = Math.Min(lv, card["maxlv"].I());
			int from = lv > 1 ? table[lv - 2].I() : 0;
			card["lv"] = lv;
			card["exp"] = exp;
			card["disp_exp"] = exp - from;
			card["next_exp"] = lv - 1 < table.Count ? table[lv - 1].I() - from : 0;
			int span = Math.Max(1, hero["maxlv"].I() - 1);
			int grown = Math.Min(lv, hero["maxlv"].I()) - 1;
			int breaks = card["limit_break"].I(), above = Math.Max(0, lv - hero["maxlv"].I());
			card["hp"] = hero["inihp"].I() + (hero["maxhp"].I() - hero["inihp"].I()) * grown / span + breaks * hero["limit_break_bonus_hp"].I() + above * hero["limithp"].I();
			card["atk"] = hero["iniap"].I() + (hero["maxap"].I() - hero["iniap"].I()) * grown / span + breaks * hero["limit_break_bonus_atk"].I() + above * hero["limitap"].I();
		}

		// Sold cards or weapons leave the box and pay their sell price (sellPrice, sell_gold); a card
		// also pays its hero's rings (sell_ring for each limit break and one more) and points (sell_item_val).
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
				JsonObject hero = type == Res.CARD_LIST ? req.Master.Row("charainfo", "heroinfo", "cid", o["id"].I()) : null;
				if (hero != null) {
					u.AddItem(TOKEN_ITEM, hero["sell_ring"].I() * (o["limit_break"].I() + 1));
					u.AddItem(GACHA_COIN, hero["sell_item_val"].I());
				}
				removed.Add(new JsonObject { ["idx"] = idx });
			}
			return u.AddStatus(Res.Ok().Body(type, Res.REMOVE, removed));
		}

		// A card's weapon slot takes the weapon (its kind and abilities) and becomes its main slot; the
		// weapon leaves the box.
		static JsonObject EquipWeapon(Req req)
		{
			UserState u = req.User;
			JsonObject weapon = u.Find(u.weapons, "idx", req.Long("e_widx"));
			JsonObject card = u.Find(u.cards, "idx", req.Long("cidx"));
			int slot = req.Int("e_slot_idx");
			if (weapon == null || card == null || slot < 0 || slot >= card["weapons"].AsArray().Count) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			card["weapons"][slot] = new JsonObject { ["wid"] = weapon["id"].I(), ["abilities"] = weapon["abilities"].DeepClone() };
			card["primary_widx"] = slot;
			u.weapons.Remove(weapon);
			return Res.Ok().Body(Res.CARD_LIST, Res.OVERRIDE, new JsonArray(card.DeepClone()))
				.Body(Res.WEAPON_LIST, Res.REMOVE, new JsonArray(new JsonObject { ["idx"] = weapon["idx"].L() }));
		}

		/// <summary>
		/// Potential slot pidx of a card rises upgrade_cnt levels (the first one releases it), up to its
		/// max level. The cores sent (upgrade_data: [{id, cnt}]) must be the slot's colour or almighty
		/// ones, as many as it asks (unlock_item_cnt, or upgrade_item_cnt a level), and the money too.
		/// </summary>
		static JsonObject UpgradePotential(Req req)
		{
			UserState u = req.User;
			JsonObject card = u.Find(u.cards, "idx", req.Long("cidx"));
			int slot = req.Int("pidx");
			int count = Math.Max(1, req.Int("upgrade_cnt"));
			JsonObject hero = card != null ? req.Master.Row("charainfo", "heroinfo", "cid", card["id"].I()) : null;
			JsonArray list = hero != null ? hero["potentialDataList"] as JsonArray : null;
			if (list == null || slot < 0 || slot >= list.Count) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			JsonObject pd = list[slot].AsObject();
			JsonArray lvs = card["potentialLv"].AsArray();
			while (lvs.Count <= slot) lvs.Add(0);
			int lv = lvs[slot].I();
			if (pd["ability_id"].I() <= 0 || (lv == 0 && count != 1) || lv + count > pd["max_lv"].I()) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			int needCores = lv == 0 ? pd["unlock_item_cnt"].I() : pd["upgrade_item_cnt"].I() * count;
			int needMoney = lv == 0 ? pd["unlock_gold_cnt"].I() : pd["upgrade_gold_cnt"].I() * count;
			JsonArray used = JsonNode.Parse(req.Str("upgrade_data") ?? "[]").AsArray();
			bool coresFit = used.Sum(c => c["cnt"].I()) == needCores && used.All(c => {
				int id = c["id"].I(), owned;
				bool kind = id == pd["color_id"].I() || req.Master.Rows("charainfo", "potentialiteminfo").Any(p => p["id"].I() == id && p["type"].I() == 3);
				return kind && u.cores.TryGetValue(id, out owned) && owned >= c["cnt"].I();
			});
			if (!coresFit || u.Item(MONEY) < needMoney) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(MONEY, -needMoney);
			JsonArray changed = new JsonArray();
			foreach (JsonNode c in used) {
				u.cores[c["id"].I()] -= c["cnt"].I();
				changed.Add(new JsonObject { ["id"] = c["id"].I(), ["cnt"] = u.cores[c["id"].I()] });
			}
			lvs[slot] = lv + count;
			JsonObject answer = Res.Ok().Body(Res.CARD_LIST, Res.OVERRIDE, new JsonArray(card.DeepClone()))
				.Body(Res.USER_CORE_DATA, Res.OVERRIDE, changed);
			return u.AddStatus(answer);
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

		// A stamina drink fills the stamina, the drink of 10 gives 10 AP, search tickets add search points; the item is
		// used up.
		static JsonObject UseItem(Req req)
		{
			UserState u = req.User;
			int item = req.Int("item");
			int val = Math.Max(1, req.Int("val"));
			if (u.Item(item) < val) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.AddItem(item, -val);
			if (item == STAMINA_DRINK10) {
				u.AddStamina(val * QuestApi.Drink10AP, req.Master.Get("const")["stamina_recover"].I());
			} else if (item == STAMINA_DRINK) {
				u.stmRefillTime = UserState.Now;
			} else if (item == SEARCH_TICKET) {
				u.searchPt = Math.Min(u.searchMax, u.searchPt + val);
			}
			return u.AddStatus(Res.Ok());
		}
	}
}
