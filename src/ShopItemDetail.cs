/*
 * Shows a shop item detail popup. Create instantiates the prefab under a parent, Awake finds its
 * labels, icons and close triggers, Init stores a close callback, and Refresh fills the name, text
 * and icon. The icon area has two children that are switched on one at a time. The texture child
 * shows weapons, cores and cards loaded through TextureManager. The sprite child shows items,
 * great-battle items and dice, whose sprite names come from ItemDetailParam. With no desc but a
 * banner type, fixed banner texts and sprites are shown instead. Tapping the background or the X
 * only plays a sound and runs the callback; the popup does not hide itself.
 */
using System;
using UnityEngine;

/// <summary>
/// ショップ：アイテム詳細
/// </summary>
public class ShopItemDetail : BaseObject
{
    public struct InitDesc
    {
        /// <summary>
        /// Run by OnClickClose; when it is null, close taps only play the cancel sound.
        /// </summary>
        public System.Action _onCloseCallback;
    };

    const string kResPath = "2D_WC/Prefab/Shop/ShopItemDetail";

    /// <summary>
    /// 作る
    /// </summary>
    public static ShopItemDetail Create(GameObject goParent)
    {
        // Loads the prefab at kResPath, adds an instance of it as a child of goParent, and returns
        // the instance's ShopItemDetail component.
        GameObject goPrefab = Resources.Load(kResPath) as GameObject;
        GameObject goRet = NGUITools.AddChild(goParent, goPrefab);
        return goRet.GetComponent<ShopItemDetail>();
    }

    /// <summary>
    /// SetActiveのオーバーライド（同名の存在しないハズのメソッドを隠してるので警告）
    /// </summary>
    public void SetActiveImpl(bool b)
    {
        cachedGameObject.SetActive(b);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(InitDesc desc)
    {
        // Stores a copy of the struct, so later changes to the caller's desc are not seen.
        _initdesc = desc;
    }

    /// <summary>
    /// The banner branch runs only when desc is null and bannerType is not None. Every other call
    /// needs a non-null desc with at least one entry in item_list.
    /// </summary>
    public void Refresh(ShopItemDesc desc, ShopBannerScrollElem.BannerType bannerType)
    {
        // 初期状態だとdescがnullなのでYesが帰ってきてたらバナーの中身を出す
        if (desc == null && bannerType != ShopBannerScrollElem.BannerType.None)
        {
            _objTextureIcon.SetActive(false);
            _objSpriteIcon.SetActive(true);
            // Banner icons always use the second sprite slot, and the first slot stays hidden.
            _spriteIcon01.enabled = false;
            _spriteIcon02.enabled = true;

            switch (bannerType)
            {
                case ShopBannerScrollElem.BannerType.BuyEcube:
                    _labelMessage.text = Message.Get(Message.GameInfo.ECubeExplanation);
                    _labelName.text = "Eキューブ";
                    _spriteIcon02.spriteName = "com_icon_ecube_01";
                    break;

                case ShopBannerScrollElem.BannerType.ExtendReve:
                    _labelMessage.text = "レブナントの所持枠を増やします";
                    _labelName.text = "レブナント所持枠拡張";
                    _spriteIcon02.spriteName = "com_icon_cardrarity03_01";
                    break;

                case ShopBannerScrollElem.BannerType.ExtendWeapon:
                    _labelMessage.text = "武器の所持枠を増やします";
                    _labelName.text = "武器所持枠拡張";
                    _spriteIcon02.spriteName = "com_icon_wepon_01";
                    break;

                case ShopBannerScrollElem.BannerType.Goods:
                    _labelMessage.text = "仮テキスト";
                    _labelName.text = "仮";

                    // Goods hides both sprites, which leaves the icon area empty.
                    _spriteIcon01.enabled = false;
                    _spriteIcon02.enabled = false;
                    break;
            }
        }
        else
        {
            _labelMessage.text = desc.text;
            _labelName.text = desc.title;
            daWeapon daw = DataManager.weapon;
            // Only the first item in the list decides the icon; kinds not handled below leave the
            // icon as it was.
            int id = desc.item_list[0].id;
            TreasureKind kind = desc.item_list[0].type;
            switch (kind)
            {
                case TreasureKind.weapon:
                    weaponParameter wp = daw.get(id);
                    // A failed weapon or core lookup leaves the icon from the previous Refresh in
                    // place.
                    if (wp != null)
                    {
                        this.SetWeapon(wp);
                    }
                    break;
                case TreasureKind.potential_item:
                    CoreParam param = DataManager.core.GetCoreParam(id);
                    if (param != null)
                    {
                        this.SetCore(param);
                    }
                    break;
                case TreasureKind.greatbattle_item:
                    this.SetGBItem(id);
                    break;
                case TreasureKind.greatbattle_dice:
                    this.SetGBDice(id);
                    break;
                case TreasureKind.item:
                    this.SetItem(id);
                    break;
                case TreasureKind.card:
                    this.SetCard(id);
                    break;
                case TreasureKind.card_rf:
                    this.SetCardRF(id);
                    break;
                case TreasureKind.card_lb:
                    this.SetCardLB(id);
                    break;
            }
        }
    }

    void SetGBDice(int id)
    {
        _objTextureIcon.SetActive(false);
        _objSpriteIcon.SetActive(true);
        _spriteIcon01.enabled = false;
        _spriteIcon02.enabled = true;

        // Builds a throwaway ItemDetail so that ItemDetailParam can resolve the large category
        // sprite. SetGBItem and SetItem do the same for their kinds.
        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.greatbattle_dice;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);
        _spriteIcon02.spriteName = param._categoryIconLarge;
    }

