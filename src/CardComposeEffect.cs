/*
 * Plays the card-composition result sequence through a state machine that Update steps once per
 * frame; each Enter handler starts a clip and each Update handler waits for that clip or for a
 * tap. SetInfo resets the flags, writes the date and time, queues the base-card and material
 * textures, resets a gauge created on first use, and starts a coroutine that applies the textures
 * once asset loading finishes, which IsLoadDone then reports. StartCompose jumps to Compose. From
 * there the flow runs through the success clips and the gauge to a tap prompt, then to the
 * level-up window or a closing clip, and finally to End, which IsEnd reports.
 */
using System.Collections;
using UnityEngine;

public class CardComposeEffect : MonoBehaviour
{
	public Animation _anim;
	public UITexture _baseCard;
	public UITexture _baseCardAdd;
	public UITexture[] _resourceIcon;
	public GameObject _nullExpGauge;
	public UIEventTrigger _evTrigger;
	public UISprite[] _timeMinSpr;
	public UISprite[] _timeHourSpr;
	public UILabel _timeYMD;
	
	
	enum State
	{
		LoadWait,		// 全データロード待ち
		TitleIn,
		TitleLoop,
		TitleOut,
		Compose,		// 合成
		SuccessEff,		// 多めに祝う演出
		SuccessRes,		// 多めに祝う
		GaugeUp,		// ゲージ上昇
		LevelUpWait,	// レベルアップ演出待ち準備
		LevelUp,		// レベルアップ演出
		PleaseTapIn,
		PleaseTapLoop,
		EndWait,
		End,
	}
	
	private const float _duration = 1.0f;
	
	private CardComposeGauge _composeGauge;
	private CharaResultInfo _resultInfo;
	private int _baseCardId;
	private int _materialNum;
	private string _baseTexName;
	private string[] _resourceTexName;
	
	private bool _bLoadDone;
	/// <summary>
	/// EventClickScreen sets this only while _bTapEnable is true, and the state handlers consume or
	/// clear it.
	/// </summary>
	private bool _bTapScreen;
	private bool _bTapEnable;
	/// <summary>
	/// Name of the clip PlayAnim started last; the Update handlers poll it to tell when that clip
	/// has finished.
	/// </summary>
	private string _curAnim;
	
	private StateMachine<State> _stateMachine;
	
	
	void Awake()
	{
		_composeGauge = null;
		_evTrigger.onClick.Add(new EventDelegate(EventClickScreen));
		_stateMachine = new StateMachine<State>(State.End, ToString());
		SetupState();
	}
	
	/// <summary>
	/// TitleIn, TitleLoop and PleaseTapIn advance with the argument-less SetNextState, so
	/// StateMachine chooses their successor; every other transition names its target.
	/// </summary>
	void SetupState()
	{
		_stateMachine.Add(State.LoadWait);
		_stateMachine.Add(State.TitleIn, TitleIn_Enter, TitleIn_Update);
		_stateMachine.Add(State.TitleLoop, TitleLoop_Enter, TitleLoop_Update);
		_stateMachine.Add(State.TitleOut, TitleOut_Enter, TitleOut_Update);
		_stateMachine.Add(State.Compose, Compose_Enter, Compose_Update);
		_stateMachine.Add(State.SuccessEff, SuccessEff_Enter, SuccessEff_Update);
		_stateMachine.Add(State.SuccessRes, SuccessRes_Enter, SuccessRes_Update);
		_stateMachine.Add(State.GaugeUp, GaugeUp_Enter, GaugeUp_Update);
		_stateMachine.Add(State.LevelUpWait, LevelUpWait_Enter, LevelUpWait_Update);
		_stateMachine.Add(State.LevelUp, LevelUp_Enter, LevelUp_Update);
		_stateMachine.Add(State.PleaseTapIn, PleaseTapIn_Enter, PleaseTapIn_Update);
		_stateMachine.Add(State.PleaseTapLoop, PleaseTapLoop_Enter, PleaseTapLoop_Update);
		_stateMachine.Add(State.EndWait, EndWait_Enter, EndWait_Update);
		_stateMachine.Add(State.End);
	}
	
