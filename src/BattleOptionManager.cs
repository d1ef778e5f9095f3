/*
 * Holds the player's battle settings as public fields and stores them in PlayerPrefs as 0/1
 * integers under fixed keys. Load reads them only when IsEnable reports the option unlocked;
 * otherwise the fields keep their current values. Save writes seven flags and flushes, and
 * SetDefault resets them without saving. BattleSpeed is never persisted here.
 */
using UnityEngine;

public class BattleOptionManager : Singleton<BattleOptionManager>
{
	//出雲阿国ミッションの終了クエストIDはここで定義
	const int LastSengokuQuestID = 10013801;

	//------------------------------------//
	//-----      バトル設定       -----//
	//------------------------------------//
	public bool DispDamage;
	public float BattleSpeed = 2.0f;
	public bool TouchStop = true;
	public bool CharaTouch = true;
	public bool SummonCutIn = true;
	public bool AttackerSearch = true;
	public bool RiderSearch = true;
	public bool ShooterSearch = true;

	public void Load()
	{
		// The isMap argument is not read by IsEnable, so false changes nothing.
		if (!IsEnable(false))
		{
			return;
		}

		TouchStop = PlayerPrefs.GetInt("BattleTouchStop", 1) == 1;
		CharaTouch = PlayerPrefs.GetInt("BattleCharaTouch", 1) == 1;
		// Unlike the other flags, damage display defaults to off when no key is stored.
		DispDamage = PlayerPrefs.GetInt("BattleDispDamage", 0) == 1;
		SummonCutIn = PlayerPrefs.GetInt("BattleSummonCutIn", 1) == 1;
		AttackerSearch = PlayerPrefs.GetInt("BattleAttackerSearch", 1) == 1;
		RiderSearch = PlayerPrefs.GetInt("BattleRiderSearch", 1) == 1;
		ShooterSearch = PlayerPrefs.GetInt("BattleShooterSearch", 1) == 1;
	}

	public void Save()
	{
		PlayerPrefs.SetInt("BattleTouchStop", (TouchStop ? 1 : 0));
		PlayerPrefs.SetInt("BattleCharaTouch", (CharaTouch ? 1 : 0));
		PlayerPrefs.SetInt("BattleDispDamage", (DispDamage ? 1 : 0));
		PlayerPrefs.SetInt("BattleSummonCutIn", (SummonCutIn ? 1 : 0));
		PlayerPrefs.SetInt("BattleAttackerSearch", (AttackerSearch ? 1 : 0));
		PlayerPrefs.SetInt("BattleRiderSearch", (RiderSearch ? 1 : 0));
		PlayerPrefs.SetInt("BattleShooterSearch", (ShooterSearch ? 1 : 0));
		PlayerPrefs.Save();
	}

	public void SetDefault()
	{
		TouchStop = true;
		CharaTouch = true;
		DispDamage = false;
		SummonCutIn = true;
		AttackerSearch = true;
		RiderSearch = true;
		ShooterSearch = true;
	}

	public static bool IsEnable(bool isMap)
	{
		//受け取ってない場合は解禁しない
		if (!DataManager.gameinfo.settings.btl_option)
		{
			return false;
		}

		// With no current main quest, progress counts as one past the last main quest; e.g. last
		// id 10013801 gives 10013802, which unlocks.
		int lastMainQuest = DataManager.quest.questMainLast.questId + 1;

		if (DataManager.quest.DoExistMainQuest())
		{
			lastMainQuest = DataManager.quest.GetMainQuestID();
		}

		// Strictly greater, so a player still on quest 10013801 stays locked.
		return lastMainQuest > LastSengokuQuestID;
	}
}
