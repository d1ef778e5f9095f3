/*
 * Shows one shop item in a scroll-view list and enables its price button only when the item can be
 * bought. Create instantiates the prefab, and AwakeImpl looks up the child widgets and hooks the
 * info button. Refresh caches the ShopItemDesc, then fills category, badge, name, purchase-limit
 * state and price. SetPrice compares the player's currency against the price. Refresh then picks
 * an icon path from the kind of the first entry in item_list. Each icon path switches between the
 * texture and the sprite and sets the parameter block and ATK/HP labels. The info button reports
 * the element's index through OnClickInfoCallback.
 */
using UnityEngine;
using System;

public class ShopElemItem : ShopScViewElemBase
{
    /// <summary>
    /// Settable from outside but only read here. It receives GetIndex() on an info click; when
    /// null, the click only plays the touch sound.
    /// </summary>
    public System.Action<int> OnClickInfoCallback { private get; set; }

    public const string kResPath = "2D_WC/Prefab/Shop/ShopElemItem";

    public static ShopElemItem Create()
    {
        UnityEngine.Object prefab = WidgetUtil.ResLoad (kResPath);
        GameObject go = (GameObject)GameObject.Instantiate (prefab);
        return go.GetComponent<ShopElemItem> ();
    }

    /// <summary>
    /// The desc from the last Refresh; SetPrice reads its payment_type, so it must be set before
    /// SetPrice runs.
    /// </summary>
    public ShopItemDesc CachedItemDesc { get { return _cachedItemDesc; } }
    private ShopItemDesc _cachedItemDesc;

    private UILabel _labelPrice;
    private UILabel _labelCurrencyType;
    private UILabel _labelMessage;
    private UILabel _labelRemainNum;
    private UILabel _labelCategory;
    private UILabel _labelName;
    private UILabel _labelName2;
    private UILabel _labelHP;
    private UILabel _labelATK;
    private TextureController _texItem;
    private UISprite _spriteItem;
    private UISprite _spriteBadge;
    private UISprite _spriteUnitIcon;

    private GameObject _goParam;
    private GameObject _goBoughtNum;
    private GameObject _goInfoBtn;

    private GameObject _goBtnRM;
    private GameObject _goBtnState;

    private NGUIButtonColorRecursive _btnPrice;

    /// <summary>
    /// Selects which parameter layout SetParamType shows.
    /// </summary>
    enum ParamType
    {
        NameAtkHP = 0,
        NameOnly,
    }

    /// <summary>
    /// Only item_list[0] drives the category and the icon, so an empty item_list throws on that
    /// index.
    /// </summary>
    public override void Refresh(ShopItemDesc itemDesc)
    {
        _cachedItemDesc = itemDesc;

        SetCategory( itemDesc.item_list[0].type );
        SetBadge (itemDesc);
        SetName (itemDesc.title);

        // For limited items, SetCurrentBoughtNum decides whether buying is still open, and that
        // result gates the price button. Other items pass max 0, which hides the bought count and
        // leaves only the end-time display.
        if (itemDesc.IsLimitedProduct ())
        {
            // SetLeft hides the message label first; SetCurrentBoughtNum may then turn it back on
            // with its own text, so this order matters.
            SetLeft (itemDesc.limit - itemDesc.bought);

            bool itemOpened = SetCurrentBoughtNum (itemDesc.bought, itemDesc.limit, itemDesc.next_reset, itemDesc.end, itemDesc.reset_type );
            SetPrice (itemDesc.price, itemOpened);
        }
        else
        {
            SetLeft (-1);
            SetCurrentBoughtNum (0, 0, 0, itemDesc.end, ShopItemDesc.ResetType.None);

            SetPrice (itemDesc.price, true);
        }

        daWeapon daw = DataManager.weapon;
        int id = itemDesc.item_list[0].id;
        var itemkind = itemDesc.item_list[0].type;

        // Weapons and cores are looked up in master data. When the lookup returns null, no icon
        // call is made and the previous icon stays. The other kinds build an ItemDetail from id,
        // kind and val.
        if (itemkind == TreasureKind.weapon)
        {
            //武器
            weaponParameter weapon = daw.get (id);
            if( weapon != null )
			{
                this.SetWeapon(weapon);
			}
        }
        else if (itemkind == TreasureKind.item)
        {
            //アイテム
            ItemDetail item = new ItemDetail ();
            item.id = id;
            item.type = TreasureKind.item;
            item.val = itemDesc.item_list[0].val;
            this.SetItem (item);
        }
        else if (itemkind == TreasureKind.card)
        {
            //テイマー
            ItemDetail item = new ItemDetail ();
            item.id = id;
            item.type = TreasureKind.card;
            item.val = itemDesc.item_list[0].val;
            this.SetCard (item);
        }
        else if (itemkind == TreasureKind.card_rf)
        {
            //サポーター
            ItemDetail item = new ItemDetail ();
            item.id = id;
            item.type = TreasureKind.card_rf;
            item.val = itemDesc.item_list[0].val;
            this.SetCardRF (item);
        }
		else if (itemkind == TreasureKind.card_lb)
		{
			// 伝説テイマー
			ItemDetail item = new ItemDetail();
			item.id = id;
			item.type = TreasureKind.card_lb;
			item.val = itemDesc.item_list[0].val;
			this.SetCardLB(item);
		}
        else if (itemkind == TreasureKind.greatbattle_item)
        {
            //グレートバトルアイテム
            ItemDetail item = new ItemDetail ();
            item.id = id;
            item.type = TreasureKind.greatbattle_item;
            item.val = itemDesc.item_list [0].val;
            this.SetItem (item);
        }
        else if (itemkind == TreasureKind.greatbattle_dice)
        {
            //グレートバトルダイス
            ItemDetail item = new ItemDetail ();
            item.id = id;
            item.type = TreasureKind.greatbattle_dice;
            item.val = itemDesc.item_list [0].val;
            this.SetItem (item);
        } else if( itemkind == TreasureKind.potential_item ) {
            CoreParam core = DataManager.core.GetCoreParam(id);
            if( core != null )
            {
                this.SetCore(core);
            }

        }
    }

