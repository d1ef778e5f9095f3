/*
 * Shows a "character joined" effect: Refresh sets the message and standing picture for a character
 * ID, and Update drives a state machine each frame. In plays the intro animation and a sound, Loop
 * starts once that animation stops and adds a tap window over the panel, and End follows the first
 * OnClickScreen after Loop begins. Callers poll IsEnd to know when the effect is done.
 */
using UnityEngine;
using SoundManager = Sound;

public class MapEffectGetRelater : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/Search/Panel_Map_Get_Relater";

    const string kAnimIn = "Map_Get_Relater_in";
    const string kAnimLoop = "Map_Get_Relater_loop";

    [SerializeField]
    private TextureController _texCtrChara = null;
    [SerializeField]
    private UILabel _labelMessage = null;
    [SerializeField]
    private UIPanel _uipanel = null;

    Animation _animCtr = null;
    bool _onClickScreen = false;

    enum State
    {
        None,
        In,
        Loop,
        End,
    }

    /// <summary>
    /// Starts in In; None and End have no handlers, so End holds until the object is discarded.
    /// </summary>
    StateMachine<State> _stateMachine;

    public MapEffectGetRelater()
    {
    }

    public bool IsEnd()
    {
        return (_stateMachine.CurrentState == State.End);
    }

    public void Refresh(int charID)
    {
        SetMessage(charID);
        SetTex(charID);
    }

    void SetMessage(int cid)
    {
        if (_labelMessage != null)
        {
            liveCharaParameter lcParam = DataManager.live.get(cid);
            // Name comes from live data for cid, inserted into a fixed message.
            string textureName = string.Format("{0}が仲間になりました。", lcParam.name);
            _labelMessage.text = textureName;
        }
    }

    void SetTex(int cid)
    {
        if (_texCtrChara != null)
        {
            string textureName = TextureManager.GetPartyCharaStandFileName(cid);
            TextureManager.LoadPartyCharaStand(textureName);
            // Cleared first, then LoadWaitAndSet applies the texture once it has loaded.
            _texCtrChara.SetMainTexture(null);
            _texCtrChara.LoadWaitAndSet(textureName, null);
        }
    }

    #region unity callbacks

    void Awake()
    {
        _animCtr = GetComponentInChildren<Animation>();
        _stateMachine = new StateMachine<State>(State.In, this.ToString());
        _stateMachine.Add(State.None, null, null, null);
        _stateMachine.Add(State.In, ST_In_Enter, ST_In, null);
        _stateMachine.Add(State.Loop, ST_Loop_Enter, ST_Loop, null);
        _stateMachine.Add(State.End, null, null, null);

        if (_texCtrChara != null)
        {
            _texCtrChara.SetMainTexture(null);
        }
    }

    void Update()
    {
        _stateMachine.Update();
    }

    #endregion

    /// <summary>
    /// Called on entering each state, so taps made before Loop don't end the effect.
    /// </summary>
    void ResetFlg()
    {
        _onClickScreen = false;
    }

    void ST_In_Enter()
    {
        ResetFlg();
        _animCtr.Play(kAnimIn);
        SoundManager.SE.PlaySE("SE_HANYOU_GET_03", null);
    }
    void ST_In()
    {
        // Moves to Loop once the intro animation has stopped playing.
        if (!_animCtr.isPlaying)
        {
            _stateMachine.SetNextStateImmediate(State.Loop);
            return;
        }
    }
    void ST_Loop_Enter()
    {
        ResetFlg();
        GameObject parentObj = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_Tap_Window");
        Transform windowTrans = WidgetUtil.Create<Transform>("2D_WC/Prefab/Common/Panel_Tap_Window", parentObj);
        UIPanel windowPanel = windowTrans.GetComponent<UIPanel>();
        UIPanel panel = _uipanel;
        // One depth above this effect's panel so the tap window draws over it.
        windowPanel.depth = panel.depth + 1;
    }
    void ST_Loop()
    {
        // Ends on the first tap recorded after Loop was entered.
        if (_onClickScreen)
        {
            _stateMachine.SetNextStateImmediate(State.End);
            return;
        }
    }

    //タッチパネルへ登録しているイベントメソッド
    public void OnClickScreen()
    {
        _onClickScreen = true;
    }
}
