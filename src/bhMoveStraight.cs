/*
 * Walks toward the enemy goal on the current line while CheckShot reports true for the point one
 * unit ahead in x. It stops as soon as CheckShot reports false or the goal is reached.
 */
using UnityEngine;

public class bhMoveStraight : bhMoveBase {

    public bhMoveStraight(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveStraight;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        Vector3 pos = _chara.transform.position;
        // The test uses the point one unit further along x. Execute repeats the same test every
        // frame.
        pos.x++;
        CharaType type = _chara._type.GetOpposition();
        if (CharacterManager.Instance.CheckShot(_chara, type, pos, false)) {
            return true;
        }
        return false;
    }
    public override void StartTask() {
        SetTarget(GroundManager.GetEnemyGoalPos(_chara.GroundZ()));
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        // 攻撃路線が開けたら止まる
        Vector3 pos = _chara.transform.position;
        pos.x++;
        CharaType type = _chara._type.GetOpposition();
        if (!CharacterManager.Instance.CheckShot(_chara, type, pos, false)) {
            return true;
        }

        // 移動
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            return true;
        }
        return false;
    }
}
