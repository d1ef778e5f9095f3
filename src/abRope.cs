/*
 * Hooks a distant enemy with a chain and pulls it in. CheckEntry picks a target between Param
 * float 1 and float 2 distance, and only while the owner is idle or walking with no near enemy.
 * StartTask decides whether the target can be dragged: it must be of human job type and lack the
 * GuardRope flag. Once the animation event sets _attackReq, Execute stretches the chain for 0.2 s.
 * For the rest of the animation it deals one hit and then either drags the target in at full chain
 * length or retracts the chain. After that it clears the effect and waits out the cool time.
 * UpdateEffect creates the effect on first use, then aims, stretches and places it between an
 * anchor beside the owner and the target.
 */
using System.Collections.Generic;
using UnityEngine;

public class abRope : abActionBase
{
    /// <summary>
    /// The chain's anchor is offset from the owner along x, mirrored by facing.
    /// </summary>
    private const float OffsetX = 1.2f;
    /// <summary>
    /// At 5 per second, _stretchTime reaches 1 after 0.2 s.
    /// </summary>
    private const float StretchSpeed = 5f;
    /// <summary>
    /// Texture repeats per unit of chain length, so the links keep their size as the chain
    /// stretches.
    /// </summary>
    private const float ChainTextureRepeatNum = 5f;
    
	private CharaBehavior _target;
	private bool _canHit;
    private bool _bAttack;
    private bool _pullStart;
    private float _pullMaxTime;
    private float _pullTime;
    private float _timeCounter;
    private bool _attackReq;
    private Vector3  _startPos;
    private Transform _effect;
    private Transform _hook;
    private Transform _chain;
    private MeshRenderer _chainMesh;
    private float     _stretchTime;
    

	public abRope(CharaBehavior chr, AbilityEffect ability) : base(chr, ability)
    {
	}
	
	public override bool CheckEntry()
	{
        //出現敵もアビリティ抜け
        if (_chara.GetNearEnemy() != null){ return false; }

		//何か別の攻撃中はアビリティ抜け
		if (_chara._duringAttack){ return false; }
		
		//盲目
		if (_chara._status.IsBlind()){ return false; }

        //移動中と待機中だけアビリティ発動
        CharaMotionType motion = _chara.GetMotion();
        if (!(motion.IsWalk() || motion.IsWait())) { return false; }
        
        // Storing the result keeps the chosen target for StartTask; the return value alone would
        // not be enough.
        var attackTarget = GetAttackTarget();
        if (attackTarget != null)
        {
            _target = attackTarget;
			_chara.SetAttackTarget(_target);
            return true;
        }

		return false;
	}
	
    public override void StartTask()
    {
        base.StartTask();

		_timeCounter  = 0;
		_stretchTime  = 0;
		_attackReq    = false;
		
		_canHit       = false;
		_bAttack      = false;
		_pullStart    = false;
		
        SetMotion(0, 0);
		
		if (_target != null)
		{
            _startPos = _target._transform.position;
			_chara._material.InitDirection(_startPos);
            
            // Resetting the draggable target's movement stops its own motion before Execute starts
            // moving it.
            _canHit = _target._param.jobType.IsHuman() && !Constants.GetGuardFlag(_target.GetGuardFlag(), GuardFlag.GuardRope);
            if(_canHit){ _target._move.Reset(); }
		}
    }

    public override void FinishTask()
    {
        base.FinishTask();
        
		_target = null;
        ClearEffect();
    }
    
    public override void ExecActionEvent()
    {
        // Until this animation event fires, Execute only advances _timeCounter.
        _attackReq = true;
    }

