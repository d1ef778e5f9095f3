/*
 * Animates the option screen's button group, its exit button and its left-hand buttons.
 * OptionEffectBtnsFader holds the button group at one of three positions. Callers post a target
 * through PlayAnimBtnsTo, and the state machine, ticked from Update, plays the matching move clip
 * and switches state. The exit button is faded on its own, and its enabled flag is switched as
 * each fade starts. OptionEffectIn starts the opening clips on three Animation components
 * together, and both classes report that they are done by polling isPlaying. OptionMainButton
 * keeps an index and a callback from Init and passes the index back on click.
 */
using UnityEngine;

public class OptionEffectBtnsFader : MonoBehaviour
{
    public enum BtnState
    {
        One,
        Half,
        Zero,
    }
    public enum ExitState
    {
        One,
        Zero,
    }


    const string kAnimBtnsHalfToOne = "anchor_btns_Return";
    const string kAnimBtnsZeroToOne = "anchor_btns_Return_1";
    const string kAnimBtnsZeroToHalf = "anchor_btns_Return_2";

    const string kAnimInExitBtn = "anchor_exit_IN";

    const string kAnimBtnsOneToHalf = "anchor_btns_Move";
    const string kAnimBtnsOneToZero = "anchor_btns_Move_1";
    const string kAnimBtnsHalfToZero = "anchor_btns_Move_2";

    const string kAnimOutExitBtn = "anchor_exit_OUT";

    [SerializeField]
    Animation _animCtrBtns;
    [SerializeField]
    Animation _animCtrExitBtn;

    /// <summary>
    /// Only raises a request flag, and the clip plays in the current state's handler on a later
    /// Update. If several flags are set before then, the handler's order decides: in One, with both
    /// Half and Zero set, Half wins. A request for the state already held is not acted on, and its
    /// flag is cleared on the next state entry.
    /// </summary>
    public void PlayAnimBtnsTo(BtnState e)
    {
        switch (e)
        {
            case BtnState.One: _onGotoOne = true; break;
            case BtnState.Half: _onGotoHalf = true; break;
            case BtnState.Zero: _onGotoZero = true; break;
        }
    }

    // 閉じるボタンのフェードイン、アウト処理.
    public void PlayAnimExitBtn(ExitState newState)
    {
        // _exitState starts at 0, which is ExitState.One, so a first FadeinAll leaves the exit
        // button alone while a first FadeoutAll plays the out clip. Repeating the current state
        // never restarts its clip.
        if (_exitState == newState)
            return;
        _exitState = newState;

        if (newState == ExitState.One)
        {
            // Enabling is switched when each clip starts, not when it ends.
            _cmnExit.EnableButton(true);
            _animCtrExitBtn.Play(kAnimInExitBtn);
        }
        else
        {
            _cmnExit.EnableButton(false);
            _animCtrExitBtn.Play(kAnimOutExitBtn);
        }
    }

    public void PlayAnimAll(BtnState btnState, ExitState exitState)
    {
        PlayAnimBtnsTo(btnState);
        PlayAnimExitBtn(exitState);
    }

    // 消える.
    public void FadeoutAll()
    {
        PlayAnimAll(BtnState.Zero, ExitState.Zero);
    }

    // 現れる.
    public void FadeinAll()
    {
        PlayAnimAll(BtnState.One, ExitState.One);
    }

    // アニメ終了.
    public bool IsEndAnim()
    {
        // True only when neither Animation is playing; ST_In in the item panel polls this each
        // frame.
        return !_animCtrBtns.isPlaying && !_animCtrExitBtn.isPlaying;
    }

    bool _onGotoOne;
    bool _onGotoHalf;
    bool _onGotoZero;
    OptionCommonExit _cmnExit;
    OptionTopButtonList _topBtnList;
    ExitState _exitState = 0;
    StateMachine<BtnState> _statemachine;

    void Awake()
    {
        // Both references come from the shared OptionCommonInterface instance, so it must be
        // reachable before this Awake runs.
        _cmnExit = OptionCommonInterface.instance.GetOptionCmnExit();
        _topBtnList = OptionCommonInterface.instance.GetTopButtonList();

        // Starts in One, the fully shown position, without playing any clip.
        _statemachine = new StateMachine<BtnState>(BtnState.One, ToString());
        _statemachine.Add( BtnState.One, ST_One_Enter, ST_One );
        _statemachine.Add( BtnState.Half, ST_Half_Enter, ST_Half );
        _statemachine.Add( BtnState.Zero, ST_Zero_Enter, ST_Zero );
    }
    void Update()
    {
        _statemachine.Update();
    }

