/*
 * Lays out a pool of child items in a grid under an NGUI scroll view and recycles them as the
 * panel scrolls, so a few objects can stand in for totalElem data entries. On Start,
 * SortAlphabetically caches the panel and scroll view, places the children by name order and
 * resets the scroll. WrapContent then runs on every clip move. It shifts each child that leaves
 * the visible window by whole pool widths, then UpdateItem turns the child's position back into a
 * data index for the onInitializeItem callback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Horizontal or vertical wrapping grid that can be used for endlessly wrapping contents within.
/// NOTE: All item prefabs need to be of the same size.
/// NOTE:
/// 1.Item Pivot need to be UpperLeft
/// </summary>

public class UIEndlessGrid : MonoBehaviour {
    /// <summary>
    /// wrapIndex is the child's slot in the sorted pool; realIndex is the data index derived from
    /// the child's grid position.
    /// </summary>
    public delegate void OnInitializeItem (GameObject go, int wrapIndex, int realIndex);
    /// <summary>
    /// Lowest column (or row) index a wrapped child may land on; a move to a smaller index is
    /// rejected.
    /// </summary>
    private int minIndex = 0;

    public OnInitializeItem onInitializeItem;
    public int itemHeight = 100;
    public int itemWidth = 100;
    /// <summary>
    /// maxElemVer is items per column when scrolling horizontally; maxElemHol is items per row when
    /// scrolling vertically; totalElem is the data count.
    /// </summary>
    public int maxElemVer = 1;
    public int maxElemHol = 1;
    public int totalElem = 1;

    Transform mTrans;
    UIPanel mPanel;
    UIScrollView mScroll;
    List<Transform> mChildren = new List<Transform>();
    bool mHorizontal;
    bool mFirstTime = true;

    /// <summary>
    /// Caching in SortAlphabetically must run before WrapContent, which reads mPanel and mTrans.
    /// The clip-move handler is assigned, replacing any already set.
    /// </summary>
    protected virtual void Start() {
        SortAlphabetically();
        WrapContent();
        if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
        mFirstTime = false;
    }

    protected virtual void OnMove(UIPanel panel) {
        WrapContent();
    }

    /// <summary>
    /// Immediately reposition all children, sorting them alphabetically.
    /// </summary>

    [ContextMenu("Sort Alphabetically")] public void SortAlphabetically () {
        // With no scroll view, or one that is neither horizontal nor vertical, nothing is laid
        // out.
        if (!CacheScrollView()) return;
        mChildren.Clear();

        for (int i = 0; i < mTrans.childCount; ++i) {
            mChildren.Add(mTrans.GetChild(i));
        }

        mChildren.Sort(UIGrid.SortByName);
        ResetChildPositions();
    }

    protected bool CacheScrollView () {
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel.GetComponent<UIScrollView>();
        if (mScroll == null) return false;

        if (mScroll.movement == UIScrollView.Movement.Horizontal) {
            mHorizontal = true;
        }
        else if (mScroll.movement == UIScrollView.Movement.Vertical) {
            mHorizontal = false;
        }
        else {
            return false;
        }

        return true;
    }

    public void ClearChildrenCache () {
        if (mTrans == null) return;
        // DestroyImmediate detaches at once, so child 0 is a new child each pass and childCount
        // iterations empty the transform.
        for (int i = mTrans.childCount; i --> 0; ) {
            DestroyImmediate(mTrans.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Horizontal with maxElemVer 3 and 100-unit cells: i=4 gives column 1, row 1, at (100, -100).
    /// Rows grow downward, so y is negative.
    /// </summary>
    void ResetChildPositions () {
        for (int i = 0, imax = mChildren.Count; i < imax; ++i) {
            Transform t = mChildren[i];
            int x, y;
            if (mHorizontal) {
                x = i / maxElemVer;
                y = i % maxElemVer;
            }
            else {
                x = i % maxElemHol;
                y = i / maxElemHol;
            }
            t.localPosition = new Vector3(x * itemWidth, -y * itemHeight, 0f);
            UpdateItem(t, i);
        }
        //回到顶部
        mScroll.ResetPosition();
    }

    public void WrapContent() {
        // Half the span of the pool along the scroll axis. Integer division counts only full
        // columns (or rows), so 9 children with 3 per column and width 100 give 150.
        float extents = 0;
        if (mHorizontal) {
            extents = itemWidth * (mChildren.Count / maxElemVer)* 0.5f;
        }
        else {
            extents = itemHeight * (mChildren.Count / maxElemHol)* 0.5f;
        }

        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i) {
            Vector3 v = corners[i];
            v = mTrans.InverseTransformPoint(v);
            corners[i] = v;
        }
        // Corners 0 and 2 are opposite corners of the panel, so their midpoint is the visible
        // centre in this grid's local space.
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);

        float wrapSize = extents * 2f;
        if (mHorizontal) {
            for (int i = 0, imax = mChildren.Count; i < imax; ++i) {
                Transform t = mChildren[i];
                float distance = t.localPosition.x - center.x;
                Vector3 v = t.localPosition;
                // Columns needed for all data, rounded up: 10 items at 3 per column give 4.
                int rowCount = (totalElem + maxElemVer - 1) / maxElemVer;
                // Whole pool widths needed to bring a child back within extents of the centre.
                // With centre 500, x 0, extents 150 and wrap 300: ceil(350/300) = 2, so x becomes
                // 600.
                int stepCountMove = Mathf.Max(1, Mathf.CeilToInt((-extents - v.x + center.x) / wrapSize));
                int stepCountBack = Mathf.Max(1, Mathf.CeilToInt((extents - v.x + center.x) / -wrapSize));
                // The second test stops a child moving to a negative x, before the first column.
                if (distance < -extents && v.x + wrapSize * stepCountMove >= 0f) {
                    v.x += wrapSize * stepCountMove;
                    int rowIndex = Mathf.Abs(Mathf.RoundToInt(v.x / itemWidth));
                    // The move is only applied if it lands on a column that holds data. Otherwise
                    // the child stays where it was.
                    if (minIndex <= rowIndex && rowIndex < rowCount) {
                        t.localPosition = v;
                        UpdateItem(t, i);
                    }
                }
                else if (distance > extents && v.x - wrapSize * stepCountBack >= 0f) {
                    v.x -= wrapSize * stepCountBack;
                    int rowIndex = Mathf.Abs(Mathf.RoundToInt(v.x / itemWidth));
                    if (minIndex <= rowIndex && rowIndex < rowCount) {
                        t.localPosition = v;
                        UpdateItem(t, i);
                    }
                }
                else if (mFirstTime) {
                    UpdateItem(t, i);
                }
            }
        }
        else {
            for (int i = 0, imax = mChildren.Count; i < imax; ++i) {
                Transform t = mChildren[i];
                float distance = t.localPosition.y - center.y;
                Vector3 v = t.localPosition;
                int rowCount = (totalElem + maxElemHol - 1) / maxElemHol;
                int stepCountMove = Mathf.Max(1, Mathf.CeilToInt((-extents - v.y + center.y) / wrapSize));
                int stepCountBack = Mathf.Max(1, Mathf.CeilToInt((extents - v.y + center.y) / -wrapSize));
                // Vertical positions run downward from 0, so a moved child must keep y at or below
                // 0.
                if (distance < -extents && v.y + wrapSize * stepCountMove <= 0f) {
                    v.y += wrapSize * stepCountMove;
                    int rowIndex = Mathf.Abs(Mathf.RoundToInt(v.y / itemHeight));
                    if (minIndex <= rowIndex && rowIndex < rowCount) {
                        t.localPosition = v;
                        UpdateItem(t, i);
                    }
                }
                else if (distance > extents && v.y - wrapSize * stepCountBack <= 0f) {
                    v.y -= wrapSize * stepCountBack;
                    int rowIndex = Mathf.Abs(Mathf.RoundToInt(v.y / itemHeight));
                    if (minIndex <= rowIndex && rowIndex < rowCount) {
                        t.localPosition = v;
                        UpdateItem(t, i);
                    }
                }
                else if (mFirstTime) {
                    UpdateItem(t, i);
                }
            }
        }
    }

    void OnValidate() {
        // Keeps maxElemVer no smaller than minIndex.
        if (maxElemVer < minIndex) maxElemVer = minIndex;
        if (minIndex > maxElemVer) maxElemVer = minIndex;
    }

    /// <summary>
    /// Rebuilds the data index from position alone. Horizontally, at (100, -100) with 3 per column,
    /// it is 1*3 + 1 = 4; vertically it is row * maxElemHol + column.
    /// </summary>
    protected virtual void UpdateItem(Transform item, int index) {
        if (onInitializeItem != null) {
            int itemIndex = 0;
            int itemY = Mathf.Abs(Mathf.RoundToInt(item.localPosition.x / itemWidth));
            int itemV = Mathf.Abs(Mathf.RoundToInt(item.localPosition.y / itemHeight));

            if (mScroll.movement == UIScrollView.Movement.Horizontal) {
                itemIndex = itemY * maxElemVer + itemV;
            }
            else {
                itemIndex = itemV * maxElemHol + itemY;
            }
            GameObject go = item.gameObject;
            // Children whose index falls past the data are hidden instead of initialised.
            if (itemIndex < totalElem) {
                NGUITools.SetActive(go, true);
                onInitializeItem(go, index, Mathf.Abs(itemIndex));
            }
            else {
                NGUITools.SetActive(go, false);
            }
        }
    }

    /// <summary>
    /// Force everything to update.
    /// </summary>

    public void ForceUpdateItems() {
        // Re-runs the callback for every pooled child at its current position, for example after
        // the data changes.
        for (int i = 0, imax = mChildren.Count; i < imax; ++i) {
            Transform t = mChildren[i];
            UpdateItem(t, i);
        }
    }
}
