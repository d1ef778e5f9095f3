/*
 * Runs a scripted tutorial on top of the weapon screen: StartTutorial builds the dialog panel once
 * and loads the drama text for the current tutorial part and chapter. Update then waits for the
 * textures to be ready, starts the event, and while a named hold is set, polls _seqWeapon until
 * that screen state is reached before resuming. "UserInput" holds are released only by OnTapGUI.
 * The private command methods take keyword strings and parse them into enums to place the pointer,
 * restrict touch to one control, or hide the panel. CheckStepEnd ends the sequence and either
 * advances TutorialManager or hides the panel.
 */
using System;
using UnityEngine;

public class SeqWeaponTutorial : MonoBehaviour
{
    public void StartTutorial()
    {
        // The panel is created once and reused by later StartTutorial calls.
        if (m_panelTutorial == null)
            m_panelTutorial = PanelTutorialDialog.Create(_nullTutorial);

        LoadEventData();

        m_isEnabled = true;
    }

    public void LoadEventData()
    {
        // チュートリアルの演出データは、TutorialPartNameを基本に設定。
        // TutorialPartNameとイベント演出データのファイル名は違うのでTutorialManager.GetCurrentPartName()で固有IDが引けるようにしておく
        string file_name = "Data/Drama/main0-" + TutorialManager.GetCurrentPartName() + "v01";

        // The path is built from the current part name; Resources.Load returns the asset as a
        // TextAsset for its text.
        TextAsset txtAsset = Resources.Load(file_name) as TextAsset;
        int chapter = TutorialManager.GetCurrentChapterNo();
        // The chapter number is passed to the drama loader as a string.
        m_panelTutorial.LoadDramaData(txtAsset.text, chapter.ToString());

        // タップ判定の為、毎回ブロック状態で開始
        m_panelTutorial.EnableTouchBlock(true);

        // Returning to WaitLoad makes Update wait for textures again, so a reload restarts the
        // sequence from loading.
        m_state = TutorialSeqState.WaitLoad;
    }

    public bool IsEnabled
    {
        get { return m_isEnabled; }
    }

    /// <summary>
    /// State starts at None, which the &gt;= DramaEnd check in Update treats as idle until
    /// LoadEventData sets WaitLoad.
    /// </summary>
    void Awake()
    {
        m_panelTutorial = null;
        m_isEnabled     = false;
        m_isHolding     = false;
        m_holdCommand   = String.Empty;
        m_state         = TutorialSeqState.None;        
    }

    void Update()
    {
        // NONEか終了までは来ない
        if (m_state >= TutorialSeqState.DramaEnd)
            return;

        // DramaEnd and None sort after WaitLoad and Tutorial in the enum, so both stop this method
        // at the check above.
        switch (m_state)
        {
            // 演出読み込み待ち
            case TutorialSeqState.WaitLoad:

                // The event starts only once textures are ready; the panel receives this
                // gameObject.
                if (m_panelTutorial.IsTextureReady())
                {
                    m_panelTutorial.StartEvent(gameObject, null);
                    m_state = TutorialSeqState.Tutorial;
                }

                break;

            // 演出シーケンス中
            case TutorialSeqState.Tutorial:

                // 演出はイベントに反応して自動的に進行するため、保留中はチュートリアル側のイベントを監視して演出に進捗を伝えるだけ
                if (!m_isHolding)
                {
                    // 保留に無い
                    break;
                }

                // A "UserInput" hold waits for a tap, which OnTapGUI handles.
                if (m_isHolding && m_holdCommand == "UserInput")
                {
                    // ユーザー操作で確定するので、スルー
                    break;
                }

                // 条件をそのつど書く紐付けに。
                // 異なるチュートリアルで同テキストのコマンドが発生しうるので、分ける。
                if (m_holdCommand == "LoadWeaponList")
                {
                    // Each named hold resumes once its matching _seqWeapon condition is true; a
                    // hold name not listed here stays held.
                    if (_seqWeapon.IsEndWeaponListFadeIn())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "LoadRecipeList")
                {
                    if (_seqWeapon.IsEndRecipeListFadeIn())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "LoadMakeEffect")
                {
                    if (_seqWeapon.IsEndMakeEffectFadeIn())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "LoadEquipList")
                {
                    if (_seqWeapon.IsEndEquipListFadeIn())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "LoadWeaponInfo")
                {
                    if (_seqWeapon.IsEndWeaponInfoFadeIn())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "OpenConfirmWindow")
                {
                    if (_seqWeapon.IsOpenCreateConfirmWindow())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "OpenEquipWindow")
                {
                    if (_seqWeapon.IsOpenEquipWindow())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "OpenEquipConfirmWindow")
                {
                    if (_seqWeapon.IsOpenEquipConfirmWindow())
                        HoldResetAndResume();
                }
                else if (m_holdCommand == "OpenEquipResultWindow")
                {
                    if (_seqWeapon.IsOpenEquipResultWindow())
                        HoldResetAndResume();
                }
                break;
              
            default:
                break;
        }

        // The end check runs every frame in the Tutorial state, but not while loading.
        if(m_state != TutorialSeqState.WaitLoad)
            CheckStepEnd();
    }

