/*
 * Runs a self-destruct countdown of Param float 1 seconds, shown on the owner's status gauge. The
 * bomb follows the owner's second weapon transform, and its range marker appears during the last
 * second. At zero it cancels any blow-away, damages every character of the type in Param int 1
 * inside the range around the bomb (except the owner), and shows a scaled explosion. It then hides
 * the weapon, sets the owner's HP to 0 and calls Finish. _isFinish stops later updates, and the
 * countdown pauses while the weapon transform is missing.
 */
using UnityEngine;
using static Sound;

public class abSuicideBomb : abActionBase
{
	private float _waitTime;
	private float _maxWaitTime;
	private bool _isFinish;
	
	public abSuicideBomb(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
		_waitTime = Param.GetFloat(1);
		_maxWaitTime = _waitTime;
		
		// The timer gauge is turned on here and turned off only in Finish.
		chr._statusGauge.SetEnableTimer(true);
		chr._statusGauge.SetTimer(_waitTime, _maxWaitTime, true);
	}
	
	public override void Finish()
    {
		_chara._statusGauge.SetEnableTimer(false);
		_chara._range.ClearRangeMarker();
	}
	
	public override void Update()
	{
        if (_isFinish || _chara._weaponTransform2 == null){ return; }

		//こうげき力いっぱい
		_chara._param.guardDownBonus = 1;
        
		var bombPos = _chara._weaponTransform2.position;
		_chara._range.UpdatePosition(bombPos);
		
		if (_waitTime > 0)
		{
			float old = _waitTime;
			_waitTime -= Time.deltaTime;
			
			// The range marker is shown once, on the frame the timer crosses 1 s; for example,
			// going from 1.02 to 0.99.
			if (old >= 1 && _waitTime < 1)
			{
				_chara._range.DispRange(Param.Range, bombPos);
			}
			
			_chara._statusGauge.SetTimer(_waitTime, _maxWaitTime, false);
		}
		else
		{
		    //爆死したら吹き飛び中断
		    var blow = _chara.GetBehavior();
		    if (blow != null && blow.mode == BehaviorState.exBlowAway)
		    {
                var down = (exBlowAway)blow;
                if(down != null)
                {
                    down.ForceFinish();
                }
		    }

			Explosion(bombPos);
			
			// HP is forced to 0 after the blast, and _isFinish keeps Update from running the
			// sequence again.
			_chara._param.hp = 0;
			Finish();
			_isFinish = true;
        }
	}
	
	private void Explosion(Vector3 bombPos)
	{
        int attack = GetAttack();
        float pushPower = GetPushPower();
        int attackFlag = GetAttackFlag();
        int attackDown = GetAttackDown();
        int fixAttack = GetFixAttack();

		// The target side comes from Param int 1, so it may be either side; the owner itself is
		// skipped.
		var type = (CharaType)Param.GetInt(1);
        var targets = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(type);
	    foreach (var chara in targets)
	    {
		    if (chara == _chara){ continue; }

			if (_chara._range.IsRangeIn(Param.Range, chara, bombPos, true) == false)
			{
				continue;
			}
				
			_chara.Attack(DamageType.Action, chara, attack, pushPower, attackDown, attackFlag, fixAttack);
	    }

		var obj = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect("be_exprotion_b", null, false, true, false);
        obj.localPosition = bombPos;
        var scale = 1f;
        if(Param.Range != null)
        {
            // The explosion's scale matches the range radius, or 1 when there is no range.
            scale = Param.Range.radius;
        }
        obj.localScale = new Vector3(scale, scale, scale);
	    SE.PlaySE("SE_BATTLE_EXPLOSION");
					
		// Hiding the weapon object leaves _weaponTransform2 non-null, so later updates rely on
		// _isFinish to stop.
		_chara._weaponTransform2.gameObject.SetActive(false);
	}
}
