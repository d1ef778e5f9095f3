/*
 * Shows or hides three home bonus badges from player and campaign data, then repositions the grid.
 */
using UnityEngine;

public class HomePickupEventList : BaseObject
{
	[SerializeField] private UIGrid _grid;
	[SerializeField] private GameObject _goBattleBonus;
	[SerializeField] private GameObject _goMergeBonus;
	[SerializeField] private GameObject _goAPHalf;

	public void Refresh()
	{
		if ( _goBattleBonus != null )
		{
			PlayerInfo pInfo = DataManager.user.player;
			int n = pInfo.abilityCount;
			// The battle bonus needs a count of at least one and a time limit still ahead. A
			// server time equal to the limit counts as expired.
			bool bTime = DataManager.getServerTime() < pInfo.abilityTimeLimit;
			_goBattleBonus.SetActive( n >= 1 && bTime );
		}
		if ( _goMergeBonus != null )
		{
			CampaignInfo info = DataManager.gameinfo.campaigninfo;
			// Each level of the campaign data is checked for null before IsOpen, so missing data
			// hides the badge.
			bool b = ( info != null && info.compose != null && info.compose.base_up != null && info.compose.base_up.IsOpen() );
			_goMergeBonus.SetActive( b );
		}
		if ( _goAPHalf != null )
		{
			CampaignInfo info = DataManager.gameinfo.campaigninfo;
			bool b = ( info != null && info.player != null && info.player.IsOpen() );
			_goAPHalf.SetActive( b );
		}
		if ( _grid != null )
		{
			// Repositioning after the toggles lets the grid lay out only the badges now active.
			_grid.Reposition();
		}
	}
}
