/*
 * Manages three shop tabs that Awake finds by child name and stores in TabType order. SetActiveTab
 * gives the chosen tab the active base and name sprites and all others the gray ones. Awake
 * applies SeqShop._selectedTabIdx when the object starts.
 */
using UnityEngine;

public class ShopTab : BaseObject
{
    public enum TabType
    {
        Shop,
        RM,
        Vip,
        Max
    };

    private class TabElem
    {
        public string _tabSelected;
        public string _tabUnselected;

        public string _nameSelected;
        public string _nameUnselected;
    }

    /// <summary>
    /// Rows follow tab order, and the columns are indexed by kUnselect (0) and kSelect (1).
    /// </summary>
    static readonly string[,] s_tabNameArr =
    {
        { "sho_btn_gray", "sho_btn_active" },
        { "sho_btn_gray", "sho_btn_active" },
        { "sho_btn_gray", "sho_btn_active" },
    };

    static readonly string[,] s_spriteNameArr =
    {
        {"sho_btn_name_gray00", "sho_btn_name_active00"},
        {"sho_btn_name_gray01", "sho_btn_name_active01"},
        {"sho_btn_name_gray02", "sho_btn_name_active02"},
    };
    const int kSelect = 1;
    const int kUnselect = 0;

    public void SetActiveTab(TabType e)
    {

        for (int i = 0; i < _tabElemArr.Length; i++)
        {
            // For example, with e = RM, tab 1 gets "sho_btn_active" and "sho_btn_name_active01",
            // and tabs 0 and 2 get column 0.
            bool select = (e == (TabType)i);
            int index = select ? kSelect : kUnselect;

            ShopTabElem elem = _tabElemArr[i];

            string txName = s_tabNameArr[i, index];
            elem.SetTab(txName);
            string sprName = s_spriteNameArr[i, index];
            elem.SetSpriteName(sprName);

        }
    }

    private ShopTabElem[] _tabElemArr;

    void Awake()
    {
        // Max sizes the array to three, and the slot order must match Shop, RM and Vip.
        _tabElemArr = new ShopTabElem[(int)TabType.Max];

        GameObject obj = WidgetUtil.FindChildGameObject(cachedGameObject, "tabShop");
        _tabElemArr[0] = obj.GetComponent<ShopTabElem>();

        GameObject objRM = WidgetUtil.FindChildGameObject(cachedGameObject, "tabRM");
        _tabElemArr[1] = objRM.GetComponent<ShopTabElem>();

        GameObject objVip = WidgetUtil.FindChildGameObject(cachedGameObject, "tabVip");
        _tabElemArr[2] = objVip.GetComponent<ShopTabElem>();


        SetActiveTab(SeqShop._selectedTabIdx);
    }
};
