/*
 * A list row that shows the name of the ability id passed to Initialize; an unknown id leaves the
 * label unchanged.
 */
using UnityEngine;

public class AbilityListItem : MonoBehaviour
{
	public UILabel	_abilityName;

	private int		_id;
	
	
	public void Initialize( int abilityId )
	{
		_id = abilityId;
		abilityParameter param = DataManager.ability.GetAbility( _id );
		if( param != null )
		{
			_abilityName.text = param.name;
		}
	}
	
}
