/*
 * Shows one board piece, either a player built at once or an enemy built only once its x position
 * is in view. It moves the piece at a constant speed and plays clips on the body and on an
 * optional horse. Clips that are not on the Animation yet are fetched from a cache or loaded, and
 * polled every frame. A play call may register a callback for a clip's ExecActionEvent, and Update
 * fires it on a timer.
 */
using System;
using System.Collections;
using UnityEngine;

public class GreatBattlePieceView : BaseObject
{
	/// <summary>
	/// One pending timed callback: Tick adds frame time, and Update fires function once the total
	/// reaches trigerTime.
	/// </summary>
	class MotionEvent
	{
		public float trigerTime;
		public Action function;
		float _elaspedTime;

		public bool Tick(float delta)
		{
			_elaspedTime += delta;
			return _elaspedTime >= trigerTime;
		}
	}

	//!--- member -----------------------
	[SerializeField]		GameObject _shadow;
	[SerializeField]		GameObject _root;
	[SerializeField]		Animation _animation;

	bool _isInitialized;

	bool _isPlayer;
	int _liveId;
	int _enemyId;
	int _weaponId;
	WeaponType _weaponType = WeaponType.None;
	JobType _jobType;
	Vector2 _velocity = Vector2.zero;
	float _duration;
	Action _callback;

	GameObject _piece;
	GameObject _horse;
	/// <summary>
	/// Set while a play coroutine is fetching a clip; looping plays wait for it to clear, so a
	/// queued one-shot clip is added before the loop.
	/// </summary>
	bool _waitMotion;
	float _motionSpeed = 1.0f;

	MotionEvent _motionEvent;

	bool _createEnemy;
	/// <summary>
	/// When set, every animation state is jumped to its end as it starts, so the final pose shows
	/// at once.
	/// </summary>
	bool _isLastFrame;

	//!--- Initializing -----------------
	public void Initialized()
	{
		// Enemy bodies are not built here; Update builds them later, when they come into view.
		if(_isPlayer) {
			_piece = GreatBattlePlayerBodyView.Create(_liveId, _weaponId);
			Setup();
		}
		_isInitialized = true;
	}

	public void Setup()
	{
		_piece.transform.parent = _root.transform;
		_piece.transform.localPosition = Vector3.zero;
		// Players face -120 degrees and enemies 120, the same angles ResetDirection restores.
		_piece.transform.localRotation = Quaternion.Euler(0f, _isPlayer ? -120f : 120f, 0f);
	}

	//!--- Update -----------------------
	void Update()
	{
		if(!_isInitialized) {
			return;
		}

		// Runs until the enemy first comes into view; _createEnemy keeps the body from being built
		// twice.
		if(!_isPlayer && !_createEnemy) {
			if(GreatBattle.ViewManager.IsInView(cachedTransform.position.x)) {
				var enemy = GreatBattleEnemyBodyView.Create(_enemyId);
				_piece = enemy.bodyObject;
				_horse = enemy.horseObject;
				Setup();
				GreatBattle.CharacterMotionManager.GetInstance().PlayEnemyMotion(GreatBattle.CharacterMotionManager.MotionName.NEUTRAL, this);
				_createEnemy = true;
			}
		}

		var delta = Time.deltaTime;

		//!- 移動 --
		if(_duration > 0f) {
			// Constant-speed move; the callback runs before velocity and duration are cleared.
			MoveBy(_velocity*delta);
			_duration -= delta;
			if(_duration <= 0f) {
				if(_callback != null) {
					_callback();
				}
				_velocity = Vector2.zero;
				_duration = 0f;
				_callback = null;
			}
		}

		// Only one timed event is held; a later play call replaces it.
		if(_motionEvent != null) {
			if(_motionEvent.Tick(delta)) {
				_motionEvent.function();
				_motionEvent = null;
			}
		}
	}

	//!--- Public -----------------------
	////////////////////////////////////////
	// 初期化
	public void SetPlayer(int liveId, int weaponId)
	{
		_liveId = liveId;
		_weaponId = weaponId;
		_isPlayer = true;
	}

