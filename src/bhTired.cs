/*
 * Holds the character in a tired state for GetFloat(0) seconds, facing its side's direction and
 * playing the motion through SkillMotion. Entry is unconditional, and Execute ends the task once
 * _ctr exceeds that span.
 */
using UnityEngine;

public class bhTired : bhBase {
    SkillMotion _skillMotion = new SkillMotion();

    public bhTired(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.Tired;
    }


    public override bool CheckEntry() {
        return true;
    }
    public override void StartTask() {
        _chara._material.SetDirection(_chara._type);
        _skillMotion.Initialize(_chara, _motion, 0f, GetFloat(0), false);
        _skillMotion.Start(null);
        _ctr = 0f;
    }
    public override void FinishTask() {
        _skillMotion.Terminate();
    }
    public override bool Execute() {
        _skillMotion.Update();
        float timeSpan = GetFloat(0);
        _ctr += Time.deltaTime;
        if (timeSpan < _ctr) {
            return true;
        }
        return false;
    }
}
