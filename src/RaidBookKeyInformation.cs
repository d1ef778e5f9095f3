/*
 * Shows how many of each of the three raid key items the player owns, each followed by a counter
 * suffix, filling them on Awake and whenever Refresh is called.
 */
using UnityEngine;

public class RaidBookKeyInformation : BaseObject
{
	[SerializeField] UILabel _labelSRRaidKeyNum;
	[SerializeField] UILabel _labelSSRRaidKeyNum;
	[SerializeField] UILabel _labelULTRaidKeyNum;

	void Awake()
	{
		Refresh();
	}

	void Update()
	{
	}

	public void Refresh()
	{
		daUser user = DataManager.user;
		// With no user or no player, the labels keep their previous text.
		if (user != null)
		{
			PlayerInfo playerinfo = user.player;
			if (playerinfo != null)
			{
				_labelSRRaidKeyNum.text = playerinfo.GetOwnItem (ItemCode.RAID_KEY_01) + "個";
				_labelSSRRaidKeyNum.text = playerinfo.GetOwnItem (ItemCode.RAID_KEY_02) + "個";
				_labelULTRaidKeyNum.text = playerinfo.GetOwnItem (ItemCode.RAID_KEY_03) + "個";
			}
		}
	}
}
