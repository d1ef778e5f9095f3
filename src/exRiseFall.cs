/*
 * Launches a struck character upward and lets it fall. The rise lasts one Rise motion length, with
 * a jump set to twice that length. When the rise ends, Execute switches to the Fall motion and
 * cancels the jump. Damage from the attacker is applied once, on the first action event, using the
 * values from Initialize.
 */
using UnityEngine;

public class exRiseFall : bhBase
{
	private bool _isFall;

	private bool _isAttack;

	private CharaBehavior _attacker;

	private int _damage;

	private int _fixDamage;

	private int _attackFlag;

	private float _pushPower;

	private int _attackDown;

	private float _fallTime;

	public exRiseFall(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exRiseFall;
	}

	public void Initialize(CharaBehavior attacker, int damage, float pushPower, int attackDown, int attackFlag, int fixDamage)
	{
		this._attacker = attacker;
		this._damage = damage;
		this._pushPower = pushPower;
		this._attackDown = attackDown;
		this._fixDamage = fixDamage;
		this._attackFlag = attackFlag;
	}

	public override void StartTask()
	{
		this._chara._material.InitDirection(this._chara._type, true);
		this._chara.SetMotion(CharaMotionType.Rise, 1f, 0f);
		this._chara._motion._type = CharaMotionType.None;
		this._chara.AddGuardFlag(GuardFlag.Invisible);
		this._animationTime = this._chara._motion.GetAnimeLength();
		// The jump arguments are twice the rise animation length and 20.
		this._chara._move.SetJump(this._animationTime * 2f, 20f);
		this._fallTime = 0f;
		this._isFall = false;
		this._isAttack = false;
		this._chara.SetDispInfomation(false, true);
	}

	public override void FinishTask()
	{
		this._chara.SetDispInfomation(true, true);
	}

	public override bool Execute()
	{
		bool result;
		// The rise phase never ends the task; only the fall phase can.
		if (!this._isFall)
		{
			this.ExecuteRise();
			result = false;
		}
		else
		{
			result = this.ExecuteFall();
		}
		return result;
	}

	private void ExecuteRise()
	{
		this._animationTime -= Time.deltaTime;
		if (this._animationTime < 0f)
		{
			this._chara.SetMotion(CharaMotionType.Fall, 1f, 0f);
			this._chara._move.CancelJump();
			this._animationTime = this._chara._motion.GetAnimeLength();
			this._isFall = true;
		}
	}

	private bool ExecuteFall()
	{
		this._animationTime -= Time.deltaTime;
		this._fallTime += Time.deltaTime;
		bool result;
		// A dead character leaves after 0.45 seconds of falling; otherwise the fall motion plays
		// out.
		if (this._fallTime > 0.45f && !this._chara.IsAlive())
		{
			result = true;
		}
		else
		{
			if (this._animationTime < 0f)
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	public override void ExecActionEvent()
	{
		// Prevents repeated action events from applying the damage again.
		if (this._isAttack)
		{
			return;
		}
		this._chara.ResetFlag();
		// Without an attacker, the event still resets flags and uses up the single attack.
		if (this._attacker != null)
		{
			this._attacker.Attack(DamageType.Skill, this._chara, this._damage, this._pushPower, this._attackDown, this._attackFlag, this._fixDamage);
		}
		this._isAttack = true;
	}
}
