/*
 * Swaps a summoned character's hero body effect for one of six aura effects chosen by integer
 * parameter 0, and restores it on Finish. Update does the swap and saves the previous effect name
 * in _prevAuraName. Finish clears the effect, then reapplies that saved name or restarts the
 * default hero effect.
 */
using UnityEngine;

public class abAuraChange : abBase {
	private bool _isChange;
	private string _prevAuraName;

	public abAuraChange( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
	}

	public override void Update() {
		if ( !_chara.CanAction() || !_chara.IsSummon() ) {
			return;
		}

		if ( !_isChange || _chara._effect.HeroBodyEffectName.IsNullOrEmpty() ) {
			string name = null;
			// Any value outside 1 to 5, including 0 or a negative, takes the default case.
			switch ( Param.GetInt( 0 ) ) {
			default:
				name = "be_revenant_aura_sp_a";
				break;
			case 1:
				name = "be_revenant_aura_sp_b";
				break;
			case 2:
				name = "be_revenant_aura_sp_c";
				break;
			case 3:
				name = "be_revenant_aura_sp_d";
				break;
			case 4:
				name = "be_revenant_aura_sp_e";
				break;
			case 5:
				name = "be_revenant_aura_sp_f";
				break;
			}
			_prevAuraName = _chara._effect.HeroBodyEffectName;
			if ( !name.IsNullOrEmpty() ) {
				_chara._effect.ChangeHero( name );
			}
			_isChange = true;
		}
	}

	public override void Finish() {
		if ( _chara.CanAction() && _chara.IsSummon() ) {
			_chara._effect.ClearHero();
			if ( !_prevAuraName.IsNullOrEmpty() ) {
				_chara._effect.ChangeHero( _prevAuraName );
			} else {
				_chara._effect.StartHero();
			}
		}
	}
}
