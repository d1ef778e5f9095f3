// ゲーム中のパーティクルシステム用のタイミング調整用
using UnityEngine;

public class BattleEffectParticleLifeCtrl : MonoBehaviour
{
	public float _LifeTime;
	public float _LifeCount;

	public ParticleSystem _particle;

	public bool _isAuto = true;	// 自動で更新するかどうか

	/// <summary>
	/// Destroys the whole effect object once _LifeCount reaches _LifeTime. Time only counts while
	/// _particle is set and not paused, so with no particle the object is never removed here.
	/// </summary>
	private void Update()
	{
		float t_DeltaTime = Time.deltaTime;
		if (!_isAuto)
		{
			// When _isAuto is false, the delta time comes from PauseManager instead of
			// Time.deltaTime.
			t_DeltaTime = PauseManager.GetDeltaTime();
		}
		if (_particle != null && !_particle.isPaused)
		{
			_LifeCount += t_DeltaTime;
			if (_LifeCount >= _LifeTime)
			{
				GameObject.Destroy(gameObject);
			}
		}
	}
}
