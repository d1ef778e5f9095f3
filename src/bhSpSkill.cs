/*
 * Runs the special skill selected by SpSkill: status up, fog or heal. StartTask sets the skill
 * range and, when a motion exists, starts SkillMotion, whose callback StartSpMotion begins the
 * attack animation. Execute waits while the skill charges, then counts down the animation. The
 * effect fires on the first frame where the animation has ended or an action event requested it.
 * The task ends when the animation time reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class bhSpSkill : bhBase {

    bool _bAttack;
    bool _bAttackReq; // Requested Attack
    SkillMotion _skillMotion = new SkillMotion();

    public bhSpSkill(CharaBehavior chr):base(chr) { 
        mode = BehaviorState.SpSkill;
    }

    public override bool CheckEntry() {
        if ((int)_param.sp_type == 0) {
            return false;
        }
        return true;
    }

    public override void StartTask() {
        _bAttack = false;
        _bAttackReq = false;
		_chara._range._skillRange = _range;
		// Without a motion, SkillMotion is not started and _animationTime is not set by this task.
		if (_motion != null) {
			_skillMotion.Initialize(_chara, _motion, GetMotionTime(), GetChargeTime(), true);
			_skillMotion.Start(StartSpMotion);
		}
		_chara._duringAttack = true;
	}
    public override void FinishTask() {
        _chara.ClearAttackTarget();
        _skillMotion.Terminate();
    }

	public override bool Execute()
	{
		_skillMotion.Update();
		// While charging, the animation timer is not decremented, so the skill cannot end before
		// the charge finishes.
		if (_skillMotion.IsCharge() && !_skillMotion.IsChargeFinished()) {
			return ExecuteCharge();
		}
		_animationTime -= Time.deltaTime;
		return ExecuteAttack();
	}

	bool ExecuteCharge() {
		return false;
	}

	bool ExecuteAttack() {
		bool motionEnd = _animationTime <= 0f;
		bool lookAt = true;
		// Each effect helper checks _bAttack first, so the effect is applied at most once per
		// task. Any other SpSkill value applies no effect, but the task still ends with the
		// animation.
		switch (SpSkill) {
		case SpSkillType.StatusUp:
			ExecStatusUp(motionEnd);
			break;
		case SpSkillType.Fog:
			ExecFog(motionEnd);
			break;
		case SpSkillType.Heal:
			ExecHeal(motionEnd);
			break;
		}

		if (motionEnd && lookAt)
		{
			return true;
		}

		return false;
	}

	public override void ExecActionEvent() {
        // This only marks the hit as requested; the next Execute applies the effect.
        _bAttackReq = true;
		_chara._attackWaitHit = false;
    }
    int GetAttack() {
        int attack = Mathf.FloorToInt(_chara._param.atk * GetFloat(0));
        return attack;
    }
    int GetFixAttack() {
        return GetInt(0);
    }
    float GetPushPower() {
        return GetFloat(1);
    }
    int GetAttackFlag() {
        return _chara.GetAttackFlag();
    }
    int GetAttackDown() {
        return _chara.GetAttackDown();
    }
    void StartSpMotion() {
        _animationTime = _skillMotion.StartAttackMotion();
        _chara._attackWaitHit = true;
    }

	void ExecFog(bool motionEnd) {
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			int flag = GetAttackFlag();
			List<CharaBehavior> targetList = CharacterManager.Instance.GetCharas(_chara._type.GetOpposition());
			foreach(CharaBehavior chara in targetList) {
				if (chara.IsTargetable())
				{
					// Every targetable opposing character receives AddBadStatus with the caster's
					// attack flag.
					chara._status.AddBadStatus(flag, _chara, -1f);
				}
			}
			SoundUtil.PlaySE("SE_BATTLE_DAMAGE_01", _chara._transform.position, 1f);

			_bAttack = true;
		}
	}

	void ExecHeal(bool motionEnd) {
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			// The scope is read from integer parameter 6 and passed with float parameter 0 and the
			// attack flag.
			_chara.BossHeal((AbilityScopeType)GetInt(6), GetFloat(0), GetAttackFlag());
			_bAttack = true;
		}
	}

	void ExecStatusUp(bool motionEnd) {
		if (_bAttack)
		{
			return;
		}

		if (motionEnd || _bAttackReq)
		{
			// The scope comes from integer parameter 6 and the support values from float
			// parameters 0 to 3. Self buffs only the caster. Party buffs every ally that can act,
			// including the caster, and IgnoreSelfParty buffs the same set minus the caster. Other
			// scopes buff no one but still mark the effect as done.
			AbilityScopeType sType = (AbilityScopeType)GetInt(6);
			List<CharaBehavior> targetList = CharacterManager.Instance.GetCharas(_chara._type);
			float power = GetFloat(0);
			float duration = GetFloat(1);
			float timing = GetFloat(2);
			float trigger = GetFloat(3);
			switch (sType) {
			case AbilityScopeType.Self:
				_chara._support.SetSupport(power, duration, timing, trigger, _chara, -1, true);
				break;
			case AbilityScopeType.Party:
				foreach(CharaBehavior chara in targetList) {
					if (chara.CanAction())
					{
						chara._support.SetSupport(power, duration, timing, trigger, _chara, -1, true);
					}
				}
				break;
			case AbilityScopeType.IgnoreSelfParty:
				foreach(CharaBehavior chara in targetList) {
					if (chara != _chara &&
						chara.CanAction())
					{
						chara._support.SetSupport(power, duration, timing, trigger, _chara, -1, true);
					}
				}
				break;
			}

			_bAttack = true;
		}
	}
}
