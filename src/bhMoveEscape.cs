/*
 * Once the character has been alive for at least the configured Timer seconds, it walks off the
 * ground to x index -1 on its line. On arrival it is reported to BattleManager as escaped.
 */
using UnityEngine;

public class bhMoveEscape : bhMoveBase {
    float _timer;

    public bhMoveEscape(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveEscape;
    }

    public float Timer {
        set {
            _timer = value;
        }
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }
        if (_chara._aliveTime < _timer)
			return false;
		return true;
	}
	public override void StartTask()
	{
        SetTarget(GroundManager.GetPos(-1, _chara.GroundZ()));
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
        // Any pending move request is dropped when the escape starts.
        _chara._moveReq = MoveReqType.None;
    }
    public override bool Execute()
    {
		float length = MoveTo(GetTarget());
        if (length < Constants.PositionDiffThres)
		{
			SingletonMonoBehaviour<BattleManager>.Instance.EscapeEnemy(_chara);
			return true;
		}
		return false;
    }
}
