/*
 * Cycles a character through a zigzag: to an edge line, forward one cell, then to an edge line
 * again. Each edge is picked from where the last forward step ended. The flags persist across
 * tasks, so an interrupted leg resumes toward its already set target.
 */
using UnityEngine;
public class bhMoveInvader : bhMoveBase {
    bool _isSetTarget;
    bool _isUpper;
    bool _isForward;
    public bhMoveInvader(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveInvader;
    }

    public override bool CheckEntry() {

        if (!base.CheckEntry()) {
            return false;
        }

        return true;
    }
    public override void StartTask() {
        if (!_isSetTarget) {
            if (_isForward) {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, _chara.GroundZ());
                SetTarget(vec);
            } else if (_isUpper) {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX(), 3);
                SetTarget(vec);
            } else {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX(), 0);
                SetTarget(vec);
            }

            _isSetTarget = true;
        }
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            if (_isForward) {
                _isUpper = _chara.GroundZ() == 0;
                _isForward = false;
            } else {
                _isForward = true;
            } _isSetTarget = false;
            return true;
        }
        return false;
    }
}
