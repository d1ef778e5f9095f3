/*
 * Shows a hero's abilities in fixed slots, one per ability type, and highlights those that share a
 * group with one of the given weapon abilities. Initialize first resets every slot to a hidden
 * placeholder icon for type i + 1. It then places each displayable hero ability into slot
 * ability_type - 1, with its name and, when unlocked, its unlocked icon.
 */
using UnityEngine;

public class CardAbilityInfo : MonoBehaviour
{
	[System.Serializable]
	public class _AbilityInfo
	{
		public UILabel	name;
		public UISprite	icon;
		public GameObject effect;
	}


	public _AbilityInfo[]	_abilityInfo;


	public void Initialize( long heroIdx, int heroId, int[] weaponAbilities )
	{
		for( int i = 0; i < _abilityInfo.Length; i++ )
		{
			_abilityInfo[ i ].icon.gameObject.SetActive( false );
			_abilityInfo[ i ].icon.spriteName = GlobalUtil.GetAbilityTypeSpName((AbilityType)( i + 1), true, true, 0);
			_abilityInfo[ i ].name.text = string.Empty;
			_abilityInfo[ i ].effect.SetActive( false );
		}


		heroCharaParameter hero = DataManager.hero.get( heroId );
		abilityParameter abl = null;

		for( int i = 0, max = hero.ability_id.Length; i < max; i++ )
		{
			// Only the first _abilityInfo.Length hero abilities are examined, but the slot they go
			// to comes from their type, not from i.
			if( _abilityInfo.Length > i )
			{
				abl = DataManager.ability.GetAbility( hero.ability_id[ i ] );

				if( abl != null )
				{
					// A type with value 1 goes to slot 0, value 2 to slot 1, and so on.
					int idx = ( int )abl.ability_type - 1;

					bool unlocked = false;
					switch( abl.ability_type )
					{
					case AbilityType.Attack:
					case AbilityType.Field:
					case AbilityType.Action:
					case AbilityType.Musou:
						_abilityInfo[ idx ].icon.gameObject.SetActive( true );

						unlocked = heroIdx.IsUnlocked( heroId, abl.ability_id );
						if( unlocked )
						{
							_abilityInfo[ idx ].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(abl, true, false, false);
						}

						_abilityInfo[ idx ].name.text = abl.name;

						// A weapon ability matches when the ability its ability_group points to
						// has the same ability_group as the hero ability. The first match restarts
						// the slot's effect tween and ends the search.
						if( weaponAbilities != null && abl.ability_group > 0 )
						{
							abilityParameter weaponAbl = null;
							for( int j = 0; j < weaponAbilities.Length; j++ )
							{
								weaponAbl = DataManager.ability.GetAbility( weaponAbilities[ j ] );
								if( weaponAbl != null && weaponAbl.ability_group > 0 )
								{
									abilityParameter tmp = DataManager.ability.GetAbility( weaponAbl.ability_group );
									if( tmp != null && tmp.ability_group == abl.ability_group )
									{
										_abilityInfo[ idx ].effect.SetActive( true );
										UITweener tween = _abilityInfo[ idx ].effect.GetComponent< UITweener >();
										if( tween )
										{
											tween.ResetToBeginning();
											tween.PlayForward();
										}
										break;
									}
								}
							}
						}

						break;
					// Always abilities get no slot and stay unshown.
					case AbilityType.Always:
						break;
					}
				}
			}
		}
	}
}
