/*
 * Animates the experience gauge after a composition. SetInfo reads the previous and new level and
 * experience rate from the player's reinforce result, and FadeIn starts the in clip. Update then
 * runs a small state machine that fills the gauge over a time scaled by the gain, wrapping the
 * fill and playing a level-up clip at each whole-level crossing. Skip jumps to the final values.
 * IsLevelUp and IsGaugeUpEnd let the caller follow progress, and FadeOut plays the out clip and
 * ends at End.
 */
using UnityEngine;

public class CardComposeGauge : MonoBehaviour
{
	public Animation _anim;
	public UISprite _gaugeSpr;
	public UISprite _lvUpSpr;
	public UISprite _lvUpEffSpr;
	public UILabel _lvTxt;
	public GameObject _objGaugeMax;
	
	CharaResultInfo _resultInfo;
	private State _state;
	private float _counter;
	private float _beforeRate;		// ベース強化前
	/// <summary>
	/// Total rise of the cumulative rate, where each whole level counts as 1.0.
	/// </summary>
	private float _gainRate;
	private float _currentRate;		// ベース強化直前
	/// <summary>
	/// Next whole-number boundary of the cumulative rate that triggers a level-up clip; it starts
	/// at 1.
	/// </summary>
	private float _borderRate;
	private int _addLv;
	private int _currentLv;
	private int _maxLv;
	private string _curAnim;
	private bool _bGaugeUpEnd;
	private float _durationGaugeUp;
	private float _durationWait = 0.75f;	// 経験値増加後、次の処理に移るまでの待ち時間
	
	enum State
	{
		None = 0,
		FadeIn,
		GaugeUp,		// ゲージ増加
		SkipWait,		// スキップ時待ち
		Wait,			// 経験値増加後待ち（増加が止まってからの待ち）
		LevelUp,
		FadeOut,
		End,
	}
	
	// アニメーションパターン
	enum AnimPtn
	{
		LevelUp = 0,		// レベルアップ
		LevelUpTotal = 1,	// レベルアップ＋居続け
		In = 2,				// インアニメ
		Out = 3,			// アウトアニメ
	}
	
	/// <summary>
	/// Indexed by AnimPtn values, so the entry order must match that enum.
	/// </summary>
	private static readonly string[] AnimStrTbl = new string[]
	{
		"pat_compose_lvup",
		"pat_compose_lvup_stay",
		"pat_compose_exp_gauge_in",
		"pat_compose_exp_gauge_out",
	};
	
	void Awake()
	{
		_state = State.None;
		
	}
	
	public void SetInfo()
	{
		_state = State.None;
		_curAnim = string.Empty;
		_resultInfo = DataManager.user.player.reinforceResult;
		_addLv = _resultInfo.now.lv - _resultInfo.prev.lv;
		_currentLv = _resultInfo.prev.lv;
		_maxLv = _resultInfo.now.maxlv;
		_beforeRate = _resultInfo.prev.expRate;
		// Example: previous level 5 at 0.6 and new level 7 at 0.3 give _addLv 2 and _gainRate 0.3
		// + 2 - 0.6 = 1.7, so the cumulative rate runs from 0.6 to 2.3.
		_gainRate = _resultInfo.now.expRate + (_addLv * 1f) - _beforeRate;
		_borderRate = 1f;
		_bGaugeUpEnd = false;
		_gaugeSpr.fillAmount = _beforeRate;
		_lvUpSpr.spriteName = "rwd_text_lvup";
		_lvUpEffSpr.spriteName = "rwd_text_lvup";
		_lvTxt.text = string.Empty;
		_objGaugeMax.SetActive(false);
	}
	
