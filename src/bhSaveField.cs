/*
 * Walks a character toward an opponent close enough to threaten it: either its enemy target, or
 * the nearest opponent in a search circle that lacks ShieldAction. Characters with support-shot or
 * move-shot abilities never enter, and one already next to an enemy enters only while
 * rider-rushing.
 */
using UnityEngine;

public class bhSaveField : bhMoveBase {
	private CharaBehavior _atkTarget;

	public bhSaveField(CharaBehavior chr) : base (chr) {
        mode = BehaviorState.SaveField;
	}

	public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }
        if ( _chara._ability.HasAbility( AbilitySkillType.SupportShotAction ) || _chara._ability.HasAbility( AbilitySkillType.MoveShot ) ) {
            return false;
        }
		var oppType = _chara._type.GetOpposition();
		var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( oppType );
		if ( charas.Count == 0 ) {
			return false;
		}

		if ( _chara.GetNearEnemy() != null && !_chara.IsRiderRush() ) {
			return false;
		}

		_atkTarget = null;
		if ( _chara._enemyTarget != null ) {
			_atkTarget = _chara._enemyTarget;
		} else {
			// The search radius is 3.75, halved to 1.875 at 30% HP or less, and set to 1.3 when
			// the search option for the character's job is off.
			float length = 3.75f;
			if ( _chara._param.hpRate <= 0.3f ) {
				length *= 0.5f;
			}
            if (_chara._param.jobType.IsAttacker() && !Singleton<BattleOptionManager>.Instance.AttackerSearch || _chara._param.jobType.IsRider() && !Singleton<BattleOptionManager>.Instance.RiderSearch || _chara._param.jobType.IsShooter() && !Singleton<BattleOptionManager>.Instance.ShooterSearch) {
                length = 1.3f;
            }
            // minLength starts at the radius and shrinks with each closer hit, so the closest
            // opponent wins; with <= a later opponent at equal distance replaces an earlier one.
            float minLength = length;
            for ( int i = 0; i < charas.Count; ++i ) {
                var chara = charas[i];
                float l = 0f;
                if ( !chara._ability.HasAbility( AbilitySkillType.ShieldAction ) && _chara._range.IsCircleIn( chara, length, out l ) && l <= minLength ) {
                    minLength = l;
                    _atkTarget = chara;
                }
            }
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
		// Stops once an enemy is adjacent unless the character is rider-rushing, the same rule as
		// entry.
		if ( _chara.GetNearEnemy() != null && !_chara.IsRiderRush() ) { return true; }
		SetTarget( _atkTarget._transform.position );
        return ExecuteMove( Constants.WalkSpeed );
	}
}
