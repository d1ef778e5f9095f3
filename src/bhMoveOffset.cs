/*
 * Walks the character to the cell offset from its current cell by parameters 0 and 1. The start
 * cell is adjusted so the destination stays within columns 0 to 8 and rows 0 to 4.
 */
using UnityEngine;

public class bhMoveOffset : bhMoveBase
{
    public bhMoveOffset(CharaBehavior chr) : base(chr)
    {
        mode = BehaviorState.MoveOffset;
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

        int nowX = _chara.GroundX();
        int nowZ = _chara.GroundZ();

		int x = 0;
		int z = 0;
		if(_param != null)
		{
			x = GetInt(0);
			z = GetInt(1);
		}

		// 位置補正.
		if( (nowX + x) < 0 )
		{
			nowX = -x;
		}
		else
		if( (nowX + x) >= 8 )
		{
			// At column 6 with offset 3, nowX becomes 5 and the target column is 8.
			nowX = 8 - x;
		}

		if( (nowZ + z) < 0 )
		{
			nowZ = -z;
		}
		else
		if( (nowZ + z) >= 4 )
		{
			nowZ = 4 - z;
		}

		SetTarget(GroundManager.GetPos(nowX + x, nowZ + z));
	}

}
