/*
 * Spawns and drives a projectile. CreateBullet fills in a default hit radius, builds a GameObject
 * under the battle's bullet group, attaches Bullet or a subclass chosen by BulletType, and calls
 * Initialize. Initialize places the bullet, creates and orients its visual effect, plays a shot
 * sound and registers the bullet with BulletManager. Each physics step, FixedUpdate moves the
 * bullet sideways, lets a falling shot follow a parabola to its target, then tests opposing
 * characters inside Radius and deals damage through the parent character. The CreateParam copy in
 * _param is the shared state; multi-hit scales its attack values in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : BaseObject
{
	public enum BulletType
	{
		Normal,
		Skill,
		Explosion,
		Rock,
		SwordBeam
	}

	/// <summary>
	/// Setup values for one bullet. CreateBullet and Initialize take this struct by value, so each
	/// bullet works on its own copy and the caller's struct is not changed by what the bullet does
	/// later.
	/// </summary>
	public struct CreateParam
	{
		public CharaBehavior parent;

		public string effectName;

		public bool effectDirChara;

		public string flashEffectName;

		public bool flashEffectFollowChara;

		public Vector3 velocity;

		public int attack;

		public int fixAttack;

		public int attackflag;

		public int attackDown;

		public float pushPower;

		public bool isMultiHit;

		public int multiHitNum;

		public float multiHitRate;

		public DamageType dmgtype;

		public float radius;

		public WeaponType weaponType;

		public int rejectCount;

		public float limitDistance;

		public Vector3 targetPos;

		public float offsetY;

		public Bullet.BulletType type;

		public bool isFall;

		public bool isGroundAttack;

		public bool isMissShot;

		public bool isChainShot;

		public void SetVelocity(CharaType type, float speed)
		{
			// Player shots travel toward negative x and all others toward positive x; for example,
			// a player shot with speed 10 gets velocity (-10, 0, 0).
			float x = (!CharaTypeExt.IsPlayer(type)) ? 1f : -1f;
			this.velocity = new Vector3(speed * x, 0f, 0f);
		}

		public void SetTarget()
		{
			// Only falling shots that have a parent pick a target here; other shots keep whatever
			// targetPos the caller set.
			if (this.isFall && this.parent != null)
			{
				CharaType opposition = CharaTypeExt.GetOpposition(this.parent._type);
				List<BattleUtil.Pair<CharaBehavior, float>> list = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot(this.parent, opposition, this.parent._transform.position, 0f);
				if (list.Count > 0)
				{
					// Aims at the first character that FindShot returns for the opposing side.
					this.targetPos = list[0].Chara._transform.position;
				}
				else
				{
					// With nothing to aim at, the shot lands 4 units ahead of the parent in its
					// firing direction and is flagged as a miss.
					this.targetPos = this.parent._transform.position;
					this.targetPos.x += ((!CharaTypeExt.IsPlayer(this.parent._type)) ? 4f : -4f);
					this.isMissShot = true;
				}
			}
		}
	}

	protected Bullet.CreateParam _param;

	protected CharaType _myType;

	protected GameObject _myEffect;

	protected WeakReferenceGeneric<CharaBehavior> _parentChara;

	/// <summary>
	/// Distance covered so far at the bullet's velocity; it is only accumulated when limitDistance
	/// is positive.
	/// </summary>
	protected float _moveDistance;

	protected Vector3 _startPos;

	protected Vector3 _prevPos;

	/// <summary>
	/// Together with _heightRate, these are the coefficients of the arc that CalcFall sets and
	/// UpdateFall evaluates.
	/// </summary>
	protected float _fallDistance;

	protected float _heightRate;

	/// <summary>
	/// Last movement direction of a falling shot, returned by Direction in place of Velocity.
	/// </summary>
	protected Vector3 _direction;

	private int _hitCount;

	/// <summary>
	/// Characters this bullet must not hit again. It also holds entries from IgnoreHit, and those
	/// count toward multiHitNum. The list is set to null on teardown or when the parent dies.
	/// </summary>
	protected List<CharaBehavior> _hitList = new List<CharaBehavior>();

	/// <summary>
	/// Reused buffer returned by UpdateTargetList; its contents change on the next call.
	/// </summary>
	private List<BattleUtil.Pair<CharaBehavior, float>> _targets = new List<BattleUtil.Pair<CharaBehavior, float>>();

	public static GameObject CreateBullet(Bullet.CreateParam param)
	{
		if (param.parent == null)
		{
			return null;
		}
		// A zero radius counts as unset: bows get 1.8 for ground attacks and 0.8 otherwise, and
		// every other weapon gets 1.3.
		if (param.radius == 0f)
		{
			if (WeaponTypeExt.IsBow(param.weaponType))
			{
				if (param.isGroundAttack)
				{
					param.radius = 1.8f;
				}
				else
				{
					param.radius = 0.8f;
				}
			}
			else
			{
				param.radius = 1.3f;
			}
		}
		GameObject gameObject = new GameObject("bullet");
		Transform transform = gameObject.transform;
		transform.parent = SingletonMonoBehaviour<BattleManager>.Instance.Group_Bullet;
		Bullet bullet = null;
		// Normal and Skill both fall to the default case and use the base Bullet.
		switch (param.type)
		{
		case Bullet.BulletType.Explosion:
			bullet = gameObject.AddComponent<ExplosionBullet>();
			break;
		case Bullet.BulletType.Rock:
			bullet = gameObject.AddComponent<RockBullet>();
			break;
		case Bullet.BulletType.SwordBeam:
			bullet = gameObject.AddComponent<SwordBeamBullet>();
			break;
		default:
			bullet = gameObject.AddComponent<Bullet>();
			break;
		}
		// Initialize reads param.parent, which the null check above guarantees.
		bullet.Initialize(param);
		if (!MWStringExtensions.IsNullOrEmpty(param.flashEffectName))
		{
			// The flash starts at the parent's body. Its root is then moved onto its first child's
			// world position, its rotation is cleared and the child is zeroed, so the root sits
			// where the child had landed.
			Transform transform2 = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(param.flashEffectName, null, false, true, true);
			transform2.LookAt(param.velocity);
			transform2.position = param.parent._bodyTransform.position;
			Transform child = transform2.GetChild(0);
			Vector3 position = child.position;
			transform2.position = position;
			transform2.rotation = Quaternion.identity;
			child.localPosition = Vector3.zero;
			// Re-parenting with world position kept leaves the current placement intact and makes
			// the flash move with the body.
			if (param.flashEffectFollowChara)
			{
				transform2.SetParent(param.parent._bodyTransform, true);
			}
		}
		return gameObject;
	}

	public int RejectCount
	{
		get
		{
			return this._param.rejectCount;
		}
	}

	public WeaponType WeaponType
	{
		get
		{
			return this._param.weaponType;
		}
	}

	public Vector3 Velocity
	{
		get
		{
			return this._param.velocity;
		}
	}

	public int Damage
	{
		get
		{
			return this._param.attack;
		}
	}

	public int FixDamage
	{
		get
		{
			return this._param.fixAttack;
		}
	}

	public int Flag
	{
		get
		{
			return this._param.attackflag;
		}
	}

	public float PushPower
	{
		get
		{
			return this._param.pushPower;
		}
	}

	public int AttackDown
	{
		get
		{
			return this._param.attackDown;
		}
	}

	public Bullet.BulletType MyBulletType
	{
		get
		{
			return this._param.type;
		}
	}

	public CharaType MyCharaType
	{
		get
		{
			return this._myType;
		}
	}

	public float Radius
	{
		get
		{
			return this._param.radius;
		}
	}

	public DamageType DmgType
	{
		get
		{
			return this._param.dmgtype;
		}
	}

	public string PrefabName
	{
		get
		{
			return this._param.effectName;
		}
	}

	public bool IsFall
	{
		get
		{
			return this._param.isFall;
		}
	}

	/// <summary>
	/// Falling shots report their last step from SetArrowDirection, because their motion also has a
	/// vertical part that Velocity lacks.
	/// </summary>
	public Vector3 Direction
	{
		get
		{
			if (this._param.isFall)
			{
				return this._direction;
			}
			return this.Velocity;
		}
	}

	/// <summary>
	/// Marks a character as already hit so UpdateTargetList skips it.
	/// </summary>
	public void IgnoreHit(CharaBehavior target)
	{
		this._hitList.Add(target);
	}

	/// <summary>
	/// With multiHitNum at 1, the next landed hit reaches the limit in UpdateHit and destroys the
	/// bullet.
	/// </summary>
	public void StopMultiHit()
	{
		this._param.multiHitNum = 1;
	}

	/// <summary>
	/// Order matters: the position must be set before CreateEffect parents the effect here,
	/// InitEffectTransform needs _myEffect, and CalcFall inside it reads the placed position and
	/// velocity.
	/// </summary>
	public void Initialize(Bullet.CreateParam param)
	{
		this._param = param;
		this._myType = param.parent._type;
		this._parentChara = new WeakReferenceGeneric<CharaBehavior>(this._param.parent);
		// Tags every hit from this object as a bullet hit.
		this._param.attackflag = Constants.AddAttackFlag(this._param.attackflag, AttackFlag.IsBullet);
		Vector3 b = new Vector3(0f, this._param.offsetY, 0f);
		this.cachedTransform.position = this._param.parent._transform.position + b;
		// Straight shots start 1 unit ahead of the parent along their velocity; falling shots and
		// sword beams start at the parent.
		if (!this._param.isFall && this._param.type != Bullet.BulletType.SwordBeam)
		{
			this.cachedTransform.position += this.Velocity.normalized * 1f;
		}
		this.CreateEffect();
		this.InitEffectTransform();
		this.PlaySE();
		SingletonMonoBehaviour<BulletManager>.Instance.AddBullet(this);
	}

	private void CreateEffect()
	{
		GameObject myEffect = null;
		// The generic weapon prefab is used when no effect name is given, or for shooter weapons
		// whose attack flag carries a bad status, whatever effectName says. That flag and whether
		// the parent is a summon also pick the prefab variant.
		bool flag = CharaStatus.CheckBadStatus(this._param.attackflag);
		if (string.IsNullOrEmpty(this._param.effectName) || (WeaponTypeExt.IsShooter(this._param.weaponType) && flag))
		{
			GameObject bulletPrefab = SingletonMonoBehaviour<BattleEffectManager>.Instance.GetBulletPrefab(this._param.weaponType, flag, this._param.parent.IsSummon());
			myEffect = (UnityEngine.Object.Instantiate(bulletPrefab) as GameObject);
		}
		else
		{
			Transform transform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(this._param.effectName, this.cachedTransform, true, false, true);
			myEffect = transform.gameObject;
		}
		this._myEffect = myEffect;
	}

	private void InitEffectTransform()
	{
		Transform transform = this._myEffect.transform;
		transform.parent = this.cachedTransform;
		// Sword beams get no offset, falling shots get the bow offset and all others get the
		// general effect offset; every case then adds 0.7 units along the velocity direction.
		Vector3 a = Vector3.zero;
		if (this._param.type == Bullet.BulletType.SwordBeam)
		{
			a = Vector3.zero;
		}
		else if (this._param.isFall)
		{
			a = GroundManager.GetOffsetEffectBow();
		}
		else
		{
			a = GroundManager.GetOffsetEffect();
		}
		a += this.Velocity.normalized * 0.7f;
		transform.localPosition = a;
		if (this._param.isFall)
		{
			// Falling shots are oriented by the first SetArrowDirection call in CalcFall instead
			// of the rules below.
			this.CalcFall(a);
		}
		else if (this._param.effectDirChara && this._parentChara != null && this._parentChara.Target != null)
		{
			// Turns the effect by the angle between -x and the parent's current move direction.
			float angleY = WcMath.GetAngleY(new Vector3(-1f, 0f, 0f), this._parentChara.Target._move._moveDirection);
			transform.localRotation = Quaternion.Euler(new Vector3(0f, angleY, 0f));
		}
		else if (this.Velocity.x > 0f)
		{
			transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
		}
	}

	/// <summary>
	/// Sets up the arc y = h·d·(d − F) + offsetY, where d is the horizontal distance from the start
	/// and h is negative. The speed scale is 1.5 × distance / 12, clamped to [0.5, 1]: a target 6
	/// units away gives 0.75, and one 8 or more units away gives 1.
	/// </summary>
	protected void CalcFall(Vector3 effectOffset)
	{
		Transform transform = this._myEffect.transform;
		Vector3 a = this._param.targetPos;
		float value = (a - transform.position).magnitude / 12f;
		value = WcMath.Clamp<float>(1.5f * value, 0.5f, 1f);
		this._param.velocity *= value;
		a.y = this._param.offsetY;
		this._startPos = this.cachedTransform.position;
		this._startPos.y = this._param.offsetY;
		// Seeds _prevPos one unit behind and below the start, so the first SetArrowDirection
		// points the arrow up and forward.
		Vector3 vector = new Vector3((this.Velocity.x >= 0f) ? -1f : 1f, -1f, 0f);
		this._prevPos = this._startPos + vector;
		// D is kept at least 1 so the divisions below stay finite.
		float maxDistance = Mathf.Max((a - this._startPos).magnitude, 1f);
		float num = -1.5f / (maxDistance * value);
		// F makes the arc at d = D equal -effectOffset.y, which puts the effect at height 0 on the
		// target. Example with offsetY and effectOffset.y at 0, D = 8 and scale 1: h = -0.1875, F
		// = 8, and the peak at d = 4 is 3 units high.
		this._fallDistance = ((num * maxDistance * maxDistance + this._param.offsetY + effectOffset.y) / (num * maxDistance));
		this._heightRate = num;
		this.SetArrowDirection();
		this._prevPos = this.cachedTransform.position;
	}

	/// <summary>
	/// Picks a rifle or arrow sound, using the _01 variants for player shots and _02 for the rest.
	/// </summary>
	protected virtual void PlaySE()
	{
		string name;
		if (CharaTypeExt.IsPlayer(this._myType))
		{
			if (this.WeaponType == global::WeaponType.RIFLE)
			{
				name = "SE_BATTLE_RIFLE_SHOT_01";
			}
			else
			{
				name = "SE_BATTLE_ARROW_SHOT_01";
			}
		}
		else if (this.WeaponType == global::WeaponType.RIFLE)
		{
			name = "SE_BATTLE_RIFLE_SHOT_02";
		}
		else
		{
			name = "SE_BATTLE_ARROW_SHOT_02";
		}
		SoundUtil.PlaySE(name, this.cachedTransform.position, 1f, false);
	}

	protected void FixedUpdate()
	{
		if (SingletonMonoBehaviour<BattleManager>.Instance.IsPause())
		{
			return;
		}
		// Each stage returns true once the bullet has been removed, so later stages don't run on
		// it.
		if (this.UpdateDistance())
		{
			return;
		}
		if (this.UpdateFall())
		{
			return;
		}
		this.UpdateHit();
	}

	private bool UpdateDistance()
	{
		float fixedDeltaTime = Time.fixedDeltaTime;
		Vector3 vector = this.Velocity * fixedDeltaTime;
		// Only x and z move here; height is set by UpdateFall.
		this.cachedTransform.Translate(vector.x, 0f, vector.z);
		if (this._param.limitDistance > 0f)
		{
			this._moveDistance += vector.magnitude;
			if (this._moveDistance >= this._param.limitDistance)
			{
				this.DisappearDestroy(0f);
				return true;
			}
		}
		// Bullets that leave ground columns 0 through 8 are removed.
		int groundX = GroundManager.GetGroundX(this.cachedTransform.position.x);
		if (groundX <= -1 || groundX >= 9)
		{
			this.DisappearDestroy(0f);
			return true;
		}
		return false;
	}

	private bool UpdateFall()
	{
		if (!this._param.isFall)
		{
			return false;
		}
		Vector3 position = this.cachedTransform.position;
		position.y = 0f;
		Vector3 vector = this._startPos;
		vector.y = 0f;
		float num = (position - vector).magnitude;
		// Evaluates the CalcFall arc at the current horizontal distance from the start.
		float value = this._heightRate * num * (num - this._fallDistance) + this._param.offsetY;
		this.cachedTransform.SetPositionY(value);
		this.SetArrowDirection();
		Vector3 offsetEffectBow = GroundManager.GetOffsetEffectBow();
		// The shot lands once it drops past the bow effect offset below zero, which is ground
		// height for the effect when the velocity is horizontal.
		if (this.cachedTransform.position.y <= -offsetEffectBow.y)
		{
			// Pulls the bullet back along its last step by the overshoot fraction so it rests
			// exactly at landing height; for example, a step of y -1 that overshoots by 0.25 is
			// moved back a quarter step.
			Vector3 b = this.cachedTransform.position - this._prevPos;
			if (b.y != 0f)
			{
				float num2 = this.cachedTransform.position.y + offsetEffectBow.y;
				float d = num2 / b.y;
				b *= -d;
				b.y = -num2;
				this.cachedTransform.position += b;
			}
			this.AttackFall();
			// Landing skips UpdateHit for this step, and the effect fades over 2 seconds.
			this.DisappearDestroy(2f);
			return true;
		}
		this._prevPos = this.cachedTransform.position;
		return false;
	}

	/// <summary>
	/// Points the effect along the last movement and turns it 90 degrees about Y. It does nothing
	/// when the bullet hasn't moved, because LookRotation needs a nonzero vector.
	/// </summary>
	protected virtual void SetArrowDirection()
	{
		if (this.cachedTransform.position != this._prevPos)
		{
			Vector3 vector = this.cachedTransform.position - this._prevPos;
			Quaternion rotation = Quaternion.LookRotation(vector);
			Transform transform = this._myEffect.transform;
			transform.rotation = rotation;
			transform.Rotate(0f, 90f, 0f);
			this._direction = vector;
		}
	}

	private void UpdateHit()
	{
		CharaBehavior charaBehavior = null;
		if (this._parentChara != null)
		{
			charaBehavior = this._parentChara.Target;
			// Once the parent is gone, the bullet drops it and its hit list; later steps skip hits
			// while movement can still remove the bullet.
			if (charaBehavior == null || !charaBehavior.IsAlive())
			{
				this.ParentDead();
				return;
			}
		}
		if (charaBehavior != null)
		{
			// Bullets with neither attack nor fixed attack never deal hits here.
			if (this._param.attack > 0 || this._param.fixAttack > 0)
			{
				List<BattleUtil.Pair<CharaBehavior, float>> list = this.UpdateTargetList();
				if (this._param.isMultiHit)
				{
					bool flag = false;
					// Chain hits apply only to Normal bullets with a player parent, once two hits
					// have landed or three or more targets are in range.
					if (this._hitCount >= 2 || list.Count >= 3)
					{
						if (this._parentChara != null && this._parentChara.Target != null)
						{
							if (CharaTypeExt.IsPlayer(this._parentChara.Target._type))
							{
								if (this.MyBulletType == Bullet.BulletType.Normal)
								{
									flag = true;
								}
							}
						}
					}
					foreach (BattleUtil.Pair<CharaBehavior, float> current in list)
					{
						CharaBehavior chara = current.Chara;
						this.Attack(charaBehavior, chara, flag);
						this._hitList.Add(chara);
						// A multiHitNum of 0 means no limit and no falloff. Otherwise each hit
						// scales the attack down: with attack 100, rate 0.8 and a limit of 3, the
						// hits deal 100, 80 and 64, and then the bullet is destroyed.
						if (this._param.multiHitNum > 0)
						{
							if (this._hitList.Count >= this._param.multiHitNum)
							{
								this.AttackDestroy();
								break;
							}
							this._param.attack = (int)((float)this._param.attack * this._param.multiHitRate);
							this._param.fixAttack = (int)((float)this._param.fixAttack * this._param.multiHitRate);
						}
					}
				}
				else if (list.Count > 0)
				{
					foreach (BattleUtil.Pair<CharaBehavior, float> current2 in list)
					{
						CharaBehavior chara2 = current2.Chara;
						this.Attack(charaBehavior, chara2, false);
						this.AttackDestroy();
						break;
					}
				}
			}
		}
	}

	protected List<BattleUtil.Pair<CharaBehavior, float>> UpdateTargetList()
	{
		this._targets.Clear();
		CharaType opposition = CharaTypeExt.GetOpposition(this._myType);
		List<CharaBehavior> charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(opposition);
		// Ground attacks only check once the bullet is below y 0, and they test the circle around
		// targetPos instead of around the bullet.
		if (this._param.isGroundAttack)
		{
			float y = this.cachedTransform.position.y;
			if (y < 0f)
			{
				Vector3 position = this._param.targetPos;
				for (int i = 0; i < charas.Count; i++)
				{
					CharaBehavior charaBehavior = charas[i];
					if (!(charaBehavior == null))
					{
						if (!this._hitList.Contains(charaBehavior))
						{
							float distance = 0f;
							if (this._param.parent != null)
							{
								if (this._param.parent._range.IsCircleIn(charaBehavior, position, this.Radius, out distance))
								{
									this._targets.Add(new BattleUtil.Pair<CharaBehavior, float>(charaBehavior, distance));
								}
							}
						}
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < charas.Count; j++)
			{
				CharaBehavior charaBehavior2 = charas[j];
				if (!(charaBehavior2 == null))
				{
					if (!this._hitList.Contains(charaBehavior2))
					{
						float distance2 = 0f;
						if (this._param.parent != null)
						{
							if (this._param.parent._range.IsCircleIn(charaBehavior2, this.cachedTransform.position, this.Radius, out distance2))
							{
								this._targets.Add(new BattleUtil.Pair<CharaBehavior, float>(charaBehavior2, distance2));
							}
						}
					}
				}
			}
		}
		// The order comes from BattleUtil.Compare on the character and distance pairs; UpdateHit
		// relies on the first entry.
		this._targets.Sort(BattleUtil.Compare);
		return this._targets;
	}

	public virtual void Attack(CharaBehavior parent, CharaBehavior target, bool isChain = false)
	{
		if (parent != null && target != null)
		{
			int num = this.AttackDown;
			int num2 = this.Damage;
			// Chain hits add one to attackDown and multiply damage by 1.25, rounded down: 100
			// becomes 125 and 7 becomes 8.
			if (isChain)
			{
				num++;
				num2 = Mathf.FloorToInt((float)num2 * 1.25f);
			}
			int num3 = parent.Attack(this.DmgType, target, num2, this.PushPower, num, this.Flag, this.FixDamage, this);
			// Only hits for which parent.Attack returns a positive value are counted.
			if (num3 > 0)
			{
				this._hitCount++;
				// Chain fires on every counted hit for chain shots; otherwise it fires only on the
				// third counted hit of a Normal bullet.
				if (this._param.isChainShot || (this._hitCount == 3 && this._parentChara != null && this._parentChara.Target != null && this.MyBulletType == Bullet.BulletType.Normal))
				{
					this._parentChara.Target.Chain(target, ChainMessage.HitType.Normal);
				}
			}
		}
	}

	/// <summary>
	/// Hook that runs when a falling shot lands; the base version does nothing.
	/// </summary>
	public virtual void AttackFall()
	{
	}

	protected virtual void AttackDestroy()
	{
		// Stops emission, moves the effect to the bullet's parent, and destroys it after the
		// longest particle start lifetime so that existing particles can finish.
		float num = 0f;
		ParticleSystem[] componentsInChildren = this._myEffect.GetComponentsInChildren<ParticleSystem>();
		ParticleSystem[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			ParticleSystem particleSystem = array[i];
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			emission.enabled = false;
			num = Mathf.Max(num, particleSystem.startLifetime);
		}
		this._myEffect.transform.parent = base.transform.parent;
		UnityEngine.Object.Destroy(this._myEffect, num);
		SingletonMonoBehaviour<BulletManager>.Instance.DeleteBullet(this);
	}

	/// <summary>
	/// Removes the effect at once, without letting its particles fade.
	/// </summary>
	public virtual void AttackedDestroy()
	{
		UnityEngine.Object.Destroy(this._myEffect);
		SingletonMonoBehaviour<BulletManager>.Instance.DeleteBullet(this);
	}

	protected virtual void DisappearDestroy(float time)
	{
		// With a time of 0, the effect is neither detached nor scheduled for destruction here.
		if (time > 0f)
		{
			ParticleSystem[] componentsInChildren = this._myEffect.GetComponentsInChildren<ParticleSystem>();
			ParticleSystem[] array = componentsInChildren;
			for (int i = 0; i < array.Length; i++)
			{
				ParticleSystem particleSystem = array[i];
				ParticleSystem.EmissionModule emission = particleSystem.emission;
				emission.enabled = false;
			}
			this._myEffect.transform.parent = base.transform.parent;
			UnityEngine.Object.Destroy(this._myEffect, time);
		}
		this._parentChara = null;
		if (this._hitList != null)
		{
			this._hitList.Clear();
			this._hitList = null;
		}
		SingletonMonoBehaviour<BulletManager>.Instance.DeleteBullet(this);
	}

	/// <summary>
	/// Unlike the destroy methods, this does not unregister the bullet from BulletManager.
	/// </summary>
	protected virtual void ParentDead()
	{
		this._parentChara = null;
		if (this._hitList != null)
		{
			this._hitList.Clear();
			this._hitList = null;
		}
	}
}
