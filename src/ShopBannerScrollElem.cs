/*
 * Shows one banner row in the shop's scroll list and reports taps on it to its owner. Create
 * instantiates the prefab, and Awake then finds the child widgets, hooks up the price and info
 * buttons, and hides the message label and the bought count. The owner calls Init to give the row
 * its index and click callbacks. It then calls one of the three refresh methods to fill the row,
 * either from a fixed BannerType or from a ShopItemDesc. Taps call back with the stored index, and
 * GetBannerType and GetItemDesc let the owner read back what the row currently shows.
 */
using UnityEngine;
using System;

/// <summary>
/// ショップ バナースクロールElem
/// </summary>
public class ShopBannerScrollElem : BaseObject {
	/// <summary>
	/// Resource path loaded in Create; the root of the prefab must carry this component, because
	/// Create reads it with GetComponent on the new root object.
	/// </summary>
	private const string kResPath = "2D_WC/Prefab/Shop/ShopBannerScrollElem_00";

	/// <summary>
	/// The ordinals run from BuyEcube (0) to NoahOffer (5) and index the two lookup arrays below,
	/// so any new value has to be added in step with both arrays.
	/// </summary>
	public enum BannerType {
		None = -1,
		BuyEcube,                   // Eキューブ購入
		ExtendReve,                 // レブナント拡張
		ExtendWeapon,               // 武器拡張
		Campaign,                   // キャンペーン
		Goods,                      // 商品
        NoahOffer,                  // ノアオファー
	}

	/// <summary>
	/// The owner supplies this through Init, and the index goes back unchanged to both callbacks,
	/// so it has to match the owner's position for this row.
	/// </summary>
	public struct InitDesc {
		public int _index;	// インデックス
        public Action<int> _onClickCallback;
        public Action<int> _onClickInfoCallback;
	}

	private InitDesc _initdesc;
    private BannerType _bannerType;

    private GameObject _goBuyBtn = null;
    private GameObject _goInfoBtn = null;

    private UISprite _spriteBg = null;
    private UISprite _spriteIcon = null;
    private UISprite _spriteBadge = null;
    private UISprite _spriteLine = null;

    private UILabel _labelName = null;
    private UILabel _labelBuy = null;
    /// <summary>
    /// Only the ShopItemDesc-based refreshes set this; Refresh(BannerType) clears it to null, so
    /// GetItemDesc returns null for fixed banners.
    /// </summary>
    private ShopItemDesc _shopItemDesc;

    /// <summary>
    /// Names by BannerType ordinal; the Goods and NoahOffer entries are empty because those rows
    /// take their names from item data.
    /// </summary>
    private readonly string[] s_goodsNameArr = new string[]{
            "Eキューブ",
            "レブナント所持枠",
            "武器所持枠",
            "キャンペーン",
            string.Empty,
            string.Empty,
    };

    /// <summary>
    /// Icon sprite names by BannerType ordinal; the Campaign, Goods and NoahOffer entries are
    /// empty.
    /// </summary>
    private readonly string[] s_spriteIconNameArr = new string[] {
            "com_icon_ecube_01",
            "com_icon_cardrarity03_01",
            "com_icon_wepon_01",
            string.Empty,
            string.Empty,
            string.Empty,
    };

	public static ShopBannerScrollElem Create() {
		UnityEngine.Object load = WidgetUtil.ResLoad (kResPath);
		GameObject result = Instantiate (load) as GameObject;
		return result.GetComponent<ShopBannerScrollElem> ();
	}

    public ShopItemDesc GetItemDesc()
    {
        return _shopItemDesc;
    }

    public BannerType GetBannerType()
    {
        return _bannerType;
    }

