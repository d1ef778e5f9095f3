/*
 * Configures an acquisition filter button with its label, selection state and index through the
 * base class.
 */
using UnityEngine;

public class RaidBookFilterAcquisitionBtn : RaidBookSortBtnBase
{
	public override void SetInfo (GameObject owner, int btnIdx, string label, bool isSelected)
	{
		Initialize (owner, label, string.Empty, string.Empty, string.Empty);
		ChangeSelected (isSelected);
		BtnIdx = btnIdx;
	}
}
