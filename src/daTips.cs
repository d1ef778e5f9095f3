/*
 * Tip master data: each MstTipsInfo holds its text, frame, battle type and the quests it applies
 * to, and daTips finds one by id.
 */
using UnityEngine;
using System;

// 個別
[Serializable]
public class MstTipsQuestInfo {
	public int quest_id;
	public int chapter_id;
}

[System.Serializable]
public class MstTipsInfo {
	
	public int id;	// 		チップスID
	
	public int battle_type;	//		バトル状態
	public string frame;	// 		フレーム
	public string text;	//		テキスト
	public int[] quest_type; // MasterDataTable.CommonQuestType
	public MstTipsQuestInfo[] quest_info;	// 		クエストに関する情報

	public int start_episode_idx = -1;
	public int start_episode_quest_idx = -1;
	public int end_episode_idx = -1;
	public int end_episode_quest_idx = -1;
	
}

[System.Serializable]
public class daTips {
	public MstTipsInfo[] tipsinfo;

	public MstTipsInfo GetTipsByID(int id)
	{
		// Returns the first tip with this id, or null.
		var tips = Array.Find(tipsinfo, p => p.id == id);
		return tips;
	}
	
}
