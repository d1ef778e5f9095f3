// 本クラスをモデルとして箱庭で定義したクラスを生成する

using UnityEngine;

/// <summary>
/// 
/// 	マスターデータで使われるENUMの補助クラス
/// 
/// </summary>

// データシステム-＞本（meキャラ）種類
public enum BOOK_TYPE
{
	/// <summary>
	/// Implicit values run in declaration order, from MAIN=0 to FREE=5.
	/// </summary>
	MAIN,		// メインストーリー
	CHAIN,		// チェインストーリー
	COVER,		// カバーストーリー
	EVENT,		// 復刻イベント
	COLLABO,	// コラボ
	FREE,		// フリー
}
