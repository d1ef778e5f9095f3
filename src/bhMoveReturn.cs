/*
 * Retreats a character to x index -2 on its line when its HP is at most 20% of max and its ground
 * x is below 7. There it heals the character, then requests a move back to x index 0 on the same
 * line.
 */
using UnityEngine;

public class bhMoveReturn : bhMoveBase {
    float _timer;
    int _count;

    public bhMoveReturn(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveReturn;
        _timer = 5f;
        _count = 1;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        if (IsHpShort()) {
            int gX = _chara.GroundX();
            if (gX < 7) {
                return true;
            }
        }
        return false;
    }

    public override void StartTask() {
        SetTarget(GroundManager.GetPos(-2, _chara.GroundZ()));
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        // At the retreat point the character is inactive and gains 10 HP per frame, capped at 80%
        // of max, floored. For example, hpMax 105 caps at 84. The task ends once HP is capped and
        // the 5-second timer, which only runs here, has expired.
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            _chara._isActive = false;


            _timer -= Time.deltaTime;

            _chara._param.hp += 10;
            int baseHp = Mathf.FloorToInt(_chara._param.hpMax * 0.8f);
            if(_chara._param.hp > baseHp) {
                _chara._param.hp = baseHp;
            }
            if (_chara._param.hp == baseHp && _timer < 0f) {
                _chara._isActive = true;
                // 前線に戻る
                _chara.RequestMoveTarget(GroundManager.GetPos(0, _chara.GroundZ()), MoveReqType.Target);
                _timer = 5f;
                _count--;
                return true;
            }
        }
        return false;
    }


    bool IsHpShort() {
        // For example, hpMax 99 gives a threshold of floor(19.8), which is 19.
        return _chara._param.hp <= Mathf.FloorToInt(_chara._param.hpMax * 0.2f);
    }
}
