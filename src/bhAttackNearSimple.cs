/*
 * A near attack repeated as many times as parameter 0 gives, and refused during a rider rush. A
 * character that is not shooter-moving takes its extra attack from the character. Without an extra
 * attack, the behavior picks a target instead.
 */
using UnityEngine;

public class bhAttackNearSimple : bhAttackNear {

	int _attackCount;

	public bhAttackNearSimple(CharaBehavior chr) : base(chr)
	{
		mode = BehaviorState.AttackNearSimple;
	}

	public override bool CheckEntry()
	{
		if(_chara.IsRiderRush())
		{
			return false;
		}

		if(!_chara.IsShooterMove())
		{
			_exAttack = _chara._exAttack;
		}
		_attackCount = GetInt( 0 );

		if(_exAttack != null)
		{
			_exAttack.CheckEntry();
			return true;
		}

		SetTarget();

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
			// A count of 0 or 1 ends after the first completion, because the decremented value is
			// not above zero.
			if((--_attackCount) > 0)
			{
				FinishBaseTask();

				// 次の攻撃を準備する.
				if(!_chara.IsShooterMove())
				{
					_exAttack = _chara._exAttack;
				}
				if(_exAttack != null)
				{
					_exAttack.CheckEntry();
				}
				else
				{
					SetTarget();
				}

				StartBaseTask();

				return false;
			}
		}
        return flag;
    }

}
