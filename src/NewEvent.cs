/*
 * Provides UI helpers for raid and subjugation events: a copyable raid display record, a component
 * that reskins a quest panel per event mode, a key-spending window that confirms a raid unlock,
 * and shared raid text and colours. The confirmation window keeps the key settings and the chosen
 * key count in fields. Refresh sets those fields, and the plus, minus, OK and cancel handlers
 * bound in Reset change or report them.
 */
using System;
using System.Linq;
using UnityEngine;

public class DispRaid
{
    public RaidSetting setting;
    public int requireCnt;
    public int heroID;
    public int own;
    public int accumOwn;
    /// <summary>
    /// Value fields are copied directly, and the nested setting is copied through
    /// RaidSetting.DeepCopy, so setting must not be null.
    /// </summary>
    public DispRaid DeepCopy()
    {
        return new DispRaid()
        {
            setting = setting.DeepCopy(),
            requireCnt = requireCnt,
            heroID = heroID,
            own = own,
            accumOwn = accumOwn
        };
    }
}
public class EventDifficultElemSwitch : BaseObject
{

    /// <summary>
    /// Each mode's integer value indexes the two-entry arrays below: Raid uses 0 and Subjugation
    /// uses 1. DailyBattle has the same value 1, so it shares Subjugation's look. A new mode needs
    /// an entry in every array.
    /// </summary>
    public enum Mode
    {
        Raid,
        Subjugation,
        DailyBattle = Subjugation, // 討伐イベントのエイリアス
    }

    private static readonly string[] s_spriteAPArr
        = { "RaidEve_Gui_questpanel_ap_01", "RaidEve_Gui_questpanel_ap_02" };
    private static readonly string[] s_spriteBGArr
        = { "RaidEve_Gui_questpanel_01", "RaidEve_Gui_questpanel_02" };
    private static readonly Color[] s_bgColorArr
        = { MapUtil.GetFloatColor(138, 0, 187), MapUtil.GetFloatColor(159, 0, 0) };
    private static readonly string[] s_spriteTreasureBGArr
        = { "RaidEve_Gui_questpanel_bonusbg_01", "RaidEve_Gui_questpanel_bonusbg_02" };
    private static readonly string[] s_spriteRankBaseBGArr
        = { "RaidEve_gui_Srankbese_01", "RaidEve_gui_Srankbese_02" };

    [SerializeField]
    private UISprite _spriteAPBG;
    [SerializeField]
    private UISprite _spriteBG;
    [SerializeField]
    private UISprite[] _spriteSimpleArr;
    [SerializeField]
    private UISprite _spriteTreasureBG;
    [SerializeField]
    private UISprite _spriteRankBaseBG;

    /// <summary>
    /// Swaps each named sprite and tints every simple sprite with the mode's colour; if the
    /// simple-sprite array is unset, that step is skipped.
    /// </summary>
    public void SetEventMode(Mode mode)
    {
        int i = (int)mode;
        WidgetUtil.SafeSetSpriteName(_spriteAPBG, s_spriteAPArr[i]);
        WidgetUtil.SafeSetSpriteName(_spriteBG, s_spriteBGArr[i]);
        if (_spriteSimpleArr != null)
        {
            foreach (var sprite in _spriteSimpleArr)
            {
                WidgetUtil.SafeSetColorWidget(sprite, s_bgColorArr[i]);
            }
        }
        WidgetUtil.SafeSetSpriteName(_spriteTreasureBG, s_spriteTreasureBGArr[i]);
        WidgetUtil.SafeSetSpriteName(_spriteRankBaseBG, s_spriteRankBaseBGArr[i]);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; the child paths must
    /// match the prefab hierarchy.
    /// </summary>
    private void Reset()
    {
        _spriteAPBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Info_Ap/Sprite_Ap");
        _spriteBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_panel_type");
        _spriteTreasureBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Treasure_icon/Sprite_bg_01");
        _spriteRankBaseBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Info_Value/Sprite_BG_rank");
        _spriteSimpleArr = new UISprite[5]; // ハードコード
        _spriteSimpleArr[0] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_panel_type/Sprite_bg_01");
        _spriteSimpleArr[1] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Treasure_icon/Sprite_bg_00");
        _spriteSimpleArr[2] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Quest_LV_Field_info/null_info/Sprite_BG");
        _spriteSimpleArr[3] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Info_Value/Sprite_line");
        _spriteSimpleArr[4] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_viewNormal/Null_Info_Value/Sprite_BG");
    }
}
public class RaidConfirmUnlock : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/Raid/Panel_Raid_LockWindow";
    /// <summary>
    /// Longest unlock, in the same minute units as key_time; GetMaxUseKey limits the key count to
    /// it.
    /// </summary>
    private const int kRaidKeyMaxTime = 120;
    /// <summary>
    /// Two hours in seconds; a start time closer than this shows the open-soon warning.
    /// </summary>
    private const int kOpenSoonCriteria = 2 * 60 * 60;

