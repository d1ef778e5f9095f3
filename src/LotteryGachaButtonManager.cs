/*
 * Builds up to three gacha purchase buttons for the selected GachaInfo and forwards taps to the
 * caller. Refresh destroys the previous buttons and creates a prefab per button entry, chosen by
 * gacha kind and pay type. It parents each one to the anchor set matching the entry count and
 * binds its tap to OnClickBtn with the entry's array index. OnClickBtn resolves that index against
 * the cached GachaInfo. RefreshTutorial creates a single separate button whose tap reports null.
 */
using System.Collections.Generic;
using UnityEngine;

public class LotteryGachaButtonManager : BaseObject
{
    public struct InitDesc
    {
        public System.Action<GachaButtonInfo> _onClickBtn;
    }

    private const string kResPathTutorial   = "2D_WC/Prefab/Lottery/LotteryBtnTutorial";
    private const string kResPathNormal     = "2D_WC/Prefab/Lottery/LotteryBtnNormal";
    private const string kResPathPayStone   = "2D_WC/Prefab/Lottery/LotteryBtnPayStone";
    private const string kResPathStepup     = "2D_WC/Prefab/Lottery/LotteryBtnStepup";
    private const string kResPathCmn        = "2D_WC/Prefab/Lottery/LotteryBtnStoneTicket";
    private const string kResPathLot10      = "2D_WC/Prefab/Lottery/LotteryBtnStone10";
    private const string kResPathPremium    = "2D_WC/Prefab/Lottery/LotteryBtnPremium";
    private const string kRespathEditor     = "2D_WC/Prefab/Lottery/LotteryBtnEditor";

    [SerializeField]
    private Transform[]   _trBtnPosArr3;
    [SerializeField]
    private Transform[]   _trBtnPosArr2;
    [SerializeField]
    private Transform     _trBtnPos1;

    [SerializeField]
    private GameObject     _btnDetail;

    /// <summary>
    /// Buttons in creation order; entries with null info or a failed prefab are skipped, so
    /// positions here can differ from indexes into gachaInfo.button.
    /// </summary>
    List<_BaseLotteryBtn>   _btnList = new List<_BaseLotteryBtn>();
    /// <summary>
    /// Last GachaInfo passed to Refresh: passing the same reference again skips the rebuild, and
    /// OnClickBtn reads its button array.
    /// </summary>
    private GachaInfo       _cachedGachaInfo;
    private InitDesc        _initdesc;

    private GameObject      _tutorialBtn;

    /// <summary>
    /// Rebinds the existing buttons using their list positions as indexes, whereas Refresh binds
    /// them with array indexes.
    /// </summary>
    public void Init(InitDesc desc)
    {
        _initdesc = desc;

        if (_btnList != null)
        {
            for (int idx = 0; idx < _btnList.Count; idx++)
            {
                var elem = _btnList[idx];
                if (elem != null)
                {
                    var mcb = elem.GetComponent<MapCommonButton>();
                    mcb.Init(OnClickBtn, idx);
                }
            }
        }
    }