	public void SetInfo()
	{
		_bLoadDone = false;
		_bTapScreen = false;
		_bTapEnable = false;
		_curAnim = string.Empty;
		// LoadWait has no handlers, so nothing plays until StartCompose is called.
		_stateMachine.SetNextStateImmediate(State.LoadWait);
		
		// 現在時間
		int timeServer = DataManager.getServerTime();
		System.DateTime timeDate = DataManager.getDateTime(timeServer);
		_timeYMD.text = string.Format("{0}年{1}月{2}日", timeDate.Year, timeDate.Month, timeDate.Day);
		SpriteUtil.SetSpriteNameFromNum(ref _timeHourSpr, "rwd_nmber_", timeDate.Hour, true, SpriteUtil.Align.Left);
		SpriteUtil.SetSpriteNameFromNum(ref _timeMinSpr, "rwd_nmber_", timeDate.Minute, true, SpriteUtil.Align.Left);
		
		// テクスチャパス
		_resultInfo = DataManager.user.player.reinforceResult;
		_baseCardId = _resultInfo.charaID;
		_baseTexName = TextureManager.GetHeroCardFileName(_baseCardId);
		if (!TextureManager.Exists(_baseTexName))
		{
			TextureManager.LoadHeroCardTexture(_baseTexName);
		}
		// Every material slot is hidden here, and SetTexture shows only the first _materialNum of
		// them, so unused slots stay hidden.
		for (int i = 0; i < _resourceIcon.Length; ++i)
		{
			_resourceIcon[i].gameObject.SetActive(false);
		}
		// _resourceIcon needs at least as many entries as there are material ids, because
		// SetTexture indexes it by each material's position.
		_materialNum = _resultInfo.materialIds.Length;
		_resourceTexName = new string[_materialNum];
		for (int i = 0; i < _materialNum; ++i)
		{
			_resourceTexName[i] = TextureManager.GetHeroIconFileName(_resultInfo.materialIds[i]);
			if (!TextureManager.Exists(_resourceTexName[i]))
			{
				TextureManager.LoadHeroIconTexture(_resourceTexName[i]);
			}
		}
		
		// ゲージ
		if (_composeGauge == null)
		{
			GameObject obj = NGUITools.AddChild(_nullExpGauge, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Rev_compose/Null_ExpGauge") as GameObject);
			_composeGauge = obj.GetComponent<CardComposeGauge>();
		}
		_composeGauge.SetInfo();
		_composeGauge.gameObject.SetActive(false);
		
		// 全データが揃い次第演出開始
		StartCoroutine("LoadCardTexture");
	}
	
	IEnumerator LoadCardTexture()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Instance;
		
		bool loading = true;
		// loading is updated before the yield, so at least one more frame passes after
		// IsLoadFinish turns true before SetTexture runs.
		while (loading)
		{
			loading = !bundleManager.IsLoadFinish();
			yield return null;
		}
		
		// テクスチャセット
		SetTexture();
		
		yield return null;
	}
	
	public void SetTexture()
	{
		PartyTextureUtil.ApplyTo(_baseCard, _baseTexName);
		PartyTextureUtil.ApplyTo(_baseCardAdd, _baseTexName);
		for (int i = 0; i < _resourceTexName.Length; ++i)
		{
			_resourceIcon[i].gameObject.SetActive(true);
			PartyTextureUtil.ApplyTo(_resourceIcon[i], _resourceTexName[i]);
		}
		
		_bLoadDone = true;
	}

	public void StartCompose()
	{
		_stateMachine.SetNextStateImmediate(State.Compose);
	}
	
	private void PlayAnim(string animName)
	{
		_curAnim = animName;
		_anim.Play(_curAnim);
	}
	
	void TitleIn_Enter()
	{
		PlayAnim("pat_rev_compose_title_in");
	}
	
