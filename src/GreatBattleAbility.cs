/*
 * Shows the names of the event abilities during a great battle. Each slot under _nullAbility is
 * filled from the matching list index. Slots past the list's end are hidden, and the whole object
 * is hidden outside battle or when there are no abilities.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GreatBattleAbility : BaseObject
{
	[SerializeField] private UILabel[] _abilityNameLabel;
	[SerializeField]private GameObject[] _nullAbility;
	
	// Use this for initialization
	void Start ()
	{
		if ( ! GreatBattle.TransitionManager.GetInstance( ).isBattle )
		{
			cachedGameObject.SetActive( false );
			return;
		}
		
		List<Int32> abils = GreatBattle.BattleManagerBridge.GetInstance( ).GetEventAbility( );
		
		if ( abils == null || abils.Count == 0 )
		{
			cachedGameObject.SetActive( false );
			return;
		}
		
		for ( Int32 i = 0; i < _nullAbility.Length; ++i )
		{
			if ( i < abils.Count )
			{
				abilityParameter ability = DataManager.ability.GetAbility( abils[ i ] );
					
				// When the ability id is not found, the slot keeps whatever active state it
				// already had.
				if ( ability != null )
				{
					_nullAbility[ i ].SetActive( true );
					_abilityNameLabel[ i ].text = ability.name;
				}
			}
			else
			{
				_nullAbility[ i ].SetActive( false );
			}
		}
	}
}
