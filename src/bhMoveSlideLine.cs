/*
 * Sidesteps one line up or down while moving one cell forward, whenever CheckShot flags the
 * current position. _isSetTarget keeps entry open and the target fixed until the step completes.
 */
using UnityEngine;

public class bhMoveSlideLine : bhMoveBase {
    bool _isSetTarget;

    public bhMoveSlideLine(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveSlideLine;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        Vector3 pos = _chara.transform.position;
        CharaType type = _chara._type.GetOpposition();
        if (CharacterManager.Instance.CheckShot(_chara, type, pos, true)) {
            return true;
        }
        return _isSetTarget;
    }
    public override void StartTask() {
        if (!_isSetTarget) {
            bool dirUp = Random.Range(0, 100) < 50;
            int gz = _chara.GroundZ();
            if (gz == 0) {
                dirUp = true;
            } else if (gz == 3) {
                dirUp = false;
            }

            if (dirUp) {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, gz + 1);
                SetTarget(vec);
            } else {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, gz - 1);
                SetTarget(vec);
            }

            _isSetTarget = true;
        }
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            // The flag is cleared on arrival, so the next step picks a new direction.
            _isSetTarget = false;
            return true;
        }
        return false;
    }
}
