
/// <summary>
/// While the owner is alive, counts a timer down from Param float 2. Each time it reaches zero it
/// hits every opposing character that passes the target check around the point where the owner
/// stood at construction, then restarts the timer. Each hit combines slip damage based on the
/// target's max HP, which is held above a threshold fraction of max HP, with an optional attack
/// scaled from the owner's atk that can carry stun. While Motion is set, the area effect is
/// respawned whenever it is missing. It is destroyed on Finish or at a wave interval, and a wave
/// interval also resets the timer.
/// </summary>
public class abRangeSlipDamage : abBase
{
    private float _time;
    private float _timeMax;
    private UnityEngine.Vector3 _position;
    private UnityEngine.Transform _effect;


    public abRangeSlipDamage(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
        // The position is captured only once, so the damage area and its effect stay put even if
        // the owner moves afterwards.
        _position = _chara._transform.position;
        _timeMax = Param.GetFloat(2);
        _time = _timeMax;
        StartEffect();
    }

    public override void Finish()
    {
        WcUtil.SafeDestroyGameObject(ref _effect);
    }

    public override void Update()
    {
        if (!_chara.IsAlive()){ return; }

        // Calling this every frame brings the effect back after UpdateWaveInterval destroyed it;
        // StartEffect does nothing while an effect exists.
        StartEffect();

        _time -= UnityEngine.Time.deltaTime;
        if (_time <= 0)
        {
			int stun = Param.GetInt(0);
			int fixAttack = (int)(_chara._param.atk * Param.GetFloat(3));

            System.Collections.Generic.List<CharaBehavior> list = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(_chara._type.GetOpposition());
            foreach (var obj in list)
            {
                skillRange range = Param.Range;
                // With no range, only targetability filters targets; with a range, only the range
                // test at the stored position does.
                if (range == null && obj.IsTargetable() == false){continue;}
                if (range != null && _chara._range.IsRangeIn(range, obj, _position, true, true) == false){continue;}
			

                // Example: hpMax 1000, float 0 at 0.05 and float 1 at 0.2 give slip 50 and
                // threshold 200; at hp 230 the slip is cut to 30 so HP lands exactly on 200, and
                // at hp 200 or less there is no slip.
                int slip = (int)(obj._param.hpMax * Param.GetFloat(0));
                if(slip > 0)
                {
					int threshold = (int)(obj._param.hpMax * Param.GetFloat(1));
					if (obj._param.hp <= threshold){ slip = 0; }
					else if (obj._param.hp-slip < threshold)
					{
						slip = obj._param.hp - threshold;
						if (slip <= 0){ continue; }
					}

                    if (slip > 0){ CharaBehavior.AttackOther(DamageType.Normal, obj, slip, 0, 0, 0, 0); }
                }
			
                if(fixAttack > 0 || stun > 0)
                {
                    // RejectBreak makes abReject's reflection check let this bullet-flagged attack
                    // through.
                    int attackFlag = Constants.AddAttackFlag(0, AttackFlag.IsBullet);
                    attackFlag = Constants.AddAttackFlag(attackFlag, AttackFlag.RejectBreak);
                    _chara.Attack(DamageType.Normal, obj, fixAttack, 0, 0, attackFlag, stun);
                }
            }

            _time = _timeMax;
        }
    }


	public override void UpdateWaveInterval()
	{
		WcUtil.SafeDestroyGameObject(ref _effect);
		_time = _timeMax;
	}


    private void StartEffect()
    {
        if (_effect == null && Motion != null)
        {
            _effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(GetLogicEffect(0), null, _chara._type.IsPlayer(), false, true);
            if (_effect != null)
            {
                var pos = _position;
                skillRange range = Param.Range;
                if (range != null)
                {
                    // The range's x offset is mirrored for the player side, and offset_y moves the
                    // effect along world z.
                    pos.x += _chara._type.IsPlayer() ? -range.offset_x : range.offset_x;
                    pos.z += range.offset_y;
                }
                _effect.position = pos;
            }
        }
    }
}
