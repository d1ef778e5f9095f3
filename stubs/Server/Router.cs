// Stand-in for the game server: the one router. Reads the query and form of a request, finds the
// handler for its path and writes the answer as the game's WebClient reads it (gzip'd JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>One request: its path, its query and form values (a key may repeat) and the user.</summary>
	internal class Req
	{
		public string Path;
		public string Host;
		public Dictionary<string, List<string>> Args = new Dictionary<string, List<string>>();
		public UserState User;
		public Master Master;
		public Store Store;

		public string Str(string key, string def = null)
		{
			List<string> list;
			return Args.TryGetValue(key, out list) && list.Count > 0 ? list[0] : def;
		}

		public int Int(string key, int def = 0)
		{
			int v;
			return int.TryParse(Str(key), out v) ? v : def;
		}

		public long Long(string key, long def = 0)
		{
			long v;
			return long.TryParse(Str(key), out v) ? v : def;
		}

		public List<long> Longs(string key)
		{
			List<long> res = new List<long>();
			List<string> list;
			if (Args.TryGetValue(key, out list)) {
				foreach (string s in list) {
					long v;
					if (long.TryParse(s, out v)) res.Add(v);
				}
			}
			return res;
		}

		public void Add(string query)
		{
			foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				string val = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				List<string> list;
				if (!Args.TryGetValue(key, out list)) Args[key] = list = new List<string>();
				list.Add(val);
			}
		}
	}

	internal delegate JsonObject Handler(Req req);

	internal class Router
	{
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly Store _store;
		readonly Master _master;
		// Paths answered before a login (no session asked for) and paths that need the user's session.
		readonly Dictionary<string, Handler> _open = new Dictionary<string, Handler>();
		readonly Dictionary<string, Handler> _api = new Dictionary<string, Handler>();

		public Router(Store store, Master master)
		{
			_store = store;
			_master = master;
			DataApi.Register(this);
			UserApi.Register(this);
			QuestApi.Register(this);
			MapApi.Register(this);
			LotteryApi.Register(this);
			PartyApi.Register(this);
			ShopApi.Register(this);
			GreatBattleApi.Register(this);
		}

		public Master Master { get { return _master; } }

		public void Open(string path, Handler h) { _open[path] = h; }
		public void Api(string path, Handler h) { _api[path] = h; }

		public async Task Handle(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value ?? "/";
			if (path.StartsWith("/contents/") || path.StartsWith("/web/") && path != WebApi.GachaContentsPath) {
				await ServeFile(ctx, path);
				return;
			}

			Req req = new Req { Path = path, Host = ctx.Request.Host.Value, Master = _master, Store = _store };
			req.Add(ctx.Request.QueryString.Value ?? string.Empty);
			using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) {
				req.Add(await reader.ReadToEndAsync());
			}
			string sid = ctx.Request.Cookies["sid"];
			if (path.StartsWith("/dynamic_web/") || path == WebApi.GachaContentsPath) {
				await ServePage(ctx, req, sid);
				return;
			}

			JsonObject answer;
			try {
				lock (_store) {
					answer = Dispatch(req, sid);
				}
			} catch (Exception e) {
				Console.WriteLine("server stand-in: " + path + ": " + e);
				ctx.Response.StatusCode = 500;
				return;
			}
			if (answer == null) {
				ctx.Response.StatusCode = 404;
				return;
			}
			byte[] body = Gzip(Encoding.UTF8.GetBytes(answer.ToJsonString(JsonOptions)));
			ctx.Response.ContentType = "application/octet-stream";
			ctx.Response.ContentLength = body.Length;
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}

		// Open paths answer without a session; the others need the user's session id (cookie "sid").
		JsonObject Dispatch(Req req, string sid)
		{
			Handler h;
			req.User = _store.User;
			JsonObject answer;
			if (_open.TryGetValue(req.Path, out h)) {
				answer = h(req);
			} else if (Find(req.Path, out h)) {
				answer = (req.User == null || req.User.sid != sid) ? Res.Err(Res.ERR_API_INVALID_SESSION) : h(req);
			} else {
				return null;
			}
			answer["mVer"] = _master.Versions(req.User);
			_store.Save();
			return answer;
		}

		// "/atom?..." and "/playbit?..." carry their own parameters after the path name.
		bool Find(string path, out Handler h)
		{
			if (_api.TryGetValue(path, out h)) return true;
			foreach (KeyValuePair<string, Handler> kv in _api) {
				if (kv.Key.EndsWith("*") && path.StartsWith(kv.Key.TrimEnd('*'))) {
					h = kv.Value;
					return true;
				}
			}
			return false;
		}

		async Task ServeFile(HttpContext ctx, string path)
		{
			byte[] data = _master.File(path);
			if (data == null) {
				ctx.Response.StatusCode = 404;
				return;
			}
			ctx.Response.ContentType = path.StartsWith("/web/") ? "text/html; charset=utf-8" : "application/octet-stream";
			ctx.Response.ContentLength = data.Length;
			await ctx.Response.Body.WriteAsync(data, 0, data.Length);
		}

		// A page made for the web view from the user's state (WebApi), for the user's session (the view's cookie).
		async Task ServePage(HttpContext ctx, Req req, string sid)
		{
			string page;
			lock (_store) {
				req.User = _store.User;
				page = req.User == null || req.User.sid != sid ? null : WebApi.Page(req);
			}
			if (page == null) {
				ctx.Response.StatusCode = 404;
				return;
			}
			byte[] data = Encoding.UTF8.GetBytes(page);
			ctx.Response.ContentType = "text/html; charset=utf-8";
			ctx.Response.ContentLength = data.Length;
			await ctx.Response.Body.WriteAsync(data, 0, data.Length);
		}

		static byte[] Gzip(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream()) {
				using (GZipStream gz = new GZipStream(ms, CompressionLevel.Fastest)) {
					gz.Write(data, 0, data.Length);
				}
				return ms.ToArray();
			}
		}
	}
}
