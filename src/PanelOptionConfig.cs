/*
 * Shows the sound options and two push-notification switches, and animates the panel in and out
 * through a state machine that the owning manager advances by calling UpdateOutside. Awake finds
 * the widgets, registers the In, Idle and Out states, and loads the saved slider positions and
 * switch states. Each slider callback applies its volume to the sound system and saves it at once.
 * Each switch callback updates the switch graphics, the player option flag and PlayerPrefs.
 * BringIn starts the In state, and IsEnd reports when the closing animation has finished. On
 * destroy, updateOptionFlag is called while a non-blocking progress icon is shown.
 */
using UnityEngine;

public class PanelOptionConfig : PanelOptionBase
{
    public const string kResPath = "2D_WC/Prefab/Option/Config/PanelOptionConfig";

    private const string kSwitchOn = "com_gui_switch_on";
    private const string kSwitchOff = "com_gui_switch_off";

    private TweenScale _twScale;

    [SerializeField]
    private OptionConfigSoundSlider _sliderBGM;
    [SerializeField]
    private OptionConfigSoundSlider _sliderSE;
    [SerializeField]
    private OptionConfigSoundSlider _sliderVoice;

    UIToggle _toggleAPCure;
    UIToggle _toggleNews;

    UISprite _spriteAPCure;
    UISprite _spriteNews;

    UILabel _APCureOn;
    UILabel _APCureOff;
    UILabel _NewsOn;
    UILabel _NewsOff;

    /// <summary>
    /// Red marks the label of the side the switch is on, and grey marks the other side; SetAPCure
    /// and SetNews swap these two colors between the ON and OFF labels.
    /// </summary>
    Color kOnLabelColor = new Color(1f, 0f, 0f, 1f);
    Color kOffLabelColor = new Color(0.376f, 0.376f, 0.376f, 1f);

    /// <summary>
    /// Set by OnClickExit and polled by ST_Idle; ResetFlg clears it on entry to In (through
    /// BringIn), Idle and Out.
    /// </summary>
    bool _onClickExit = false;

    private enum State
    {
        None,
        In,
        Idle,
        Out,
        End,
    }

    private StateMachine<State> _stateMachine;
    private OptionEffectBtnsFader _effectBtnsFader;

    /// <summary>
    /// Clears exit clicks left over from an earlier showing, so the panel does not leave Idle as
    /// soon as it gets there.
    /// </summary>
    public void BringIn()
    {
        ResetFlg();
        _stateMachine.SetNextState(State.In);
    }

    public void Dismiss()
    {
    }

    /// <summary>
    /// Becomes true once ST_Out sees the reverse scale tween at 0 and the button fade-in finished.
    /// </summary>
    public bool IsEnd()
    {
        return _stateMachine.CurrentState == State.End;
    }

    void Awake()
    {
        // コールバック設定
        _toggleAPCure = WidgetUtil.FindChildByPath<UIToggle>(cachedTransform, "null_Config/null_push/pushAPCure/btn");
        // Any onChange fired while the saved values are assigned below runs in state None, so
        // OnChangePushNotifAPCure plays no touch sound then.
        _toggleAPCure.onChange.Add(new EventDelegate(OnChangePushNotifAPCure));
        if (_toggleAPCure != null)
        {
            _spriteAPCure = _toggleAPCure.GetComponentInChildrenWarn<UISprite>();
        }

        _toggleNews = WidgetUtil.FindChildByPath<UIToggle>(cachedTransform, "null_Config/null_push/pushInfo/btn");
        _toggleNews.onChange.Add(new EventDelegate(OnChangePushNotifNews));
        if (_toggleNews != null)
        {
            _spriteNews = _toggleNews.GetComponentInChildrenWarn<UISprite>();
        }

        _APCureOn = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Config/null_push/pushAPCure/LabelON");
        _APCureOff = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Config/null_push/pushAPCure/LabelOFF");
        _NewsOn = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Config/null_push/pushInfo/LabelON");
        _NewsOff = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Config/null_push/pushInfo/LabelOFF");

        _twScale = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "null_Config");