    public void Refresh(GachaInfo gachaInfo)
    {
        if (gachaInfo == null)
        {
            return;
        }

        // Reference comparison only: a different GachaInfo object with equal content still
        // triggers a rebuild.
        if (gachaInfo == _cachedGachaInfo)
        {
            return;
        }

        _cachedGachaInfo = gachaInfo;

        var btnNum = gachaInfo.button;
        // A null button array only hides the current buttons; since the cache is already updated,
        // calling again with this info does nothing.
        if (btnNum == null)
        {
            EnableButtonAll(false);
            return;
        }

        // During the tutorial no buttons are rebuilt here; RefreshTutorial creates the tutorial
        // button separately.
        if(TutorialManager.IsTutorial()){
            return;
        }

        WidgetUtil.SafeSetActive(_btnDetail, gachaInfo.IsNormalGacha() == false);
        // 一旦全部破棄
        for (int idx = 0; idx < _btnList.Count; idx++)
        {
            var elem = _btnList[idx];
            WcUtil.SafeDestroyGameObject(ref elem);
        }

        _btnList.Clear();

        // 必要な数だけ作り直し
        for(int i = 0,max = Mathf.Min(btnNum.Length, 3);i < max;i++)
        {
            var        gbi = btnNum[i];
            if (gbi == null)
            {
                continue;
            }
            
            string       resPath = null;
            if (i == 0 && TutorialManager.IsTutorial())
            {
                resPath = kResPathTutorial;
            }
            else if (gachaInfo.IsNormalGacha())
            {
                resPath = kResPathNormal;
            }
            else if (gachaInfo.IsEraGacha())
            {
                if (gbi.type == GachaButtonInfo.PayType.point)
                {
                    resPath = kResPathNormal;
                }
                else
                {
                    resPath         = kResPathCmn;
                }
            }
            else
            {
                resPath = kRespathEditor;
            }

            var res = WidgetUtil.Create<_BaseLotteryBtn>(resPath, cachedGameObject);
            if (res == null)
            {
                continue;
            }

            _btnList.Add(res);

            // Layout follows max, the number of entries considered, not the number of buttons
            // created, so three entries with one null still use the three-slot anchors; a button
            // with no matching anchor stays under this object.
            if (max == 3)
            {
                if (_trBtnPosArr3 != null && i < _trBtnPosArr3.Length)
                {
                    WidgetUtil.Parent(res.cachedTransform, _trBtnPosArr3[i]);
                }
            }
            else
            if (max == 2)
            {
                if (_trBtnPosArr2 != null && i < _trBtnPosArr2.Length)
                {
                    WidgetUtil.Parent(res.cachedTransform, _trBtnPosArr2[i]);
                }
            }
            else
            {
                if (_trBtnPos1 != null)
                {
                    WidgetUtil.Parent(res.cachedTransform, _trBtnPos1);
                }
            }

            var mcb = res.GetComponent<MapCommonButton>();
            // i is the array index, so OnClickBtn reads gachaInfo.button[i] directly even when
            // earlier entries were skipped.
            mcb.Init(OnClickBtn, i);

            res.Refresh(gbi);
        }
    }
    
    public GameObject RefreshTutorial(){
        // Each call creates another tutorial button, and _tutorialBtn (returned by GetLotteryBtn)
        // refers only to the latest.
        var res = WidgetUtil.Create<Transform>(kResPathTutorial, cachedGameObject);

        if (_trBtnPos1 != null)
        {
           WidgetUtil.Parent(res, _trBtnPos1);
        }

        _tutorialBtn = res.gameObject;
        // イベント登録
        var mcb = res.GetComponent<MapCommonButton>();
        mcb.Init(OnClickBtnTutorial, 0);
    
        return res.gameObject;
    }

    public void EnableButtonAll(bool b)
    {
        if (_btnList != null)
        {
            foreach (var elem in _btnList)
            {
                if (elem != null)
                {
                    elem.cachedGameObject.SetActive(b);
                }
            }
        }
    }

    private void OnClickBtn(int idx)
    {
        if (_initdesc._onClickBtn != null)
        {
            GachaButtonInfo[] btnNum = _cachedGachaInfo.button;
            GachaButtonInfo btn  = btnNum[idx];
            _initdesc._onClickBtn(btn);
        }
    }

    private void OnClickBtnTutorial(int idx)
    {
        if (_initdesc._onClickBtn != null)
        {
            // Passes null instead of a GachaButtonInfo, so the receiver of _onClickBtn has to
            // handle null.
            _initdesc._onClickBtn(null);
        }
    }

    void Reset()
    {
        // Editor-time lookup: the three- and two-slot anchors are the children of null_btn3 and
        // null_btn2, in the order GetChildrenTransform returns them.
        _trBtnPosArr3   = cachedTransform.FindChild("null_btn3").gameObject.GetChildrenTransform();
        _trBtnPosArr2   = cachedTransform.FindChild("null_btn2").gameObject.GetChildrenTransform();
        _trBtnPos1      = cachedTransform.FindChild("null_btn1/btn0");
    }

    public GameObject GetLotteryBtn(){
        return _tutorialBtn;
    }
}
