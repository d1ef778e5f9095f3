/*
 * Moves a shooter along z so it lines up with an opposing character it can hit, keeping its own x.
 * Entry is refused when the tutorial stops shooters, when shooter search is off, when an
 * all-direction attack ability is held, or when a shot already lands from the current spot.
 */
using UnityEngine;

public class bhAdjustLine : bhMoveBase {
	private CharaBehavior _atkTarget = null;

	public bhAdjustLine(CharaBehavior chr) : base (chr) {
        mode = BehaviorState.AdjustLine;
	}

	public override bool CheckEntry() {
		if ( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsShooterStop == true ) {
			return false;
		}
		if ( !base.CheckEntry() ) { return false; }

		if ( !_chara.IsShooterMove() ) { return false; }
		if ( _chara._ability.AttackAbility != AbilitySkillType.None ) {
			if ( _chara._ability.AttackAbility.IsAllDirShot() == true ) {
				return false;
			}
		}

        if ( !Singleton<BattleOptionManager>.Instance.ShooterSearch ) { return false; }

        var oppType = _chara._type.GetOpposition();
		if ( SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( _chara, oppType, _chara._transform.position, false ) ) {
			return false;
		}
		var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( oppType );
		if ( charas.Count == 0 ) {
			return false;
		}
		_atkTarget = null;
		// The 1.5 tolerance lets a target that is almost in line still count, and the first entry
		// of the result becomes the target.
		var lists = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot( _chara, oppType, _chara._transform.position, 1.5f ); //誤差を考慮
		if ( lists.Count > 0 ) {
			_atkTarget = lists[0].Chara;
		}
		if ( _atkTarget != null ) {
			return true;
		}
		return false;
	}

	public override void StartTask() {
		_chara.SetMotion( CharaMotionType.Walk, Constants.WalkSpeed );
	}

	public override void FinishTask() {
        _atkTarget = null;
	}

	public override bool Execute() {
        if ( _atkTarget == null || !_atkTarget.IsTargetable() ) { return true; }
		Vector3 tpos = _atkTarget._transform.position;
        // Only z changes: x is copied from the mover, so the walk is a straight line along z.
        tpos.x = _chara._transform.position.x;
        SetTarget( tpos );
        return ExecuteMove( Constants.WalkSpeed );
	}
}
