/*
 * Shows the sale value of a card or weapon. Every item has a price; cards also have a ring amount
 * and an item point amount, each shown only when above zero. The last computed values are exposed
 * through read-only properties.
 */
using UnityEngine;

public class CardSaleInformation : MonoBehaviour
{
	public	UILabel		_rmNumTxt;
	public	UILabel		_ptNumTxt;
	public	UILabel		_priceNumTxt;
	
	public	GameObject 	_objRm;
	public	GameObject 	_objPt;
	public	GameObject 	_objPrice;

	private	int			_priceVal;
	private	int			_rmVal;
	private	int			_ptVal;
	
	public int PriceVal { get { return _priceVal; } }
	public int RmVal { get { return _rmVal; } }
	public int PtVal { get { return _ptVal; } }
	
    void Awake()
    {
		_objRm.SetActive(false);
		_objPt.SetActive(false);
		
		_objPrice.SetActive(true);
	}

	public void Initialize(CardInfo info)
	{
		SetPrice(info);

		// Ring and point values are reset before the type switch. Card types outside the three
		// cases therefore report 0, while their ring and point objects keep their previous
		// visibility.
		_rmVal = 0;
		_ptVal = 0;

		if(info != null)
        {
            switch( info.type )
            {
            case CardType.Chara:
            {
			    var charaPram = DataManager.hero.get(info.ID);
                // The ring value scales with limit breaks: sell_ring 100 at limit_break 2 gives
                // 100 × 3 = 300. Points come straight from sell_item_val.
                if(charaPram != null )
                {
					// 素材にした時のリング計算
				    _rmVal = charaPram.sell_ring * (info.limit_break + 1);
				    _ptVal = charaPram.sell_item_val;
                    _objRm.SetActive(_rmVal > 0);
                    _objPt.SetActive(_ptVal > 0);
                }
            }
            break;
            case CardType.CharaReinforce:
            {
			    var reinParam = DataManager.hero.getReinforce(info.ID);
                if(reinParam != null )
                {
                    _rmVal = reinParam.sell_ring;
                    _objRm.SetActive(_rmVal > 0);
                    _objPt.SetActive(false);
                }
            }
            break;
            case CardType.CharaLimitBreak:
            {
			    var limitBreak = DataManager.hero.getLimitBreak(info.ID);
                if(limitBreak != null )
                {
                    _rmVal = limitBreak.sell_ring;
                    _objRm.SetActive(_rmVal > 0);
                    _objPt.SetActive(false);
                }
            }
            break;
            }
        }

        // The "#,0" format groups thousands and drops decimals, e.g. 12345 becomes 12,345 under a
        // culture that uses commas.
        _rmNumTxt.text = _rmVal.ToString("#,0");
        _ptNumTxt.text = _ptVal.ToString("#,0");
    }

    public void Initialize(WeaponInfo info)
	{
		_priceVal = 0;

		_rmVal = 0;
		_ptVal = 0;

		// Weapons have only a price; the ring and point labels keep their previous text but are
		// hidden.
		_objRm.SetActive(false);
        _objPt.SetActive(false);

        if (info != null)
        {
			_priceVal = info.sell_gold;
        }

		_priceNumTxt.text = _priceVal.ToString("#,0");
    }

	private void SetPrice(CardInfo info)
    {
		_priceVal = 0;

		if(info != null)
        {
			_priceVal = info.sellPrice;
        }

		_priceNumTxt.text = _priceVal.ToString("#,0");
    }
}