	public void SetEnemy(int enemyId)
	{
		_enemyId = enemyId;
		var param = DataManager.enemy.get(_enemyId);

		// WeaponIDを使う
		_weaponId = param.main_weapon_id;
		_jobType = param.job_type;
		_weaponType = DataManager.weapon.get(_weaponId).type;
		_isPlayer = false;
	}

	public void MoveTo(Vector2 to, float duration, Action callback)
	{
		var pos = to.x;
		var dist = to.y;

		// Velocity is the distance divided by duration. For example, from x 0 to x 6 over 2
		// seconds gives 3 units per second, applied in Update.
		_velocity = new Vector2((pos - gameObject.transform.localPosition.x) / duration,
			                 (dist - gameObject.transform.localPosition.z) / duration);
		_duration = duration;
		_callback = callback;
	}

	public void MoveBy(Vector2 vector)
	{
		gameObject.transform.localPosition = new Vector3(
			gameObject.transform.localPosition.x + vector.x,
			gameObject.transform.localPosition.y,
			gameObject.transform.localPosition.z + vector.y);
	}

	public void Avoid()
	{
		_animation.PlayQueued("gbt_piece_avoid");
	}

	void AvoidFinished()
	{
		_root.transform.localPosition = Vector3.zero;
	}

	//!--- Direction Contoroller ---
	public void Turn()
	{
		// プレイヤーは以上を向く、敵はは以下を向く
		_piece.transform.localRotation = Quaternion.Euler(0f, _isPlayer ? 120f : -120f, 0f);
	}

	public void ResetDirection()
	{
		// プレイヤーは以下を向く、敵は以上を向く
		_piece.transform.localRotation = Quaternion.Euler(0f, _isPlayer ? -120f : 120f, 0f);
	}

	//!--- Visible Contoroller ---
	public void HideObject()
	{
		_piece.SetActive(false);
		_shadow.SetActive(false);
	}

	////////////////////////////////////////
	// ジョブ判定もどき
	public bool IsRider()
	{
		return _jobType == JobType.Rider;
	}

	public bool IsShooter()
	{
		return _jobType == JobType.Shooter;
	}

	public bool IsBow()
	{
		return _weaponType == WeaponType.BOW;
	}

	public bool IsSpearman()
	{
		return _jobType == JobType.Attacker && _weaponType == WeaponType.LANCE;
	}

	public bool IsGolem()
	{
		return _jobType == JobType.Golem;
	}

	////////////////////////////////////////
	// モーションパーサー
	public void SetMotionSpeed(float speed)
	{
		_motionSpeed = speed;
	}

	public void SetLastFrame()
	{
		_isLastFrame = true;
	}

	public void UnSetLastFrame()
	{
		_isLastFrame = false;
	}

	public void PlayMotion(string name,
						   string path,
						   string horseName = null,
						   string horsePath = null,
						   Action eventCallback = null)
	{
		if(_piece == null) {
			return;
		}

		// プレイヤーモーション
		var animation = _piece.GetComponent<Animation>();
		// The piece and the horse each start their own coroutine with the same callback.
		StartCoroutine(PlayMotion(animation, name, path, eventCallback));

		// 騎手モーション
		if(horseName != null && horsePath != null && _horse != null) {
			var horseAnimation = _horse.GetComponent<Animation>();
			StartCoroutine(PlayMotion(horseAnimation, horseName, horsePath, eventCallback));
		}
	}

	public void PlayMotionEternally(string name,
								   string path,
								   string horseName = null,
								   string horsePath = null)
	{
		if(_piece == null) {
			return;
		}

		// プレイヤーモーション
		var animation = _piece.GetComponent<Animation>();
		StartCoroutine(PlayMotionEternally(animation, name, path));

		// 騎手モーション
		if(horseName != null && horsePath != null && _horse != null) {
			var horseAnimation = _horse.GetComponent<Animation>();
			StartCoroutine(PlayMotionEternally(horseAnimation, horseName, horsePath));
		}
	}

