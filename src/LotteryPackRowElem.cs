/*
 * Shows one hero parameter's name on the single label that Reset finds among the element's
 * children.
 */
using UnityEngine;

public class LotteryPackRowElem : BaseObject {


	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryPackRowElem";

	[SerializeField]
	private UILabel _label;

    public void Refresh(heroCharaParameter param)
    {
		WidgetUtil.SafeSetLabel(_label, param.name);
    }
	void Reset()
	{
		_label = GetComponentInChildren<UILabel>();
	}
}
