/*
 * Action ability that fires queued shots at targets. Start and Finish register and unregister the
 * character as a support shooter with BulletManager, and targets arrive through AddTarget.
 * CheckEntry lets the action begin while the front target is targetable, and each task fires one
 * bullet at that target and removes it from the queue. A SupportShotUp ability raises the attack
 * rate as shots build up.
 */
using System.Collections.Generic;
using UnityEngine;

public class abSupportShot : abActionBase
{
	bool _attackReq = false;
	bool _attack = false;
	List<CharaBehavior> _targets = new List<CharaBehavior>();

	int _hitCount;
	float _addRate;

	public abSupportShot(CharaBehavior chr, AbilityEffect ability) : base(chr, ability) { }

	public override void Start()
	{
		BulletManager.Instance.AddSupportShooter(_chara);
	}

	public override void Finish()
	{
		BulletManager.Instance.RemoveSupportShooter(_chara);
	}

	/// <summary>
	/// A null or untargetable front target is dropped and false is returned; only one target is
	/// dropped per call.
	/// </summary>
	public override bool CheckEntry()
	{
		if (_targets.Count > 0)
		{
			if (_targets[0] != null && _targets[0].IsTargetable())
			{
				return true;
			}
			else
			{
				_targets.RemoveAt(0);
			}
		}
		return false;
	}

	public override void StartTask()
	{
		base.StartTask();
		SetMotion(0);//モーション遷移
		_chara._attackWaitHit = true;//攻撃フラグON

		_attack = false;
		// Setting _attackReq makes ExecShot fire on the first Execute instead of waiting for the
		// motion to end.
		_attackReq = true;
	}

	public override void FinishTask()
	{
		base.FinishTask();
	}

	public override bool Execute()
	{
		if (base.Execute()) return true;

		//モーションの時間
		_animationTime -= Time.deltaTime;
		bool isMotion = (_animationTime <= 0);

		ExecShot(isMotion);

		//アニメーション終了を返す
		return isMotion;
	}

	public override void ExecActionEvent()
	{
		_chara._attackWaitHit = false;
	}

	///// タイミング
	void ExecShot(bool motionEnd)
	{
		// _attack limits each task to a single bullet.
		if (_attack) return;

		if (motionEnd || _attackReq)
		{
			Bullet.CreateParam bpm = CreateBulletParam(false);
			bpm.attackflag = Constants.AddAttackFlag(bpm.attackflag, AttackFlag.SupportShot);
			bpm.attack = GetAttack(_addRate);

			// If the queue is empty, the bullet keeps the velocity that CreateBulletParam gave it.
			if (_targets.Count > 0)
			{
				if (_targets[0] != null)
				{
					var target = _targets[0]._transform.position;
					Vector3 dir = target - _chara._transform.position;
					bpm.velocity = dir.normalized * _chara._param.shotSpeed; //キャラの弾速（固定だけど）

					float addRotY = (_chara._type.IsPlayer()) ? 45f : -45f;
					_chara._material.SetFreeDirection(target, addRotY);
					_chara._material.SetDirectionSpeed(2f); //早く回転させる"2"
				}
				_targets.RemoveAt(0);
			}
			Bullet.CreateBullet(bpm);
			// _hitCount and _addRate are never reset, so the bonus carries across tasks. With a
			// threshold of 3, a step of 0.1 and a cap of 0.25, shots 3, 4 and 5 give rates of 0.1,
			// 0.2 and 0.25; a cap of zero or less means no cap.
			_hitCount += 1;
			AbilityEffect abilityUp = _chara._ability.GetAbility(AbilitySkillType.SupportShotUp);
			if (abilityUp != null && _hitCount >= abilityUp._param.GetInt(0))
			{
				_addRate += abilityUp._param.GetFloat(0);
				float max = abilityUp._param.GetFloat(1);
				if (max > 0)
				{
					_addRate = Mathf.Min(_addRate, max);
				}
			}

			_attack = true;
			_attackReq = false;
		}
	}

	public void AddTarget(CharaBehavior target)
	{
		_targets.Add(target);
	}
}
