/*
 * Refreshes the friend count label and the pending-request badge every frame, but writes to the
 * widgets only when the values read from DataManager change.
 */
using UnityEngine;

namespace Option
{
	public class FriendTopBtns : BaseObject
	{
		[SerializeField]
		private UILabel _labelFriendTotal;

		[SerializeField]
		private PanelQuestCounter _friendReqCounter;

		/// <summary>
		/// The -1 starting values differ from any non-negative count, so the first Update always
		/// writes the label and the badge.
		/// </summary>
		private int _friendMax = -1;

		private int _friendNum = -1;

		private int _reqNum = -1;

		private void Update()
		{
			PlayerInfo player = DataManager.user.player;
			int i = player.friendCnt;
			int j = player.friendMax;
			if (_friendNum != i || _friendMax != j)
			{
				_friendMax = j;
				_friendNum = i;
				_labelFriendTotal.text = $"フレンド\n{i}/{j}";
			}
			int offereds = DataManager.user.offereds;
			if (_reqNum != offereds)
			{
				// A count of zero hides the badge rather than showing 0.
				if (offereds == 0)
				{
					_friendReqCounter.SetActiveImpl(false);
				}
				else
				{
					_friendReqCounter.SetActiveImpl(true);
					_friendReqCounter.SetNum(offereds);
				}
				_reqNum = offereds;
			}
		}
	}
}
