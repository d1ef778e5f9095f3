/*
 * A falling rock built on the explosion bullet. Its hit deals only blast damage and adds a broken
 * effect, a camera shake and a sound. Landing does nothing, and being shot down plays an intercept
 * effect.
 */
using UnityEngine;

public class RockBullet : ExplosionBullet
{
	public class RockParam
	{
		public string _brokenEffect;

		public string _interceptEffect;
	}

	protected RockParam _rock;

	public void SetRock(RockParam param)
	{
		_rock = param;
	}

	public void InitRock(Vector3 position, Quaternion rotation)
	{
		cachedTransform.position = position;
		_myEffect.transform.localPosition = Vector3.zero;
		_myEffect.transform.rotation = rotation;
		CalcFall(Vector3.zero);
	}

	public override void Attack(CharaBehavior parent, CharaBehavior target, bool isChain = false)
	{
		if (!(target == null))
		{
			// base.Attack is not called, so there is no direct hit and the target takes only the
			// splash.
			AttackExplosion(parent, target._transform.position, isChain);
			Transform transform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(_rock._brokenEffect, null, false, true, true);
			if (transform != null)
			{
				transform.localPosition = _myEffect.transform.position;
			}
			SingletonMonoBehaviour<CameraManager>.Instance.SetShake(0.5f, 1f);
			Sound.SE.PlaySE("SE_ENEMY_ROCK_HIT");
		}
	}

	public override void AttackFall()
	{
	}

	/// <summary>
	/// The effect copies the rock's placement before base.AttackDestroy runs.
	/// </summary>
	public override void AttackedDestroy()
	{
		Transform transform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(_rock._interceptEffect, null, false, true, true);
		if (transform != null)
		{
			transform.localPosition = _myEffect.transform.position;
			transform.localRotation = _myEffect.transform.localRotation;
		}
		base.AttackDestroy();
	}

	/// <summary>
	/// Empty, so the rotation set in InitRock stays as it is.
	/// </summary>
	protected override void SetArrowDirection()
	{
	}
}