    void ResetFlg()
    {
        _onGotoOne = false;
        _onGotoHalf = false;
        _onGotoZero = false;
    }

    #region Buttons
    void ST_One_Enter()
    {
        ResetFlg();
        // Only entering One reactivates the top button list; Half and Zero leave it as it is.
        _topBtnList.SetActiveImpl( true );
    }
    void ST_One()
    {
        if (_onGotoHalf == true)
        {
            // Each branch plays the clip for its source and target and switches state at once, so
            // the same flag is not handled twice.
            _animCtrBtns.Play(kAnimBtnsOneToHalf);
            _statemachine.SetNextStateImmediate(BtnState.Half);
        }
        else if (_onGotoZero == true)
        {
            _animCtrBtns.Play(kAnimBtnsOneToZero);
            _statemachine.SetNextStateImmediate(BtnState.Zero);
        }
    }

    void ST_Half_Enter()
    {
        ResetFlg();
    }
    void ST_Half()
    {
        if (_onGotoOne == true)
        {
            _animCtrBtns.Play(kAnimBtnsHalfToOne);
            _statemachine.SetNextStateImmediate(BtnState.One);
        }
        else if (_onGotoZero == true)
        {
            _animCtrBtns.Play(kAnimBtnsHalfToZero);
            _statemachine.SetNextStateImmediate(BtnState.Zero);
        }
    }

    void ST_Zero_Enter()
    {
        ResetFlg();
    }
    void ST_Zero()
    {
        if (_onGotoOne == true)
        {
            _animCtrBtns.Play(kAnimBtnsZeroToOne);
            _statemachine.SetNextStateImmediate(BtnState.One);
        }
        else if (_onGotoHalf == true)
        {
            _animCtrBtns.Play(kAnimBtnsZeroToHalf);
            _statemachine.SetNextStateImmediate(BtnState.Half);
        }
    }
    #endregion
}

public class OptionEffectIn : MonoBehaviour
{
    const string kAnimInBtns = "anchor_btns_IN";
    const string kAnimInFooter = "Opt_Footer_IN";
    const string kAnimInHeader = "Opt_Header_IN";
    [SerializeField]
    Animation _animCtrFooter;
    [SerializeField]
    Animation _animCtrHeader;
    [SerializeField]
    Animation _animCtrBtns;

    public void PlayIn()
    {
        // All three clips start in one call, and IsEndAnim waits for the slowest of them.
        _animCtrBtns.Play( kAnimInBtns );
        _animCtrFooter.Play( kAnimInFooter );
        _animCtrHeader.Play( kAnimInHeader );
    }
    public bool IsEndAnim()
    {
        return !_animCtrBtns.isPlaying && !_animCtrFooter.isPlaying && !_animCtrHeader.isPlaying;
    }
}


/// <summary >
/// オプション/メイン画面 左のボタン.
/// </summary >
public class OptionMainButton : BaseObject
{
    public struct InitDesc
    {
        public int _index;
        public System.Action<int> _onClickCallback;
    }
    InitDesc _initdesc;
    [SerializeField]
    NGUIButtonColorRecursive _btnColor;
    [SerializeField]
    UILabel _labelName;
    [SerializeField]
    TextureController _texCtrIcon;

    public void EnableBtn( bool b )
    {
        if( _btnColor != null )
        {
            _btnColor.isEnabled = b;
        }
    }

    /// <summary>
    /// Keeps a copy of desc, whose index and callback OnClickElem uses later.
    /// </summary>
    public virtual void Init( InitDesc desc )
    {
        _initdesc = desc;
        _btnColor.UseCollisionControl( true );
    }
    public void SetName( string sz )
    {
        if( _labelName != null )
        {
            _labelName.text = sz;
        }
    }
    public void SetIcon( string sz )
    {
        if( _texCtrIcon == null )
        {
            return;
        }
        // The texture is enabled before loading, and OnTexStrLoadDone is passed to LoadWaitAndSet
        // so it can resize the texture with MakePixelPerfect.
        _texCtrIcon._uiTex.enabled = true;
		TextureManager.LoadOptionTexture( sz );
        _texCtrIcon.LoadWaitAndSet( sz, OnTexStrLoadDone );
    }

    private void OnTexStrLoadDone()
    {
        UITexture texture = _texCtrIcon._uiTex;
        if( texture != null )
        {
            texture.MakePixelPerfect();
        }
    }

    public void OnClickElem()
    {
        // The sound plays on every click, even when Init gave no callback.
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
        if( _initdesc._onClickCallback != null )
        {
            _initdesc._onClickCallback( _initdesc._index );
        }
    }
}