    /// <summary>
    /// The hold is cleared before resuming so the next Update does not match the old command again.
    /// </summary>
    private void HoldResetAndResume()
    {
        m_holdCommand = String.Empty;
        m_isHolding = false;
        m_panelTutorial.ResumeTutorialEvent();
    }

    /// <summary>
    /// When the panel reports that it has ended, a pending "UserInput" hold delays the finish until
    /// a tap; otherwise the state moves to DramaEnd, which stops Update.
    /// </summary>
    void CheckStepEnd()
    {
        if (m_panelTutorial.IsEnd())
        {            
            // ノークリック進行の場合は、ホールド中判定を挟んで演出を止める
            if (m_isHolding && m_holdCommand == "UserInput")
            {
                // 待機中はスルー
                return;
            }
            else
            {
                m_state = TutorialSeqState.DramaEnd;

                if (TutorialManager.IsTutorial())
                {
                    // Inside a tutorial, control passes to the next tutorial sequence.
                    TutorialManager.NextTutorialSequence(true);
                }
                else
                {
                    // チュートリアルがそもそもないが、通っている場合は閉じておく。
                    m_isEnabled = false;
                    // Outside a tutorial, the sequence is disabled and the panel is hidden.
                    m_panelTutorial.gameObject.SetActive(false);
                }
            }    
        }                
    }

    #region TutorialCommand
    /// <summary>
    /// Keyword text must match these names exactly, because Enum.Parse here is case-sensitive.
    /// </summary>
    private enum TutorialCommand
    {
        Error = -1,
        HidePanel,
        Max
    }

    private void SequenceCommand(object param)
    {
        // キーワードを変換
        String keyword = (String)param;
        TutorialCommand command;
        try
        {
            // An unknown keyword throws ArgumentException and becomes Error, which no case
            // handles, so it is ignored; a null keyword is caught the same way.
            command = (TutorialCommand)Enum.Parse(typeof(TutorialCommand), keyword);
        }
        catch (ArgumentException)
        {
            command = TutorialCommand.Error;
        }

        // 処理実行
        switch (command)
        {
            case TutorialCommand.HidePanel:
                // Hides only the dialog panel; the pointer and finger stay as they are.
                m_panelTutorial.HidePanel();
                break;
        }
    }
    #endregion TutorialCommand