    private void EnableLeft(bool b)
    {
        if( _labelMessage != null )
        {
            _labelMessage.enabled = b;
        }
    }

    /// <summary>
    /// Hides the message label, so it stays hidden unless SetCurrentBoughtNum or SetLimitedTime
    /// turn it back on.
    /// </summary>
    private void SetLeft(int val)
    {
        if (_labelMessage != null)
        {
            _labelMessage.enabled = false;
        }
    }

    /// <summary>
    /// The badge is hidden first, so BadgeType.None and any unlisted type leave it hidden; new_flag
    /// takes precedence over icon_type.
    /// </summary>
    private void SetBadge(ShopItemDesc desc)
    {
        _spriteBadge.gameObject.SetActive (false);

        if (desc.new_flag)
        {
            _spriteBadge.gameObject.SetActive (true);
            _spriteBadge.spriteName = "sho_icon_new";
        }
        else
        {
            switch (desc.icon_type)
            {
            case BadgeType.None:
                break;
            case BadgeType.Sale:
                _spriteBadge.gameObject.SetActive (true);
                _spriteBadge.spriteName = "sho_icon_sale";
                break;
            case BadgeType.Limited:
                _spriteBadge.gameObject.SetActive (true);
                _spriteBadge.spriteName = "sho_icon_limit";
                break;
            }
        }
    }

    /// <summary>
    /// 購入情報
    /// </summary>
    /// <returns>true:現在購入可能</returns>
    /// <param name="current">購入済み回数</param>
    /// <param name="max">購入上限</param>
    private bool SetCurrentBoughtNum(int current, int max, int next_reset, int end, ShopItemDesc.ResetType reset_type)
    {
        bool itemOpened = true;

        if ( max <= 0 )
        {
            _goBoughtNum.SetActive( false );

            _goBtnRM.SetActive( true );
            _goBtnState.SetActive( false );

            SetLimitedTime( end );
        }
        else
        {
            _goBoughtNum.SetActive( true );

            int remain = max - current;
            if( remain <= 0 )
                remain = 0;
            _labelRemainNum.text = string.Format ("{0}/{1}", remain, max );
            
            // At or over the limit, the message shows a countdown to the next restock when
            // next_reset is positive, and the bought-out text otherwise.
            if ( current >= max )
            {
                // 上限に達したので購入オッケーじゃない
                itemOpened = false;
                _labelMessage.enabled = true;
                if( next_reset > 0 )
                {
                    _labelMessage.text = DataManager.getDiffTime(next_reset, true) + "で入荷";
                }
                else
                {
                    _labelMessage.text = "購入済み";
                }
            }
            else
            {
                // Only ResetType.None shows the end-time countdown; the other reset types show
                // their fixed reset text.
                switch (reset_type)
                {
                case ShopItemDesc.ResetType.None:
                    _labelMessage.enabled = false;
                    SetLimitedTime( end );
                    break;
                case ShopItemDesc.ResetType.Month:
                    _labelMessage.enabled = true;
                    _labelMessage.text = "毎月リセット";
                    break;
                case ShopItemDesc.ResetType.Week:
                    _labelMessage.enabled = true;
                    _labelMessage.text = "毎週リセット";
                    break;
                case ShopItemDesc.ResetType.Date:
                    _labelMessage.enabled = true;
                    _labelMessage.text = "毎日リセット";
                    break;
                }
            }
        }

        return itemOpened;
    }