	void Update()
	{
		switch (_state)
		{
		case State.FadeIn:
			if (!_anim.IsPlaying(_curAnim))
			{
				// Fill time is half a second per level's worth of gain, with a floor of 0.25 s: a
				// gain of 1.7 gives 0.85 s, and a gain of 0.2 gives 0.25 s.
				_durationGaugeUp = _gainRate * 0.5f;
				if (_durationGaugeUp < 0.25f)
					_durationGaugeUp = 0.25f;
				_counter = _durationGaugeUp;
				_state = State.GaugeUp;
			}
			break;
		case State.GaugeUp:
			if (_counter > 0f)
			{
				// 加算量
				float gain = _gainRate * ((_durationGaugeUp - _counter) / _durationGaugeUp);
				// 現在の経験値
				_currentRate = _beforeRate + gain;
				// 境界を超えたかチェック
				if (_currentRate >= 1f)
				{
					// 整数化
					int o = (int)_currentRate;
					// レベル数には整数値を反映
					_lvTxt.text = o.ToString();
					// Only one boundary is counted per frame; if a frame passes two, the next
					// frame catches the second because the rate is still at or above the raised
					// border.
					if (_currentRate >= _borderRate)
					{
						_borderRate += 1f;
						int ptn = (int)AnimPtn.LevelUp;
						_curAnim = AnimStrTbl[ptn];
						_anim.Play(_curAnim);
						if (++_currentLv >= _maxLv)
						{
							_objGaugeMax.SetActive(true);
							_lvUpSpr.spriteName = "rwd_text_lvmax";
							_lvUpEffSpr.spriteName = "rwd_text_lvmax";
						}
					}
					// ゲージの方には小数部のみ反映
					_currentRate -= o;
				}
				// ゲージ反映
				if (_currentLv >= _maxLv)
				{
					_gaugeSpr.fillAmount = 1f;
				}
				else
				{
					_gaugeSpr.fillAmount = _currentRate;
				}
				
				// カウンタ
				_counter -= Time.deltaTime;
			}
			else
			{
				// On completion the fill snaps to the final rate from the result, not to the
				// interpolated value.
				_gaugeSpr.fillAmount = _resultInfo.now.expRate;
				// レベル数には最終値を反映
				_currentRate = _beforeRate + _gainRate;
				if (_currentRate >= 1f)
				{
					int o = (int)_currentRate;
					_lvTxt.text = o.ToString();
					if (_currentRate >= _borderRate)
					{
						int ptn = (int)AnimPtn.LevelUp;
						_curAnim = AnimStrTbl[ptn];
						_anim.Play(_curAnim);
						if (++_currentLv >= _maxLv)
						{
							_objGaugeMax.SetActive(true);
							_lvUpSpr.spriteName = "rwd_text_lvmax";
							_lvUpEffSpr.spriteName = "rwd_text_lvmax";
							_gaugeSpr.fillAmount = 1f;
						}
					}
				}
				
				// 終了
				_counter = 0f;
				// With _counter at zero, the LevelUp and Wait phases each pass after one frame
				// unless Skip has loaded the _durationWait delay.
				if (_addLv > 0)
				{
					_state = State.LevelUp;
				}
				else
				{
					_state = State.Wait;
				}
			}
			break;
		case State.LevelUp:
			if (_counter > 0f)
			{
				_counter -= Time.deltaTime;
			}
			else
			{
				_state = State.Wait;
			}
			break;
		case State.Wait:
			if (_counter > 0f)
			{
				_counter -= Time.deltaTime;
			}
			else
			{
				_bGaugeUpEnd = true;
			}
			break;
		case State.FadeOut:
			if (!_anim.IsPlaying(_curAnim))
			{
				_state = State.End;
			}
			break;
		}
	}
	
	public void FadeIn()
	{
		// Ignored unless the gauge is fresh from SetInfo, so a repeated call does not restart the
		// clip.
		if (_state == State.None)
		{
			int ptn = (int)AnimPtn.In;
			_curAnim = AnimStrTbl[ptn];
			_anim.Play(_curAnim);
			_state = State.FadeIn;
		}
	}

	public void FadeOut()
	{
		int ptn = (int)AnimPtn.Out;
		_curAnim = AnimStrTbl[ptn];
		_anim.Play(_curAnim);
		_state = State.FadeOut;
	}
	
	public void Skip()
	{
		// Acts only during GaugeUp, so a caller can call it every frame after a tap.
		if (_state == State.GaugeUp)
		{
			_counter = _durationWait;
			_gaugeSpr.fillAmount = _resultInfo.now.expRate;
			if (_addLv > 0)
			{
				int ptn = (int)AnimPtn.LevelUpTotal;
				_curAnim = AnimStrTbl[ptn];
				_anim.Play(_curAnim);
				_state = State.LevelUp;
				// Max is checked against the final level directly, because this path does not
				// advance _currentLv.
				if (_resultInfo.now.lv == _maxLv)
				{
					_objGaugeMax.SetActive(true);
					_lvUpSpr.spriteName = "rwd_text_lvmax";
					_lvUpEffSpr.spriteName = "rwd_text_lvmax";
					_gaugeSpr.fillAmount = 1f;
				}
			}
			else
			{
				_state = State.Wait;
			}
		}
	}
	
	public bool IsLevelUp()
	{
		return _state == State.LevelUp;
	}
	
	public bool IsGaugeUpEnd()
	{
		return _bGaugeUpEnd;
	}
}
