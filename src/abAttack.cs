/*
 * Runs one attack ability for a character as a task. CheckEntry decides whether the configured
 * skill type has something to hit, StartTask resets per-attack state, Execute is ticked each frame
 * until it returns true, and FinishTask tears down. Once the battle clock passes _coolTime,
 * Execute calls SetAttackMotion to choose facing, targets and a motion through _skillMotion; after
 * any charge completes, ExecuteImpl dispatches to one Exec method per skill type. Each Exec method
 * fires when the motion timer runs out or an action event sets _bAttackReq, then calls AttackHit,
 * which commits the cooldown computed when the motion started. Combo steps survive between tasks
 * through _comboNum, _lastTime and _prevAttackTarget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Sound;

public class abAttack : abBase
{
	/// <summary>
	/// Default melee reach for non-enemy characters; CheckNear, SetAttackTarget, GetAttackTarget
	/// and ExecDash use the literal 1.3f, which equals this value.
	/// </summary>
	public const float Radius = 1.3f;

	/// <summary>
	/// Seconds left in the current attack motion; Execute counts it down, and motionEnd becomes
	/// true once it reaches zero or below.
	/// </summary>
	private float _animationTime;

	/// <summary>
	/// Set only by AttackHit; most Exec methods return early once it is set, so a single-hit skill
	/// fires once per task.
	/// </summary>
	private bool _bAttack;

	/// <summary>
	/// Set by ExecActionEvent so an Exec method can fire before the motion ends; only ExecFallRock
	/// clears it.
	/// </summary>
	private bool _bAttackReq;

	/// <summary>
	/// Hits or shots fired so far for multi-hit skills; ExecDash reuses it as the number of dash
	/// passes still to repeat.
	/// </summary>
	private int _numCounter;

	/// <summary>
	/// Countdown to the next hit for repeated skills; ExecDash instead counts elapsed time upward
	/// from zero.
	/// </summary>
	private float _timeCounter;

	/// <summary>
	/// Set by ExecuteImpl when the motion has ended and the skill reports it is done; Execute then
	/// returns true once the cooldown has passed.
	/// </summary>
	private bool _finishFlag;

	/// <summary>
	/// Filled only by CheckNear; SetAttackMotion reads it for facing and guards against it being
	/// null or empty.
	/// </summary>
	private List<BattleUtil.Pair<CharaBehavior, float>> _targets;

	/// <summary>
	/// Time since the task started; RequestMove compares it with the cancel time.
	/// </summary>
	private float _motionTime;

	/// <summary>
	/// Cooldown end time computed when a motion starts; AttackHit copies it into _coolTime, so a
	/// motion that never lands leaves the old cooldown in place.
	/// </summary>
	private float _tempTime;

	/// <summary>
	/// True once SetAttackMotion has run this task; FinishTask terminates _skillMotion only in that
	/// case.
	/// </summary>
	private bool _start;

	/// <summary>
	/// Current step of a ComboAttack or DoubleSword chain; StartTask does not reset it, so the step
	/// carries over to the next task.
	/// </summary>
	private int _comboNum;

	/// <summary>
	/// Battle time when the last task finished; StartCombo restarts the chain if the gap since then
	/// exceeds Param.GetFloat(1).
	/// </summary>
	private float _lastTime;

	/// <summary>
	/// Makes ExecDash set the dash distance and repeat count only on its first active frame.
	/// </summary>
	private bool _isInitDashAttack;

	/// <summary>
	/// Distance still to cover in the current dash pass; each frame moves a share of it.
	/// </summary>
	private float _dashDistance;

	/// <summary>
	/// DoubleSword step saved just before RequestMove sets _comboNum to -1; ExecDoubleSword falls
	/// back to it to pick the damage row.
	/// </summary>
	private int _preComboNum;

	/// <summary>
	/// Long-lived effect owned by this ability (laser beam or carried rock); FinishTask destroys
	/// it.
	/// </summary>
	private Transform _effect;

	/// <summary>
	/// Makes CheckEntry succeed regardless of targets; StartTask clears it, so it covers a single
	/// entry.
	/// </summary>
	private bool _forceAttack;

	/// <summary>
	/// Battle time before which no new attack may start; StartTask and Execute compare the clock
	/// against it.
	/// </summary>
	private float _coolTime;

	/// <summary>
	/// Last aim point; a miss shot reuses it, and RemoteShotStrike lands on it when no better
	/// target exists.
	/// </summary>
	private Vector3 _prevShotPos;

	/// <summary>
	/// Shared by the shooting path (SetPrevShotPos) and by StartCombo, which uses it to detect a
	/// target change.
	/// </summary>
	private CharaBehavior _prevAttackTarget;

	/// <summary>
	/// Write-only switch read by the next CheckEntry.
	/// </summary>
	public bool ForceAttack
	{
		set
		{
			this._forceAttack = value;
		}
	}

	/// <summary>
	/// Absolute battle time at which the cooldown ends, not a duration.
	/// </summary>
	public float CoolTime
	{
		get
		{
			return this._coolTime;
		}
		set
		{
			this._coolTime = value;
		}
	}

	/// <summary>
	/// Registers this ability on the character as its _exAttack.
	/// </summary>
	public abAttack(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
	{
		chr._exAttack = this;
	}

	public override bool CheckEntry()
	{
		bool canEntry = false;
		CharaType oposition = this._chara._type.GetOpposition();
		AbilitySkillType ability_effect_type = this.Param.ability_effect_type;
		// ScatterShot enters only when the first FindShot candidate is closer than
		// Param.GetFloat(4), the same value later used as the bullet's limit distance; otherwise
		// it steers the character toward the target.
		if (ability_effect_type != AbilitySkillType.ScatterShot)
		{
			// All-direction shots only need some targetable opponent anywhere on the field.
			if (ability_effect_type.IsAllDirShot())
			{
				List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(oposition);
				canEntry = charas.Any((CharaBehavior chara) => chara.IsTargetable());
			}
			else if (ability_effect_type.IsShot())
			{
				// Other shots depend on CheckShot succeeding from the current position.
				canEntry = this.CheckFar();
			}
			else
			{
				// Melee types fill _targets as a side effect, and SetAttackMotion reads it later.
				canEntry = this.CheckNear();
			}
		}
		else
		{
			List<BattleUtil.Pair<CharaBehavior, float>> list = CharacterManager.Instance.FindShot(this._chara, oposition, this._chara._transform.position, 0f);
			if (list.Count > 0)
			{
				if (list[0].Length < this.Param.GetFloat(4))
				{
					canEntry = true;
				}
				else if (!this._forceAttack && this._chara._type.IsPlayer())
				{
					// A player not forced to attack hands the out-of-reach target to
					// RequestEnemyTarget instead of entering.
					this._chara.RequestEnemyTarget(list[0].Chara, false);
				}
				else if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && this._chara._type.IsEnemy())
				{
					// In PVP an enemy moves to a point GetFloat(4) toward -x from the target,
					// clamped to the ground; with the target at x=5 and GetFloat(4)=3 the goal is
					// x=2.
					Vector3 vector = list[0].Chara._transform.position + new Vector3(-this.Param.GetFloat(4), 0f, 0f);
					vector = GroundManager.ClampInbound(vector, this._chara._type);
					this._chara.RequestMoveTarget(vector, MoveReqType.Target);
				}
			}
		}
		// A forced attack overrides every check above, though the movement requests they made
		// still stand.
		if (this._forceAttack)
		{
			canEntry = true;
		}
		return canEntry;
	}

	private bool CheckNear()
	{
		CharaType oposition = this._chara._type.GetOpposition();
		// Enemies use their own attackRadius; every other side uses the fixed 1.3 reach.
		if (this._chara._type.IsEnemy())
		{
			this._targets = CharacterManager.Instance.FindNear(this._chara, oposition, this._chara._param.attackRadius);
		}
		else
		{
			this._targets = CharacterManager.Instance.FindNear(this._chara, oposition, 1.3f);
		}
		return this._targets.Count != 0;
	}

	private bool CheckFar()
	{
		CharaType oposition = this._chara._type.GetOpposition();
		return CharacterManager.Instance.CheckShot(this._chara, oposition, this._chara._transform.position, false, null);
	}

	/// <summary>
	/// Resets per-task state only; _comboNum, _lastTime, _coolTime and _prevAttackTarget persist
	/// across tasks.
	/// </summary>
	public override void StartTask()
	{
		AbilitySkillType ability_effect_type = this.Param.ability_effect_type;
		this._bAttack = false;
		this._bAttackReq = false;
		this._numCounter = 0;
		this._timeCounter = 0f;
		this._finishFlag = false;
		this._attackEnemies.Clear();
		this._isInitDashAttack = false;
		this._animationTime = 0f;
		this._motionTime = 0f;
		this._start = false;
		this._forceAttack = false;
		this._preComboNum = -1;
		// Still cooling down: show the wait motion, and single-direction shots turn to their
		// side's facing meanwhile.
		if (SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= this._coolTime)
		{
			this._chara.SetMotion(CharaMotionType.Wait, 1f, 0f);
			if (!AbilitySkillTypeExt.IsAllDirShot(ability_effect_type) && ability_effect_type.IsShot())
			{
				this._chara._material.SetDirection(this._chara._type);
			}
		}
		// Bow shots and remote-style shots prime _prevShotPos so a later miss has somewhere to
		// aim.
		if ((ability_effect_type.IsShot() && this._chara._param.weaponType.IsBow()) || ability_effect_type == AbilitySkillType.XmasShot || ability_effect_type == AbilitySkillType.RemoteShot)
		{
			this.SetPrevShotPos();
		}
	}

	/// <summary>
	/// Aims at the first FindShot candidate; with none, aims 4 units ahead, toward -x for a player
	/// and +x otherwise, so a player at x=10 aims at x=6.
	/// </summary>
	protected void SetPrevShotPos()
	{
		CharaType oposition = this._chara._type.GetOpposition();
		List<BattleUtil.Pair<CharaBehavior, float>> list = CharacterManager.Instance.FindShot(this._chara, oposition, this._chara._transform.position, 0f);
		if (list.Count > 0)
		{
			this._prevAttackTarget = list[0].Chara;
			this._prevShotPos = list[0].Chara._transform.position;
		}
		else
		{
			this._prevAttackTarget = null;
			this._prevShotPos = this._chara._transform.position;
			this._prevShotPos.x += ((!this._chara._type.IsPlayer()) ? 4f : -4f);
		}
	}

	/// <summary>
	/// Wraps the base builder: a bow with a set enemy target loses canTarget when CheckShot fails
	/// for that target. A miss shot is redirected to the remembered aim point, and a real shot
	/// updates that point.
	/// </summary>
	protected Bullet.CreateParam CreateBulletParam(bool canTarget = false)
	{
		if (canTarget && this._chara._enemyTarget != null && this._chara._param.weaponType.IsBow())
		{
			CharaType oposition = this._chara._type.GetOpposition();
			if (!CharacterManager.Instance.CheckShot(this._chara, oposition, this._chara._transform.position, false, this._chara._enemyTarget))
			{
				canTarget = false;
			}
		}
		Bullet.CreateParam result = base.CreateBulletParam(canTarget);
		if (result.isMissShot)
		{
			result.targetPos = this._prevShotPos;
		}
		else
		{
			this._prevShotPos = result.targetPos;
		}
		return result;
	}

	public override void FinishTask()
	{
		// Recording the finish time gives StartCombo its window for continuing the chain.
		float battleTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
		this._lastTime = battleTime;
		if (this._start)
		{
			this._skillMotion.Terminate();
		}
		if (this._effect != null)
		{
			UnityEngine.Object.Destroy(this._effect.gameObject);
			this._effect = null;
		}
		this._chara._range.ClearRangeMarker();
	}

	public override bool Execute()
	{
		// The cooldown gate applies only before the hit; AttackHit moves _coolTime into the
		// future, so without this guard the task would stall right after landing.
		if (!this._bAttack)
		{
			float battleTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
			if (battleTime <= this._coolTime)
			{
				return false;
			}
			// Starts the motion only on the first frame past the cooldown.
			if (!this._start)
			{
				this.SetAttackMotion();
				this._start = true;
			}
		}
		this._motionTime += Time.deltaTime;
		this._skillMotion.Update();
		// While a charge is in progress the animation timer is frozen and no Exec method runs.
		if (!this._skillMotion.IsCharge() || this._skillMotion.IsChargeFinished())
		{
			this._animationTime -= Time.deltaTime;
			bool motionEnd = this._animationTime <= 0f;
			this.ExecuteImpl(motionEnd);
			if (this._finishFlag)
			{
				// Even after finishing, the task keeps the character busy until the cooldown set
				// by AttackHit has elapsed.
				float battleTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
				if (battleTime <= this._coolTime)
				{
					return false;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Multi-hit handlers return whether all their hits are done; single-hit ones leave isFinish
	/// true, so they finish as soon as the motion ends. Any type not listed does nothing and
	/// finishes at motion end.
	/// </summary>
	private void ExecuteImpl(bool motionEnd)
	{
		bool isFinish = true;
		switch (this.Param.ability_effect_type)
		{
		case AbilitySkillType.NormalShot:
			this.ExecNormalShot(motionEnd);
			break;
		case AbilitySkillType.Laser:
			isFinish = this.ExecLaser(motionEnd);
			break;
		case AbilitySkillType.RepeatShot:
			isFinish = this.ExecRepeatShot(motionEnd);
			break;
		case AbilitySkillType.ComboAttack:
			isFinish = this.ExecCombo(motionEnd);
			break;
		case AbilitySkillType.Chabudai:
			this.ExecChabudai(motionEnd);
			break;
		case AbilitySkillType.FallRock:
			this.ExecFallRock(motionEnd);
			break;
		case AbilitySkillType.ExplosionShot:
			this.ExecExplosionShot(motionEnd);
			break;
		case AbilitySkillType.KnockOut:
			this.ExecKnockOut(motionEnd);
			break;
		case AbilitySkillType.AllDirShot:
			this.ExecAllDirShot(motionEnd);
			break;
		case AbilitySkillType.PenetrateShot:
			this.ExecPenetrateShot(motionEnd);
			break;
		case AbilitySkillType.SpinAttack:
			this.ExecSpin(motionEnd);
			break;
		case AbilitySkillType.NormalAttack:
			this.ExecNormalAttack(motionEnd);
			break;
		case AbilitySkillType.RepeatAttack:
			isFinish = this.ExecRepeatAttack(motionEnd);
			break;
		case AbilitySkillType.DashAttack:
			isFinish = this.ExecDash(motionEnd);
			break;
		case AbilitySkillType.SwordBeam:
			this.ExecSwordBeam(motionEnd);
			break;
		case AbilitySkillType.CycloneAttack:
			this.ExecCycloneAttack(motionEnd);
			break;
		case AbilitySkillType.ScatterShot:
			isFinish = this.ExecScatterShot(motionEnd);
			break;
		case AbilitySkillType.DoubleSword:
			this.ExecDoubleSword(motionEnd);
			break;
		case AbilitySkillType.XmasShot:
			this.ExecRemoteShot(motionEnd, true);
			break;
		case AbilitySkillType.RemoteShot:
			this.ExecRemoteShot(motionEnd, false);
			break;
		}
		if (motionEnd && isFinish)
		{
			this._finishFlag = true;
		}
	}

	public override void ExecActionEvent()
	{
		this._bAttackReq = true;
	}

	private void SetAttackMotion()
	{
		// Publishes the skill's range to the range helper used for in-range checks and markers.
		this._chara._range._skillRange = this.Param.Range;
		switch (this.Param.ability_effect_type)
		{
		case AbilitySkillType.ComboAttack:
			this.StartCombo();
			break;
		case AbilitySkillType.DoubleSword:
			this.StartDoubleSword();
			break;
		case AbilitySkillType.DashAttack:
		{
			CharaBehavior charaBehavior = null;
			// DashAttack faces a nearby opponent that is already an attack target; failing that,
			// it faces the first near candidate or keeps its current direction, then picks a
			// target by range.
			foreach (BattleUtil.Pair<CharaBehavior, float> pair in this._targets)
			{
				if (this._chara.IsAttackTarget(pair.Chara))
				{
					charaBehavior = pair.Chara;
					break;
				}
			}
			if (charaBehavior != null)
			{
				this._chara._material.InitDirection(charaBehavior._transform.position);
			}
			else
			{
				if (this._targets != null && this._targets.Count > 0 && this._targets[0].Chara != null)
				{
					this._chara._material.InitDirection(this._targets[0].Chara._transform.position);
				}
				else
				{
					this._chara._material.InitDirection(this._chara._material.GetDirection(), true);
				}
				this.SetAttackTarget();
			}
			this.SetMotionAuto(false);
			break;
		}
		default:
			// All-direction shots skip pre-facing; ExecAllDirShot turns the character when it
			// fires.
			if (this.Param.ability_effect_type == AbilitySkillType.AllDirShot)
			{
				this.SetMotionAuto(false);
			}
			else if (this.Param.ability_effect_type == AbilitySkillType.NormalShot || this.Param.ability_effect_type == AbilitySkillType.Laser || this.Param.ability_effect_type == AbilitySkillType.RepeatShot || this.Param.ability_effect_type == AbilitySkillType.Chabudai || this.Param.ability_effect_type == AbilitySkillType.FallRock || this.Param.ability_effect_type == AbilitySkillType.ExplosionShot || this.Param.ability_effect_type == AbilitySkillType.KnockOut || this.Param.ability_effect_type == AbilitySkillType.PenetrateShot || this.Param.ability_effect_type == AbilitySkillType.ScatterShot || this.Param.ability_effect_type == AbilitySkillType.XmasShot || this.Param.ability_effect_type == AbilitySkillType.RemoteShot)
			{
				// Listed shots face their side's attack direction; only Laser asks for a range
				// marker, which SetMotionAuto shows only for enemies.
				this._chara._material.InitDirection(this._chara._type, true);
				this.SetMotionAuto(this.Param.ability_effect_type == AbilitySkillType.Laser);
			}
			else if (this.Param.ability_effect_type == AbilitySkillType.SpinAttack || this.Param.ability_effect_type == AbilitySkillType.RepeatAttack || this.Param.ability_effect_type == AbilitySkillType.NormalAttack || this.Param.ability_effect_type == AbilitySkillType.CycloneAttack || this.Param.ability_effect_type == AbilitySkillType.SwordBeam)
			{
				// Melee types face and lock onto the preferred in-range target, or else face the
				// first near candidate and pick one by range.
				CharaBehavior attackTarget = this.GetAttackTarget();
				if (attackTarget != null)
				{
					this._chara._material.InitDirection(attackTarget._transform.position);
					this._chara.SetAttackTarget(attackTarget);
				}
				else
				{
					if (this._targets != null && this._targets.Count > 0 && this._targets[0].Chara != null)
					{
						this._chara._material.InitDirection(this._targets[0].Chara._transform.position);
					}
					this.SetAttackTarget();
				}
				this.SetMotionAuto(this.Param.ability_effect_type == AbilitySkillType.SpinAttack);
			}
			break;
		}
		// A boss whose attack carries a bad-status flag plays an extra effect.
		if (this._chara.IsBoss() && CharaStatus.CheckBadStatus(this.GetAttackFlag()))
		{
			this._chara._effect.StartEffect("be_inspire_b", true, false);
		}
		this.SetStateParam();
	}

	/// <summary>
	/// Clears the character's targets, then adds the first opponent inside Param.Range, or within
	/// 1.3 when Range is null; at most one target is added.
	/// </summary>
	private void SetAttackTarget()
	{
		this._chara.ClearAttackTarget();
		List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
		foreach (CharaBehavior charaBehavior in charas)
		{
			if (this.Param.Range != null)
			{
				if (this._chara._range.IsRangeIn(this.Param.Range, charaBehavior))
				{
					this._chara.AddAttackTarget(charaBehavior);
					break;
				}
			}
			else if (this._chara._range.IsCircleIn(charaBehavior, 1.3f))
			{
				this._chara.AddAttackTarget(charaBehavior);
				break;
			}
		}
	}

	/// <summary>
	/// Returns the first in-range opponent already marked as an attack target, otherwise the last
	/// in-range opponent scanned, or null. With A and B in range and only B marked, B is returned;
	/// with neither marked, B is returned as the last seen.
	/// </summary>
	private CharaBehavior GetAttackTarget()
	{
		CharaBehavior charaBehavior = null;
		List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
		foreach (CharaBehavior charaBehavior2 in charas)
		{
			if (this.Param.Range != null)
			{
				if (this._chara._range.IsRangeIn(this.Param.Range, charaBehavior2))
				{
					if (this._chara.IsAttackTarget(charaBehavior2))
					{
						return charaBehavior2;
					}
					charaBehavior = charaBehavior2;
				}
			}
			else if (this._chara._range.IsCircleIn(charaBehavior2, 1.3f))
			{
				if (this._chara.IsAttackTarget(charaBehavior2))
				{
					return charaBehavior2;
				}
				charaBehavior = charaBehavior2;
			}
		}
		return charaBehavior;
	}

	/// <summary>
	/// Runs at most once per task: it commits the cooldown and clears the range marker. DashAttack
	/// keeps _attackWaitHit set while it is still moving.
	/// </summary>
	private void AttackHit()
	{
		if (this._bAttack)
		{
			return;
		}
		this._bAttack = true;
		this._coolTime = this._tempTime;
		if (this.Param.ability_effect_type != AbilitySkillType.DashAttack)
		{
			this._chara._attackWaitHit = false;
		}
		this._chara._range.ClearRangeMarker();
	}

	private void SetMotionAuto(bool isDispRange)
	{
		// Range display is allowed only for enemy characters.
		isDispRange = (this._chara._type.IsEnemy() && isDispRange);
		this._skillMotion.Initialize(this._chara, this._motion, this.GetMotionTime(0), this.GetMotionTime(1), isDispRange);
		// Uses motion times 0 and 1 and registers StartAttackMotion as the callback handed to the
		// motion.
		this._skillMotion.Start(new Action(this.StartAttackMotion));
	}

	private void StartAttackMotion()
	{
		// Cooldown end = now + motion length + cool time; at time 20 with a 0.8 s motion and 1.5 s
		// cool time, it is 22.3. A ComboAttack plays its voice only on the final step, in
		// StartCombo.
		this._animationTime = this._skillMotion.StartAttackMotion();
		this._tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + this._animationTime + this.GetCoolTime();
		this._chara._attackWaitHit = true;
		if (this.Param.ability_effect_type != AbilitySkillType.ComboAttack)
		{
			this._chara.PlayAttackVoice();
		}
	}

	/// <summary>
	/// Intermediate ComboAttack steps leave out the cool time so the next step can follow as soon
	/// as the motion ends; the final step adds it.
	/// </summary>
	private void SetMotionCombo(int motionNo, int motionTimeNo)
	{
		this._skillMotion.Initialize(this._chara, this._motion, this.GetMotionTime(motionNo), 0f, false);
		this._animationTime = this._skillMotion.StartMotion(motionNo, this.GetMotionTime(motionTimeNo), 0f);
		if (this.Param.ability_effect_type == AbilitySkillType.ComboAttack && this._comboNum < this.Param.GetInt(1))
		{
			this._tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + this._animationTime;
		}
		else
		{
			this._tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + this._animationTime + this.GetCoolTime();
		}
		this._chara._attackWaitHit = true;
	}

	private void SetMotionDoubleSword(int motionNo, float motionTime, float coolTime)
	{
		// The caller passes times already scaled by the slow rate.
		this._skillMotion.Initialize(this._chara, this._motion, motionTime, 0f, false);
		this._animationTime = this._skillMotion.StartMotion(motionNo, motionTime, 0f);
		this._tempTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + this._animationTime + coolTime;
		this._chara._attackWaitHit = true;
	}

	public override void RequestMove(bool isEnemyTarget, bool isAuto)
	{
		// Once the laser is firing, move requests are ignored.
		if (this.Param.ability_effect_type == AbilitySkillType.Laser && this._bAttack)
		{
			return;
		}
		// A DoubleSword move not aimed at an enemy breaks the chain: the step is saved and set to
		// -1, which StartDoubleSword treats as a restart at step 0.
		if (this.Param.ability_effect_type == AbilitySkillType.DoubleSword && !isEnemyTarget)
		{
			this._preComboNum = this._comboNum;
			this._comboNum = -1;
		}
		// Past the cancel time the character is released from its attack state.
		if (this.GetCancelTime() <= this._motionTime)
		{
			this._chara._duringAttack = false;
		}
	}

	/// <summary>
	/// Hits at most one target, but AttackHit runs even on a whiff, so the cooldown still applies.
	/// </summary>
	private void ExecNormalAttack(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			int attack = this.GetAttack(0f);
			float pushPower = this.GetPushPower();
			int attackFlag = this.GetAttackFlag();
			int attackDown = this.GetAttackDown();
			CharaBehavior attackTarget = this.GetAttackTarget();
			if (attackTarget != null)
			{
				this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
			}
			this.AttackHit();
		}
	}

	/// <summary>
	/// Fires Param.GetInt(1) hits spaced GetFloat(1) times the slow rate apart; the first hit lands
	/// on the first eligible frame because _timeCounter starts at 0. With 3 hits, 0.2 s and a slow
	/// rate of 1.5, hits come at 0, 0.3 and 0.6 s. Only the last hit pushes and knocks down.
	/// </summary>
	private bool ExecRepeatAttack(bool motionEnd)
	{
		if (this._numCounter == this.Param.GetInt(1))
		{
			return true;
		}
		if (motionEnd || this._bAttackReq)
		{
			this._timeCounter -= Time.deltaTime;
			if (this._timeCounter <= 0f)
			{
				float attackSlowRate = this._chara._status.GetAttackSlowRate();
				this._timeCounter = (float)this.Param.GetFloat(1) * attackSlowRate;
				this._numCounter++;
				int attack = this.GetAttack(0f);
				float pushPower = 0f;
				int attackFlag = this.GetAttackFlag();
				int attackDown = 0;
				if (this._numCounter == this.Param.GetInt(1))
				{
					pushPower = this.GetPushPower();
					attackDown = this.GetAttackDown();
				}
				else
				{
					attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.NoKnockback);
				}
				// GetInt(2) of 0 strikes the preferred target; any other value strikes a random
				// opponent in Range on each hit.
				if (this.Param.GetInt(2) == 0)
				{
					CharaBehavior attackTarget = this.GetAttackTarget();
					if (attackTarget != null)
					{
						this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
					}
				}
				else
				{
					List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
					CharaBehavior[] array = charas.Where((CharaBehavior chara) => this._chara._range.IsRangeIn(this.Param.Range, chara)).ToArray<CharaBehavior>();
					if (array.Length > 0)
					{
						CharaBehavior charaBehavior = array[UnityEngine.Random.Range(0, array.Length)];
						if (charaBehavior != null)
						{
							this._chara.Attack(DamageType.Skill, charaBehavior, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
						}
					}
				}
			}
			this.AttackHit();
		}
		return false;
	}

	/// <summary>
	/// Advances the chain step, but restarts at 1 when the step is out of range, the gap since the
	/// last task exceeds GetFloat(1), the target changed, or no target exists. With GetInt(1)=4,
	/// steps 1 to 4 play motions 0, 1, 0 and 2, and a fifth call wraps to step 1.
	/// </summary>
	private void StartCombo()
	{
		float battleTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
		this._comboNum++;
		if (this._comboNum < 0 || this._comboNum > this.Param.GetInt(1))
		{
			this._comboNum = 1;
		}
		else if (battleTime > this._lastTime + this.Param.GetFloat(1))
		{
			this._comboNum = 1;
		}
		CharaBehavior attackTarget = this.GetAttackTarget();
		if (attackTarget != null)
		{
			if (this._prevAttackTarget != attackTarget)
			{
				this._comboNum = 1;
			}
		}
		else
		{
			this._comboNum = 1;
		}
		if (attackTarget != null)
		{
			this._chara._material.SetDirection(attackTarget._transform.position);
			this._chara.SetAttackTarget(attackTarget);
		}
		this._prevAttackTarget = attackTarget;
		// The final step uses motion 2, gains super armor and plays the voice.
		if (this._comboNum == this.Param.GetInt(1))
		{
			this.SetMotionCombo(2, 1);
			this._chara.AddGuardFlag(GuardFlag.SuperArmor);
			this._chara.PlayAttackVoice();
		}
		else if (this._comboNum % 2 == 0)
		{
			this.SetMotionCombo(1, 0);
		}
		else
		{
			this.SetMotionCombo(0, 0);
		}
	}

	/// <summary>
	/// Attack rate grows as GetFloat(2) times (step - 1), plus GetFloat(3) on the final step; with
	/// GetFloat(2)=0.1, step 3 gives 0.2. The hit needs the character's current target to be in
	/// Range.
	/// </summary>
	private bool ExecCombo(bool motionEnd)
	{
		if (this._bAttack)
		{
			return true;
		}
		if (motionEnd || this._bAttackReq)
		{
			int maxCombo = this.Param.GetInt(1);
			bool isHit = false;
			float attackRate = (float)(this.Param.GetFloat(2) * (float)(this._comboNum - 1));
			float pushPower = 0f;
			int attackFlag = this.GetAttackFlag();
			int attackDown = 0;
			if (this._comboNum == maxCombo)
			{
				attackRate += this.Param.GetFloat(3);
				pushPower = this.GetPushPower();
				attackDown = this.GetAttackDown();
			}
			else
			{
				attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.NoKnockback);
			}
			int attack = this.GetAttack(attackRate);
			CharaBehavior attackTarget = this._chara.GetAttackTarget();
			if (attackTarget != null && this._chara._range.IsRangeIn(this.Param.Range, attackTarget))
			{
				this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
				isHit = true;
			}
			// A missed intermediate step sets the step to 0, so the next StartCombo starts again
			// at 1.
			if (!isHit && this._comboNum != maxCombo)
			{
				this._comboNum = 0;
			}
			this.AttackHit();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Refreshes the attack target every frame, then hits every opponent in Range with fixed
	/// knockback.
	/// </summary>
	private void ExecSpin(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		this.SetAttackTarget();
		if (motionEnd || this._bAttackReq)
		{
			int attack = this.GetAttack(0f);
			float pushPower = this.GetPushPower();
			int attackFlag = this.GetAttackFlag();
			attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.KnockbackFix);
			int attackDown = this.GetAttackDown();
			List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
			foreach (CharaBehavior charaBehavior in charas)
			{
				if (this._chara._range.IsRangeIn(this.Param.Range, charaBehavior))
				{
					this._chara.Attack(DamageType.Skill, charaBehavior, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
				}
			}
			this.AttackHit();
		}
	}

	private void ExecChabudai(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			CharaBehavior attackTarget = this.GetAttackTarget();
			if (attackTarget != null)
			{
				int attack = this.GetAttack(0f);
				float pushPower = this.GetPushPower();
				int attackFlag = this.GetAttackFlag();
				int attackDown = this.GetAttackDown();
				this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
				// A living human target without GuardChabudai is switched to a blow-away state
				// lasting GetFloat(1).
				if (attackTarget._param.jobType.IsHuman() && !Constants.GetGuardFlag(attackTarget.GetGuardFlag(), GuardFlag.GuardChabudai) && attackTarget.IsAlive())
				{
					exBlowAway exBlowAway = attackTarget.SetExBehaviorState(BehaviorState.exBlowAway) as exBlowAway;
					if (exBlowAway != null)
					{
						exBlowAway.Initialize(this.Param.GetFloat(1));
					}
					attackTarget._nearAttacked = true;
				}
			}
			this.AttackHit();
		}
	}

	/// <summary>
	/// Timeline: wait GetFloat(2) times the slow rate, then dash for distance over speed times the
	/// slow rate. With distance 4, speed 8, GetFloat(2)=0.2 and a rate of 1, the dash runs from 0.2
	/// to 0.7 s.
	/// </summary>
	private bool ExecDash(bool motionEnd)
	{
		this.SetAttackTarget();
		// The previous counter value marks the first active frame, which still uses the default
		// reach instead of Range.radius.
		float timeCounter = this._timeCounter;
		this._timeCounter += Time.deltaTime;
		float distance = this.Param.GetFloat(1);
		float speed = this.Param.GetFloat(3);
		float dashTime = distance;
		if (speed != 0f)
		{
			dashTime /= speed;
		}
		float attackSlowRate = this._chara._status.GetAttackSlowRate();
		float startTime = this.Param.GetFloat(2) * attackSlowRate;
		float endTime = startTime + dashTime * attackSlowRate;
		if (this._timeCounter < startTime)
		{
			return false;
		}
		if (this._timeCounter >= startTime)
		{
			float radius = (!this._chara._type.IsEnemy()) ? 1.3f : this._chara._param.attackRadius;
			if (this.Param.Range != null && timeCounter > startTime)
			{
				radius = this.Param.Range.radius;
			}
			List<BattleUtil.Pair<CharaBehavior, float>> list = CharacterManager.Instance.FindNear(this._chara, this._chara._type.GetOpposition(), radius);
			if (list.Count > 0)
			{
				int attack = this.GetAttack(0f);
				float pushPower = this.GetPushPower();
				int attackFlag = this.GetAttackFlag();
				int attackDown = this.GetAttackDown();
				foreach (BattleUtil.Pair<CharaBehavior, float> pair in list)
				{
					// Each opponent is hit at most once per dash pass, tracked by its index.
					if (this._attackEnemies.IndexOf(pair.Chara._index) < 0)
					{
						this._chara.Attack(DamageType.Skill, pair.Chara, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
						this._attackEnemies.Add(pair.Chara._index);
					}
				}
			}
		}
		if (this._timeCounter >= endTime)
		{
			// The post-decrement compares the old count, so once initialized GetInt(1)=2 gives
			// three dash passes before returning true.
			if (this._numCounter-- <= 0)
			{
				return true;
			}
			this._timeCounter = 0f;
			this._attackEnemies.Clear();
			this._dashDistance = distance;
			// Re-faces the current direction and restarts the motion for the next pass.
			this._chara._material.InitDirection((!this._chara._material.IsPlayerDirection()) ? CharaType.Enemy : CharaType.Player, true);
			this.SetMotionAuto(false);
			return false;
		}
		else
		{
			if (!this._isInitDashAttack)
			{
				this._dashDistance = distance;
				this._isInitDashAttack = true;
				this._numCounter = this.Param.GetInt(1);
			}
			if (this._timeCounter >= startTime)
			{
				// Each frame moves _dashDistance × 2·dt / moveTime, a share of the remaining
				// distance, so the dash slows down: 4 units left, dt 0.05 and moveTime 0.5 move
				// 0.8 and leave 3.2.
				Transform transform = this._chara._transform;
				float moveTime = endTime - startTime;
				float moveRate = 2f * Time.deltaTime;
				if (moveTime != 0f)
				{
					moveRate /= moveTime;
				}
				float moveDistance = this._dashDistance * moveRate;
				this._dashDistance -= moveDistance;
				Vector3 offset = new Vector3((!this._chara._material.IsPlayerDirection()) ? 1f : -1f, 0f, 0f) * moveDistance;
				Vector3 position = transform.position + offset;
				this._chara._move.MoveTo(position, true);
			}
			// Called on every dash frame; only the first call takes effect.
			this.AttackHit();
			return false;
		}
	}

	private void ExecNormalShot(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Bullet.CreateParam param = this.CreateBulletParam(false);
			Bullet.CreateBullet(param);
			this.AttackHit();
		}
	}

	/// <summary>
	/// Same pacing as ExecRepeatAttack; for bows only the last bullet carries push and down, and
	/// earlier ones get NoKnockback.
	/// </summary>
	private bool ExecRepeatShot(bool motionEnd)
	{
		if (this._numCounter == this.Param.GetInt(1))
		{
			return true;
		}
		if (motionEnd || this._bAttackReq)
		{
			this._timeCounter -= Time.deltaTime;
			if (this._numCounter < this.Param.GetInt(1) && this._timeCounter <= 0f)
			{
				float attackSlowRate = this._chara._status.GetAttackSlowRate();
				this._timeCounter = (float)this.Param.GetFloat(1) * attackSlowRate;
				this._numCounter++;
				Bullet.CreateParam param = this.CreateBulletParam(false);
				if (param.weaponType.IsBow())
				{
					if (this._numCounter == this.Param.GetInt(1))
					{
						param.pushPower = base.GetPushPower();
						param.attackDown = base.GetAttackDown();
					}
					else
					{
						param.attackflag = Constants.AddAttackFlag(param.attackflag, AttackFlag.NoKnockback);
						param.pushPower = 0f;
						param.attackDown = 0;
					}
				}
				Bullet.CreateBullet(param);
			}
			this.AttackHit();
		}
		return false;
	}

	/// <summary>
	/// Aims at the first opponent from GetSortCharas at shotSpeed × (1 + GetFloat(1)), so 10 and
	/// 0.5 give 15; the character then turns toward the aim with a ±45° yaw.
	/// </summary>
	private void ExecAllDirShot(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Bullet.CreateParam param = this.CreateBulletParam(false);
			CharaType oposition = this._chara._type.GetOpposition();
			List<BattleUtil.Pair<CharaBehavior, float>> sortCharas = CharacterManager.Instance.GetSortCharas(this._chara, oposition);
			if (sortCharas.Count > 0)
			{
				param.targetPos = sortCharas[0].Chara._transform.position;
				Vector3 vector = param.targetPos - this._chara._transform.position;
				param.velocity = vector.normalized * this._chara._param.shotSpeed * (1f + this.Param.GetFloat(1));
			}
			float angleY = (!this._chara._type.IsPlayer()) ? -45f : 45f;
			this._chara._material.SetFreeDirection(param.targetPos, angleY);
			this._chara._material.SetDirectionSpeed(2f);
			Bullet.CreateBullet(param);
			this.AttackHit();
		}
	}

	/// <summary>
	/// The first firing spawns the beam with a stop X of ±10 and sets _bAttack; later frames tick
	/// GetInt(1) hits spaced GetFloat(1) × slow rate / hits apart. With 1 s and 5 hits that is 0.2
	/// s. The method returns true once every hit is done.
	/// </summary>
	private bool ExecLaser(bool motionEnd)
	{
		int hitNum = this.Param.GetInt(1);
		if (hitNum == this._numCounter)
		{
			return true;
		}
		if (this._bAttack)
		{
			this._timeCounter -= Time.deltaTime;
			if (this._timeCounter < 0f)
			{
				this._numCounter++;
				int attack = this.GetAttack(0f);
				float pushPower = this.GetPushPower();
				int attackFlag = this.GetAttackFlag();
				int attackDown = this.GetAttackDown();
				attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.IsBullet);
				attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.KnockbackFix);
				attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.RejectBreak);
				attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.Laser);
				List<BattleUtil.Pair<CharaBehavior, float>> list = new List<BattleUtil.Pair<CharaBehavior, float>>();
				List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
				foreach (CharaBehavior charaBehavior in charas)
				{
					if (this._chara._range.IsRangeIn(this.Param.Range, charaBehavior))
					{
						float distance = Mathf.Abs(charaBehavior._transform.position.x - this._chara._transform.position.x);
						list.Add(new BattleUtil.Pair<CharaBehavior, float>(charaBehavior, distance - charaBehavior._param.bodyRadius));
					}
				}
				// Targets are ordered by BattleUtil.Compare on their x gap minus body radius. A
				// ShieldAction holder hit without GuardBreak stops the beam at its x minus 6 and
				// shields everyone after it in the order.
				list.Sort(BattleUtil.Compare);
				foreach (BattleUtil.Pair<CharaBehavior, float> pair in list)
				{
					this._chara.Attack(DamageType.Skill, pair.Chara, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
					if (!Constants.GetAttackFlag(attackFlag, AttackFlag.GuardBreak) && pair.Chara._ability.HasAbility(AbilitySkillType.ShieldAction))
					{
						if (this._effect != null)
						{
							Laser component = this._effect.GetComponent<Laser>();
							if (component != null)
							{
								float limitX = pair.Chara._transform.position.x - 6f;
								component.SetStopX(limitX, this._chara._type);
							}
						}
						break;
					}
				}
				float attackSlowRate = this._chara._status.GetAttackSlowRate();
				float totalTime = this.Param.GetFloat(1) * attackSlowRate;
				float interval = totalTime / (float)hitNum;
				this._timeCounter = interval;
			}
		}
		else if (motionEnd || this._bAttackReq)
		{
			if (this._effect == null)
			{
				this._effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(this.GetLogicEffect(0), null, this._chara._type.IsPlayer(), true, true);
				this._effect.position = this._chara._transform.position + GroundManager.GetOffsetEffect();
				Laser component2 = this._effect.GetComponent<Laser>();
				if (component2 != null)
				{
					component2.SetStopX((!this._chara._type.IsPlayer()) ? 10f : -10f, this._chara._type);
				}
			}
			SE.PlaySE("SE_MUSOU_LEASER_LARGE", null);
			this.AttackHit();
		}
		return false;
	}

	/// <summary>
	/// The bullet may lock onto the target; the explosion does floor(atk × GetFloat(1)), so 120 and
	/// 1.5 give 180, with radius GetFloat(2) and down GetInt(1).
	/// </summary>
	private void ExecExplosionShot(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Bullet.CreateParam param = this.CreateBulletParam(true);
			param.type = Bullet.BulletType.Explosion;
			param.attackflag = Constants.AddAttackFlag(param.attackflag, AttackFlag.KnockbackBullet);
			if (param.weaponType.IsBow())
			{
				param.isGroundAttack = true;
			}
			GameObject obj = Bullet.CreateBullet(param);
			ExplosionBullet component = obj.GetComponent<ExplosionBullet>();
			ExplosionBullet.ExplosionParam explosionParam = default(ExplosionBullet.ExplosionParam);
			explosionParam._attack = Mathf.FloorToInt((float)this._chara._param.atk * this.Param.GetFloat(1));
			explosionParam._radius = this.Param.GetFloat(2);
			explosionParam._attackDown = this.Param.GetInt(1);
			component.SetExplosion(explosionParam);
			this.AttackHit();
		}
	}

	/// <summary>
	/// Non-falling bullet that hits up to GetInt(1) times at rate GetFloat(1), with speed
	/// GetFloat(2).
	/// </summary>
	private void ExecPenetrateShot(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Bullet.CreateParam param = this.CreateBulletParam(false);
			param.isMultiHit = true;
			param.multiHitNum = this.Param.GetInt(1);
			param.multiHitRate = this.Param.GetFloat(1);
			param.isFall = false;
			param.SetVelocity(this._chara._type, this.Param.GetFloat(2));
			Bullet.CreateBullet(param);
			this.AttackHit();
		}
	}

	/// <summary>
	/// Fires GetInt(1) bullets one per interval, fanned over GetFloat(3) degrees around the attack
	/// axis: angle = spread/2 - n × step. Five shots over 60° give 30, 15, 0, -15 and -30; a single
	/// shot flies straight.
	/// </summary>
	private bool ExecScatterShot(bool motionEnd)
	{
		int shotNum = this.Param.GetInt(1);
		if (this._numCounter == shotNum)
		{
			return true;
		}
		if (motionEnd || this._bAttackReq)
		{
			this._timeCounter -= Time.deltaTime;
			if (this._numCounter < this.Param.GetInt(1) && this._timeCounter <= 0f)
			{
				Bullet.CreateParam param = this.CreateBulletParam(false);
				float angle = 0f;
				if (shotNum > 1)
				{
					float spreadAngle = this.Param.GetFloat(3);
					float angleStep = spreadAngle / (float)(shotNum - 1);
					angle = spreadAngle * 0.5f - (float)this._numCounter * angleStep;
				}
				Quaternion rotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
				float sign = (!this._chara._type.IsPlayer()) ? 1f : -1f;
				param.velocity = rotation * new Vector3(this.Param.GetFloat(2) * sign, 0f, 0f);
				param.limitDistance = this.Param.GetFloat(4);
				param.radius = this.Param.GetFloat(5);
				param.isFall = false;
				Bullet.CreateBullet(param);
				float attackSlowRate = this._chara._status.GetAttackSlowRate();
				this._timeCounter = (float)this.Param.GetFloat(1) * attackSlowRate;
				this._numCounter++;
			}
			this.AttackHit();
		}
		return false;
	}

	private void ExecFallRock(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		Vector3 startPos = Vector3.zero;
		Quaternion identity = Quaternion.identity;
		// An action event spawns the carried rock and consumes the request, so the rock is
		// released only at motion end or on a later event.
		if (this._effect == null && this._bAttackReq)
		{
			this._effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(this._motion.bullet_effect, null, this._chara._type.IsPlayer(), false, true);
			this._bAttackReq = false;
		}
		if (this._effect != null)
		{
			// startPos is read before the effect is moved to the weapon, so the rock drops from
			// the previous frame's spot; with no effect it stays at the origin.
			startPos = this._effect.position;
			identity = this._effect.rotation;
			if (this._chara._weaponTransform1 != null)
			{
				this._effect.position = this._chara._weaponTransform1.position;
			}
		}
		if (motionEnd || this._bAttackReq)
		{
			if (this._effect != null)
			{
				UnityEngine.Object.Destroy(this._effect.gameObject);
				this._effect = null;
			}
			Bullet.CreateParam param = this.CreateBulletParam(false);
			CharaType oposition = this._chara._type.GetOpposition();
			List<BattleUtil.Pair<CharaBehavior, float>> sortCharas = CharacterManager.Instance.GetSortCharas(this._chara, oposition);
			CharaBehavior charaBehavior = null;
			// Enemy casters prefer an opponent with RockBreakAction; otherwise GetInt(1) of 0
			// picks the last sorted opponent and any other value picks the first.
			if (this._chara._type.IsEnemy())
			{
				charaBehavior = sortCharas.Find((BattleUtil.Pair<CharaBehavior, float> pair) => pair.Chara._ability.ActionAbility == AbilitySkillType.RockBreakAction).Chara;
			}
			if (charaBehavior == null && sortCharas.Count > 0)
			{
				if (this.Param.GetInt(1) == 0)
				{
					charaBehavior = sortCharas[sortCharas.Count - 1].Chara;
				}
				else
				{
					charaBehavior = sortCharas[0].Chara;
				}
			}
			if (charaBehavior != null)
			{
				param.targetPos = charaBehavior._transform.position;
				Vector3 vector = param.targetPos - startPos;
				vector.y = 0f;
				// Horizontal velocity at shotSpeed × (1 + GetFloat(2)) toward the target,
				// flattened by zeroing y.
				param.velocity = vector.normalized * this._chara._param.shotSpeed * (1f + this.Param.GetFloat(2));
			}
			param.type = Bullet.BulletType.Rock;
			float radius = this.Param.GetFloat(1);
			param.radius = radius;
			param.isGroundAttack = true;
			param.isFall = true;
			param.offsetY = startPos.y;
			GameObject gameObject = Bullet.CreateBullet(param);
			RockBullet component = gameObject.GetComponent<RockBullet>();
			ExplosionBullet.ExplosionParam explosionParam = default(ExplosionBullet.ExplosionParam);
			explosionParam._attack = param.attack;
			explosionParam._radius = radius;
			explosionParam._attackDown = 0;
			component.SetExplosion(explosionParam);
			RockBullet.RockParam rockParam = default(RockBullet.RockParam);
			rockParam._brokenEffect = this._motion.logic_effect[0];
			rockParam._interceptEffect = this._motion.logic_effect[1];
			component.SetRock(rockParam);
			component.InitRock(startPos, identity);
			this.AttackHit();
			this._chara._range.DispRangeMarkerCircle(param.targetPos, Vector3.zero, param.radius);
		}
	}

	/// <summary>
	/// Strikes the preferred target directly, then launches a beam with unlimited hits that ignores
	/// that target, so it is not hit twice.
	/// </summary>
	private void ExecSwordBeam(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Bullet.CreateParam param = this.CreateBulletParam(false);
			param.type = Bullet.BulletType.SwordBeam;
			param.isMultiHit = true;
			param.multiHitNum = -1;
			param.multiHitRate = 1f;
			param.radius = this.Param.GetFloat(2);
			param.attackflag = Constants.AddAttackFlag(param.attackflag, AttackFlag.RejectBreak);
			int attack = this.GetAttack(0f);
			float pushPower = this.GetPushPower();
			int attackFlag = this.GetAttackFlag();
			int attackDown = this.GetAttackDown();
			CharaBehavior attackTarget = this.GetAttackTarget();
			if (attackTarget != null)
			{
				this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
			}
			float direction = (!this._chara._material.IsPlayerDirection()) ? 1f : -1f;
			param.velocity = new Vector3(this.Param.GetFloat(3) * direction, 0f, 0f);
			GameObject gameObject = Bullet.CreateBullet(param);
			SwordBeamBullet component = gameObject.GetComponent<SwordBeamBullet>();
			SwordBeamBullet.SwordBeamParam swordBeamParam = default(SwordBeamBullet.SwordBeamParam);
			swordBeamParam._attack = param.attack;
			swordBeamParam._distance = this.Param.GetFloat(1);
			component.SetSwordBeam(swordBeamParam);
			component.IgnoreHit(attackTarget);
			this.AttackHit();
		}
	}

	/// <summary>
	/// Spawns the cyclone at the caster. Non-humans and GuardCyclone holders only hop and show
	/// Invalid; others enter the rise-and-fall state, which receives the damage values.
	/// </summary>
	private void ExecCycloneAttack(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			Transform transform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(this.GetLogicEffect(0), null, true, true, true);
			transform.position = this._chara._transform.position + GroundManager.GetOffsetEffect();
			int attack = this.GetAttack(0f);
			float pushPower = this.GetPushPower();
			int attackFlag = this.GetAttackFlag();
			int attackDown = this.GetAttackDown();
			List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(this._chara._type.GetOpposition());
			foreach (CharaBehavior charaBehavior in charas)
			{
				if (this._chara._range.IsRangeIn(this.Param.Range, charaBehavior))
				{
					if (!charaBehavior._param.jobType.IsHuman() || Constants.GetGuardFlag(charaBehavior.GetGuardFlag(), GuardFlag.GuardCyclone))
					{
						charaBehavior._move.SetJump(0.5f, 0.3f);
						charaBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.Invalid, CharaStatus.StatusType.None);
					}
					else
					{
						exRiseFall exRiseFall = charaBehavior.SetExBehaviorState(BehaviorState.exRiseFall) as exRiseFall;
						if (exRiseFall != null)
						{
							exRiseFall.Initialize(this._chara, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
						}
					}
				}
			}
			this.AttackHit();
			SE.PlaySE("SE_MUSOU_TATSUMAKI", null);
		}
	}

	private void ExecKnockOut(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			// An enemy caster first marks every GuardKnockOut holder as a target, so
			// GetAttackTarget prefers them when they are in range.
			if (this._chara._type.IsEnemy())
			{
				CharaType oposition = this._chara._type.GetOpposition();
				List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(oposition);
				foreach (CharaBehavior charaBehavior in charas)
				{
					if (Constants.GetGuardFlag(charaBehavior.GetGuardFlag(), GuardFlag.GuardKnockOut))
					{
						this._chara.AddAttackTarget(charaBehavior);
					}
				}
			}
			CharaBehavior attackTarget = this.GetAttackTarget();
			if (attackTarget != null)
			{
				int attack = this.GetAttack(0f);
				float pushPower = this.GetPushPower();
				int attackFlag = this.GetAttackFlag();
				int attackDown = this.GetAttackDown();
				// The direct hit carries no push or down; those go to the knockout state with
				// floor(atk × GetFloat(2)) damage.
				this._chara.Attack(DamageType.Skill, attackTarget, attack, 0f, 0, attackFlag, this.GetFixAttack());
				if (attackTarget._param.jobType.IsHuman() && !Constants.GetGuardFlag(attackTarget.GetGuardFlag(), GuardFlag.GuardKnockOut))
				{
					exKnockOut exKnockOut = attackTarget.SetExBehaviorState(BehaviorState.exKnockOut) as exKnockOut;
					if (exKnockOut != null)
					{
						int knockOutAttack = Mathf.FloorToInt((float)this._chara._param.atk * this.Param.GetFloat(2));
						exKnockOut.Initialize(this._chara, this.Param.GetFloat(1), knockOutAttack, attackDown, pushPower, this.Param.GetFloat(3), this.Param.GetFloat(4));
					}
				}
			}
			this.AttackHit();
		}
	}

	/// <summary>
	/// Wraps the step to 0 when it is negative or at least GetInt(1). The last step uses motion 2
	/// with GetFloat(4)/(6), odd steps motion 1 with GetFloat(3)/(5), and even steps motion 0 with
	/// the base times, all scaled. With GetInt(1)=4, steps 0 to 3 play 0, 1, 0 and 2.
	/// </summary>
	private void StartDoubleSword()
	{
		if (this._comboNum < 0 || this._comboNum >= this.Param.GetInt(1))
		{
			this._comboNum = 0;
		}
		CharaBehavior attackTarget = this.GetAttackTarget();
		if (attackTarget != null)
		{
			this._chara._material.SetDirection(attackTarget._transform.position);
			this._chara.SetAttackTarget(attackTarget);
		}
		float attackSlowRate = this._chara._status.GetAttackSlowRate();
		if (this._comboNum == this.Param.GetInt(1) - 1)
		{
			float finishMotionTime = this.Param.GetFloat(4) * attackSlowRate;
			float finishCoolTime = this.Param.GetFloat(6) * attackSlowRate;
			this.SetMotionDoubleSword(2, finishMotionTime, finishCoolTime);
			this._chara.PlayAttackVoice();
		}
		else if (this._comboNum % 2 == 1)
		{
			float motionTime = this.Param.GetFloat(3) * attackSlowRate;
			float coolTime = this.Param.GetFloat(5) * attackSlowRate;
			this.SetMotionDoubleSword(1, motionTime, coolTime);
		}
		else
		{
			float motionTime = (float)this.Param.motion_time[0] * attackSlowRate;
			float coolTime = this.Param.cool_time * attackSlowRate;
			this.SetMotionDoubleSword(0, motionTime, coolTime);
		}
	}

	private void ExecDoubleSword(bool motionEnd)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			// A step cleared to -1 by RequestMove falls back to the saved one for damage.
			int comboNum = this._comboNum;
			if (comboNum == -1)
			{
				comboNum = this._preComboNum;
			}
			float pushPower = 0f;
			int attackFlag = this.GetAttackFlag();
			int attackDown = 0;
			int attack = 0;
			if (comboNum == this.Param.GetInt(1) - 1)
			{
				attack = Mathf.FloorToInt((float)this._chara._param.atk * this.Param.GetFloat(2));
				attackDown = this._chara.GetAttackDown() + this.Param.GetInt(3);
				pushPower = this.GetPushPower();
			}
			else if (comboNum % 2 == 1)
			{
				attack = Mathf.FloorToInt((float)this._chara._param.atk * this.Param.GetFloat(1));
				attackDown = this._chara.GetAttackDown() + this.Param.GetInt(2);
				pushPower = this.Param.GetFloat(7);
			}
			else
			{
				attack = Mathf.FloorToInt((float)this._chara._param.atk * this.Param.GetFloat(0));
				attackDown = this._chara.GetAttackDown() + this.Param.attack_down;
			}
			CharaBehavior attackTarget = this._chara.GetAttackTarget();
			if (attackTarget != null && this._chara._range.IsRangeIn(this.Param.Range, attackTarget))
			{
				this._chara.Attack(DamageType.Skill, attackTarget, attack, pushPower, attackDown, attackFlag, this.GetFixAttack());
			}
			this.AttackHit();
			// Advances the chain after firing; a cleared -1 becomes 0.
			this._comboNum++;
		}
	}

	private void ExecRemoteShot(bool motionEnd, bool isXmas)
	{
		if (this._bAttack)
		{
			return;
		}
		if (motionEnd || this._bAttackReq)
		{
			if (isXmas)
			{
				SE.PlaySE("SE_BATTLE_XMAS_SHOT", null);
			}
			// The strike runs as a coroutine on the character, so it can land after this task
			// ends.
			this._chara.StartCoroutine(this.RemoteShotStrike(isXmas));
			this.AttackHit();
		}
	}

	private IEnumerator RemoteShotStrike(bool isXmas)
	{
		float waitTime = this.Param.GetFloat(1);
		// Waits GetFloat(1) minus 1 seconds, so 2.5 waits 1.5 s.
		yield return new WaitForSeconds(waitTime - 1f);
		CharaType findType = this._chara._type.GetOpposition();
		// Aim order: a shootable enemy target when the range type targets enemies, else the
		// previous target's current position, else the stored aim point.
		if (this.Param.Range != null && this.Param.Range.type.IsEnemyTarget() && this._chara._enemyTarget != null && SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot(this._chara, findType, this._chara._transform.position, false, this._chara._enemyTarget))
		{
			this._prevShotPos = this._chara._enemyTarget._transform.position;
		}
		else if (this._prevAttackTarget != null)
		{
			this._prevShotPos = this._prevAttackTarget._transform.position;
		}
		this._prevShotPos.y = 0f;
		// Adjust-type ranges pin the landing z to 3.
		if (this.Param.Range != null && this.Param.Range.type.IsAdjust())
		{
			this._prevShotPos.z = 3f;
		}
		RemoteBullet.CreateParam param = default(RemoteBullet.CreateParam);
		param.parent = this._chara;
		param.attack = this.GetAttack(0f);
		param.fixAttack = this.GetFixAttack();
		param.pushPower = this.GetPushPower();
		param.attackflag = this.GetAttackFlag();
		param.attackDown = this.GetAttackDown();
		param.effectName = this.GetLogicEffect(0);
		param.targetPos = this._prevShotPos;
		param.range = this.Param.Range;
		if (isXmas)
		{
			SE.PlaySE("SE_BATTLE_XMAS_HIT", null);
		}
		RemoteBullet.CreateBullet(param, isXmas);
		yield break;
	}

	/// <summary>
	/// Drives the motion timing and charge state; Execute updates it every frame.
	/// </summary>
	private SkillMotion _skillMotion = new SkillMotion();

	/// <summary>
	/// Indices of opponents hit in the current dash pass; cleared by StartTask and at each repeat.
	/// </summary>
	private List<int> _attackEnemies = new List<int>();
}
