/*
 * Manages the particle effects attached to one battle character, keeping one GameObject slot per
 * effect kind (rush, enemy shield, charge, provoke, hero aura, spear and spear smash). Each Start
 * method spawns into its slot only when the slot is empty, so repeated calls keep the existing
 * effect, and the matching Clear or Stop method destroys it and nulls the slot. All spawning goes
 * through BattleEffectManager via the helpers at the bottom, parented either to the shared effect
 * root or to the character's body transform. Update must run every frame to toggle the enemy
 * shield from the guard flags and to scale the hero aura by the summon time ratio.
 */
#region

using UnityEngine;
#endregion

public class CharaEffect
{
	private CharaBehavior _myBehavior;

	private GameObject _rushEffect;
	private GameObject _invincibleEffect;

	private GameObject _chargeEffect;

	private GameObject _provokeEffect;
	private GameObject _heroBodyEffect;

	private GameObject _spearEffect;

	private GameObject _spearSmashEffect;
	/// <summary>
	/// Set only by ChangeHero and cleared by ClearHero, so an aura started by StartHero leaves this
	/// null.
	/// </summary>
	private string _heroBodyEffectName;
	private Transform _effectRoot;

	public string HeroBodyEffectName => _heroBodyEffectName;

	public CharaEffect(CharaBehavior parent, Transform effectRoot)
	{
		_myBehavior = parent;
		_effectRoot = effectRoot;
	}

	/// <summary>
	/// Destroys every slot but leaves the weapon rotation and the stored hero effect name as they
	/// are.
	/// </summary>
	public void DeleteEffect()
	{
		WcUtil.SafeDestroy(ref _invincibleEffect);
		WcUtil.SafeDestroy(ref _rushEffect);
		WcUtil.SafeDestroy(ref _spearEffect);
		WcUtil.SafeDestroy(ref _spearSmashEffect);
		WcUtil.SafeDestroy(ref _chargeEffect);
		WcUtil.SafeDestroy(ref _provokeEffect);
		WcUtil.SafeDestroy(ref _heroBodyEffect);
	}

	public void Update()
	{
		// Enemies only get the shield toggled; all other characters only get the aura scaling.
		if (_myBehavior._type.IsEnemy())
		{
			if (Constants.GetGuardFlag(_myBehavior.GetGuardFlag(), GuardFlag.Invincible))
			{
				if (_invincibleEffect == null)
				{
					_invincibleEffect = StartEffect("be_shield_a", false);
				}
			}
			else if (_invincibleEffect != null)
			{
				WcUtil.SafeDestroy(ref _invincibleEffect);
			}
		}
		else
		{
			if (_heroBodyEffect != null)
			{
				// Scale runs from 0.8 at SummonTime 0 up to 1.0 at SummonTimeMax; for example 5 of
				// 10 gives 0.8 + 0.2 * 0.5 = 0.9.
				var num = 0.8f + 0.2f * _myBehavior.SummonTime / _myBehavior.SummonTimeMax;
				_heroBodyEffect.transform.localScale = new Vector3(num, num, num);
			}
		}
	}

	/// <summary>
	/// Only rush and spear are cleared here; charge, provoke, shield and aura survive, and the
	/// spear clear also resets the weapon rotation.
	/// </summary>
	public void Clear(bool immidiate = false)
	{
		ClearRush(immidiate);
		ClearSpear(immidiate, true);
	}

	public bool IsSpear()
	{
		return _spearEffect != null;
	}

	public void SetActive(bool active)
	{
		// Rush and charge effects are parented to the body transform rather than this root, so
		// they are not hidden by this call.
		_effectRoot.gameObject.SetActive(active);
	}

	public void StartHero()
	{
		if (_heroBodyEffect == null)
		{
			if (_myBehavior._param.rarity == 6)
			{
				_heroBodyEffect = StartEffectBack("be_revenant_aura_ur_a", false);
			}
			else
			{
				_heroBodyEffect = StartEffectBack("be_revenant_aura_c", false);
			}
		}
	}

	/// <summary>
	/// Unlike StartHero, this always replaces any current aura and records the chosen name.
	/// </summary>
	public void ChangeHero(string effectName)
	{
		ClearHero();
		_heroBodyEffect = StartEffectBack(effectName, false);
		_heroBodyEffectName = effectName;
	}

