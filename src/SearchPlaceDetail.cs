/*
 * Shows the detail panel for one selected search place. Refresh copies a
 * DispSearchPlaceInfoWithQuest into the labels, the background texture, the quest-type frame and
 * the go button. SetGoBtn records the button state in _btnType. Bringin and Dismiss play the fade
 * tween forward or backward. Dismiss always disables the button, while Bringin re-enables it only
 * when the last Refresh chose the Enable state, so Refresh should run before Bringin for the
 * button to be usable.
 */
using System;
using UnityEngine;


public class SearchPlaceDetail : BaseObject
{
    [SerializeField]
    private UILabel _labelPlaceName;

    [SerializeField]
    private UILabel _labelQuestName;

    [SerializeField]
    private UILabel _labelCost;

    [SerializeField]
    private TextureController _texCtrPlace;

    [SerializeField]
    private UIButtonColor _uiBtn;

    [SerializeField]
    private UITweenerGroup _twFade;

    [SerializeField]
    private GameObject[] _goNullQuestTypeArr;

    [SerializeField]
    private GameObject _nullBtnGo;

    [SerializeField]
    private UILabel _labelBtnGoDisable;

    [SerializeField]
    private UIWidget _nullLackofTicket;

    [SerializeField]
    private UIWidget _nullNextDate;

    [SerializeField]
    private UILabel _labelNextDate;

    /// <summary>
    /// Values are used as indices into _goNullQuestTypeArr, which Reset fills in the same order:
    /// null_main, null_normal, null_event.
    /// </summary>
    private enum BGType
    {
        Main = 0,
        Live,
        KizunaLimited,
    }

    /// <summary>
    /// Enable allows pressing. Disable blocks the button but keeps its go object active.
    /// LackOfTicket hides the go object and shows the grey label and the ticket notice.
    /// </summary>
    private enum GoBtnType
    {
        Enable = 0,
        Disable,
        LackOfTicket,
    }

    /// <summary>
    /// Last state passed to SetGoBtn, read by Bringin and IsBtnActive. It holds Enable, the enum's
    /// zero value, until the first Refresh.
    /// </summary>
    private SearchPlaceDetail.GoBtnType _btnType;

    public UnityEngine.Vector3 GetBtnGoWorldPos()
    {
        // Returns Vector3.zero when no button is assigned, so callers cannot tell that case from a
        // button placed at the origin.
        return (this._uiBtn != null) ? this._uiBtn.transform.position : UnityEngine.Vector3.zero;
    }

    public void Bringin()
    {
        if (this._twFade != null)
        {
            this._twFade.PlayForward();
        }
        // Restores what the last Refresh decided, undoing the forced disable from Dismiss.
        _uiBtn.isEnabled = _btnType == GoBtnType.Enable;
    }

    public void Dismiss()
    {
        if (this._twFade != null)
        {
            this._twFade.PlayReverse();
        }
        _uiBtn.isEnabled = false;
    }

    public bool IsBtnActive()
    {
        return _btnType == GoBtnType.Enable;
    }

    public void Init()
    {
        if (this._twFade != null)
        {
            // Samples the tween at its start so the panel sits in its pre-fade state before the
            // first Bringin.
            this._twFade.Sample(0f);
        }
    }

    public void Refresh(DispSearchPlaceInfoWithQuest diInfo)
    {
        // Null input leaves every widget showing the previous place.
        if (diInfo == null)
        {
            return;
        }
        WidgetUtil.SafeSetLabel(this._labelPlaceName, diInfo._name);
        QuestDigest questDigest = diInfo._qd;
        if (questDigest != null)
        {
            WidgetUtil.SafeSetLabel(this._labelQuestName, questDigest.name);
        }
        if (this._labelCost != null)
        {
            this._labelCost.text = diInfo._realCost.ToString();
            // The label always shows _realCost, but its colour depends only on whether
            // _discountedCost is below _defaultCost. For example, default 3 and discounted 2 picks
            // the second colour, while equal or higher costs pick the first.
            this._labelCost.color = (diInfo._discountedCost >= diInfo._defaultCost) ? MapUtil.GetFloatColor(254, 225, 0) : MapUtil.GetFloatColor(255, 0, 0);
        }
        if (this._texCtrPlace != null)
        {
            // Looks up the place info with a first argument of 1 and this place's ID. Its bg field
            // names the event background, which is loaded before the controller waits for it and
            // applies it.
            daPlaceInfo daPlaceInfo = DataManager.map.FindPlaceInfo(1, diInfo._placeID);
            string eventBGFileName = TextureManager.GetEventBGFileName(daPlaceInfo.bg);
            TextureManager.LoadEventBGTexture(eventBGFileName);
            this._texCtrPlace.LoadWaitAndSet(eventBGFileName, null);
        }
        // A kizuna-limited quest whose start time is still ahead of server time is locked,
        // whatever the player's ticket count.
        if (diInfo._type == DispSearchPlaceInfoWithQuest.Type.KizunaLimited && DataManager.getServerTime() < questDigest.start)
        {
            SetGoBtn(GoBtnType.Disable);
        }
        else
        {
            // Otherwise compares the player's searchNow against the real cost. With 5 and cost 3
            // the button is enabled; with 2 and cost 3 the lack-of-ticket state is shown.
            int num = DataManager.user.player.searchNow;
            if (num >= diInfo._realCost)
            {
                SetGoBtn(GoBtnType.Enable);
            }
            else
            {
                SetGoBtn(GoBtnType.LackOfTicket);
            }
        }
        // Hidden on every refresh so that a notice left from a previously locked place does not
        // carry over.
        WidgetUtil.SafeSetAlphaWidget(this._nullNextDate, 0f);
        if (diInfo._type == DispSearchPlaceInfoWithQuest.Type.KizunaLimited && DataManager.getServerTime() < questDigest.start)
        {
            WidgetUtil.SafeSetAlphaWidget(this._nullNextDate, 1f);
            DateTime dateTime = DataManager.getDateTime(questDigest.start);
            // Builds the label text from the month and day of the quest's start time.
            string text = string.Format("次回解放は{0}/{1}です", dateTime.Month, dateTime.Day);
            WidgetUtil.SafeSetLabel(this._labelNextDate, text);
        }
        if (this._goNullQuestTypeArr != null)
        {
            // Types outside the three cases fall back to the Live frame.
            SearchPlaceDetail.BGType bgType = SearchPlaceDetail.BGType.Live;
            switch (diInfo._type)
            {
                case DispSearchPlaceInfoWithQuest.Type.Live:
                    bgType = SearchPlaceDetail.BGType.Live;
                    break;
                case DispSearchPlaceInfoWithQuest.Type.KizunaLimited:
                    bgType = SearchPlaceDetail.BGType.KizunaLimited;
                    break;
                case DispSearchPlaceInfoWithQuest.Type.Main:
                    bgType = SearchPlaceDetail.BGType.Main;
                    break;
                default:
                    bgType = SearchPlaceDetail.BGType.Live;
                    break;
            }
            int num2 = 0;
            // Exactly one frame in the array is active. For KizunaLimited, index 2 (null_event) is
            // shown and indices 0 and 1 are hidden.
            while (num2 < this._goNullQuestTypeArr.Length)
            {
                WidgetUtil.SafeSetActive(this._goNullQuestTypeArr[num2], num2 == (int)bgType);
                num2++;
            }
        }
    }

