/*
 * While PauseManager reports a pause, advances every enabled AnimationState by the pause delta
 * time so the animations keep moving. With _includeChildren set, it covers all Animations below
 * this object, inactive ones included.
 */
using UnityEngine;

/// <summary>
/// ポーズ中でもAnimation再生 
/// </summary>
public class PauseAnimation : MonoBehaviour {


	[SerializeField][PropertyLabel("子供にも適用")] bool _includeChildren = false;		// 子供にも適用

	Animation[]		_animes;
	Animation		_anime;

	#region	カスタマイズ用

	/// <summary>
	/// 子供にも適用するフラグを立てる
	/// </summary>
	public void	SetIncludeChildren()
	{
		_includeChildren	= true;

		// Once this list exists, Update uses it in place of the single component.
		_animes				= GetComponentsInChildren<Animation>( true );
	}

	#endregion

	void Awake () { 

		if( _includeChildren )
			_animes		= GetComponentsInChildren<Animation>( true );
		else
			_anime		= GetComponent<Animation>();

	}
	
	void Update () {
	
		if( PauseManager.IsPause )
		{
			var dt = PauseManager.GetDeltaTime();
			
			// 子供のAnimationComponenetも対象
			if (_animes != null) {

				foreach (Animation animation in _animes) {
					foreach( AnimationState state in animation ) {
						if(state.enabled){
							// Moving the time by hand advances the state by the pause delta.
							state.time += dt;
						}
					}
				}
			}
			// AnimationComponenet単独
			else if (_anime != null) {

				foreach ( AnimationState state in _anime ) {
					if(state.enabled){
						state.time += dt;
					}
				}
			}
		}
	}
}
