/*
 * Shows the encounter panel for one enemy: a score label, HP gauges for the player's party and the
 * enemies, start-or-rematch buttons, and a 3D enemy model posed and animated by its job and
 * weapon. Initialize supplies the player and UpdateData the enemy, and each call refreshes the
 * score and buttons; those refreshes do nothing until both are set, and Start repeats them.
 * SetEnemy3DModel builds the model once and places it at zero scale, Update then applies the
 * per-class scale while its animation plays, and Clear3DView destroys the model so it can be built
 * again. Show plays the encounter or rematch clip and jumps it to its end after the first showing.
 */
using UnityEngine;

public class GreatBattleEncountInfoView : BaseObject
{
	/// <summary>
	/// 開始ボタンオブジェクト
	/// </summary>
	[SerializeField] GameObject _startButton;

	/// <summary>
	/// 開始ボタンオブジェクト
	/// </summary>
	[SerializeField] GameObject _rematchButton;

	/// <summary>
	/// 見出し1オブジェクト
	/// </summary>
	[SerializeField] GameObject _headLine01;

	/// <summary>
	/// 見出し2オブジェクト
	/// </summary>
	[SerializeField] GameObject _headLine02;

	/// <summary>
	/// 敗北アイコン
	/// </summary>
	[SerializeField] GameObject _lose;

	/// <summary>
	/// 敵スコア
	/// </summary>
	[SerializeField] UILabel _enemyScoreLabel;

	/// <summary>
	/// 敵モデルのポジション
	/// </summary>
	[SerializeField] Transform _enemyModelPosition;

	/// <summary>
	/// 敵HPゲージ
	/// </summary>
	[SerializeField] UISprite _enemyHpGauge;

	/// <summary>
	/// 所属部隊HPゲージ
	/// </summary>
	[SerializeField] UISprite _playerHpGauge;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	GreatBattle.Player _player = null;

	/// <summary>
	/// 飛び込んでいくエネミー情報
	/// </summary>
	GreatBattle.Enemy _enemy = null;

	/// <summary>
	/// バトル開始時に呼ばれるコールバック
	/// </summary>
	System.Action _battleStartCallback;

	#region 3Dモデル情報

	/// <summary>
	/// Enemy model built by SetEnemy3DModel; it is null before that and after Clear3DView, which is
	/// exactly what Is3DModelEmpty reports.
	/// </summary>
	GreatBattleEnemyBodyView _enemy3DView;

	/// <summary>
	/// Uniform scale from Get3DModelScale, which Update applies every frame while the model
	/// animates; until then the model keeps the zero scale set by Set3DModelTransform.
	/// </summary>
	float _scale;

	/// <summary>
	/// Set once the model is built and cleared by Clear3DView, so SetEnemy3DModel builds the
	/// model at most once until it is cleared.
	/// </summary>
	bool _modelInitialized;

	/// <summary>
	/// Local position and Euler rotation pairs, one pair per enemy class, chosen in
	/// Set3DModelTransform; this attacker pair is the fallback for any class no other branch
	/// matches.
	/// </summary>
	Vector3 _attackerPos = new Vector3(-4.5f, -3.5f, 0);

	Vector3 _attackerRot = new Vector3(-10f, 120f, 10f);

	Vector3 _riderPos = new Vector3(-4.65f, -3.5f, 0);

	Vector3 _riderRot = new Vector3(-6.1f, 106f, 20f);

	Vector3 _shooterPos = new Vector3(-4.5f, -3.5f, 0);

	Vector3 _shooterRot = new Vector3(-28f, 120f, 20f);

	Vector3 _riflePos = new Vector3(-4.5f, -3.5f, 0);

	Vector3 _rifleRot = new Vector3(-18f, 120f, 10f);

	Vector3 _golemPos = new Vector3(-4.5f, -3.2f, 0);

	Vector3 _golemRot = new Vector3(-30f, 115f, 15f);

	Vector3 _spearmanPos = new Vector3(-4.5f, -3.5f, 0);

	Vector3 _spearmanRot = new Vector3(-18f, 128f, 15f);

	#endregion

