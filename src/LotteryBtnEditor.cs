/*
 * Editor-only lottery button that writes a button's type, price and draw count as text into one
 * label.
 */
using UnityEngine;

/*
エディタ用
*/
public class LotteryBtnEditor : _BaseLotteryBtn
{
	[SerializeField]
	UILabel _label;
	
    public override void Refresh(GachaButtonInfo btnInfo)
	{
        if(btnInfo == null){
            return;
        }

		string strType = btnInfo.type.ToString();	//種類
		//種類×枚数　回
		string strDisp = string.Format("{0}×{1}\n{2}回", strType, btnInfo.price, btnInfo.lot_cnt);
		WidgetUtil.SafeSetLabel(_label, strDisp);
	}

    void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset, and it fills
		// _label by path.
		_label = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label");
	}
}
