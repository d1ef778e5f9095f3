/*
 * Points the base quest parser at DataManager.quest._limitedQuestList as its data list.
 */
using System.Collections.Generic;

public class BodyParserLimitedQuestList : BaseBodyParserQuest
{
	protected override List<QuestCurrent> _dataList 
	{
		get 
		{
			return DataManager.quest._limitedQuestList;
		}
	}
}
