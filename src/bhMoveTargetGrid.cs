/*
 * Walks the character to the cell given by parameters 0 and 1. Parameter index 1 is read both as
 * the target row and, through GetFloat, as a give-up time. When that value is positive, the move
 * ends once that many battle seconds have passed.
 */
using UnityEngine;

public class bhMoveTargetGrid : bhMoveBase
{
	float _giveupTime = 0;

	public bhMoveTargetGrid(CharaBehavior chr) : base(chr)
	{
		mode = BehaviorState.MoveTargetGrid;
	}

	/// <summary>
	/// 実行判定.
	/// </summary>
	public override bool CheckEntry()
	{
		if(!base.CheckEntry())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// ビヘイビア開始.
	/// </summary>
	public override void StartTask()
	{
		_chara.SetMotion(CharaMotionType.Walk, 1.0f, 0);
		if(_param != null)
		{
			SetTarget(GroundManager.GetPos(GetInt(0), GetInt(1)));
		}

		float giveUp = GetFloat(1);
		// The deadline is set only when not continuing, so a continued move keeps its earlier
		// deadline.
		if(!Continue && (0 < giveUp))
		{
			_giveupTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + giveUp;
		}
	}

	/// <summary>
	/// ビヘイビア実行.
	/// TRUEを返すまで継続.
	/// </summary>
	public override bool Execute()
	{
		float giveUp = GetFloat(1);
		if((0 < giveUp) && (_giveupTime < SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime()))
		{
			return true;
		}

		return ExecuteMove(1.0f);
	}

}
