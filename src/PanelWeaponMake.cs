/*
 * Drives a weapon-making effect panel through a small state machine. StartMake moves the panel to
 * the DetailCard layer, plays the tween in reverse and creates the effect prefab once under
 * _nullMakeEffect. Update waits until the effect has loaded, hides the progress icon and plays the
 * tween forward. The tween's finish callback then moves FadeWait to Idle and starts the effect. In
 * Idle, Update invokes the InitDesc finish callback once the effect reports it has ended, then
 * stops at End.
 */
using System;
using UnityEngine;

public class PanelWeaponMake : MonoBehaviour
{
    [SerializeField] public GameObject _nullMakeEffect;
    [SerializeField] public UIEventTrigger _evTrigger;
    [SerializeField] public UITweener _tween;
    private WeaponMakeEffect _weaponMake;
    /// <summary>
    /// Set to LoadWait by Awake and by every StartMake call; FadeWait is left only through
    /// TweenEventReceiver, and Update does nothing in FadeWait or End.
    /// </summary>
    private State _state;

    public class InitDesc
    {
        public System.Action _onFinished;
    }

    private enum State
    {
        LoadWait,
        FadeWait,
        Idle,
        End,
    }

    private long _nowWeaponIdx;
    public long NowWeaponIdx { get { return _nowWeaponIdx; } }

    void Awake()
    {
        _weaponMake = null;
        // Both the reverse and forward tween plays end here; TweenEventReceiver acts only in
        // FadeWait, so the reverse finish during LoadWait is ignored.
        EventDelegate.Set(_tween.onFinished, TweenEventReceiver);
        _state = State.LoadWait;
    }

    private InitDesc _initDesc;
    public void Initialize(InitDesc desc)
    {
        // If this is never called or _onFinished is null, the panel stays in Idle after the effect
        // ends.
        _initDesc = desc;
    }

    public void StartMake()
    {
        int layer = LayerMask.NameToLayer("DetailCard");
        this.gameObject.SetLayerRecursively(layer);

        _state = State.LoadWait;
        _tween.PlayReverse();
        // The effect object is created on the first call and reused on later calls.
        if( _weaponMake == null )
        {
            GameObject obj = NGUITools.AddChild(_nullMakeEffect, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Wep_products/Null_Wep_products02") as GameObject);
            _weaponMake = obj.GetComponent<WeaponMakeEffect>();
        }

        _weaponMake.SetInfo();

        // Read right after SetInfo, so NowWeaponIdx reflects the effect's state once SetInfo has
        // run.
        _nowWeaponIdx = _weaponMake.NowWeaponIdx;
    }
    
    void Update()
    {
        switch (_state)
        {

            case State.LoadWait:
                // ロード待ち
                if ( _weaponMake != null && _weaponMake.IsLoadDone() )
                {
                    SequenceManager.ShowProgressIcon(false);
                    _tween.PlayForward();
                    _state = State.FadeWait;
                }
                break;

            case State.Idle:
                // _weaponMake is non-null here because Idle is reached only from FadeWait, which
                // follows a completed load.
                if(_weaponMake.IsEnd() && _initDesc != null && _initDesc._onFinished != null )
                {
                    _initDesc._onFinished();
                    _state = State.End;
                }
                break;
        }
    }

    // トゥイーンイベント
    void TweenEventReceiver()
    {
        switch (_state)
        {
            // フェードイン 
            case State.FadeWait:
                _state = State.Idle;
                _weaponMake.StartMake();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// True only from the end of the fade-in until the finish callback has fired.
    /// </summary>
    public bool IsEndFadeIn()
    {
        return _state == State.Idle;
    }
}
