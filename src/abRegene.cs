/// <summary>
/// While the owner is alive, counts down from Param float 1; each time the countdown reaches zero
/// it passes Param to the owner's AbilityHeal with the owner as the target, then restarts. The
/// countdown is frozen while the owner is dead.
/// </summary>
public class abRegene : abBase
{
    private float _regenerationTime;
    private float _regenerationTimeMax;
    
    public abRegene(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
		_regenerationTimeMax = Param.GetFloat(1);
		_regenerationTime    = _regenerationTimeMax;
	}
	
	public override void Update()
    {
        if (!_chara.IsAlive()){ return; }
        
        _regenerationTime -= UnityEngine.Time.deltaTime;
        if (_regenerationTime <= 0)
        {
            _chara._ability.AbilityHeal(Param, _chara);
            _regenerationTime = _regenerationTimeMax;
		}
	}
}
