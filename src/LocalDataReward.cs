/*
 * Holds reward cards; Clear empties the list in place.
 */
using System.Collections.Generic;

public class LocalDataReward : BaseLocalData
{
	public List<CardInfo> _rewardCardList = new List<CardInfo>();
	
    public override void Clear()
    {
        _rewardCardList.Clear();
     }
}
