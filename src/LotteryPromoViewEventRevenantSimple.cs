/*
 * Fills a compact character entry from a hero parameter: the name, a job icon chosen by job type
 * and main weapon, a role icon, a rarity icon and a row of star sprites. Reset finds these widgets
 * by child path.
 */
using UnityEngine;

/// <summary>
/// 限定ガチャPromotion 幻影 項目簡易表記 
/// </summary>
public class LotteryPromoViewEventRevenantSimple : BaseObject
{
	[SerializeField] UILabel		_labelName;
	[SerializeField] UISprite		_spriteJob;
	[SerializeField] UISprite		_spriteRole;

	[SerializeField] UISprite 		_spriteRarity;
	[SerializeField] UISprite[]  	_spriteRarityStarArr;

	public void Refresh( heroCharaParameter param )
	{
		// A null parameter leaves every widget as it was.
		if ( param == null ) return;

		WidgetUtil.SafeSetLabel( _labelName, param.name );

		int weaponID = param.main_weapon_id;
		WidgetUtil.SafeSetSpriteName( _spriteJob, MapUtil.GetJobIconName( param.job_type, weaponID ) );

		WidgetUtil.SafeSetSpriteName( _spriteRole, LotteryUtil.GetRoleIconName( param.role_id ) );

		int rarity = param.rarity;
		WidgetUtil.SafeSetSpriteName( _spriteRarity, LotteryUtil.GetRarityIconName( rarity ) );
		if ( _spriteRarityStarArr != null )
		{
			for ( int i = 0; i < _spriteRarityStarArr.Length; i++ )
			{
				// Star i is shown only when i is below the rarity. For example, rarity 3 with five
				// stars shows stars 0 to 2 and hides 3 and 4, and a rarity of 0 or less hides all
				// of them.
				WidgetUtil.SafeEnableWidget( _spriteRarityStarArr[i], i < rarity );
			}
		}
	}

	void Reset()
	{
		_labelName = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Label_name" ) ;
		_spriteJob = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Sprite_icon_job" );
		_spriteRole = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Sprite_icon_roll" );
		_spriteRarity = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Sprite_rarity" );
		GameObject rarityStarParent = WidgetUtil.FindChildGameObject( cachedGameObject, "Rarity_star" );
		// Every UISprite under Rarity_star becomes a star, in hierarchy order, so the child order
		// sets which star lights first.
		_spriteRarityStarArr = rarityStarParent.GetComponentsInChildren<UISprite>();
	}
}
