// Stand-in for the game server: the pages made for the game's web view under /dynamic_web/. A gacha's draw buttons
// (dynamic_web/gacha/button?type=T&id=G) are a plain page with one link a button; a link to "unity:MESSAGE" hands
// MESSAGE to the game through the web view's callback, here "Gacha?gacha_id=..&gacha_type=..&button_id=..".
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class WebApi
	{
		/// <summary>
		/// The page at the request's path for this user, or null when there is no such page.
		/// </summary>
		public static string Page(Req req)
		{
			return req.Path == "/dynamic_web/gacha/button" ? GachaButtons(req) : null;
		}

		/// <summary>
		/// A gacha's buttons as this user sees them (data/lottery.json; a step-up button at the user's step): each
		/// one the user can still press is a link that draws with it.
		/// </summary>
		static string GachaButtons(Req req)
		{
			int type = req.Int("type"), id = req.Int("id");
			JsonObject gacha = req.Master.Table("gacha").AsArray().OfType<JsonObject>()
				.FirstOrDefault(g => g["gacha_id"].I() == id && g["type"].I() == type);
			if (gacha == null) return null;
			JsonNode steps = req.User.gachas[id.ToString()]?["steps"];
			StringBuilder page = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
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
	}
}
