/*
 * Plays the boss entrance cut-in. SetCutIn stores the character, fills the name and title labels
 * and switches the state machine from End to CutIn. CutIn pauses the battle, starts an entrance
 * effect, the name-in clip and a camera zoom, and times them all with one PauseUpdater. When that
 * timer finishes, the boss drama runs. Revive bosses then get a second body and a summon cut-in;
 * other bosses hand off to the ability cut-in or unpause. Every path ends in End, after which
 * Update hides the object until SetCutIn is called again.
 */
using UnityEngine;

public class BossCutIn : MonoBehaviour 
{
	[SerializeField]
	public Animation _animCutIn = null;
	[SerializeField]
	public UILabel _textName = null;
	[SerializeField]
	public UILabel _textFlavor = null;

	/// <summary>
	/// Created in Awake with End as the initial state, so nothing runs before SetCutIn.
	/// </summary>
	private StateMachine<State> _stateMachine = null;

	private CharaBehavior _chara = null;
	private GameObject _effect = null;
	private bool _shakeCamera = false;
	private PauseUpdater _pauseUpdater = new PauseUpdater();

	private enum State
	{
		CutIn = 0,
		Drama,
		Revive,
		End,
	};

	void Awake() 
	{
		_stateMachine = new StateMachine<State>( State.End, this.ToString() );
		SetupState();
	}

	void SetupState()
	{
		_stateMachine.Add( State.CutIn,		EnterCutIn,		UpdateCutIn, null );
		_stateMachine.Add( State.Drama,		EnterDrama,		UpdateDrama, null );
		_stateMachine.Add( State.Revive,	EnterRevive, 	UpdateRevive, null );
		_stateMachine.Add( State.End,		null,			null, null );
	}

	void Update() 
	{
		_stateMachine.Update();
		// Once End is reached the object turns itself off; SetCutIn reactivates it before starting
		// the next run.
		if( this.IsCutInEnd() )
		{
			this.gameObject.SetActive( false );
		}
	}

	void EnterCutIn()
	{
		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true, true );
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI( true, true, true );
		_pauseUpdater.Clear();

		// An advent value of 3 takes the hidden-entry path: the character is made invisible and
		// the effect is placed at its position plus the ground effect offset.
		bool isAdvent = ( _chara._enemyInfo.advent == 3 );
		_chara._move.CancelJump();
		if( isAdvent )
		{
			_chara.SetMotion( CharaMotionType.Wait, 1f );
			_chara.SetVisible( false );

			string key = "be_dimension_hole_a";
			Transform effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect( key, null, true, true );
			effect.position = _chara._transform.position + GroundManager.GetOffsetEffect();
			_effect = effect.gameObject;
		}
		else
		{
			_chara.SetMotion( CharaMotionType.BossAppear, 1f );	//本来は0.15秒で出現しているがカメラとの間隔取るため
			string key = ( _chara._param.jobType == JobType.Animal ) ? "be_boss_enter_b" : "be_boss_enter_a";

			Transform effect = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect( key, null, true, true );
			effect.localPosition = _chara._transform.position;
			_effect = effect.gameObject;
		}
		// The motion and the effect's particles are registered with _pauseUpdater, which
		// UpdateCutIn advances every frame while the battle is paused.
		_chara._motion.SetPauseUpdater( _pauseUpdater );
		_pauseUpdater.AddParticles( _effect );

		//let's演出
		_animCutIn.Play( "Btl_EnemyBoss_name_in_0" );
		AnimationState anime = _animCutIn[ "Btl_EnemyBoss_name_in_0" ];
		anime.time = 0f;
		// The clip is rewound to zero and registered, so the timer drives it from the start.
		_pauseUpdater.AddAnime( anime );

		//カメラ演出
		Vector3 position = BattleUtil.ClampZoom( _chara._transform.position );
		SingletonMonoBehaviour<CameraManager>.Instance.SetZoom( position, anime.length, 0.1f ); 

		// The timer length equals the clip length, so the zoom, the clip and the CutIn state all
		// last the same time.
		_pauseUpdater.Start( anime.length, 0f, 1f );

		Sound.SE.PlaySE( "SE_BATTLE_BOSS_APPEAR" );

