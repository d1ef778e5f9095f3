/*
 * Builds the runtime object for one ability effect of a character. Initialize stores the ability
 * info, effect parameters and parent character, adds an AI state to the character when the effect
 * type is an action, and then asks Create for the matching ability object. That object receives
 * this instance, so it can read the fields stored here. Initialize must run before _ability or _ai
 * is used, and _ai stays null for types that are not actions.
 */
using UnityEngine;

public class AbilityEffect
{
	public bool _isStart;
	public AbilityInfo _info;
	public abilityEffectParameter _param;
	public CharaBehavior _parent;

	public abBase _ability;
	public CharaBehavior.AIPatternWork _ai;

	public void Initialize(AbilityInfo info, abilityEffectParameter param, CharaBehavior chara, CharaBehavior parent)
	{
		_info = info;
		_param = param;
		// Only parent is kept in a field; chara, which receives the AI state and the ability
		// object, is used during Initialize and not stored here.
		_parent = parent;

		if (AbilitySkillTypeExt.IsAction(param.ability_effect_type))
		{
			// This runs before Create, so _ai is already assigned when the ability object is
			// constructed with this instance.
			_ai = chara.AddAIState(param.ability_effect_type);
		}

		_ability = Create(chara);
	}

	/// <summary>
	/// Maps the effect type to its ability class. A type with no case here and no attack flag gives
	/// null, so code that uses _ability must allow for that.
	/// </summary>
	private abBase Create(CharaBehavior chara)
	{
		abBase result = null;
		AbilitySkillType type = _param.ability_effect_type;

		switch (type)
		{
			case AbilitySkillType.CounterAction: result = new abCounter(chara, this); break;
			case AbilitySkillType.RejectAction: result = new abReject(chara, this); break;
			case AbilitySkillType.ProvokeAction: result = new abProvoke(chara, this); break;
			case AbilitySkillType.PatienceAction: result = new abPatience(chara, this); break;
			case AbilitySkillType.DashAction: result = new abDash(chara, this); break;
			case AbilitySkillType.JumpAttackAction: result = new abJumpAttack(chara, this); break;
			case AbilitySkillType.BackStepAction: result = new abBackStep(chara, this); break;
			case AbilitySkillType.DanceAction: result = new abDance(chara, this); break;
			case AbilitySkillType.SupportShotAction: result = new abSupportShot(chara, this); break;
			case AbilitySkillType.RockBreakAction: result = new abRockBreak(chara, this); break;
			case AbilitySkillType.ShieldAction: result = new abShield(chara, this); break;
			case AbilitySkillType.HealAction: result = new abHeal(chara, this); break;
			case AbilitySkillType.DashAttackAction: result = new abDashAttack(chara, this); break;
			case AbilitySkillType.RopeAction: result = new abRope(chara, this); break;
			case AbilitySkillType.Regenerate: result = new abRegene(chara, this); break;
			case AbilitySkillType.AlwaysHeal: result = new abAlwaysHeal(chara, this); break;
			case AbilitySkillType.ResurrectTarget: result = new abResurrectTarget(chara, this); break;
			case AbilitySkillType.SuicideBomb: result = new abSuicideBomb(chara, this); break;
			case AbilitySkillType.MoveShot: result = new abMoveShot(chara, this); break;
			case AbilitySkillType.RushSpear: result = new abRiderSpear(chara, this); break;
			case AbilitySkillType.Berserk: result = new abBerserk(chara, this); break;
			case AbilitySkillType.Funnel: result = new abFunnel(chara, this); break;
			case AbilitySkillType.AuraChange: result = new abAuraChange(chara, this); break;
			case AbilitySkillType.BgmChange: result = new abBgmChange(chara, this); break;
			case AbilitySkillType.ParamUpEnemyCount: result = new abEnemyCount(chara, this); break;
			case AbilitySkillType.AlwaysBadStatus: result = new abAlwaysBadStatus(chara, this); break;
			case AbilitySkillType.SlipDamage: result = new abSlipDamage(chara, this); break;
			case AbilitySkillType.RangeSlipDamage: result = new abRangeSlipDamage(chara, this); break;
			case AbilitySkillType.RangeParamUp: result = new abRangeParamUp(chara, this); break;
			case AbilitySkillType.HitUp: result = new abHitUp(chara, this); break;
			case AbilitySkillType.Boomerang: result = new abBoomerang(chara, this); break;
			default: break;
		}

		// Checked after the switch, so for any type where IsAttack is true the result is an
		// abAttack, even if a case above already built something else.
		if (AbilitySkillTypeExt.IsAttack(type))
		{
			result = new abAttack(chara, this);
		}

		return result;
	}
}
