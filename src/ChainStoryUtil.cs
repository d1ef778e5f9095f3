/*
 * Sets a condition icon on a texture controller. Chara conditions get a hero icon, live_chara
 * conditions a live icon, and quest conditions a chain or main map icon chosen from the required
 * quest's type. Each branch requests the texture load before handing the file name to the
 * controller.
 */
using System;
using UnityEngine;


public static class ChainStoryUtil
{
	public static void SetConditionTexture(TextureController ctr, QDCondition cond)
	{
		if (ctr == null)
		{
			return;
		}

		if (cond == null)
		{
			return;
		}

		// Condition types other than the three below leave the controller unchanged.
		switch (cond.type)
		{
			case QDCondition.Type.chara:
				{
					string fname = TextureManager.GetHeroIconFileName(cond.id);
					TextureManager.LoadHeroIconTexture(fname);
					ctr.LoadWaitAndSet(fname);
				}
				break;

			case QDCondition.Type.live_chara:
				{
					string fname = TextureManager.GetLiveIconFileName(cond.id);
					TextureManager.LoadLiveIconTexture(fname);
					ctr.LoadWaitAndSet(fname);
				}
				break;
			
			// Chain, ChainCollabo and ChainEvent quests share one icon; an unknown quest ID leaves
			// the controller unchanged.
			case QDCondition.Type.quest:
				{
					QuestDigest	quest = DataManager.quest.findDigest(cond.id);
					if (quest == null)
					{
						break;
					}
					QuestType	type = quest.type;
					string fname = null;
					if ((type == QuestType.Chain) ||
						(type == QuestType.ChainCollabo) ||
						(type == QuestType.ChainEvent))
					{
						fname = "MAP_Gui_icon_chain_00";
					}
					else if (type == QuestType.Main)
					{
						fname = "MAP_Gui_icon_main_01";
					}

					TextureManager.LoadQuestTexture(fname);
					ctr.LoadWaitAndSet(fname);
				}
				break;
		}
	}
}
