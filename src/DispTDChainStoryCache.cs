/*
 * Collects the chain stories currently being held and keeps them in display order. Refresh runs
 * only from the constructor, so a new cache must be built to see changes. Each held story of type
 * Chain becomes an info record with its clear state and special-reward state, and stories not yet
 * cleared are counted into _playingChainStoryTotal.
 */
using System.Collections.Generic;

public class DispTDChainStoryCache
{
	public DispTDChainStoryCache()
	{
		Refresh();
	}

	/// <summary>
	/// Number of listed stories whose _isCleared is false, including stories with no episode quest
	/// data.
	/// </summary>
	public int _playingChainStoryTotal{ get; private set; }

	private void Refresh()
	{
		daChainStory chainStoryData = DataManager.chainStory;
		MstChainStoryInfo[] chainStories = chainStoryData.chainstoryinfo;

		_playingChainStoryTotal = 0;
		_origList.Clear();

		foreach (var c in chainStories)
		{
			if (c == null) continue;
			if (c.type != QuestType.Chain) continue;
			if (!c.IsHolding()) continue;

			DispTDChainStoryInfo info = new DispTDChainStoryInfo();
			info._storyID = c.story_id;
			info._category = c.category;

			int cleared = chainStoryData.FindClearCnt(c.story_id);
			EpisodeInfo epi = DataManager.episode.FindChainStoryEpisodeInfo(c.story_id, c.type);
			// Without episode data or its quest array, _isCleared keeps its default false.
			// Otherwise, e.g. with 5 quests and 5 clears the story counts as cleared.
			if(epi != null && epi.quest != null)
			{
				info._isCleared = cleared >= epi.quest.Length;
			}

			info._isCompSPReward = c.IsCompleteSpecialReward(cleared);

			_origList.Add(info);

			// 表示優先度を決めるソート
			_origList.Sort(this.CompareDispTDChainStory);

			if (!info._isCleared) _playingChainStoryTotal++;
		}
	}

	/// <summary>
	/// Orders by category's integer value, then by story ID ascending.
	/// </summary>
	private int CompareDispTDChainStory(DispTDChainStoryInfo a, DispTDChainStoryInfo b)
	{
		if (a._category != b._category)
			return ((int)a._category).CompareTo((int)b._category);
		return a._storyID.CompareTo(b._storyID);
	}

	public List<DispTDChainStoryInfo> GetSortedList() { return _origList; }
	private List<DispTDChainStoryInfo> _origList = new List<DispTDChainStoryInfo>();
}
