/// <summary>
/// Tracks how long the owner has been walking and how far it has moved, and turns both into rush
/// bonuses. At construction, the owner's move distance is clamped down to rushDistance. Update
/// swaps the rush effect when the distance crosses Param float 3 and then float 4. The public
/// getters return attack rate, attack down and push power tiered by those same distances, plus a
/// move speed that grows with walking time.
/// </summary>
public class abRiderSpear : abBase
{
    public float _moveTime;
    public float _prevMoveDistance;
	
	public abRiderSpear(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
		if (chr._param.rushDistance < _chara._move._moveDistance)
		{
			_chara._move._moveDistance = chr._param.rushDistance;
		}
	}
	
	public override void Update()
	{
		// Any frame not spent walking resets the walking time, so speed build-up starts over.
		if (_chara.GetMotion().IsWalk()){ _moveTime += UnityEngine.Time.deltaTime; }
		else 							{ _moveTime = 0; }
		
		if(_chara.IsRiderRush())
		{
			var dist = _chara._move._moveDistance;
			var dist1 = GetAttackUpDistance1();
			var dist2 = GetAttackUpDistance2();
			
			// Comparing against the previous frame's distance catches the single frame where a
			// threshold is crossed, so each effect switch happens once. The farther threshold is
			// tested first, so a jump past both picks effect 1.
			if     (_prevMoveDistance < dist2 && dist2 < dist){ _chara._effect.ChangeRush(Motion.logic_effect[1]); }
			else if(_prevMoveDistance < dist1 && dist1 < dist){ _chara._effect.ChangeRush(Motion.logic_effect[0]); }
		}
		_prevMoveDistance = _chara._move._moveDistance;
	}
	
	
	
	private float GetAttackUpDistance1()
	{
		return Param.GetFloat(3);
	}
	
	private float GetAttackUpDistance2()
	{
		return Param.GetFloat(4);
	}


	public float GetAttackRate()
	{
		var dist = _chara._move._moveDistance;
		// The comparisons are strict, so a distance exactly at a threshold stays in the lower
		// tier.
		if     (GetAttackUpDistance2() < dist){ return Param.GetFloat(7); }
		else if(GetAttackUpDistance1() < dist){ return Param.GetFloat(6); }
		else { return Param.GetFloat(5); }
	}
	
	public int GetAttackDown()
	{
		var dist = _chara._move._moveDistance;
		// Attack down and push power apply only in the top tier, beyond float 4.
		if(GetAttackUpDistance2() < dist){ return Param.attack_down; }
		else { return 0; }
	}
	
	public float GetPushPower()
	{
		var dist = _chara._move._moveDistance;
		if(GetAttackUpDistance2() < dist){ return Param.push_power; }
		else { return 0; }
	}
	
	public float GetMoveSpeed()
	{
		// Example: float 0 at 2, float 1 at 0.5 and cap float 2 at 1; after 3 s of walking the
		// bonus is 1.5, capped to 1, giving speed 3.
		var rate = Param.GetFloat(1) * _moveTime;
		rate = UnityEngine.Mathf.Min(rate, Param.GetFloat(2));
		return Param.GetFloat(0) + rate;
	}
	
	public bool IsMaxRush()
	{
		return GetAttackUpDistance2() < _chara._move._moveDistance;
	}
}
