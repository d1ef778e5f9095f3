/*
 * Runs the battle screen's overlay UI. It manages the fast-forward and auto buttons, whose on/off
 * state is saved in PlayerPrefs, along with the wave number display, the wave transition fades,
 * the score labels, and the pause, give-up and skip dialogs. It also plays the wave, boss-warning
 * and reinforcement-warning cut-ins as coroutines. These coroutines share the _cutIn flag: each
 * one waits while the flag is set, sets it, and clears it when it ends, so overlapping requests
 * play one after another. Callers poll IsEndWaveCutIn until the transition animation, the wave
 * banner and the roulette have all finished. Initialize applies the saved button preferences, and
 * SkipTutorial tears down whatever cut-in is on screen.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PanelBattleGUI : MonoBehaviour
{
	// Cutin
	public GameObject _nullCutIn = null;					///< カットイン表示用のヌルオブジェクト
		
	// WaveInfo
	public PanelWaveInfo _waveInfo = null;					///< ウェーブ情報パネル(正規)
	/// <summary>
	/// The normal and reversed panels always receive the same wave number and the same visibility,
	/// so keep them in step when adding new calls.
	/// </summary>
	public PanelWaveInfo _waveInfoRev = null;				///< ウェーブ情報パネル(反転)
	
	// Button
	public UISprite _fastSprite = null;						///< 早送りテクスチャ
	public UISprite _autoLabelSprite = null;				///< オート自動テクスチャ
	public UISprite _autoBaseSprite = null;					///< オート自動テクスチャ
	public GameObject _autoEffect = null;					///< オート自動エフェクト
	public Animation _autoAnim = null;						///< オート自動アニメーション
	public GameObject _fastButton = null;					///< 早送りボタン
	public GameObject _autoButton = null;					///< 自動実行ボタン
	public GameObject _pauseButton = null;					///< ポーズボタン
	public GameObject _skipButton = null;					///< スキップ
	
	// ProtectRoot
	public GameObject _battleRoot = null;					///< バトル操作GUI保護プレファブ
	public GameObject _abilityRoot = null;					///< アビリティGUI保護プレファブ
	
	// Wave遷移用Fade
	public FadeObject _waveFade;							///< フェードエフェクト
	public GameObject _waveTransition = null;               ///< エフェクトが入る用のゲームオブジェクト
	public Animation _waveTransitionAnime = null;           ///< エフェクトのアニメーション
	
	// Abilityフェード
	public FadeObject _abilityFade = null;					///< フェードエフェクト
	
	// 保護コライダー
	public GameObject _nullBattleInfo = null;				///< 上側GUI動かす
  	public GameObject _nullCharaInfo = null;				///< 操作するキャラGUI動かす
	
	// GUIアニメ
	public Animation _battleGUIAnim = null;								///< バトルGUIアニメーション
	
	// スコア
	[SerializeField] private Animation _scoreAnim = null;					///< スコアアニメーション
	/// <summary>
	/// Shows the running total from BattlePointManager, not a sum kept by this class.
	/// </summary>
	[SerializeField] private UILabel _scoreLabel = null;					///< スコア表示ラベル
	[SerializeField] private Animation _scoreRevAnim = null;				///< スコアアニメーション
	/// <summary>
	/// Shows the score gained during a summon, prefixed with an icon tag, while _scoreRevValue is 0
	/// or more.
	/// </summary>
	[SerializeField] private UILabel _scoreRevLabel = null;					///< スコア表示ラベル

	/// <summary>
	/// Set by whichever cut-in coroutine is running. Every other cut-in coroutine spins on it
	/// before starting, which queues them.
	/// </summary>
	private bool _cutIn = false;											///< カットイン中のフラグ
	/// <summary>
	/// Tracks whether the GUI is in its cut-in (moved out) state. It lets SetCutInGUI ignore
	/// repeated requests for the same state.
	/// </summary>
	private bool _guiAnim = false;											///< GUIがアニメーション中か
	
	private GameObject _pauseInfo = null;									///< ポーズ情報
	
	/// <summary>
	/// Non-null only while the wave banner exists. IsEndWaveCutIn treats null as finished.
	/// </summary>
	private PanelWaveInfo _waveCutin = null;								///< Wave表示用カットイン
	
	private Roulette _roulette = null;										///< スキルルーレット
	/// <summary>
	/// Passed to Roulette.Initialize and replaced by its return value, so each wave's roulette
	/// receives the previous wave's result. It is -1 before the first roulette.
	/// </summary>
	private int _roulettePreChara = -1;										///< 前のキャラ
	private float _rouletteSpeed = 1.0f;									///< ルーレットスピード
	private float _rouletteAddTime = 0.0f;									///< ルーレットが増加
	
	private string _skipTutorialMessage;									///< スキップの時に聞くメッセージ

	/// <summary>
	/// Kept in a field, unlike the reinforcement warning, so that SkipTutorial can destroy it
	/// mid-animation.
	/// </summary>
	private GameObject _bossWarning = null;

	/// <summary>
	/// -1 means the summon score overlay is inactive. StartScoreCutIn sets it to 0, AddScore
	/// accumulates into it, and EndScoreCutIn returns it to -1.
	/// </summary>
	private int _scoreRevValue = -1;										// 反映獲得スコア(-1が非表示)

	#region Property

	public string SkipTutorialMessage{ set{ _skipTutorialMessage = value; }}

	#endregion

	#region Function

	/** 起動時の処理*/
	void Awake()
	{
		// GUIアニメ
		_battleGUIAnim["BattleGUI_In_Bottom"].layer = 1;
		// Animation.Play stops other clips on the same layer by default. Moving the bottom clips
		// to layer 1 lets SetCutInGUI play a top clip and a bottom clip at the same time.
		_battleGUIAnim["BattleGUI_Out_Bottom"].layer = 1;
	}
	
  	/** 開始処理*/
	void Start() {
		// _guiAnim starts false, so this plays both Out clips and the battle GUI begins moved off
		// screen.
		SetCutInGUI(true, true, true);
		SetDispWave(false);
	}
	
	/** GUI初期化 */
	public void Initialize()
	{
		// A missing key reads as 0, so auto play is off on the first run.
		SingletonMonoBehaviour<PlayerManager>.Instance.SetAutoPlay(PlayerPrefs.GetInt("BattleAutoButton", 0) == 1);
		
		// This only switches fast speed on. When the preference is 0, the battle speed is left as
		// BattleManager already has it.
		if(PlayerPrefs.GetInt("BattleFastButton", 0) == 1)
		{
			// 倍速設定
			SingletonMonoBehaviour<BattleManager>.Instance.SetBattleFastSpeed();
		}
		
		// UI更新
		UpdateUI(false);
	}

	/**  更新処理. */
	void Update()
	{
		// AndroidBackキー
		if(SequenceManager.IsAndroidBack() 
			&& SequenceManager.GetBlockFlag() == false && SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial == false)
		{
			// バトルタイム
			if(SingletonMonoBehaviour<BattleManager>.Instance.IsBattleTime() && SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() == false)
			{
				// The Back key opens the pause menu only during battle time and outside a wave
				// interval. OnPauseButton then applies its own state checks.
				OnPauseButton();
			}
		}
	}
	
	/** GUIを更新. */
	public void UpdateUI(bool autoDisp)
	{
		// fastにするかどうか見て、文字を変えるだけ
		if(PlayerPrefs.GetInt("BattleFastButton") != 0)
		{
			// The sprite follows the saved preference rather than the actual battle speed.
			// OnFastPlayButton therefore writes the preference before calling this.
			_fastSprite.spriteName = "btl_btn_fastForward_on";
		}
		else
		{
			_fastSprite.spriteName = "btl_btn_fastForward";
		}
		
		// autoにするかどうか見て
		if(SingletonMonoBehaviour<PlayerManager>.Instance.IsAutoPlay() == true)
		{
			_autoLabelSprite.spriteName = "btl_btn_auto_on";
			_autoBaseSprite.spriteName = "btl_btn_flame_on";
			_autoEffect.SetActive(true);
			
			// autoDisp is true only from the auto button, so the mode-switch animation plays on a
			// user toggle and not from Initialize.
			if(autoDisp == true)
			{
				_autoAnim.Play("Btl_AutoBtn_Auto");
			}
		}
		else
		{
			_autoLabelSprite.spriteName = "btl_btn_auto_off";
			_autoBaseSprite.spriteName = "btl_btn_flame_off";
			_autoEffect.SetActive(false);
			
			if(autoDisp == true)
			{
				_autoAnim.Play("Btl_AutoBtn_Manual");
			}
		}
	}

	/**  WAVE数を設定. */
	public void SetWaveNum(int num, int max, bool isContinue)
	{
		_waveInfo.SetWaveNum(num, max);
		_waveInfoRev.SetWaveNum(num, max);
		
		// UIを非表示
		SetDispWave(false);

		// 無敵ウェーブか
		List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		// When continuing and no enemy is alive, the wave cut-in is skipped. Any returns false on
		// an empty list, so an empty enemy list also counts as none alive.
		bool bossNow = isContinue && (enemies.Any(a => a.IsAlive()) == false);

		// During a great battle the flag is forced false, so the wave cut-in always plays there.
		if(GreatBattle.TransitionManager.GetInstance().isBattle)
		{
			//ぜってーカットインを出さねえ
			bossNow = false;
		}

		if(bossNow == false)
		{
			// The coroutine first waits for any running cut-in, so several SetWaveNum calls queue
			// rather than overlap.
			StartCoroutine(AnimateWaveInfo(num, max, isContinue));
		}
	}

	/** WaveInfoを表示・非表示*/
	public void SetDispWave(bool disp)
	{
		_waveInfo.gameObject.SetActive(disp);
		_waveInfoRev.gameObject.SetActive(disp);
	}
	
	/** Wave終了カットインが終了したか*/
	public bool IsEndWaveCutIn()
	{
		// ウェーブカットイン再生
		if(_waveTransitionAnime.isPlaying)
		{
			// The transition effect started by StartWaveTransition has to finish before the banner
			// and roulette checks matter.
			return false;
		}
		
		// ウェーブ表示
		if(_waveCutin != null && _waveCutin.IsFinish() == false)
		{
			return false;
		}
		
		// ルーレット
		if(_roulette != null && _roulette.IsFinish() == false)
		{
			return false;
		}
		
		// Reached when nothing is playing, including when the banner and roulette were never
		// created or were already cleaned up and nulled.
		return true;
	}

	/** BOSS警告演出 */
	public void SetBossWarning()
	{
		StartCoroutine(AnimateBossWarning());
	}

	/** 増援警告演出 */
	public void SetEnemyWarning()
	{
		StartCoroutine(AnimateEnemyWarning());
	}

	/** ルーレットの設定 */
	public void SetRoulette(float speed, float addTime)
	{
		_rouletteSpeed = speed;
		_rouletteAddTime = addTime;
	}

	/** GUIの表示有無 */
	public void EnableGUI(bool flag)
	{
		_battleRoot.SetActive(flag);
		_abilityRoot.SetActive(flag);
	}
	
	/** カットイン時のGUIのアニメーション */
	public void SetCutInGUI(bool isCutIn, bool top = true, bool bottom = true)
	{
		// A call matching the current state does nothing. For example, SetCutInGUI(true, true,
		// false) when _guiAnim is false plays only Out_Top and sets _guiAnim to true. A later
		// SetCutInGUI(false) then plays both In clips.
		if(_guiAnim != isCutIn)
		{
			_guiAnim = isCutIn;
			
			if(top == true)
			{
				_battleGUIAnim.Play(isCutIn == true ? "BattleGUI_Out_Top" : "BattleGUI_In_Top");
			}
			
			if(bottom == true)
			{
				_battleGUIAnim.Play(isCutIn == true ? "BattleGUI_Out_Bottom" : "BattleGUI_In_Bottom");
			}
		}
	}

	/** トップのGUIを表示させる. TutorialFormationの冒頭で呼ばれる */
	public void SetGUITopIn()
	{
		// This bypasses _guiAnim, so the flag keeps its previous value.
		_battleGUIAnim.Play("BattleGUI_In_Top");
	}

	/** カットインシーケンス終了と共に操作GUIを画面から画面外へ */
	public void ResetCutInGUI()
	{
		_battleGUIAnim.Stop();
		// Stop freezes the clips wherever they are. Both moving roots are then snapped back to y 0
		// so nothing is left half-animated.
		_nullBattleInfo.transform.SetPositionY(0.0f);
		_nullCharaInfo.transform.SetPositionY(0.0f);
	}
	
	/** カットイン中のGUIのアニメーションの判定 */
	public bool IsCutInGUI()
	{
		return _guiAnim;
	}
	
	/** [アニメーション]WAVE情報表示 */
	private IEnumerator AnimateWaveInfo(int num, int max, bool isContinue)
	{
		// Waits for any boss, reinforcement or other wave cut-in to clear _cutIn.
		while(_cutIn == true)
		{
			yield return null;
		}
		Sound.SE.PlaySE("SE_BATTLE_WAVE_CUTIN");
		
		// カットイン中フラグON
		_cutIn = true;
		
		// ウェーブ表示
		_waveCutin = PanelWaveInfo.Create(_nullCutIn);
		_waveCutin.In(num, max);
		
		// ルーレット表示
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsRouletteDisable == false)
		{
			_roulette = Roulette.Create(_nullCutIn);
			// The returned character is stored for the next wave's roulette.
			_roulettePreChara = _roulette.Initialize(_roulettePreChara, isContinue, _rouletteSpeed, _rouletteAddTime);
		}
		
		// 2秒
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(2.0f));

		// ちょっとさがって
		_waveCutin.Out();

		while(_waveCutin.IsFinish() == false){
			yield return null;
		}

		// ルーレットと Wave数を消す
		Destroy(_waveCutin.gameObject);
		_waveCutin = null;
		SetDispWave(true);

		// ルーレット終わりまで待つ
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsRouletteDisable == false)
		{
			while(_roulette.IsFinish() == false)
			{
				yield return null;
			}
			
			Destroy(_roulette.gameObject);
			_roulette = null;
		}
		
		// カットイン中フラグOFF
		_cutIn = false;
		
		yield return null;
	}
	
	/** [アニメーション]BOSS演出 */
	private IEnumerator AnimateBossWarning()
	{
		while(_cutIn == true)
		{
			yield return null;
		}
		Sound.SE.PlaySE("SE_BATTLE_BOSS_CUTIN");
		
		// カットイン中フラグON
		_cutIn = true;
		
		// 1.5秒
		_bossWarning = NGUITools.AddChild(_nullCutIn, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/Panel_BossWarning") as GameObject);

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

        WcUtil.SafeDestroy(ref _bossWarning);
		
		// カットイン中フラグOFF
		_cutIn = false;

		yield return null;
	}
	
    /** [アニメーション]増援出現演出 */
    private IEnumerator AnimateEnemyWarning()
    {
        while (_cutIn == true) {
            yield return null;
        }

        // カットイン中フラグON
        _cutIn = true;
        
        // 1.5秒
        GameObject warn = NGUITools.AddChild(_nullCutIn, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/Panel_EnemyWarning") as GameObject);
        
        // The warning object is local, so SkipTutorial cannot reach it. Only StopAllCoroutines
        // there would end this wait.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

        WcUtil.SafeDestroy(ref warn);

        // カットイン中フラグOFF
        _cutIn = false;

        yield return null;
    }

	/** WAVE遷移演出 */
	public void StartWaveTransition(bool isBack)
	{
		// Fades from transparent black to opaque black over 0.5 seconds. FinishWaveTransition runs
		// the reverse. isBack selects which effect clip plays.
		_waveFade.FadeStart(0.5f, new Color(0.0f, 0.0f, 0.0f, 0.0f), Color.black);
		_waveTransition.SetActive(true);
		
		_waveTransitionAnime.Play(isBack == true ? "Fade_Eff_Anime_Out" : "Fade_Eff_Anime_In");
	}
	
	/** WAVE遷移演出終了 */
	public void FinishWaveTransition()
	{
		_waveFade.FadeStart(0.5f, Color.black, new Color(0.0f, 0.0f, 0.0f, 0.0f));
	}
	
	/** BOSS時の演出 */
	public void BossFinish()
	{
		// Flashes from opaque white to transparent white over 1 second.
		_waveFade.FadeStart(1.0f, Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f));
	}

	/** Abilityのフェード有無 */
	public void SetAbilityFade(bool enable)
	{
		if(enable == true)
		{
			_abilityFade.gameObject.SetActive(true);
			// Enabling always resets the fade to 50% black. SetAbilityFadeColor can change it
			// afterwards.
			SetAbilityFadeColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
		}
		else
		{
			_abilityFade.gameObject.SetActive(false);
		}
	}

	/** Abilityフェードを設定 */
	public void SetAbilityFadeColor(Color color)
	{
		_abilityFade.SetColor(color);
	}

	/** スコアの表示位置を取得 */
	public Vector3 GetScorePosition()
	{
		// スコア表示位置のスクリーン座標
		Vector3 scorePosition = _scoreLabel.transform.position;
		
		// スクリーン座標をGUI座標に変換
		Vector3 screenPosition = SingletonMonoBehaviour<CameraManager>.Instance.GetGuiCamera().WorldToScreenPoint(scorePosition);
		
		// レイキャスト
		Ray ray = SingletonMonoBehaviour<CameraManager>.Instance.GetCamera().ScreenPointToRay(screenPosition);
		RaycastHit hit = new RaycastHit();

		bool isHit = Physics.Raycast(ray, out hit);
		
		if(isHit == true)
		{
			return hit.point;
		}
		
		// Returned when the ray hits no collider, so callers receive the world origin in that
		// case.
		return Vector3.zero;
	}

	/** スコアを追加 */
	public void AddScore(int val)
	{
		// val does not change this label, which always shows DispTotalPoint. For example, with
		// _scoreRevValue 0 during a summon, AddScore(150) makes the overlay read 150.
		_scoreLabel.text = SingletonMonoBehaviour<BattlePointManager>.Instance.DispTotalPoint.ToString();

		if(SingletonMonoBehaviour<SummonManager>.Instance.IsSummon() && _scoreRevValue >= 0)
		{
			// 反映スコアも
			_scoreRevValue += val;
			_scoreRevLabel.text = "[i]" + _scoreRevValue.ToString();
			_scoreRevAnim.Play("btl_ScoreRev_In");
		}
		else
		{
			// Outside a summon, or when the overlay is inactive, only the normal score-add
			// animation plays.
			_scoreAnim.Play("btl_Score_Add");
		}
	}

	/** 召喚の経験値カットイン開始 */
	public void StartScoreCutIn()
	{
		_scoreRevValue = 0;
		_scoreRevAnim.Play("btl_ScoreRev_In");
	}

	/** 召喚の経験値カットイン終了 */
	public void EndScoreCutIn()
	{
		if(_scoreRevValue >= 0)
		{
			_scoreRevValue = -1;
			// The guard keeps a second End call from replaying the Out animation.
			_scoreRevAnim.Play("btl_ScoreRev_Out");
		}
	}

	#endregion

	#region GUIButton.binded

	/** ポーズボタン*/
	public void OnPauseButton()
	{
		// Pausing is refused outside the Battle state, before the pause cut-in ends, and once
		// enemy generation has ended.
		if(SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle)
		{
			return;
		}
		
		if(SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd() == false)
		{
			return;
		}
		
		if(SingletonMonoBehaviour<EnemyManager>.Instance.IsEndGenerate == true)
		{
			return;
		}
		
		// ポーズ
		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(true);
		
		// 確認ダイアログ表示
		CreatePauseDialog();
		
		// ルーレット中はSEを止める
		if(_roulette != null && _roulette.IsRotate() == true)
		{
			// All sound effects stop while the roulette spins. The resume callback restarts the
			// spin sound with PlayRotateSE.
			Sound.SE.StopAll();
		}
		
		// SE再生
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}
	
	/** 早送りボタン*/
	public void OnFastPlayButton()
	{
		if(SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle)
		{
			return;
		}
		
		// Toggles using the saved preference as the current state, then saves the opposite value.
		if(PlayerPrefs.GetInt("BattleFastButton") != 0)
		{
			// ノーマル倍速に設定
			SingletonMonoBehaviour<BattleManager>.Instance.SetBattleSpeed(1.0f);
			
			// SE再生
			Sound.SE.PlaySE("SE_CANCEL");
			
			// int型にセーブ
			PlayerPrefs.SetInt("BattleFastButton", 0);
		}
		else
		{
			// 早送り倍速に設定
			SingletonMonoBehaviour<BattleManager>.Instance.SetBattleFastSpeed();
			
			// SE再生
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			
			// int型にセーブ
			PlayerPrefs.SetInt("BattleFastButton", 1);
		}
		
		// UI更新
		UpdateUI(false);
	}
	
	/** 自動戦闘ボタン*/
	public void OnAutoPlayButton()
	{
		if(SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle)
		{
			return;
		}

		PlayerManager playerManager = SingletonMonoBehaviour<PlayerManager>.Instance;
		
		// 自動戦闘ON/OFF
		playerManager.SetAutoPlay(!playerManager.IsAutoPlay());
		
		// SE再生
		Sound.SE.PlaySE(playerManager.IsAutoPlay() == true ? "SE_HANYOU_TOUCH_04" : "SE_CANCEL");
		
		// 記録
		SingletonMonoBehaviour<RecordManager>.Instance.ChangeAuto();

		// int型にセーブ
		PlayerPrefs.SetInt("BattleAutoButton", playerManager.IsAutoPlay() ? 1 : 0);
		
		// UI更新
		UpdateUI(true);
	}
	
	/** スキップボタン */
	public void OnSkipButton()
	{
		// Skipping is accepted only during a tutorial, and then only under the same conditions as
		// pausing.
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial == false)
		{
			return;
		}
		
		if(SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle)
		{
			return;
		}
		
		if(SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd() == false)
		{
			return;
		}
		
		if(SingletonMonoBehaviour<EnemyManager>.Instance.IsEndGenerate == true)
		{
			return;
		}
		
		// スキップ中に設定
		SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsSkipBattle = true;
		
		// ポーズ
		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(true);
		
		// 確認ダイアログ表示
		string title = string.Empty;
		// Comes from SkipTutorialMessage and is null if that was never set.
		string message = _skipTutorialMessage;
		InfoWindow.Show(
			sel => {
				if(sel == true)
				{
					EnableGUI(false);
					
					// スキップ
					SingletonMonoBehaviour<BattleManager>.Instance.RequestSkip();
				}
				else
				{
					SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsSkipBattle = false;
					
					// ドラマ表示していたら解除しない
					if(DramaWindow.IsDone() == true || SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsHolding == true)
					{
						SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(false);
					}
					
					// ルーレット再生してたら
					if(_roulette != null && _roulette.IsRotate() == true)
					{
						_roulette.PlayRotateSE();
					}
				}
			}
		, PanelCommonDialog.TitleType.TextOnly, title, message, "はい"
		, "いいえ");
		
		// ルーレット中はSEを止める
		if(_roulette != null && _roulette.IsRotate() == true)
		{
			Sound.SE.StopAll();
		}
		
		// SE再生
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}
	
	#endregion
	
	/** バトルデモ */
	public void SetDemoBattle()
	{
		NGUITools.AddChild(_battleRoot, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/DemoBattle") as GameObject);
	}
	
	/** PauseInfoが存在するか */
	public bool IsOpenPauseDialog()
	{
		return _pauseInfo != null;
	}
	
	/** ポーズ画面を作る */
	private void CreatePauseDialog()
	{
		// The guard keeps a second pause request from stacking another dialog.
		if(_pauseInfo == null)
		{
			// 生成
			_pauseInfo = PauseInfo.Create(_nullCutIn,
				// 戻る用コールバック
				() => {
					// 非ポーズ
					SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(false);
					
					// SE再生
					Sound.SE.PlaySE("SE_CANCEL");
					
					// ルーレット再生してたら
					if(_roulette != null && _roulette.IsRotate() == true)
					{
						_roulette.PlayRotateSE();
					}

					// Cut - 閉じ
					WcUtil.SafeDestroy(ref _pauseInfo);			
				},
				// あきらめる用コールバック
				() => {
					// 確認ダイアログ表示
					CreateGiveUpDialog(BattleManager.ResultType.Battle,
						(bool ret) => {
							if(ret == false)
							{
								// Declining the give-up rebuilds the pause dialog. By then
								// _pauseInfo has already been destroyed, so the null check passes,
								// and the game stays paused throughout.
								CreatePauseDialog();
							}
						});
					
					// SE再生
					Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

					// Cut - 閉じ
					WcUtil.SafeDestroy(ref _pauseInfo);
				}
			);
		}
	}
	
	/** 確認ダイアログを作る */
	public void CreateGiveUpDialog(BattleManager.ResultType result, System.Action<bool> callback)
	{
		string title = string.Empty;
		string message = NGUIFontColorTag.red + "このバトル中に獲得した宝箱は\n" + "失われてしまいます。" + "[-]" + "\n\n本当によろしいですか？";

		// 大戦ポップアップ
		if (GreatBattle.TransitionManager.GetInstance().isBattle == true)
		{
			// In a great battle the warning changes to the participating characters becoming
			// unable to fight.
			message = NGUIFontColorTag.red + "このバトルに参加しているレブナントは\n" + "戦闘不能になります。" + "[-]" + "\n\n本当によろしいですか？";
		}
		
		// 決定ダイアログ表示
		InfoWindow.Show(
			sel => {
				if(sel == true)
				{
					EnableGUI(false);
					
					// あきらめる
					//大戦の時は専用のリクエストを投げよう
					if (GreatBattle.TransitionManager.GetInstance().isBattle == true)
					{
						SingletonMonoBehaviour<BattleManager>.Instance.RequestGiveUpGreatBattle();
					}
					else
					{
						SingletonMonoBehaviour<BattleManager>.Instance.RequestGiveUp(result, null);
					}
				}
				
				// コールバック
				callback(sel);
			}
		, PanelCommonDialog.TitleType.TextOnly, title, message, "はい"
		, "いいえ");
	}
	
	/** あきらめた後の結果表示用ダイアログ */
	public void CreateGiveUpResultDialog(BattleManager.ResultType result, string overRideTitle = null)
	{
		// A null or empty override falls back to the default title.
		string title = string.IsNullOrEmpty(overRideTitle) ? "バトルをあきらめました。" : overRideTitle;
		string message = "ノーマルガチャなどで入手できる\n" + NGUIFontColorTag.red + "合成チップでレブナントを強化しよう！";
		
		if(result == BattleManager.ResultType.LineOver)
		{
			message = NGUIFontColorTag.red + "敵が出現している位置にキャラクターを動かして、" + "[-]" + "\n敵を迎え撃つようにしよう！";
		}
		
		InfoWindow.Show(sel => {
			if(sel)
			{
				SingletonMonoBehaviour<BattleManager>.Instance.NextScene();
			}
		}, PanelCommonDialog.TitleType.TextOnly, title, message, "OK", null);
	}
	
	/** あきらめた後の結果表示用ダイアログ */
	public void CreateGiveUpResultPictureDialog(BattleManager.ResultType result)
	{
		string title = "tips_info_02";
		
		if(SingletonMonoBehaviour<BattleManager>.Instance.CanContinue() == false && result != BattleManager.ResultType.Battle)
		{
			// The default tip image is tips_info_02. When continuing is not allowed and the result
			// is not Battle, LineOver picks 03 and any other result picks 04.
			title = (result == BattleManager.ResultType.LineOver) ? "tips_info_03" : "tips_info_04";
		}

		TextureManager.LoadTexture("Bundle/Tips", title);

		StartCoroutine(GiveUpLoadTexture(title));
	}

	private IEnumerator GiveUpLoadTexture(string title)
	{
		// ロード待ち
		while(TextureManager.IsLoadFinish() == false)
		{
			yield return null;
		}

		InfoWindow.Show(sel => {
			if(sel)
			{
				SingletonMonoBehaviour<BattleManager>.Instance.NextScene();
			}
		}, PanelCommonDialog.TitleType.SimpleTexture, title, string.Empty, "OK", null);

		yield return null;
	}

	/** バトル結果反映エラーダイアログ */
	public void CreateErrorDialog(DP_RESULT result)
	{
		string title = "[D61900]ネットワークエラー[-]";
		string message = "バトルの結果を正しく反映できませんでした。\n";
		
		if(result == DP_RESULT.ERR_BATTLE_ALREADY_USED_DATA)
		{
			message += "\nこのバトルは既に終了しています。\n";
		}
		
		SystemWindow.SetErrorWindow(
			sel => {
				// 遷移
				SingletonMonoBehaviour<BattleManager>.Instance.NextScene();
				
				// SE再生
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			}, title + "\n" + message + "(Err:" + ((int)result).ToString() + ")", "OK", null
		);
	}

	/** スキップが押された時の処理 */
	public void SkipTutorial()
	{
		// Records whether any cut-in object was torn down. Only then are coroutines stopped.
		bool isInfoDestroy = false;

		if(_roulette != null)
		{
			Destroy(_roulette.gameObject);
			_roulette = null;
			isInfoDestroy = true;
		}

		if(_waveCutin != null)
		{
			Destroy(_waveCutin.gameObject);
			_waveCutin = null;
			isInfoDestroy = true;
		}

		if(_bossWarning != null)
		{
            WcUtil.SafeDestroy(ref _bossWarning);
			isInfoDestroy = true;
		}

		if(isInfoDestroy == true)
		{
			// 動作中のカットイン処理を止める
			StopAllCoroutines();
		}
	}
}