    /// <summary>
    /// Only acts while the panel exists and is active; every tap re-blocks touch and clears the
    /// panel, finger and pointer.
    /// </summary>
    public void OnTapGUI()
    {
        // 演出中の生成オブジェクトの有無で判定。
        if (m_panelTutorial == null ||
            !m_panelTutorial.gameObject.activeSelf)
            return;

        m_panelTutorial.EnableTouchBlock(true);
        m_panelTutorial.HidePanel();
        m_panelTutorial.HideFinger();
        m_panelTutorial.HidePointer();

        // Releasing a "UserInput" hold checks the end at once instead of waiting for the next
        // Update.
        if (m_isHolding && m_holdCommand == "UserInput")
        {
            m_isHolding = false;
            m_holdCommand = String.Empty;
            m_panelTutorial.ResumeTutorialEvent();
            CheckStepEnd();
        }
    }

    #region PointCommand
    /// <summary>
    /// Shared by SetPointerIcon and DisableInputExcept, so one keyword both points at a control and
    /// limits touch to it.
    /// </summary>
    private enum PointCommand
    {
        Error = -1,
        MenuCreate,
        MenuEquip,
        RecipeList,
        WeaponList,
        CardList,
        CreateOK,
        EquipSlot,
        EquipOK,
        ConfirmOK,
        Close,
        WeaponInfoExit,
        Exit,
        Max
    }

