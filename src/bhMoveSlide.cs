/*
 * Slides the character once to the far edge line while keeping its x. This happens when HP is at
 * or below half of max and ground x is 0 to 6. The target is fixed on the first qualifying check,
 * and _isFinish blocks any repeat after arrival.
 */
using UnityEngine;

public class bhMoveSlide : bhMoveBase {
    bool _isFinish;
    int _originalZ = -1;

    public bhMoveSlide(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveSlide;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry())
			return false;

		if (!_isFinish && IsHpShort())
		{
			int gX = _chara.GroundX();
			if (gX >= 0 && gX < 7) {
				if (_originalZ == -1) {
					_originalZ = _chara.GroundZ();
					if (_originalZ >= 2) {
						Vector3 vec = GroundManager.GetPos(gX, 0);
                        vec.x = _chara.transform.position.x;
                        SetTarget(vec);
					} else if (_originalZ <= 1) {
						Vector3 vec = GroundManager.GetPos(gX, 3);
                        vec.x = _chara.transform.position.x;
                        SetTarget(vec);
                    }
				}
				// Entry waits while IsFrontEnemy reports an enemy toward the slide target.
				if (_chara.IsFrontEnemy(GetTarget(), null))
					return false;
				return true;
			}
		}

		return false;
	}
	public override void StartTask() {
		_chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {
        if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            _isFinish = true;
            return true;
        }
        return false;
    }

	bool IsHpShort()
	{
		return _chara._param.hp <= Mathf.FloorToInt(_chara._param.hpMax * 0.5f);
	}
}
