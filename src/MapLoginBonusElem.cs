/*
 * Displays one day cell of the login bonus calendar: an item icon, a quantity label, a day number
 * and an animation for the claimed state. Create instantiates the prefab, and Refresh fills it
 * from an index, an ItemDetail and a Mode. Refresh first hides the claimed sprites, and PlayAnim
 * shows them again only for Get or AlreadyGet. The icon is a treasure box sprite, an asset-bundle
 * texture or a category sprite, in that order of precedence. Reset fills the serialized references
 * from child objects found by path.
 */
using UnityEngine;
using System;

//======================================================================
/// <summary>
/// ログインボーナス
/// </summary>
//======================================================================
public class MapLoginBonusElem : BaseObject
{
    /// <summary>
    /// The Mode picks the animation in PlayAnim: None plays nothing, Get plays the intro and then
    /// the loop, and AlreadyGet plays only the past loop.
    /// </summary>
    public enum Mode { None, Get, AlreadyGet }

    private const string kResPath        = "2D_WC/Prefab/Map/LoginBonus/MapLoginBonusElem";

    private const string KAnimIn = "map_loginget_in";
    private const string kAnimLoop      = "map_loginget_loop";
    private const string kAnimLoopPast  = "map_loginget_loop_01";

    [SerializeField]
    private UISprite     [] _spriteGetArr;
    [SerializeField]
    private UISprite        _spriteIcon;
    [SerializeField]
    private TextureController _texIcon;
    [SerializeField]
    private UISprite           _spriteTreasurebox;
    [SerializeField]
    private UILabel         _labelCount;
    [SerializeField]
    private UILabel         _labelDay;
    [SerializeField]
    private Animation       _anim;

    //----------------------------------------
    public MapLoginBonusElem()
    {}

    public static MapLoginBonusElem Create()
    {
        UnityEngine.Object res;
        res = WidgetUtil.ResLoad(kResPath);
        var obj = (GameObject)UnityEngine.Object.Instantiate(res);
        return obj.GetComponent<MapLoginBonusElem>();
    }
    //=========================================================
    //=========================================================
    public void Refresh( int idx, ItemDetail item, Mode e )
    {
        // Hiding the sprites first means a None cell ends with them off, because PlayAnim turns
        // them back on only for Get or AlreadyGet.
        VisibleGetSprites( false );
        PlayAnim( e );

        SetIcon( item );
        SetCount( item.val );
        // The day label is one-based, so index 0 shows 1.
        SetDay( idx+1 );
    }

    private void SetIcon( ItemDetail item )
    {
        // If any of the three display references is missing, the icon is left as it was.
        if( _spriteIcon == null ){ return; }
        if( _texIcon == null ){ return; }
        if( _spriteTreasurebox == null ){ return; }

        // All three displays are switched off first, so each path below turns on only its own
        // display.
        _texIcon.EnableUITexture( false );
        _spriteIcon.enabled = false;
        _spriteTreasurebox.enabled = false;

        if( item.treasure != TreasureType.None )
        {
            // 宝箱再生処理
            _spriteTreasurebox.enabled = true;
            _spriteTreasurebox.spriteName = ItemDetailParam.GetTreasureboxName(item.treasure, false);
            return ;
        }

        // The texture is requested by folder path and name, and then the controller waits for it
        // by name alone.
        if( ItemDetailParam.IsExistAssetbundleTexture( item ) == true )
        {
            _texIcon.EnableUITexture( true );
            string sz = ItemDetailParam.GetAssetbundleName  ( item );
            string sz0= ItemDetailParam.GetAssetbundlePath  ( item.type );
            TextureManager.LoadTexture( sz0, sz );
            _texIcon.LoadWaitAndSet( sz, null );   // 共通画像にする為、フォルダ指定はしない。無いからカラに
            return;
        }

        // Fallback: the large category icon sprite.
        _spriteIcon.enabled = true;
        _spriteIcon.spriteName = ItemDetailParam.GetCategoryIconName(item, ItemDetailParam.IconType.Large);
    }

    private void SetCount( int val )
    {
        if( _labelCount != null )
        {
            // A quantity of 1 or less hides the label; a quantity of 3 shows ×3.
            if( val >= 2 )
            {
                _labelCount.enabled = true;
                _labelCount.text = string.Format("×{0}", val);
            }
            else
            {
                _labelCount.enabled = false;
            }
        }
    }

    private void SetDay( int val )
    {
        if( _labelDay != null )
        {
            _labelDay.text = val.ToString();
        }
    }

    private void PlayAnim( Mode e)
    {
        // 再生
        if (_anim != null)
        {
            if( e == Mode.Get )
            {
                VisibleGetSprites( true );
                // The loop is queued behind the intro, so it starts when the intro completes.
                _anim.Play(KAnimIn);
                _anim.PlayQueued(kAnimLoop, QueueMode.CompleteOthers, PlayMode.StopAll);// idle
            }
            else if( e == Mode.AlreadyGet )
            {
                VisibleGetSprites( true );
                _anim.Play(kAnimLoopPast);
            }
        }
    }
    
    /// <summary>
    /// _spriteGetArr must be assigned, because Array.ForEach throws on a null array.
    /// </summary>
    private void VisibleGetSprites( bool b )
    {
        Array.ForEach(_spriteGetArr, (p) => p.enabled = b );
    }

    //----------------------------------------------------------------
    void Reset()
    {
        // This is Unity's editor Reset hook, and the prefab's child names must match these paths
        // for the references to be found.
        _anim               = GetComponentInChildren<Animation>();
        _labelDay           = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_day/LabelDay");
        _labelCount         = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelCount");

        // _spriteGetArr
        var tr = cachedTransform.Find("null_get");
        _spriteGetArr    = tr.GetComponentsInChildren<UISprite>();

        _spriteIcon         = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteItem");
        _texIcon            = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "TextureItem");
        _spriteTreasurebox  = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteTreasurebox");
    }
    //----------------------------------------------------------------
}
