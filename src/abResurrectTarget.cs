
/// <summary>
/// Looks up the target once at construction through FindChara, using the owner's type and Param int
/// 1. Whenever the timer has run out and the owner is alive, it checks that the owner has at least
/// Param float 2 of max HP as hit points, and that the target is neither alive nor active. It then
/// revives the target through ReqResurrect, passing Param float 0 and int 0, provided its bhDead
/// ResurrectCount is below Param int 2. A revival increments that count and subtracts the HP cost
/// from the owner. The timer starts at zero and is pushed back by Param float 1 whenever the target
/// is in that dead state, even if no revival happened.
/// </summary>
public class abResurrectTarget : abBase
{
    private float _timer;
    private CharaBehavior _target;
	
	public abResurrectTarget(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
		_target = SingletonMonoBehaviour<CharacterManager>.Instance.FindChara(_chara._type, Param.GetInt(1));
	}
	
	public override void Update()
    {
        if (!_chara.IsAlive()){ return; }
		
        _timer -= UnityEngine.Time.deltaTime;
        if(_timer > 0){ return; }

        var cost = UnityEngine.Mathf.FloorToInt(_chara._param.hpMax * Param.GetFloat(2));
        if(_chara._param.hp <  cost){ return; }
        
        if(_target != null && !_target.IsAlive() && !_target.IsActive())
		{
			var behavior = _target.GetBehavior<bhDead>();
			if(behavior != null)
			{
				if(behavior.ResurrectCount < Param.GetInt(2))
                {
                    _target.ReqResurrect(Param.GetFloat(0), Param.GetInt(0), false);
                    behavior.ResurrectCount ++;
			        _chara._param.hp -= cost;
                }
            }
            _timer += Param.GetFloat(1);
        }
	}
}
