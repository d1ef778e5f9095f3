/*
 * Slides a knocked-out character away from the attacker while it plays the knock-out motion, and
 * uses it as a projectile. During the first 0.7 seconds, each other character of its own type that
 * enters its radius is queued once. After the delay, the attacker deals skill damage to that
 * character. Initialize stores the values that ExecuteImpl reads and clears both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class exKnockOut : bhBase
{
	private int _damage;

	private int _attackDown;

	private float _pushPower;

	private float _radius;

	private float _distance;

	private bool _isPlayer;

	private CharaBehavior _attacker;

	/// <summary>
	/// The _index of each character already queued, so each one is hit at most once per Initialize.
	/// </summary>
	private List<int> _attackEnemies = new List<int>();

	private float _hitTime;

	private float _deadTime;

	private float _delay;

	private List<exKnockOut.Hit> _hitList = new List<exKnockOut.Hit>();

	public exKnockOut(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exKnockOut;
	}

	public void Initialize(CharaBehavior attacker, float distance, int damage, int attackDown, float pushPower, float radius, float delay)
	{
		this._damage = damage;
		this._attackDown = attackDown;
		this._pushPower = pushPower;
		this._radius = radius;
		this._delay = delay;
		this._distance = distance;
		this._attacker = attacker;
		// A null attacker is treated as a player's.
		this._isPlayer = ((!(this._attacker != null)) ? true : CharaTypeExt.IsPlayer(this._attacker._type));
		this._attackEnemies.Clear();
		this._hitList.Clear();
	}

	public override void StartTask()
	{
		this._chara._material.InitDirection(this._chara._type, true);
		this._chara.SetMotion(CharaMotionType.KnockOut, 1f, 0f);
		this._chara._motion._type = CharaMotionType.None;
		this._chara.AddGuardFlag(GuardFlag.Invisible);
		this._chara.SetDispInfomation(false, false);
		this._animationTime = this._chara._motion.GetAnimeLength();
		if (JobTypeExt.IsRider(this._chara._param.jobType))
		{
			// Riders stay longer before a dead character can leave this state.
			this._deadTime = 1.6666f;
		}
		else
		{
			this._deadTime = 0.9f;
		}
		this._hitTime = 0.7f;
	}

	public override void FinishTask()
	{
		this._chara.SetDispInfomation(true, false);
	}

	public override bool Execute()
	{
		return this.ExecuteImpl(Time.deltaTime);
	}

	public bool ExecuteImpl(float deltaTime)
	{
		this._animationTime -= deltaTime;
		this._hitTime -= deltaTime;
		this._deadTime -= deltaTime;
		// Each step covers 10% of the remaining distance: a distance of 5 gives 0.5, then 0.45 and
		// so on. A player's attacker pushes toward -x.
		float num = this._distance * 0.1f;
		this._distance -= num;
		Vector3 b = new Vector3((!this._isPlayer) ? 1f : -1f, 0f, 0f) * num;
		Transform transform = this._chara._transform;
		Vector3 position = transform.position + b;
		this._chara._move.MoveTo(position, true);
		// Runs backward so that RemoveAt doesn't shift entries not yet visited.
		for (int i = this._hitList.Count - 1; i >= 0; i--)
		{
			this._hitList[i].timer -= Time.deltaTime;
			if (this._hitList[i].timer < 0f)
			{
				if (this._hitList[i].enemy != null && this._hitList[i].enemy.IsTargetable())
				{
					this._attacker.Attack(DamageType.Skill, this._hitList[i].enemy, this._damage, this._pushPower, this._attackDown, 0, 0);
				}
				this._hitList.RemoveAt(i);
			}
		}
		// New targets are only collected while the hit window is open and the attacker can act.
		if (this._hitTime > 0f && this._attacker != null && this._attacker.CanAction())
		{
			List<CharaBehavior> charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(this._chara._type);
			foreach (CharaBehavior current in charas)
			{
				if (!(current == this._chara) && this._attackEnemies.IndexOf(current._index) < 0)
				{
					if (this._chara._range.IsCircleIn(current, this._radius))
					{
						exKnockOut.Hit item = new exKnockOut.Hit();
						item.enemy = current;
						item.timer = this._delay;
						this._hitList.Add(item);
						this._attackEnemies.Add(current._index);
					}
				}
			}
		}
		bool result;
		// The task ends when the character is dead after its dead time, or when the motion length
		// has elapsed.
		if (this._deadTime < 0f && !this._chara.IsAlive())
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

	private class Hit
	{
		public CharaBehavior enemy;

		public float timer;
	}
}
