/*
 * Builds modal common dialogs from prefabs and can place rows of left-, center- and right-aligned
 * labels under the message. Show keeps at most one InfoWindow instance in _window and destroys any
 * earlier one first. Show3Btns creates a separate three-button dialog that is not tracked there.
 * AddAlign must run before Show positions the rows: it creates the row parent, measures the
 * labels, stores the widest padded left width in the shared _leftMaxSize, and returns newline
 * padding. Show appends that padding to the message so the message label grows to leave room for
 * the rows.
 */
using UnityEngine;
using System.Collections.Generic;

// 警告ウインドウ
public static class AlignWindow
{
    public class AlignMessage
    {
        public string message;
        public List<AlignParam> param;
    }

    public class AlignParam
    {
        public string left;
        public string center;
        public string right;

        public AlignParam()
        {
            left = string.Empty;
            center = string.Empty;
            right = string.Empty;
        }

        public AlignParam(string aLeft, string aCenter, string aRight)
        {
            left = aLeft;
            center = aCenter;
            right = aRight;
        }

        public bool IsValidate()
        {
            return left != null && center != null && right != null;
        }
    }

    /// <summary>
    /// Bundles Show's arguments; the defaults here match Show's optional-parameter defaults, and
    /// type starts as None.
    /// </summary>
    public class InitParam
    {
        public System.Action<bool> callback;
        public PanelCommonDialog.TitleType type = PanelCommonDialog.TitleType.None;
        public string title;
        public string message;
        public string okButton;
        public string cancelButton;
        public List<AlignParam> alignParam;
        public bool isDestroy = true;
        public bool isShowBg = true;
        public bool isTween = true;
        public PanelCommonDialog.WindowType winType = PanelCommonDialog.WindowType.Type04;

        // ウィンドウの表示位置をずらす
        public int offsetX;
        public int offsetY;
    }

    public class InitDesc3Btns
    {
        public System.Action<int> callback;
        public string message;
        public string btn0;
        public string btn1;
        public string btn2;
        public List<AlignParam> alignParam;
        public GameObject goParent;

        public InitDesc3Btns(){
        }
    }

    /// <summary>
    /// LeftOffset and RightOffset pad the widest left label and the widest center-plus-right pair;
    /// CenterOffset shifts both columns by the same amount.
    /// </summary>
    private const float LeftOffset = 26;	// 左オフセット
    private const float CenterOffset = 16;	// 中央オフセット
    private const float RightOffset = 26;	// 右オフセット
    /// <summary>
    /// When the padded left width passes this value, Show moves the row block right by the excess;
    /// e.g. a widest left label of 300 pads to 326 and shifts the block by 32.
    /// </summary>
    private const float OverSize = 294;		// スケールを変更する境界値

    /// <summary>
    /// Row step: row i sits at 30 * i in y, and Show also adds this offset to the message label
    /// position.
    /// </summary>
    private static Vector3 AlignOffset = new Vector3(0f, 30f, 0f);

    private const string kAlignParent = "50_AlignParent";

    /// <summary>
    /// Written by AddAlign and read by Show afterwards; AddAlign resets it to 0 on each call, so
    /// any later AddAlign call, including one from Show3Btns, overwrites it.
    /// </summary>
    private static float _leftMaxSize = 0f;

    public static GameObject _window;

    public static void Show(InitParam initParam)
    {
        Show(
            initParam.callback,
            initParam.type,
            initParam.title,
            initParam.message,
            initParam.okButton,
            initParam.cancelButton,
            initParam.alignParam,
            initParam.isDestroy,
            initParam.isShowBg,
            initParam.winType,
            initParam.offsetX,
            initParam.offsetY,
            initParam.isTween
            );
    }

