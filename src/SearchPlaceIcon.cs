/*
 * Draws one place marker on the search map. Refresh stores the place info and fills in the cost,
 * name, landmark texture, new and complete badges, and a discount tween. SetUIMode switches
 * between a bare Simple look and a Detail look whose collider and tint depend on that stored info,
 * so it reflects the last Refresh. Init gives the icon an index and a callback, and OnClickElem
 * reports that index back so the owner can map clicks to its own data.
 */
using System;
using UnityEngine;


public class SearchPlaceIcon : BaseObject
{
    public enum Mode
    {
        Simple,
        Detail,
    }

    /// <summary>
    /// Supplied by the owning container. _index is the slot number the icon reports when clicked.
    /// </summary>
    public struct InitDesc
    {
        public int _index;

        public Action<int> _onClickElem;
    }

    /// <summary>
    /// Same prefab path the container passes when it creates icons.
    /// </summary>
    public const string kResPath = "2D_WC/Prefab/Map/Search/SearchPlaceIcon";

    [SerializeField]
    private Collider _collider;

    [SerializeField]
    private UILabel _labelCost;

    [SerializeField]
    private UILabel _labelName;

    [SerializeField]
    private TextureController _texCtrLandmark;

    [SerializeField]
    private UISprite _spriteNew;

    [SerializeField]
    private UISprite _spriteComplete;

    [SerializeField]
    private Animation _animCtrSelection;

    [SerializeField]
    private UITweenerGroup _twTPDiscount;

    [SerializeField]
    private GameObject _goNullTP;

    /// <summary>
    /// Holds the cost, new and complete objects, as filled by Reset. They are hidden in Simple mode
    /// and shown in Detail mode.
    /// </summary>
    [SerializeField]
    private GameObject[] _goIgnoreArr;

    private SearchPlaceIcon.InitDesc _initdesc;

    private DispSearchPlaceInfoWithQuest _diInfo;

    /// <summary>
    /// Activates the selection object before playing, because StopAnimSelection deactivates it.
    /// </summary>
    public void PlayAnimSelection()
    {
        if (_animCtrSelection != null)
        {
            _animCtrSelection.gameObject.SetActive(true);
            _animCtrSelection.Play();
        }
    }

    public void StopAnimSelection()
    {
        if (_animCtrSelection != null)
        {
            _animCtrSelection.Stop();
            _animCtrSelection.gameObject.SetActive(false);
        }
    }

    public void SetUIMode(SearchPlaceIcon.Mode e)
    {
        // Simple mode hides the extra objects, blocks clicks and leaves the landmark untinted.
        if (e == Mode.Simple)
        {
            if (_goIgnoreArr != null)
            {
                GameObject[] array = _goIgnoreArr;
                for (int i = 0; i < array.Length; i++)
                {
                    GameObject go = array[i];
                    WidgetUtil.SafeSetActive(go, false);
                }
            }
            if (_collider != null)
            {
                _collider.enabled = false;
            }
            WidgetUtil.SafeSetColorWidget(_texCtrLandmark._uiTex, UnityEngine.Color.white);
        }
        else
        {
            if (_goIgnoreArr != null)
            {
                GameObject[] array2 = _goIgnoreArr;
                for (int j = 0; j < array2.Length; j++)
                {
                    GameObject go2 = array2[j];
                    WidgetUtil.SafeSetActive(go2, true);
                }
            }
            // Runs after the reactivation loop, so a completed place keeps its cost hidden even
            // though null_cost is also in _goIgnoreArr.
            if (_diInfo != null && _diInfo._bComplete)
            {
                WidgetUtil.SafeSetActive(_goNullTP, false);
            }
            // Only a place with a quest digest is clickable. Without one, the collider is off and
            // the landmark is darkened.
            bool flag = _diInfo != null && _diInfo._qd != null;
            if (_collider != null)
            {
                _collider.enabled = flag;
            }
            WidgetUtil.SafeSetColorWidget(_texCtrLandmark._uiTex, (!flag) ? MapUtil.GetFloatColor(74, 74, 74) : UnityEngine.Color.white);
        }
    }

    public void Init(SearchPlaceIcon.InitDesc desc)
    {
        this._initdesc = desc;
    }

    public void Refresh(DispSearchPlaceInfoWithQuest info)
    {
        if (info == null)
        {
            return;
        }
        _diInfo = info;
        // Reactivates the icon in case the container hid it as an unused slot.
        cachedGameObject.SetActive(true);
        SetCost(info._defaultCost, info._discountedCost);
        SetName(info._name);
        SetLandmark(info._placeID);
        WidgetUtil.SafeEnableWidget(_spriteNew, info._bNew);
        WidgetUtil.SafeEnableWidget(_spriteComplete, info._bComplete);
        if (_twTPDiscount != null)
        {
            // A discount plays the cost tween. Otherwise the tween is rewound to its start and
            // stopped, so an earlier discount does not keep animating.
            if (info._discountedCost < info._defaultCost)
            {
                _twTPDiscount.PlayForward();
            }
            else
            {
                _twTPDiscount.Sample(0f);
                _twTPDiscount.Stop();
            }
        }
    }

    private void SetCost(int n, int discount)
    {
        if (_labelCost != null)
        {
            SearchUtil.SetSearchCost(_labelCost, n, discount);
        }
    }

    private void SetName(string sz)
    {
        if (_labelName != null)
        {
            _labelName.text = sz;
        }
    }

    private void SetLandmark(int placeID)
    {
        // placeID is zero-padded to two digits: 7 gives map_place_icon_07, while 123 stays
        // map_place_icon_123.
        string text = string.Format("map_place_icon_{0:D2}", placeID);
        TextureManager.LoadSearchPlaceTexture(text);
        _texCtrLandmark.LoadWaitAndSet(text, null);
    }

    public void OnClickElem()
    {
        // Without a callback the click is ignored, including the sound.
        if (_initdesc._onClickElem != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
            _initdesc._onClickElem(_initdesc._index);
        }
    }

    /// <summary>
    /// Editor callback filling references from child paths. _goNullTP and _goIgnoreArr[0] look up
    /// the same null_cost name.
    /// </summary>
    private void Reset()
    {
        _collider = WidgetUtil.FindChildByPath<Collider>(cachedTransform, "Null_Event_icon");
        _labelCost = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Event_icon/null_cost/LabelCost");
        _labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Event_icon/null_name/LabelName");
        _texCtrLandmark = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Null_Event_icon/Texture_placeicon");
        _spriteNew = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_Event_icon/Sprite_new");
        _spriteComplete = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Null_Event_icon/Sprite_complete");
        _animCtrSelection = WidgetUtil.FindChildByPath<Animation>(cachedTransform, "Null_Event_icon/select_circles");
        _twTPDiscount = WidgetUtil.FindChildByPath<UITweenerGroup>(cachedTransform, "Null_Event_icon/null_cost");
        _goNullTP = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cost");
        _goIgnoreArr = new GameObject[3];
        _goIgnoreArr[0] = WidgetUtil.FindChildGameObject(cachedGameObject, "null_cost");
        _goIgnoreArr[1] = WidgetUtil.FindChildGameObject(cachedGameObject, "Sprite_new");
        _goIgnoreArr[2] = WidgetUtil.FindChildGameObject(cachedGameObject, "Sprite_complete");
    }
}
