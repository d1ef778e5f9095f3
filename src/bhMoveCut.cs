/*
 * Sends a character one cell forward onto the line of a friendly shooter that is on a different
 * line and not ahead of it. _isSetTarget keeps entry open and the target fixed until the move
 * completes. An interrupted move therefore resumes toward the same point.
 */
using UnityEngine;

public class bhMoveCut : bhMoveBase {
    bool _isSetTarget;
    CharaBehavior _guardTarget;


    public bhMoveCut(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveCut;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        // Shooterと同ラインへ攻撃に行く
        var charaList = CharacterManager.Instance.GetCharas(_chara._type);
        // The first matching shooter in list order becomes the guard target.
        foreach(var chara in charaList) {
            if (chara._param.jobType == JobType.Shooter) {
                if (chara.GroundZ() != _chara.GroundZ()) {
                    if (chara.GroundX() <= _chara.GroundX()) {
                        _guardTarget = chara;
                        return true;
                    }
                }
            }
        }
        // When no shooter matches, entry stays open only while an earlier target is still pending.
        return _isSetTarget;
    }
    public override void StartTask() {
        if (!_isSetTarget && _guardTarget != null) {
            bool dirUp = UnityEngine.Random.Range(0, 100) < 50;
            int gz = _chara.GroundZ();
            if (gz == 0) {
                dirUp = true;
            } else if (gz == 3) {
                dirUp = false;
            }

            if (dirUp) {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, _guardTarget.GroundZ());
                SetTarget(vec);
            } else {
                Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, _guardTarget.GroundZ());
                SetTarget(vec);
            }

            _isSetTarget = true;
        }
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override void FinishTask() {
        _guardTarget = null;
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            // Clearing the flag on arrival lets the next entry pick a fresh target.
            _isSetTarget = false;
            return true;
        }
        return false;
    }
}