        // The machine starts in None, which gets no handlers here, so nothing animates until
        // BringIn queues In.
        _stateMachine = new StateMachine<State>(State.None, ToString());
        _stateMachine.Add(State.In, ST_In_Enter, ST_In);
        _stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
        _stateMachine.Add(State.Out, ST_Out_Enter, ST_Out);

        // The option menu's shared effect-button fader; In fades those buttons out and Out fades
        // them back in.
        _effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();

        _sliderBGM.Init(new OptionConfigSoundSlider.InitDesc(OnChangeValueBGM));
        _sliderSE.Init(new OptionConfigSoundSlider.InitDesc(OnChangeValueSE));
        _sliderVoice.Init(new OptionConfigSoundSlider.InitDesc(OnChangeValueVoice));

        // Slider positions come from the same MapLocalSave keys that the save methods below write
        // on every change.
        _sliderBGM.SetValue(MapLocalSave.GetFloat("volbgm"));
        _sliderSE.SetValue(MapLocalSave.GetFloat("volse"));
        _sliderVoice.SetValue(MapLocalSave.GetFloat("volvoice"));

        // PlayerPrefs.GetInt returns 0 for a missing key, so both switches start off until the
        // user has turned one on.
        _toggleAPCure.value = (PlayerPrefs.GetInt("PushRecover") == 1) ? true : false;
        _toggleNews.value = (PlayerPrefs.GetInt("PushEnable") == 1) ? true : false;

