/*
 * Breaks enemy rock bullets. CheckEntry starts the action when it is requested or when any
 * opposing Rock bullet is within 5 units on the ground plane. During the animation, Execute
 * destroys at most one Rock bullet per frame within 3 units and plays a breaking sound. After the
 * animation it runs down the cool time and then reports completion.
 */
using UnityEngine;
using static Sound;

public class abRockBreak : abActionBase
{
	private float _timeCounter;
	
	public abRockBreak(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
	{
	}

	public override bool CheckEntry()
	{
		if (_abilityRequest)
        {
			return true;
		}
		
		var bullets = SingletonMonoBehaviour<BulletManager>.Instance.GetBullets(_chara._type.GetOpposition());
		
		// This value is compared with sqrMagnitude, so 25 means a radius of 5; height is ignored
		// because y is zeroed.
		const float dist = 25;
		foreach(var bullet in bullets)
		{
			if (bullet.MyBulletType != Bullet.BulletType.Rock) { continue; }
			
			Vector3 temp = bullet.cachedTransform.position - _chara._transform.position;
			temp.y = 0;
			if (temp.sqrMagnitude <= dist)
			{
				return true;
			}
		}
		
		return false;
	}
	
    public override void StartTask()
    {
        base.StartTask();
		
		_timeCounter = 0;
		_chara._material.InitDirection(_chara._type, true);
		SetMotion(0, 0);
    }

    public override void FinishTask()
    {
        base.FinishTask();
    }

    public override void ExecActionEvent()
    {
    }

	public override bool Execute()
	{
	    if (base.Execute()){ return true; }
		
		_timeCounter += UnityEngine.Time.deltaTime;
		if (_timeCounter < _animationTime)
		{
		    var bullets = SingletonMonoBehaviour<BulletManager>.Instance.GetBullets(_chara._type.GetOpposition());
		    
		    // Here the radius is 3 (the square root of 9), and y is not zeroed, so height
		    // difference counts, unlike in CheckEntry.
		    const float dist = 9;
		    foreach(var bullet in bullets)
		    {
		        if (bullet.MyBulletType != Bullet.BulletType.Rock) { continue; }
		    
		        Vector3 temp = bullet.cachedTransform.position - _chara._transform.position;
		        
		        if (temp.sqrMagnitude <= dist)
		        {
		            bullet.AttackedDestroy();
		            SE.PlaySE("SE_ENEMY_ROCK_BROKEN");
					
			        // Returning right after the first hit limits destruction to one rock per
			        // frame.
			        return false;
		        }
		    }
		}
		else if(_coolTime > 0)
		{
			// The cool time only starts draining once _timeCounter has passed the animation time.
			_coolTime -= UnityEngine.Time.deltaTime;
		}
		else
		{
			return true;
		}
		
		return false;
    }
}
