/// <summary>
/// Describes one enemy set of an event, with its cost, growth coefficients, win counts, ranks,
/// rewards, drops and helpers. RaidSetting copies these through ShallowCopy. The query methods read
/// the stored ranks and win counts to decide whether the player gets a reward or a skip, and they
/// pick a chapter's drop items.
/// </summary>
public class EventEnesetInfo
{
	public int stamina;

	public int difficulty;

	public int eneset_id;

	public string eneset_name;

	public int score;

	public bool no_continue;

	public float before_grow_coef_hp;

	public float before_grow_coef_atk;

	public float grow_coef_hp;

	public float grow_coef_atk;

	public int win_cnt;

	public int[] disp_ability_ids;

	public ItemDetail reward;

	public RewardBoxData reward_data;

	public BattleBonusCondition[] bonus_text_list;

	public QDDropItemList[] drop_item_list;

	public QDHelper[] helper_list;

	public int helper_flag;

	public int max_win_cnt;

	public QuestCurrent.Rank result_rank = QuestCurrent.Rank.None;

	public QuestCurrent.Rank max_result_rank = QuestCurrent.Rank.None;

	public EventEnesetInfo()
	{
	}

	/// <summary>
	/// Copies every field into a new instance. The arrays and other reference-type fields stay
	/// shared with the source, so changing an element changes it in both.
	/// </summary>
	public EventEnesetInfo ShallowCopy()
	{
		return new EventEnesetInfo
		{
			stamina = this.stamina,
			difficulty = this.difficulty,
			eneset_id = this.eneset_id,
			eneset_name = this.eneset_name,
			score = this.score,
			no_continue = this.no_continue,
			before_grow_coef_hp = this.before_grow_coef_hp,
			before_grow_coef_atk = this.before_grow_coef_atk,
			grow_coef_hp = this.grow_coef_hp,
			grow_coef_atk = this.grow_coef_atk,
			win_cnt = this.win_cnt,
			disp_ability_ids = this.disp_ability_ids,
			reward = this.reward,
			reward_data = this.reward_data,
			bonus_text_list = this.bonus_text_list,
			drop_item_list = this.drop_item_list,
			helper_list = this.helper_list,
			helper_flag = this.helper_flag,
			result_rank = this.result_rank,
			max_result_rank = this.max_result_rank,
			max_win_cnt = this.max_win_cnt
		};
	}

	public bool DidGetReward(EventClearCondition condition)
	{
		// The None condition needs rank C or higher by the enum's ordering, SRank needs exactly S,
		// and any other condition reports no reward.
		switch (condition)
		{
		case EventClearCondition.None:
			return this.result_rank >= QuestCurrent.Rank.C;
		case EventClearCondition.SRank:
			return this.result_rank == QuestCurrent.Rank.S;
		default:
			return false;
		}
	}

	public QDDropItem[] GetDropItemArr(int chapter)
	{
		// Returns null instead of throwing for a missing list, a chapter outside 0..Length-1, a
		// null entry or a null item array; for example, with three entries, chapter 3 gives null.
		if (this.drop_item_list == null)
		{
			return null;
		}
		if (chapter < 0)
		{
			return null;
		}
		if (this.drop_item_list.Length <= chapter)
		{
			return null;
		}
		QDDropItemList qDDropItemList = this.drop_item_list[chapter];
		if (qDDropItemList == null)
		{
			return null;
		}
		QDDropItem[] drop_item_ary = qDDropItemList.drop_item_ary;
		if (drop_item_ary == null)
		{
			return null;
		}
		return drop_item_ary;
	}

	public EventEnesetInfo.SkipStatus DidGetSkip(bool isGrow)
	{
		// The rank check comes first, so it wins over the win limit. Example: best rank B, isGrow
		// true, win_cnt 5 and max_win_cnt 5 give MinGrow; with isGrow false the win count is
		// ignored and the result is OK.
		if (this.max_result_rank < QuestCurrent.Rank.B)
		{
			return EventEnesetInfo.SkipStatus.MinRank;
		}
		if (isGrow)
		{
			if (this.win_cnt >= this.max_win_cnt)
			{
				return EventEnesetInfo.SkipStatus.MinGrow;
			}
		}
		return EventEnesetInfo.SkipStatus.OK;
	}

	public enum SkipStatus
	{
		OK,
		MinRank,
		MinGrow
	}
}
