/*
 * Runs a character behavior by forwarding each lifecycle call to the ability whose effect type
 * matches the type given at construction. CheckEntry finds that ability and caches it in _ab, so
 * the other calls depend on a CheckEntry that returned true.
 */
using UnityEngine;

public class bhActionAbility : bhBase {
    private AbilitySkillType _type;
	private abBase _ab;

    public bhActionAbility( CharaBehavior chr, AbilitySkillType type ) : base( chr ) {
        _type = type;
		mode = BehaviorState.ActionAbility;
    }

	public override bool CheckEntry() {
		_ab = GetAbility();
		if ( _ab == null ) { return false; }
		return _ab.CheckEntry();
	}

	public override void StartTask() {
		_ab.StartTask();
	}

	public override void FinishTask() {
		_ab.FinishTask();
	}

	public override bool Execute() {
		return _ab.Execute();
	}

	public override void ExecActionEvent() {
		_ab.ExecActionEvent();
	}

	private abBase GetAbility() {
        var effects = _chara._ability.Effects;
        foreach ( var e in effects ) {
            if ( e._param.ability_effect_type == _type ) {
                return e._ability;
            }
        }
        return null;
    }
}