    /// <summary>
    /// Stores the state first so IsBtnActive and Bringin agree with what is displayed. Disable and
    /// LackOfTicket both block the button and differ only in which indicator objects are visible.
    /// </summary>
    private void SetGoBtn(GoBtnType e)
    {
        this._btnType = e;
        switch (e)
        {
            case GoBtnType.Enable:
                _uiBtn.isEnabled = true;
                WidgetUtil.SafeSetActive(_nullBtnGo, true);
                WidgetUtil.SafeEnableWidget(_labelBtnGoDisable, false);
                WidgetUtil.SafeSetAlphaWidget(_nullLackofTicket, 0f);
                break;
            case GoBtnType.Disable:
                _uiBtn.isEnabled = false;
                WidgetUtil.SafeSetActive(_nullBtnGo, true);
                WidgetUtil.SafeEnableWidget(_labelBtnGoDisable, false);
                WidgetUtil.SafeSetAlphaWidget(_nullLackofTicket, 0f);
                break;
            case GoBtnType.LackOfTicket:
                _uiBtn.isEnabled = false;
                WidgetUtil.SafeSetActive(_nullBtnGo, false);
                WidgetUtil.SafeEnableWidget(_labelBtnGoDisable, true);
                WidgetUtil.SafeSetAlphaWidget(_nullLackofTicket, 1f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unity editor callback that fills the serialized fields from fixed child paths, which must
    /// match the prefab hierarchy.
    /// </summary>
    private void Reset()
    {
        this._labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(base.cachedTransform, "null_chapter/LabelPlaceName");
        this._labelQuestName = WidgetUtil.FindChildByPath<UILabel>(base.cachedTransform, "null_chapter/LabelQuestName");
        this._labelCost = WidgetUtil.FindChildByPath<UILabel>(base.cachedTransform, "null_TP/LabelTP");
        this._texCtrPlace = WidgetUtil.FindChildByPath<TextureController>(base.cachedTransform, "TexturePlacePic");
        this._uiBtn = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive>(base.cachedTransform, "null_GoSearch/btnGoSearch");
        this._twFade = base.GetComponent<UITweenerGroup>();
        // The slot order must match the BGType values.
        this._goNullQuestTypeArr = new GameObject[3];
        this._goNullQuestTypeArr[0] = WidgetUtil.FindChildGameObject(base.cachedGameObject, "null_main");
        this._goNullQuestTypeArr[1] = WidgetUtil.FindChildGameObject(base.cachedGameObject, "null_normal");
        this._goNullQuestTypeArr[2] = WidgetUtil.FindChildGameObject(base.cachedGameObject, "null_event");
        _nullBtnGo = WidgetUtil.FindChildGameObject(base.cachedGameObject, "btnGoSearch");
        _labelBtnGoDisable = WidgetUtil.FindChildByPath<UILabel>(base.cachedTransform, "null_GoSearch/Label_grey");
        _nullLackofTicket = WidgetUtil.FindChildByPath<UIWidget>(base.cachedTransform, "null_BG/null_normal/null_TICKETinfo");
        _nullNextDate = WidgetUtil.FindChildByPath<UIWidget>(base.cachedTransform, "null_BG/null_event/null_TICKETinfo");
        _labelNextDate = WidgetUtil.FindChildByPath<UILabel>(base.cachedTransform, "null_BG/null_event/null_TICKETinfo/Label");
    }
}