	void TitleIn_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextState();
		}
	}
	
	void TitleLoop_Enter()
	{
		// Taps count only during the title loop; TitleLoop_Update clears both flags when it
		// consumes one.
		_bTapEnable = true;
		PlayAnim("pat_rev_compose_title_loop");
	}
	
	void TitleLoop_Update()
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_bTapEnable = false;
			_stateMachine.SetNextState();
		}
	}
	
	void TitleOut_Enter()
	{
		PlayAnim("pat_rev_compose_title_out");
	}
	
	void TitleOut_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(State.Compose);
		}
	}
	
	void Compose_Enter()
	{
		// Taps are enabled here and stay enabled through the success and gauge states; a tap
		// during Compose or SuccessEff jumps straight to SuccessRes.
		_bTapEnable = true;
		// The clip is chosen by material count: 3 materials give pat_rev_material_set_in_03, so
		// _anim needs a clip for each count that can occur.
		string animName = string.Format("pat_rev_material_set_in_{0:D2}", _materialNum);
		PlayAnim(animName);
		Sound.SE.PlaySE("SE_COMPOSITION", null);	// 合成SE再生
	}
	
	void Compose_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(State.SuccessEff);
		}
		else
		{
			CheckSkip(State.SuccessRes);
		}
	}
	
	void SuccessEff_Enter()
	{
		string animName = "pat_eff_hex_in_";
		// A successMode of 0 selects the normal clip; any other value selects great.
		animName += _resultInfo.successMode == 0 ? "normal" : "great";
		PlayAnim(animName);
	}
	
	void SuccessEff_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(State.SuccessRes);
		}
		else
		{
			CheckSkip(State.SuccessRes);
		}
	}

	void SuccessRes_Enter()
	{
		string animName = "pat_rev_success_";
		animName += _resultInfo.successMode == 0 ? "normal" : "great";
		PlayAnim(animName);
	}
	
	void SuccessRes_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(State.GaugeUp);
		}
	}
	
	void GaugeUp_Enter()
	{
		_composeGauge.gameObject.SetActive(true);
		_composeGauge.FadeIn();
	}
	
	void GaugeUp_Update()
	{
		if (_composeGauge.IsGaugeUpEnd())
		{
			_stateMachine.SetNextStateImmediate(State.PleaseTapIn);
		}
		else
		{
			// Replays the level-up clip whenever the gauge is in its LevelUp phase and the clip is
			// not already running.
			if (_composeGauge.IsLevelUp() && !_anim.IsPlaying("pat_rev_compose_main_rev_lvup"))
			{
				PlayAnim("pat_rev_compose_main_rev_lvup");
			}
			
			// 加算中タップでスキップ
			if (_bTapScreen)
			{
				// _bTapScreen is not cleared here, so Skip is called every frame after a tap; the
				// gauge ignores these calls once it leaves its GaugeUp phase.
				_composeGauge.Skip();
			}
		}
	}
	
	void LevelUpWait_Enter()
	{
		PlayAnim("pat_rev_compose_main_rev_out");
		_composeGauge.FadeOut();
	}
	
	void LevelUpWait_Update()
	{
		if (!_anim.IsPlaying("pat_rev_compose_main_rev_out"))
		{
			_stateMachine.SetNextStateImmediate(State.LevelUp);
		}
	}
	
	void LevelUp_Enter()
	{
		LevelUpWindow.Show(_resultInfo, true);
		LevelUpWindow.LoadCharaTexture(_resultInfo.charaID);
	}
	
	void LevelUp_Update()
	{
		// This object reaches End only after LevelUpWindow reports it is done.
		if (LevelUpWindow.IsDone())
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}
	
	void PleaseTapIn_Enter()
	{
		// Clears a tap left over from the gauge stage, which would otherwise advance PleaseTapLoop
		// on its first frame.
		_bTapScreen = false;
		PlayAnim("pat_rev_card_in");
	}
	
	void PleaseTapIn_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextState();
		}
	}
	
	void PleaseTapLoop_Enter()
	{
		_bTapEnable = true;
		PlayAnim("pat_rev_card_loop");
	}
	
	void PleaseTapLoop_Update()
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_bTapEnable = false;
			// The result picks the ending: LevelUpWait, then the LevelUp window, then End; or
			// EndWait, then End.
			if (_resultInfo.IsLevelUp())
			{
				_stateMachine.SetNextStateImmediate(State.LevelUpWait);
			}
			else
			{
				_stateMachine.SetNextStateImmediate(State.EndWait);
			}
		}
	}
	
	void EndWait_Enter()
	{
		PlayAnim("pat_rev_compose_main_rev_out");
		_composeGauge.FadeOut();
	}
	
	void EndWait_Update()
	{
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}
	
	
	public bool IsLoadDone()
	{
		return _bLoadDone;
	}
	
	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}
	
	/// <summary>
	/// Registered on _evTrigger.onClick in Awake; a tap made while taps are disabled is dropped,
	/// not queued.
	/// </summary>
	private void EventClickScreen()
	{
		if (_bTapEnable)
		{
			_bTapScreen = true;
		}
	}
	
	/// <summary>
	/// Consumes the tap and jumps to the given state at once.
	/// </summary>
	private void CheckSkip(State state)
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_stateMachine.SetNextStateImmediate(state);
		}
	}
	
	void Update()
	{
		_stateMachine.Update();
	}
}
