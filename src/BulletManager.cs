/*
 * Keeps the battle's live bullet registries: bullets are filed into a player list or an enemy list
 * by their character type, and remote strikes have a list of their own. DeleteBullets destroys all
 * of them, plus any children left under the battle's bullet group. It also tracks characters that
 * can make support shots, and CheckSupportShot hands them a new target when a character is
 * attacked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : SingletonMonoBehaviour<BulletManager>
{
	private List<Bullet> _enemyBullets;

	private List<Bullet> _playerBullets;

	private List<CharaBehavior> _supportShooters;

	private List<RemoteBullet> _remoteBullets;

	private void Awake()
	{
		_playerBullets = new List<Bullet>();
		_enemyBullets = new List<Bullet>();
		_supportShooters = new List<CharaBehavior>();
		_remoteBullets = new List<RemoteBullet>();
	}

	/// <summary>
	/// Returns the live list itself, so callers see later adds and removes; every non-player type
	/// maps to the enemy list.
	/// </summary>
	public List<Bullet> GetBullets(CharaType type)
	{
		if (type.IsPlayer())
		{
			return _playerBullets;
		}
		return _enemyBullets;
	}

	/// <summary>
	/// Adding the same bullet twice is ignored.
	/// </summary>
	public void AddBullet(Bullet bullet)
	{
		if (bullet.MyCharaType.IsPlayer())
		{
			if (!_playerBullets.Contains(bullet))
			{
				_playerBullets.Add(bullet);
			}
		}
		else if (!_enemyBullets.Contains(bullet))
		{
			_enemyBullets.Add(bullet);
		}
	}

	/// <summary>
	/// Removes the bullet from the list for its type, then destroys its GameObject, so callers must
	/// not use the bullet afterwards.
	/// </summary>
	public void DeleteBullet(Bullet bullet)
	{
		if (bullet.MyCharaType.IsPlayer())
		{
			_playerBullets.Remove(bullet);
		}
		else
		{
			_enemyBullets.Remove(bullet);
		}
		UnityEngine.Object.Destroy(bullet.gameObject);
	}

	public void AddRemoteBullet(RemoteBullet bullet)
	{
		_remoteBullets.Add(bullet);
	}

	public void DeleteRemoteBullet(RemoteBullet bullet)
	{
		_remoteBullets.Remove(bullet);
		UnityEngine.Object.Destroy(bullet.gameObject);
	}

	public void DeleteBullets()
	{
		foreach (Bullet playerBullet in _playerBullets)
		{
			UnityEngine.Object.Destroy(playerBullet.gameObject);
		}
		foreach (Bullet enemyBullet in _enemyBullets)
		{
			UnityEngine.Object.Destroy(enemyBullet.gameObject);
		}
		_playerBullets.Clear();
		_enemyBullets.Clear();
		foreach (RemoteBullet remoteBullet in _remoteBullets)
		{
			UnityEngine.Object.Destroy(remoteBullet.gameObject);
		}
		_remoteBullets.Clear();
		Transform group_Bullet = SingletonMonoBehaviour<BattleManager>.Instance.Group_Bullet;
		// The index loop works because Object.Destroy is deferred to the end of the frame, so
		// childCount does not shrink during the loop.
		for (int i = 0; i < group_Bullet.childCount; i++)
		{
			Transform child = group_Bullet.GetChild(i);
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	public void CheckSupportShot(CharaBehavior chara, CharaBehavior attacker)
	{
		// Shooters that are destroyed or cannot act are pruned first. Each remaining shooter whose
		// _type differs from chara's, other than the attacker, gets chara added as a target of its
		// abSupportShot ability, if it has one.
		_supportShooters.RemoveAll((CharaBehavior a) => a == null || !a.CanAction());
		foreach (CharaBehavior supportShooter in _supportShooters)
		{
			if (!(supportShooter._type == chara._type) && !(supportShooter == attacker))
			{
				abSupportShot abilityClass = supportShooter._ability.GetAbilityClass<abSupportShot>(AbilitySkillType.SupportShotAction);
				if (abilityClass != null)
				{
					abilityClass.AddTarget(chara);
				}
			}
		}
	}

	public void AddSupportShooter(CharaBehavior chara)
	{
		if (!_supportShooters.Contains(chara))
		{
			_supportShooters.Add(chara);
		}
	}

	public void RemoveSupportShooter(CharaBehavior chara)
	{
		_supportShooters.Remove(chara);
	}
}