    /// <summary>
    /// 警告ウインドウ
    /// </summary>
    /// <param name="callback">コールバック</param>
    /// <param name="type">ウインドウのタイプ</param>
    /// <param name="title">タイトル</param>
    /// <param name="message">本文</param>
    /// <param name="okButton">OKボタンメッセージ</param>
    /// <param name="cancelButton">キャンセルボタンメッセージ</param>
    /// <param name="alignParam">左・中央・右揃えのパラメータ</param>
    /// <param name="isDestroy">コールバック後に破棄するかどうか</param>
    /// <param name="isShowBg">背景カーテンを表示するかどうか</param>
    public static void Show(System.Action<bool> callback, PanelCommonDialog.TitleType type,
                            string title, string message,
                            string okButton, string cancelButton,
                            List<AlignParam> alignParam = null,
                            bool isDestroy = true, bool isShowBg = true, PanelCommonDialog.WindowType winType = PanelCommonDialog.WindowType.Type04,
                            int offsetX = 0, int offsetY = 0, bool isTween = true)
    {
        Hide();

        _window = Object.Instantiate(Resources.Load("2D_WC/Prefab/Common/InfoWindow")) as GameObject;
        var dialog = _window.GetComponentInChildren<PanelCommonDialog>();
        if (alignParam != null)
        {
            var nullItems = _window.transform.FindChild("Camera/Panel_Common/PostWindow01/Null_Items");
            // With useReturnCode true, AddAlign returns one newline per row, so the message gets
            // one extra line for each aligned row.
            message += AddAlign(alignParam, nullItems, true);
        }

        bool existsOkButton = !string.IsNullOrEmpty(okButton);
        bool existsCancelButton = !string.IsNullOrEmpty(cancelButton);

        dialog.SetCommonDialog((bool ret) =>
        {
            // Hiding before the callback means a callback that opens a new AlignWindow keeps that
            // new window instead of having it destroyed.
            if(isDestroy)
            {
                Hide();
            }
            if(callback != null)
            {
                callback(ret);
            }

            if(ret) {
                Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
            }
            else {
                Sound.SE.PlaySE("SE_CANCEL");
            }
        },
        type, title, message,
        existsOkButton, existsCancelButton,
        winType, offsetX, offsetY, PanelCommonDialog.TextAlignment.Center
        );

        if (existsOkButton)
        {
            dialog.SetOKButtonTxt(okButton);
        }

        if (existsCancelButton)
        {
            dialog.SetCancelButtonTxt(cancelButton, true);
        }

        dialog.EnableFadeBG(isShowBg);
        dialog.EnableTweener(isTween);

        // メッセージ部分の位置を調整
        if (alignParam != null)
        {
            var nullItems = _window.transform.FindChild("Camera/Panel_Common/PostWindow01/Null_Items");

            // 幅によって不足し初期位置をずらす
            var label = (UILabel)nullItems.FindChild("TxtMessage").GetComponent<UILabel>();
            // The label and the row parent both sit under Null_Items, so the label's local
            // position can be reused. The rows start 30 higher, move right by any width beyond
            // OverSize, and drop by the label's height, which includes the padded lines.
            var pos = (label).transform.localPosition + AlignOffset;
            // 不足判定幅を超えて入ればその分ずらし
            if (OverSize < _leftMaxSize)
            {
                pos.x += _leftMaxSize - OverSize;
            }
            pos.y -= label.localSize.y;

            var messageObj = nullItems.transform.FindChild(kAlignParent);
            messageObj.localPosition = pos;
        }
    }

