/*
 * Routes great battle response data into two singletons. Replace, Override and Append behave the
 * same: a List<object> goes whole to DataLoader as the character set, and anything else is merged
 * into MetaDataManager.lastResponse, after which the party is rebuilt. Remove swaps in a fresh
 * ResponseData.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyParserGreatBattle : BaseBodyParser
{
	public BodyParserGreatBattle()
	{
	}
	
	public override void Replace(object data)
	{
		if (data is List<object>)
		{
			AddList(data);
		}
		else
		{
			AddJson(data);
		}
	}
	
	public override void Override(object data)
	{
		if (data is List<object>)
		{
			AddList(data);
		}
		else
		{
			AddJson(data);
		}
	}
	
	public override void Append(object data)
	{
		if (data is List<object>)
		{
			AddList(data);
		}
		else
		{
			AddJson(data);
		}
	}
	
	public override void Remove(object data)
	{
		Delete(data);
	}

	public void AddList(object data)
	{
		List<object> list = (List<object>)data;
		GreatBattle.DataLoader.GetInstance().SetAllCharacters(list);
	}

	public void AddJson(object data)
	{
		var manager = GreatBattle.MetaDataManager.GetInstance();
		MiniJSON.Json.ToObject(manager.lastResponse, data);
		manager.SetParty();
		
		// The ticket effect flag is only raised here, when the merged response reports a positive
		// dice_get_num; zero or a negative count leaves the flag as it was.
		int ticketGetNum = manager.lastResponse.dice_get_num;
		
		if(ticketGetNum > 0)
		{
			manager.needEffectGreatBattleTicket = true;
		}
	}

	private void Delete(object data)
	{
		GreatBattle.MetaDataManager manager = GreatBattle.MetaDataManager.GetInstance();
		manager.lastResponse = new GreatBattle.MetaDataManager.ResponseData();
	}
}