    /// <summary>
    /// An end of -1, or an end that is not after the server time, leaves the label unchanged, so it
    /// keeps the state set earlier.
    /// </summary>
    private void SetLimitedTime(int end)
    {
        if (end != -1)
        {
            int time = DataManager.getServerTime();
            if( end > time )
            {
                _labelMessage.enabled = true;
                _labelMessage.text = DataManager.getDiffTime(end, true);
                return;
            }
        }
    }

    private void SetCategory(TreasureKind kind)
    {
        if ( _labelCategory != null )
        {
            string szName = ShopUtil.GetCategoryName( kind );
            _labelCategory.text = szName;
        }
    }

    /// <summary>
    /// "#,0" adds group separators, so 12345 shows as "12,345". Payment types other than RM and Vip
    /// leave ownItemNum at 0, so the button then enables only when the price is 0 or less and the
    /// item is open. For example, owning 100 against a price of 150 disables the button.
    /// </summary>
    private void SetPrice(int val, bool itemOpened)
    {
        if (_labelPrice != null)
        {
            _labelPrice.text = val.ToString ("#,0");
        }

        PlayerInfo player = DataManager.user.player;

        //所持通貨
        int ownItemNum = 0;
        daItem dai = DataManager.item;
        switch (_cachedItemDesc.payment_type)
        {
        case PaymentType.RM:
            ownItemNum = player.GetOwnItem( ItemCode.TOKEN_ITEM );
            if( _labelCurrencyType != null )
                _labelCurrencyType.text = dai.GetUnit( 16 );
            if( _spriteUnitIcon != null )
                _spriteUnitIcon.spriteName = "com_icon_memoy_00";
            break;
        case PaymentType.Vip:
            ownItemNum = player.GetOwnItem( ItemCode.VIP_PT);
            if( _labelCurrencyType != null )
                _labelCurrencyType.text = dai.GetUnit( 20 );
            if( _spriteUnitIcon != null )
                _spriteUnitIcon.spriteName = "com_icon_sp_00";
            break;
        }
        bool bBuy = (ownItemNum >= val) && itemOpened;
        EnableBtn (bBuy);
    }

    private void SetName(string sz)
    {
        if (_labelName != null)
        {
            _labelName.text = sz;
        }

        if (_labelName2 != null)
        {
            _labelName2.text = sz;
        }
    }

    private void SetMaxHP(int val)
    {
        if (_labelHP != null)
        {
            _labelHP.text = val.ToString ();
        }
    }

    private void SetMaxATK(int val)
    {
        if (_labelATK != null)
        {
            _labelATK.text = val.ToString ();
        }
    }

    /**
     * ポテンシャルコア
     * */
    private void SetCore(CoreParam param)
    {
        this.SetParamType(ParamType.NameOnly);

        _spriteItem.enabled = false;
        _texItem.EnableUITexture(true);
        string fileName = TextureManager.GetCoreFileName(param.id);
        TextureManager.LoadCoreTexture(fileName);
        _texItem.LoadWaitAndSet(fileName);

        // ステータスの表示
        this.SetMaxATK(0);
        this.SetMaxHP(0);
    }

    /**
     * 武器
     * */
    private void SetWeapon(weaponParameter param)
    {
        this.SetParamType(ParamType.NameAtkHP);

        _spriteItem.enabled = false;
        _texItem.EnableUITexture(true);

        //ステータス表示
        this.SetMaxATK(param.ap);
        this.SetMaxHP(param.hp);

        // アイコンの表示
        string fileName = TextureManager.GetWeaponIconFileName(param.id);
        TextureManager.LoadWeaponIconTexture(fileName);
        _texItem.LoadWaitAndSet(fileName);
    }

    /**
     * 武器強化素材
     * */
    private void SetWeaponMaterial(weaponMaterial param)
    {
        this.SetParamType(ParamType.NameOnly);

        _spriteItem.enabled = false;
        _texItem.EnableUITexture(true);

        // アイコンの表示
        string fileName = TextureManager.GetMaterialIconFileName(param.id);
        TextureManager.LoadMaterialIconTexture(fileName);
        _texItem.LoadWaitAndSet(fileName);
    }

    /**
	 * アイテム
	 * */
    private void SetItem(ItemDetail item)
    {
        this.SetParamType(ParamType.NameOnly);

        ItemDetailParam idp = new ItemDetailParam();
        idp.Refresh(item);
        _texItem.EnableUITexture(false);
        _spriteItem.enabled = true;
        _spriteItem.spriteName = idp._categoryIconLarge;

        // ステータスをすべて消す
        this.SetMaxATK(0);
        this.SetMaxHP(0);
        } /* setItem */

