/*
 * Quest detail panel showing the S-rank conditions, the drop item list, a recommended strength
 * score and the recommended abilities. Init stores the close and recommend callbacks, which fire
 * from the background sprite and the revenant button. Refresh fills every section from the
 * arguments it is given. Bringin and Dismiss play the window's tween forward and back, and the
 * IsDone checks poll the tween factor.
 */
using UnityEngine;

/// <summary>
/// クエスト詳細情報
/// </summary>
public class MapQuestDetail : BaseObject
{
    // ================================================================================
    // Const
    // ================================================================================
    public const string kResPath = "2D_WC/Prefab/Map/Quest/Panel_Quest_SelectInfo";

    // ================================================================================
    // SerializeField
    // ================================================================================
    [SerializeField]
    private MapQuestBonusCondition _bonusCondition;
    [SerializeField]
    private UILabel _labelDropItems;
    [SerializeField]
    private UILabel _labelRecommendScore;
    [SerializeField]
    private MapQuestDetailAbility[] _abilityElemArr;
    [SerializeField]
    private UITweener _twFade;
    [SerializeField]
    private GameObject[] _goNullRecommendAbiArr;

    // ================================================================================
    // Member Variable
    // ================================================================================
    private System.Action _onClickRecommend;
    private System.Action _onClickClose;

    // ================================================================================
    // Function
    // ================================================================================
    public void Init(System.Action onClickRecommend, System.Action onClickClose)
    {
        _onClickRecommend = onClickRecommend;
        _onClickClose = onClickClose;
    }

    public void Refresh(BattleBonusCondition[] bonus_text_list, QDDropItem[] dropItemArr, int score, int[] abiIDArr)
    {
        if (_bonusCondition != null)
        {
            _bonusCondition.SetSRankConditions(bonus_text_list);
        }
        if (_labelDropItems != null)
        {
            // Each drop entry is its rarity prefix followed by its name, with a newline between
            // entries; a null array gives an empty label.
            string str = string.Empty;
            if (dropItemArr != null)
            {
                for (int i = 0; i < dropItemArr.Length; ++i)
                {
                    QDDropItem diInfo = dropItemArr[i];
                    if (diInfo == null)
                    {
                        continue;
                    }
                    str += MapUtil.GetShortRarityStr(diInfo.drop_type, diInfo.drop_id);
                    str += ItemDetailParam.GetItemName(diInfo.drop_type, diInfo.drop_id);
                    if (i != dropItemArr.Length - 1)
                    {
                        str += "\n";
                    }
                }
            }
            _labelDropItems.text = str;
        }

        if (_labelRecommendScore != null)
        {
            _labelRecommendScore.text = score.ToString();
        }

        // Valid abilities are packed into the first slots. With IDs {0, 12, 34} and three slots,
        // slot 0 shows ability 12, slot 1 shows ability 34, and slot 2 stays hidden.
        if (_abilityElemArr != null)
        {
            daAbility dataAbi = DataManager.ability;
            // Count of slots filled so far; it never exceeds i, so a slot already filled is never
            // hidden again later in the loop.
            int abiDataIdx = 0;

            for (int i = 0; i < _abilityElemArr.Length; ++i)
            {
                // 非表示で初期化
                _abilityElemArr[i].cachedGameObject.SetActive(false);

                if (abiDataIdx >= _abilityElemArr.Length)
                {
                    continue;
                }

                // 今回の更新に使用する要素
                MapQuestDetailAbility elem = _abilityElemArr[abiDataIdx];
                if (elem == null)
                {
                    continue;
                }

                abilityParameter param = null;

                // 表示可能 かつ 推薦スキルが指定されているもののみ詳細を取得する
                if (abiIDArr != null && i < abiIDArr.Length)
                {
                    // An ID of 0 means no recommendation, and an ID whose lookup returns null is
                    // also left out.
                    int abiID = abiIDArr[i];
                    if (abiID != 0)
                    {
                        param = dataAbi.GetAbility(abiID);
                    }
                }

                // データが取得できたものだけ表示対象とし、その分だけ次の更新で
                // 未使用要素が更新されないよう要素数加算する
                if (param != null)
                {
                    elem.cachedGameObject.SetActive(true);
                    elem.Refresh(param);
                    abiDataIdx++;
                }
                else
                {
                    elem.cachedGameObject.SetActive(false);
                }
            }
        }

        // 推薦レヴナント/スキル 表示切り替え
        if (_goNullRecommendAbiArr != null)
        {
            // Both recommend groups are shown when any ID is non-zero, even if its ability lookup
            // failed.
            bool active = ExistsRecommendAbility(abiIDArr);
            foreach (var null_recommend in _goNullRecommendAbiArr)
            {
                WidgetUtil.SafeSetActive(null_recommend, active);
            }
        }
    }

    /// <summary>
    /// 推薦アビリティIDのリストから、該当アビリティの有無を算出
    /// アビリティIDが0以外のもので1つ以上見つかればtrue
    /// </summary>
    ///
    /// <param name="abiIDArr"></param>
    /// <returns></returns>
    private bool ExistsRecommendAbility(int[] abiIDArr)
    {
        // A null array, an empty array, or an array of only zeros all give false.
        if (abiIDArr == null)
        {
            return false;
        }

        foreach (var id in abiIDArr)
        {
            if (id != 0)
            {
                return true;
            }
        }

        return false;
    }

    public void Bringin()
    {
        // The fade field holds the TweenScale on "Window" that Reset assigns.
        if (_twFade != null) _twFade.PlayForward();
    }

    public bool IsDoneBringin()
    {
        if (_twFade != null)
        {
            return _twFade.tweenFactor >= 1f;
        }
        return true;
    }

    public void Dismiss()
    {
        if (_twFade != null) _twFade.PlayReverse();
    }

    public bool IsDoneDismiss()
    {
        if (_twFade != null)
        {
            return _twFade.tweenFactor <= 0f;
        }
        return true;
    }

    private void OnClickClose()
    {
        Sound.SE.PlaySE("SE_CANCEL");
        if (_onClickClose != null)
        {
            _onClickClose();
        }
    }

    private void OnClickRecommend()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickRecommend != null)
        {
            _onClickRecommend();
        }
    }

    private void Reset()
    {
        GameObject goMain = null;
        _bonusCondition = WidgetUtil.GetComponentInChildrenWarn<MapQuestBonusCondition>(this);
        _labelDropItems = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_01/Label_DropItem");
        _labelRecommendScore = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_category_02/null_CollectiveStrength/Label_CollectiveStrength");
        _abilityElemArr = GetComponentsInChildren<MapQuestDetailAbility>();
        // Tapping the background sprite closes the panel, through the same handler as the cancel
        // sound.
        goMain = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "Window/null_BACK/Sprite").gameObject;
        RegisterEventTrigger.ClearAndSetClick(goMain, new EventDelegate(OnClickClose));
        goMain = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "Window/null_category_02/null_Revenant/btn").gameObject;
        RegisterEventTrigger.ClearAndSetClick(goMain, new EventDelegate(OnClickRecommend));
        _twFade = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "Window");
        // The two groups toggled by Refresh are built here in code, not taken from the inspector.
        _goNullRecommendAbiArr = new GameObject[2];
        _goNullRecommendAbiArr[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Revenant");
        _goNullRecommendAbiArr[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Ability");
    }
}
