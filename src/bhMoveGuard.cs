/*
 * Keeps a character near its start position. It chases an opposing character found within search
 * radius of the start point, and walks back home when none is found or it strays too far. Entry
 * holds whenever a target exists or the character is off its start position.
 */
using UnityEngine;

public class bhMoveGuard : bhMoveBase {
    CharaBehavior _targetChara;
    public bhMoveGuard(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveGuard;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        // 自分の周囲のキャラを確認
        _targetChara = null;
        CharaType type = _chara._type.GetOpposition();
        var list = CharacterManager.Instance.FindNear(_chara, type, _chara._startPos, _chara._param.searchRadius);
        if (list != null && list.Count > 0) {
            _targetChara = list[0].Chara;
        }

        if (_targetChara != null) {
            return true;
        }

        Vector3 vec = _chara._startPos - _chara.transform.position;
        if (vec.magnitude >= Constants.PositionDiffThres) {
            return true;
        }

        return false;
    }
    public override void StartTask() {
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override void FinishTask() {
        _targetChara = null;
    }
    public override bool Execute() {
        Vector3 vec = _chara._startPos - _chara.transform.position;
        // The leash length is search radius minus attack radius. With values 10 and 2, straying
        // more than 8 units from the start drops the target and sends the character home.
        if (_targetChara == null ||
            vec.magnitude > (_chara._param.searchRadius - _chara._param.attackRadius)) {
            _targetChara = null;
            if (MoveTo(_chara._startPos) < Constants.PositionDiffThres) {
                // 原点回帰
                return true;
            }
        } else if (_targetChara != null) {
            // 攻撃
            if (MoveTo(_targetChara.transform.position) < Constants.PositionDiffThres) {
                return true;
            }
        }
        return false;
    }
}
