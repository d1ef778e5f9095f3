// Stand-in for the game server: the pages made for the game's web view under /dynamic_web/. A gacha's draw buttons
// (dynamic_web/gacha/button?type=T&id=G) are a plain page with one link a button; a link to "unity:MESSAGE" hands
// MESSAGE to the game through the web view's callback, here "Gacha?gacha_id=..&gacha_type=..&button_id=..".
// A gacha's contents (web/gacha/list?type=T&id=G) are a plain page of its heroes.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class WebApi
	{
		public const string GachaContentsPath = "/web/gacha/list";
		const string Head = "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n";
		// The game's rarity names (LotteryRateElemHero), by rarity.
		static readonly string[] Rarities = { "", "N", "HN", "R", "SR", "SSR", "UR" };

		/// <summary>
		/// The page at the request's path for this user, or null when there is no such page.
		/// </summary>
		public static string Page(Req req)
		{
			return req.Path == "/dynamic_web/gacha/button" ? GachaButtons(req) : req.Path == GachaContentsPath ? GachaContents(req) : null;
		}

		// The gacha of the request's type and id (data/lottery.json), or null.
		static JsonObject Gacha(Req req)
		{
			return req.Master.Table("gacha").AsArray().OfType<JsonObject>()
				.FirstOrDefault(g => g["gacha_id"].I() == req.Int("id") && g["type"].I() == req.Int("type"));
		}

		/// <summary>
		/// A gacha's buttons as this user sees them (data/lottery.json; a step-up button at the user's step): each
		/// one the user can still press is a link that draws with it.
		/// </summary>
		static string GachaButtons(Req req)
		{
			int type = req.Int("type"), id = req.Int("id");
			JsonObject gacha = Gacha(req);
			if (gacha == null) return null;
			JsonNode steps = req.User.gachas[id.ToString()]?["steps"];
			StringBuilder page = new StringBuilder(Head);
			JsonArray buttons = gacha["button"].AsArray();
			for (int slot = 0; slot < buttons.Count; slot++) {
				JsonArray stepList = buttons[slot]["steps"] as JsonArray;
				int step = steps?[slot.ToString()]?.I() ?? 0;
				if (stepList != null && step >= stepList.Count) continue;
				JsonObject setting = (stepList != null ? stepList[step] : buttons[slot]["setting"]).AsObject();
				string text = (stepList != null ? "ステップ" + (step + 1) + " " : "") + setting["lot_cnt"].I() + "回 " + setting["price"].I() + "個";
				string link = string.Format("unity:Gacha?gacha_id={0}&gacha_type={1}&button_id={2}", id, type, setting["id"].I());
				page.AppendFormat("<p><a href=\"{0}\">{1}</a></p>\n", WebUtility.HtmlEncode(link), WebUtility.HtmlEncode(text));
			}
			return page.Append("</body></html>\n").ToString();
		}

		/// <summary>
		/// A gacha's contents: each hero of its lists (master gachainfo) with the hero's rarity; for an era box, the
		/// heroes of the packs in this user's box, each with how many copies are left.
		/// </summary>
		static string GachaContents(Req req)
		{
			JsonObject gacha = Gacha(req);
			JsonObject master = req.Master.Rows("gachainfo", "gachainfo").FirstOrDefault(g => g["gacha_id"].I() == req.Int("id") && g["type"].I() == req.Int("type"));
			if (gacha == null || master == null) return null;
			JsonObject box = LotteryApi.Record(req.User, gacha)["box"] as JsonObject;
			JsonArray lists = master["list"].AsArray();
			IEnumerable<JsonNode> packs = box != null ? new[] { lists[0], lists[box["sr_pack_idx"].I()], lists[box["r_pack_idx"].I()] } : lists;
			List<JsonObject> left = box != null ? LotteryApi.BoxLeft(master, box) : null;
			StringBuilder page = new StringBuilder(Head).AppendFormat("<h1>{0}</h1>\n", WebUtility.HtmlEncode((string)gacha["name"]));
			foreach (int cid in packs.SelectMany(p => p["card_ary"].AsArray()).Select(c => c["id"].I()).Distinct()) {
				JsonObject hero = req.Master.Row("charainfo", "heroinfo", "cid", cid);
				string text = Rarities[hero["rarity"].I()] + " " + (string)hero["name"] + (left != null ? " 残り" + left.Count(c => c["id"].I() == cid) : "");
				page.AppendFormat("<p>{0}</p>\n", WebUtility.HtmlEncode(text));
			}
			return page.Append("</body></html>\n").ToString();
		}
	}
}
