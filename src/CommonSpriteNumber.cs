/*
 * Shows the absolute value of an integer with one UISprite per digit, taking digit sprite names
 * from one of three ten-entry tables chosen by _mode. Digits beyond the number of sprites are
 * dropped, and unused positions are hidden or filled with zeros.
 */
using UnityEngine;

/// <summary>
/// 数字スプライト。
/// </summary>
public class CommonSpriteNumber : BaseObject
{
	// Member Methods ==========================================================
	/// <summary>
	/// 数値設定処理
	/// </summary>
	public void SetNum(int val, bool fillBlank)
	{
		int spLen = _spriteNumArr.Length;
		val = Mathf.Abs(val);

		int keta;	// 桁数
		if(val == 0)
		{
			keta = 1;
		}
		else
		{
			// Digit count from log10: 305 gives floor(2.48 + 1) = 3. Zero is handled separately
			// because Log10(0) is negative infinity.
			keta = (int)Mathf.Floor(Mathf.Log10(val) + 1);
		}

		// Capped at the sprite count, so 123456 on four sprites shows only 3456.
		keta = Mathf.Min(keta, spLen);

		string[] spNameArr = GetSpriteNameArr();

		for(int k = 0; k < spLen; ++k)
		{
			UISprite spNumber = _spriteNumArr[k];

			// Index 0 receives the ones digit. For 305 on five sprites, indices 0 to 2 get 5, 0
			// and 3, and indices 3 and 4 are hidden, or show zeros when fillBlank is set.
			if(k < keta)
			{
				int remainder = val % 10;			// 下の桁から順に0〜9を取得していく
				spNumber.enabled = true;
				spNumber.spriteName = spNameArr[remainder];	// スプライト名差し替え
				val /= 10;							// 桁を1つ落とす
			}
			else if(fillBlank == true)
			{
				spNumber.enabled = true;
				spNumber.spriteName = spNameArr[0];
			}
			else
			{
				spNumber.enabled = false;
			}
		}
	}


	/// <summary>
	/// モードによって数字のスプライト名を切り替える
	/// </summary>
	string[] GetSpriteNameArr()
	{
		// A mode without its own case falls back to the gacha names.
		switch(_mode)
		{
		case Mode.Timeleap:
			return s_spNameTimeleapEffectArr;

		case Mode.GachaEffect:
			return s_spNameGachaEffectArr;

		case Mode.ScenarioClear:
			return s_spNameScenarioClearArr;

		default:
			return s_spNameGachaEffectArr;
		}
	}

	// Member Variables ========================================================
	public enum Mode
	{
		GachaEffect,	// ガチャエフェクト
		ScenarioClear,	// シナリオクリア
		Timeleap,		// タイムリープ
	}

	public Mode _mode;


	// 桁の大きいもの順に配置しておくこと
	public UISprite[] _spriteNumArr;


	static readonly string[] s_spNameTimeleapEffectArr = new string[]{
		"map_timeleap_num_0",
		"map_timeleap_num_1",
		"map_timeleap_num_2",
		"map_timeleap_num_3",
		"map_timeleap_num_4",
		"map_timeleap_num_5",
		"map_timeleap_num_6",
		"map_timeleap_num_7",
		"map_timeleap_num_8",
		"map_timeleap_num_9",	// タイムリープ用数字

	};


	// 全数字
	static readonly string[] s_spNameGachaEffectArr = new string[]{
		"rwd_nmber_0",
		"rwd_nmber_1",
		"rwd_nmber_2",
		"rwd_nmber_3",
		"rwd_nmber_4",
		"rwd_nmber_5",
		"rwd_nmber_6",
		"rwd_nmber_7",
		"rwd_nmber_8",
		"rwd_nmber_9",    // ガチャ1枚目表示
	};


	// シナリオクリア時
	static readonly string[] s_spNameScenarioClearArr = new string[]{
		"0",
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8",
		"9",
	};
}
