/// <summary>
/// Describes one event entry for display: its quest type, event type, open period, unlock condition
/// and the title banner it uses. IsHolding tests the current server time against the half-open
/// range [_start, _end). GetTitleBannerName builds the banner name for GreatBattle events from
/// _uniqueKey, picks ChainStory banners from two three-entry tables by category and quest type, and
/// indexes s_TitleBannerName by event type for the rest.
/// </summary>
public class DispTDEventInfo
{
	/// <summary>
	/// Values from Raid to ChainStory run 0 to 4 and are used as indices into s_TitleBannerName, so
	/// their order must match that table.
	/// </summary>
	public enum EventType
	{
		None = -1,

		Raid,
		Subjugation,
		DailyBattle,
		GreatBattle,
		ChainStory,
	};

	public QuestType _questType = QuestType.None;	// イベントタイプではなく、クエストタイプ

	public EventType _evType;

	public string _banner;	// HOME/CONTENTSから引いてくる場合だけの情報
	
	/// <summary>
	/// _start and _end are server times compared in IsHolding.
	/// </summary>
	public int _start;
	public int _end;
	public int _uniqueKey;	// 表示管理不要と言われたが、GBTだけ表示しないと言われそうだから入れておく
	public string _raidCondition; // 将来、更に機能増える可能性が高いので、nullでないだけで判定していくゴリ押し戦法
	public MstChainStoryInfo.Category _chainStoryCategory;

	public int _priority;
	public bool _isCleared;		// Curで無いのは無限クリア型は出現条件が全て、デイリーバトル
	
	/// <summary>
	/// One entry per EventType in enum order; the GreatBattle slot is null because that type is
	/// formatted from _uniqueKey instead.
	/// </summary>
	private static readonly string[] s_TitleBannerName = new string[]
	{
		"opt_gdt_title_0002", // Raid
		"opt_gdt_title_0003", // Subjugation
		"opt_gdt_title_0004", // DailyBattle
		null,    // gbt_
		"opt_gdt_title_0000", // ChainStory(デフォルト:汎用Category_Storyクエストに使われる)
	};

	/// <summary>
	/// Entries follow the order Chain, ChainCollabo, ChainEvent, matching the quest type checks in
	/// GetTitleBannerName; this table serves the Story category.
	/// </summary>
	private static readonly string[] s_TitleBannerChainCateStory = new string[]
	{
		"opt_gdt_title_0000", // Chain
		"opt_gdt_title_0012", // Collabo
		"opt_gdt_title_0010", // Event
	};
	
	/// <summary>
	/// Same quest type order as the story table, used for the Battle category.
	/// </summary>
	private static readonly string[] s_TitleBannerChainCateBattle = new string[]
	{
		"opt_gdt_title_0008", // Chain
		"opt_gdt_title_0011", // Collabo
		"opt_gdt_title_0009", // Event
	};

	/** 期間内か. */
	public bool IsHolding()
	{
		int now = DataManager.getServerTime();
		// Start is inclusive and end exclusive: at now equal to _end the event is no longer
		// holding.
		return (_start <= now) && (now < _end);
	}

	/** 出現条件をクリアしているか. */
	public bool IsClearedRaidCondition()
	{
		// A null condition counts as cleared; any non-null string, even an empty one, counts as
		// not cleared.
		return _raidCondition == null;
	}

	public string GetTitleBannerName()
	{
		// The key is padded to four digits, e.g. 7 gives "opt_gdt_title_gbt_0007".
		if (_evType == EventType.GreatBattle)
			return string.Format("opt_gdt_title_gbt_{0:D4}", _uniqueKey);
		if (_evType == EventType.ChainStory)
		{
			if(_chainStoryCategory == MstChainStoryInfo.Category.Story)
			{
				if(_questType == QuestType.Chain)			return s_TitleBannerChainCateStory[0];
				else if (_questType == QuestType.ChainCollabo)	return s_TitleBannerChainCateStory[1];
				else if (_questType == QuestType.ChainEvent)		return s_TitleBannerChainCateStory[2];
			}
			else if (_chainStoryCategory == MstChainStoryInfo.Category.Battle)
			{
				if(_questType == QuestType.Chain)			return s_TitleBannerChainCateBattle[0];			
				else if (_questType == QuestType.ChainCollabo)	return s_TitleBannerChainCateBattle[1];
				else if (_questType == QuestType.ChainEvent)		return s_TitleBannerChainCateBattle[2];
			}
			// A chain story whose category is neither Story nor Battle, or whose quest type is
			// none of the three chain types, has no banner.
			return null;
		}
		return s_TitleBannerName[(int)_evType];
	}
}
