/*
 * Animates one character's EXP gain on the battle result screen. Initialize reads the previous and
 * current level and gauge rate, shows the gained EXP with digit sprites, and starts a state
 * machine that Update drives through StartWait, GrowUp, EndWait and End, each wait lasting
 * _waitDuration. GrowUp fills the gauge, wrapping it to zero at each level gained and updating the
 * linked card item. A looping sound plays from entering GrowUp until leaving it. IsEnd tells the
 * caller when the sequence has finished.
 */
using System;
using UnityEngine;

// キャラ経験値の表示UI
// prefab : 2D_WC/Prefab/BattleResult/Panel_Result_Exp
public class PanelResultExp : MonoBehaviour
{
    public UISprite _gaugeSpr;	// ゲージ(クロップ率変更で増減する)
    public UISprite _sprLvUp;	// LV表示　UP時はこのスプライトも変更する
    public UISprite _sprLvUpEff;	//Lvのスプライトが変わる際に出すエフェクト
    public GameObject _objGaugeLvMax;	// 最大Lv時ゲージを出す面倒なやつ
    public GameObject _objLvUp;		// 上昇を知らすオブジェクト
    public GameObject _objLvMax;	//最大Levのもののオブジェクト
    public GameObject _objNum;		// 最大Lvの場合、数字が表示されないので、そこに表示するもの
    public UISprite [] _numSpr;	// 数字スプライト

    // ステートマシン
    StateMachine<State> _stateMachine;

    // ゲージ上昇系
    private const float _growUpDuration			= 0.6f;	// ゲージを上昇させる時間

    private const float _waitDuration				= 1.0f;	// 表示後のWAIT

    enum State
    {
        StartWait,
        GrowUp,
        EndWait,
        End
    }

    int _prevLv;
    int _nowLv;
    int _maxLv;

    float _prevGaugeRate;
    float _nowGaugeRate;

    float _currentGaugetRate;
    float _addGauge;
    float _dispExp;	// 表示する獲得経験値

    CriAtomPlayValue	_seExpUp;

    bool	_isLvUp;
    public bool IsLvUp { get { return _isLvUp; } }

    // レベルアップ時のカードUI更新用
    CardListItem		_cardItem;

    void Awake()
    {
        _objLvUp.SetActive( false );
        _objLvMax.SetActive( false );
        _objGaugeLvMax.SetActive(false);

        // The machine is built in End with three states registered; Initialize later jumps to
        // StartWait.
        _stateMachine = new StateMachine<State>( State.End, "No Name" );

        // Wait
        _stateMachine.Add(
            State.StartWait,
            null,
            UpdateStartWait,
            null );

        // GrowUp
        _stateMachine.Add(
            State.GrowUp,
            EnterGrowUp,
            UpdateGrowUp,
            ExitGrowUp );

        // EndWait
        _stateMachine.Add(
            State.EndWait,
            null,
            UpdateEndWait,
            null );

        _stateMachine.SetNextState();
    }

    public void	Initialize( CharaResultInfo resultInfo, int getExp, CardListItem cardItem ) 
    {
        // レベル、EXP情報がなければ表示を止める。
        if ( resultInfo == null )
        {
        	this.gameObject.SetActive( false );
        	return;
		}


        // FillAmountが推移を滑らかにしてくれる。
        _prevGaugeRate = resultInfo.prev.expRate;
        _currentGaugetRate = _prevGaugeRate;
        _nowGaugeRate = resultInfo.now.expRate;
        _gaugeSpr.fillAmount = _prevGaugeRate;

        _prevLv		= resultInfo.prev.lv;
        _nowLv		= resultInfo.now.lv;
        _maxLv		= resultInfo.now.maxlv;

        // 今回の経験値で、レベルが上がるかの判定
        _isLvUp = _prevLv < _nowLv;

        _dispExp = getExp;
        // Total gauge travel counts a full gauge per level gained; e.g. rate 0.5 at level 3 to
        // 0.25 at level 5 gives 0.25 - 0.5 + 2 = 1.75.
        _addGauge = _nowGaugeRate - _prevGaugeRate;

        // 1LV分はゲージ100パー増加
        if ( _isLvUp )
        {
            _addGauge += ( _nowLv - _prevLv ) * 1.0f;
        }

        // 最大Lv時は各オブジェクトを表示しない
        if ( _prevLv >= _maxLv )
        {
            // The check uses the level before this gain, so a character who only reaches max level
            // now starts with the normal display.
            _objLvMax.SetActive( true );

            _objNum.SetActive( false );

            _objGaugeLvMax.SetActive( true );
        }

        // Expの数字をスプライト切り替えする
        SetSpriteNameFromNum( (int)_dispExp );

        _cardItem = cardItem;

        _stateMachine.SetNextStateImmediate( State.StartWait );
    }

