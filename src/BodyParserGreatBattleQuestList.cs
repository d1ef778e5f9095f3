/*
 * Points the base quest parser at DataManager.quest._greatBtlQuestList as its data list.
 */
using System.Collections.Generic;

public class BodyParserGreatBattleQuestList : BaseBodyParserQuest
{
	protected override List<QuestCurrent> _dataList 
	{
		get 
		{
			return DataManager.quest._greatBtlQuestList;
		}
	}
}