        // Sets the sprite and label colors directly, so the visuals match the loaded values even
        // if no onChange fires.
        SetAPCure(_toggleAPCure.value);
        SetNews(_toggleNews.value);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        // The progress icon stays up until the updateOptionFlag callback runs; the callback
        // ignores the result.
        SequenceManager.ShowProgressIconNonBlock(true);
        DataManager.accessor.updateOptionFlag((res) =>
        {
            SequenceManager.ShowProgressIconNonBlock(false);
        });
    }

    /// @brief 管理クラスから呼ぶ処理
    public bool CheckAndroidBackKey()
    {
        // Androidの戻るボタン有効判定
        if (!SequenceManager.IsAndroidBack())
        {
            return false;
        }

        // The back key counts as handled only in Idle; during In, Out or End this returns false.
        if( _stateMachine.CurrentState == State.Idle )
        {
            _stateMachine.SetNextStateImmediate(State.Out);
            return true;
        }

        return false;
    }

    /// @brief 管理クラスから呼ぶ処理
    public void UpdateOutside()
    {
        // The panel has no Update of its own, so its states advance only when the manager calls
        // this each frame.
        _stateMachine.Update();
    }

    void ResetFlg()
    {
        _onClickExit = false;
        // Also clears the exit click tracked by the base class, which IsClickExit reads in
        // ST_Idle.
        ResetClickExit();
    }

    #region 状態更新処理
    void ST_In_Enter()
    {
        _twScale.PlayForward();
        _effectBtnsFader.FadeoutAll();
    }
    void ST_In()
    {
        // Both the scale-in tween and the button fade-out must finish before Idle starts.
        if (_twScale.tweenFactor >= 1f && _effectBtnsFader.IsEndAnim())
        {
            _stateMachine.SetNextStateImmediate(State.Idle);
        }
    }

    void ST_Idle_Enter()
    {
        ResetFlg();
    }
    void ST_Idle()
    {
        // Two exit sources are checked, the base class click and the local _onClickExit flag;
        // either one starts Out.
        if (IsClickExit())
        {
            _stateMachine.SetNextStateImmediate(State.Out);
        }
        else if (_onClickExit)
        {
            _stateMachine.SetNextStateImmediate(State.Out);
        }
    }

    void ST_Out_Enter()
    {
        // The slider callbacks are disabled first, so the volumes are no longer changed or saved
        // while the panel closes.
        _sliderBGM.DisableDelegate();
        _sliderSE.DisableDelegate();
        _sliderVoice.DisableDelegate();

        Sound.SE.PlaySE("SE_CANCEL");
        ResetFlg();
        _twScale.PlayReverse();
        _effectBtnsFader.FadeinAll();
        // Writes the PushRecover and PushEnable values set by the switch handlers to disk; the
        // volumes were already saved through MapLocalSave on each change.
        PlayerPrefs.Save();
    }
    void ST_Out()
    {
        // Mirror of ST_In: waits for the tween factor to fall back to 0 after PlayReverse and for
        // the fade-in to end.
        if (_twScale.tweenFactor <= 0f && _effectBtnsFader.IsEndAnim())
        {
            _stateMachine.SetNextStateImmediate(State.End);
        }
    }
    #endregion

    #region UIイベント処理
    void OnClickExit()
    {
        _onClickExit = true;
    }
    #endregion // UIイベント処理

    #region UI変更時処理
    /// <summary>
    /// Every slider move applies the new volume and then writes it to MapLocalSave straight away.
    /// </summary>
    public void OnChangeValueBGM(float f)
    {
        Sound.BGM.SetUserBGMVolume(f);
        saveBGMVolume();
    }
    public void OnChangeValueSE(float f)
    {
        Sound.SE.SetUserSEVolume(f);
        saveSEVolume();
    }
    public void OnChangeValueVoice(float f)
    {
        Sound.Voice.SetUserVoiceVolume(f);
        saveVoiceVolume();
    }

    public void OnChangePushNotifAPCure()
    {
        if (_toggleAPCure != null && _spriteAPCure != null)
        {
            // The touch sound plays only in Idle, so callbacks during Awake or the In animation
            // stay silent.
            if (_stateMachine.CurrentState == State.Idle)
            {
                Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            }
            SetAPCure(_toggleAPCure.value);
            // Keeps three places in step: the switch visuals, the player's option flag and the
            // PlayerPrefs key that Awake reads back.
            DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, _toggleAPCure.value);

            PlayerPrefs.SetInt("PushRecover", (_toggleAPCure.value) ? 1 : 0);
        }
    }

    public void OnChangePushNotifNews()
    {
        if (_toggleNews != null && _spriteNews != null)
        {
            if (_stateMachine.CurrentState == State.Idle)
            {
                Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            }
            SetNews(_toggleNews.value);
            DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, _toggleNews.value);

            PlayerPrefs.SetInt("PushEnable", (_toggleNews.value) ? 1 : 0);
        }

    }

    /// <summary>
    /// With flag true the switch-on sprite is shown, the ON label turns red and the OFF label grey;
    /// with false both are swapped.
    /// </summary>
    void SetAPCure(bool flag)
    {
        if (flag)
        {
            _spriteAPCure.spriteName = kSwitchOn;
            _APCureOn.color = kOnLabelColor;
            _APCureOff.color = kOffLabelColor;
        }
        else
        {
            _spriteAPCure.spriteName = kSwitchOff;
            _APCureOn.color = kOffLabelColor;
            _APCureOff.color = kOnLabelColor;
        }
    }
    
    void SetNews(bool flag)
    {
        if (flag)
        {
            _spriteNews.spriteName = kSwitchOn;
            _NewsOn.color = kOnLabelColor;
            _NewsOff.color = kOffLabelColor;
        }
        else
        {
            _spriteNews.spriteName = kSwitchOff;
            _NewsOn.color = kOffLabelColor;
            _NewsOff.color = kOnLabelColor;

        }
    }
    #endregion

    #region セーブ処理
    void saveBGMVolume()
    {
        // Saves the slider's current GetValue rather than the callback argument, then flushes
        // MapLocalSave.
        MapLocalSave.SetFloat("volbgm", _sliderBGM.GetValue());
        MapLocalSave.Save();
    }

    void saveSEVolume()
    {
        MapLocalSave.SetFloat("volse", _sliderSE.GetValue());
        MapLocalSave.Save();
    }

    void saveVoiceVolume()
    {
        MapLocalSave.SetFloat("volvoice", _sliderVoice.GetValue());
        MapLocalSave.Save();
    }
    #endregion

}
