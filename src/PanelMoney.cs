using UnityEngine;

/// <summary>
/// Shows a price next to the player's current money.
/// </summary>
public class PanelMoney : MonoBehaviour {
	public UILabel		_priceLabel		= null;
	public UILabel		_haveMoneyLabel	= null;
	
	// Use this for initialization
	void Start () {
		SetPrice( 0 );
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//お金の表示
	public void SetPrice( int price )
	{
		// "#,0" groups thousands and shows 0 for zero, e.g. 1234567 becomes "1,234,567".
		_priceLabel.text = string.Format( "{0:#,0}", price );
		_haveMoneyLabel.text = string.Format( "{0:#,0}", DataManager.user.player.money );
	}
}
