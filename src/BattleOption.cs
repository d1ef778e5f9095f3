/*
 * Battle settings panel. Create instantiates it, and Initialize builds one BattleOptionItem row
 * per setting from BattleOptionManager's current values; each row's callback writes its value back
 * at once. Pressing a row shows a balloon with its description. OnOK saves and closes the panel,
 * and OnDefault resets the values and rebuilds the rows while keeping the scroll position.
 */
using UnityEngine;

public class BattleOption : BaseObject
{
    [SerializeField]
    private UIScrollView _dragPanel;
    [SerializeField]
    private UIScrollBar _scrollBar;
    [SerializeField]
    private UITable _uiTable;
    [SerializeField]
    private GameObject _baloon;
    [SerializeField]
    private UILabel _baloonLabel;
    [SerializeField]
    private UISprite _baloonWin;

    private int _baseFontSize;
    private int _baseWidth;

    public static GameObject Create()
    {
        
        var inst = NGUITools.AddChild(null, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/BattleOption") as GameObject);
        inst.GetComponent<BattleOption>().Initialize();

        return inst;
    }

    /// <summary>
    /// Rows must exist before the table is repositioned and the scroll reset. The balloon label's
    /// starting size is recorded so PressInfo can restore it before each new text; OnDefault calls
    /// this again and records it again.
    /// </summary>
    public void Initialize()
    {
        AddItem();
        _uiTable.Reposition();
        _dragPanel.ResetPosition();
        _baseFontSize = _baloonLabel.fontSize;
        _baseWidth = _baloonLabel.width;
    }

    private void AddItem()
    {
        var parent = _uiTable.gameObject;
        // Each toggle changes the manager's value right away; nothing is written to storage until
        // OnOK calls Save.
        BattleOptionItem.Create(parent, this, OnChangeSummonCutIn, "アビリティ説明"     , Singleton<BattleOptionManager>.Instance.SummonCutIn, "レブナントをリヴァイブした際に、そのレブナントのアビリティを表示します。");
        BattleOptionItem.Create(parent, this, OnChangeDispDamage,  "ダメージの表示"      , Singleton<BattleOptionManager>.Instance.DispDamage, "敵から攻撃された時に受けたダメージと、自分が敵に与えたダメージを表示します。");
        BattleOptionItem.Create(parent, this, OnChangeTouchStop,   "タッチストップ"      , Singleton<BattleOptionManager>.Instance.TouchStop , "画面をタッチした時に、バトルが一時的に止まります。指を離すと、再度動き始めます。");
        BattleOptionItem.Create(parent, this, OnChangeCharaTouch,  "フィールドタッチ"    , Singleton<BattleOptionManager>.Instance.CharaTouch, "フィールド上に表示されているキャラクターに触れて、操作するキャラクターを選べるようにします。OFFにした場合は、画面下部の顔をタップして操作するキャラクターを選択します。");
        BattleOptionItem.Create(parent, this, OnChangeAttackerSearch,    "アタッカーの動作", Singleton<BattleOptionManager>.Instance.AttackerSearch, "設定が「AUTOではない」時に、アタッカーのキャラクターが敵に向かって移動します。");
        BattleOptionItem.Create(parent, this, OnChangeRiderSearch , "ライダーの動作"    , Singleton<BattleOptionManager>.Instance.RiderSearch, "設定が「AUTOではない」時に、ライダーのキャラクターが敵に向かって移動します。");
        BattleOptionItem.Create(parent, this, OnChangeShooterSearch, "シューターの動作", Singleton<BattleOptionManager>.Instance.ShooterSearch, "設定が「AUTOではない」時に、シューターのキャラクターが敵に合わせて上下に移動します。");
    }

    public void OnChangeShooterSearch(bool on)
    {
        Singleton<BattleOptionManager>.Instance.ShooterSearch = on;
    }

    public void OnChangeRiderSearch(bool on)
    {
        Singleton<BattleOptionManager>.Instance.RiderSearch = on;
    }

    // アタッカーを近い敵に追尾するかどうか
    public void OnChangeAttackerSearch(bool on)
    {
        Singleton<BattleOptionManager>.Instance.AttackerSearch = on;
    }
    
    // キャラのタップ操作
    public void OnChangeCharaTouch(bool on)
    {
        Singleton<BattleOptionManager>.Instance.CharaTouch = on;

        var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
        foreach (var chara in charas)
        {
            if (chara.IsSelectable())
            {
                // 選択データを取得
                var col = chara._bodyTransform.GetComponent<Collider>();
                if (col != null)
                {
                    col.enabled = on;
                }
            }
        }
    }

    // タッチストップ
    public void OnChangeTouchStop(bool on)
    {
        Singleton<BattleOptionManager>.Instance.TouchStop = on;
    }

    // ダメージ表示
    public void OnChangeDispDamage(bool on)
    {
        Singleton<BattleOptionManager>.Instance.DispDamage = on;
    }

    // リヴァイブ時にアビリティカットインを行うかどうか
    public void OnChangeSummonCutIn(bool on)
    {
        Singleton<BattleOptionManager>.Instance.SummonCutIn = on;
    }

    /// <summary>
    /// The balloon's y is the row's position inside the scrolled table plus half the window height,
    /// clamped so the window stays within a 640-unit-high area. With height 200 the range is -220
    /// to 220, so a row at 300 gives 400, which is clamped to 220.
    /// </summary>
    public void PressInfo(string text, Vector3 pos)
    {
        _baloon.SetActive(true);
        _baloonLabel.fontSize = _baseFontSize;
        _baloonLabel.width = _baseWidth;
        WcUtil.ProcessText(_baloonLabel, text);

        const int kHeight = 640;
        var winHeight = _baloonWin.height;
        var localPosition = _dragPanel.transform.localPosition + _uiTable.transform.localPosition + pos;
        localPosition.y = Mathf.Clamp((localPosition.y + winHeight / 2), (-kHeight + winHeight) / 2, (kHeight - winHeight) / 2);

        _baloon.transform.SetLocalPositionY(localPosition.y);

    }

    public void ReleaseInfo()
    {
        _baloon.SetActive(false);
    }
    
    public void OnOK()
    {
        Sound.SE.PlaySE("SE_FIX");
        Singleton<BattleOptionManager>.Instance.Save();
        Destroy(gameObject);
    }

    /// <summary>
    /// Rows are destroyed and rebuilt from the reset values. The scroll bar value is saved first
    /// because Initialize calls ResetPosition, and it is restored afterwards.
    /// </summary>
    public void OnDefault()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        // デフォルト値を設定
        Singleton<BattleOptionManager>.Instance.SetDefault();

        var barValue = _scrollBar.value;
        var children = _uiTable.gameObject.GetChildren();
        foreach (var child in children)
        {
            NGUITools.Destroy(child);
        }
        Initialize();

        _scrollBar.value = barValue;
    }
}
