/*
 * Panel wrapping MapPlayerInfoDetailScrollView. Create instantiates the prefab under a parent and
 * returns its component. Bringin resets the flags, refreshes the scroll view and starts a
 * coroutine that waits for the close button or the Android back key. Callers poll IsEnd to know
 * when the user has closed the panel.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 所持Eキューブ・お金などのスクロールビューを持つパネル
/// </summary>
public class PanelPlayerInfoDetail : BaseObject
{
    // ================================================================================
    // const 定義
    // ================================================================================
    private const string kResPath = "2D_WC/Prefab/Map/PlayerInfo/Panel_Map_PlayerInfoDetail";

    // ================================================================================
    // private 変数
    // ================================================================================

    /// <summary>
    /// 終了要求フラグ
    /// クリック等のタイミングでたてる
    /// </summary>
    private bool _onClose;

    /// <summary>
    /// ダイアログ処理の終了フラグ
    /// </summary>
    private bool _onEnd;

    private MapPlayerInfoDetailScrollView _scrollViewPlayerInfo;

    // ================================================================================
    // Function
    // ================================================================================
    public static PanelPlayerInfoDetail Create(GameObject goParent)
    {
        // Loads the prefab from Resources and returns the component on its root object.
        GameObject go = NGUITools.AddChild(goParent, Resources.Load(kResPath) as GameObject);
        return go.GetComponent<PanelPlayerInfoDetail>();
    }

    /// <summary>
    /// 各種表示データを入れて、表示の開始
    /// 毎回呼ばれる
    /// </summary>
    public void Bringin()
    {
        // Both flags are reset on every Bringin, so the same panel can be shown again.
        _onClose = false;
        _onEnd = false;

        // 初期化
        _scrollViewPlayerInfo.Init();
        _scrollViewPlayerInfo.Refresh();
        StartCoroutine(CoMain());
    }

    /// <summary>
    /// ダイアログ終了チェック
    /// </summary>
    /// <returns></returns>
    public bool IsEnd()
    {
        return _onEnd;
    }

    // ================================================================================
    // MonoBehaviour
    // ================================================================================
    private void Awake()
    {
        GameObject goBtnClose = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_btn_close");
        RegisterEventTrigger.SetClick(goBtnClose, new EventDelegate(OnClickClose));
        _scrollViewPlayerInfo = GetComponentInChildren<MapPlayerInfoDetailScrollView>();
    }

    /// <summary>
    /// メインコルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoMain()
    {
        // Checked once per frame; the back key goes through the same close path as the button.
        while (!_onClose)
        {
            if (SequenceManager.IsAndroidBack(true))
            {
                OnClickClose();
            }
            yield return null;
        }

        // Set on the frame after the close request, so IsEnd turns true one frame after the click
        // at the earliest.
        _onEnd = true;
    }

    private void OnClickClose()
    {
        Sound.SE.PlaySE("SE_CANCEL");
        // Only raises the flag; the panel itself is not hidden or destroyed here.
        _onClose = true;
    }
}
