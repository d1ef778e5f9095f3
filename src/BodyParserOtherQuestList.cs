/*
 * Points the base quest parser at DataManager.quest._otherQuestList as its data list.
 */
using System.Collections.Generic;

public class BodyParserOtherQuestList : BaseBodyParserQuest
{
	protected override List<QuestCurrent> _dataList 
	{
		get 
		{
			return DataManager.quest._otherQuestList;
		}
	}
}
