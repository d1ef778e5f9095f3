/*
 * Base for friend panels that opens and closes the shared revenant detail panel from
 * FriendCommonInterface and hides the surrounding UI while it is shown.
 */
using UnityEngine;

namespace Option
{
	public class PanelFriendBase : BaseObject
	{
		private void Awake()
		{
			AwakeImpl();
		}

		protected virtual void AwakeImpl()
		{
		}

		protected void ProcRevenantDetail_Enter(CardInfo cardinfo)
		{
			// Needs the FriendCommonInterface singleton to exist, because otherwise the property
			// yields null.
			PanelRevenantInfo panelRevenantInfo = FriendCommonInterface._panelRevenantInfo;
			panelRevenantInfo.gameObject.SetActive(true);
			panelRevenantInfo.SetInfoByCardInfo(cardinfo);
			// Clears the exit flag on entry, so an exit click from an earlier viewing is not read
			// as a new exit.
			FriendCommonInterface.ResetFlg();
			FriendCommonInterface.SetActiveAllForRevenantInfo(false);
		}

		protected void ProcRevenantDetail_Exit()
		{
			PanelRevenantInfo panelRevenantInfo = FriendCommonInterface._panelRevenantInfo;
			panelRevenantInfo.gameObject.SetActive(false);
			FriendCommonInterface.SetActiveAllForRevenantInfo(true);
		}
	}
}
