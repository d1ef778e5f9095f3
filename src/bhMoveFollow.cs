/*
 * Chases the character that last damaged this one, for up to 7 seconds. The chase lasts only while
 * that attacker can act and stays within search radius. Execute drops _damagedTarget when time
 * runs out or the attacker leaves range, which also ends the task.
 */
using UnityEngine;

public class bhMoveFollow : bhMoveBase {
    float _followTime;

    public bhMoveFollow(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveFollow;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        if (_chara._damagedTarget != null && _chara._damagedTarget.CanAction()) {
            return true;
        }
        return false;
    }
    public override void StartTask() {
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
        _followTime = 7f;
    }
    public override void FinishTask() {
    }
    public override bool Execute() {
        // When the timer expires the target is cleared, so the check below ends the task on the
        // same frame.
        _followTime -= Time.deltaTime;
        if (_followTime < 0f) {
            _chara._damagedTarget = null;
        }

        if (_chara._damagedTarget == null || _chara._damagedTarget.CanAction() == false) {
            return true;
        }

        Vector3 targetPos = _chara._damagedTarget.transform.position;

        float dist = _chara._param.searchRadius;
        float sqrMagnitude = (_chara.transform.position - targetPos).sqrMagnitude;
        if (sqrMagnitude > dist * dist) {
            _chara._damagedTarget = null;
            return true;
        }

        // If the attacker is ahead in x, a shooter only closes in along z and finishes once
        // aligned. Otherwise it moves like any non-shooter, toward the x midpoint on the
        // attacker's z. For example, at x 0 with the attacker at x 4, the step target is x 2.
        if(_chara.IsShooterMove()) {
            if (targetPos.x > _chara.transform.position.x) {
                targetPos.x = _chara.transform.position.x;
                if (MoveTo(targetPos) < Constants.PositionDiffThres) {
                    return true;
                }
            } else {
                Vector3 pos = (targetPos + _chara.transform.position) * 0.5f;
                pos.z = targetPos.z;
                MoveTo(pos);
            }

        } else {
            Vector3 pos = (targetPos + _chara.transform.position) * 0.5f;
            pos.z = targetPos.z;
            MoveTo(pos);
        }


        return false;
    }
}