    void Update()
    {
        _stateMachine.Update();
    }


    void UpdateStartWait()
    {
        if ( _stateMachine.Time > _waitDuration )
        {
            _stateMachine.SetNextState( State.GrowUp );
            return;
        }
    }

    void EnterGrowUp()
    {
        if ( _addGauge > 0.0f )
        {
            PlayExpUpSE();
        }
    }

    void UpdateGrowUp()
    {
        // ゲージ値更新
        if ( _prevLv < _nowLv ||
             _currentGaugetRate < _nowGaugeRate )
        {
            // Each frame adds this frame's share of _addGauge, so the whole travel takes roughly
            // _growUpDuration seconds; the loop runs while levels remain or the rate is below its
            // target.
            _currentGaugetRate += _addGauge * ( Time.deltaTime / _growUpDuration );

            // ゲージがLvアップで伸びてきてしまった場合、1Lv上げ次のゲージへ
            if ( _currentGaugetRate >= 1.0f && _prevLv < _nowLv )
            {
                // Lvアップで次のゲージに移る場合は演出を出しゼロに戻す演出
                _currentGaugetRate = 0.0f;
                // The overshoot past 1 is dropped, and the level is capped at the final level.
                _prevLv = Mathf.Min( _prevLv + 1, _nowLv );

                _cardItem.SetDummyLevel( _prevLv );

                // 最大Lvの場合、スプライト等を変更する
                if ( _prevLv >= _maxLv )
                {
                    _sprLvUp.spriteName = "btl_res_rev_Max";
                    _sprLvUpEff.spriteName = "btl_res_rev_Max_eff";

                    // 最大Lvになった場合,最大Lv時ゲージをONで表示
                    _objGaugeLvMax.SetActive( true );
                }

                _objLvUp.SetActive( true );
            }
            else if( _currentGaugetRate > _nowGaugeRate && _prevLv == _nowLv )
            {
                // On the final level, the rate is clamped to the target, which also ends the loop
                // on the next frame.
                _currentGaugetRate = _nowGaugeRate;
            }

            _gaugeSpr.fillAmount = _currentGaugetRate;
        }
        else
        {
            // With no level gained and no rise in rate, GrowUp comes straight here on its first
            // update.
            _stateMachine.SetNextState(State.EndWait);
            return;
        }
    }

    void ExitGrowUp()
    {
        StopExpUpSE();
    }


    void UpdateEndWait()
    {
        if( _stateMachine.Time > _waitDuration )
        {
            _stateMachine.SetNextState(State.End);
            return;
        }
    }

    public bool IsEnd()
    {
        return ( _stateMachine.CurrentState == State.End );
    }

    // 経験値加算SE
    void PlayExpUpSE()
    {
        // The null check keeps a second looping sound from starting; StopExpUpSE clears the handle
        // so the sound can start again.
        if( _seExpUp == null )
        {
            _seExpUp = Sound.SE.PlaySE("SE_BATTLE_EXP_UP", 1f, true);
        }
    }

    void StopExpUpSE()
    {
        if( _seExpUp != null )
        {
            _seExpUp.Stop();
            _seExpUp = null;
        }
    }

    void SetSpriteNameFromNum(int num)
    {
        String str = "btl_res_exp_num_0";
        int drawDigitMax = _numSpr.Length;

        int maxValue = (int)Mathf.Pow( 10.0f, drawDigitMax );
        // The cap follows the sprite count; e.g. 3 sprites show at most 999, so 1234 appears as
        // 999.
        num = Mathf.Min(num, maxValue - 1);	// 最大数値は「全部9」

        // 数字の桁数を取得
        int digitNum = num.ToString().Length;

        // 描画しない桁は非表示にする
        for( int i = 0, len = drawDigitMax-digitNum; i < len; i++ )
        {
            // Leading sprites not needed for the digit count are hidden; e.g. 42 on 4 sprites
            // hides sprites 0 and 1.
            _numSpr[i].gameObject.SetActive( false );
        }

        for( int i = drawDigitMax-digitNum; i < drawDigitMax; i++ )
        {
            // Within the used slots, idx 0 is the last sprite, so the last sprite shows the
            // ones digit; e.g. 123 on 4 sprites gives 1, 2, 3 in slots 1 to 3.
            int idx = drawDigitMax - 1 - i;
            int sub = (int)Mathf.Pow( 10.0f, idx );	// 使うのは１桁まで
            int maxNum = (int)Mathf.Pow( 10.0f, idx+1 );
            _numSpr[i].gameObject.SetActive( true );
            _numSpr[i].spriteName = str + ((num % maxNum) / sub).ToString();
        }
    }

}
