/*
 * A boss burst: plays a skill motion and makes the character invincible. Once elapsed time passes
 * parameter 0, it knocks back every opposing character in range and may heal itself. The task ends
 * when elapsed time passes parameter 1, which is also passed to the motion setup. _isFinish limits
 * the burst to once per StartTask.
 */
using System;
using UnityEngine;

public class bhBerserk : bhBase
{
	private bool _isFinish = false;

	private SkillMotion _skillMotion = new SkillMotion();

    public bhBerserk(CharaBehavior chr) : base(chr)
    {
        mode = BehaviorState.Berserk;
    }

	/// <summary>
	/// 実行判定.
	/// </summary>
	public override bool CheckEntry()
	{
		return true;
	}

	/// <summary>
	/// ビヘイビア開始.
	/// </summary>
	public override void StartTask()
	{
		_chara._material.SetDirection(_chara._type);		

		_skillMotion.Initialize(_chara, _motion, 0f, GetFloat(1), false);
		_skillMotion.Start(null);

		_ctr = 0;

		_chara.AddGuardFlag( GuardFlag.Invincible );

		_isFinish = false;
	}

	/// <summary>
	/// ビヘイビア終了.
	/// </summary>
	public override void FinishTask()
	{
		_skillMotion.Terminate();
	}

	/// <summary>
	/// ビヘイビア実行.
	/// TRUEを返すまで継続.
	/// </summary>
	public override bool Execute()
	{
		_skillMotion.Update();

		float start = GetFloat(0);
		float end = GetFloat(1);

		_ctr += Time.deltaTime;
		if(start < _ctr)
		{
			// Called every frame after the start time, but _isFinish allows only one burst.
			ExecuteKnockback();
		}

		if(end < _ctr)
		{
			return true;
		}

		return false;
	}
	/// 仙台イフリート撃破級ぶっ飛ばし処理
	public void ExecuteKnockback()
	{
		if(_isFinish)
		{
			return;
		}

		_chara._effect.StartEffect( _motion.logic_effect[0], true );
		
		_chara._material.GetDirection();

		float power = GetFloat(2);

        System.Collections.Generic.List<CharaBehavior> targetCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(_chara._type.GetOpposition());
        foreach(CharaBehavior chara in targetCharas)
		{
			if(_chara._range.IsRangeIn(_range, chara))
			{
				// Each character in range is knocked back with parameter 2's power, forced into a
				// guard reaction, and has its facing reset.
				chara._move.Knockback(power, Vector3.zero, true);
				chara.ReqReaction(bhReaction.eReactionType.Action, CharaMotionType.Guard, 1);
				chara._material.InitDirection(chara._type);
			}
		}

		// 自身も回復.
		float mul = GetFloat(3);
		// A multiplier of 0 or below skips the self heal. Parameter 6 selects the heal scope.
		if(0 < mul)
		{
			_chara.BossHeal((AbilityScopeType)GetInt(6), mul, _chara.GetAttackFlag() );
		}

		_isFinish = true;
	}


}
