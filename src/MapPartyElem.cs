/*
 * Shows the members of one party as four PartyConfirmItem rows. Awake adds an item prefab under
 * each of four anchor children of null_root and keeps the items in an array and a list in the same
 * order. Refresh records the party index and hands each item its member, or null past the end of
 * the members. SetInvalidRevenant dims one item by its slot index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//! パーティ確認表示.
public class MapPartyElem : BaseObject
{
    /// <summary>
    /// Number of member slots Awake creates; Refresh walks all of them.
    /// </summary>
    const Int32 kMemberTotal = 4;
    const Single kItemScale = 0.75f; // itemスケール値.
    //! パーティ表示のリソースパス
    public const string kResPath = "2D_WC/Prefab/Map/Helper/MapPartyElem";
    public const string kResPathPartyConfirmItem = "2D_WC/Prefab/Map/Helper/PartyConfirmItem";

    // ----------------------------------------------------
    // static functions

    //! パーティ表示のInstance
    public static MapPartyElem Create()
    {
        UnityEngine.Object prefab = WidgetUtil.ResLoad(kResPath);
        GameObject obj = (GameObject)(UnityEngine.Object.Instantiate(prefab));
        MapPartyElem elem = obj.GetComponent<MapPartyElem>();
        return elem;
    }

    // ===========================================================================================
    // public functions

    //! パーティindex取得.
    public Int32 GetPartyIdx()
    {
        return _partyIdx;
    }

    //! 無効なレボ情報とみなして、表示を淡くするかどうか.
    //! 実際のレボが削除されても、パーティ情報から消去しない仕様に対応.
    public void SetInvalidRevenant(Boolean isInvalid, Int32 index)
    {
        // Index 0 to 3 selects an item in creation order, which matches the slot order Refresh
        // uses.
        _partyConfirmItems[index].SetInvalid(isInvalid);
    }

    //! 情報更新.
    public void Refresh(Int32 partyIdx, PartyManager.MemberData[] members, FriendInfo friend, Boolean[] showSpEffectArr)
    {
        _partyIdx = partyIdx;
        for (Int32 max = _memberElemArr.Length, i = 0; i < max; ++i)
        {
            PartyConfirmItem item = _memberElemArr[i];
            PartyManager.MemberData member = null;
            // When members has fewer than four entries, the remaining items get a null member.
            // showSpEffectArr is indexed for every slot, so it needs at least four entries.
            if (i < members.Length)
            {
                member = members[i];
            }
            item.Initialize(this.cachedGameObject, member, showSpEffectArr[i]);
        }
    }

    // ----------------------------------------------------
    // Unityから呼ばれるコールバック

    //! Awake
    void Awake()
    {
        CreateMemberAll();
    }
    // ----------------------------------------------------
    //
    //! 全員分作成する
    void CreateMemberAll()
    {
        var count = kMemberTotal;

        _memberElemArr = new PartyConfirmItem[count];

        // Looks up null_root, whose children null0 to null3 serve as the anchors for the items.
        var base_root = this.cachedTransform.Find("null_root");

        var prefab = LoadUtil.ResourcesLoad(kResPathPartyConfirmItem) as GameObject;

        for (Int32 i = 0; i < count; ++i)
        {
            // 親要素.
            string path = string.Format("null{0}", i);
            var parentTrans = base_root.Find(path);

            // The prefab instance becomes a child of the anchor, which places each item at its
            // slot.
            var peObj = NGUITools.AddChild(parentTrans.gameObject, prefab);
            var panel = peObj.GetComponent<UIPanel>();
            panel.depth = 52;
            // Example: slot 2 is named CardListItem_002.
            peObj.name = string.Format("CardListItem_{0:D3}", i);

            PartyConfirmItem peItem = peObj.GetComponent<PartyConfirmItem>();
            _memberElemArr[i] = peItem;
            _partyConfirmItems.Add(peItem);
        }
    }

    // ----------------------------------------------------
    // private member

    //! メンバー情報.
    PartyConfirmItem[] _memberElemArr;

    //! パーティindex.
    int _partyIdx;
    /// <summary>
    /// Holds the same items as _memberElemArr in the same order; SetInvalidRevenant indexes this
    /// list.
    /// </summary>
    List<PartyConfirmItem> _partyConfirmItems = new List<PartyConfirmItem>();
}
