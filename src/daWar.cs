/*
 * Holds the fixed list of difficulty choices for a war. The constructor builds three entries, and
 * GetAllSelectDifficultyies hands out a new list over the same entries, so callers may add or
 * remove items without touching the stored list, while changes to an entry itself are shared.
 */
using UnityEngine;
using System.Collections.Generic;

public class daWar
{
	/// <summary>
	/// 難易度選択のデータ
	/// </summary>
	public class SelectDifficulty
	{
		public QuestCurrent.Rank result_rank;			// 結果のランク
		public int stamina;			//　スタミナ
		public int score;			//　スコア
		public int difficulty;		//　難易度
		public bool no_continue;	//　コンティニューできないフラグ
		public RewardBoxData reward_data;	//　難易度クリアの報酬

		public SelectDifficulty()
		{
			result_rank = QuestCurrent.Rank.None;
		}

		/// <summary>
		///　クリア報酬を受け取ったかの判定
		/// </summary>
		/// <returns><c>true</c>, if get reward was didd, <c>false</c> otherwise.</returns>
		/// <param name="condition">Condition.</param>
		public bool DidGetReward( EventClearCondition condition )
		{
			// Under EventClearCondition.None the reward counts as taken once the rank's integer
			// value reaches that of Rank.C; under SRank only an S rank counts; any other condition
			// never does.
			switch( condition )
			{
			case EventClearCondition.None:
				return (int)result_rank >= (int)QuestCurrent.Rank.C;

			case EventClearCondition.SRank:
				return result_rank == QuestCurrent.Rank.S;

			default:
				return false;
			}
		}
	}

	
	/// <summary>
	/// 難易度リスト
	/// </summary>
	private List<SelectDifficulty> _selectDifficultyies;

	public daWar()
	{
		List<SelectDifficulty> list = new List<SelectDifficulty>();
		// Difficulties 1, 2 and 3 cost 1, 12 and 31 stamina and give the same number as score; all
		// of them forbid continuing and reward a normal box.
		list.Add( new SelectDifficulty(){result_rank = QuestCurrent.Rank.None, stamina = 1 , score = 1, 
			difficulty = 1, no_continue = true, 
			reward_data = new RewardBoxData(){ type = TreasureBoxType.box, box = TreasureType.Normal }
		});
		list.Add( new SelectDifficulty(){result_rank = QuestCurrent.Rank.None, stamina = 12 , score = 12, 
			difficulty = 2, no_continue = true, 
			reward_data = new RewardBoxData(){ type = TreasureBoxType.box, box = TreasureType.Normal }
		});
		list.Add( new SelectDifficulty(){result_rank = QuestCurrent.Rank.None, stamina = 31 , score = 31, 
			difficulty = 3, no_continue = true,
			reward_data = new RewardBoxData(){ type = TreasureBoxType.box, box = TreasureType.Normal }
		});
		_selectDifficultyies = list;
	}












	/// <summary>
	/// 難易度リストの取得
	/// </summary>
	public List<SelectDifficulty> GetAllSelectDifficultyies()
	{
		return new List<SelectDifficulty>(_selectDifficultyies);
	}
}
