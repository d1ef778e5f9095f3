/*
 * Blocks hits that arrive from the side the owner is facing. When the owner can act and the hit is
 * not GuardBreak, Attacked takes the direction from the bullet's x velocity or, failing that, the
 * attacker's position. A frontal hit is reduced to 0, plays the guard effect and sets
 * _abilityRequest; CheckEntry then starts the guard action, and StartTask clears the request.
 * Laser hits spawn two extra effects at most once per 2 s, tracked by Update. Other blocked
 * bullets that are not falling have their multi-hit stopped.
 */
using UnityEngine;

public class abShield : abActionBase
{
    private bool _isEffect;
    private float _effectTimer;
	
	public abShield(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
	}
	
	public override bool CheckEntry()
	{
	    return _abilityRequest;
	}
	
    public override void StartTask()
    {
        base.StartTask();

        SetMotion(0, 0);

		_abilityRequest = false;
	}

    public override void FinishTask()
    {
        base.FinishTask();
    }

	public override bool Execute()
	{
	    if (base.Execute()){ return true; }

		_animationTime -= Time.deltaTime;
		// The animation time runs out first; only then does the cool time drain, and finishing the
		// cool time ends the task.
		if (_animationTime < 0)
		{
			_coolTime -= UnityEngine.Time.deltaTime;
			if (_coolTime <= 0){ return true; }
		}
		return false;
    }


	public override int Attacked(CharaBehavior attacker, int damage, int attackFlag, Bullet bullet)
	{
		if(!_chara.GetMotion().CanAction()){ return damage; }
        if(Constants.GetAttackFlag(attackFlag, AttackFlag.GuardBreak)){ return damage; }

        if (bullet != null)
        {
		    var direction = - bullet.Velocity.x;
    		
		    // For a player-facing owner, a bullet moving toward -x (direction > 0) hits from
		    // behind and passes. A zero x velocity is blocked for player facing but not for the
		    // other facing.
		    if (_chara._material.IsPlayerDirection() ? (direction > 0) : (direction <= 0))
		    {
			    //盾の方向じゃない
			    return damage;
		    }
		}
		else if(attacker != null)
		{
		    var direction = (attacker._transform.position - _chara._transform.position);
		    if (_chara._material.IsPlayerDirection() ? (direction.x > 0) : (direction.x <= 0))
		    {
			    //盾の方向じゃない
			    return damage;
		    }
		}
		else
		{
		    // A hit with neither a bullet nor an attacker is never blocked.
		    return damage;
		}
		
		_chara.GuardEffect(false);
		_abilityRequest = true;
	    if (Constants.GetAttackFlag(attackFlag, AttackFlag.Laser))
        {
            if (_isEffect == false)
            {
				_chara._effect.StartEffect(GetLogicEffect(0), true, true);
				_chara._effect.StartEffect(GetLogicEffect(1), true, true);
                // Update counts this down and clears _isEffect after 2 s, which allows the laser
                // effects to play again.
                _effectTimer = 2;
                _isEffect = true;
            }
        }
        else if (bullet != null && bullet.IsFall == false)
        {
            bullet.StopMultiHit();
        }
        return 0;
    }
	
	public override void Update()
	{
	    _effectTimer -= UnityEngine.Time.deltaTime;
	    if (_effectTimer < 0)
	    {
	        _isEffect = false;
	    }
    }
}
