/*
 * A line attack repeated as many times as parameter 0 gives, re-arming the character's extra
 * attack before each repeat. It refuses entry when the character is not shooter-moving or has the
 * SupportShotAction or MoveShot ability.
 */
using UnityEngine;

public class bhAttackLineSimple : bhAttackLine {

	int _attackCount;

	public bhAttackLineSimple(CharaBehavior chr) : base(chr)
	{
		mode = BehaviorState.AttackLineSimple;
	}

	public override bool CheckEntry()
	{
		if(!_chara.IsShooterMove())
		{
			return false;
		}

		_exAttack = _chara._exAttack;

		if(_chara._ability.HasAbility( AbilitySkillType.SupportShotAction ) ||
			_chara._ability.HasAbility( AbilitySkillType.MoveShot ))
		{
			return false;
		}

		if(_exAttack != null)
		{
			_exAttack.CheckEntry();
		}


		_attackCount = GetInt( 0 );

		return true;
	}

	/// <summary>
	/// ビヘイビア実行.
	/// FALSEを返すまで継続.
	/// </summary>
	public override bool Execute()
	{
        bool flag = base.Execute();
		if(flag)
		{
			// With a count of 3, the first two completions restart the task and return false, and
			// the third returns true.
			if((--_attackCount) > 0)
			{
				FinishBaseTask();

				// 次の攻撃を準備する.
				_exAttack = _chara._exAttack;
				if(_exAttack != null)
				{
					_exAttack.CheckEntry();
				}

				StartBaseTask();

				return false;
			}
		}
        return flag;
    }

}
