/*
 * Fills a box gacha summary from a DispLotteryEraBoxContents. It shows the remaining totals, a
 * completion rate derived from the remaining total, and one row per SSR entry, with entries
 * matched to row views by index.
 */
using UnityEngine;

// 提供のボックスガチャ情報.
public class LotteryPromotionEraBoxContents : BaseObject
{
	// ============================================================
	// インスペクタ

	[SerializeField] private UILabel _labelLeftTotal			= null;
	[SerializeField] private UILabel _labelCompRate				= null;

	[SerializeField] private LotteryPromotionEraBoxElem[] _ssrElemArr = null;

	[SerializeField] private UILabel _labelLeftSR				= null;
	[SerializeField] private UILabel _labelLeftR				= null;

	// ============================================================

	public void Refresh( DispLotteryEraBoxContents diInfo )
	{
		// A null info leaves all labels unchanged.
		if ( diInfo == null )
		{
			return;
		}

		// 残り.
		WidgetUtil.SafeSetLabel(this._labelLeftTotal, diInfo._leftTotal.ToString());

		// 残りSR.
		WidgetUtil.SafeSetLabel(this._labelLeftSR, diInfo._srLeftTotal.ToString());

		// 残りR.
		WidgetUtil.SafeSetLabel(this._labelLeftR, diInfo._rareLeftTotal.ToString());

		// 達成率表示.
		int rate = (80 - diInfo._leftTotal) * 100 / 80;
		// The rate uses integer arithmetic against 80: 20 left gives 60 * 100 / 80 = 75, and 79
		// left gives 100 / 80 = 1 after truncation.
		WidgetUtil.SafeSetLabel(this._labelCompRate, rate.ToString());
		
		DispLotteryEraBoxContents.Elem[] orgElemArr = diInfo._ssrElemArr;
		if ( orgElemArr == null ) { return; }

		// SSR.
		if (this._ssrElemArr == null) { return; }

		// Row i shows entry i; null rows and rows past the data length are left as they were.
		for ( int i = 0; i < this._ssrElemArr.Length; i++ )
		{
			LotteryPromotionEraBoxElem elem = this._ssrElemArr[i];
			
			if ( elem == null ) { continue; }
			if ( i < 0 || orgElemArr.Length <= i ) { continue; }

			DispLotteryEraBoxContents.Elem orgElem = orgElemArr[i];
			elem.Refresh( orgElem._name, orgElem._left, orgElem._jobtype, orgElem._mainWeaponID );
		}
	}

	// ============================================================

	void Reset()
	{
		this._labelLeftTotal = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_info/Label_number");
		this._labelCompRate  = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_info/Label_number_b");
		// Includes inactive children, so hidden rows are still filled.
		this._ssrElemArr     = this.GetComponentsInChildren<LotteryPromotionEraBoxElem>(true);
		this._labelLeftSR    = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_sr/Label_number");
		this._labelLeftR     = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_r/Label_number");
	}
}
