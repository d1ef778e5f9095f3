/*
 * Enters whenever the base check allows, then walks the character to the enemy goal position on
 * its current line. The task ends once the character is within the position threshold.
 */
using UnityEngine;
public class bhMoveToEndLine : bhMoveBase {

    public bhMoveToEndLine(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveToEndLine;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }
        return true;
    }
    public override void StartTask() {
        SetTarget(GroundManager.GetEnemyGoalPos(_chara.GroundZ()));
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            return true;
        }
        return false;
    }
}
