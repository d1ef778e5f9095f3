/*
 * Holds the items, indices and selection details from the last present receipt. Clear empties the
 * three lists in place instead of replacing them.
 */
using System.Collections.Generic;

public class LocalDataPresent : BaseLocalData
{
    public List<ItemDetail> _lastReceivedItemList { get; private set; }
    public List<long> _lastReceivedIdxList { get; private set; }
    public List<SelectInfo> _lastReceivedSelectInfo { get; private set; }

    public LocalDataPresent()
    {
        // present_recv is used only as the initial capacity of the item list, not as a size limit.
        int presentNum = DataManager.config.present_recv;
        _lastReceivedItemList = new List<ItemDetail>(presentNum);
        _lastReceivedIdxList = new List<long>();
        _lastReceivedSelectInfo = new List<SelectInfo>();
    }

    public override void Clear()
    {
        _lastReceivedItemList.Clear();
        _lastReceivedSelectInfo.Clear();
        _lastReceivedIdxList.Clear();
    }

    /// <summary>
    /// Groups an index, a value and a treasure kind for one received selection.
    /// </summary>
    public class SelectInfo
    {
        public long _idx;
        public int _value;
        public TreasureKind _kind;

        public SelectInfo(long idx, int value, TreasureKind kind)
        {
            _idx = idx;
            _value = value;
            _kind = kind;
        }
    }
}
