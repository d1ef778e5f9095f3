
/*
 * Shows a running total as "n/max" text on one label: Refresh passes both counts to SetTotal,
 * which writes them only when the label is assigned. Example: Refresh(12, 40) shows "12/40".
 */
using UnityEngine;

/**
 * @brief   オプションのレブナント一覧の各要素
 */
public class OptionRevenantAllLevel : BaseObject
{
    //===========================================================
    public const string kResPath = "2D_WC/Prefab/Option/Revenant/OptionRevenantAllLevel";

    [SerializeField] UILabel    _labelTotal;

    //===========================================================
    public void Refresh(int heroTotal, int heroMax)
    {
        SetTotal(heroTotal, heroMax);
    }

    //===========================================================
    /**
     * @brief   合計セット
     */
    private void SetTotal(int n, int max)
    {
        if(_labelTotal != null)
        {
            _labelTotal.text = string.Format("{0}/{1}", n, max);
        }
    }

    //===========================================================
    private void Awake() 
    {

    }

};
