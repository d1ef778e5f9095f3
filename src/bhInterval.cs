/*
 * Plays the wait motion until a fixed number of seconds of battle time has passed.
 */
using UnityEngine;

public class bhInterval : bhBase
{
	float _waitTime;
	bool _isFinish = true;

	public bhInterval(CharaBehavior chr, float waitTime) : base(chr)
	{
		mode = BehaviorState.Interval;
		_waitTime = waitTime;
	}

	/// <summary>
	/// 実行判定.
	/// </summary>
	public override bool CheckEntry()
	{
		if(_isFinish)
		{
			// The deadline is set only after the previous wait has finished, so re-entry during a
			// wait keeps the original deadline.
			_ctr = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() + _waitTime;
			_isFinish = false;
		}
		return true;
	}

	/// <summary>
	/// ビヘイビア開始.
	/// </summary>
	public override void StartTask()
	{
		_chara.SetMotion(CharaMotionType.Wait, 1.0f, 0);
	}

	/// <summary>
	/// ビヘイビア実行.
	/// TRUEを返すまで継続.
	/// </summary>
	public override bool Execute()
	{
		if(_ctr < SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime())
		{
			// Resetting the flag lets the next CheckEntry start a new wait.
			_isFinish = true;
			return true;
		}
		return false;
	}
}
