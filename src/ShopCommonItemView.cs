/*
 * Shows the picture, category, name and stats of the first reward in a shop item; the exchange
 * dialog uses it to present what is offered. Refresh reads the first ItemDetail, sets the category
 * and title, then picks a setter by TreasureKind. Hero, weapon and core entries are looked up in
 * DataManager first, while item and card kinds are copied into a fresh ItemDetail. Each setter
 * uses SetParamType to choose which stat group is visible and SetIconType to choose between a
 * sprite and a loaded texture, then supplies the picture.
 */
using UnityEngine;

public class ShopCommonItemView : BaseObject {
    /// <summary>
    /// These widgets are assigned in the inspector; the label setters tolerate a missing label, but
    /// the GameObjects, the sprite and the texture controller are used without null checks.
    /// </summary>
    [SerializeField]
    private UILabel _labelCategory;
    [SerializeField]
    private UILabel _labelName;
    [SerializeField]
    private UILabel _labelName2;
    [SerializeField]
    private UILabel _labelHP;
    [SerializeField]
    private UILabel _labelATK;
    [SerializeField]
    private UILabel _labelATKWeapon;
    [SerializeField]
    private TextureController _texItem;
    [SerializeField]
    private UISprite _spriteItem;
    [SerializeField]
    private GameObject _goNullParam;
    [SerializeField]
    private GameObject _goNullNoParam;
    [SerializeField]
    private GameObject _goParamAtk;
    [SerializeField]
    private GameObject _goParamAtkWeapon;
    [SerializeField]
    private GameObject _goParamHp;

    /// <summary>
    /// NameAtkHP shows attack and HP, NameAtk shows only weapon attack, and NameOnly shows the
    /// container without stats.
    /// </summary>
    private enum ParamType {
        NameAtkHP,
        NameOnly,
        NameAtk,
    }

    private enum IconType {
        Sprite,         // 小アイコン表示
        Texture,        // 大イラスト表示
    }
    
    /// <summary>
    /// item_list must hold at least one entry, and only index 0 is shown. For a chara reward the
    /// title is shown first and then replaced by the hero's name, while other kinds keep the title.
    /// A missing hero, weapon or core record, or an unhandled kind, leaves the stat layout and
    /// picture from the previous call in place.
    /// </summary>
    public void Refresh(ShopItemDesc itemDesc)
    {
        ItemDetail itemDetail = itemDesc.item_list[0];
        TreasureKind kind = itemDetail.type;
        int id2 = itemDetail.id;
        int val = itemDetail.val;

        SetCategory(kind);
        SetName(itemDesc.title);

        daWeapon db_w = DataManager.weapon;

        if (kind == TreasureKind.chara)
        {
            heroCharaParameter hero = DataManager.hero.get(id2);
            if (hero != null)
            {
                SetHero(hero);
            }
        } 
        // 武器
        else if (kind == TreasureKind.weapon)
        {
            weaponParameter weapon = db_w.get(id2);
            if (weapon != null)
            {
                SetWeapon(weapon);
            }
        }
        // Core
        else if( kind == TreasureKind.potential_item)
        {
            CoreParam core = DataManager.core.GetCoreParam(id2);
            if (core != null)
            {
                SetCore(core);
            }
        }
        // アイテム
        else if (kind == TreasureKind.item)
        {
            // Each copy carries the same id, type and val as the source entry.
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.item; item.val = val;
            SetItem(item);
        }
        // バトルアイテム
        else if (kind == TreasureKind.greatbattle_item)
        {
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.greatbattle_item; item.val = val;
            SetItem(item);
        }
        else if( kind == TreasureKind.greatbattle_dice )
        {
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.greatbattle_dice; item.val = val;
            SetItem(item);
        }
        // カード
        else if (kind == TreasureKind.card)
        {
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.card; item.val = val;
            SetCard(item);
        }
        // カード
        else if( kind == TreasureKind.card_rf )
        {
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.card_rf; item.val = val;
            SetCardRF(item);
        }
        // カード
        else if (kind == TreasureKind.card_lb)
        {
            ItemDetail item = new ItemDetail();
            item.id = id2; item.type = TreasureKind.card_lb; item.val = val;
            SetCardLB(item);
        }
        else
        {
            // ignore
        }
    }

    /// <summary>
    /// Requests the weapon icon load before giving the same path to the texture controller.
    /// </summary>
    private void SetTexture(int id)
    {
        string assetbundlePath = TextureManager.GetWeaponIconFileName(id);

        // OnDemandロード
        TextureManager.LoadWeaponIconTexture(assetbundlePath);

        // テクスチャをセット
        _texItem.LoadWaitAndSet(assetbundlePath);
    }

    private void SetCategory(TreasureKind kind)
    {
        if (_labelCategory != null)
        {
            string sz = ShopUtil.GetCategoryName(kind);
            _labelCategory.text = sz;
        }
    }

    /// <summary>
    /// Heroes use the NameOnly layout, and the icon is chosen by the hero's cid, not by the reward
    /// id.
    /// </summary>
    private void SetHero(heroCharaParameter param)
    {
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Texture);
        SetName(param.name);
        string assetbundlePath = TextureManager.GetHeroIconFileName(param.cid);

        // OnDemandロード
        TextureManager.LoadHeroIconTexture(assetbundlePath);

