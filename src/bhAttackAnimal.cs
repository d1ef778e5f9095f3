/*
 * Runs an animal bite attack on an enemy that is close but not yet in reach. CheckEntry picks the
 * target, StartTask starts the run toward it, and Execute chases it until it is within attack
 * radius plus one. Execute then starts the bite and counts down the bite animation. FinishTask
 * hands the target to the character as its attack target and clears the local reference. The hit
 * is dealt in ExecActionEvent, and _bAttack lets it land at most once per task.
 */
using UnityEngine;

public class bhAttackAnimal : bhMoveBase {
    CharaBehavior _targetChara;
    bool _isStartAttack;
    bool _bAttack;

    public bhAttackAnimal(CharaBehavior chr) : base(chr)
    {
        mode = BehaviorState.AttackAnimal;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) return false;
        if (_chara._provokeTarget != null) return false;

        float attackDist = _chara._param.attackRadius + 1f;
        var nearList = CharacterManager.Instance.FindNear(_chara, _chara._type.GetOpposition(),
            attackDist);
        var foundList = CharacterManager.Instance.FindNear(_chara, _chara._type.GetOpposition(),
            8f);
        // Entry needs no enemy within bite reach (attack radius plus one) and at least one within
        // 8 units. For example, with attackRadius 2 an enemy 5 units away qualifies, but one 2.5
        // units away blocks entry.
        if (nearList.Count == 0 && foundList.Count > 0) {
            _targetChara = foundList[0].Chara;
            return true;
        }

        return false;
    }

    public override void StartTask() {
        _isStartAttack = false;
        _bAttack = false;
        SetTarget(_targetChara.transform.position);
        _chara.SetMotion(CharaMotionType.AnimalRun, 1f, 0f);
    }
    public override void FinishTask() {
        _chara.SetAttackTarget(_targetChara);
        _targetChara = null;
    }

    public override bool Execute() {
        if (_targetChara == null) return true;
        if (_targetChara.IsTargetable() == false) return true;

        if (_isStartAttack == false) {
            float attackDist = _chara._param.attackRadius + 1f;
            if (_chara._range.IsCircleIn(_targetChara, attackDist)) {
                _chara._material.SetDirection(_targetChara._transform.position);
                _chara.SetMotion(CharaMotionType.AnimalBite, 1f, 0f);
                _animationTime = _chara._motion.GetAnimeLength();
                _isStartAttack = true;
                // These flags mark the bite as in progress, and ExecActionEvent clears
                // _attackWaitHit once the hit is handled.
                _chara._duringAttack = true;
				_chara._attackWaitHit = true;
            }
        } else {
            // Time counts down from the bite animation's length. At zero, ExecActionEvent is
            // called directly, and it does nothing if an action event already dealt the hit.
            _animationTime -= Time.deltaTime;
            if (_animationTime <= 0f) {
                // 即
                ExecActionEvent();
                return true;
            }
        }

        // The move target is refreshed each frame until the hit is dealt, so the chase follows a
        // moving target.
        if (_bAttack == false) {
            SetTarget(_targetChara.transform.position);
            ExecuteMove(5f);
        }
        return false;
    }

    public override void ExecActionEvent() {
        if (_bAttack) return;
        if (_targetChara != null) {
            BattleParam param = _chara._param;
            int atk = param.atk;
            int flag = _chara.GetAttackFlag();
            float push = 0f;
            int down = _chara.GetAttackDown();
            DamageType damageType = DamageType.Normal;
            float attackDist = _chara._param.attackRadius + 1f;

            // The hit lands only if the target is still within reach. Either way _bAttack is set,
            // so no second hit occurs in this task.
            if (_chara._range.IsCircleIn(_targetChara, attackDist)) {
                _chara.Attack(damageType, _targetChara, atk, push, down, flag);
            }
        }
        _bAttack = true;
		_chara._attackWaitHit = false;
	}
}
