/*
 * Flies a summon lamp icon from a start point to a gauge slot. On arrival it credits SummonManager
 * with mana and a free summon, then destroys itself. Initialize places it and plays its clip,
 * SetWaitTime can delay it, and Update lets the clip finish before moving.
 */
using UnityEngine;

public class SummonIcon : MonoBehaviour {
	public UISprite _iconSprite;
	public UITexture _iconTexture; //Mずかしアイコンを使うか否か

	public Animation _animation;
	Transform       _myTrans = null;
	Vector3         _startPos;
	int             _targetIndex = 0;
	float           _moveTime = 0.0f;
	float           _moveTimeMax = 0.0f;
	Vector3         _moveRandom;
	float           _moveWaitTime = 0.0f;
	float           _waitTime = 0.0f;

	int				addMana;		//追加されるマナ
	CharaBehavior	addChara;		//追加されるキャラ

	void Update() {

		// While _waitTime runs, nothing else happens; when it expires the sprite shows and the
		// clip replays. SetWaitTime must come after Initialize, which resets _waitTime to 0.
		if(_waitTime>0.0f) {
			_waitTime -= PauseManager.GetDeltaTime();
			if(_waitTime<=0.0f) {
				_iconSprite.gameObject.SetActive(true);
				_animation.Play ();
			}
			return;
		}

		if(_animation.isPlaying==false) {
			if ( _moveWaitTime > 0.0f ) {
				_moveWaitTime -= PauseManager.GetDeltaTime();
			} else {
				UpdateMoveAnimation();
			}
		}
	}

	/// <summary>
	/// wait付き移動.
	/// </summary>
	public void Initialize(Vector3 startPos, int index, int mana, CharaBehavior chara) {
		_myTrans = transform;
		_myTrans.position = startPos;
		_startPos = startPos;
		_targetIndex = index;
		// The flight takes 0.75 s.
		_moveTime = _moveTimeMax = 0.75f;
		_waitTime = 0.0f;

		_moveWaitTime = 0.0f;

		addMana=mana;
		addChara=chara;

				// アイコンが指定されていない場合は敵
				if (addChara == null) {
						_iconTexture.gameObject.SetActive (false);
				} else {
						Material mat = new Material(_iconTexture.material);
						Material sourceMat = TextureManager.GetMaterial(TextureManager.GetPartyCharaFaceFileName(addChara._liveWork._battleParam.cid));
						mat.SetTexture("_MainTex", sourceMat.GetTexture("_MainTex"));
						mat.SetTexture("_ChromaTex", sourceMat.GetTexture("_ChromaTex"));
						_iconTexture.material = mat;

						_iconSprite.spriteName = "btl_summonLamp_sp";
				}


		_animation.Play ();
	}

	// 時間を設定
	public void SetWaitTime( float waittime ) {
		_waitTime = waittime;
		// 時間なら、ここで隠しておきます
		if ( _waitTime > 0.0f ) {
			_iconSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 移動アニメーション.
	/// </summary>
	private void UpdateMoveAnimation() {
		// timeRate is the squared elapsed fraction. At 0.375 s of 0.75 s it is 0.25, so scale is 1
		// + 2·sin(π/4) ≈ 2.41 and linear is cos(π/8) ≈ 0.92, leaving the icon 92% at its start.
		// Scale peaks at 3 when timeRate is 0.5. The slot position is re-read every frame.
		_moveTime -= PauseManager.GetDeltaTime();
		// ゲージの位置
		Vector3 targetPos = SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummonGauge().GetSlotPosition(_targetIndex);

		float timeRate = 1.0f - (_moveTime / _moveTimeMax);
		timeRate *= timeRate;

		float sin = Mathf.Sin(Mathf.PI * timeRate);
		// ease in-out
		float linear = Mathf.Cos(Mathf.PI * 0.5f * timeRate);

		// 拡大
		Vector3 scale = Vector3.one * (1.0f + 2.0f * sin);
		// 線形補間でやる
		Vector3 pos = linear * _startPos + (1.0f - linear) * targetPos;
		//  停止
		if (timeRate >= 1.0f) {
			// Once timeRate reaches 1, the icon snaps onto the slot at normal size before
			// crediting and destroying itself.
			pos = targetPos;
			scale = Vector3.one;
			//ぽこんとしても大丈夫なようにカメラをゆらしておく
			SingletonMonoBehaviour<CameraManager>.Instance.SetShake(0.2f, 0.5f);

			SingletonMonoBehaviour<SummonManager>.Instance.AddCount(addMana);
			SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(addChara);

            Destroy(gameObject);
		}
		_myTrans.position = pos;
		_myTrans.localScale = scale;
	}
}
