/*
 * Shows one row of the odds list: a name and a rate as a percentage, optionally prefixed with a
 * rarity label.
 */
using UnityEngine;

// 提供の確率情報.
public class LotteryRateElemHero : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryRateElemHero";

	[SerializeField] private UILabel _labelName		= null;
	[SerializeField] private UILabel _labelRate		= null;


	public void Refresh( string szName, float rate )
	{
		WidgetUtil.SafeSetLabel( this._labelName, szName );
		
		// The rate is a fraction: 0.0125 becomes 1.25%, rounded to two decimals.
		string pct = string.Format( "{0:F2}%", rate * 100.0f );
		WidgetUtil.SafeSetLabel( this._labelRate, pct );
	}
	
	public void Refresh( string szName, float rate, int rarity )
	{
		string raritySp = string.Empty;

		// Rarity 1 to 6 maps to a label; any other value leaves it empty, so the name gets only
		// the two leading spaces.
		switch ( rarity )
		{
			case 1:	raritySp = "N";		break;
			case 2:	raritySp = "HN";	break;
			case 3:	raritySp = "R";		break;
			case 4:	raritySp = "SR";	break;
			case 5:	raritySp = "SSR";	break;
			case 6:	raritySp = "UR";	break;
		}

		this.Refresh( raritySp + "  " + szName, rate );
	}

	// ============================================================

	void Reset()
	{
		this._labelName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "LabelName" );
		this._labelRate = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "LabelRate" );
	}
}