    private void SetPointerIcon(String keyword)
    {
        // エフェクト位置と吹き出しの傾きを指定してから生成する。
        Vector2 pos = Vector2.zero;
        // Converts world positions into UI units; for example, a root y scale of 0.0025 gives a
        // factor of 400, so world x 0.5 becomes 200.
        float windowRateScale = 1f / _uiRoot.localScale.y;
        // If the keyword is unknown or the target is missing, pos stays zero and the direction
        // stays BottomRight.
        PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;

        // キーワードを変換
        PointCommand command;
        try
        {
            command = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (ArgumentException)
        {
            command = PointCommand.Error;
        }

        // ポインター位置を決める        
        switch (command)
        {
            case PointCommand.MenuCreate:
                pos = GetPointerPosMenuItem(TUTORIAL_MENU_CREATE_IDX, windowRateScale);
                break;
            case PointCommand.MenuEquip:
                pos = GetPointerPosMenuItem(TUTORIAL_MENU_EQUIP_IDX, windowRateScale);
                break;
            case PointCommand.WeaponList:
                {
                    WeaponListItem item = _seqWeapon.GetWeaponListItem(TUTORIAL_EQUIP_WEAPON_ID);
                    if (item != null)
                    {
                        Vector3 itemPos = item.gameObject.transform.position;
                        itemPos *= windowRateScale;
                        // The pointer sits 60 right and 30 above the item and points from the top
                        // left.
                        pos.x = itemPos.x + 60;
                        pos.y = itemPos.y + 30;
                        dir = PanelTutorialDialog.PointDir.TopLeft;
                    }
                }
                break;
            case PointCommand.RecipeList:
                {
                    RecipeListItem item = _seqWeapon.GetRecipeListItem(TUTORIAL_CREATE_RECIPE_ID);
                    if (item != null)
                    {
                        Vector3 itemPos = item.gameObject.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x + 60;
                        pos.y = itemPos.y + 30;
                        dir = PanelTutorialDialog.PointDir.TopLeft;
                    }
                }
                break;
            case PointCommand.CardList:
                {
                    CardListItem item = _seqWeapon.GetCardListItem(TUTORIAL_EQUIP_CARD_ID);
                    if (item != null)
                    {
                        Vector3 itemPos = item._objRevenantList.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x + 60;
                        pos.y = itemPos.y + 30;
                        // The card list is measured from _objRevenantList rather than from the
                        // item root.
                        dir = PanelTutorialDialog.PointDir.Left;
                    }

                }
                break;
            case PointCommand.CreateOK:
                {
                    GameObject obj = _seqWeapon.GetCreateWeaponOKBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        // Offset to the left of the button; the default BottomRight direction is
                        // kept.
                        pos.x = itemPos.x - 60;
                        pos.y = itemPos.y + 30;
                    }
                }
                break;
            case PointCommand.WeaponInfoExit:
                {
                    GameObject obj = _seqWeapon.GetWeaponInfoExitBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        // Offset 50 left and 30 below the button, pointing from the top right.
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        dir = PanelTutorialDialog.PointDir.TopRight;
                    }
                }
                break;
            case PointCommand.EquipSlot:
                {
                    WeaponIcon icon = _seqWeapon.GetEquipSlot(TUTORIAL_EQUIP_SLOT_IDX);
                    if (icon != null)
                    {
                        Vector3 itemPos = icon.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        dir = PanelTutorialDialog.PointDir.TopRight;
                    }
                }
                break;
            case PointCommand.EquipOK:
                {
                    GameObject obj = _seqWeapon.GetEquipBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        // The equip, confirm and close buttons share the same offset and the
                        // BottomRight direction.
                        dir = PanelTutorialDialog.PointDir.BottomRight;
                    }
                }
                break;
            case PointCommand.ConfirmOK:
                {
                    GameObject obj = _seqWeapon.GetEquipConfirmBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        dir = PanelTutorialDialog.PointDir.BottomRight;
                    }
                }
                break;
            case PointCommand.Close:
                {
                    GameObject obj = _seqWeapon.GetEquipCloseBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        dir = PanelTutorialDialog.PointDir.BottomRight;
                    }
                }
                break;
            case PointCommand.Exit:
                {
                    GameObject obj = _seqWeapon.GetExitBtn();
                    if (obj != null)
                    {
                        Vector3 itemPos = obj.transform.position;
                        itemPos *= windowRateScale;
                        pos.x = itemPos.x - 50;
                        pos.y = itemPos.y - 30;
                        dir = PanelTutorialDialog.PointDir.TopRight;
                    }
                }
                break;
            default:
                // カーソル非表示
                break;
        }

        // The pointer is always set, even at zero for Error or an unmatched keyword.
        m_panelTutorial.SetPointer(pos, false, dir, true);
    }

    /// <summary>
    /// Finds the target control for the keyword and passes the first BoxCollider under it to
    /// EnableTouchBlocks; an unknown keyword matches no case and leaves touch unchanged.
    /// </summary>
    private void DisableInputExcept(String keyword)
    {
        // キーワードを変換
        PointCommand command;
        try
        {
            command = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (ArgumentException)
        {
            command = PointCommand.Error;
        }

        switch (command)
        {
            case PointCommand.MenuCreate:
                SetTouchBlockMenuBtn(TUTORIAL_MENU_CREATE_IDX);
                break;
            case PointCommand.MenuEquip:
                SetTouchBlockMenuBtn(TUTORIAL_MENU_EQUIP_IDX);
                break;
            case PointCommand.RecipeList:
                {
                    RecipeListItem item = _seqWeapon.GetRecipeListItem(TUTORIAL_CREATE_RECIPE_ID);
                    // Passing true includes colliders on inactive children; boxs[0] is the first
                    // collider found in hierarchy order.
                    BoxCollider[] boxs = item.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.WeaponList:
                {
                    WeaponListItem item = _seqWeapon.GetWeaponListItem(TUTORIAL_EQUIP_WEAPON_ID);
                    BoxCollider[] boxs = item.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.CardList:
                {
                    CardListItem item = _seqWeapon.GetCardListItem(TUTORIAL_EQUIP_CARD_ID);
                    // The collider is looked up under _objRevenantList, the same object the
                    // pointer uses.
                    BoxCollider[] boxs = item._objRevenantList.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.CreateOK:
                {
                    GameObject obj = _seqWeapon.GetCreateWeaponOKBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.WeaponInfoExit:
                {
                    GameObject obj = _seqWeapon.GetWeaponInfoExitBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.EquipSlot:
                {
                    WeaponIcon icon = _seqWeapon.GetEquipSlot(TUTORIAL_EQUIP_SLOT_IDX);
                    BoxCollider[] boxs = icon.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.EquipOK:
                {
                    GameObject obj = _seqWeapon.GetEquipBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.ConfirmOK:
                {
                    GameObject obj = _seqWeapon.GetEquipConfirmBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.Close:
                {
                    GameObject obj = _seqWeapon.GetEquipCloseBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
            case PointCommand.Exit:
                {
                    GameObject obj = _seqWeapon.GetExitBtn();
                    BoxCollider[] boxs = obj.transform.GetComponentsInChildren<BoxCollider>(true);
                    if (boxs != null)
                    {
                        m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Menu-button form of the touch restriction, looked up by 0-based menu index.
    /// </summary>
    private void SetTouchBlockMenuBtn(int id)
    {
        PartyMenuItem item = _seqWeapon.GetMenuItem(id);
        BoxCollider[] boxs = item.gameObject.transform.GetComponentsInChildren<BoxCollider>(true);
        if (boxs != null)
        {
            m_panelTutorial.EnableTouchBlocks(true, boxs[0], true);
        }
    }

    // メニューアイテムのポインター位置を設定する。
    private Vector2 GetPointerPosMenuItem(int idx, float scale)
    {
        // Returns zero if the menu item is missing; otherwise the pointer sits 40 left and 20
        // above the item.
        PartyMenuItem item = _seqWeapon.GetMenuItem(idx);
        Vector2 pos = Vector2.zero;
        if (item != null)
        {
            Vector3 itemPos = item.gameObject.transform.position;
            itemPos *= scale;
            pos.x = itemPos.x - 40;
            pos.y = itemPos.y + 20;
        }
        return pos;
    }
    #endregion PointCommand

    #region Holding
    /// <summary>
    /// Pauses drama progress under a named condition that Update or OnTapGUI later clears.
    /// </summary>
    private void HoldTutorialDrama(String cmd)
    {
        m_isHolding = true;
        m_holdCommand = cmd;
    }
    #endregion Holding

    

    /// <summary>
    /// The order of the values matters: Update treats every value from DramaEnd onward as finished
    /// or idle.
    /// </summary>
    public enum TutorialSeqState
    {
        WaitLoad = 0,
        Tutorial,
        DramaEnd,
        None,
        Max
    };

    // メニューID
    private const int TUTORIAL_MENU_CREATE_IDX = 0;    // 武器生成 0始まりインデックス
    /// <summary>
    /// Menu indices are 0-based positions passed to _seqWeapon.GetMenuItem.
    /// </summary>
    private const int TUTORIAL_MENU_EQUIP_IDX = 1;    // 装備変更 0始まりインデックス

    // チュートリアル用のレシピデータ
    private const int TUTORIAL_CREATE_RECIPE_ID = 311009; // [武器]オートクレール
    
    // チュートリアル用の武器ID
    private const int TUTORIAL_EQUIP_WEAPON_ID = 11009; // [武器]オートクレール
    // チュートリアル用のレヴナントID
    private const int TUTORIAL_EQUIP_CARD_ID = 2031; // [レヴナント]ポーセリン・ライカ
    // チュートリアル用の武器装備スロットID 0-2
    private const int TUTORIAL_EQUIP_SLOT_IDX = 0;

    /// <summary>
    /// Its y scale sets the conversion from world positions to pointer coordinates.
    /// </summary>
    public Transform _uiRoot;
    public SeqWeapon _seqWeapon;
    public GameObject _nullTutorial;

    private PanelTutorialDialog m_panelTutorial;
    /// <summary>
    /// Together with m_holdCommand, this pauses the drama until the named condition is met.
    /// </summary>
    private bool m_isHolding;
    private bool m_isEnabled;  
    /// <summary>
    /// Either "UserInput" or a screen-state name that Update checks; empty when no hold is set.
    /// </summary>
    private String m_holdCommand = String.Empty;
    private TutorialSeqState m_state;
 
}