    /// <summary>
    /// スクロールによるアイテムクリック可否
    /// </summary>
    public void EnableBtn(bool b) {
        if (_goBuyBtn != null) {
            Collider btnCollider = _goBuyBtn.GetComponent<Collider>();
            btnCollider.enabled = b;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(InitDesc desc) {
		_initdesc = desc;
	}

    /// <summary>
    /// リフレッシュ
    /// </summary>
    public void Refresh(BannerType e)
    {
        // Fills the row from the fixed tables; e must be one of the six non-None values, because
        // its ordinal indexes both arrays, so ExtendWeapon (2) reads the entry at index 2 of each.
        _bannerType = e;
        // With the item cleared, GetItemDesc yields null for this row, and the owner's info
        // callback receives that null as is.
        _shopItemDesc = null;

        _goBuyBtn.SetActive(true);

        SetItemIcon(s_spriteIconNameArr[(int)e]);
        SetName(s_goodsNameArr[(int)e]);
        SetBtnComment(e);
        SetBg(e);

        // Only the E-cube banner can show a badge, and only when shop purchase data exists and
        // reports a sale; a missing shop or purchase object counts as no sale.
        if (e == BannerType.BuyEcube)
        {
            if (DataManager.shop != null &&
                DataManager.shop.purchase != null &&
                DataManager.shop.purchase.sale) {
                _spriteBadge.gameObject.SetActive(true);
                _spriteBadge.spriteName = "sho_icon_sale";
            } else {
                _spriteBadge.enabled = false;
            }
        }
        else
        {
            _spriteBadge.enabled = false;
        }
    }

    /// <summary>
    /// Fills the row for a shop item: the type becomes Goods, and the badge, name and icon come
    /// from the item's own fields, so itemDesc must not be null.
    /// </summary>
    public void Refresh(ShopItemDesc itemDesc)
    {
        this._bannerType = BannerType.Goods;
        this._shopItemDesc = itemDesc;

        this._goBuyBtn.SetActive(true);

        SetBadge(itemDesc);
        SetName(itemDesc.title);
        SetItemIcon(itemDesc.img);
        SetBg(this._bannerType);
    }

    /// <summary>
    /// Fills the row for the offer entry that the list builds; it hides the info button and the
    /// separator line and uses the offer's own button caption and background.
    /// </summary>
    public void RefreshNoahOffer(ShopItemDesc itemDesc)
    {
        this._bannerType = BannerType.NoahOffer;
        this._shopItemDesc = itemDesc;

        this._goBuyBtn.SetActive(true);
        this._goInfoBtn.SetActive(false);

        _spriteLine.enabled = false;

        SetName(itemDesc.title);
        SetItemIcon(itemDesc.img);
        SetBtnComment(this._bannerType);
        SetBg(this._bannerType);
    }  

    /// <summary>
    /// 背景画像を設定
    /// </summary>
    private void SetBg(BannerType type)
    {
        //バナー背景画像をノアオファーの場合は変える
        if(type == BannerType.NoahOffer)
        {
            _spriteBg.spriteName = "shp_panel_item_02";
        }
        else
        {
            _spriteBg.spriteName = "sho_panel_item_01";
        }
    }

    /// <summary>
    /// アイテムのアイコンを表示
    /// </summary>
    private void SetItemIcon(string spriteName) {
        // MakePixelPerfect resizes the widget to the native size of the sprite just assigned, so
        // icons of different sizes each show at their own size.
        if (_spriteIcon != null) {
            _spriteIcon.spriteName = spriteName;
            _spriteIcon.MakePixelPerfect ();
        }
    }

    /// <summary>
    /// 名称
    /// </summary>
    private void SetName(string sz) {
        if (_labelName != null) {
            _labelName.text = sz;
        }
    }

    /// <summary>
    /// Picks the button caption: the two extend banners share one caption, NoahOffer has its own,
    /// and every other type, Goods included, falls through to the purchase caption.
    /// </summary>
    private void SetBtnComment(BannerType e) {
        if (_labelBuy != null) {
            string sz = null;
            switch (e) {
                // 拡張する
            case BannerType.ExtendReve:
            case BannerType.ExtendWeapon:
                    sz = "拡張";
                    break;
            case BannerType.NoahOffer:
                    sz = "無料でゲット！";
                    break;
            default:
                    sz = "購入";
                    break;
            }
            _labelBuy.text = sz;
        }
    }

    /// <summary>
    /// The badge is hidden first, so an item with no new flag and BadgeType.None, or an unlisted
    /// value, ends with no badge; the new flag wins over icon_type, so a new item marked Sale shows
    /// only the new badge.
    /// </summary>
    private void SetBadge(ShopItemDesc desc)
    {
        _spriteBadge.gameObject.SetActive(false);

        if (desc.new_flag)
        {
            _spriteBadge.gameObject.SetActive(true);
            _spriteBadge.spriteName = "sho_icon_new";
            return;
        }

        switch (desc.icon_type)
        {
            case BadgeType.None:
                {
                    // nop
                }break;
            case BadgeType.Sale:
                {
                    _spriteBadge.gameObject.SetActive(true);
                    _spriteBadge.spriteName = "sho_icon_sale";
                }break;
            case BadgeType.Limited:
                {
                    _spriteBadge.gameObject.SetActive(true);
                    _spriteBadge.spriteName = "sho_icon_limit";
                }break;
        }
    }

    /// <summary>
    /// Child widgets are looked up by path once and used by every later method, so renaming a child
    /// in the prefab breaks them; buy taps go to OnClickElem and info taps to OnClickInfo.
    /// </summary>
    private void Awake() {
        _goBuyBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "btnPrice");
        RegisterEventTrigger.SetClick (_goBuyBtn, new EventDelegate(OnClickElem));

        _goInfoBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "btnInfo");
        RegisterEventTrigger.SetClick (_goInfoBtn, new EventDelegate(OnClickInfo));

        _spriteBg = cachedTransform.FindChildByPath<UISprite>("SpriteBg");
        _spriteIcon = cachedTransform.FindChildByPath<UISprite>("SpriteItem01");
        _spriteIcon.gameObject.SetActive(true);
        _spriteBadge = cachedTransform.FindChildByPath<UISprite>("SpriteBadge");
        _spriteBadge.gameObject.SetActive(false);
        _spriteLine = cachedTransform.FindChildByPath<UISprite>("param/Sprite_line");

        _labelName = cachedTransform.FindChildByPath<UILabel>("param/LabelName");
        _labelBuy = cachedTransform.FindChildByPath<UILabel>("btnPrice/btn/LabelPrice");

        UILabel labelMes = cachedTransform.FindChildByPath<UILabel>("LabelMessage");
        labelMes.gameObject.SetActive(false);

        // 所持数が表示されていたのでみつからないようにする。
        GameObject goParam = WidgetUtil.FindChildGameObject(cachedGameObject, "param");
        GameObject goBought = WidgetUtil.FindChildGameObject(goParam, "bought_num");
        goBought.SetActive(false);
    }

    /// <summary>
    /// Reports the row's index, not its content; if Init was never called, the callback is null and
    /// taps do nothing.
    /// </summary>
    private void OnClickElem() {
        if (_initdesc._onClickCallback != null) {
            _initdesc._onClickCallback(_initdesc._index);
        }
    }

    /// <summary>
    /// The touch sound plays even when no info callback is set.
    /// </summary>
    private void OnClickInfo() 
    {
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

        if(_initdesc._onClickInfoCallback != null)
        {
            _initdesc._onClickInfoCallback(_initdesc._index);
        }
    }
}
