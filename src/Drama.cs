/*
 * Holds drama script data and caches it on disk. A daDrama carries a chapter's line arrays for
 * opening, choices, ending and battle scenes. dramaDataBase maps each dramaID to a list of daDrama
 * kept sorted by chapter. The constructor loads that map from a gzip-compressed JSON file in the
 * documents path. add stamps the drama with the server time, merges it into its list, and can
 * write the whole map back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using MiniJSON;

public class daDrama {
	public int dramaID;
	public int chapter;
	public string[] charaList;
	public string[] opening;
	public string[] selectA;
	public string[] selectB;
	public string[] selectC;
	public string[] ending;
	public BattleDrama[] battleDrama;
	public int ver;

	public string lastCharaSetHash { get; set; }

	/// <summary>
	/// Returns false only when opening and ending are both null or empty. One non-empty array is
	/// enough to make the drama executable.
	/// </summary>
	public bool isExecutable() {
		if (opening == null || opening.Length == 0) {
			if (ending == null || ending.Length == 0) {
				return false;
			}
		}

		return true;
	}

	public bool HasDrama {
		get {
			return this != null && isExecutable();
		}
	}

	public bool HasOpeningDrama {
		get {
			// opening can still be an empty array here, when only ending holds lines.
			return HasDrama && charaList != null && opening != null;
		}
	}

	public bool HasEndingDrama {
		get {
			return HasDrama && charaList != null && ending != null;
		}
	}

	public void DebugSetRewardFirstQuest() {
		chapter = 1;
		charaList = null;
		opening = new string[1] { "null,0,デバッグ、最初の出会いドラマ？？,C,0" };
		selectA = null;
		selectB = null;
		selectC = null;
		ending = null;
		battleDrama = null;
	}

	public void DebugInsertBgCmd(int bgID) {
		if (opening == null) {
			opening = new string[1]{ string.Format("bg,0,{0},C,0", bgID) };
		} else {
			// Prepends the bg command: the new array is one longer, and every existing line moves
			// up one index.
			string[] newOpening = new string[opening.Length + 1];
			newOpening[0] = string.Format("bg,0,{0},C,0", bgID);
			for (int i = 0; i < opening.Length; ++i) {
				newOpening[i + 1] = opening[i];
			}
			opening = newOpening;
		}
	}
}

public class BattleDrama {
	public int dramaType;
	public int wave;
	public int enemyId;
	public string[] drama;
}

public class daDramaMaster {
	public string[][] dramadata;
	public string[] chapter_list;
	public string[] chara_data_list;
}

public class QuestMaster {
	public daDramaMaster drama;
	public string name;
	public int type;
	public int quest_id;
	public int place_id;
}

public class dramaDataBase {
	private Dictionary<int, List<daDrama>> dramaDB;

	public dramaDataBase() {
		Load();
	}

	public void add(daDrama drama, bool isSave) {
		if (dramaDB == null) {
			DebugUtils.LogNormal("dramaDataBase::add, dramaDB is null. avoid null accessing");
			return;
		}
		// The version is the server time at insertion, and getVersion later reports this value.
		drama.ver = DataManager.getServerTime();

		if (!dramaDB.ContainsKey(drama.dramaID)) {
			DebugUtils.LogNormal("dramaDataBase::add, newCache");
			List<daDrama> Newlist = new List<daDrama>();
			Newlist.Add(drama);
			dramaDB.Add(drama.dramaID, Newlist);
		}
		else {
			List<daDrama> dramalist = dramaDB[drama.dramaID];
			bool IsQuestAdd = false;
			for (int i = 0; i < dramalist.Count; i++) {
				// Every entry with the same chapter is replaced. The drama is appended only when
				// no chapter matched.
				if (dramalist[i].chapter == drama.chapter) {
					dramalist[i] = drama;
					IsQuestAdd = true;
				}
			}
			if (IsQuestAdd == false) {
				dramalist.Add(drama);
			}
			// Sorts by ascending chapter through subtraction, for example chapter 3 vs 1 gives 2,
			// which puts chapter 1 first.
			dramalist.Sort(delegate (daDrama x, daDrama y) {
				return x.chapter - y.chapter;
			});
			foreach (daDrama dr in dramalist) {
				DebugUtils.LogNormal("Check Save dramaID:" + dr.dramaID + " Chapter:" + dr.chapter);
			}
		}

		// With isSave false, the change stays in memory until some later Save call.
		if (isSave) {
			Save();
		}
	}

	public List<daDrama> findDrama(int questID) {
		if (dramaDB.ContainsKey(questID)) {
			return dramaDB[questID];
		}
		else {
			// Returns the live list held in the cache, so changes made by the caller alter the
			// cache directly.
			return null;
		}
	}

	public int getVersion(int questID, int chapter) {
		List<daDrama> drama = findDrama(questID);

		for (int i = 0; i < drama.Count; i++) {
			if (drama[i].chapter == chapter) {
				return drama[i].ver;
			}
		}

		// A list with no entry for the chapter yields 0.
		return 0;
	}

	public void Save() {
		try {
			var povpath = FileLoader.GetDocumentsPath() + "/drama.data3";
			// The whole dictionary is serialized and compressed on every save, then written over
			// the file. A failure is only logged, so callers never see an error.
			string serialized = Json.Serialize(dramaDB);
			byte[] data = GZipStream.CompressString(serialized);
			NativePlugin.WriteBinary(povpath, data);
		}
		catch (Exception e) {
			DebugUtils.LogNormal("writepov failed " + e);
		}
	}

	private void Load() {
		var povpath = FileLoader.GetDocumentsPath() + "/drama.data3";

		// The map is created before any early return, so a missing or unreadable file leaves an
		// empty cache instead of null.
		dramaDB = new Dictionary<int, List<daDrama>>();
		if (!File.Exists(povpath)) {
			return;
		}

		var data = NativePlugin.ReadBinary(povpath);
		if (data == null) {
			return;
		}

		string deserialized = null;
		try {
			deserialized = GZipStream.UncompressString(data);
			if (deserialized == null) {
				return;
			}
		} catch (Exception e) {
			DebugUtils.LogNormal("povdata load failed. [" + e + "]");
		}

		object list = Json.Deserialize(deserialized);
		// The top level must be a JSON object. Anything else leaves the cache empty.
		var dict = list as Dictionary<string, object>;
		if (list == null || dict == null) {
			return;
		}

		bool hasNullList = false;
		int count = 0;
		foreach (var kv in dict) {
			List<object> l = kv.Value as List<object>;
			// Any entry whose value is not a list stops the loop and marks the data for discard.
			if (l == null) {
				hasNullList = true;
				break;
			}

			var newList = new List<daDrama>();
			foreach (var d in l) {
				daDrama drama = new daDrama();
				Json.ToObject(drama, d);
				newList.Add(drama);
			}

			newList.Sort(delegate (daDrama x, daDrama y) {
				return x.chapter - y.chapter;
			});

			// Keys come back from JSON as strings and are parsed back to dramaID. A key that is
			// not an integer throws here.
			dramaDB.Add(int.Parse(kv.Key), newList);
			count++;
		}

		// 古いデータが残ってる場合があるので
		if (hasNullList) {
			// The whole cache is dropped, including lists already loaded before the bad entry.
			dramaDB = new Dictionary<int, List<daDrama>>();
		}
	}
}
