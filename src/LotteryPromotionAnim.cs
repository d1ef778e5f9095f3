/*
 * Forwards an animation event's index to the LotteryPromotionElemEra on the same object, so the
 * animation picks which character's details are shown.
 */
using UnityEngine;

/// <summary>
/// アニメーションイベントのみ受け取る
/// LotteryPromotionElemEra に取り付ける
/// </summary>
public class LotteryPromotionAnim : BaseObject
{
	[SerializeField] LotteryPromotionElemEra _promoElemEra;

	public void AnimEventChangePickupChara( int index )
	{
		if ( _promoElemEra != null ) _promoElemEra.RefreshOneDetail( index );
	}

	void Reset()
	{
		_promoElemEra = WidgetUtil.GetComponentWarn<LotteryPromotionElemEra>( this );
	}
}