    void SetGBItem(int id)
    {
        _objTextureIcon.SetActive(false);
        _objSpriteIcon.SetActive(true);
        _spriteIcon01.enabled = false;
        _spriteIcon02.enabled = true;

        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.greatbattle_item;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);
        _spriteIcon02.spriteName = param._categoryIconLarge;
    }

    void SetCore(CoreParam param)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        // キューブテクスチャの設定
        string fileName = TextureManager.GetCoreFileName(param.id);
        TextureManager.LoadCoreTexture(fileName);              // テクスチャロード
        _textureController.LoadWaitAndSet(fileName, null);
    }

    // 武器を表示する
    void SetWeapon(weaponParameter param)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        string strName = TextureManager.GetWeaponIconFileName(param.id);
        TextureManager.LoadWeaponIconTexture(strName);
        _textureController.LoadWaitAndSet(strName, null);
    }

    // 強化素材を表示する
    void SetWeaponMaterial(weaponMaterial param)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        string strName = TextureManager.GetMaterialIconFileName(param.id);
        TextureManager.LoadMaterialIconTexture(strName);
        _textureController.LoadWaitAndSet(strName, null);
    }

    void SetItem(int id)
    {
        _objTextureIcon.SetActive(false);
        _objSpriteIcon.SetActive(true);
        _spriteIcon01.enabled = false;
        _spriteIcon02.enabled = true;

        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.item;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);
        _spriteIcon02.spriteName = param._categoryIconLarge;
    }

    void SetCard(int id)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.card;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);

        // Cards use the asset bundle path and name resolved by ItemDetailParam, and the bundle
        // name is also the key given to the controller.
        TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
        _textureController.LoadWaitAndSet(param._assetbundleName, null);
    }

    void SetCardRF(int id)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.card_rf;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);
        TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
        _textureController.LoadWaitAndSet(param._assetbundleName, null);
    }

    void SetCardLB(int id)
    {
        _objTextureIcon.SetActive(true);
        _objSpriteIcon.SetActive(false);

        ItemDetail detail = new ItemDetail();
        detail.id = id;
        detail.type = TreasureKind.card_lb;

        ItemDetailParam param = new ItemDetailParam();
        param.Refresh(detail);
        TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
        _textureController.LoadWaitAndSet(param._assetbundleName, null);
    }


    void Awake()
    {
        // 閉じるのコールバック登録
        GameObject goNullCol = WidgetUtil.FindChildGameObject(cachedGameObject, "null_col");
        RegisterEventTrigger.SetClick(goNullCol, new EventDelegate(this.OnClickClose));

        // Xを押しても閉じるように
        GameObject goCloseX = WidgetUtil.FindChildGameObject(cachedGameObject, "SpriteClose");
        RegisterEventTrigger.SetClick(goCloseX, new EventDelegate(this.OnClickClose));

        _labelMessage = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_/LabelMessage");
        _labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_/LabelName");
        _spriteIcon01 = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_/null_icon/Obj_Sprite/SpriteIcon01");
        _spriteIcon02 = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_/null_icon/Obj_Sprite/SpriteIcon02");
        _objTextureIcon = WidgetUtil.FindChildGameObject(cachedGameObject, "Obj_Texture");
        _objSpriteIcon = WidgetUtil.FindChildGameObject(cachedGameObject, "Obj_Sprite");

        // The texture object is switched on around the lookup of the TextureController beneath it,
        // then off until a texture icon is shown.
        _objTextureIcon.SetActive(true);
        _textureController = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_/null_icon/Obj_Texture/TextureIcon");
        _objTextureIcon.SetActive(false);
    }

    void OnClickClose()
    {
        // SE
        Sound.SE.PlaySE("SE_CANCEL");
        if (_initdesc._onCloseCallback != null)
        {
            _initdesc._onCloseCallback();
        }
    }

    /// <summary>
    /// Holds a null callback until Init is called.
    /// </summary>
    InitDesc _initdesc;

    UILabel _labelMessage;
    UILabel _labelName;
    UISprite _spriteIcon01;
    UISprite _spriteIcon02;
    GameObject _objTextureIcon;
    GameObject _objSpriteIcon;
    TextureController _textureController;
};