    /// <summary>
    /// Stats come from the hero master data for the card id; when that lookup is null, both fall
    /// back to 0.
    /// </summary>
    private void SetCard(ItemDetail item)
    {
        this.SetParamType(ParamType.NameOnly);

        ItemDetailParam idp = new ItemDetailParam();
        idp.Refresh(item);
        _texItem.EnableUITexture(true);
        _spriteItem.enabled = false;
        TextureManager.LoadTexture(idp._assetbundlePath, idp._assetbundleName);
        _texItem.LoadWaitAndSet(idp._assetbundleName);

        // マスターデータ取得
        heroCharaParameter p = DataManager.hero.get(item.id);

        if (p != null)
        {
            this.SetMaxATK(p.maxap);
            this.SetMaxHP(p.maxhp);
        }
        else
        {
            // ステータスをすべて消す
            this.SetMaxATK(0);
            this.SetMaxHP(0);
        }
    }

    /// <summary>
    /// Loads the card art from the asset bundle named by ItemDetailParam and zeroes both stats.
    /// </summary>
    private void SetCardRF(ItemDetail item)
    {
        this.SetParamType(ParamType.NameOnly);

        ItemDetailParam idp = new ItemDetailParam();
        idp.Refresh(item);
        _texItem.EnableUITexture(true);
        _spriteItem.enabled = false;

        TextureManager.LoadTexture(idp._assetbundlePath, idp._assetbundleName);
        _texItem.LoadWaitAndSet(idp._assetbundleName);
        // ステータスをすべて消す
        this.SetMaxATK(0);
        this.SetMaxHP(0);
    }

	private void SetCardLB(ItemDetail item)
	{
		this.SetParamType(ParamType.NameOnly);

		ItemDetailParam idp = new ItemDetailParam();
		idp.Refresh(item);
		_texItem.EnableUITexture(true);
		_spriteItem.enabled = false;

		TextureManager.LoadTexture(idp._assetbundlePath, idp._assetbundleName);
		_texItem.LoadWaitAndSet(idp._assetbundleName);

		// ステータスをすべて消す
		this.SetMaxATK(0);
		this.SetMaxHP(0);
	}

    /// <summary>
    /// The block is hidden first; both listed values reactivate it, and any other value leaves it
    /// hidden.
    /// </summary>
    private void SetParamType(ParamType e)
    {
        _goParam.SetActive (false);

        switch (e)
        {
        case ParamType.NameAtkHP:
        case ParamType.NameOnly:
            _goParam.SetActive (true);
            break;
        }
    }

    /// <summary>
    /// The base runs first; every path here must match the prefab's hierarchy, or the lookups used
    /// later in Refresh fail. The badge starts hidden and the item sprite active.
    /// </summary>
    protected override void AwakeImpl()
    {
        base.AwakeImpl();

        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "btnPrice/RM/LabelPrice");
        _labelCurrencyType = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "btnPrice/RM/LabelPrice_00");
        _labelMessage = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelMessage");
        _labelCategory = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "category/LabelCategory");
        _labelName2 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "param/LabelName");
        _labelRemainNum = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "param/bought_num/Label_01");
        _spriteItem = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteItem00");
        _spriteItem.gameObject.SetActive(true);

        _spriteBadge = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteBadge");
        _spriteBadge.gameObject.SetActive(false);

        _spriteUnitIcon = WidgetUtil.FindChildByPath<UISprite> (cachedTransform, "btnPrice/RM/Sprite_icon");

        _texItem = GetComponentInChildren<TextureController>();

        _goParam = WidgetUtil.FindChildGameObject (this.cachedGameObject, "param");
        _goBoughtNum = WidgetUtil.FindChildGameObject (_goParam, "bought_num");

        _goInfoBtn = WidgetUtil.FindChildGameObject (this.cachedGameObject, "btnInfo");
        RegisterEventTrigger.SetClick( _goInfoBtn, new EventDelegate(new EventDelegate.Callback(this.OnClickInfo)));

        _btnPrice = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive> (cachedTransform, "btnPrice");

        _goBtnRM = WidgetUtil.FindChildGameObject (_btnPrice.gameObject, "RM");
        _goBtnState = WidgetUtil.FindChildGameObject (_btnPrice.gameObject, "State");
    }

    /// <summary>
    /// Plays the touch sound, then reports this element's index, not the desc, to the callback.
    /// </summary>
    private void OnClickInfo()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if( OnClickInfoCallback != null )
        {
            OnClickInfoCallback( GetIndex() );
        }
    }
}
