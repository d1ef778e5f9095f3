/*
 * Puts the character under automatic control. When it has a marker, creation disables the body
 * collider, hides the marker and deselects it, Update forces auto play each frame, and Finish
 * restores everything and the player manager's auto setting.
 */
using UnityEngine;

public class abBerserk : abBase {
	public abBerserk( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
		if ( _chara._marker != null ) {
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			collider.enabled = false;
			_chara._marker.SetVisible( false );
			_chara.Unselect();
			_chara._autoPlay = true;
		}
	}

	public override void Update() {
		_chara._autoPlay = true;
	}
	
	public override void Finish() {
		if ( _chara._marker != null ) {
			_chara._marker.SetVisible( true );
			Collider collider = _chara._bodyTransform.GetComponent<Collider>();
			collider.enabled = true;
			_chara._autoPlay = PlayerManager.Instance.IsAutoPlay();
		}
	}
}
