/*
 * Keeps the character in an endless action. Construction gives a summon an aura effect and, when a
 * marker exists, disables the body collider, hides the marker and deselects it; Finish restores
 * collider and marker. CheckEntry always accepts, StartTask adds a foot effect that FinishTask
 * removes, and Execute never reports completion.
 */
using UnityEngine;

public class abDance : abActionBase {
	private GameObject _effect;

	public abDance( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
		if ( _chara.IsSummon() ) {
			_chara._effect.ChangeHero( "be_revenant_aura_d" );
		}

		if ( _chara._marker != null ) {
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			collider.enabled = false;
			_chara._marker.SetVisible( false );
			_chara.Unselect();
		}
	}

	public override void Finish() {
		if ( _chara._marker != null ) {
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			collider.enabled = true;
			_chara._marker.SetVisible( true );
		}
	}

	public override bool CheckEntry() {
		return true;
	}
	
	public override void StartTask() {
		base.StartTask();
		SetMotion( 0, 0 );
		_effect = _chara._effect.StartEffectFoot( GetLogicEffect( 0 ), false, true );
	}
	
	public override void FinishTask() {
		base.FinishTask();
		WcUtil.SafeDestroy( ref _effect );
	}

	public override bool Execute() {
		base.Execute();
		// 無限
		return false;
	}
}
