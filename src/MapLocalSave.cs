/*
 * Keeps map-screen flags and choices in PlayerPrefs. Fixed entries are addressed through the Key
 * enum, which indexes the s_keyArr name table; per-character, per-area and per-story entries use
 * keys formatted with an ID. Flags are stored as the ints 1 and 0, and a missing int key reads as
 * 0, so an unset flag reads as false. Clear walks the character, area and chain-story data in
 * DataManager to delete each per-ID key it can name, then deletes the fixed keys.
 */
using UnityEngine;

//==============================================================
public static class MapLocalSave
{
	/// <summary>
	/// Each member's int value indexes s_keyArr, so the two orders must match; for example,
	/// MapPartySelectIndex is 2 and maps to "Map_PartySelect_Index". A new member needs its string
	/// added at the same position.
	/// </summary>
	public enum Key
	{
		
		LastPartnerCharID,
		doneEffectCardRF,


		MapPartySelectIndex,

		MapHelperSelectSort,
		MapHelperSelectInfo,

		MapRaidBookExperience,

		MapAvatarTextureID,
		MapAvatarCharaID,
	}
	
	/// <summary>
	/// GetFlg tests for exactly 1, so any other stored int is false.
	/// </summary>
	private const int kTrue = 1;
	private const int kFalse = 0;

	private static readonly string[] s_keyArr =
	{
		"LastPartnerCharID",
		"doneEffectCardRF",
		"Map_PartySelect_Index",

		"Map_HelperSelect_Sort",
		"Map_HelperSelect_Info",

		"Map_RaidBook_Experience",

		"Map_AvatarTextureID",
		"Map_AvatarCharaID",
	};


	/// <summary>
	/// Deletes only keys whose IDs appear in the loaded data; keys for other IDs and the
	/// per-difficulty great-battle keys remain. Nothing is written to disk here.
	/// </summary>
	public static void Clear()
	{
        // NP
        liveCharaParameter[] liveArr = DataManager.live.liveinfo;
        if (liveArr != null)
        {
            int count = liveArr.Length;
            for (var i = 0; i < count; ++i)
            {
                liveCharaParameter livep = liveArr[i];
                if (livep == null)
                {
                    continue;
                }

                string key = GetKeyNewPartnerDone(livep.cid);

                SafeDelete(key);

                // Only sub characters have an invite-effect key to delete.
                if (livep.IsSubChara())
                {
                    key = GetKeyEfInviteSubRelaterDone(livep.cid);

                    SafeDelete(key);
                }
            }
        }


		// エリア
		daAreaInfo[] areaArr = DataManager.map.getAreas();
		if (areaArr != null)
		{
			int count = areaArr.Length;
			for (int index = 0; index < count; ++index)
			{
				daAreaInfo dataArea = areaArr[index];
				if (dataArea == null)
				{
					continue;
				}

				string key = GetKeyLastPlayed(dataArea.areaId);

				SafeDelete(key);

				key = GetKeyLastYear(dataArea.areaId);

				SafeDelete(key);
			}
		}

		// 連鎖
		MstChainStoryInfo[] chainstoryinfoArr = DataManager.chainStory.chainstoryinfo;
		if (chainstoryinfoArr != null)
		{
			int count = chainstoryinfoArr.Length;
			for (int index = 0; index < count; ++index)
			{
				MstChainStoryInfo info = chainstoryinfoArr[index];
				if (info == null)
				{
					continue;
				}

				string key = GetKeyNewChainStoryDone(info.story_id);
				
				SafeDelete(key);
			}
		}


		// 固定キー
		foreach (string key in s_keyArr)
		{
			SafeDelete(key);
		}

	}