		_shakeCamera = false;
	}

	void UpdateCutIn()
	{
		_pauseUpdater.Update();

		// _shakeCamera makes the shake fire once per run; EnterCutIn resets it to false.
		if( _shakeCamera == false && _pauseUpdater.GetTime() >= 0.4f )
		{
			SingletonMonoBehaviour<CameraManager>.Instance.SetShake( 1f, 1f );
			_chara.SetVisible( true );
			_shakeCamera = true;
		}

		if( _pauseUpdater.IsFinished() )
		{
			WcUtil.SafeDestroy( ref _effect );
			// The character is shown here as well, so it is visible even if the 0.4 mark was never
			// reached.
			_chara.SetVisible( true );

			_stateMachine.SetNextStateImmediate( State.Drama );	//即座に会話処理に入らないと、すり抜けてしまう場合がある
		}
	}

	void EnterDrama()
	{
		SingletonMonoBehaviour<BattleDramaManager>.Instance.StartBossDrama( _chara._param.cid );
	}

	void UpdateDrama()
	{
		if( SingletonMonoBehaviour<BattleDramaManager>.Instance.IsFinished == true )
		{
			// Revive bosses skip the unpause and ability cut-in below and take the summon path
			// instead.
			if( _chara._param.IsReviveBoss() )
			{
				_stateMachine.SetNextStateImmediate( State.Revive );
				return;
			}

			// Only demo battles release the pause and the cut-in GUI here. Otherwise the ability
			// cut-in prepared in SetCutIn starts, and this class does not unpause.
			if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle == false )
			{
				SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityCutIn().StartCutIn( _chara, true );
			}
			else
			{
				SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( false, true );
				SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI( false, true, true );
			}
			_stateMachine.SetNextStateImmediate( State.End );	//本来は、一度Idelに戻るべき
		}
	}

	void EnterRevive()
	{
		//召喚

		int resurrectionId = _chara._param.revive_revenant_id;

		CharaMotionList motionList = DataManager.motionlist.Get( _chara._param.motionID );
		string bodyName = motionList._boneType;

		// For example, a bone type "x" gives the path "Bundle/Motion/x_l" and the clip prefix
		// "x_l-l_".
		string path = "Bundle/Motion/" + bodyName + "_l";
		string modelName = bodyName + "_l-l_";

		{
			Animation animation = _chara._liveWork._body.GetComponent<Animation>();
			CharacterFactory.SetAnimation( animation, path, modelName + "atk_summon01_live", CharaMotion.GetMotionName( CharaMotionType.ReviveIn ) );
		}

		{	//召喚されるキャラの作成
			// The model name is built from the revive id padded to five digits, so 42 gives
			// "wac_char00042_body". It overwrites _param.modelName before CreateBody reads _param.
			_chara._param.modelName = string.Format( "wac_char{0:D5}_body", resurrectionId );
			_chara._heroWork = CharacterFactory.CreateBody( _chara._transform, CharaType.Enemy, _chara._param);
			_chara._heroWork._body.name = "body_hero";
			_chara._heroWork._event.SetCharaBehavior( _chara );

			Animation animation = _chara._heroWork._body.GetComponent<Animation>();
			// Rider job types get the "spd" summon clip; every other job type gets the "atk" clip.
			if( _chara._param.jobType.IsRider() == true )
			{
				CharacterFactory.SetAnimation( animation, path, modelName + "spd_summon01_hero", CharaMotion.GetMotionName( CharaMotionType.ReviveIn ) );
			}
			else
			{
				CharacterFactory.SetAnimation( animation, path, modelName + "atk_summon01_hero", CharaMotion.GetMotionName( CharaMotionType.ReviveIn ) );
			}
			// The summoned body is created inactive; this class does not activate it.
			_chara._heroWork._body.gameObject.SetActive( false );
		}

		SummonCutIn cutIn = SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummonCutIn();
		cutIn.StartCutIn( _chara, false );
	}

	void UpdateRevive()
	{
		// Revive lasts one update. The deferred SetNextState moves to End on a later update, not
		// immediately.
		_stateMachine.SetNextState( State.End );
	}

	public bool IsCutInEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}
	/// <summary>
	/// The character passed in must have _param set, because the labels and every later state read
	/// it.
	/// </summary>
	public void SetCutIn( CharaBehavior chara )
	{
		this.gameObject.SetActive( true );
		_chara = chara;

		_textName.text		= _chara._param.dispName;
		_textFlavor.text	= _chara._param.titleName;

		if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle == false )
		{
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityCutIn().StandbyCutIn();
		}

		_stateMachine.SetNextStateImmediate( State.CutIn );
	}
}