    [SerializeField]
    private UILabel _labelUseResult;
    [SerializeField]
    private UILabel _labelOwnKeyChange;
    [SerializeField]
    private UILabel _labelUseKeyTotal;
    [SerializeField]
    private UISprite _spriteKeyIcon;
    [SerializeField]
    private UILabel _labelWarningOpenSoon;
    [SerializeField]
    private NGUIButtonColorRecursive _btnIncrement;
    [SerializeField]
    private NGUIButtonColorRecursive _btnDecrement;

    public struct InitDesc
    {
        public Action<int> _yesClbk;
        public Action _noClbk;
    }

    /// <summary>
    /// Keys per step, keys owned, minutes per step, and the amount currently chosen, which changes
    /// in steps of _keyNum.
    /// </summary>
    private int _keyNum;
    private int _ownKeyTotal;
    private int _keyTime;
    private int _curUseKeyTotal;

    InitDesc _initdesc;

    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    public void Refresh(RaidSetting setting, int ownKey)
    {
        _keyNum = setting.key_num;
        _keyTime = setting.key_time;
        _ownKeyTotal = ownKey;
        // One step is preselected if the player owns enough keys; otherwise the amount is 0.
        _curUseKeyTotal = _keyNum <= ownKey ? _keyNum : 0;

        RefreshUseKeyTotal(_curUseKeyTotal, _keyNum, _keyTime, _ownKeyTotal);

        string spriteName = ItemDetailParam.GetCategoryIconName(TreasureKind.item, setting.key_type, ItemDetailParam.IconType.Large);
        WidgetUtil.SafeSetSpriteName(_spriteKeyIcon, spriteName);
        //　Openまでのタイミングを求める
        bool enableWarning = false;
        // Keeps the soonest start time that is still in the future and under two hours away.
        int minWait = int.MaxValue;
        RaidSetting.HoldingTime[] times = setting.advent_list;
        var now = DataManager.getServerTime();
        foreach (var holdingTime in times)
        {
            int sec = holdingTime.start - now;
            if (0 < sec && sec < kOpenSoonCriteria && sec < minWait)
            {
                minWait = sec;
                enableWarning = true;
            }
        }
        WidgetUtil.SafeEnableWidget(_labelWarningOpenSoon, enableWarning);
        if (enableWarning) // 表示に際しては切り上げ
        {
            // Example: a start 90 seconds away becomes 150 seconds, which is shown as 2 minutes.
            minWait += 60;
            string s = string.Format("{0}分以内に開催されますがよろしいですか？", minWait / 60);
            WidgetUtil.SafeSetLabel(_labelWarningOpenSoon, s);
        }
    }