	public void SwitchMotion(string name,
							 string path,
							 string horseName = null,
							 string horsePath = null,
							 Action eventCallback = null)
	{
		if(_piece == null) {
			return;
		}

		// 停止
		_piece.GetComponent<Animation>().Stop();
		if(horseName != null && horsePath != null && _horse != null) {
			_horse.GetComponent<Animation>().Stop();
		}
		// This stops every coroutine on this component, including pending clip loads for both body
		// and horse.
		StopAllCoroutines();

		PlayMotion(name, path, horseName, horsePath, eventCallback);
	}

	public void SwitchMotionEternally(string name,
									 string path,
									 string horseName = null,
									 string horsePath = null)
	{
		if(_piece == null) {
			return;
		}

		// 停止
		_piece.GetComponent<Animation>().Stop();
		if(horseName != null && horsePath != null && _horse != null) {
			_horse.GetComponent<Animation>().Stop();
		}
		StopAllCoroutines();
		// A stopped coroutine may have left the flag set; clearing it lets the new loop start.
		_waitMotion = false;

		PlayMotionEternally(name, path, horseName, horsePath);
	}

	IEnumerator PlayMotion(Animation animation,
						   string name,
						   string path,
						   Action eventCallback = null)
	{
		// If the clip is already on the Animation, the coroutine sets and clears this flag in the
		// same call, before its first yield.
		_waitMotion = true;

		// クリップ取得
		var clip = animation.GetClip(name);
		if(clip == null) {
			// キャッシュ探す
			clip = GreatBattle.ResourceManager.GetInstance().GetCacheMotion(name, path);

			// 見つからなければロード
			if(clip == null) {
				AssetBundleManager.Instance.LoadRequest(typeof(AnimationClip), path, name,
					AssetBundleManager.ePriority.Normal, false, false);
				clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path);
				// Polls once per frame until the resource manager returns the loaded clip. There
				// is no time limit.
				while(clip == null) {
					yield return null;
					clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path);
				}
			}

			// アニメーションクリップを追加
			animation.AddClip(clip, name);
		}

		// モーション再生
		animation.PlayQueued(name);

		// 巻き戻し設定
		clip.wrapMode = WrapMode.Once;
		// Speed and the last-frame jump are applied to every state on the Animation, not only to
		// the new clip.
		foreach(AnimationState state in animation) {
			state.speed = _motionSpeed;
			if(_isLastFrame) {
				state.time = state.length;
			}
		}

		if(eventCallback != null) {
			var eventList = clip.events;
			foreach(var ev in eventList) {
				// Only events named ExecActionEvent are used; if there are several, the last one
				// in the list is kept.
				if(ev.functionName == "ExecActionEvent") {
					_motionEvent = new MotionEvent{
						trigerTime = ev.time,
						function = eventCallback,
					};
				}
			}
		}

		_waitMotion = false;
		yield return null;
	}

	IEnumerator PlayMotionEternally(Animation animation,
								   string name,
								   string path)
	{
		// Waits for any one-shot play still fetching its clip, so the loop is queued after it.
		while(_waitMotion) {
			yield return null;
		}
		_waitMotion = true;

		// クリップ取得
		var clip = animation.GetClip(name);
		if(clip == null) {
			// キャッシュ探す
			clip = GreatBattle.ResourceManager.GetInstance().GetCacheMotion(name, path);

			// 見つからなければロード
			if(clip == null) {
				AssetBundleManager.Instance.LoadRequest(typeof(AnimationClip), path, name,
					AssetBundleManager.ePriority.Normal, false, false);
				clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path);
				while(clip == null) {
					yield return null;
					clip = GreatBattle.ResourceManager.GetInstance().GetMotion(name, path);
				}
			}

			// アニメーションクリップを追加
			animation.AddClip(clip, name);
		}

		// モーション再生
		animation.PlayQueued(name);

		// 巻き戻し設定
		clip.wrapMode = WrapMode.Loop;
		foreach(AnimationState state in animation) {
			state.speed = _motionSpeed;
			if(_isLastFrame) {
				state.time = state.length;
			}
		}
		_waitMotion = false;
		yield return null;
	}
}