	/// <summary>
	/// HasKey is checked first, so an absent key is skipped.
	/// </summary>
	static void SafeDelete(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.DeleteKey(key);
		}
	}



	//--------------------------------------------------------------
	// 参戦
	private static string GetKeyNewPartnerDone(int cid)
	{
		// Example: cid 1001 gives "newPartnerDone1001".
		return string.Format("newPartnerDone{0}", cid);
	}

	// 呼び出してもらうカード：ステージ召喚肯定演出
	private static string GetKeyEfInviteSubRelaterDone(int cid)
	{
		return string.Format("efInviteSubReDone{0}", cid);
	}

	private static string GetKeyLastPlayed(int areaID)
	{
		return string.Format("lastPlayed{0}", areaID);
	}

	private static string GetKeyLastYear(int areaID)
	{
		return string.Format("lastYear{0}", areaID);
	}

	// 連鎖肯定演出
	public static string GetKeyNewChainStoryDone(int storyID)
	{
		return string.Format("newChainStoryDone{0}", storyID);
	}


	// ---

	// RevenantFragmentCardエフェクトが再生されていればいい
	public static bool IsDoneEffectCardRFGet()
	{
		int flg = GetInt(Key.doneEffectCardRF);

		return flg == kTrue;
	}

	public static void SetFlgEffectCardRFGet(bool b)
	{
		int value = b ? kTrue : kFalse;
		SetInt(Key.doneEffectCardRF, value);
	}
	
	// --- 参戦

	// 未だに参戦させていない状態か
	public static bool IsNewPartner(int cid)
	{
		string key = GetKeyNewPartnerDone(cid);

		// A missing key reads as 0, so a character counts as new until SetNewPartnerDone stores 1.
		return (false == GetFlg(key));
	}

	// 参戦完了
	public static void SetNewPartnerDone(int cid)
	{
		string key = GetKeyNewPartnerDone(cid);

		SetFlg(key, true);
	}


	// --- 呼び出してもらうカード：ステージ召喚肯定演出

	// 呼び出してもらうカード：ステージ召喚肯定演出が再生されていればよい
	public static bool IsDoneEffectInviteSubRelater(int cid)
	{
		string key = GetKeyEfInviteSubRelaterDone(cid);

		return  GetFlg(key);
	}

	public static void SetEffectInviteSubRelaterDone(int cid)
	{
		string key = GetKeyEfInviteSubRelaterDone(cid);

		SetFlg(key, true);
	}


	// -- エリア --

	// 最後にプレイした場所
	public static int GetLastPlayedPlaceID(int areaID)
	{
		string key = GetKeyLastPlayed(areaID);

		// Returns 0 when nothing is stored, so a stored place ID of 0 can be told apart only
		// through DoExistLastPlayedPlaceID.
		if (DoExistLastPlayedPlaceID(areaID))
		{
			return GetInt(key);
		}
		else
		{
			return 0;
		}
	}

	// 最後にプレイした場所IDを保存する
	public static void SetlastPlayedPlaceID(int areaID, int placeID)
	{
		string key = GetKeyLastPlayed(areaID);
		SetInt(key, placeID);
	}

	// 最後にプレイした場所IDが保存されているか
	public static bool DoExistLastPlayedPlaceID(int areaID)
	{
		string key = GetKeyLastPlayed(areaID);

		return PlayerPrefs.HasKey(key);
	}

	public static string GetLastPlayedYear(int areaID)
	{
		string key = GetKeyLastYear(areaID);

		if (DoExistLastPlayedYear(areaID))
		{
			return GetStr(key);
		}
		else
		{
			// null means no year has been saved for this area.
			return null;
		}
	}

	public static void SetlastPlayedYear(int areaID, string szYear)
	{
		string key = GetKeyLastYear(areaID);
		SetStr(key, szYear);
	}
	

	public static bool DoExistLastPlayedYear(int areaID)
	{
		string key = GetKeyLastYear(areaID);

		return PlayerPrefs.HasKey(key);
	}



	// -- 連鎖肯定演出
	public static bool IsDoneEffectNewChainStory(int storyID)
	{
		string key = GetKeyNewChainStoryDone(storyID);

		return GetFlg(key);
	}

	public static void SetEffectNewChainStoryDone(int storyID)
	{
		string key = GetKeyNewChainStoryDone(storyID);

		SetFlg(key, true);
	}

	// 経験値受け取り演出
	public static bool IsDoneRaidBookExperience()
	{
		return GetFlg(Key.MapRaidBookExperience);
	}

	public static void SetRaidBookExperienceDone()
	{
		SetFlg(Key.MapRaidBookExperience, true);
	}

    // 大決戦の最後にプレイした時のレベル情報
    // -1 : 未プレイ
    public static int GetLastPlayedGreatBattleLevel(int id, int difficulty)
    {
        // Each difficulty has one key holding "id,level" for the last played id only; for example,
        // stored "12,3" returns 3 for id 12 and -1 for id 13. int.Parse throws FormatException if
        // either part is not an integer.
        string key = string.Format("GreatBattle_LastPlayedInfo_AtDifficluty{0}", difficulty);
        if ( PlayerPrefs.HasKey(key) ) 
        {
            string keyStr = GetStr(key);
            string[] splited = keyStr.Split(',');
            
            if (splited.Length == 2)
            {
                int lastPlayedID = int.Parse(splited[0]);
                if ( lastPlayedID > 0 && id == lastPlayedID)
                {
                    int level = int.Parse(splited[1]);
                    return level;
                }
            }
        }

        return -1;
    }
    
    // 呼出先で記録
    public static void SetLastPlayedGreatBattleLevel(int id, int difficulty, int level)
    {
        // Overwrites the entry for this difficulty, so only one id per difficulty is remembered.
        string value = string.Format("{0},{1}", id, level);

        string key = string.Format("GreatBattle_LastPlayedInfo_AtDifficluty{0}", difficulty);
        SetStr(key, value);
    }

	// --- 編成パーティ番号

	public static int GetBattlePartyIndex()
	{
		// During the tutorial, party 0 is always used and stored values are neither read nor
		// changed.
		if(SequenceManager.IsTutorial())
			return 0;
		int index = 0;

		// ローカルの情報
		int iLocalPartyIdx = GetInt(Key.MapPartySelectIndex);

		daBattle battle = DataManager.battle;

		if (battle != null)
		{
			index = battle.partyIdx;

			// ローカルの値を優先する
			if (index != iLocalPartyIdx)
			{
				index = iLocalPartyIdx;
				// The saved local index wins and is written back into DataManager.battle so the
				// two agree; if nothing was saved, the local value is 0.
				battle.partyIdx = iLocalPartyIdx;
			}	
		}
		else
		{
			index = iLocalPartyIdx;
		}

		return index;
	}

	public static void SetBattlePartyIndex(int index)
	{
		// A negative index is ignored and the previous value is kept.
		if (index >= 0)
		{
			SetInt(Key.MapPartySelectIndex, index);
		}
	}



	// --- 型をWrapする
	public static int GetInt(Key e)
	{
		// The enum's int selects the name from s_keyArr; PlayerPrefs.GetInt returns 0 for a
		// missing key.
		return PlayerPrefs.GetInt(s_keyArr[(int)e]);
	}

	public static void SetInt(Key e, int value)
	{
		PlayerPrefs.SetInt(s_keyArr[(int)e], value);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static bool GetFlg(Key e)
	{
		return GetInt(e) == kTrue;
	}

	public static void SetFlg(Key e, bool b)
	{
		int value = b ? kTrue : kFalse;
		SetInt(e, value);
	}

	/// <summary>
	/// The string-key flag helpers are private and serve the ID-formatted keys; only the Key
	/// overloads are public.
	/// </summary>
	private static bool GetFlg(string key)
	{
		return GetInt(key) == kTrue;
	}

	private static void SetFlg(string key, bool b)
	{
		int value = b ? kTrue : kFalse;
		SetInt(key, value);
	}

	static string GetStr(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	static void SetStr(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void Save()
	{
		// PlayerPrefs.Save writes pending changes to disk; otherwise Unity writes them when the
		// application quits.
		PlayerPrefs.Save();
	}
}
