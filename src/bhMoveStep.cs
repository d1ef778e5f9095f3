/*
 * Advances the character one cell forward at a time.
 */
using UnityEngine;

public class bhMoveStep : bhMoveBase {
    float _stepTimer;

    public bhMoveStep(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveStep;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) return false;
        // _stepTimer starts at 0, so the first step may begin once battle time is past zero. After
        // each step it is set one second ahead, which gives the one-second pause between steps.
        if (SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= _stepTimer) {
            return false;
        }

        return true;
    }
    public override void StartTask() {
        Vector3 vec = GroundManager.GetPos(_chara.GroundX() + 1, _chara.GroundZ());
        SetTarget(vec);
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            // 1秒休む
            _stepTimer = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + 1f;
            return true;
        }
        return false;
    }
}
