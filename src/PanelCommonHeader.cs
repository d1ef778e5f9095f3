/*
 * Sets an optional title label and, every frame, shows the server time as a zero-padded
 * hours:minutes clock.
 */
using System;
using UnityEngine;

public class PanelCommonHeader : BaseObject
{
	[SerializeField]
	private UILabel _labelTitle;
	[SerializeField]
	private UILabel _labelTime;

	public void SetTitle(string sz)
	{
		if (_labelTitle != null)
		{
			_labelTitle.text = sz;
		}
	}

	private void Update()
	{
		if (_labelTime != null)
		{
			// Recomputed each frame. "D2" pads single digits, so 9 hours and 5 minutes shows as
			// "09:05".
			int num = DataManager.getServerTime();
			DateTime dateTime = DataManager.getDateTime(num);
			_labelTime.text = dateTime.Hour.ToString("D2") + ":" + dateTime.Minute.ToString("D2");
		}
	}
}
