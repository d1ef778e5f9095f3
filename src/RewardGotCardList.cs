using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fills a fixed row of up to ten card slots from a list.
/// </summary>
public class RewardGotCardList : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Reward/RewardGotCardList";
	const int kCardMax = 10;

	[SerializeField]
	private RewardGotCardElem[] _gotCardElemArr = null;

	public void Refresh(List<CardInfo> cardInfoList)
	{
		if(cardInfoList == null)
		{
			return;
		}

		if(_gotCardElemArr == null)
		{
			return;
		}

		// Always walks kCardMax slots, so the array needs at least ten entries. Slots past the
		// list's count are hidden and cards after the tenth are not shown. A null list or array
		// leaves every slot as it was.
		for(int i = 0 ; i < kCardMax ; i ++)
		{
			RewardGotCardElem	uiElem = _gotCardElemArr[i];
			if(uiElem == null)
			{
				continue;
			}
			if(i < cardInfoList.Count)
			{
				uiElem.cachedGameObject.SetActive(true);
				CardInfo cardInfo = cardInfoList[i];
				uiElem.Refresh(cardInfo);
			}
			else
			{
				uiElem.cachedGameObject.SetActive(false);
			}
		}
	}

	void Reset()
	{
		_gotCardElemArr = GetComponentsInChildren<RewardGotCardElem>();
    }
}
