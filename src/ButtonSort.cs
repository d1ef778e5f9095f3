/*
 * A sort button that shows a revenant or weapon sort type name. Once Initialize has set an owner,
 * each click plays a touch sound and sends the owner an EventClickSort message.
 */
using UnityEngine;

public class ButtonSort : MonoBehaviour
{
	public UILabel	_sortName;

	private GameObject	_owner;


	void Awake()
	{
		RegisterEventTrigger.SetClick( this.gameObject, new EventDelegate( new EventDelegate.Callback( EventClickBtn ) ) );
	}

	public void Initialize( GameObject owner )
	{
		_owner = owner;
	}

	public void SetRevenantSortName( PartyManager.SortType type )
	{
		_sortName.text = PartyManager.GetSortTypeString( type );
	}

	public void SetWeaponSortName( WeaponUtil.SortType type )
	{
		_sortName.text = WeaponUtil.GetSortTypeString( type );
	}

	private void EventClickBtn()
	{
		// Clicks before Initialize do nothing.
		if( _owner != null )
		{
			Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
			_owner.SendMessage( "EventClickSort" );
		}
	}
}
