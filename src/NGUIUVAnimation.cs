/*
 * Scrolls the UV rectangle of the attached UITexture at a constant rate, using either normal frame
 * time or PauseManager's delta time.
 */
using UnityEngine;

/// <summary>
/// UIを使った場合のUVアニメーション
/// このクラスがアタッチされているUITextexのUVを指定のスピードで変更し続ける
/// </summary>
public class NGUIUVAnimation : MonoBehaviour {
	public float		scrollSpeedU = -0.2f;	// UVアニメーションのスクロールスピードU
	public float		scrollSpeedV = 0.03f;	// UVアニメーションのスクロールスピードV
	
	private Vector2		offset;
	private UITexture	_texture;		// このスクリプトをアタッチしているUITextureComponent

	public	bool		_onEnableResetTimecount = false;
	private float 		_timeCount;			// アニメーションタイマー

	public	bool		isAuto = true;	// 通常のdeltaTimeで更新するか(falseならポーズ用のdeltaTimeで更新)

    void Awake () {
		_texture = GetComponent<UITexture>();
	}

    void OnEnable () {
		// Without this flag, re-enabling resumes from the stored time.
		if( _onEnableResetTimecount ){
			_timeCount = 0f;
		}
    }

    void Update () {

		if( isAuto ){
			UpdateImpl (Time.deltaTime);
		}
		else{
			UpdateImpl (PauseManager.GetDeltaTime());
		}
	}

	private void UpdateImpl( float time ){
		if (_texture != null) {
			//UVアニメーションの処理　1でかけてるのはFmodの値を使って1を超えたら最初から動かすため
			offset.x = (1f * _timeCount * scrollSpeedU) % 1;
			// The C# remainder keeps the sign, so with speed -0.2 at time 6 the offset is -1.2 % 1
			// = -0.2.
			offset.y = (1f * _timeCount * scrollSpeedV) % 1;

			Rect	uvRect = _texture.uvRect;	// structである為変数
			uvRect.x = offset.x;
			uvRect.y = offset.y;
			_texture.uvRect = uvRect;

			// The timer advances after the offset is applied, so each frame shows the offset for
			// the time before it.
			_timeCount	+= time;
		}
	}
}
