/// <summary>
/// Reflects incoming bullets back as counter-attacks. Attacked runs when the owner is hit; a bullet
/// that qualifies is replaced by a new bullet fired from the owner, the hit deals 0 damage, and
/// _abilityRequest is set. That request lets CheckEntry start the action task, which plays the
/// guard motion and effect. _isCoolTime stays set from StartTask until FinishTask and blocks
/// further reflections until then.
/// </summary>
public class abReject : abActionBase
{
    private bool _isCoolTime;
	
	public abReject(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
	}
	
	public override bool CheckEntry()
	{
		if (!_abilityRequest){ return false; }
		return true;
	}
	
    public override void StartTask()
    {
        base.StartTask();
        
        SetMotion(0, 0);
		_chara._material.InitDirection(_chara._type, true);
		_chara._effect.StartEffect(GetLogicEffect(0), true, true);
		
		_isCoolTime = true;
    }

    public override void FinishTask()
    {
        base.FinishTask();
		_isCoolTime = false;
	}
	

	public override bool Execute()
	{
        if (base.Execute()){ return true; }

        // The task ends only after the animation time and then the cool time have both run out.
        _animationTime -= UnityEngine.Time.deltaTime;
		if (_animationTime <= 0)
		{
			_coolTime -= UnityEngine.Time.deltaTime;
			if (_coolTime <= 0){ return true; }
		}
		return false;
	}


	public override int Attacked(CharaBehavior attacker, int damage, int attackFlag, Bullet bullet)
	{
		// While no reflection is pending, bullets are only reflected in walk or wait motion; once
		// _abilityRequest is set, the motion check is skipped.
		if(!_abilityRequest)
        {
            CharaMotionType motion = _chara.GetMotion();
            if (!(motion.IsWalk() || motion.IsWait())){ return damage; }
        }

    	if (bullet == null){ return damage; }

        // Param int 0 caps how often a bullet may already have been reflected, and a negative
        // value means no cap. Example: with cap 1, a bullet with RejectCount 1 still reflects, but
        // its copy with count 2 does not.
        int tagCount = Param.GetInt(0);

        if (Constants.GetAttackFlag(attackFlag, AttackFlag.IsBullet) && !Constants.GetAttackFlag(attackFlag, AttackFlag.RejectBreak) && (tagCount < 0 || bullet.RejectCount <= tagCount))
		{
            if (_isCoolTime == false)
            {
                _chara._material.SetShake(CharaMaterial.ShakeMode.OneShot, 0.3f, 2);
                SoundUtil.PlaySE("SE_BATTLE_GUARD", _chara._transform.position);

                // Example: float 0 at 0.5 against 75 damage gives floor(37.5) = 37 attack for the
                // returned bullet.
                var reduce = (int)UnityEngine.Mathf.Floor(Param.GetFloat(0) * damage);
				var speed  = Param.GetFloat(1);
				
				RejectBullet(bullet, reduce, speed);

				_abilityRequest = true;
				return 0;
			}
		}

		return damage;
	}
	
	
	private void RejectBullet(Bullet bullet, int attack, float speedRate)
	{
        var veloc = bullet.Velocity.magnitude * speedRate;

		var param        = new Bullet.CreateParam();
		param.parent     = _chara;
		// Bows get the arrow reflection effect; every other weapon gets the bullet one.
		param.effectName = bullet.WeaponType.IsBow() ? "be_arrow_reflection_a" : "be_bullet_reflection_a";
		param.SetVelocity(_chara._type, veloc);
		param.attack     = attack;
		param.fixAttack  = GetFixAttack();
		param.attackflag = GetAttackFlag();
		param.attackDown = GetAttackDown();
		param.pushPower  = GetPushPower();
		param.dmgtype    = DamageType.Counter;
		// The incremented count is what the cap check in Attacked reads on the next reflection.
		param.rejectCount= bullet.RejectCount + 1;
		param.weaponType = bullet.WeaponType;
		param.type       = Bullet.BulletType.Skill;
        param.SetTarget();

		Bullet.CreateBullet(param);
		// The incoming bullet is destroyed once the copy has been created.
		bullet.AttackedDestroy();
    }
}
