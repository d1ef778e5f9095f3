/*
 * Plays the title logo's opening animation, then loops. An animation event at the end enables
 * extra objects, and SeqTitle calls Skip to jump past the opening.
 */
using UnityEngine;

public class TitleLogo : MonoBehaviour
{
    //===================================================================
    //
    //      定数宣言
    //
    //===================================================================
    private const string BEGIN_ANIM = "ue_logo_set_begin";
    private const string LOOP_ANIM = "ue_logo_set_loop";

    //===================================================================/
    //
    //      パブリックな変数の宣言
    //
    //===================================================================/
    public GameObject[] _enableObjects;

    //===================================================================/
    //
    //      プライベートな変数の宣言
    //
    //===================================================================/

	Animation _anime;

	
    // ========================================================================
    //
    //      初期化および解放関数
    //
    // ========================================================================

    /// <summary>
    /// スクリプト起動時に一回だけ呼ばれる
    /// </summary>
    void Awake()
    {
		_anime = GetComponent<Animation>();
        if (_anime != null)
        {
            // PlayQueued waits for the playing clip to finish, so the loop follows the opening.
            _anime.PlayQueued(LOOP_ANIM);
        }
    }


    // ========================================================================
    //
    //      パブリックメンバ関数
    //
    // ========================================================================
    public bool Skip()
    {
        bool ret = false;

        if (_anime != null)
        {
            if (_anime.IsPlaying(BEGIN_ANIM))
            {
                // Setting time to the clip length finishes the opening at once; returning true
                // lets the caller treat the tap as used.
                _anime[BEGIN_ANIM].time = _anime.GetClip(BEGIN_ANIM).length;
                ret = true;
            }
        }

        return ret;
    }

    #region Animation Event
    /// <summary>
    /// 開始演出終了通知
    /// </summary>
    public void OnFinishedBeginAnimation()
    {
        // 開始演出終了後はObjectを有効にする
        for (int i = 0; i < _enableObjects.Length; ++i)
        {
            // Every entry must be non-null; a null slot throws here.
            _enableObjects[i].SetActive(true);
        }
    }
    #endregion
}
