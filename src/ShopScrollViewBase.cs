/*
 * Serves as a base for shop scroll lists. Refresh destroys the previous elements, creates one
 * ShopElemItem per desc under the child UITable, wires each element's click to OnClickElem with
 * its index, and repositions the table. The class keeps its own list of the same desc objects, so
 * subclasses can map a clicked index back to a desc and DeleteNewFlag can clear new_flag on the
 * shared objects. AwakeImpl finds the table and must have run before Refresh.
 */
using System.Collections.Generic;
using UnityEngine;


public class ShopScrollViewBase : BaseObject
{
    protected enum ViewType
    {
        ChainDriver,
        Item,
        Fragment,
        Revenant,
    };

    /// <summary>
    /// Holds one element per desc, at the same index as in _cachedItemDescList.
    /// </summary>
    protected ShopScViewElemBase[] _elemArr;
    protected List<ShopItemDesc> _cachedItemDescList = new List<ShopItemDesc>();

    /// <summary>
    /// SetActiveのオーバーライド（SetActiveは存在しないものを隠してるので…）
    /// </summary>
    public void SetActiveImpl(bool b)
    {
        cachedGameObject.SetActive(b);
    }

    /// <summary>
    /// NewFlagを削除
    /// </summary>
    public void DeleteNewFlag()
    {
        if (_cachedItemDescList != null)
        {
            foreach (ShopItemDesc desc in _cachedItemDescList)
            {
                if (desc != null)
                {
                    if (desc.new_flag)
                    {
                        desc.new_flag = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies references only, so both lists share the same desc objects and new_flag edits reach
    /// the caller's objects.
    /// </summary>
    protected void ShallowCopy(List<ShopItemDesc> src, List<ShopItemDesc> dst)
    {
        dst.Clear();
        int n = src.Count;
        for (int i = 0; i < n; i++)
        {
            dst.Add(src[i]);
        }
    }

    protected UITable          _uiTable     { get; private set; }

    public virtual void Refresh(List<ShopItemDesc> itemDescArr)
    {
        //  取得時の_cachedItemListとSeqShopItemSelectの_selectedListが違う参照先を参照してて(::Generateから生成、SortFilterはPower()のもの)
        //  _cachedItemListがNewFlagを編集してしまうので毎回Generateしたものを_cachedItemListに詰めなおす。
        ShallowCopy(itemDescArr, _cachedItemDescList);

        int n = itemDescArr.Count;
        if (_elemArr != null)
        {
            for (int i = 0; i < _elemArr.Length; i++)
            {
                ShopScViewElemBase elem = _elemArr[i];
                NGUITools.Destroy(elem.cachedGameObject);
            }
        }
        _elemArr = new ShopScViewElemBase[n];

        for (int i = 0; i < n; i++)
        {
            ShopItemDesc desc = itemDescArr[i];
            ShopScViewElemBase elem = null;

            // The first item's kind picks the prefab, and every listed kind uses ShopElemItem.
            // Each desc therefore needs a first item of one of these kinds.
            switch (desc.item_list[0].type)
            {
                case TreasureKind.card:
                case TreasureKind.card_rf:
                case TreasureKind.card_lb:
                case TreasureKind.item:
                case TreasureKind.weapon:
                case TreasureKind.potential_item:
                case TreasureKind.greatbattle_item:
                case TreasureKind.greatbattle_dice:
                    elem = WidgetUtil.Create<ShopElemItem>("2D_WC/Prefab/Shop/ShopElemItem", _uiTable.gameObject);
                    break;
            }

            // Zero-pads the index to two digits, for example index 7 becomes "elem07".
            elem.name = string.Format("elem{0:D2}", i);
            ShopScViewElemBase.InitDesc idesc = new ShopScViewElemBase.InitDesc();
            idesc._index = i;
            idesc._onClickCallback = this.OnClickElem;
            elem.Init(idesc);
            elem.Refresh(desc);

            _elemArr[i] = elem;
        }

        _uiTable.Reposition();
    }

    void Awake()
    {
        AwakeImpl();
    }

    protected virtual void AwakeImpl()
    {
        _uiTable = GetComponentInChildren<UITable>();
    }

    /// <summary>
    /// The base ignores clicks, and subclasses override this to act on the index.
    /// </summary>
    virtual protected void OnClickElem(int idx)
    {
        
    }
};
