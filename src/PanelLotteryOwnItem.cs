/*
 * Shows the player's card count against the card limit, plus E-Cube total, gacha points and gacha
 * tickets, in four labels. Refresh reads all of them from the current player data and runs once at
 * Start. Each setter can also be called alone, and skips its label when that label is not
 * assigned.
 */
using UnityEngine;

public class PanelLotteryOwnItem : BaseObject
{
	#region Editor

	#pragma warning disable 0649
	// 'LabelRevenantNum'(1/3)
	[SerializeField] private UILabel	_labelRevenantNum;

	// 'LabelECubeNum_Yu'(2/3)
	[SerializeField] private UILabel	_labelECubeNum;

	// 'LabelRevenantCoinNum'(3/3)
	[SerializeField] private UILabel	_labelRevenantCoinNum;

	// 'LabelGachaTicketNum'
	[SerializeField] private UILabel	_labelTicketNum;
	#pragma warning restore 0649
	#endregion

	#region Public Function
	/////////////////////////////////////////////////////////////////////////////////////////////
	///
	/// Public Function
	/// 
	/////////////////////////////////////////////////////////////////////////////////////////////
	public void Refresh()
	{
		// Values are read fresh on each call, so Refresh must be called again after the player
		// data changes.
		var playerInfo	= DataManager.user.player;
		var haveNum		= playerInfo.ownedCardTotal;
		var maxNum		= playerInfo.cardMax;
		SetRevenantNum( haveNum, maxNum );
		SetECubeNumPay( playerInfo.ECubeTotal );
		SetRevenantCoinNum( playerInfo.gachaPt );
		SetTicketNum( playerInfo.GetOwnItem( ItemCode.GACHA_TICKET ) );
	}

	public void SetRevenantNum( int num, int max )
	{
		if( _labelRevenantNum != null )
		{
			// 45 owned of 100 shows 45/100.
			_labelRevenantNum.text = string.Format( "{0}/{1}", num, max );
		}
	}

	public void SetECubeNumPay( int num )
	{
		if( _labelECubeNum != null )
		{
			// Appends the 個 counter suffix to the raw number.
			_labelECubeNum.text = num.ToString() + "個";
		}
	}

	public void SetRevenantCoinNum( int num )
	{
		if( _labelRevenantCoinNum != null )
		{
			// Coin and ticket counts are formatted by MapUtil according to their item code.
			_labelRevenantCoinNum.text = MapUtil.GetItemNumStr( ItemCode.GACHA_COIN, num, true );
		}
	}

	public void SetTicketNum( int num )
	{
		if( _labelTicketNum != null )
		{
			_labelTicketNum.text = MapUtil.GetItemNumStr( ItemCode.GACHA_TICKET, num, true );
		}
	}
	#endregion

	#region MonoBehaviour Functions
	void Reset()
	{
		// Fills the labels by child name when the component is added or reset in the editor.
		_labelRevenantNum	= WidgetUtil.FindChild<UILabel>( cachedGameObject, "LabelRevenantNum" );
		_labelECubeNum		= WidgetUtil.FindChild<UILabel>( cachedGameObject, "LabelECubeNum_Yu" );
		_labelRevenantCoinNum = WidgetUtil.FindChild<UILabel>( cachedGameObject, "LabelRevenantCoinNum" );
		_labelTicketNum		= WidgetUtil.FindChild<UILabel>( cachedGameObject, "LabelGachaTicketNum" );
	}
	#endregion

	#region MonoBehaviour Callbacks

	void Start()
	{
		Refresh();
	}
	#endregion
}
