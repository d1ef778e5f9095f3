/*
 * Shows a panel that slides in when Initialize is called and tells the sequence object the
 * player's choice by sending "CloseAgreementMessage" with true for accept or false for decline.
 * The Android back key declines, but only while no tween is playing and the sequence block flag is
 * clear. _isDecided stops a second action from being handled. Accept and decline leave it set,
 * while opening the terms web dialog sets it only until the dialog closes. When the closing tween
 * finishes, TweenEventReceiver destroys the panel.
 */
using UnityEngine;

public class PanelAgreement : MonoBehaviour
{
    public UITweener _tweenPanel;
    public UIButton _btnCancel;
    public UIButton _btnGameStart;
    public UIButton _btnNotice;

    private GameObject _seqObj;
    /// <summary>
    /// Set by Accept, Decline or ShowAgreement, and every later action returns early while it is
    /// set; CoWebView clears it again.
    /// </summary>
    private bool _isDecided;
    /// <summary>
    /// True from each tween Play until TweenEventReceiver runs; the back key is ignored while it is
    /// true.
    /// </summary>
    private bool _isPlayingTween;

    void Start()
    {
        _isDecided = false;
        _isPlayingTween = false;
    }

    /// <summary>
    /// Call this first, since Accept and Decline send their result to _seqObj.
    /// </summary>
    public void Initialize(GameObject seqObj)
    {
        _seqObj = seqObj;
        _tweenPanel.Play(true);
        _isPlayingTween = true;
    }

    void Update()
    {
        if (SequenceManager.IsAndroidBack())
        {
            if (!SequenceManager.GetBlockFlag() && !_isPlayingTween)
            {
                Decline();
            }
        }
    }

    void EnableInputs(bool enable)
    {
        _btnCancel.isEnabled = enable;
        _btnGameStart.isEnabled = enable;
        _btnNotice.isEnabled = enable;
    }

    void Decline()
    {
        if (_isDecided)
        {
            return;
        }

        Sound.SE.PlaySE("SE_CANCEL");

        _tweenPanel.Play(false);
        _isPlayingTween = true;

        _seqObj.SendMessage("CloseAgreementMessage", false);
        // Buttons stay disabled from here on, because the panel is destroyed once the reverse
        // tween ends.
        EnableInputs(false);

        _isDecided = true;
    }

    void Accept()
    {
        if (_isDecided)
        {
            return;
        }

        Sound.SE.PlaySE("SE_FIX");

        _tweenPanel.Play(false);
        _isPlayingTween = true;

        _seqObj.SendMessage("CloseAgreementMessage", true);
        EnableInputs(false);

        _isDecided = true;
    }

    void ShowAgreement()
    {
        if (_isDecided)
        {
            return;
        }

        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        EnableInputs(false);
        _isDecided = true;

        StartCoroutine(CoWebView());
    }

    System.Collections.IEnumerator CoWebView()
    {
        PanelWebDialog webDialog = WidgetUtil.Create<PanelWebDialog>("2D_WC/Prefab/Common/Panel_Web");
        webDialog._title = "利用規約";  
        webDialog._url = DataManager.accessor.getWebURL ("web/support/article");

        bool onDoneWebView = false;
        webDialog._doneCallback = ()=> { onDoneWebView = true; };
        webDialog.CreateAndBringin();

        // Pumps the dialog through UpdateOutside every frame until its done callback sets the
        // flag, then destroys it.
        while (!onDoneWebView)
        {
            webDialog.UpdateOutside();
            yield return null;
        }
        WcUtil.SafeDestroyGameObject<PanelWebDialog>(ref webDialog);

        // Reopens all three buttons so the player can still accept or decline after reading the
        // terms.
        EnableInputs(true);
        _isDecided = false;
    }

    void TweenEventReceiver()
    {
        _isPlayingTween = false;

        // A non-forward direction means the closing tween from Accept or Decline has ended, so the
        // panel removes itself; the opening tween only clears the playing flag.
        if (_tweenPanel.direction != AnimationOrTween.Direction.Forward)
        {
            _seqObj = null;
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
