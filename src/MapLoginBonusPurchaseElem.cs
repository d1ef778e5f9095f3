/*
 * Displays one day cell of the purchase login bonus calendar from a MonthlyItemDetail: the icon,
 * the quantity, a one-based day number and the claimed-state animation. Refresh stores the Mode
 * and plays the animation at once, except for Get. A Get cell waits for an outside call to the
 * public PlayAnim, which reads the stored mode. Create instantiates the prefab, and Reset fills
 * the serialized references from children found by path.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// ログインボーナス
/// </summary>
//======================================================================
public class MapLoginBonusPurchaseElem : BaseObject
{
    public enum Mode { None, Get, AlreadyGet }

    private const string kResPath        = "2D_WC/Prefab/Map/LoginBonus/MapLoginBonusPurchaseElem";

    private const string KAnimIn = "map_loginget_in";
    private const string kAnimLoop      = "map_loginget_loop";
    private const string kAnimLoopPast  = "map_loginget_loop_01";

    [SerializeField]
    private UISprite[] _spriteGetArr;
    [SerializeField]
    private UISprite   _spriteIcon;
    [SerializeField]
    private TextureController _texIcon;
    [SerializeField]
    private UISprite _spriteTreasurebox;
    [SerializeField]
    private UILabel _labelCount;
    [SerializeField]
    private UILabel _labelDay;
    [SerializeField]
    private Animation _anim;

    /// <summary>
    /// Refresh keeps the mode here so that a later PlayAnim call, which takes no arguments, knows
    /// which animation to run.
    /// </summary>
    private Mode _mode;
    //----------------------------------------
    public MapLoginBonusPurchaseElem()
    { }

    public static MapLoginBonusPurchaseElem Create()
    {
        UnityEngine.Object res;
        res = WidgetUtil.ResLoad(kResPath);
        var obj = (GameObject)UnityEngine.Object.Instantiate(res);
        return obj.GetComponent<MapLoginBonusPurchaseElem>();
    }
    //=========================================================
    //=========================================================
    public void Refresh(int idx, MonthlyItemDetail item, Mode e)
    {
        _mode = e;
        VisibleGetSprites(false);
        // Get cells stay without claimed sprites until PlayAnim is called from outside, which lets
        // a caller reveal them one at a time.
        if (e != Mode.Get)
        {
            PlayAnim();
        }

        SetIcon(item);
        SetCount(item.val);
        SetDay(idx + 1);
    }

    private void SetIcon(MonthlyItemDetail item)
    {
        if (_spriteIcon == null) { return; }
        if (_texIcon == null) { return; }
        // A missing reference leaves the icon untouched.
        if (_spriteTreasurebox == null) { return; }

        // This version has no treasure box branch, so the treasure sprite is only switched off
        // here.
        _texIcon.EnableUITexture(false);
        _spriteIcon.enabled = false;
        _spriteTreasurebox.enabled = false;

        // The asset-bundle check, the path and the name all come from item.type; the name also
        // uses item.id.
        if (ItemDetailParam.IsExistAssetbundleTexture(item.type) == true)
        {
            _texIcon.EnableUITexture(true);
            string sz  = ItemDetailParam.GetAssetbundleName(item.type, item.id);
            string sz0 = ItemDetailParam.GetAssetbundlePath(item.type);
            TextureManager.LoadTexture(sz0, sz);
            _texIcon.LoadWaitAndSet(sz, null);   // 共通画像にする為、フォルダ指定はしない。無いからカラに
            return;
        }

        _spriteIcon.enabled = true;
        // The fallback sprite is the large icon looked up from the type and from the id cast to
        // ItemCode.
        _spriteIcon.spriteName = ItemDetailParam.GetCategoryIconName(item.type, (ItemCode)item.id, ItemDetailParam.IconType.Large);
    }

    private void SetCount(int val)
    {
        if (_labelCount != null)
        {
            // For example, 5 shows ×5, and 1 or less hides the label.
            if (val >= 2)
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

    private void SetDay(int val)
    {
        if (_labelDay != null)
        {
            _labelDay.text = val.ToString();
        }
    }

    /// <summary>
    /// Refresh calls this for non-Get modes, and outside code calls it for Get. It does nothing
    /// when _mode is None or _anim is missing, so the claimed sprites stay hidden.
    /// </summary>
    public void PlayAnim()
    {
        // 再生
        if (_anim != null)
        {
            if (_mode == Mode.Get)
            {
                VisibleGetSprites(true);
                _anim.Play(KAnimIn);
                _anim.PlayQueued(kAnimLoop, QueueMode.CompleteOthers, PlayMode.StopAll);// idle
            }
            else if (_mode == Mode.AlreadyGet)
            {
                VisibleGetSprites(true);
                _anim.Play(kAnimLoopPast);
            }
        }
    }

    private void VisibleGetSprites(bool b)
    {
        System.Array.ForEach(_spriteGetArr, (p) => p.enabled = b);
    }

    //----------------------------------------------------------------
    void Reset()
    {
        // This is the editor Reset hook; it wires the serialized fields from children found by
        // path.
        _anim = GetComponentInChildren<Animation>();
        _labelDay = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_day/LabelDay");
        _labelCount = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "LabelCount");

        // _spriteGetArr
        var tr = cachedTransform.Find("null_get");
        _spriteGetArr = tr.GetComponentsInChildren<UISprite>();

        _spriteIcon = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteItem");
        _texIcon = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "TextureItem");
        _spriteTreasurebox = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "SpriteTreasurebox");
    }
    //----------------------------------------------------------------
}
