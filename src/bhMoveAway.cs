/*
 * Steps a character 3 units back in x after an attack, clamped to its side's bounds. CheckEntry
 * arms _attackOnce while an attack is running and enters once the attack is over.
 */
using UnityEngine;

public class bhMoveAway : bhMoveBase {
    bool _attackOnce;

    public bhMoveAway(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveAway;
    }

    public bool IsAttackOnce {
        set {
            _attackOnce = value;
        }
    }

    public override bool CheckEntry() {
        if (_chara._duringAttack) {
			// A strong attacker with no attack ability arms the retreat only while waiting on the
			// hit of its third attack, that is when _attackCount is 2. Any other character arms it
			// on every attack.
			if (_chara.IsStrongAttacker() && _chara._ability.AttackAbility == AbilitySkillType.None) {
				if (_chara._attackWaitHit &&
                    _chara._attackCount+1 == 3) {
                    _attackOnce = true;
                }
            } else {
                _attackOnce = true;
            }
            return false;
        }
        if (!base.CheckEntry()) {
            return false;
        }
        if (!_chara._duringAttack && _attackOnce) {
            return true;
        }
        return false;
    }
    public override void StartTask() {
        Vector3 target = _chara.transform.position;
		target.x -= 3;
        target = GroundManager.ClampInbound(target, _chara._type);
        SetTarget(target);
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
        // The flag is disarmed here, so one armed attack yields one retreat.
        _attackOnce = false;
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            return true;
        }
        return false;
    }
}
