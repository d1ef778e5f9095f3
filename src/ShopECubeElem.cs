/*
 * Displays one stone product in the shop and turns clicks on it into caller callbacks. Create
 * instantiates the prefab, and Awake looks up the child widgets and hooks the whole element to
 * OnClickIcon and the premium info button to OnClickInfo. Init stores the callbacks. Refresh
 * caches the product and switches between a normal layout and a premium layout, chosen by
 * monthly_type. Both clicks pass the callbacks the info that Refresh last stored. Before a
 * purchase click goes through, the player's present-box count is checked, and a warning dialog may
 * be shown instead.
 */
using UnityEngine;
using System;


public class ShopECubeElem : BaseObject
{
    /// <summary>
    /// Resource path loaded by Create; the prefab found here must carry a ShopECubeElem component,
    /// because Create returns whatever GetComponent finds on the instance.
    /// </summary>
    public const string kResPath = "2D_WC/Prefab/Shop/ShopECubeElem";

    /// <summary>
    /// Callbacks for the two clickable areas. Each receives the info cached by the last Refresh,
    /// and a null member makes the matching click do nothing.
    /// </summary>
    public struct InitDesc
    {
        public Action<ShopStoneDetailInfo> _onClickItemCallback;
        public Action<ShopStoneDetailInfo> _onClickInfoCallback;
    }


    private UILabel _labelNormalName;
    private UILabel _labelPremiumName;

    private UILabel _labelNormalMessage;
    private UILabel _labelPremiumMessage;

    private UILabel _labelPrice;
    private UILabel _labelBonusMsg;

    private UILabel _labelRemainNum;
    private UILabel _labelTimeLimit;

    private UILabel _labelPremiumCondition;

    private UISprite _sprMessageBase;
    private UISprite _sprBadgeIcon;
    private UISprite _sprStoneIcon;

    private GameObject _goNormal;
    private GameObject _goPremium;

    private GameObject _goNormalMessageRoot;
    private GameObject _goPremiumMessageRoot;

    private GameObject _goPremiumCover;

    private GameObject _goLimitRoot;

    /// <summary>
    /// Icon edge lengths passed to SetDimensions: 80 for the default stone icon, 128 for incentive
    /// and premium icons.
    /// </summary>
    private const int _StoneIconSize = 80;
    private const int _IncentiveIconSize = 128;
    private const int _PremiumIconSize = 128;

    /// <summary>
    /// Set only by Refresh, so a click that arrives before any Refresh passes null to the
    /// callbacks.
    /// </summary>
    private ShopStoneDetailInfo _cachedStoneInfo;
    private InitDesc _initdesc;



    public static ShopECubeElem Create()
    {
        UnityEngine.Object prefab = WidgetUtil.ResLoad (kResPath);
        GameObject go = (GameObject)GameObject.Instantiate (prefab);
        return go.GetComponent<ShopECubeElem> ();
    }

    public void Init (InitDesc initdesc)
    {
        _initdesc = initdesc;
    }

    /// <summary>
    /// A monthly_type of 0 selects the normal layout; any other value selects premium. For example,
    /// monthly_type 3 with monthly_enable false shows the premium root, the cover and the
    /// "com_icon_premium_01_01" sprite, but writes no condition text, because only types 2 and 4
    /// get one.
    /// </summary>
    public void Refresh (ShopStoneDetailInfo info)
    {
        _cachedStoneInfo = info;

        bool bNormal = (info.monthly_type == 0);
        _goNormal.SetActive (bNormal);
        _goPremium.SetActive (!bNormal);

        if (!bNormal)
        {
            _sprBadgeIcon.enabled = false;
            // The cover stays visible while the product is not purchasable (monthly_enable false).
            _goPremiumCover.SetActive (!info.monthly_enable);
            _sprStoneIcon.SetDimensions (_IncentiveIconSize, _IncentiveIconSize);

            // A monthly_type outside 1 to 4 matches no case and keeps the sprite name from the
            // previous Refresh.
            switch (info.monthly_type)
            {
            case 1:
            case 2:
                _sprStoneIcon.spriteName = "com_icon_premium_00_01";
                break;
            case 3:
            case 4:
                _sprStoneIcon.spriteName = "com_icon_premium_01_01";
                break;
            }

            if (!info.monthly_enable)
            {
                // Condition text is written only for types 2 and 4 and only when a purchase
                // history exists; otherwise the label keeps its earlier text.
                if( info.monthly_type == 4 ||
                    info.monthly_type == 2  )
                {
                    MonthlyPurchaseHistory history = DataManager.user.player.GetLatestMonthlyPurchaseItem();
                    if( history != null )
                    {
                        // 60*60*24*25 adds 2,160,000 to StartTime, which is 25 days counted in
                        // seconds, and the result is formatted as the date from which the next
                        // purchase opens.
                        int timestamp = history.StartTime + ( 60*60*24 * 25 );
                        string timestr = DataManager.getTimeString( timestamp, false, false );
                        _labelPremiumCondition.text = timestr + "から購入(＋30日継続)できます。";
                    }
                }
            }
        }

        // These four run for both layouts. SetIncentive runs after them because on a sale it
        // overwrites the name and bonus set here.
        SetName (info.name, bNormal);
        SetPrice (info.price);
        SetBonus (info.bonus);
        SetMessage (info.sale, bNormal);

        if (bNormal)
        {
            SetIncentive (info);
        }
    }