        // テクスチャをセット
        _texItem.LoadWaitAndSet(assetbundlePath);
    }

    private void SetCore(CoreParam param)
    {
        // Zeroes the attack and HP labels, which the NameOnly layout does not show.
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Texture);
        SetMaxATK(0);
        SetMaxHP(0);
        string assetbundlePath = TextureManager.GetCoreFileName (param.id);

        // OnDemandロード
        TextureManager.LoadCoreTexture (assetbundlePath);

        // テクスチャをセット
        _texItem.LoadWaitAndSet (assetbundlePath);
    }

    private void SetWeapon(weaponParameter param)
    {
        // Weapon rewards show only the weapon attack label, filled from ap.
        SetParamType(ParamType.NameAtk);
        SetIconType(IconType.Texture);
        SetMaxATKWeapon(param.ap);
        string assetbundlePath = TextureManager.GetWeaponIconFileName(param.id);

        // OnDemandロード
        TextureManager.LoadWeaponIconTexture(assetbundlePath);

        // テクスチャをセット
        _texItem.LoadWaitAndSet(assetbundlePath);
    }

    /// <summary>
    /// Both name labels receive the same text.
    /// </summary>
    private void SetName(string sz)
    {
        if( _labelName != null )
        {
            _labelName.text = sz;
        }
        if (_labelName2 != null) {
            _labelName2.text = sz;
        }
    }

    private void SetMaxHP(int val)
    {
        if (_labelHP != null)
        {
            _labelHP.text = val.ToString();
        }
    }

    private void SetMaxATK(int val)
    {
        if (_labelATK != null)
        {
            _labelATK.text = val.ToString();
        }
    }

    private void SetMaxATKWeapon(int val)
    {
        if (_labelATKWeapon != null)
        {
            _labelATKWeapon.text = val.ToString();
        }
    }

    /// <summary>
    /// Material icons follow the same load-then-set order as the other texture setters.
    /// </summary>
    private void SetWeaponMaterial(weaponMaterial param) {
        SetParamType (ParamType.NameOnly);
        SetIconType (IconType.Texture);
        SetName (param.name);
        string assetbundlePath = TextureManager.GetMaterialIconFileName (param.id);

        // OnDemandロード
        TextureManager.LoadMaterialIconTexture (assetbundlePath);

        // テクスチャをセット
        _texItem.LoadWaitAndSet (assetbundlePath);
    }

    /// <summary>
    /// Items show a sprite, the large category icon resolved by ItemDetailParam, instead of a
    /// texture.
    /// </summary>
    private void SetItem(ItemDetail item)
    {
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Sprite);
        ItemDetailParam itemParam = new ItemDetailParam();
        itemParam.Refresh(item);
        _spriteItem.spriteName = itemParam._categoryIconLarge;
        SetMaxATK(0);
        SetMaxHP(0);
    }

    /// <summary>
    /// Card textures are loaded by bundle path and name, and the controller is then given the name,
    /// not the path.
    /// </summary>
    private void SetCard(ItemDetail item)
    {
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Texture);
        ItemDetailParam itemParam = new ItemDetailParam();
        itemParam.Refresh(item);

        string assetbundlePath = itemParam._assetbundlePath;
        string assetbundleName = itemParam._assetbundleName;

        TextureManager.LoadTexture(assetbundlePath, assetbundleName);

        _texItem.LoadWaitAndSet(assetbundleName);
        SetMaxATK(0);
        SetMaxHP(0);
    }

    /// <summary>
    /// Same steps as SetCard, for the card_rf kind.
    /// </summary>
    private void SetCardRF(ItemDetail item)
    {
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Texture);
        ItemDetailParam itemParam = new ItemDetailParam();
        itemParam.Refresh(item);

        string assetbundlePath = itemParam._assetbundlePath;
        string assetbundleName = itemParam._assetbundleName;

        TextureManager.LoadTexture(assetbundlePath, assetbundleName);

        _texItem.LoadWaitAndSet(assetbundleName);
        SetMaxATK(0);
        SetMaxHP(0);
    }

    /// <summary>
    /// Same steps as SetCard, for the card_lb kind.
    /// </summary>
    private void SetCardLB(ItemDetail item)
    {
        SetParamType(ParamType.NameOnly);
        SetIconType(IconType.Texture);
        ItemDetailParam itemParam = new ItemDetailParam();
        itemParam.Refresh(item);

        string assetbundlePath = itemParam._assetbundlePath;
        string assetbundleName = itemParam._assetbundleName;

        TextureManager.LoadTexture(assetbundlePath, assetbundleName);

        _texItem.LoadWaitAndSet(assetbundleName);
        SetMaxATK(0);
        SetMaxHP(0);
    }

    /// <summary>
    /// Both containers are hidden first so that exactly one ends up active; NameOnly leaves the
    /// three stat objects as the previous call left them.
    /// </summary>
    private void SetParamType(ParamType e) {
        _goNullNoParam.SetActive (false);
        _goNullParam.SetActive (false);
        switch(e){
            
            case ParamType.NameAtkHP:{
                _goNullParam.SetActive (true);
                _goParamAtk.SetActive (true);
                _goParamHp.SetActive (true);
                _goParamAtkWeapon.SetActive (false);
            }break;

            case ParamType.NameAtk:{
                _goNullParam.SetActive (true);
                _goParamAtk.SetActive (false);
                _goParamHp.SetActive (false);
                _goParamAtkWeapon.SetActive (true);
            }break;

            case ParamType.NameOnly:{
                _goNullNoParam.SetActive (true);
            }break;
        }
    }

    /// <summary>
    /// Both displays are switched off first so that only the chosen one stays visible.
    /// </summary>
    private void SetIconType(IconType e) 
    {
        _spriteItem.enabled = false;
        _texItem.EnableUITexture(false);
        switch (e) {
            case IconType.Sprite: {
                    _spriteItem.enabled = true;
            }break;
            case IconType.Texture: {
                    _texItem.EnableUITexture(true);
            }break;
        }
    }

}
