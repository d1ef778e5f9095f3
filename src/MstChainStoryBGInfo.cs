/*
 * Picks a background id for a chain story from how many times it has been cleared. Lookups return
 * kInvalidID when there is no list or no entry matches. daChainStoryBG finds the record for a
 * story id by linear search, skipping null entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MstChainStoryBGInfo {

	private const int kInvalidID = 1;

	public int story_id;
	public Elem[] bg_list;

	public class Elem {
		public int bg_id;
		public int clear_cnt;
	}

	public int FindAppropriateBGID(int clearCnt) {
		if (bg_list == null) {
			return kInvalidID;
		}
		// Scans from the end and returns the last entry whose clear_cnt is at or below clearCnt.
		// For clear_cnt values 0, 3, 5 and clearCnt 4, index 2 fails and index 1 matches. The list
		// must be in ascending order to give the highest threshold reached.
		for (int i = bg_list.Length - 1; i >= 0; --i) {
			Elem e = bg_list[i];

			if (e == null) {
				continue;
			}
			if (e.clear_cnt <= clearCnt) {
				return e.bg_id;
			}
		}

		return kInvalidID;
	}

	public int FindBGID(int clearCnt) {
		if (bg_list == null) {
			return kInvalidID;
		}

		foreach (Elem e in bg_list) {
			if (e == null) {
				continue;
			}
			// Needs an exact clear_cnt match, unlike FindAppropriateBGID, which accepts any
			// threshold already reached.
			if (e.clear_cnt == clearCnt) {
				return e.bg_id;
			}
		}

		return kInvalidID;
	}
}

public class daChainStoryBG {
	public MstChainStoryBGInfo[] chainstoryBginfo = null;

	public MstChainStoryBGInfo FindMstData(int storyID) {
		if (chainstoryBginfo == null) {
			return null;
		}

		foreach (MstChainStoryBGInfo p in chainstoryBginfo) {
			if (p == null) {
				continue;
			}
			if (p.story_id == storyID) {
				return p;
			}
		}

		return null;
	}
}
