/*
 * One on/off row in the battle settings panel. It shows the switch sprite and highlights the
 * active ON or OFF label, sends changes to its callback, and forwards presses and releases to its
 * BattleOption so the description balloon is shown and hidden.
 */
using UnityEngine;

public class BattleOptionItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UISprite _toggleSpr;
    [SerializeField]
    private UILabel _onLabel;
    [SerializeField]
    private UILabel _offLabel;
    [SerializeField]
    private UIToggle _toggle;

    private string _text;
    private System.Action<bool> _callback;
    private BattleOption _option;
    /// <summary>
    /// Stays false until the first Update, so an OnChange raised before then, such as one from
    /// setting the starting value in Initialize, plays no sound.
    /// </summary>
    private bool _enableSe;

    private const string kSwitchOn = "com_gui_switch_on";
    private const string kSwitchOff = "com_gui_switch_off";

    private Color kOnLabelColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    private Color kOffLabelColor = new Color(0.376f, 0.376f, 0.376f, 1.0f);

    public static GameObject Create(GameObject parent, BattleOption option, System.Action<bool> callback, string name, bool on, string text)
    {
        var inst = NGUITools.AddChild(parent, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/BattleOptionItem") as GameObject);
        inst.GetComponent<BattleOptionItem>().Initialize(option, callback, name, on, text);

        return inst;
    }

    public void Initialize(BattleOption option, System.Action<bool> callback, string name, bool on, string text)
    {
        // The handler is added before the value is set. The callback is assigned only after, so
        // the starting value is not sent back to the manager.
        _toggle.onChange.Add(new EventDelegate(OnChange));
        _label.text = name;
        _toggle.value = on;
        SetToggle(_toggle.value);

        _callback = callback;
        _option = option;
        _text = text;
    }
    void Update()
    {
        _enableSe = true;
    }

    public void OnChange()
    {
        if (_enableSe)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        }
        SetToggle(_toggle.value);
        if (_callback != null)
        {
            _callback(_toggle.value);
        }
    }

    /// <summary>
    /// The active side's label is coloured red and the other side's gray.
    /// </summary>
    private void SetToggle(bool on)
    {
        if (on)
        {
            _toggleSpr.spriteName = kSwitchOn;
            _onLabel.color = kOnLabelColor;
            _offLabel.color = kOffLabelColor;
        }
        else
        {
            _toggleSpr.spriteName = kSwitchOff;
            _onLabel.color = kOffLabelColor;
            _offLabel.color = kOnLabelColor;
        }
    }
    
    /// <summary>
    /// Passes the row's local position so the panel can place the balloon beside this row.
    /// </summary>
    public void OnPressInfo()
    {
        if (_option != null)
        {
            _option.PressInfo(_text, transform.localPosition);
        }
    }

    public void OnReleaseInfo()
    {
        if (_option != null)
        {
            _option.ReleaseInfo();
        }
    }
}
