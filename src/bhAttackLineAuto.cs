/*
 * A line attack that only enters for characters with shooter movement and without the
 * SupportShotAction or MoveShot ability. It runs the ex attack's own entry check as a side step.
 */
using UnityEngine;

public class bhAttackLineAuto : bhAttackLine {
    public bhAttackLineAuto(CharaBehavior chr):base(chr) { mode = BehaviorState.AttackLineAuto; }
    public override bool CheckEntry() {
        if (!_chara.IsShooterMove()) {
            return false;
        }

        _exAttack = _chara._exAttack;

        if (_chara._ability.HasAbility(AbilitySkillType.SupportShotAction) ||
            _chara._ability.HasAbility(AbilitySkillType.MoveShot)) {
            return false;
        }

        if (_exAttack != null) {
            _exAttack.CheckEntry();
        }
        return true;
    }
}
