/*
 * Walks the character back to the placement cell in _enemyInfo, recomputing the target every
 * frame, and restores its facing when the task finishes. A positive parameter 1 sets a give-up
 * time in battle seconds, after which the move ends.
 */
using UnityEngine;

public class bhMoveToDefault : bhMoveBase
{
	float _giveupTime = 0;

	public bhMoveToDefault(CharaBehavior chr) : base(chr)
	{
		mode = BehaviorState.MoveToDefault;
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
		float giveUp = GetFloat(1);
		// A continued move keeps the deadline set when the move first started.
		if(!Continue && (0 < giveUp))
		{
			_giveupTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + giveUp;
		}
	}

	/// <summary>
	/// ビヘイビア終了.
	/// </summary>
	public override void FinishTask()
	{
		// Facing is reset whether the character arrived or gave up.
		_chara._material.SetDirection(_chara._type);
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

		Vector3 pos = Vector3.zero;
		// Without enemy info, the target falls back to the world origin.
		if(_chara._enemyInfo != null)
		{
			pos = GroundManager.GetPos(_chara._enemyInfo.px, _chara._enemyInfo.pz);
		}
		
		SetTarget(pos);

		return ExecuteMove(1.0f);
	}
}
