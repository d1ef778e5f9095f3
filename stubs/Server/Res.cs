// Stand-in for the game server: result codes, body node types and helpers that build an answer
// ({"res":..,"body":[{"type":..,"proc":..,"data":..}]}) as DataAccessor walks it.
using System.Text.Json.Nodes;

namespace GameServer
{
	internal static class Res
	{
		// Result codes (the game's DP_RESULT).
		public const int OK = 0;
		public const int ERR_API_INVALID_SESSION = 1;
		public const int ERR_API_WRONG_FORMAT = 2;
		public const int ERR_API_NOT_MODIFIED = 3;
		public const int ERR_USER_NOT_ENOUGH_STAMINA = 103;
		public const int ERR_USER_NON_EXIST = 105;
		public const int ERR_USER_INVALID_NAME = 106;
		public const int ERR_USER_BAN = 107;
		public const int ERR_USER_OVER_CARD_MAX_LIMIT = 108;
		public const int ERR_USER_INVALID_PASSWORD = 112;
		public const int ERR_USER_NON_EXIST_ACCOUNT = 114;
		public const int ERR_USER_EXPIRED_PASSWORD = 115;
		public const int ERR_USER_FINISH_INCENTIVE = 116;
		public const int ERR_USER_OVER_WEAPON_MAXLIMIT = 118;
		public const int ERR_USER_ENOUGH_SKIP_PT = 122;
		public const int ERR_NOT_ENOUGH = 104;
		public const int ERR_RAID_SKIP_MIN_RANK = 612;
		public const int ERR_PURCHASE_INVALID_DATA = 3006;
		public const int ERR_EVENT_NOT_FOUND = 3401;

		// Body node types (the game's RES_TYPE: index in DataAccessor's parser table).
		public const int USER_DATA = 0, CARD_LIST = 1, ITEM_LIST = 2, FRIEND_LIST = 3, PLACE_LIST = 4,
			MAIN_QUEST_LIST = 5, CHARA_QUEST_LIST = 6, OTHER_QUEST_LIST = 7, HELP_LIST = 8,
			FRIEND_OFFERED_LIST = 9, RAID_LIST = 10, GET_CARD_IDS = 11, TMP_DATA = 12, PRESENT_LIST = 13,
			GAME_DATA = 14, STONE_CNT = 15, USER_PARAM = 19, USER_DECK = 20, WEAPON_LIST = 21,
			WEAPON_RECIPE = 22, MATERIAL_LIST = 23, MISSION_LIST = 24, DAILY_BATTLE_LIST = 25,
			USER_CORE_DATA = 26, CHARACTER_LIST = 28, GREATBATTLE_ITEM = 29, GREATBATTLE_DICE = 30,
			OWNED_WEAPON_DATA = 31, GACHA_LIST = 32, USER_FRAGMENT_LIST = 33, RAID_UNLOCK = 36,
			SUBJUGATION_LIST = 37, GREATBATTLE_DATA = 38, CHAINSTORY_INFO = 41,
			GREATBATTLE_CARD_LIST = 44, GREATBATTLE_LIST = 45, MONTHLY_PURCHASE = 48;

		// Body node procedures (the game's RES_PROC).
		public const int REPLACE = 0, OVERRIDE = 1, APPEND = 2, REMOVE = 3;

		public static JsonObject Ok()
		{
			return new JsonObject { ["res"] = OK };
		}

		public static JsonObject Err(int code)
		{
			return new JsonObject { ["res"] = code };
		}

		public static JsonObject Body(this JsonObject answer, int type, int proc, JsonNode data)
		{
			JsonArray body = answer["body"] as JsonArray;
			if (body == null) {
				answer["body"] = body = new JsonArray();
			}
			body.Add(new JsonObject { ["type"] = type, ["proc"] = proc, ["data"] = data });
			return answer;
		}

		// A number of a node, whether it was parsed from text or set in memory as int or long.
		public static long L(this JsonNode node)
		{
			JsonValue v = node.AsValue();
			long l;
			int i;
			if (v.TryGetValue(out l)) return l;
			if (v.TryGetValue(out i)) return i;
			return long.Parse(v.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
		}

		public static int I(this JsonNode node)
		{
			return (int)node.L();
		}

		public static JsonObject Set(this JsonObject answer, string key, JsonNode value)
		{
			answer[key] = value;
			return answer;
		}
	}
}
