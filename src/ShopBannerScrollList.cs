/*
 * Builds and maintains the shop's list of banner rows under a grid object found in the scene.
 * Refersh sizes the pool of ShopBannerScrollElem instances to the number of rows needed, fills
 * them in a fixed order and repositions the grid. Each row reports taps by index through the
 * callbacks set in InitElemAll. This class maps that index back to the row to decide which of its
 * own three callbacks to call. A guide arrow tied to the scroll view is configured by
 * ResetGuideArrow and updated every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NoahUnity;

/// <summary>
/// ショップ バナースクロールList
/// </summary>
public class ShopBannerScrollList : BaseObject {
    public struct InitDesc
    {
        public Action<ShopItemDesc> _onClickGoodsCallback;
        public Action<ShopBannerScrollElem.BannerType> _onClickStaticCallback;
        public Action<ShopItemDesc, ShopBannerScrollElem.BannerType> _onClickInfoCallback;
    }

    /// <summary>
    /// Goods id placed on the synthetic offer item that Refersh builds.
    /// </summary>
    private readonly int _NOAH_ITEM_ID = -100;
    /// <summary>
    /// Number of fixed banners always placed right after the goods rows.
    /// </summary>
    private const int kStaticTotal = 2; // レブナント拡張と武器拡張
	private bool _enableBuyECube = false;
    private InitDesc _initdesc;
    private UIGrid _uiGrid;
    private Transform _trGrid;
    private GuideArrow _guideArrow;
    private UIScrollView _scrollView;

    private List<ShopBannerScrollElem> _elemList = new List<ShopBannerScrollElem>();

    public void EnableBuyECube(bool b)
    {
        _enableBuyECube = b;
    }

    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    /// <summary>
    /// Rows go in this order: goods first, then the two extend banners, then the offer banner when
    /// the offer flag is set. For 3 E-cube items with the offer on, total is 3 + 1 + 2 = 6, and the
    /// rows are Elem00Sale to Elem02Sale, Elem03Rev, Elem04Weap and Elem05Noah. A null itemArr
    /// gives no goods rows.
    /// </summary>
    public void Refersh(ShopItemDesc[] itemArr)
    {
        int total = 0;
        ShopItemDesc[] payNumArr = null;

        if (itemArr != null)
        {
            //支払い方法が課金のみを格納
            payNumArr = Array.FindAll (itemArr, (ShopItemDesc item) => { return (item.payment_type == PaymentType.ECube); });

            if( payNumArr != null )
            {
                total = payNumArr.Length;
            }
        }

        if( Noah.Instance != null && Noah.Instance.GetOfferFlag() )
        {
            total++;
        }

        total += kStaticTotal;

        // 生成
        if (total > _elemList.Count) {
            int addTotal = total - _elemList.Count;
            for (int i = 0; i < addTotal; ++i) {
                ShopBannerScrollElem elem = ShopBannerScrollElem.Create ();
                WidgetUtil.Parent (elem.cachedTransform, _trGrid);
                _elemList.Add (elem);
            }
            InitElemAll ();
        } else if (total < _elemList.Count) {
            int delTotal = _elemList.Count - total;
            for (int i = 0; i < delTotal; ++i) {
                Destroy (_elemList [0].cachedTransform.gameObject);
                _elemList.RemoveAt (0);
            }
            InitElemAll ();
        }


        // 商品
        int index = 0;
		if (payNumArr != null) {
            index = payNumArr.Length;
            for (int i = 0; i < index; ++i) {
                int tmp = i;
				// The name embeds the two-digit position, so index 7 gives Elem07Sale.
				string sz = string.Format ("Elem{0:D2}Sale", tmp);
                ShopBannerScrollElem banner = _elemList [tmp];
				banner.name = sz;
				banner.Refresh (payNumArr[tmp]);
			}
		}

        int staticIndex = index;
        // レブナント拡張
        {
            ShopBannerScrollElem banner = _elemList[staticIndex];
            string sz = string.Format("Elem{0:D2}Rev", staticIndex);
            banner.name = sz;
            banner.Refresh(ShopBannerScrollElem.BannerType.ExtendReve);
        }
        ++staticIndex;
        // 武器拡張
        {
            ShopBannerScrollElem banner = _elemList[staticIndex];
            string sz = string.Format("Elem{0:D2}Weap", staticIndex);
            banner.name = sz;
            banner.Refresh(ShopBannerScrollElem.BannerType.ExtendWeapon);
        }


        //--ノアオファー関連
        if (Noah.Instance != null && Noah.Instance.GetOfferFlag())
        {
            ++staticIndex;
            ShopBannerScrollElem banner = _elemList[staticIndex];
            string sz = string.Format("Elem{0:D2}Noah", staticIndex);
            banner.name = sz;

            // The offer has no shop entry, so a ShopItemDesc is built in place with price 0 and
            // the E-cube icon.
            ShopItemDesc itemDispos = new ShopItemDesc();
            itemDispos.title = "条件達成で\n[00ff00]Eキューブ[-]をゲット！";
            itemDispos.text = string.Empty;
            itemDispos.price = 0;
            itemDispos.limit = -1;
            itemDispos.start = -1;
            itemDispos.end = -1;
            itemDispos.goods_id = _NOAH_ITEM_ID;
            itemDispos.img = "com_icon_ecube_01";

            banner.RefreshNoahOffer(itemDispos);
        }
        // The grid is laid out again after rows have been added, removed or refilled.
        _uiGrid.Reposition ();
    }

    /// <summary>
    /// Gives every row its list position as its index and binds both of its taps to this list.
    /// </summary>
    private void InitElemAll() {
		for (int i = 0, total = _elemList.Count; i < total; ++i) 
        {
			ShopBannerScrollElem elem = _elemList [i];

			ShopBannerScrollElem.InitDesc desc;
			desc = new ShopBannerScrollElem.InitDesc ();
			desc._index = i;
			desc._onClickCallback = OnClickElem;
            desc._onClickInfoCallback = OnClickInfo;
            elem.Init(desc);
        }
	}

    /// <summary>
    /// GameObject.Find searches the whole scene by name and returns only active objects, so Grid,
    /// PanelArrow and PanelScrollView must be active when this component wakes.
    /// </summary>
    private void Awake()
    {
        GameObject go;

        go = GameObject.Find("Grid");
        _trGrid = go.transform;
        _uiGrid = _trGrid.GetComponent<UIGrid>();

        go = GameObject.Find("PanelArrow");
        _guideArrow = go.GetComponent<GuideArrow>();
        _guideArrow.Hide(true);

        go = GameObject.Find("PanelScrollView");
        _scrollView = go.GetComponent<UIScrollView>();
    }

    /// <summary>
    /// Goods rows pass their ShopItemDesc; the extend and offer rows pass only their BannerType.
    /// </summary>
    private void OnClickElem(int idx) 
    {
        ShopBannerScrollElem elem = _elemList[idx];
        ShopBannerScrollElem.BannerType bannerType = elem.GetBannerType();

        if (bannerType == ShopBannerScrollElem.BannerType.Goods) 
        {
            if (_initdesc._onClickGoodsCallback != null) 
            {
                ShopItemDesc itemDesc = elem.GetItemDesc();
                _initdesc._onClickGoodsCallback(itemDesc);
            }
		} else {
            if (_initdesc._onClickStaticCallback != null) {
                _initdesc._onClickStaticCallback(bannerType);
            }
		}
	}

    /// <summary>
    /// For fixed banners the item passed on is null, because Refresh(BannerType) clears it.
    /// </summary>
    private void OnClickInfo(int idx)
    {
        if (_initdesc._onClickInfoCallback != null)
        {
            ShopBannerScrollElem elem = _elemList[idx];
            ShopItemDesc itemDesc = elem.GetItemDesc();
            ShopBannerScrollElem.BannerType bannerType = elem.GetBannerType();

            _initdesc._onClickInfoCallback(itemDesc, bannerType);
        }
    }

    public void ResetGuideArrow()
    {
        // The scroll view recomputes its bounds before the arrow parameters are built from it, so
        // this is the step to run after the rows change; the local positions of the two arrow
        // anchors go into the parameters.
        _scrollView.InvalidateBounds();

        Transform anchorL = _guideArrow.TransArrowL;
        Transform anchorR = _guideArrow.TransArrowR;
        ArrowParameter p = new ArrowParameter(_scrollView, 88, anchorL.localPosition, anchorR.localPosition);
        _guideArrow.Hide(false);
        _guideArrow.SetParam(p);
    }

    private void Update()
    {
        // Updates the guide arrow once per frame.
        _guideArrow.UpdateArrow();
    }

}