	public override bool Execute()
	{
	    if (base.Execute()){ return true; }

	    _timeCounter += UnityEngine.Time.deltaTime;

        if (!_attackReq){ return false; }

        if (_target == null || !_target.IsTargetable())
		{
			//攻撃対象がいなくなったら終わる
            return true;
        }
        
        _stretchTime += StretchSpeed * UnityEngine.Time.deltaTime;
        _stretchTime = UnityEngine.Mathf.Min(_stretchTime, 1);
        
        if (_stretchTime < 1)
        {
            UpdateEffect(_stretchTime);
        }
        else if (_timeCounter < _animationTime)
		{
            if (_pullStart == false)
            {
                _pullTime = 0;
                // The pull window is the animation time left when stretching completes. Example: a
                // 1.5 s animation with stretching done at 0.6 s leaves 0.9 s, so rate runs from 0
                // to 1 over that window.
                _pullMaxTime = _animationTime - _timeCounter;
                _pullStart = true;
            }
            _pullTime += UnityEngine.Time.deltaTime;

            // _bAttack limits the damage and the reaction to a single hit per use.
            if (!_bAttack && _target != null && _target.IsTargetable())
            {
                int attack = GetAttack();
                int fixAttack = GetFixAttack();
				if (attack > 0 || fixAttack > 0)
				{
					_chara.Attack(DamageType.Skill, _target, attack, 0, 0, 0, fixAttack);
				}
                if (_canHit)
                {
                    _target.ReqReaction( bhReaction.eReactionType.Action, CharaMotionType.DamageS, 1 );
                }
                _bAttack = true;
            }

            float rate = _pullTime / _pullMaxTime;
            
            //彼の武器を小さく
            if (_hook != null && rate > 0.5f)
            {
                // The hook keeps full size until rate 0.5, then shrinks to zero at rate 1; at rate
                // 0.75 its scale is 0.5.
                float scale = 1 - (rate-0.5f) * 2;
                _hook.localScale = new Vector3(scale, scale, scale);
            }

            if (_canHit)
            {
                var start = _target._transform.position;
                var addpos = new Vector3((_chara._material.IsPlayerDirection() ? -OffsetX : OffsetX), 0, 0);
                var end = _chara._transform.position + addpos;

                float sec = Param.GetFloat(3);
                // Start is re-read every frame, so each frame moves the target by sec × rate of
                // its remaining gap to the anchor. Lerp clamps its factor to 1, so once sec × rate
                // reaches 1 the target snaps to the anchor.
                Vector3 pos = Vector3.Lerp(start, end, sec * rate);
                            
                _target._move.MoveTo(pos, true);
                UpdateEffect(1);
            }
            else
            {
                // A target that cannot be dragged gets no movement; the chain shrinks from full
                // length to zero over the pull window instead.
                UpdateEffect(1 - rate);
            }
        }
		else
		{
			// Called on every cool-time frame; after the first call it does nothing because
			// _effect is already null.
			ClearEffect();
			if(_coolTime > 0)
			{
				_coolTime -= UnityEngine.Time.deltaTime;
			}
			else
			{
				return true;
			}
		}
		
		return false;
    }


	/// <summary>
	/// Considers candidates in the order FindNear returns them within max distance. It returns the
	/// first one that IsAttackTarget accepts; failing that, it returns the first candidate that
	/// passed every filter. A targetable provoke target filters out every other candidate, and a
	/// player owner only considers its _enemyTarget. It returns null when nothing passes.
	/// </summary>
	private CharaBehavior GetAttackTarget()
	{
		CharaBehavior target = null;

        float attackMinDist = Param.GetFloat(1);
        float attackMaxDist = Param.GetFloat(2);

        List<BattleUtil.Pair<CharaBehavior, float>> pair = SingletonMonoBehaviour<CharacterManager>.Instance.FindNear(_chara, _chara._type.GetOpposition(), attackMaxDist);
        foreach (var p in pair)
        {
            //強制ターゲット
            if (_chara._provokeTarget != null && _chara._provokeTarget.IsTargetable() && _chara._provokeTarget != p.Chara)
            {
                continue;
            }
            
            //距離が近すぎて攻撃に繋がらない
            if (p.Length < attackMinDist)
            {
                continue;
            }

            //行動中は気絶とか、攻撃中のときだけ。攻撃の最後に終わりたいから。
            CharaMotionType motion = p.Chara._motion.GetMotionType();
            if (!(motion.IsAttack() || motion.IsWalk() || motion.IsWait() || motion.IsDamage()))
            {
                continue;
            }
            
            //敵を攻撃するのは、ターゲットの条件付きでエネミータゲットにしている場合のみ
            if (_chara._type.IsPlayer() && p.Chara != _chara._enemyTarget)
            {
                continue;
            }

            if (_chara.IsAttackTarget(p.Chara))
            {
                return p.Chara;
            }
            
            if (target == null)
            {
                target = p.Chara;
            }
        }

        return target;
	}
    
