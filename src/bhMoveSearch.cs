/*
 * Moves toward a character found by SearchTarget, which subclasses may override. Shooter-moving
 * characters keep their x position, only line up on the target's row, and enter only when the
 * target is on another row. Other characters chase the target and search again every 3 s or when
 * it becomes untargetable. The task ends at once when the continue state is Rush.
 */
using UnityEngine;

public class bhMoveSearch : bhMoveBase {

	CharaBehavior _targetChara = null;

	float _researchTime;

	bool _forceEnd = false;
	
	public bhMoveSearch(CharaBehavior chr) : base(chr)
	{
		mode = BehaviorState.MoveSearch;
	}

	/// <summary>
	/// ビヘイビア終了.
	/// </summary>
	public override void FinishTask()
	{
		_targetChara = null;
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

        // Execute keeps using the target found here, and FinishTask clears it.
        _targetChara = SearchTarget();
        
		// With parameters, entry succeeds once the base check passes, even if no target was found.
		if(_param != null)
		{
			//パラメータ有りの場合は何とかして探すだけ.
			return true;
		}

		if(_targetChara != null)
		{
			if(!_chara.IsShooterMove())
			{
				return true;
			}
			else
			{
				
				if(_targetChara.GroundZ() != _chara.GroundZ())
				{
					return true;
				}
			}

		}
		// Without parameters, entry fails when no target is found or when a shooter is already on
		// the target's row.
		return false;
	}

	/// <summary>
	/// ビヘイビア開始.
	/// </summary>
	public override void StartTask()
	{
		_researchTime = 3.0f;
		_chara.SetMotion(CharaMotionType.Walk, 1.0f, 0);

		_forceEnd = ContinueState == BehaviorState.Rush;
	}

	/// <summary>
	/// ビヘイビア実行.
	/// TRUEを返すまで継続.
	/// </summary>
	public override bool Execute()
	{

		if(_forceEnd)
		{
			return true;
		}
        
		if(_chara.IsShooterMove())
		{
			// Shooters never search again, so losing the target ends the move.
			if(_targetChara == null || !_targetChara.IsTargetable())
			{
				return true;
			}
			// Z軸を固定する.
			Vector3 tempPos = _chara._transform.position;
			// Only z snaps to the target row; x stays at the current position.
			tempPos.z = GroundManager.GetPosZ(_targetChara.GroundZ());
			SetTarget(tempPos);
		}
		else
		{
			bool bResearch = false;
			_researchTime -= Time.deltaTime;
			if(_researchTime <= 0)
			{
				bResearch = true;
			}
			if(_targetChara == null || !_targetChara.IsTargetable())
			{
				bResearch = true;
			}

			if(bResearch)
			{
                _targetChara = SearchTarget();
				_researchTime = 3.0f;
			}

			if(_targetChara == null)
			{
				return true;
			}
			SetTarget(_targetChara._transform.position);
		}

		return ExecuteMoveCollision(null, 1.0f);
	}

    /// <summary>
    /// 検索対象.
    /// </summary>
    protected virtual CharaBehavior SearchTarget()
    {
        return SearchTargetFromParam();
    }
}
