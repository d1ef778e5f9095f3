/*
 * Runs a startup logo as a state machine. FadeIn plays the logo fade, Logo holds the logo,
 * TouchWait shows the attention screen, and Attention waits for a screen tap before calling
 * AppInit.SetFinishLogo. FadeIn never advances in Update; it leaves only when DoneFadeLogo is
 * invoked, which notifies AppInit and starts a 1.5 second hold. Logo and TouchWait share _counter
 * as a countdown in seconds, reduced by frame time.
 */
using UnityEngine;

public class PanelDorbetorLogo : MonoBehaviour
{
    public AppInit _appInit;
    public TweenAlpha _tweenLogo;
    public TweenAlpha _tweenLogoBg;
    public TweenAlpha _tweenAttentionL;
    public TweenAlpha _tweenAttentionS;
    public TweenAlpha _tweenAttention;
    public UIEventTrigger _evTrigger;
    public GameObject _objLogo;
    public GameObject _objAttention;

    /// <summary>
    /// Seconds left in the current timed state; each timed state sets it when it is entered.
    /// </summary>
    private float _counter;
    private bool _isLogoDone;
    private bool _touchScreen;

    private State _state;
    private enum State
    {
        None = 0,
        FadeIn,
        Logo,
        TouchWait,
        Attention,
        End,
    }
    
    void Awake()
    {
        _evTrigger.onClick.Add(new EventDelegate(this.EventClickScreen));

        _tweenLogo.ResetToBeginning();
        _tweenLogoBg.ResetToBeginning();
        _tweenAttentionL.ResetToBeginning();
        _tweenAttentionS.ResetToBeginning();
        _tweenAttention.ResetToBeginning();

        _objLogo.SetActive(false);
        _objAttention.SetActive(false);

        // Kept disabled so the logo tweens do not run before Start calls PlayForward.
        _tweenLogo.enabled = false;
        _tweenLogoBg.enabled = false;

        _counter = 0.0f;
        _isLogoDone = false;
        _touchScreen = false;
        _state = State.None;
    }

    void Start()
    {
        _tweenLogo.PlayForward();
        _tweenLogoBg.PlayForward();

        _objLogo.SetActive(true);

        _isLogoDone = false;
        // Not read during FadeIn; DoneFadeLogo overwrites it with 1.5.
        _counter = 1.0f;
        _state = State.FadeIn;

        Sound.SetSavedVolume();

        // ランダムでボイスを再生
        SoundConstants.DorbetorLogoVoice voice = (SoundConstants.DorbetorLogoVoice)Random.Range(0, 10);
        Sound.Voice.PlayDorbetorLogo(voice.ToString());
    }

    void Update()
    {
        switch (_state)
        {
            case State.FadeIn:
                break;

            case State.Logo:
                _counter -= Time.deltaTime;
                if (_counter <= 0.0f)
                {
                    _objAttention.SetActive(true);
                    _objLogo.SetActive(false);

                    _tweenAttention.PlayForward();

                    // The attention screen stays up for 1.2 seconds before the touch prompt
                    // appears.
                    _counter = 1.2f;
                    _state = State.TouchWait;
                }
                break;

            case State.TouchWait:
                _counter -= Time.deltaTime;
                if (_counter <= 0.0f)
                {
                    // 画面タッチ待機
                    SequenceManager.ShowTouchPlease(true);
                    _state = State.Attention;
                }
                break;

            case State.Attention:
                if (_touchScreen)
                {
                    SequenceManager.ShowTouchPlease(false);
                    _appInit.SetFinishLogo();
                    // Update has no case for End, so the component does nothing further.
                    _state = State.End;
                }
                break;
        }
    }

    void DoneFadeLogo()
    {
        // The guard keeps repeated calls outside FadeIn from notifying AppInit again or restarting
        // the hold.
        if (_state == State.FadeIn)
        {
            _appInit.DoneFadeLogo();
            _counter = 1.5f;
            _state = State.Logo;
        }
    }

    void EventClickScreen()
    {
        // Taps before the touch prompt appears are ignored.
        if (_state == State.Attention)
        {
            _touchScreen = true;
        }
    }
}
