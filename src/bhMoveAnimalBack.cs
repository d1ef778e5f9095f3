/*
 * Backs an animal character away from its attack target. This happens when the target is within
 * attack radius plus one and there is no near enemy or provoke target. StartTask picks a retreat
 * point 4 units away, and Execute walks there until an enemy comes near or the target leaves
 * reach.
 */
using UnityEngine;
public class bhMoveAnimalBack : bhMoveBase {

    CharaBehavior _targetChara;

    public bhMoveAnimalBack(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveAnimalBack;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) return false;

        if (_chara._provokeTarget != null) return false;
        if (_chara.GetNearEnemy() != null) return false;


        _targetChara = _chara.GetAttackTarget();
        if (_targetChara != null) {
            float attackDist = _chara._param.attackRadius + 1f;
            if (_chara._range.IsCircleIn(_targetChara, attackDist)) {
                return true;
            }
        }


        return false;
    }
    public override void StartTask() {
        Vector3 pos = _chara.transform.position;
        Vector3 vec = _chara.transform.position - _targetChara.transform.position;
        vec = vec.normalized * 4;

        // Angles are tried in order: straight away first, then widening to alternate sides. The
        // first point inside the ground bounds becomes the target. If no point is in bounds,
        // SetTarget is not called and the previous target stays.
        float[] rad = { 0f, 60f, -60f, 90f, -90f, 120f, -120f };
        for (int i = 0; i < 7; i++) {
            Quaternion q = Quaternion.AngleAxis(rad[i], new Vector3(0, 1, 0));
            Vector3 newPos = pos + q * vec;
            if (GroundManager.IsInbound(newPos, _chara._type)) {
                SetTarget(newPos);
                break;
            }
        }
        _chara.SetMotion(CharaMotionType.AnimalBackWalk, 1f, 0f);
    }
    public override void FinishTask() {
        _targetChara = null;
    }
    public override bool Execute() {
        if (_chara.GetNearEnemy() != null) return true;

        if (_targetChara != null) {
            float attackDist = _chara._param.attackRadius + 1f;
            if (_chara._range.IsCircleIn(_targetChara, attackDist) == false) {
                return true;
            }
        } else {
            return true;
        }

        return ExecuteMove(1f);
    }
}
