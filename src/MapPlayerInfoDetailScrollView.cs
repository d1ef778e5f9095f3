/*
 * Fills a grid of value labels with the player's currencies, owned revenant and weapon counts,
 * deck total power and the experience left to the next rank. Awake looks up every label under the
 * "Grid" child and writes the unit labels once from item data. Refresh reads
 * DataManager.user.player and passes each value to a setter that skips a label it could not find.
 * Awake has to have run before Refresh, because the labels it looks up are the only targets
 * Refresh writes to.
 */
using UnityEngine;

/// <summary>
/// 詳細プレイヤーステータスのスクロールビュー
/// </summary>
public class MapPlayerInfoDetailScrollView : BaseObject
{
    // =======================================================================
    // メンバ変数
    // =======================================================================

    private UILabel _labelECube;
    /// <summary>
    /// Looked up by path in Awake; any of these can be null, which is why each setter checks before
    /// writing.
    /// </summary>
    private UILabel _labelMoney;
    private UILabel _labelGachaPt;
    private UILabel _labelRevenantMemory;
    private UILabel _labelSP;
    private UILabel _labelOwnReve;
    private UILabel _labelOwnWeapon;
    private UILabel _labelRankup;
    private UILabel _labelTotalPower;

    // =======================================================================
    // public メソッド
    // =======================================================================

    /// <summary>
    /// 表示のオンオフをセット
    /// </summary>
    /// <param name="b">オン/オフフラグ</param>
    public void SetActiveImpl(bool b)
    {
        // Shows or hides the whole scroll view object.
        cachedGameObject.SetActive(b);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
    }

    ///	<summary>
    /// リフレッシュ
    /// </summary>
    public void Refresh()
    {
        // With no player data the method returns early and every label keeps the text it had
        // before.
        PlayerInfo info = DataManager.user.player;
        if (info == null)
        {
            return;
        }

        SetECube(info.ECubeTotal);
        SetMoney(info.money);
        SetRevenantCoin(info.gachaPt);
        SetRevenantMemory(info.GetOwnItem(ItemCode.TOKEN_ITEM));
        SetSP(info.GetOwnItem(ItemCode.SHIMATORA_PT));

        // Total power comes from the currently selected deck; when no status exists for it, the
        // label is left unchanged.
        int deckIdx = info.deck.nowDeckIdx;
        PartyDeck.DeckStatus deckStatus = info.deck.getDeckStatus(deckIdx);
        if (deckStatus != null)
        {
            SetTotalPower(deckStatus.totalPower);
        }
        CardInfo[] cards = info.card;
        // A null card array counts as zero owned; 12 cards with a cardMax of 100 shows "12/100".
        int ownCardNum = cards != null ? cards.Length : 0;
        SetOwnRevenant(ownCardNum, info.cardMax);
        WeaponInfo[] weapons = info.weapon;
        int ownWeaponNum = weapons != null ? weapons.Length : 0;
        SetOwnWeapon(ownWeaponNum, info.weaponMax);

        // A next_exp of zero or less is treated as the rank cap, and the label shows "-" instead
        // of a number.
        bool limit = info.next_exp <= 0;
        if (limit)
        {
            SetRankupLimit();
        }
        else
        {
            // Example: next_exp 500 and disp_exp 320 give 180 left to the next rank.
            int diff = info.next_exp - info.disp_exp;
            SetRankup(diff);
        }
    }

    /// <summary>
    /// Eキューブ所持数をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetECube(int val)
    {
        if (_labelECube != null)
        {
            _labelECube.text = val.ToString();
        }
    }

    /// <summary>
    /// お金所持数をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetMoney(int val)
    {
        if (_labelMoney != null)
        {
            // Money, coins and memory go through MapUtil.GetPriceStrWithoutUnit, while E cubes,
            // SP, rank-up and power use plain ToString.
            _labelMoney.text = MapUtil.GetPriceStrWithoutUnit(val);
        }
    }

    /// <summary>
    /// レブナント コイン 所持数をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetRevenantCoin(int val)
    {
        if(_labelGachaPt != null)
        {
            _labelGachaPt.text = MapUtil.GetPriceStrWithoutUnit(val);
        }
    }

