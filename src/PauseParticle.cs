/*
 * While PauseManager reports a pause, steps particle systems that are already playing by the pause
 * delta time. It covers this object alone or, with _includeChildren set, all systems below it,
 * inactive ones included.
 */
using UnityEngine;

/// <summary>
/// ポーズ中でも原則パーティクルを再生する 
/// </summary>
public class PauseParticle : MonoBehaviour {

	[SerializeField][PropertyLabel("子供にも適用")] bool _includeChildren = false;		// 子供にも適用

	ParticleSystem[]	_particles;
	ParticleSystem		_particle;

	#region	カスタマイズ用

	/// <summary>
	/// 子供にも適用するフラグを立てる
	/// </summary>
	public void	SetIncludeChildren()
	{
		_includeChildren	= true;

		_particles			= GetComponentsInChildren<ParticleSystem>( true );
	}

	#endregion

	void Awake () { 

		if( _includeChildren )
			_particles		= GetComponentsInChildren<ParticleSystem>( true );
		else
			_particle		= GetComponent<ParticleSystem>();

	}
	
	void Update () {
	
		if( PauseManager.IsPause )
		{
			var dt = PauseManager.GetDeltaTime();

			// 子供も対象
			if( _particles != null ){

				foreach( ParticleSystem particle in _particles ) {

					if( particle.isPlaying ){
						// Shortens the start delay by the step, then simulates dt without a
						// restart. Children are passed false because each listed system is stepped
						// by itself.
						particle.startDelay -= dt;
						particle.Simulate(dt, false, false);
						particle.Play(false);
					}
				}
			}
			// 自状態
			else if( _particle != null	&& _particle.isPlaying ){
				_particle.startDelay -= dt;
				_particle.Simulate(dt, false, false);
				_particle.Play(false);
			}
		}
	}
}