    /// <summary>
    /// Only the label of the active layout is written, and a missing label is skipped.
    /// </summary>
    private void SetName (string sz, bool bNormal)
    {
        if (bNormal)
        {
            if (_labelNormalName != null)
            {
                _labelNormalName.text = sz;
            }
        }
        else
        {
            if (_labelPremiumName != null)
            {
                _labelPremiumName.text = sz;
            }
        }
    }

    private void SetPrice (string sz)
    {
        if (_labelPrice != null)
        {
            _labelPrice.text = string.Format("{0:#,0}",sz);
        }
    }

    /// <summary>
    /// _sprMessageBase starts disabled in Awake and is turned on by non-empty bonus text. Empty
    /// text does not turn it off again here.
    /// </summary>
    private void SetBonus (string sz)
    {
        if (_labelBonusMsg != null)
        {
            _labelBonusMsg.text = sz;

            if ( !string.IsNullOrEmpty(sz) )
            {
                _sprMessageBase.enabled = true;
            }
        }
    }

    /// <summary>
    /// A null or empty message hides the whole message root of the active layout, so no stale text
    /// shows.
    /// </summary>
    private void SetMessage (string sz, bool bNormal)
    {
        if (bNormal)
        {
            if (_goNormalMessageRoot != null)
            {
                if (string.IsNullOrEmpty(sz))
                {
                    _goNormalMessageRoot.SetActive (false);
                }
                else
                {
                    _goNormalMessageRoot.SetActive (true);

                    if (_labelNormalMessage != null)
                    {
                        _labelNormalMessage.text = sz;
                    }
                }
            }
        }
        else
        {
            if (_goPremiumMessageRoot != null)
            {
                if (string.IsNullOrEmpty(sz))
                {
                    _goPremiumMessageRoot.SetActive (false);
                }
                else
                {
                    _goPremiumMessageRoot.SetActive (true);

                    if (_labelPremiumMessage != null)
                    {
                        _labelPremiumMessage.text = sz;
                    }
                }
            }
        }
    }

    /// <summary>
    /// During a sale, the incentive's texts replace the name and bonus, the time-limit block shows
    /// the end date and remaining count, and the badge is enabled. The icon index is checked
    /// against the table length: for example, icon 5 gives "com_icon_ecubecore_00060_01" at 128,
    /// while icon 6 falls back to entry 0 at 80.
    /// </summary>
    private void SetIncentive (ShopStoneDetailInfo info)
    {
        if (info.onSaleNow)
        {
            SetName (info.incentive.msg, true);
            SetBonus (info.incentive.msg_detail);

            _goLimitRoot.SetActive (true);
            _labelTimeLimit.text = DataManager.getTimeString (info.incentive.end, false, false) + "まで";
            _labelRemainNum.text = info.incentive_left_cnt.ToString ();

            _sprBadgeIcon.enabled = true;

            if (ecubeIconName.Length > info.incentive.icon)
            {
                _sprStoneIcon.spriteName = ecubeIconName[info.incentive.icon];
                _sprStoneIcon.SetDimensions (_IncentiveIconSize, _IncentiveIconSize);
            }
            else
            {
                _sprStoneIcon.spriteName = ecubeIconName[0];
                _sprStoneIcon.SetDimensions (_StoneIconSize, _StoneIconSize);
            }
        }
        else
        {
            // Outside a sale, the limit block and badge are hidden. Icon 0 and out-of-range values
            // use entry 0 at size 80; for example, icon 2 gives "com_icon_setitem_01" at 128.
            _goLimitRoot.SetActive (false);
            _labelTimeLimit.text = string.Empty;
            _sprBadgeIcon.enabled = false;

            if (ecubeIconName.Length > info.icon)
            {
                if( info.icon != 0 )
                {
                    _sprStoneIcon.spriteName = ecubeIconName [info.icon];
                    _sprStoneIcon.SetDimensions (_IncentiveIconSize, _IncentiveIconSize);
                }
                else 
                {
                    _sprStoneIcon.spriteName = ecubeIconName [0];
                    _sprStoneIcon.SetDimensions (_StoneIconSize, _StoneIconSize);
                }
            }
            else
            {
                _sprStoneIcon.spriteName = ecubeIconName[0];
                _sprStoneIcon.SetDimensions (_StoneIconSize, _StoneIconSize);
            }
        }
    }

