/// <summary>
/// While the owner is alive, it damages the owner every Param float 2 seconds by float 0 of max HP.
/// The damage is cut so HP never drops below float 1 of max HP. If HP is already at or below that
/// threshold, the tick returns before resetting the timer, so it is retried every frame. Example:
/// hpMax 500 with fractions 0.1 and 0.3 gives threshold 150; at hp 180 the damage is cut from 50 to
/// 30.
/// </summary>
public class abSlipDamage : abBase
{
    private float _time;
    private float _timeMax;
    
    public abSlipDamage(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
		_timeMax = Param.GetFloat(2);

		_time = _timeMax;
	}
	
	public override void Update()
    {
        if (!_chara.IsAlive()){ return; }
        
        _time -= UnityEngine.Time.deltaTime;
        
        if (_time <= 0)
        {
            var damage = (int)(_chara._param.hpMax * Param.GetFloat(0));
            
			var threshold = (int)(_chara._param.hpMax * Param.GetFloat(1));
			if (_chara._param.hp <= threshold){ return; }
			
			if (_chara._param.hp-damage < threshold)
			{
				damage = _chara._param.hp - threshold;
				if (damage <= 0){ return; }
			}

			CharaBehavior.AttackOther(DamageType.Normal, _chara, damage, 0, 0, 0, 0);

            _time = _timeMax;
		}
	}
}
