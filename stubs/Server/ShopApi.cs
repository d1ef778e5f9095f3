// Stand-in for the game server: the item shop, the stone store (answers unpaid: a purchase never adds
// stones), friends and the helper list (the other players are tables.json "players") and the ad campaign checks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class ShopApi
	{
		// The game's PaymentType: stones, revenant memory (item 16), VIP points (item 20).
		const int PayECube = 0, PayRM = 1, PayVip = 2;
		// The game's DP_RESULT for a friend cap reached, an offer to a friend and goods bought past their limit.
		const int ErrFriendOverRequestCnt = 402, ErrFriendOfferToFriend = 404, ErrShopOverLimit = 901;

		public static void Register(Router r)
		{
			r.Api("/shop/list", ShopList);
			r.Api("/shop/buy", Buy);
			r.Api("/shop/purchase", StoneList);
			r.Api("/shop/stone_purchase", req => Res.Err(Res.ERR_PURCHASE_INVALID_DATA));
			r.Api("/friend/list", req => Res.Ok().Body(Res.FRIEND_LIST, Res.REPLACE, Friends(req, req.User.friends.ToArray())));
			r.Api("/friend/offered", req => Res.Ok().Body(Res.FRIEND_OFFERED_LIST, Res.REPLACE, Friends(req, req.User.offers.ToArray())));
			r.Api("/friend/accept", req => Befriend(req, req.Int("fid"), false));
			r.Api("/friend/offer", req => req.User.friends.Contains(req.Int("fid")) ? Res.Err(ErrFriendOfferToFriend) : Befriend(req, req.Int("fid"), true));
			r.Api("/friend/release", Release);
			r.Api("/friend/remove_offer", RemoveOffer);
			r.Api("/friend/search", Search);
			// The helpers offered for a quest are the other players, as their rows among the players stand.
			r.Api("/user/help", req => Res.Ok().Body(Res.HELP_LIST, Res.REPLACE,
				new JsonObject { ["list"] = new JsonArray(Players(req).ToArray()), ["validtime"] = UserState.Now + 600 }));
			r.Api("/atom*", req => Res.Err(Res.ERR_EVENT_NOT_FOUND));
			r.Api("/playbit*", req => Res.Err(Res.ERR_EVENT_NOT_FOUND));
		}

		////////////////////////////////////////////////////////////////
		// Item shop
		////////////////////////////////////////////////////////////////
		static JsonObject ShopList(Req req)
		{
			JsonArray list = req.Master.Table("shop").AsArray();
			foreach (JsonObject goods in list.OfType<JsonObject>()) {
				int bought;
				req.User.bought.TryGetValue(goods["goods_id"].I(), out bought);
				goods["bought"] = bought;
			}
			return Res.Ok().Set("list", list).Set("validtime", UserState.Now + 3600);
		}

		/// <summary>
		/// Buys c of goods g: pays price * c and gives the goods' items c times, within its limit (the RM and VIP
		/// tabs' rows show it and turn their buttons off there; the stone goods' banners show none, and their
		/// SeqShop.SendBuyGoods reads no answer but OK, so tables.json gives those no limit, -1).
		/// What was bought is counted per goods.
		/// </summary>
		static JsonObject Buy(Req req)
		{
			UserState u = req.User;
			int count = Math.Max(1, req.Int("c"));
			JsonObject goods = req.Master.Table("shop").AsArray().OfType<JsonObject>().FirstOrDefault(g => g["goods_id"].I() == req.Int("g"));
			if (goods == null) {
				return Res.Err(Res.ERR_API_WRONG_FORMAT);
			}
			int bought;
			u.bought.TryGetValue(goods["goods_id"].I(), out bought);
			if (goods["limit"].I() > 0 && bought + count > goods["limit"].I()) {
				return Res.Err(ErrShopOverLimit);
			}
			int price = goods["price"].I() * count;
			bool paid;
			switch (goods["payment_type"].I()) {
			case PayECube: paid = u.UseStones(price); break;
			case PayRM: paid = u.Item(16) >= price; if (paid) u.AddItem(16, -price); break;
			case PayVip: paid = u.Item(20) >= price; if (paid) u.AddItem(20, -price); break;
			default: paid = false; break;
			}
			if (!paid) {
				return Res.Err(Res.ERR_NOT_ENOUGH);
			}
			u.bought[goods["goods_id"].I()] = bought + count;
			JsonObject answer = Res.Ok();
			for (int i = 0; i < count; i++) {
				foreach (JsonObject detail in goods["item_list"].AsArray().OfType<JsonObject>()) {
					Grant.Give(req, answer, (JsonObject)detail.DeepClone());
				}
			}
			return u.AddStatus(answer);
		}

		// The stone packs on sale: "itemlist" for the editor build, "purchase" for the devices.
		static JsonObject StoneList(Req req)
		{
			JsonArray packs = req.Master.Table("stoneShop").AsArray();
			if (req.Str("os") == "editor") {
				return Res.Ok().Set("itemlist", packs);
			}
			JsonArray digest = new JsonArray(packs.OfType<JsonObject>().Select(p => (JsonNode)new JsonObject {
				["id"] = p["itemid"].DeepClone(), ["enable"] = true, ["sale"] = p["sale"].DeepClone(), ["bonus"] = p["bonus"].DeepClone(), ["icon"] = p["icon"].DeepClone(),
			}).ToArray());
			return Res.Ok().Set("purchase", new JsonObject { ["list"] = digest, ["validtime"] = UserState.Now + 3600, ["limit"] = 0, ["sale"] = false });
		}

		////////////////////////////////////////////////////////////////
		// Friends
		////////////////////////////////////////////////////////////////
		static JsonObject Friends(Req req, int[] uids)
		{
			JsonArray list = new JsonArray(Players(req).Where(p => uids.Contains(p["uid"].I())).ToArray());
			return new JsonObject { ["list"] = list, ["validtime"] = UserState.Now + 600 };
		}

		// The other players; each last played "idle" seconds ago.
		static IEnumerable<JsonNode> Players(Req req)
		{
			foreach (JsonObject p in req.Master.Table("players").AsArray().OfType<JsonObject>()) {
				JsonObject player = (JsonObject)p.DeepClone();
				player["lasttime"] = UserState.Now - p["idle"].I();
				// The card carries its hero's abilities (the master's ability_id) as its skills, as the battle reads them.
				JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", player["hero"]["id"].I());
				player["hero"]["skillid"] = hero != null ? hero["ability_id"].DeepClone() : new JsonArray();
				yield return player;
			}
		}

		// An offer to another player is taken at once; accepting an offer made to the user likewise. An accept's
		// request the game takes out of its own list and count (daUser.RemoveOfferedList); an offer drops the player's
		// own request, if one waits, on the server alone, so its answer carries the user's request count anew.
		static JsonObject Befriend(Req req, int fid, bool offer)
		{
			UserState u = req.User;
			if (!req.Master.Table("players").AsArray().Any(p => p["uid"].I() == fid)) {
				return Res.Err(Res.ERR_USER_NON_EXIST);
			}
			if (!u.friends.Contains(fid)) {
				if (u.friends.Count >= u.friendMax) return Res.Err(ErrFriendOverRequestCnt);
				u.friends.Add(fid);
			}
			u.offers.Remove(fid);
			JsonObject answer = Res.Ok().Body(Res.FRIEND_LIST, Res.REPLACE, Friends(req, u.friends.ToArray()))
				.Body(Res.USER_DATA, Res.OVERRIDE, u.Player());
			return offer ? answer.Body(Res.USER_PARAM, Res.REPLACE, UserApi.OfferedCount(u)) : answer;
		}

		static JsonObject Release(Req req)
		{
			req.User.friends.Remove(req.Int("fid"));
			return Res.Ok().Body(Res.FRIEND_LIST, Res.REPLACE, Friends(req, req.User.friends.ToArray()))
				.Body(Res.USER_DATA, Res.OVERRIDE, req.User.Player());
		}

		static JsonObject RemoveOffer(Req req)
		{
			foreach (long fid in req.Longs("fid")) {
				req.User.offers.Remove((int)fid);
			}
			return Res.Ok();
		}

		// A player is found by its shown id (open_id) or its uid.
		static JsonObject Search(Req req)
		{
			long id = req.Long("oid");
			JsonNode found = Players(req).FirstOrDefault(p => p["open_id"].L() == id || p["uid"].I() == id);
			return found == null ? Res.Err(Res.ERR_USER_NON_EXIST) : Res.Ok().Set("friend", found);
		}
	}
}