	/// <summary>
	/// 初期化する。
	/// </summary>
	/// <param name="player">所属部隊</param>
	public void Initialize( GreatBattle.Player player )
	{
		// The player is stored before refreshing so the score can run once an enemy is also known;
		// with no enemy yet both refreshes return early.
		_player = player;
		UpdateScore();
		UpdateCondition();
	}

	/// <summary>
	/// 表示準備OKか
	/// </summary>
	/// <returns>OKならtrue</returns>
	public bool IsPrepared()
	{
		// Both parties are needed because UpdateScore and UpdateCondition skip all work while
		// either is missing, and GreatBattleEncountView only activates the panel when this returns
		// true.
		return ( _enemy != null && _player != null );
	}

	/// <summary>
	/// エネミー情報を更新する。
	/// </summary>
	/// <param name="enemy">敵情報</param>
	public void UpdateData( GreatBattle.Enemy enemy )
	{
		// Replacing the enemy re-runs both refreshes, so buttons and gauges switch to the new
		// enemy's rematch state and HP at once; the 3D model is not rebuilt here.
		_enemy = enemy;

		UpdateScore();
		UpdateCondition();
	}

	/// <summary>
	/// バトル開始ボタン押下時のコールバックを登録する。
	/// </summary>
	/// <param name="callback">モード終了コールバック</param>
	public void RegisterBattleStartCallback( System.Action callback )
	{
		_battleStartCallback = callback;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// Repeats the refresh for data given before the component started; when nothing is set yet
		// both methods simply return early.
		UpdateScore();
		UpdateCondition();
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		if( _enemy == null )
		{
			return;
		}

		// The rematch flag selects the same case that UpdateCondition uses to pick the rematch
		// button.
		bool isRematch = _enemy.isRematch();

		Animation anim = gameObject.GetComponent<Animation>();
		// PlayQueued waits for any clip already playing to end before starting this one.
		anim.PlayQueued( isRematch ? "gbt_Rematch" : "gbt_Encount" );
		anim.wrapMode = WrapMode.Once;

		// After the first showing, every clip state is jumped to its length so the entry animation
		// appears finished at once; Showed below records this showing for next time.
		if( GreatBattle.GlobalAnimationManager.GetInstance().IsAlreadyShowed( GreatBattle.GlobalAnimationManager.BEGIN_BATTLE_INFO_VIEW ) )
		{
			// 一度スキップしている
			foreach( AnimationState animationState in anim )
			{
				animationState.time = animationState.length;
			}
		}
		GreatBattle.GlobalAnimationManager.GetInstance().Showed( GreatBattle.GlobalAnimationManager.BEGIN_BATTLE_INFO_VIEW );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Hide()
	{
	}

	/// <summary>
	/// バトル開始ボタンが押下された
	/// </summary>
	public void OnStartButtonClicked()
	{
		// With no callback registered the click does nothing at all, not even the sound effect.
		if( _battleStartCallback != null )
		{
			this._battleStartCallback();
			PlaySE( "SE_FIX" );
		}
	}

	/// <summary>
	/// SE再生
	/// </summary>
	public void PlaySE(string name)
	{
		Sound.SE.PlaySE(name);
	}

	/// <summary>
	/// スコアを更新する。
	/// </summary>
	private void UpdateScore()
	{
		if( _enemyScoreLabel == null
			|| _player == null
			|| _enemy == null )
		{
			return;
		}

		// 自部隊
		int playerCurHp = 0;
		int playerMaxHp = 0;
		// GetTotalHp fills the current and maximum HP through its ref arguments.
		_player.GetParty().GetTotalHp( ref playerCurHp, ref playerMaxHp );
		// The maximum is clamped to at least 1 so an empty party divides by 1 rather than 0; for
		// example 0 of 0 HP gives a gauge scale of 0.
		playerMaxHp = System.Math.Max( 1, playerMaxHp );

		// 敵部隊
		int enemyCurHp = GreatBattle.BattleManagerBridge.GetInstance().GetTotalEnemyHpCrrent();
		// The enemy total comes from the battle bridge rather than from _enemy, and the label
		// shows the current value as plain digits.
		_enemyScoreLabel.text = enemyCurHp.ToString();
		// Clamped like the player's maximum: a total of 0 becomes 1.
		int enemyMaxHp = System.Math.Max( GreatBattle.BattleManagerBridge.GetInstance().GetTotalEnemyHpMax(), 1 );

		// Each gauge scales on X by its HP ratio; for example 300 of 1200 HP gives 0.25.
		_playerHpGauge.transform.SetLocalScaleX((float) playerCurHp / (float) playerMaxHp);
		_enemyHpGauge.transform.SetLocalScaleX((float) enemyCurHp / (float) enemyMaxHp);
	}

	/// <summary>
	/// 条件を更新する。
	/// </summary>
	private void UpdateCondition()
	{
		if( _startButton == null
			|| _rematchButton == null
			|| _lose == null
			|| _enemy == null )
		{
			return;
		}

		// Normal encounters show the start button and first headline; rematches show the rematch
		// button, the loss icon and the second headline.
		bool isRematch = _enemy.isRematch();

		_startButton.SetActive( isRematch ? false : true );
		_rematchButton.SetActive( isRematch ? true : false );
		_lose.SetActive( isRematch );

        _headLine01.SetActive( isRematch ? false : true );
        _headLine02.SetActive( isRematch ? true : false );
	}

	/// <summary>
	/// 敵3Dモデルを表示する
	/// </summary>
	public void SetEnemy3DModel()
	{
		// No model is built without an enemy, and _modelInitialized blocks a second build until
		// Clear3DView resets it.
		if( _enemy == null )
		{
			return;
		}

		if( _modelInitialized )
		{
			return;
		}

		// Master enemy data looked up by id decides the pose, motions and scale below.
		enemyParameter enemy = DataManager.enemy.get( _enemy.id );

		_enemy3DView = GreatBattleEnemyBodyView.Create( _enemy.id );
		// The Front layer is set on the whole body hierarchy, and on the horse when there is one,
		// before the body is added to the front view.
		SetLayer( _enemy3DView.bodyObject, LayerMask.NameToLayer( "Front" ) );
		if( _enemy3DView.hasHorse )
		{
			SetLayer( _enemy3DView.horseObject, LayerMask.NameToLayer( "Front" ) );
		}
		GreatBattle.ViewManager.GetInstance().AddFrontView( _enemy3DView.bodyObject );

		// Order matters: the transform is set first with zero scale, then the summon motion and
		// the encounter motions play, and the scale is stored last for Update to apply.
		Set3DModelTransform( enemy );
		PlaySummonMotion( enemy );
		PlayEncountMotion( enemy );

		_scale = Get3DModelScale( enemy );
		_modelInitialized = true;
	}

	void Update()
	{
		// スケール調整
		if( _enemy3DView != null
			&& _enemy3DView.IsAnimePlaying() )
		{
			// Scale is applied only while an animation plays, so the model stays at the zero scale
			// from Set3DModelTransform whenever none is playing.
			_enemy3DView.cachedTransform.localScale = new Vector3( _scale, _scale, _scale );
		}
	}

	/// <summary>
	/// 3Dモデルの座標を設定する
	/// </summary>
	private void Set3DModelTransform( enemyParameter enemy )
	{
		// Branches are tried in order, so a mounted enemy takes the rider pose whatever its job;
		// Shooters split on whether the main weapon is a bow, Attackers take the spearman pose
		// only with a lance, and all other cases get the attacker pose.
		WeaponType weaponType = DataManager.weapon.get( enemy.main_weapon_id ).type;
		Transform bodyTransform = _enemy3DView.cachedTransform;

		if( _enemy3DView.hasHorse )
		{
			// 騎兵
			bodyTransform.localRotation = Quaternion.Euler( _riderRot );
			bodyTransform.localPosition = _riderPos;
		}
		else if( enemy.job_type == JobType.Shooter
			 && weaponType.IsBow() )
		{
			// 弓兵
			bodyTransform.localRotation = Quaternion.Euler( _shooterRot );
			bodyTransform.localPosition = _shooterPos;
		}
		else if( enemy.job_type == JobType.Shooter
			&& !weaponType.IsBow() )
		{
			// 火器兵
			bodyTransform.localRotation = Quaternion.Euler( _rifleRot );
			bodyTransform.localPosition = _riflePos;
		}
		else if( enemy.job_type == JobType.Attacker
			  && weaponType == WeaponType.LANCE )
		{
			// 槍兵
			bodyTransform.localRotation = Quaternion.Euler( _spearmanRot );
			bodyTransform.localPosition = _spearmanPos;
		}
		else if( enemy.job_type == JobType.Golem )
		{
			// ゴーレム
			bodyTransform.localRotation = Quaternion.Euler( _golemRot );
			bodyTransform.localPosition = _golemPos;
		}
		else
		{
			// 剣兵、格闘兵など
			bodyTransform.localRotation = Quaternion.Euler( _attackerRot );
			bodyTransform.localPosition = _attackerPos;
		}

		// Zero scale keeps the model invisible until Update applies _scale.
		bodyTransform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
	}

	/// <summary>
	/// 3Dモデルの拡大率を取得する
	/// </summary>
	private float Get3DModelScale( enemyParameter enemy )
	{
		// 2.0 is the default; riders take 1.8 and golems 1.5, with the horse checked first, so a
		// mounted golem gets 1.8.
		float ret = 2.0f;
		if( _enemy3DView.hasHorse )
		{
			// 騎兵
			ret = 1.8f;
		}
		else if( enemy.job_type == JobType.Golem )
		{
			// ゴーレム
			ret = 1.5f;
		}
		return ret;
	}

	/// <summary>
	/// 召喚モーションを再生する
	/// </summary>
	private void PlaySummonMotion( enemyParameter enemy )
	{
		// Checks follow Set3DModelTransform's order, except that every Shooter uses the bow summon
		// motion whatever its weapon, and the fallback uses the spearman summon motion.
		WeaponType weaponType = DataManager.weapon.get( enemy.main_weapon_id ).type;
		GreatBattle.CharacterMotionManager motionManager = GreatBattle.CharacterMotionManager.GetInstance();
		// Riders pass separate rider and horse motion files and paths; every other class passes
		// null for the horse arguments.
		if( _enemy3DView.hasHorse )
		{
			// 騎兵
			_enemy3DView.SwitchMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.SUMMON2, true ),
				motionManager.GetHumanMotionPath( true ),
				motionManager.GetHorseMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.SUMMON2, true ),
				motionManager.GetHorseMotionPath( true ),
				null );
		}
		else if( enemy.job_type == JobType.Shooter )
		{
			// 弓兵
			_enemy3DView.SwitchMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Shooter.BOW_SUMMON2, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
		}
		else if( enemy.job_type == JobType.Attacker
			&& weaponType == WeaponType.LANCE )
		{
			// 槍兵
			_enemy3DView.SwitchMotion( 
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Spearman.SUMMON2, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
		}
		else if( enemy.job_type == JobType.Golem )
		{
			// ゴーレム
			_enemy3DView.SwitchMotion(
				motionManager.GetGolemMotionFileName( GreatBattle.CharacterMotionManager.Motion.Golem.SUMMON2, true ),
				motionManager.GetGolemMotionPath( true ), null, null, null );
		}
		else
		{
			// 剣兵、格闘兵など
			_enemy3DView.SwitchMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Spearman.SUMMON2, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
		}
	}

	/// <summary>
	/// 戦闘時モーションを再生する
	/// </summary>
	private void PlayEncountMotion( enemyParameter enemy )
	{
		// Each class plays a one-off pre motion and then a looping motion, picked by the same
		// branch order as Set3DModelTransform.
		WeaponType weaponType = DataManager.weapon.get( enemy.main_weapon_id ).type;
		GreatBattle.CharacterMotionManager motionManager = GreatBattle.CharacterMotionManager.GetInstance();

		if( _enemy3DView.hasHorse )
		{
			// 騎兵
			_enemy3DView.PlayMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.ENCOUNT01_P_PRE, true ),
				motionManager.GetHumanMotionPath( true ),
				motionManager.GetHorseMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.ENCOUNT01_P_PRE, true ),
				motionManager.GetHorseMotionPath( true ),
				null );
			// The loop is started after the pre motion; for riders it drives the horse as well as
			// the rider.
			_enemy3DView.PlayMotionEternally(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.ENCOUNT01_P_LOOP, true ),
				motionManager.GetHumanMotionPath( true ),
				motionManager.GetHorseMotionFileName( GreatBattle.CharacterMotionManager.Motion.Rider.ENCOUNT01_P_LOOP, true ),
				motionManager.GetHorseMotionPath( true ) );
		}
		else if( enemy.job_type == JobType.Shooter
			&& weaponType.IsBow() )
		{
			// 弓兵
			_enemy3DView.PlayMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Shooter.BOW_ENCOUNT02_P_PRE, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
			_enemy3DView.PlayMotionEternally(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Shooter.BOW_ENCOUNT02_P_LOOP, true ),
				motionManager.GetHumanMotionPath( true ), null, null );
		}
		else if( enemy.job_type == JobType.Shooter
			&& !weaponType.IsBow() )
		{
			// 火器兵
			_enemy3DView.PlayMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Shooter.GUN_ENCOUNT01_P_PRE, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
			_enemy3DView.PlayMotionEternally(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Shooter.GUN_ENCOUNT01_P_LOOP, true ),
				motionManager.GetHumanMotionPath( true ), null, null );
		}
		else if( enemy.job_type == JobType.Attacker
			&& weaponType == WeaponType.LANCE )
		{
			// 槍兵
			_enemy3DView.PlayMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Spearman.ENCOUNT01_P_PRE, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
			_enemy3DView.PlayMotionEternally(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.Spearman.ENCOUNT01_P_LOOP, true ),
				motionManager.GetHumanMotionPath( true ), null, null );
		}
		else if( enemy.job_type == JobType.Golem )
		{
			// ゴーレム
			_enemy3DView.PlayMotion(
				motionManager.GetGolemMotionFileName( GreatBattle.CharacterMotionManager.Motion.Golem.ENCOUNT01_P_PRE, true ),
				motionManager.GetGolemMotionPath( true ), null, null, null );
			_enemy3DView.PlayMotionEternally(
				motionManager.GetGolemMotionFileName( GreatBattle.CharacterMotionManager.Motion.Golem.ENCOUNT01_P_LOOP, true ),
				motionManager.GetGolemMotionPath( true ), null, null );
		}
		else
		{
			// 剣兵、格闘兵など
			_enemy3DView.PlayMotion(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.ENCOUNT02_P_PRE, true ),
				motionManager.GetHumanMotionPath( true ), null, null, null );
			_enemy3DView.PlayMotionEternally(
				motionManager.GetHumanMotionFileName( GreatBattle.CharacterMotionManager.Motion.ENCOUNT02_P_LOOP, true ),
				motionManager.GetHumanMotionPath( true ), null, null );
		}
	}

	/// <summary>
	/// 3Dモデルをクリアする
	/// </summary>
	public void Clear3DView()
	{
		// Nothing to clear when no model exists; otherwise the root object is destroyed and the
		// flag reset so SetEnemy3DModel can build again.
		if( _enemy3DView == null )
		{
			return;
		}

		Destroy( _enemy3DView.rootObject );
		_enemy3DView = null;
		_modelInitialized = false;
	}

	/// <summary>
	/// 敵3Dモデルが未表示かどうか
	/// </summary>
	public bool Is3DModelEmpty()
	{
		return _enemy3DView == null;
	}

	/// <summary>
	/// 指定したレイヤーインデックスを再帰的に設定する
	/// </summary>
	/// <param name="target"></param>
	/// <param name="layer"></param>
	private void SetLayer( GameObject target, int layer )
	{
		// Sets the layer on the target and then recurses into each child, so the whole hierarchy
		// ends up on the one layer.
		target.layer = layer;
		foreach( GameObject obj in target.GetChildren() )
		{
			this.SetLayer( obj, layer );
		}
	}
}
