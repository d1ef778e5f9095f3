/*
 * Base for the ability behaviours: it holds the owning character, the ability effect with its
 * parameters, and the skill motion looked up from the parameter's motion id. The virtual hooks do
 * nothing by default. CheckEntry refuses entry, Execute reports completion at once and Attacked
 * passes damage through, so subclasses override only what they use. The protected helpers scale
 * motion, cool and cancel times by the character's attack slow rate, and they build attack values
 * and bullet parameters from the ability parameters.
 */
using UnityEngine;

public class abBase {
	protected AbilityEffect _ability;
	protected CharaBehavior _chara;
	protected SkillMotionList _motion;

	public abBase( CharaBehavior chr, AbilityEffect ability ) {
		_ability = ability;
		_chara = chr;
		if ( Param.motion > 0 ) {
			// _motion stays null when the motion id is 0 or less, and GetLogicEffect and
			// CreateBulletParam read _motion.
			_motion = DataManager.motionlist.GetSkill( Param.motion, _chara._param.jobType, _chara._param.weaponType );
		}
	}
	
	public abilityEffectParameter Param {
		get {
			return _ability._param;
		}
	}
	
	public AbilityEffect Ability {
		get {
			return _ability;
		}
	}
	
	public SkillMotionList Motion {
		get {
			return _motion;
		}
	}

	public virtual void Start() {
	}

	public virtual void Finish() {
	}

	public virtual void UpdateWaveInterval() {
	}

	public virtual void Update() {
	}

	public virtual bool CheckEntry() {
		return false;
	}

	public virtual void StartTask() {
	}

	public virtual void FinishTask() {
	}

	public virtual bool Execute() {
		return true;
	}

	public virtual void ExecActionEvent() {
	}
	
	public virtual int Attacked( CharaBehavior attacker, int damage, int attackFlag, Bullet bullet ) {
		return damage;
	}

	public virtual void RequestMove( bool isEnemyTarget, bool isAuto ) {
	}

	protected float GetMotionTime( int no ) {
		float att_rate = _chara._status.GetAttackSlowRate();
		float time = 1f;
		// An index outside motion_time yields 1 second with no slow rate; e.g. entry 0.8 with a
		// rate of 1.5 gives 1.2.
		if ( no >= 0 && no < Param.motion_time.Length ) {
			time = Param.motion_time[ no ] * att_rate;
		}
		return time;
	}
	
	protected float GetCoolTime() {
		float att_rate = _chara._status.GetAttackSlowRate();
		return Param.cool_time * att_rate;
	}
	
	protected float GetCancelTime() {
		float att_rate = _chara._status.GetAttackSlowRate();
		return Param.cancel_time * att_rate;
	}

	protected string GetLogicEffect( int no ) {
		// Returns null for an out-of-range index or an empty entry.
		if ( no >= 0 && no < _motion.effect.Length &&
				!string.IsNullOrEmpty( _motion.logic_effect[ no ] ) ) {
			return _motion.logic_effect[ no ];
		}
		return null;
	}

	protected Bullet.CreateParam CreateBulletParam( bool canTarget = false ) {
		Bullet.CreateParam param = new Bullet.CreateParam();
		int attack = GetAttack();
		int fixAttack = GetFixAttack();
		float pushPower = GetPushPower();
		int attackFlag = GetAttackFlag();
		int attackDown = GetAttackDown();
		param.parent = _chara;
		param.effectName = _motion.bullet_effect;
		param.flashEffectName = _motion.charge_effect;
		param.attack = attack;
		param.fixAttack = fixAttack;
		param.attackflag = attackFlag;
		param.pushPower = pushPower;
		param.attackDown = attackDown;
		param.dmgtype = DamageType.Skill;
		param.weaponType = _chara._param.weaponType;
		// Bow shots are created as falling shots.
		param.isFall = param.weaponType.IsBow();
		param.SetVelocity( _chara._type, _chara._param.shotSpeed );
		// Aims at the current enemy's position only for a bow with canTarget set and a target
		// present; everything else uses the default target.
		if ( canTarget && _chara._enemyTarget != null && _chara._param.weaponType.IsBow() ) {
			param.targetPos = _chara._enemyTarget._transform.position;
		} else {
			param.SetTarget();
		}
		return param;
	}
	
	protected int GetAttack( float addRate = 0f ) {
		// Float parameter 0 multiplies atk and the result is floored; e.g. atk 150 with 1.2 and
		// addRate 0.1 gives 195.
		int attack = Mathf.FloorToInt( _chara._param.atk * ( Param.GetFloat( 0 ) + addRate ) );
		return attack;
	}
	
	protected int GetFixAttack() {
		// Reads slot 0 as an integer, the same slot GetAttack reads as a float.
		return Param.GetInt( 0 );
	}
	
	protected float GetPushPower() {
		return Param.push_power;
	}
	
	protected int GetAttackFlag() {
		return _chara.GetAttackFlag() | Param.attack_flag;
	}
	
	protected int GetAttackDown() {
		return _chara.GetAttackDown() + Param.attack_down;
	}

	protected void SetStateParam() {
		// Adds to the character's existing state instead of replacing it, so each call stacks
		// another guard_down and ORs in the flags.
		_chara._param.guardDownState += Param.guard_down;
		_chara._param.guardFlagState |= Param.guard_flag;
	}
}