    /// <summary>
    /// レブナントの記憶 所持数 をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetRevenantMemory(int val)
    {
        if (_labelRevenantMemory != null)
        {
            _labelRevenantMemory.text = MapUtil.GetPriceStrWithoutUnit(val);
        }
    }

    /// <summary>
    /// シマトラP所持数をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetSP(int val)
    {
        if (_labelSP != null)
        {
            _labelSP.text = val.ToString();
        }
    }

    /// <summary>
    /// コアレブナント所持数をセット
    /// </summary>
    /// <param name="own"></param>
    /// <param name="max"></param>
    private void SetOwnRevenant(int own, int max)
    {
        if (_labelOwnReve != null)
        {
            _labelOwnReve.text = string.Format("{0}/{1}", own, max);
        }
    }

    /// <summary>
    /// コアウェポン所持数をセット
    /// </summary>
    /// <param name="own"></param>
    /// <param name="max"></param>
    private void SetOwnWeapon(int own, int max)
    {
        if (_labelOwnWeapon != null)
        {
            _labelOwnWeapon.text = string.Format("{0}/{1}", own, max);
        }
    }

    /// <summary>
    /// 次のランクアップまでの経験値量をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetRankup(int val)
    {
        if (_labelRankup != null)
        {
            _labelRankup.text = val.ToString();
        }
    }

    /// <summary>
    /// 次のランクアップまでの経験値が上限値であることをセット
    /// </summary>
    private void SetRankupLimit()
    {
        WidgetUtil.SafeSetLabel(_labelRankup, "-");
    }

    /// <summary>
    /// 総合力をセット
    /// </summary>
    /// <param name="val"></param>
    private void SetTotalPower(int val)
    {
        if (_labelTotalPower != null)
        {
            _labelTotalPower.text = val.ToString();
        }
    }

    private void Awake()
    {
        // Every label path below is relative to this "Grid" child, so renaming it breaks all
        // lookups.
        Transform trGrid = cachedTransform.Find("Grid");
        // 所持Eキューブ
        _labelECube     = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemEcube/LabelValue");
        // 所持お金
        _labelMoney     = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemMoney/LabelValue");
        // 所持レブナントの記憶(1箇所) ※名称に注意
        _labelRevenantMemory = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemMemory/LabelValue");
        // 所持コアレブナント数
        _labelOwnReve   = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemOwnReve/LabelValue");
        // 所持コアウェポン数
        _labelOwnWeapon = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemOwnWeapon/LabelValue");
        // 次のランクアップまでの経験値
        _labelRankup    = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemRankup/LabelValue");
        // 所持レブナントコイン
        _labelGachaPt   = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemRevenantCoin/LabelValue");
        // 所持シマトラP
        _labelSP        = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemSP/LabelValue");
        // 総合力
        _labelTotalPower = WidgetUtil.FindChildByPath<UILabel>(trGrid, "elemTotalPower/LabelValue");

        // ユーザー系の単位
        SetUnit(trGrid, "elemMoney", ItemCode.MONEY);
        // Unit labels are set only here in Awake; Refresh never rewrites them.
        SetUnit(trGrid, "elemRevenantCoin", ItemCode.GACHA_COIN);
        SetUnit(trGrid, "elemMemory", ItemCode.TOKEN_ITEM);
        SetUnit(trGrid, "elemSP", ItemCode.SHIMATORA_PT);
    }

    /// <summary>
    /// ユーザー系の単位設定
    /// </summary>
    /// <param name="trRoot"></param>
    /// <param name="path"></param>
    /// <param name="code"></param>
    private void SetUnit(Transform trRoot, string path, ItemCode code)
    {
        // The unit label is a sibling of the value label; for "elemMoney" the path is
        // "elemMoney/LabelUnit".
        UILabel label = WidgetUtil.FindChildByPath<UILabel>(trRoot, path + "/LabelUnit");
        if (label != null)
        {
            // Gets the unit text from item master data by the numeric item code.
            label.text = DataManager.item.GetUnit((int)code);
        }
    }
}
