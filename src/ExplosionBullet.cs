/*
 * A bullet whose hit also sets off an area blast. Attack applies the normal hit, then damages
 * opposing characters around the target and plays a blast effect, and AttackFall does the same at
 * the bullet's ground point when it lands.
 */
using UnityEngine;

public class ExplosionBullet : Bullet
{
	public class ExplosionParam
	{
		public float _radius;

		public int _attack;

		public int _attackDown;
	}

	protected ExplosionParam _explosion;

	public void SetExplosion(ExplosionParam param)
	{
		_explosion = param;
	}

	public override void Attack(CharaBehavior parent, CharaBehavior target, bool isChain = false)
	{
		if (!(target == null))
		{
			base.Attack(parent, target);
			AttackExplosion(parent, target._transform.position, isChain);
			ExplosionEffect(target._transform.position);
		}
	}

	protected void AttackExplosion(CharaBehavior parent, Vector3 target, bool isChain = false)
	{
		if (_explosion == null || parent == null)
		{
			return;
		}
		CharaType oppositionType = _myType.GetOpposition();
		CharacterManager instance = SingletonMonoBehaviour<CharacterManager>.Instance;
		var charas = instance.GetCharas(oppositionType);
		int attack = _explosion._attack;
		int adddedAttackFlag = Constants.AddAttackFlag(0, AttackFlag.IsBullet);
		// Splash hits carry the bullet's flags without IsBullet, and add the blast's attackDown to
		// the bullet's own.
		int flag = Flag & ~adddedAttackFlag;
		int attackDown = AttackDown + _explosion._attackDown;
		foreach (CharaBehavior item in charas)
		{
			if (!item.IsTargetable())
			{
				continue;
			}
			Transform transform = item._transform;
			// The test is on the ground plane, with the two radii added and then squared. A blast
			// of 2 and a body of 0.5 give 6.25, so a character 2 across and 1.5 along (6.25) just
			// misses. The direct target is inside too, so if targetable it also takes the splash.
			float radius = _explosion._radius + item._param.bodyRadius;
			radius *= radius;
			Vector3 vector = transform.position - target;
			vector.y = 0f;
			float sqrMagnitude = vector.sqrMagnitude;
			if (sqrMagnitude < radius)
			{
				parent.Attack(DmgType, item, attack, PushPower, attackDown, flag, FixDamage, this);
			}
		}
	}

	public override void AttackFall()
	{
		CharaBehavior parent = null;
		if (_parentChara != null)
		{
			// _parentChara is a weak reference, whose Target is the parent itself; with no parent
			// character the explosion is skipped.
			parent = _parentChara.Target;
		}
		Vector3 target = cachedTransform.position;
		target.y = 0f;
		AttackExplosion(parent, target);
		ExplosionEffect(target);
	}

	private void ExplosionEffect(Vector3 pos)
	{
		Transform transform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect("be_exprotion_a", null, false, true, false);
		transform.localPosition = pos + GroundManager.GetOffsetEffectHit();
		float num = 1f;
		if (_explosion != null)
		{
			num = _explosion._radius;
		}
		// The effect's size follows the blast radius; with no params it stays at 1.
		transform.localScale = new Vector3(num, num, num);
		Sound.SE.PlaySE("SE_BATTLE_EXPLOSION");
	}
}
