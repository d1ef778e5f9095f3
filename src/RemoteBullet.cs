/*
 * A delayed area strike that stays at a fixed point. CreateBullet makes a bare object under the
 * bullet group, and Initialize registers it with BulletManager and starts RemoteShotStrike. The
 * coroutine marks the range, waits a second, hits opposing characters in range and unregisters
 * itself three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteBullet : BaseObject
{
	public struct CreateParam
	{
		public CharaBehavior parent;

		public int attack;

		public int fixAttack;

		public int attackflag;

		public int attackDown;

		public float pushPower;

		public string effectName;

		public Vector3 targetPos;

		public skillRange range;
	}

	protected CreateParam _param;

	private Transform _effect;

	private List<int> _attackEnemies = new List<int>();

	public static GameObject CreateBullet(CreateParam param, bool isXmas)
	{
		// Returns null when there is no parent, since the strike reads the parent's type and
		// range.
		if (param.parent == null)
		{
			return null;
		}
		GameObject gameObject = new GameObject("remoteBullet");
		Transform transform = gameObject.transform;
		transform.parent = SingletonMonoBehaviour<BattleManager>.Instance.Group_Bullet;
		RemoteBullet remoteBullet = gameObject.AddComponent<RemoteBullet>();
		remoteBullet.Initialize(param, isXmas);
		return gameObject;
	}

	public void Initialize(CreateParam param, bool isXmas)
	{
		_param = param;
		SingletonMonoBehaviour<BulletManager>.Instance.AddRemoteBullet(this);
		StartCoroutine(RemoteShotStrike(isXmas));
	}

	private void Terminate()
	{
		SingletonMonoBehaviour<BulletManager>.Instance.DeleteRemoteBullet(this);
	}

	/// <summary>
	/// Handles being destroyed mid-strike, for example by BulletManager.DeleteBullets; after a full
	/// run _effect is already null.
	/// </summary>
	private void OnDestroy()
	{
		if (_effect != null)
		{
			Object.Destroy(_effect.gameObject);
			_effect = null;
		}
	}

	private IEnumerator RemoteShotStrike(bool isXmas)
	{
		CharaBehavior parent = _param.parent;
		Vector3 targetPos = _param.targetPos;
		_effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(_param.effectName, null, parent._type.IsPlayer());
		_effect.position = targetPos;
		parent._range.DispRange(_param.range, targetPos);
		yield return new WaitForSeconds(1f);
		parent._range.ClearRangeMarker();
		var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(parent._type.GetOpposition());
		int attack = _param.attack;
		int fixAttack = _param.fixAttack;
		float num = _param.pushPower;
		int num2 = _param.attackflag;
		// Hits count as bullet hits and carry RejectBreak on top of the given flags.
		num2 = Constants.AddAttackFlag(num2, AttackFlag.IsBullet);
		num2 = Constants.AddAttackFlag(num2, AttackFlag.RejectBreak);
		int attackDown = _param.attackDown;
		if (isXmas)
		{
			List<CharaBehavior> list = new List<CharaBehavior>();
			float num3 = 0f;
			// Xmas mode sweeps a band along world z, moving 6 units per second from 0 until
			// range.size_y. A character is hit once (tracked by _index) on the frame its z falls
			// in (num3 - 1.5, num3], and only if it is still in range. At 60 fps the band moves
			// 0.1 per frame, so a character at z 3 is hit about half a second in.
			while (num3 < _param.range.size_y)
			{
				foreach (CharaBehavior item in charas)
				{
					if (!list.Contains(item) && parent._range.IsRangeIn(_param.range, item, targetPos))
					{
						list.Add(item);
					}
				}
				num3 += 6f * Time.deltaTime;
				foreach (CharaBehavior item2 in list)
				{
					if (!(item2 == null))
					{
						float z = item2._transform.position.z;
						if (!(z <= num3 - 1.5f) && !(z > num3) && _attackEnemies.IndexOf(item2._index) < 0)
						{
							_attackEnemies.Add(item2._index);
							if (parent._range.IsRangeIn(_param.range, item2, targetPos))
							{
								parent.Attack(DamageType.Skill, item2, attack, num, attackDown, num2, fixAttack);
							}
						}
					}
				}
				yield return null;
			}
		}
		else
		{
			foreach (CharaBehavior item3 in charas)
			{
				if (parent._range.IsRangeIn(_param.range, item3, targetPos))
				{
					parent.Attack(DamageType.Skill, item3, attack, num, attackDown, num2, fixAttack);
				}
			}
		}
		yield return new WaitForSeconds(3f);
		// Cleared before Terminate so that OnDestroy leaves the effect alone.
		_effect = null;
		Terminate();
	}
}