	public void ClearHero()
	{
		WcUtil.SafeDestroy(ref _heroBodyEffect);
		_heroBodyEffectName = null;
	}

	public void HeroPauseUpdate(bool enable)
	{
		if (_heroBodyEffect != null)
		{
			if (enable)
			{
				// Adds a new PauseParticle on every enable call; disabling turns off every one
				// found.
				var ppaticle = _heroBodyEffect.AddComponent<PauseParticle>();
				if (ppaticle != null)
				{
					ppaticle.SetIncludeChildren();
				}
			}
			else
			{
				foreach (var ppaticle in _heroBodyEffect.GetComponents<PauseParticle>())
				{
					ppaticle.enabled = false;
				}
			}
		}
	}

	public void StartRush()
	{
		if (_rushEffect == null)
		{
			// An effect defined by the character's RushEffect ability takes priority, but only
			// when the ability has a positive motion and its skill's first logic effect is
			// non-empty; that name is loaded as an asset.
			var ability = _myBehavior._ability.GetAbility(AbilitySkillType.RushEffect);
			if (ability != null && ability._param.motion > 0)
			{
				var skill = DataManager.motionlist.GetSkill(ability._param.motion, _myBehavior._param.jobType,
					_myBehavior._param.weaponType);
				if (skill != null)
				{
					if (!skill.logic_effect[0].IsNullOrEmpty())
					{
						_rushEffect = StartBodyEffect(skill.logic_effect[0], false, true);
					}
				}
			}
			// Reached both when no ability effect applies and when spawning it returned null, so a
			// default aura is always attempted.
			if (_rushEffect == null)
			{
				if (_myBehavior._param.isStrong)
				{
					_rushEffect = StartBodyEffect("be_rider_aura_large_a", false);
				}
				else
				{
					_rushEffect = StartBodyEffect("be_rider_aura_small_a", false);
				}
			}
		}
	}

	public void ChangeRush(string effectName)
	{
		ClearRush();
		_rushEffect = StartBodyEffect(effectName, false, true);
	}

	public void ClearRush(bool immidiate = false)
	{
		if (_rushEffect != null)
		{
			if (immidiate)
			{
				// DestroyImmediate removes the object within the current call instead of at the
				// end of the frame, and the slot is nulled by hand.
				Object.DestroyImmediate(_rushEffect);
				_rushEffect = null;
			}
			else
			{
				WcUtil.SafeDestroy(ref _rushEffect);
			}
		}
	}

	public void StartSpear(Vector3 pos, Vector3 smashPos, Quaternion rot, float length, float radius, bool isSmash, bool isRotate)
	{
		// The caller's heights are overridden so both effects always sit at local y 0.6.
		pos.y = 0.6f;
		smashPos.y = 0.6f;
		if (_spearEffect == null)
		{
			var ability = _myBehavior._ability.GetAbility(AbilitySkillType.SpearEffect);
			if (ability != null && ability._param.motion > 0)
			{
				var skill = DataManager.motionlist.GetSkill(ability._param.motion, _myBehavior._param.jobType,
					_myBehavior._param.weaponType);
				if (skill != null)
				{
					if (!skill.logic_effect[0].IsNullOrEmpty())
					{
						_spearEffect = StartEffect(skill.logic_effect[0], false, true);
					}
				}
			}
			if (_spearEffect == null)
			{
				if (isRotate)
				{
					_spearEffect = StartEffect("be_pike_b", false, true);
				}
				else
				{
					_spearEffect = StartEffect("be_pike_h", false, true);
				}
			}
		}
		// Position, rotation and scale are applied on every call, so calling this repeatedly moves
		// an existing spear rather than spawning a new one.
		var trans = _spearEffect.transform;
		trans.localPosition = pos;
		trans.localRotation = rot;
		// Radius scales the X and Y axes and length scales Z; for example radius 2 and length 5
		// give (2, 2, 5).
		trans.localScale = new Vector3(radius, radius, length);
		// A non-rotating spear turns the weapon to match the effect in world space; ClearSpear
		// later restores the weapon's local rotation to identity.
		if (!isRotate && _myBehavior._weaponTransform1 != null)
		{
			_myBehavior._weaponTransform1.rotation = trans.rotation;
		}
		// The smash effect is created on demand and destroyed on any call where isSmash is false.
		if (isSmash)
		{
			if (_spearSmashEffect == null)
			{
				_spearSmashEffect = StartEffect("be_pike_k", false, true);
			}
			if (_spearSmashEffect != null)
			{
				var strans = _spearSmashEffect.transform;
				strans.localPosition = smashPos;
				strans.localRotation = rot;
			}
		}
		else
		{
			WcUtil.SafeDestroy(ref _spearSmashEffect);
		}
	}

