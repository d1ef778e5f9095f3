/*
 * Shows the player's holdings from DataManager.user.player: card and weapon counts against their
 * capacities, plus money, E-cube, gacha points and revenant memory. Awake caches the labels by
 * child path. Refresh reads fresh data on each call, so it must be called again after the player
 * data changes. Each setter skips a label that was not found.
 */
using UnityEngine;

public class PresentUserOwnInfo : BaseObject
{
	private UILabel _labelRevenant = null;
	private UILabel _labelWeapon = null;
	private UILabel _labelMoney = null;
	private UILabel _labelECube = null;
	private UILabel _labelGachaPoint = null;
	private UILabel _labelRevenantMemory = null;

	public void Refresh() {
		PlayerInfo player = DataManager.user.player;

		// レヴァナント
		int curRev = ( player.card != null ) ? player.card.Length : 0;
		int maxRev = player.cardMax;
		SetReve( curRev, maxRev );

		// 武器
		int curWea = ( player.weapon != null ) ? player.weapon.Length : 0;
		int maxWea = player.weaponMax;
		SetWeapon( curWea, maxWea );

		// お金
		SetMoney( player.money );

		// Eキューブ
		SetECube( player.ECubeTotal );

		// ガチャポイント
		SetGachaPoint( player.gachaPt );

		// レベルアップ素材
		SetRM( player.revenantMemory );
	}

	private void SetReve( int val, int max ) {
		if( _labelRevenant != null ) {
			_labelRevenant.text = string.Format( "{0}/{1}", val, max );
		}
	}

	private void SetWeapon( int val, int max ) {
		if( _labelWeapon != null ) {
			_labelWeapon.text = string.Format( "{0}/{1}", val, max );
		}
	}

	private void SetMoney( int val ) {
		if( _labelMoney != null ) {
			// The "#,0" format adds group separators, for example 1234567 becomes "1,234,567"
			// under a culture that uses commas.
			_labelMoney.text = val.ToString( "#,0" );
		}
	}

	private void SetECube( int val ) {
		if( _labelECube != null ) {
			// The E-cube total is shown as a plain number without group separators.
			_labelECube.text = string.Format( "{0}", val );
		}
	}

	private void SetGachaPoint( int val ) {
		if( _labelGachaPoint != null ) {
			_labelGachaPoint.text = val.ToString( "#,0" );
		}
	}

	private void SetRM( int val ) {
		if( _labelRevenantMemory != null ) {
			_labelRevenantMemory.text = val.ToString( "#,0" );
		}
	}

	private void Awake() {
		_labelRevenant = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_reve/Label" );
		_labelWeapon = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_weapon/Label" );
		_labelMoney = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_money/Label" );
		_labelECube = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_stone/Label" );
		_labelGachaPoint = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_ring/Label" );

		_labelRevenantMemory = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "null_memory/Label" );
	}
}
