/*
 * Shop list entry that shows a revenant hero card for sale: its texture, names, formatted HP and
 * ATK, price, currency unit, time limit and up to five abilities. AwakeImpl finds the child
 * widgets by fixed paths and gives each ability slot its index and a click handler. Refresh then
 * takes a shop item, looks up the hero by the item's id, and fills every widget through setters
 * that skip any field left null. An ability click plays a sound and is passed on to
 * OnClickAbilityCallback when one is set.
 */
using System;
using UnityEngine;

public class ShopElemRevenant : ShopScViewElemBase
{
    /// <summary>
    /// Number of ability slots, looked up as Sprite0 to Sprite4; SetAbilities fills slot i from
    /// position i of the hero's ability ids.
    /// </summary>
    private const int kAbilityTotal = 5;

    public const string kResPath = "2D_WC/Prefab/Shop/ShopElemRevenant";

    // Widget.
    private UILabel _labelNickName;
    private UILabel _labelName;
    private UILabel _labelHP;
    private UILabel _labelATK;
    private UILabel _labelReviveName;
    private UILabel _labelReviveExplanation;
    private UILabel _labelPrice;
    private UILabel _labelCurrencyUnit;
    private UILabel _labelLimit;

    private TextureController _texCard;

    private ShopRevenantAbility[] _abilityArr;

    public ShopElemRevenant()
    {
    }

    /// <summary>
    /// Loads the prefab at kResPath, instantiates it with no parent and returns its component, so
    /// the caller must attach it.
    /// </summary>
    public static ShopElemRevenant Create()
    {
        UnityEngine.Object prefab = WidgetUtil.ResLoad(kResPath);
        GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        ShopElemRevenant ret = obj.GetComponent<ShopElemRevenant>();
        return ret;
    }

    /// <summary>
    /// Read only by OnClickAbility; while it is null, an ability click just plays the sound.
    /// </summary>
    public Action<abilityParameter> OnClickAbilityCallback { private get; set; }

    public override void Refresh(ShopItemDesc desc)
    {
        // 期限.
        SetLimit(desc.end);
        // 値段.
        SetPrice(desc.price);

        // Only the first entry of item_list is used, and its id selects the hero whose stats fill
        // the card.
        heroCharaParameter chara = DataManager.hero.get(desc.item_list[0].id);

        // テクスチャ.
        SetTexture(chara.cid);
        // ニックネーム.
        SetNickName(chara.title);
        // 名前.
        SetName(chara.name);

        // HP.
        SetMaxHP(chara.maxhp);
        // ATK.
        SetMaxATK(chara.maxap);
        // 特性.
        SetAbilities(chara.ability_id);
    }

    /// <summary>
    /// Requests the texture by file name and hands the same name to the card controller; nothing
    /// happens if no controller was found.
    /// </summary>
    private void SetTexture(int id)
    {
        if (_texCard != null)
        {
            string fileName = TextureManager.GetHeroCardFileName(id);
            TextureManager.LoadHeroCardTexture(fileName);
            _texCard.LoadWaitAndSet(fileName, null);
        }
    }

    private void SetNickName(string sz)
    {
        if (_labelNickName != null)
        {
            _labelNickName.text = sz;
        }
    }

    private void SetName(string sz)
    {
        if (_labelName != null)
        {
            _labelName.text = sz;
        }
    }

    private void SetMaxHP(int val)
    {
        if (_labelHP != null)
        {
            // "#,0" adds group separators and drops decimals, so 12345 shows as "12,345" (the
            // separator depends on culture).
            _labelHP.text = val.ToString("#,0");
        }
    }

    private void SetMaxATK(int val)
    {
        if (_labelATK != null)
        {
            _labelATK.text = val.ToString("#,0");
        }
    }

    private void SetReviveName(string sz)
    {
        if (_labelReviveName != null)
        {
            _labelReviveName.text = sz;
        }
    }

    private void SetReviveExplanation(string sz)
    {
        if (_labelReviveExplanation != null)
        {
            _labelReviveExplanation.text = sz;
        }
    }

    private void SetPrice(int val)
    {
        if (_labelPrice != null)
        {
            _labelPrice.text = val.ToString("#,0");
        }

        PlayerInfo playerInfo = DataManager.user.player;
        int haveTokenCount = playerInfo.GetOwnItem(ItemCode.TOKEN_ITEM);
        // The buy button is enabled only when owned tokens cover the price: 300 tokens against a
        // price of 500 disables it.
        EnableBtn(haveTokenCount >= val);

        if (_labelCurrencyUnit != null)
        {
            string unit = DataManager.item.GetUnit(16);
            _labelCurrencyUnit.text = unit;
        }
    }

    private void SetLimit(int val)
    {
        if (_labelLimit != null)
        {
            // An end value of zero or less hides the label. Otherwise the time shows without
            // padding, so March 5 at 9:07 reads "3月5日9時7分限定".
            if (val <= 0)
            {
                _labelLimit.gameObject.SetActive(false);
            }
            else
            {
                _labelLimit.gameObject.SetActive(true);
                DateTime dt = DataManager.getDateTime(val);
                _labelLimit.text = string.Format("{0}限定", dt.ToString("M月d日H時m分"));
            }
        }
    }

    private void SetAbilities(int[] abiIDArr)
    {
        for (int i = 0; i < abiIDArr.Length; i++)
        {
            int abiID = abiIDArr[i];
            // A non-positive id is skipped and leaves that slot showing whatever it held before.
            if (abiID > 0)
            {
                abilityParameter abi = DataManager.ability.GetAbility(abiID);

                ShopRevenantAbility soulAbi = _abilityArr[i];
                soulAbi.SetAbility(abi);
            }
        }
    }

    // オーバーライド

    protected override void AwakeImpl()
    {
        base.AwakeImpl();

        // Each widget is found by its path below this object; the setters check every field for
        // null before using it.
        _labelNickName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_name/LabelNickName");
        _labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_name/LabelName");

        _labelHP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_param/null_hp/LabelValue");
        _labelATK = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_param/null_atk/LabelValue");

        _labelReviveName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_summon/LabelSummonEffect");
        _labelReviveExplanation = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_summon/LabelSummonEffect＿00");

        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "btnPrice/btn/LabelPrice");
        _labelCurrencyUnit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "btnPrice/btn/Label");

        _labelLimit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_limit/Label");

        _texCard = GetComponentInChildren<TextureController>();

        // 特性.
        {
            int total = kAbilityTotal;
            _abilityArr = new ShopRevenantAbility[total];

            for (int i = 0; i < total; i++)
            {
                string path = string.Format("null_ability/Sprite{0}", i);
                ShopRevenantAbility ability = WidgetUtil.FindChildByPath<ShopRevenantAbility>(cachedTransform, path);
                       
                ShopRevenantAbility.InitDesc desc;
                desc = new ShopRevenantAbility.InitDesc();
                desc._index = i;
                // Every slot reports clicks back through OnClickAbility, so the sound and the
                // callback are handled in one place.
                desc._onClickCallback = OnClickAbility;
                
                ability.Init(desc);
                _abilityArr[i] = ability;
            }
        }
    }

    private void OnClickAbility(abilityParameter abi)
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if (OnClickAbilityCallback != null)
        {
            OnClickAbilityCallback(abi);
        }
    }
}