	public void ClearSpear(bool immidiate = false, bool resetPos = true)
	{
		if (_spearEffect != null)
		{
			if (immidiate)
			{
				Object.DestroyImmediate(_spearEffect);
				_spearEffect = null;
			}
			else
			{
				WcUtil.SafeDestroy(ref _spearEffect);
			}
			// The weapon is only reset when a spear effect existed, so clearing with no spear
			// leaves its rotation alone.
			if (resetPos && _myBehavior._weaponTransform1 != null)
			{
				_myBehavior._weaponTransform1.localRotation = Quaternion.identity;
			}
		}
		if (_spearSmashEffect != null)
		{
			if (immidiate)
			{
				Object.DestroyImmediate(_spearSmashEffect);
				_spearSmashEffect = null;
			}
			else
			{
				WcUtil.SafeDestroy(ref _spearSmashEffect);
			}
		}
	}

	public void StartCharge(string effectName)
	{
		if (_chargeEffect == null)
		{
			_chargeEffect = StartBodyEffect(effectName, false);
		}
	}

	public void StopCharge()
	{
		WcUtil.SafeDestroy(ref _chargeEffect);
	}

	public bool IsCharge()
	{
		return _chargeEffect != null;
	}

	public void StartProvoke(bool isFemale)
	{
		if (_provokeEffect == null)
		{
			if (isFemale)
			{
				_provokeEffect = StartEffect("be_charm_a", false);
			}
			else
			{
				_provokeEffect = StartEffect("be_anger_a", false);
			}
		}
	}

	public void ClearProvoke()
	{
		WcUtil.SafeDestroy(ref _provokeEffect);
	}

	/// <summary>
	/// Parents the effect to the effect root, lets the character's facing decide its direction, and
	/// moves it to the ground effect offset; returns null when the manager spawns nothing.
	/// </summary>
	public GameObject StartEffect(string name, bool setTime = true, bool isAsset = false)
	{
		var trans =
			SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(name, _effectRoot,
				_myBehavior._material.IsPlayerDirection(), setTime, isAsset);
		if (trans == null)
		{
			return null;
		}
		trans.localPosition = GroundManager.GetOffsetEffect();
		return trans.gameObject;
	}

	/// <summary>
	/// Always passes true for direction and never loads as an asset, and uses the back ground
	/// offset instead.
	/// </summary>
	public GameObject StartEffectBack(string name, bool setTime = true)
	{
		var trans =
			SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(name, _effectRoot, true, setTime, false);
		if (trans == null)
		{
			return null;
		}
		trans.localPosition = GroundManager.GetOffsetEffectBack();
		return trans.gameObject;
	}

	/// <summary>
	/// The effect is parented to the body transform and keeps whatever local position the manager
	/// gave it, so it follows the body.
	/// </summary>
	public GameObject StartBodyEffect(string name, bool setTime = true, bool isAsset = false)
	{
		var trans = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(name, _myBehavior._bodyTransform, true, setTime, isAsset);
		if (trans == null)
		{
			return null;
		}
		return trans.gameObject;
	}

	public GameObject StartEffectFoot(string name, bool setTime = true, bool isAsset = false)
	{
		var trans =
			SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(name, _effectRoot,
				_myBehavior._material.IsPlayerDirection(), setTime, isAsset);
		if (trans == null)
		{
			return null;
		}
		// No position offset here; the effect is tilted around the X axis by the character
		// manager's rotate angle.
		var rot = Quaternion.AngleAxis(SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate, new Vector3(1.0f, 0.0f, 0.0f));
		trans.localRotation = rot;
		return trans.gameObject;
	}
}
