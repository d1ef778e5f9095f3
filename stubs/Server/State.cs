// Stand-in for the game server: the one user's state, kept in memory and saved to stateDir/user.json
// after every request, and the body nodes that show it to the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>
	/// The user. Cards, characters, weapons, presents, quests and the deck are kept in the shapes the
	/// game reads (CardInfo, CharaInfo, PresentInfo, QuestCurrent, PartyDeck ...).
	/// </summary>
	internal class UserState
	{
		public string uuid;
		public string sid;
		public int uid;
		public long open_id;
		public bool banned;
		public string name = string.Empty;
		public string heroName;
		public int lv = 1;
		public int exp;
		public int tutorial;
		public int extra_tutorial;
		public int stoneGiven;
		public int stonePay;
		public Dictionary<int, int> items = new Dictionary<int, int>();
		// Potential items (cores) by id.
		public Dictionary<int, int> cores = new Dictionary<int, int>();
		// Raid fragments (RaidUserFragmentInfo: item_id, cnt, total_cnt, swap_cnt_idx).
		public JsonArray fragments = new JsonArray();
		public int staminaMax;
		public int stmRefillTime;
		// AP held above the maximum (a drink of 10's AP past it), spent first.
		public int overflow_stamina;
		public int searchMax;
		public int searchPt;
		public int skipMax;
		public int skipPt;
		public int costMax;
		public int cardMax;
		public int weaponMax;
		public int friendMax;
		public int clientFlag;
		public int optionFlag;
		public int year;
		public int month;
		public int create_time;
		public int loginTotal;
		public int lastLoginDay;
		// Cards, weapons and presents are numbered from here, apart from the characters, whose index is their id.
		public long nextIdx = 1000;
		public JsonArray charas = new JsonArray();
		public JsonArray cards = new JsonArray();
		public JsonArray weapons = new JsonArray();
		public JsonArray presents = new JsonArray();
		public JsonArray quests = new JsonArray();
		public JsonArray places = new JsonArray();
		public JsonArray missions = new JsonArray();
		public JsonArray finished = new JsonArray();
		public JsonObject deck = new JsonObject();
		public JsonObject greatBattle;
		public List<int> friends = new List<int>();
		public List<int> offers = new List<int>();
		public Dictionary<int, int> bought = new Dictionary<int, int>();
		// Per gacha id: draws, step-up steps, an era gacha's box.
		public JsonObject gachas = new JsonObject();
		public Dictionary<string, int> incentives = new Dictionary<string, int>();
		// Raids opened with keys: raid id -> the end of the opening, and its start.
		public Dictionary<int, int> raidUnlocks = new Dictionary<int, int>();
		public Dictionary<int, int> raidUnlockStarts = new Dictionary<int, int>();
		// Raids won: "raid/difficulty" -> wins; an event difficulty's best rank ("daily:1/0", "raid:1/0": a raid's
		// best rank, by which it can be skipped) and a day's wins ("daily:1/0@DAY").
		public Dictionary<string, int> raidWins = new Dictionary<string, int>();
		public string account;
		public string password;
		public int pass_validtime;
		public string noahID;
		// The battle or drama entered last and not yet reported (quest id, mode, party).
		public int playQuest;
		public string playMode;
		public int playParty;
		// The raid difficulty entered last.
		public int playDifficulty;

		public static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		public long NewIdx() { return nextIdx++; }

		public int Item(int id)
		{
			int cnt;
			return items.TryGetValue(id, out cnt) ? cnt : 0;
		}

		public void AddItem(int id, int cnt)
		{
			items[id] = Math.Max(0, Item(id) + cnt);
		}

		public int Stones { get { return stoneGiven + stonePay; } }

		// Given stones are spent before paid ones.
		public bool UseStones(int cnt)
		{
			if (Stones < cnt) return false;
			int fromGiven = Math.Min(cnt, stoneGiven);
			stoneGiven -= fromGiven;
			stonePay -= cnt - fromGiven;
			return true;
		}

		public int NextExp { get { return lv * 100; } }

		// Exp gained raises the level; each level asks lv * 100 more exp and raises the caps a little.
		public void AddExp(int value)
		{
			exp += value;
			while (exp >= NextExp) {
				exp -= NextExp;
				lv++;
				staminaMax += 1;
				costMax += 2;
				stmRefillTime = Now;
			}
		}

		public int Stamina(int recover)
		{
			int left = stmRefillTime - Now;
			return left <= 0 ? staminaMax : Math.Max(0, staminaMax - (left + recover - 1) / recover);
		}

		public bool UseStamina(int cost, int recover)
		{
			if (Stamina(recover) + overflow_stamina < cost) return false;
			int fromOverflow = Math.Min(cost, overflow_stamina);
			overflow_stamina -= fromOverflow;
			stmRefillTime = Math.Max(stmRefillTime, Now) + (cost - fromOverflow) * recover;
			return true;
		}

		// AP given back (a drink of 10 a vial, a lost battle's seven tenths): up to the full stamina, the rest kept above it.
		public void AddStamina(int ap, int recover)
		{
			int missing = staminaMax - Stamina(recover);
			overflow_stamina += Math.Max(0, ap - missing);
			stmRefillTime = Math.Max(Now, stmRefillTime - ap * recover);
		}

		public JsonObject Find(JsonArray list, string key, long value)
		{
			return list.OfType<JsonObject>().FirstOrDefault(o => o[key] != null && o[key].L() == value);
		}

		public void Remove(JsonArray list, string key, long value)
		{
			JsonObject o = Find(list, key, value);
			if (o != null) list.Remove(o);
		}

		////////////////////////////////////////////////////////////////
		// Body nodes
		////////////////////////////////////////////////////////////////
		public JsonObject Player()
		{
			return new JsonObject {
				["name"] = name, ["heroName"] = heroName ?? name, ["open_id"] = open_id, ["lv"] = lv,
				["exp"] = exp, ["disp_exp"] = exp, ["next_exp"] = NextExp,
				["friendCnt"] = friends.Count, ["friendMax"] = friendMax,
				["staminaMax"] = staminaMax, ["stmRefillTime"] = stmRefillTime, ["overflow_stamina"] = overflow_stamina,
				["searchMax"] = searchMax, ["searchPt"] = searchPt, ["skipMax"] = skipMax, ["skipPt"] = skipPt,
				["costMax"] = costMax, ["cardMax"] = cardMax, ["weaponMax"] = weaponMax,
				["create_time"] = create_time, ["tutorial"] = tutorial, ["extra_tutorial"] = extra_tutorial,
				["clientFlag"] = clientFlag, ["optionFlag"] = optionFlag, ["year"] = year, ["month"] = month,
				["loginTotal"] = loginTotal, ["presentCnt"] = presents.Count,
			};
		}

		public JsonArray ItemList()
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, int> kv in items) {
				list.Add(new JsonObject { ["item_id"] = kv.Key, ["cnt"] = kv.Value });
			}
			return list;
		}

		public JsonArray CoreList()
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, int> kv in cores) {
				list.Add(new JsonObject { ["id"] = kv.Key, ["cnt"] = kv.Value });
			}
			return list;
		}

		public JsonObject StoneCnt()
		{
			return new JsonObject { ["given"] = stoneGiven, ["pay"] = stonePay, ["total"] = Stones };
		}

		public JsonObject TmpData()
		{
			return new JsonObject { ["present_cnt"] = presents.Count, ["total_login_cnt"] = loginTotal };
		}

		/// <summary>The player, stones and items after a change that touched them.</summary>
		public JsonObject AddStatus(JsonObject answer)
		{
			return answer.Body(Res.USER_DATA, Res.OVERRIDE, Player())
				.Body(Res.STONE_CNT, Res.REPLACE, StoneCnt())
				.Body(Res.ITEM_LIST, Res.REPLACE, ItemList());
		}

		public static JsonNode Clone(JsonNode node)
		{
			return node == null ? null : node.DeepClone();
		}
	}

	/// <summary>Holds the user and writes it to stateDir/user.json.</summary>
	internal class Store
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly string _file;
		public UserState User;

		public Store(string stateDir)
		{
			Directory.CreateDirectory(stateDir);
			_file = Path.Combine(stateDir, "user.json");
			if (File.Exists(_file)) {
				User = JsonSerializer.Deserialize<UserState>(File.ReadAllText(_file), Options);
			}
		}

		public void Save()
		{
			if (User != null) {
				// Written whole, then put in place, so a reader never sees half a file.
				File.WriteAllText(_file + ".tmp", JsonSerializer.Serialize(User, Options));
				File.Move(_file + ".tmp", _file, true);
			}
		}
	}
}