    /// <summary>
    /// Must run before Refresh, because every widget field is null until these path lookups fill
    /// them. The stone icon is reset to the default 80 size here.
    /// </summary>
    private void Awake ()
    {
        RegisterEventTrigger.SetClick( this.cachedGameObject, new EventDelegate(new EventDelegate.Callback(this.OnClickIcon)));

        _goNormal = WidgetUtil.FindChildGameObject (this.cachedGameObject, "Normal");
        _goNormalMessageRoot = WidgetUtil.FindChildGameObject (_goNormal, "null_extraInfo");
        _labelNormalName = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Normal/LabelName");
        _labelNormalMessage = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Normal/null_extraInfo/LabelMessage");
        _sprStoneIcon = WidgetUtil.FindChildByPath<UISprite> (this.cachedTransform, "Sprite_icon");
        _sprStoneIcon.SetDimensions (_StoneIconSize, _StoneIconSize);

        _goPremium = WidgetUtil.FindChildGameObject (this.cachedGameObject, "Premium");
        _goPremiumMessageRoot = WidgetUtil.FindChildGameObject (_goPremium, "null_extraInfo");
        _goPremiumCover = WidgetUtil.FindChildGameObject (_goPremium, "null_condition");
        GameObject _btnInfo = WidgetUtil.FindChildGameObject (_goPremium, "info_btn");
        RegisterEventTrigger.SetClick( _btnInfo, new EventDelegate(new EventDelegate.Callback(this.OnClickInfo)));

        _labelPremiumName = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Premium/LabelName");
        _labelPremiumMessage = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Premium/null_extraInfo/LabelMessage");
        _labelPremiumCondition = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Premium/null_condition/LabeInfo");

        _labelPrice = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "LabelPrice");
        _labelBonusMsg = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "LabelBonus");

        _labelRemainNum = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Normal/null_Limit/Label_Limit");
        _labelTimeLimit = WidgetUtil.FindChildByPath<UILabel> (this.cachedTransform, "Normal/Label_TimeLimit");
        _goLimitRoot = WidgetUtil.FindChildGameObject (_goNormal, "null_Limit");

        _sprBadgeIcon = WidgetUtil.FindChildByPath<UISprite> (this.cachedTransform, "SpriteBadge");
        _sprMessageBase = WidgetUtil.FindChildByPath<UISprite> (this.cachedTransform, "Sprite_BadgeBG");
        _sprMessageBase.enabled = false;
    }

    /// <summary>
    /// True once the player holds 175 or more presents.
    /// </summary>
    private bool CheckPresentBoxWarning()
    {
        bool notifyToPresentBox = false;

        if (DataManager.user.player.presentCnt >= 175)
        {
            notifyToPresentBox = true;
        }
        return notifyToPresentBox;
    }



    /// <summary>
    /// Icon names indexed by the product's icon value; entry 0 is the fallback used for index 0 and
    /// for any value past the end.
    /// </summary>
    static readonly string[] ecubeIconName = 
    {
        "com_icon_ecube_01",
        "com_icon_sale_ecube_01",
        "com_icon_setitem_01",
        "com_icon_setitem_02",
        "com_icon_setitem_03",
        "com_icon_ecubecore_00060_01",
    };


    /// <summary>
    /// With no item callback set, the click is ignored. When the warning applies, the dialog's
    /// result decides the path: true switches to the "Present" sequence without purchasing, false
    /// continues to the item callback with the cached info.
    /// </summary>
    private void OnClickIcon ()
    {
        if (_initdesc._onClickItemCallback != null)
        {
            if( CheckPresentBoxWarning() == true )
            {
                //  警告表示
                InfoWindow.Show(
                    (bool ret) => {
                        if (ret == true)
                        {
                            //  プレゼントボックス画面へ遷移
                            SequenceManager.ChangeSequence("Present");
                        }
                        else
                        {
                            //  購入処理に進む
                            _initdesc._onClickItemCallback.Invoke(_cachedStoneInfo);
                        }
                    },
                    PanelCommonDialog.TitleType.None,
                    null,
                    "プレゼントボックス内のアイテム数が\n上限に近づいています。\n[FF0000]上限を超えると古いものから削除されます。[-]\n報酬を受け取りますか？",
                    "プレゼントBOXへ",
                    "いいえ",
                    true,
                    true,
                    PanelCommonDialog.WindowType.Type04,
                    0,
                    0,
                    true,
                    true );
            }
            else
            {
                //  購入処理に進む
                _initdesc._onClickItemCallback.Invoke (_cachedStoneInfo);
            }
        }
    }

    /// <summary>
    /// Forwards the cached info to the info callback when one is set.
    /// </summary>
    private void OnClickInfo ()
    {
        if (_initdesc._onClickInfoCallback != null)
        {
            _initdesc._onClickInfoCallback.Invoke (_cachedStoneInfo);
        }
    }
}
