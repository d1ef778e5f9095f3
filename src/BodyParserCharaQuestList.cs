/*
 * Quest list parser that also refreshes character quest data in DataManager.quest after replace
 * and append; append swaps the new quests into its cache before that refresh.
 */
using System.Collections.Generic;
using MiniJSON;

public class BodyParserCharaQuestList : BaseBodyParserQuest
{
	public BodyParserCharaQuestList( List<QuestCurrent> dataList ) : base( dataList )
	{
	}

	protected override void PostReplace( QuestCurrent[] arr )
	{
		DataManager.quest.UpdateCharaQuest( arr );
	}

	protected override void PostAppend( QuestCurrent[] arr )
	{
		daQuest quest = DataManager.quest;
		quest.swapAppendedCharaQuestCache( arr );
		quest.UpdateCharaQuest( arr );
	}
}