    private void UpdateEffect(float rate)
    {
        if (_effect == null)
        {
            _effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(GetLogicEffect(0), null, _chara._material.IsPlayerDirection(), false, true);
            _hook = _effect.FindChild("eff_hook_a");
            _chain = _effect.FindChild("coil_chain_a");
            if (_chain != null){ _chainMesh = _chain.GetComponent<MeshRenderer>(); }
        }
        
        Vector3 self = _chara._transform.position;
        self.x += (_chara._material.IsPlayerDirection() ? -OffsetX : OffsetX);

        Vector3 dist = _target._transform.position - self;
        // The chain length is the anchor-to-target distance scaled by rate, so 0 is fully
        // retracted and 1 reaches the target.
        float len = (dist * rate).magnitude;
        
        if(_chain != null && _chainMesh != null)
        {
            _chain.SetLocalScaleX(len);
            // Example: a chain length of 2 gives 10 texture repeats along the chain.
            _chainMesh.material.SetTextureScale("_MainTex", new Vector2(1, len * ChainTextureRepeatNum));
        }
        
        Vector3 euler = new Vector3(0, 0, 0);
        // The yaw is measured from the -x axis toward the target.
        float angle = WcMath.GetAngleY(new Vector3(-1, 0, 0), dist);

        euler.y = angle;
        _effect.localRotation = Quaternion.Euler(euler);
        
        //チェーンの傾き
        if (_hook != null)
        {
            // With a hook, the tilt is multiplied on the right, so it turns about the effect's own
            // x axis after the yaw, and its sign follows facing.
            float rotate = _chara._material.IsPlayerDirection() ? SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate : -SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate;
            var rotation = Quaternion.AngleAxis(rotate, new Vector3(1, 0, 0));
            _effect.localRotation *= rotation;
        }
        else
        {
            var rotate = SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate;
            var rotation = Quaternion.AngleAxis(rotate, new Vector3(1, 0, 0));
            // Without a hook, the tilt is multiplied on the left, so it turns about the parent's x
            // axis, and its sign ignores facing.
            _effect.localRotation = rotation * _effect.localRotation;
        }
        
        // The target position minus dist × (1 - rate) equals the anchor plus dist × rate, so the
        // effect sits rate of the way toward the target, lifted 1 on y and shifted -0.3 on z.
        _effect.position = _target._transform.position - dist * (1-rate) + new Vector3(0, 1, -0.3f);
    }

    private void ClearEffect()
    {
        if (_effect != null)
        {
		    UnityEngine.Object.Destroy(_effect.gameObject);
		    // Dropping every reference makes the next UpdateEffect spawn a fresh effect.
		    _effect = null;
		    _chain = null;
		    _chainMesh = null;
		    _hook = null;
        }
    }

    public override void RequestMove(bool isEnemyTarget, bool isAuto)
    {
        // A move request cancels the action only once cancel time is spent and the animation is
        // over, so in practice only during the cool time.
        if (_cancelTime <= 0 && _timeCounter >= _animationTime)
        {
            _isCanceled = true;
        }
    }
}
