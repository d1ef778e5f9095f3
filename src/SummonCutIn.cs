/*
 * Runs the summon cut-in as a state machine. StartCutIn pauses the battle and enters Shatter at
 * once, which fills in the character's stand picture and name and runs the panel clip for
 * FADEIN_TIME seconds. FadeIn then zooms the camera, starts the summon and waits for the clip to
 * finish. Summon plays the appear motion and effect under two PauseUpdaters, and End parks the
 * effect and hides this object. SkipSummon moves a tap through the same states, and _chara,
 * _isHelper and _effect carry data from one state to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 召喚カットイン.
/// </summary>
public class SummonCutIn : MonoBehaviour {
    /// <summary>
    /// Seconds into the panel clip where it is held; SetFlick and EnterShatter both seek to this
    /// time.
    /// </summary>
    public const float          FLICK_TIME = 0.08f;         //!< フリック.
    /// <summary>
    /// How long Shatter lasts before FadeIn; it is also taken off the clip length when EnterFadeIn
    /// sizes the camera zoom.
    /// </summary>
    public const float          FADEIN_TIME = 1.16f;        //!< ガラスが壊れた後のフェードインまっち！
    public const float          SUMMON_LENGTH = 1.5f;       //!< 召喚演出のながさ.
    /// <summary>
    /// Helper summons take this much off the zoom time in EnterFadeIn and SkipSummon.
    /// </summary>
    public const float          SUMMON_APPEAR_TIME = 0.5f;  //!< 出現するまでの時間.

    /// <summary>
    /// IsCutInEnd treats Flick and End as idle, so the ability camera is only forced on during
    /// Shatter, FadeIn and Summon.
    /// </summary>
    enum State {
        Flick,
        Shatter,
        FadeIn,
        Summon,
        End
    };

    public Animation    _cutInAnim = null;      //!< カットインアニメーション.

    public UITexture    _charaTex = null;       //!< キャラクター.
    public UITexture    _charaTexAdd = null;    //!< キャラクター加算.
    public UILabel      _textName = null;       //!< 名前.
    public UILabel      _textFlavor = null;     //!< 説明.

    public UISprite     _abilityPlate = null;   //!< アビリティのプレート.
    public UISprite     _abilityIcon = null;    //!< アビリティアイコン.
    public UILabel      _abilityName = null;    //!< アビリティ名.
    public UILabel      _abilityText = null;    //!< アビリティテキスト.

    public Color        _abilityColorAction; //!< アクション.
    public Color        _abilityColorAttack; //!< 出撃.
    public Color        _abilityColorField; //!< フィールド.

	public GameObject   _summonEffect = null;   //!< ガラス壊れる.

    /// <summary>
    /// Clip state of the temporary live object made in EnterSummon; SkipSummon jumps it to the end
    /// when it is set.
    /// </summary>
    AnimationState      _liveAnimState;
    int                 _abilityLayer; // UIのレイヤーは起動時にnguiから取得します

    int                 _oldLayer;  // パーティクルのレイヤーを変更してもどすため

    /// <summary>
    /// _pauseUpdater drives the panel clip through Shatter and FadeIn and decides when Summon ends;
    /// _pauseUpdaterDelay drives the character motion and effect particles during Summon.
    /// EnterShatter and EnterSummon clear them before reuse.
    /// </summary>
    PauseUpdater        _pauseUpdater = new PauseUpdater();      //!< ポーズアップデーター.
    PauseUpdater        _pauseUpdaterDelay = new PauseUpdater(); //!< ポーズアップデーター.

    StateMachine<State> _stateMachine = null;   //!< ステートマシーン.
    CharaBehavior       _chara = null;          //!< キャラクター.
    GameObject          _effect = null;         //!< エフェクト.
    bool                _isHelper = false;      //!< true ならヘルパー召喚.
    List<CharaBehavior> _effectChara = new List<CharaBehavior>();

    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake() {
        // Starting in End keeps the machine idle until SetFlick or StartCutIn picks the next
        // state.
        _stateMachine = new StateMachine<State>(State.End,ToString());
        SetupState();
        // The layer the character and summon effect are moved to during the summon; ExitSummon
        // puts the character back on _oldLayer.
        _abilityLayer = LayerMask.NameToLayer("BattleAbility");
    }

    /// <summary>
    /// ステート登録.
    /// </summary>
    void SetupState() {
		_stateMachine.Add( State.Shatter, EnterShatter, UpdateShatter, null );
		_stateMachine.Add( State.FadeIn, EnterFadeIn, UpdateFadeIn, null );
		_stateMachine.Add( State.Summon, EnterSummon, UpdateSummon, ExitSummon );
		// End's enter handler adds a PauseParticle to the effect and destroys it after 3 seconds,
		// then hides this object and stops every sound effect. Anything still finishing must live
		// on other objects, because this one goes inactive.
		_stateMachine.Add( State.End,() => {
			// エフェクトのフレームを整えるために星屑だけ残す
			if ( _effect != null ) {
				_effect.AddComponent<PauseParticle>().SetIncludeChildren();
				Destroy( _effect, 3 );
			}
			gameObject.SetActive(false);
			Sound.SE.StopAll();
		} );
    }

    void Update() {
        _stateMachine.Update();
        // Every frame between Shatter and End, the ability camera is switched on again.
        if (!IsCutInEnd())
        {
            // 最初のカメラを動かしたらアビリティカメラへ
            SingletonMonoBehaviour<CameraManager>.Instance.SetEnableAbilityCamera(true);
        }
    }

    public bool IsCutInEnd() {
        return (_stateMachine.CurrentState == State.Flick) || (_stateMachine.CurrentState == State.End);
    }

    /// <summary>
    /// With enable true, the panel shows with its clip seeked to time and the machine heads to
    /// Flick; with false it heads to End, whose handler hides the object. The summon effect is
    /// switched off in both cases.
    /// </summary>
    public void SetFlick( bool enable, float time ) {
		gameObject.SetActive( enable );
		_summonEffect.SetActive( false );
		if ( enable ) {
			_cutInAnim.Play( "Btl_Panel_SummonCutin_0" );
			_cutInAnim[ "Btl_Panel_SummonCutin_0" ].time = time;		// 一時停止のため
			_stateMachine.SetNextState( State.Flick );
		} else {
			_stateMachine.SetNextState( State.End );
		}
    }

    /// <summary>
    /// chara must already have _param and _heroWork set, because Shatter reads them immediately.
    /// The battle is paused before any state change.
    /// </summary>
    public void StartCutIn( CharaBehavior chara, bool isHelper ) {
        SetFlick(true, FLICK_TIME);

        SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true, true );
		_chara = chara;
		_isHelper = isHelper;

		// SetFlick has just switched the effect off; it is switched back on here once the panel is
		// set up.
		_summonEffect.SetActive( true );

        if (!SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
        {
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityCutIn().StandbyCutIn();
        }

        // ちょっと初回一瞬だけ空白があるので素早くします。
        _stateMachine.SetNextStateImmediate(State.Shatter);
    }

    /// <summary>
    /// Seconds left in Shatter, set to FADEIN_TIME on entry and counted down with
    /// PauseManager.GetDeltaTime.
    /// </summary>
    float counter;
	private void EnterShatter() {
		Sound.SE.PlaySE( "SE_FIX", null );
		if ( _isHelper ) {
			Sound.SE.PlaySE( "SE_BATTLE_SUPPORT_REVIVE_FLICK", null );
		} else {
			Sound.SE.PlaySE( "SE_BATTLE_REVIVE_FLICK", null);
		}

        // Clearing the texture and material first means the additive copy below is skipped when
        // ApplyTo leaves no material.
        _charaTex.mainTexture = null;
        _charaTex.material = null;
        string stT = string.Empty;
        // A revived boss shows the stand picture for revive_revenant_id; everyone else uses the
        // hero's cid.
        if (_chara._param.IsReviveBoss())
        {
            stT = TextureManager.GetPartyCharaStandFileName(_chara._param.revive_revenant_id);
        }
        else
        {
            stT = TextureManager.GetPartyCharaStandFileName(_chara._heroWork._battleParam.cid);
        }
        TextureManager.ApplyTo(_charaTex, stT,false);
        if(_charaTex.material != null)
        {
            // The additive overlay gets its own Material copy carrying the same _MainTex and
            // _ChromaTex as the base picture, so both layers show the same character.
            Material stM = new Material(_charaTexAdd.material);
            stM.SetTexture("_MainTex", _charaTex.material.GetTexture("_MainTex"));
            stM.SetTexture("_ChromaTex", _charaTex.material.GetTexture("_ChromaTex"));
            _charaTexAdd.material = stM;
        }
        _textName.text = _chara._heroWork._battleParam.dispName;
        _textFlavor.text = _chara._heroWork._battleParam.titleName;

        // For a boss, the name and title come from hero data when found; otherwise the battle
        // parameter texts set above stay.
        if (_chara._param.IsReviveBoss())
        {
            heroCharaParameter charaHero = DataManager.hero.get(_chara._param.revive_revenant_id);
            if (charaHero != null)
            {
                _textName.text = charaHero.name;
                _textFlavor.text = charaHero.title;
            }
        }
        else
        {
            // Only non-boss summons can be skipped by a tap. ExitSummon removes the handler in
            // every case, and removing a handler that was never added has no effect in C#.
            FingerGestures.OnFingerTap += SkipSummon;
        }
        _pauseUpdater.Clear();
		// The panel clip is registered and started over its full length, then seeked back to
		// FLICK_TIME.
		_pauseUpdater.AddAnime( _cutInAnim[ "Btl_Panel_SummonCutin_0" ] );
        _pauseUpdater.Start(_cutInAnim["Btl_Panel_SummonCutin_0"].length, 0, 1);
		_pauseUpdater.SetTime( FLICK_TIME );	//　この後のアニメションが開始されてしまうので...
        counter = FADEIN_TIME;
	}

    /// <summary>
    /// Shatter lasts a fixed FADEIN_TIME whatever the clip length; at 60 fps with full-speed delta
    /// time that is about 70 frames.
    /// </summary>
    private void UpdateShatter() {
        _pauseUpdater.Update();
        counter -= PauseManager.GetDeltaTime();
        if (counter <= 0.0f)
        {
            _stateMachine.SetNextStateImmediate(State.FadeIn);
        }
    }

    private void EnterFadeIn() {
        Vector3 cameraPoint = BattleUtil.ClampZoom(_chara._transform.position);
        // スキマを埋めるためのリサイズ
        float time = _cutInAnim["Btl_Panel_SummonCutin_0"].length - FADEIN_TIME + SUMMON_LENGTH;
        if ( _isHelper ) {
			time -= SUMMON_APPEAR_TIME;	// ヘルパーはちょっとディレイを入れてみる
		}
		SingletonMonoBehaviour<CameraManager>.Instance.SetZoom(cameraPoint, time, 0.1f, 30.0f);
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI(true,true,true);
		// Boss revival skips SummonManager.StartSummon.
		if ( _chara._param.IsReviveBoss() == false ) {
			SingletonMonoBehaviour<SummonManager>.Instance.StartSummon(_chara);
		}
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetAbilityFade(true);

        // ぱにょれ対応による不整合への対応
        _oldLayer = _chara.gameObject.layer;
        _chara.gameObject.SetLayerRecursively(_abilityLayer);

        // In the demo battle the skill voice plays here; outside it, EnterSummon plays the summon
        // voice instead.
        if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
        {
            Sound.Voice.PlayVoice(_chara._heroWork._battleParam.cid, "btl_skill");
        }
    }

    private void UpdateFadeIn() {
        _pauseUpdater.Update();
        // FadeIn ends only when the updater started in Shatter reports finished, so its length
        // follows whatever remains of the panel clip.
        if (_pauseUpdater.IsFinished()) {
            _stateMachine.SetNextStateImmediate(State.Summon);
        }
    }

    private void EnterSummon() {
		_pauseUpdater.Clear();
		_pauseUpdaterDelay.Clear();
		_effectChara.Clear();

		// This path, taken when _chara.IsHelperSummon is false (a separate flag from _isHelper),
		// turns the character, summons it or changes a boss's body, and ties the ReviveIn motion
		// to the delay updater. It also makes a live object whose own ReviveIn clip state is added
		// to _pauseUpdater.
		if ( _chara.IsHelperSummon == false ) {

			_chara._material.InitDirection(_chara._type, false);
			if (_chara._param.IsReviveBoss())
			{
				_chara.SummonChangeBody();
			}
			else
			{
				_chara.Summon();
			}
            // モーション停止する時間を計算などしない公式のReviveIn
            _chara.SetMotion(CharaMotionType.ReviveIn, 1.0f, 0.0f);
            // SetMotionからしかセットできないので、ディレイの設定
            _chara._motion.SetPauseUpdater( _pauseUpdaterDelay );

            GameObject parent = _chara.CreateSummonLive();
            Animation anim = parent.GetComponent<Animation>();
            string key = CharaMotion.GetMotionName(CharaMotionType.ReviveIn);
            anim.Play(key);
            _liveAnimState = anim[key];
            _pauseUpdater.AddAnime(_liveAnimState);
            // The coroutine runs on the character rather than here, because End deactivates this
            // GameObject and Unity stops coroutines on inactive objects.
            _chara.StartCoroutine(InactiveWaitAnim(parent, anim));

            if (!SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
            {
                // 召喚ボイス参照ID
                if (_chara._param.IsReviveBoss())
                {
                    // Boss summons voice revive_rewriter_id; others voice the live work's cid.
                    Sound.Voice.PlayVoice(_chara._param.revive_rewriter_id, "btl_sum");
                }
                else
                {
                    Sound.Voice.PlayVoice(_chara._liveWork._battleParam.cid, "btl_sum");
                }
            }
        } else {
			// This path activates the character, runs the same ReviveIn motion on the delay
			// updater and resets its ability; it makes no live object.
			_chara.SetActive(true);

			_chara.Summon();
		    // モーション停止する時間を計算などしない公式のReviveIn
		    _chara.SetMotion( CharaMotionType.ReviveIn, 1.0f, 0.0f );
		    // SetMotionからしかセットできないので、ディレイの設定
		    _chara._motion.SetPauseUpdater( _pauseUpdaterDelay );

			// コストなどをリセットする
			_chara._ability.Reset();
		}

		// The summon effect is moved to the ability layer and its particles are handed to the
		// delay updater; End destroys it later.
		_effect = _chara._effect.StartEffect( "be_revenant_summons_a", true );

        _effect.SetLayerRecursively(_abilityLayer);

        _pauseUpdaterDelay.AddParticles( _effect );

        if (_chara._param.IsReviveBoss())
        {
            // For a boss, the effect's local rotation is reset to identity.
            _effect.transform.localRotation = Quaternion.identity;
        }

        _chara._effect.HeroPauseUpdate( true );	// ポーズ時のパーティクル

		// Without _isHelper, Summon ends after SUMMON_LENGTH (1.5 s) and the delay updater gets
		// 0.5 as its second argument; helpers use 1.0 s with 0. Only _pauseUpdater decides when
		// Summon exits.
		if ( _isHelper == false ) {
			_pauseUpdater.Start(SUMMON_LENGTH,0,1);
			_pauseUpdaterDelay.Start(1.0f,0.5f,1);
		} else {
			_pauseUpdater.Start(1.0f, 0, 1);
			_pauseUpdaterDelay.Start(1.0f,0,1);
		}
    }

    private void UpdateSummon() {
        _pauseUpdater.Update();
        _pauseUpdaterDelay.Update();
		if ( _pauseUpdater.IsFinished() ) {
			_stateMachine.SetNextStateImmediate( State.End );
		}
    }

    /// <summary>
    /// Runs whenever Summon is left, including through SkipSummon. Outside the demo, the character
    /// goes to the ability cut-in, flagged true when the option is on or for a boss, and the game
    /// stays paused. In the demo, the game is unpaused and the cut-in GUI closed here. In both
    /// cases the fade ends, the layer is restored and the tap handler removed.
    /// </summary>
    private void ExitSummon() {
		if ( _chara._param.IsReviveBoss() ) {
            Sound.Voice.PlayVoice(_chara._param.revive_revenant_id, "btl_skill");
		}
        if (!SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
        {
            bool summonCutIn = Singleton<BattleOptionManager>.Instance.SummonCutIn || _chara._param.IsReviveBoss();
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityCutIn().StartCutIn(_chara, summonCutIn);
        }
        else
        {
            SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(false, true);
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI(false, true, true);
        }
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetAbilityFade(false);

        // ぱにょれ対応による不整合への対応
        _chara.gameObject.SetLayerRecursively(_oldLayer);

        FingerGestures.OnFingerTap -= SkipSummon;
    }

    /// <summary>
    /// The checks run in sequence, so a tap during Shatter that lands in FadeIn carries straight on
    /// into Summon within the same tap; a tap during Summon ends it.
    /// </summary>
    void SkipSummon(int fingerIndex, Vector2 fingerPos) {
        // フリック演出をスキップ
        _summonEffect.SetActive(false);

        // ステップを進める
        if (_stateMachine.CurrentState == State.Shatter)
        {
            _stateMachine.SetNextStateImmediate(State.FadeIn);
        }

        if (_stateMachine.CurrentState == State.FadeIn)
        {
            // カメラの設定
            Vector3 cameraPoint = BattleUtil.ClampZoom(_chara._transform.position);
            // With no clip remainder left, the zoom covers only SUMMON_LENGTH, 1.5 s, or 1.0 s for
            // helpers.
            if (!_isHelper)
            {
                SingletonMonoBehaviour<CameraManager>.Instance.SetZoom(cameraPoint, SUMMON_LENGTH, 0.1f, 30.0f);
            }
            else
            {
                SingletonMonoBehaviour<CameraManager>.Instance.SetZoom(cameraPoint, SUMMON_LENGTH - SUMMON_APPEAR_TIME, 0.1f, 30.0f);
            }

            // The panel clip is seeked to its end so it does not keep playing after the jump.
            AnimationState state = _cutInAnim["Btl_Panel_SummonCutin_0"];
            state.time = state.length;
            _stateMachine.SetNextStateImmediate(State.Summon);
        }
        else if (_stateMachine.CurrentState == State.Summon)
        {
            // カメラを元の位置へ
            SingletonMonoBehaviour<CameraManager>.Instance.ResetZoom();

            // ぱにょれアニメを終了まで回す
            if (_liveAnimState != null)
            {
                // The live clip and the character motion are both moved to their end, so the
                // character lands in its final pose.
                _liveAnimState.time = SUMMON_LENGTH;
            }

            // 召喚時のモーションを終了データへ
            _chara._motion.SetAnimeTime(_chara._motion.GetAnimeLength());

            _stateMachine.SetNextStateImmediate(State.End);
        }
    }

    /// <summary>
    /// Polls once per frame until the clip stops, then destroys the live object.
    /// </summary>
    IEnumerator InactiveWaitAnim(GameObject target, Animation anim) {
        while (anim.isPlaying)
        {
            yield return null;
        }
        Destroy(target);
    }
}
