// Stand-in for the game server: master data ("/data/NAME"), the list of delivered files, the tutorial
// files, the contents root, banners and the temporary counters.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class DataApi
	{
		public static void Register(Router r)
		{
			foreach (string name in r.Master.Names) {
				string key = name;
				r.Open("/data/" + key, req => {
					JsonObject answer = req.Master.Get(key);
					answer["res"] = Res.OK;
					return answer;
				});
			}
			r.Open("/data/contents_root", ContentsRoot);
			r.Open("/data/deliver_list", DeliverList);
			r.Open("/data/tutorial_files", req => Res.Ok().Set("files", req.Master.Table("tutorialFiles")));
			r.Api("/data/banner", Banner);
			r.Api("/tmp", req => Res.Ok().Body(Res.TMP_DATA, Res.REPLACE, req.User.TmpData()));
		}

		// The files are served by this stand-in under the host name the game asked for.
		static JsonObject ContentsRoot(Req req)
		{
			return Res.Ok().Set("root", "http://" + req.Host + "/contents/");
		}

		static JsonObject DeliverList(Req req)
		{
			return Res.Ok().Set("files", req.Master.DeliverFiles((string)req.Master.Tables["bundleRoot"]));
		}

		// Banners, campaigns and incentives whose time is open now.
		static JsonObject Banner(Req req)
		{
			int now = UserState.Now;
			JsonArray banners = new JsonArray(req.Master.Table("banner").AsArray()
				.Where(b => b["start"].I() <= now && now < b["end"].I()).Select(b => b.DeepClone()).ToArray());
			return Res.Ok().Set("bannerinfo", banners).Set("incentiveinfo", req.Master.Table("incentive"));
		}
	}
}