    private void RefreshUseKeyTotal(int useKeyTotal, int keyNum, int keyTime, int ownKey)
    {
        // Only whole steps count: with keyNum 2 and keyTime 30, choosing 4 keys shows 60 minutes.
        string useResultStr = string.Format("{0}本で{1}分開放します。", useKeyTotal, keyTime * (useKeyTotal / keyNum));
        WidgetUtil.SafeSetLabel(_labelUseResult, useResultStr);
        string ownKeyChange = string.Format("{0}本⇒{1}本", ownKey, ownKey - useKeyTotal);
        WidgetUtil.SafeSetLabel(_labelOwnKeyChange, ownKeyChange);
        WidgetUtil.SafeSetLabel(_labelUseKeyTotal, string.Format("×{0}", useKeyTotal));
        // Minus is enabled only above one step, and plus only below GetMaxUseKey.
        int minUseKey = keyNum;
        int maxUseKey = GetMaxUseKey(keyNum, keyTime, ownKey);
        if (_btnIncrement != null)
        {
            _btnIncrement.isEnabled = useKeyTotal < maxUseKey;
        }
        if (_btnDecrement != null)
        {
            _btnDecrement.isEnabled = useKeyTotal > minUseKey;
        }
    }

    private void ChangeUseKeyTotal(bool add)
    {
        int min = 0;
        int max = GetMaxUseKey(_keyNum, _keyTime, _ownKeyTotal);
        int diff = add ? _keyNum : -_keyNum;
        // The clamp range is 0 to max, so the amount never goes negative or above the cap.
        _curUseKeyTotal = Mathf.Clamp(_curUseKeyTotal + diff, min, max);

        RefreshUseKeyTotal(_curUseKeyTotal, _keyNum, _keyTime, _ownKeyTotal);
    }

    /// <summary>
    /// 十分な数があり最大数以下にするのが気持ちいい数のうちの最大数。
    /// </summary>
    private int GetMaxUseKey(int keynum, int keytime, int ownKey)
    {
        // Returns the smaller of the keys needed for the longest unlock and the owned keys rounded
        // down to whole steps. Example: keynum 2, keytime 30, owning 9: 120*2/30 = 8 and 9 - 1 =
        // 8, so 8. A keytime of 0 or less gives 0.
        if (keytime > 0)
        {
            int _byMaxTime = kRaidKeyMaxTime * keynum / keytime;
            int _byOwnKey = ownKey - ownKey % keynum;
            return Mathf.Min(_byOwnKey, _byMaxTime);
        }
        return 0;
    }

    private void OnClickYes()
    {
        // When no callback is set, neither the sound nor the callback fires.
        if (_initdesc._yesClbk != null)
        {
            Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
            _initdesc._yesClbk(_curUseKeyTotal);
        }
    }

    private void OnClickNo()
    {
        if (_initdesc._noClbk != null)
        {
            Sound.SE.PlaySE(SoundConstants.kSECancel);
            _initdesc._noClbk();
        }
    }

    private void OnClickIncrement()
    {
        Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
        ChangeUseKeyTotal(true);
    }

    private void OnClickDecrement()
    {
        Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);
        ChangeUseKeyTotal(false);
    }

    void Reset()
    {
        _labelUseResult = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_02/Label_Time");
        _labelOwnKeyChange = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_02/Label_Num");
        _labelUseKeyTotal = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_02/Obj_Btn/Label_Num");
        _spriteKeyIcon = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Window/null_category_02/KeyIcon");
        _labelWarningOpenSoon = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_03/Label");

        // Each button's click handlers are replaced, and the plus and minus components are kept so
        // that RefreshUseKeyTotal can enable or disable them.
        var btn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
        RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickYes));
        btn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
        RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickNo));
        btn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Plus");
        RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickIncrement));
        _btnIncrement = btn.GetComponent<NGUIButtonColorRecursive>();
        btn = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_minus");
        RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickDecrement));
        _btnDecrement = btn.GetComponent<NGUIButtonColorRecursive>();
    }
}
/// <summary>
/// Holds shared text and colours used by raid displays.
/// </summary>
public static class RaidConstants
{
    public const string kStrRaidClosed = "-----";
    public static readonly Color s_colorMask = MapUtil.GetFloatColor(80, 80, 80);
    public static readonly Color s_colorNormal = MapUtil.GetFloatColor(255, 255, 66);
}
