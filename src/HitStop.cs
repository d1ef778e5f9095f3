/*
 * Performs a hit stop: Pause pauses the battle, hands the character's motion and the effect's
 * particles to a private PauseUpdater, zooms the camera and starts the updater. Update ticks it
 * and unpauses the game once it finishes.
 */
using UnityEngine;

public class HitStop : SingletonMonoBehaviour<HitStop>
{
	bool					_isFinished;			// 終了フラグ.
	PauseUpdater _pauseUpdater = new PauseUpdater();	// PauseUpdaterのインスタンス.
	
	/// <summary>
	/// 終了しましたか.
	/// </summary>
	public bool IsFinished()
	{
		return _isFinished;
	}
	
	/// <summary>
	/// ヒットストップ開始.
	/// </summary>
	public void Pause(CharaBehavior chara, GameObject effect, float time)
	{
		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(true, true);
		
		// Cleared first so motions and particles from an earlier hit stop are dropped.
		_pauseUpdater.Clear();

		chara._motion.SetPauseUpdater(_pauseUpdater);
		_pauseUpdater.AddParticles(effect);

		Vector3 clampedPos = BattleUtil.ClampZoom(chara._transform.position);

		SingletonMonoBehaviour<CameraManager>.Instance.SetZoom(clampedPos, time, 0.1f, 30.0f);

		_pauseUpdater.Start(time, 0f, 1f);
		
		_isFinished = false;
	}
	
	void Update()
	{
		if(_isFinished)
			return;
		_pauseUpdater.Update();
		if(_pauseUpdater.IsFinished())
		{
			SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(false, true);
			_isFinished = true;
		}
	}
}
