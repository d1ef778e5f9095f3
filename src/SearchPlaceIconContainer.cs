/*
 * Manages a fixed pool of 15 SearchPlaceIcon instances over a 3D map. Init creates them once, and
 * Refresh binds the first entries of a list to slots in order and hides the rest. UpdatePosition
 * projects each bound place's world position into the GUI camera's space. Icons report clicks by
 * slot index, which OnClickElem turns back into the bound info for the caller's callback. Every
 * other method searches or indexes the slot list, so Init must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SearchPlaceIconContainer : MonoBehaviour
{
    /// <summary>
    /// Pairs a pooled icon with the info last bound to it. A hidden slot keeps its previous
    /// _dispInfo, because Refresh does not clear it.
    /// </summary>
    private class PlaceDetail
    {
        public DispSearchPlaceInfoWithQuest _dispInfo;

        public SearchPlaceIcon _placeIcon;
    }

    public struct InitDesc
    {
        public Camera _camera3D;

        public Camera _cameraGUI;

        public Action<DispSearchPlaceInfoWithQuest> _onClickElem;
    }

    /// <summary>
    /// Pool size. Init and Refresh use the literal 15 rather than this constant, so all three must
    /// agree.
    /// </summary>
    private const int kIconMax = 15;

    private List<SearchPlaceIconContainer.PlaceDetail> _placeInfoList = new List<SearchPlaceIconContainer.PlaceDetail>(15);

    private SearchPlaceIconContainer.InitDesc _initdesc;

    public Vector3 FindPlaceIconPosition(int placeID)
    {
        // The first slot with a matching place ID wins, and an unknown ID yields Vector3.zero.
        SearchPlaceIconContainer.PlaceDetail placeDetail = _placeInfoList.Find((SearchPlaceIconContainer.PlaceDetail p) => p._dispInfo != null && p._dispInfo._placeID == placeID);
        if (placeDetail == null)
        {
            return Vector3.zero;
        }
        return placeDetail._placeIcon.cachedTransform.position;
    }

    public void VisiblePlaceIcon(int placeID, bool b)
    {
        SearchPlaceIconContainer.PlaceDetail placeDetail = _placeInfoList.Find((SearchPlaceIconContainer.PlaceDetail p) => p._dispInfo != null && p._dispInfo._placeID == placeID);
        if (placeDetail == null)
        {
            return;
        }
        placeDetail._placeIcon.cachedGameObject.SetActive(b);
    }

    public void PlayAnimSelection(int placeID)
    {
        // Stops every icon first so that at most one selection animation runs. With an unknown ID,
        // all animations end up stopped.
        StopAnimSelectionAll();
        SearchPlaceIconContainer.PlaceDetail placeDetail = _placeInfoList.Find((SearchPlaceIconContainer.PlaceDetail p) => p._dispInfo != null && p._dispInfo._placeID == placeID);
        if (placeDetail != null && placeDetail._placeIcon != null)
        {
            placeDetail._placeIcon.PlayAnimSelection();
        }
    }

    public void StopAnimSelectionAll()
    {
        this._placeInfoList.ForEach(delegate (SearchPlaceIconContainer.PlaceDetail detail)
        {
            if (detail != null && detail._placeIcon != null)
            {
                detail._placeIcon.StopAnimSelection();
            }
        });
    }

    public void SetUIModeAll(SearchPlaceIcon.Mode e)
    {
        this._placeInfoList.ForEach(delegate (SearchPlaceIconContainer.PlaceDetail detail)
        {
            if (detail != null && detail._placeIcon != null)
            {
                detail._placeIcon.SetUIMode(e);
            }
        });
    }

    /// <summary>
    /// The matching icon gets Detail mode and every other icon gets Simple. For example, focusing
    /// place 4 hides the cost and badges on all other icons.
    /// </summary>
    public void SetUIModeSingleForcus(int placeID)
    {
        this._placeInfoList.ForEach(delegate (SearchPlaceIconContainer.PlaceDetail detail)
        {
            if (detail != null && detail._placeIcon != null)
            {
                SearchPlaceIcon.Mode e = SearchPlaceIcon.Mode.Simple;
                if (detail._dispInfo != null && detail._dispInfo._placeID == placeID)
                {
                    e = SearchPlaceIcon.Mode.Detail;
                }
                detail._placeIcon.SetUIMode(e);
            }
        });
    }

    public void Init(SearchPlaceIconContainer.InitDesc desc)
    {
        this._initdesc = desc;
        for (int i = 0; i < 15; i++)
        {
            SearchPlaceIconContainer.PlaceDetail placeDetail = new SearchPlaceIconContainer.PlaceDetail();
            placeDetail._placeIcon = WidgetUtil.Create<SearchPlaceIcon>("2D_WC/Prefab/Map/Search/SearchPlaceIcon", base.gameObject);
            _placeInfoList.Add(placeDetail);
            SearchPlaceIcon.InitDesc initdesc;
            initdesc._index = i;
            // Each icon gets its own slot index, and all of them share this container's handler.
            initdesc._onClickElem = new Action<int>(OnClickElem);
            placeDetail._placeIcon.Init(initdesc);
        }
    }

    public void Refresh(List<DispSearchPlaceInfoWithQuest> dispInfoList)
    {
        if (dispInfoList == null)
        {
            return;
        }
        // Entries past 15 are ignored. With 4 entries, slots 0 to 3 are bound and shown, and slots
        // 4 to 14 are hidden.
        for (int i = 0; i < 15; i++)
        {
            SearchPlaceIconContainer.PlaceDetail placeDetail = this._placeInfoList[i];
            if (i < dispInfoList.Count)
            {
                DispSearchPlaceInfoWithQuest dispSearchPlaceInfoWithQuest = dispInfoList[i];
                placeDetail._dispInfo = dispSearchPlaceInfoWithQuest;
                placeDetail._placeIcon.cachedGameObject.SetActive(true);
                placeDetail._placeIcon.Refresh(dispSearchPlaceInfoWithQuest);
            }
            else
            {
                placeDetail._placeIcon.cachedGameObject.SetActive(false);
            }
        }
    }

    public void UpdatePosition()
    {
        if (this._placeInfoList.Count == 0)
        {
            return;
        }
        foreach (SearchPlaceIconContainer.PlaceDetail current in this._placeInfoList)
        {
            DispSearchPlaceInfoWithQuest dispInfo = current._dispInfo;
            // Stops at the first slot that has never been bound. Because Refresh binds from slot
            // 0, the slots after it are unbound too.
            if (dispInfo == null)
            {
                return;
            }
            // Converts the world position to screen pixels through the 3D camera, then back to
            // world space through the GUI camera. Z is then zeroed so the icon sits on the UI
            // plane.
            Vector3 position = this._initdesc._camera3D.WorldToScreenPoint(dispInfo._wpos);
            Vector3 position2 = this._initdesc._cameraGUI.ScreenToWorldPoint(position);
            Transform cachedTransform = current._placeIcon.cachedTransform;
            cachedTransform.position = position2;
            cachedTransform.SetPositionZ(0f);
        }
    }

    private void OnClickElem(int idx)
    {
        // Out-of-range indices are dropped. An in-range slot forwards its _dispInfo, which is null
        // if that slot was never bound.
        if (0 > idx || idx >= this._placeInfoList.Count)
        {
            return;
        }
        SearchPlaceIconContainer.PlaceDetail placeDetail = this._placeInfoList[idx];
        if (this._initdesc._onClickElem != null)
        {
            this._initdesc._onClickElem(placeDetail._dispInfo);
        }
    }

    public GameObject GetElem(DispSearchPlaceInfoWithQuest.Type findType, bool isQuest)
    {
        // Matches the first slot of the given type whose quest digest presence equals isQuest:
        // true needs a digest, false needs none.
        SearchPlaceIconContainer.PlaceDetail placeDetail = this._placeInfoList.Find(delegate (SearchPlaceIconContainer.PlaceDetail p)
        {
            if (p._dispInfo != null && p._dispInfo._type == findType)
            {
                if (isQuest && p._dispInfo._qd != null)
                {
                    return true;
                }
                if (!isQuest && p._dispInfo._qd == null)
                {
                    return true;
                }
            }
            return false;
        });
        if (placeDetail != null && placeDetail._placeIcon != null)
        {
            return placeDetail._placeIcon.gameObject;
        }
        // Also reached when no slot matches.
        return null;
    }
}
