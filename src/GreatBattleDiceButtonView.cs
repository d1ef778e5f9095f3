/*
 * Drives the dice button. Each frame it switches between a return-to-player button and a dice
 * button. A click posts a dice request to the server, and a valid response passes the rolled value
 * to the player. Initialize must run before the first Update because Update and the Enabled setter
 * use the player and the button effect it creates. TearDown removes the event handlers that
 * Initialize added.
 */
using UnityEngine;

public class GreatBattleDiceButtonView : BaseObject
{
    [SerializeField]
    private UILabel _remainingDiceNumLabel = null;

    [SerializeField]
    private UISprite _diceSprite = null;
    
    [SerializeField]
    private UIButton _diceButton = null;
    
    [SerializeField]
    private GameObject _getEffect = null;
    
    GreatBattle.Player _player = null;

    GameObject _buttonEffect = null;
    GameObject _introEffect = null;
    /// <summary>
    /// Local permission to roll. A click clears it, and within this class only SetEnable and Show
    /// set it back to true.
    /// </summary>
    private bool _enebled = true;

    public void Initialize(GreatBattle.Player player)
    {
        _player = player;

        // These subscriptions stay until TearDown removes them.
        _player.OnDiced += OnDiced;
        _player.OnDiceEnded += OnDiceEnded;

        SetRemainingDiceRollNumText();

        // Enabled toggles this effect, so it has to exist before Update first runs.
        _buttonEffect = NGUITools.AddChild(cachedGameObject, GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(GreatBattle.ResourceManager.Prefab.ButtonEffect));

        // The intro effect appears only while the guide flag is unset; a dice click hides it.
        if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE2))
        {
            _introEffect = NGUITools.AddChild(cachedGameObject, GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(GreatBattle.ResourceManager.Prefab.IntroEffect));
        }
    }

    /// <summary>
    /// Polls every frame. When the player is off screen the button becomes a return button that
    /// stays enabled whatever the dice state.
    /// </summary>
    void Update()
    {
        if (IsReturnButton())
        {
            _diceSprite.spriteName = "gbt_btn_dice_Return";
            Enabled = true;
        }
        else
        {
            _diceSprite.spriteName = "gbt_btn_dice";
            bool enable = _player.HasRemainingDiceRollNum();
            // Both conditions must hold: the player has rolls left and no click is still pending.
            Enabled = enable && _enebled;
        }
    }
    
    /// <summary>
    /// Setting the value keeps the button's enabled state and its highlight effect in step.
    /// </summary>
    public bool Enabled
    {
        get { return _diceButton.isEnabled; }
        set
        {
            _diceButton.isEnabled = value;
            _buttonEffect.SetActive(value);
        }
    }

    public void SetEnable(bool enable)
    {
        _enebled = enable;
    }

    public void OnClick()
    {
        // In return mode a click only refocuses the view on the player and sends no dice request.
        if (IsReturnButton())
        {
            _player.Focus();
            return;
        }

        if(!_enebled)
            return;

        // Cleared before the request so repeated clicks are ignored until SetEnable or Show
        // restores it.
        _enebled = false;

        // Item buttons and map hints are disabled while the roll is in progress.
        GreatBattle.ViewManager.GetInstance().SetItemButtonEnable(false);
        GreatBattle.ViewManager.GetInstance().SetMapHintsEnable(false);

        if (_introEffect != null)
        {
            _introEffect.SetActive(false);
        }

        // The request is keyed by the player's current square id. The roll is applied only after
        // the response passes the checks below.
        DataManager.accessor.postGreatBattleDice(_player.square.id, (result, res) => 
        {
            // A no-dice error shows a dialog, and closing the dialog turns on the player's retire
            // option.
            if (res == DP_RESULT.ERR_GBBATTLE_NOT_DICE_ERROR)
            {
                InfoWindow.Show((sel)=>
                {
                    _player.retireEnabled = true;
                }, PanelCommonDialog.TitleType.None, null, Message.GetErrorMsg(Message.Error.GBBattleNoDiceError, res), "OK", null, true, true, PanelCommonDialog.WindowType.Type04);
                return;
            }
            else if (GreatBattle.Errors.GetInstance().CheckError(res))
            {
                return;
            }
            else if(GreatBattle.Errors.GetInstance().CheckTerm(null, true))
            {
                return;
            }
            // The rolled value is read from the metadata's latest response, not from the callback
            // arguments.
            int bulgingEye = GreatBattle.MetaDataManager.GetInstance().lastResponse.bulging_eyes;
            _player.Dice(bulgingEye);
        });

        // The throw sound plays right after the request is issued, not in the response handler.
        Sound.SE.PlaySE("SE_GBT_DICE_THROW");
    }

    public void TearDown()
    {
        _player.OnDiced -= OnDiced;
        _player.OnDiceEnded -= OnDiceEnded;            
    }

    /// <summary>
    /// Refreshes the count label and re-arms the button for a new roll.
    /// </summary>
    public void Show()
    {        
        SetRemainingDiceRollNumText();

        this.gameObject.SetActive(true);

        _enebled = true;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    void OnDiced()
    {
        SetRemainingDiceRollNumText();
    }

    void OnDiceEnded()
    {
    }

    /// <summary>
    /// The label shows the dice count that the metadata holds for the current battle id, not a
    /// count kept on the player.
    /// </summary>
    void SetRemainingDiceRollNumText()
    {
        int greatBattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
        int diceCount = GreatBattle.MetaDataManager.GetInstance().GetDiceCount(greatBattleId);
        _remainingDiceNumLabel.text = diceCount.ToString();
    }

    bool IsReturnButton()
    {
        return !GreatBattle.ViewManager.GetInstance().IsPlayerInView();
    }

    public void DiceGetEffect()
    {
        // Turning the object off first makes reactivation take effect even when it is already
        // active.
        _getEffect.SetActive(false);
        _getEffect.SetActive(true);
    }
}