    /// <summary>
    /// 警告ウインドウ
    /// </summary>
    /// <param name="initdesc"></param>
    public static void Show3Btns( InitDesc3Btns initdesc )
    {

        // This dialog is created under goParent and is not stored in _window, so Hide and IsShow
        // do not see it.
        var invalidDialog = WidgetUtil.Create<MapQuestInvalidDialog>("2D_WC/Prefab/Map/Quest/MapQuestInvalidDialog", initdesc.goParent);

        if (initdesc.alignParam != null)
        {
            var nullItems = invalidDialog.GetParentNodeForInsert();
			// useReturnCode is false here, so AddAlign adds no padding and the message stays as
			// given; the _leftMaxSize it leaves is not used for positioning in this path.
			initdesc.message += AddAlign(initdesc.alignParam, nullItems, false);
        }

        invalidDialog.Bringin( initdesc.message, initdesc.btn0, initdesc.btn1, initdesc.btn2, 
            (int idx)=>{
                // The caller receives the index of the pressed button, and the dialog is destroyed
                // right after.
                initdesc.callback( idx );
                WcUtil.SafeDestroyGameObject(ref invalidDialog);
            });
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public static void Hide()
    {
        if (_window != null)
        {
            GameObject.Destroy(_window.gameObject);
            _window = null;
        }
    }

    /// <summary>
    /// 表示中かどうか
    /// </summary>
    /// <returns></returns>
    public static bool IsShow()
    {
        return _window != null;
    }

    /// <summary>
    /// 中央・左・右揃えメッセージUI生成
    /// </summary>
    /// <param name="alignParam"></param>
    /// <returns></returns>
    private static string AddAlign(List<AlignParam> alignParam, Transform trParent, bool useReturnCode)
    {
        _leftMaxSize = 0f;
        // An empty list builds nothing and returns an empty string, leaving _leftMaxSize at 0.
        if (alignParam.Count <= 0)
        {
            return string.Empty;
        }

        // 左中右が揃った１行プレハブ（行数追加で）
        var align = Resources.Load("2D_WC/Prefab/Common/Align") as GameObject;

        // 生成したプレハブをまとめる親underこれが1つ上の親の子となる
        var alignParent = new GameObject();
        alignParent.name = kAlignParent;
        var alignParentTransform = alignParent.transform;
        // The parent is named kAlignParent so Show can find it again, and its local transform is
        // reset so rows are placed in trParent's space.
        alignParentTransform.SetParent(trParent);
        alignParentTransform.localScale = Vector3.one;
        alignParentTransform.localRotation = Quaternion.identity;
        alignParentTransform.localPosition = Vector3.zero;


        //　プレハブ生成
        var sbString = string.Empty;
        var rightDynamicOffset = 0f;
        var maxSize = 0f;
        var sizeTemp = 0f;
        var temp = new Transform[alignParam.Count]; //ClampUpdateを利用するために作成時保持しておく
        for (int i = 0; i < temp.Length; ++i)
        {
            var obj = (GameObject)Object.Instantiate(align);
            //親割り振り
            var trAlignTemp = obj.transform;
            trAlignTemp.transform.SetParent(alignParentTransform);
            trAlignTemp.transform.localScale = Vector3.one;
            trAlignTemp.transform.localRotation = Quaternion.identity;
            trAlignTemp.transform.localPosition = AlignOffset * i;

            // The row prefab is expected to hold the left label as child 0 and, under child 1, the
            // center and right labels as that child's children 0 and 1.
            var leftTr = trAlignTemp.GetChild(0);
            var centerTr = trAlignTemp.GetChild(1);

            var leftLabel = leftTr.GetComponent<UILabel>();
            var centerLabel = centerTr.GetChild(0).GetComponent<UILabel>();
            var rightLabel = centerTr.GetChild(1).GetComponent<UILabel>();

            leftLabel.text = alignParam[i].left;
            centerLabel.text = alignParam[i].center;
            rightLabel.text = alignParam[i].right;

            // 左寄せのサイズを取得
            sizeTemp = leftLabel.localSize.x;
            _leftMaxSize = (sizeTemp > _leftMaxSize) ? sizeTemp : _leftMaxSize;

            // 右寄せのサイズを取得したスプライトをもとに最大を計算
            sizeTemp = centerLabel.localSize.x + rightLabel.localSize.x;
            maxSize = (sizeTemp > maxSize) ? sizeTemp : maxSize;
           

            // 現在はパラメータの最大単位が２行固定なのだが、
            // 配列の個数が複数になることもあるので
            // 文字列連結 
            if (useReturnCode)
            {
                sbString += "\n";
            }
            temp[i] = trAlignTemp;
        }
        _leftMaxSize += LeftOffset;
        maxSize += RightOffset;

        // Positions are set in a second pass because the widest sizes are known only after every
        // row exists; e.g. a widest left of 100 and center-plus-right of 80 pad to 126 and 106,
        // putting the left label at x -110 and the center group at x 69.
        for (int i = 0; i < temp.Length; ++i)
        {
            temp[i].GetChild(0).localPosition = new Vector3(CenterOffset - _leftMaxSize, 0f, 0f);
            temp[i].GetChild(1).localPosition = new Vector3(CenterOffset + maxSize * 0.5f, 0f, 0f);
        }

        return sbString;
    }
}
