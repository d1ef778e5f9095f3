using UnityEngine;
using System;

/// <summary>
/// Each time it is enabled, shows the server time as a date label and hour and minute sprite
/// numbers.
/// </summary>
public class RewardEffectDate : MonoBehaviour {

	[SerializeField]
	CommonSpriteNumber _cmnSpNumHour = null;
	[SerializeField]
	CommonSpriteNumber _cmnSpNumMin = null;
	[SerializeField]
	UILabel _labelDate = null;


	void OnEnable()
	{
		int time = DataManager.getServerTime();
		DateTime dt = DataManager.getDateTime(time);

		if(_labelDate != null) 
		{
			// Writes the date as year 年 month 月 day 日, without zero padding.
			_labelDate.text = string.Format("{0}年{1}月{2}日", dt.Year, dt.Month, dt.Day);
		}
		if(_cmnSpNumHour != null)
		{
			_cmnSpNumHour.SetNum(dt.Hour, false);
		}
		if(_cmnSpNumMin != null)
		{
			_cmnSpNumMin.SetNum(dt.Minute, true);
		}
	}
}
