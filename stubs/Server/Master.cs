// Stand-in for the game server: the master data (data/master/NAME.json, one file per master data name
// the game asks for), the server's own tables (data/tables.json: new user, shop, banners ...; data/AREA.json: an area's own)
// and the files it delivers (data/contents/..., data/web/page.html).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	internal class Master
	{
		readonly string _dir;
		readonly Dictionary<string, JsonObject> _master = new Dictionary<string, JsonObject>();
		public readonly JsonObject Tables;

		public Master(string dataDir)
		{
			_dir = dataDir;
			foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "master"), "*.json")) {
				_master[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(System.IO.File.ReadAllText(file)).AsObject();
			}
			Tables = JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(dataDir, "tables.json"))).AsObject();
			// An area's own tables (data/AREA.json) join the shared ones; a table both hold by name joins entry by entry.
			foreach (string file in Directory.GetFiles(dataDir, "*.json").Where(f => Path.GetFileName(f) != "tables.json").OrderBy(f => f)) {
				foreach (KeyValuePair<string, JsonNode> table in JsonNode.Parse(System.IO.File.ReadAllText(file)).AsObject().ToList()) {
					JsonObject shared = Tables[table.Key] as JsonObject;
					if (shared != null && table.Value is JsonObject) {
						foreach (KeyValuePair<string, JsonNode> entry in table.Value.AsObject().ToList()) {
							shared[entry.Key] = entry.Value.DeepClone();
						}
					} else {
						Tables[table.Key] = table.Value.DeepClone();
					}
				}
			}
		}

		public IEnumerable<string> Names { get { return _master.Keys; } }

		// A copy, so an answer can own it.
		public JsonObject Get(string name)
		{
			JsonObject data;
			return _master.TryGetValue(name, out data) ? data.DeepClone().AsObject() : null;
		}

		public JsonNode Table(string name)
		{
			return Tables[name].DeepClone();
		}

		// Every master data set carries the version in tables.json; "servertime" is the server's clock.
		public JsonObject Versions(UserState user)
		{
			JsonObject ver = new JsonObject();
			foreach (string name in _master.Keys) {
				ver[name] = Tables["version"].I();
			}
			ver["servertime"] = UserState.Now;
			ver["reload"] = 0;
			return ver;
		}

		/// <summary>The records of a master list (e.g. "heroinfo" of "charainfo") as objects.</summary>
		public IEnumerable<JsonObject> Rows(string name, string key)
		{
			return _master[name][key].AsArray().OfType<JsonObject>();
		}

		public JsonObject Row(string name, string key, string idKey, long id)
		{
			return Rows(name, key).FirstOrDefault(o => o[idKey].L() == id);
		}

		////////////////////////////////////////////////////////////////
		// Delivered files
		////////////////////////////////////////////////////////////////
		string ContentsDir { get { return Path.Combine(_dir, "contents"); } }

		// "/contents/A/B" is data/contents/A/B; every "/web/..." page but a gacha's contents (WebApi) is data/web/page.html.
		public byte[] File(string urlPath)
		{
			string file = urlPath.StartsWith("/web/")
				? Path.Combine(_dir, "web", "page.html")
				: Path.GetFullPath(Path.Combine(ContentsDir, Uri.UnescapeDataString(urlPath.Substring("/contents/".Length))));
			if (!file.StartsWith(Path.GetFullPath(_dir)) || !System.IO.File.Exists(file)) {
				return null;
			}
			return System.IO.File.ReadAllBytes(file);
		}

		/// <summary>
		/// The files under data/contents/ROOT (ROOT being the game's bundle folder), by folder: folder ->
		/// { file name -> SHA-1 of the file }.
		/// </summary>
		public JsonObject DeliverFiles(string root)
		{
			JsonObject files = new JsonObject();
			string rootDir = Path.Combine(ContentsDir, root);
			foreach (string file in Directory.GetFiles(rootDir, "*", SearchOption.AllDirectories).OrderBy(f => f)) {
				string rel = Path.GetRelativePath(rootDir, file).Replace('\\', '/');
				string folder = rel.Contains('/') ? rel.Substring(0, rel.LastIndexOf('/')) : string.Empty;
				JsonObject list = files[folder] as JsonObject;
				if (list == null) files[folder] = list = new JsonObject();
				list[rel.Substring(rel.LastIndexOf('/') + 1)] = Convert.ToHexString(SHA1.HashData(System.IO.File.ReadAllBytes(file))).ToLowerInvariant();
			}
			return files;
		}
	}
}
