/*
 * Creates battle particle effects from prefabs and picks bullet prefabs by weapon type and state.
 * StartEffect is the entry point: it calls SetParticleSystem to load and instantiate the prefab,
 * start its particle systems and arrange its destruction. It then places the result under the
 * given parent, or under the battle effect group. Effects created while PauseUpdate is true are
 * made pausable.
 */
using UnityEngine;

public class BattleEffectManager : SingletonMonoBehaviour<BattleEffectManager>
{
	[SerializeField] private GameObject _bulletArrow;
	[SerializeField] private GameObject _bulletArrowStrong;
	[SerializeField] private GameObject _bulletArrowBad;

	[SerializeField] private GameObject _bulletBullet;
	[SerializeField] private GameObject _bulletBulletStrong;
	[SerializeField] private GameObject _bulletBulletBad;

	private bool _pauseUpdate = false;
	public bool PauseUpdate
	{
		set { _pauseUpdate = value; }
	}

	/// <summary>
	/// RIFLE uses the bullet prefabs and every other weapon type uses the arrow prefabs. Within
	/// each set bad status wins over strong, so isBadStatus and isStrong both true give the bad
	/// prefab.
	/// </summary>
	internal GameObject GetBulletPrefab(WeaponType type, bool isBadStatus, bool isStrong)
	{
		GameObject prefab = null;
		if (type == WeaponType.RIFLE)
		{
			if (isBadStatus)
			{
				prefab = _bulletBulletBad;
			}
			else if (isStrong)
			{
				prefab = _bulletBulletStrong;
			}
			else
			{
				prefab = _bulletBullet;
			}
		}
		else
		{
			if (isBadStatus)
			{
				prefab = _bulletArrowBad;
			}
			else if (isStrong)
			{
				prefab = _bulletArrowStrong;
			}
			else
			{
				prefab = _bulletArrow;
			}
		}
		return prefab;
	}

	internal Transform StartEffect(string name, Transform parent = null, bool isForward = true, bool isDestroy = true, bool isAsset = false)
	{
		if (name.IsNullOrEmpty())
		{
			return null;
		}

		var effect = BattleEffectManager.Instance.SetParticleSystem(name, isDestroy, isForward, false, isAsset);
		if (effect == null)
		{
			return null;
		}

		// With a parent the effect is snapped to the parent's origin with unit scale, and it is
		// turned 180 degrees about Y when not forward.
		if (parent != null)
		{
			effect.parent = parent;
			effect.localPosition = Vector3.zero;
			if (isForward)
			{
				effect.localRotation = Quaternion.identity;
			}
			else
			{
				effect.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			}
			effect.localScale = Vector3.one;
		}
		else
		{
			// Without a parent the rotation is set while the object is still at the scene root,
			// and reparenting keeps that world rotation.
			if (!isForward)
			{
				effect.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			}
			effect.parent = BattleManager.Instance.Group_Effect;
		}
		return effect;
	}

	/// <summary>エフェクトの再生処理</summary>
	private Transform SetParticleSystem(string prefabName, bool isDestroy, bool isForward, bool isChangeUV, bool isAsset = false)
	{
		Object prefab = null;
		// With isAsset the name is treated as a full resource path; otherwise it is looked up
		// under the battle effect prefab folder.
		if (isAsset)
		{
			prefab = ResourceManager.Instance.Load(prefabName, true);
		}
		else
		{
			prefab = ResourceManager.Instance.Load("Effect_WC/Prefab/Battle/" + prefabName, false);
		}
		if (prefab == null)
		{
			return null;
		}

		var createParticle = GameObject.Instantiate(prefab) as GameObject;
		var particles = createParticle.GetComponentsInChildren<ParticleSystem>();
		BattleEffectParticleLifeCtrl particleCtr = null;
		if (particles != null)
		{
			float t_AdvanceTime = Mathf.Epsilon;
			bool createCtr = false;
			// Lifetime is the longest particle duration plus one second, and never less than one
			// second; durations of 2 and 3.5 give 4.5.
			float duration = 1;
			if (isDestroy && particles != null && particles.Length > 0)
			{
				createCtr = true;
				particleCtr = createParticle.AddComponent<BattleEffectParticleLifeCtrl>();
			}
			bool isScaleChange = false;
			if (!isForward && isChangeUV)
			{
				isScaleChange = true;
			}
			foreach (ParticleSystem particle in particles)
			{
				if (isScaleChange) /// UV反転(重くなるかも？)
				{
					Renderer r = particle.GetComponent<Renderer>();
					if (r != null)
					{
						Material m = r.material;
						if (m.HasProperty("_MainTex"))
						{
							m.SetTextureScale("_MainTex", new Vector2(1f, -1f));
						}
					}
				}
				if (createCtr)
				{
					float during = particle.duration + 1;
					if (during > duration)
					{
						duration = during;
					}
				}
				particle.Simulate(t_AdvanceTime);
				particle.Play(true);
			}
			if (createCtr && particleCtr != null)
			{
				particleCtr._LifeTime = duration;
				// The controller times itself against the first system only.
				particleCtr._particle = particles[0];
			}
		}
		// Covers isDestroy when no particle systems were found: the object is then destroyed after
		// a fixed 10 seconds.
		if (isDestroy && particleCtr == null)
		{
			Object.Destroy(createParticle, 10f);
		}

		//	ポーズ対象に
		if (_pauseUpdate)
		{
			// Only effects created while PauseUpdate is true get PauseParticle and pausable UV
			// scrolls; setting the flag later does not change effects already created.
			PauseParticle pause = createParticle.AddComponent<PauseParticle>();
			pause.SetIncludeChildren();
			var scrolls = createParticle.GetComponentsInChildren<UVScroll>(true);
			if (scrolls != null)
			{
				foreach (var ragu in scrolls)
				{
					ragu.isPausable = true;
				}
			}
		}

		return createParticle.transform;
	}
}
