/*
 * Controls one number badge: its labels, the complete and coming-soon markers, an optional gacha
 * marker, and the attached Animation. The Animation is fetched only in PlayAnim, so Skip does
 * nothing before that and IsEndAnim must not be called before it. Label setters ignore labels that
 * are not assigned. Reset fills the two marker references from child names when the component is
 * reset in the editor.
 */
#region namespace

using UnityEngine;

#endregion

/// <summary>
/// 話数
/// </summary>
public class EfScenarioStoryElemHexa : BaseObject
{
    #region definition

    /// <summary>
    /// ロティーに掛け合わせるGACHAオブジェクト
    /// </summary>
    public const string kResPath = "2D_WC/Prefab/EffectScenarioClear/LotteryHexa";

    #endregion

    #region serialize

    /// <summary>
    /// 数値スプライト
    /// </summary>
    [SerializeField]
    private UILabel _id;
      
    /// <summary>
    /// タイトル
    /// </summary>
    [SerializeField]
    private UILabel _title;

    /// <summary>
    /// 西暦表示
    /// </summary>
    [SerializeField]
    private UILabel _dispYear;

    /// <summary>
    /// "Complete"
    /// </summary>
    [SerializeField]
    private GameObject _objComplete;

    /// <summary>
    /// "Comingsoon"
    /// </summary>
    [SerializeField]
    private GameObject _objComingsoon;

    #endregion

    #region variable

    /// <summary>
    /// 初期化済み
    /// </summary>
    private bool _inited;

    /// <summary>
    /// アニメーター
    /// </summary>
    private Animation _animCtr;

    #endregion

    #region function MonoBehaviour

    /// <summary>
    /// スキップしたときに表示を切り替える
    /// </summary>
    public void Skip()
    {
        if ( _animCtr == null )
        {
            return ;
        }

        bool flag = true;

        // 一番後ろのフレームを指すように、設定する
        foreach( AnimationState anim in _animCtr )
        {
            if ( _animCtr.IsPlaying( anim.name ) )
            {
                // Jumps the first playing clip to its full length, so it shows its last frame.
                float len = _animCtr.GetClip( anim.name ).length;
                _animCtr[anim.name].time = len;

                flag = false ;
                break;
            }
        }

        // 逆の場合は、アニメーションを無効へ
        if ( flag )
        {
            // With no clip playing, the component is disabled so that IsEndAnim reports finished.
            _animCtr.enabled = false ;
        }
    }

    /// <summary>
    /// アニメーション再生
    /// </summary>
    public void PlayAnim()
    {
        // StoryElemは光ったままにするため、ここで初めて呼ぶようにしている
        _animCtr = GetComponent<Animation>();
        // Plays the default clip; the stored reference lets Skip and IsEndAnim use the same
        // component.
        _animCtr.Play();
    }

	/// <summary>
	/// アニメーションが終了しているかどうか
	/// </summary>
    public bool IsEndAnim()
    {
        if ( !_animCtr.enabled )
        {
            return true;
        }

        return !_animCtr.isPlaying ;
    }

    /// <summary>
    /// 話数
    /// </summary>
    public void SetNum( int num )
    {
        if ( _id != null )
        {
            // For example, 3 becomes 3話.
            _id.text = string.Format( "{0}話", num );
        }
    }

	/// <summary>
    /// タイトル
    /// </summary>
    public void SetTitle( string title )
    {
        if ( _title != null )
        {
            _title.text = title;
        }
    }

	/// <summary>
    /// 表示年・表示歴史文
    /// </summary>
    public void SetDispYear( string dispYear )
    {
        if ( _dispYear != null )
        {
            _dispYear.text = dispYear;
        }
    }

	/// <summary>
    /// ガチャ文字を追加する
    /// </summary>
    public void SetGacha()
    {
        // Each call instantiates another LotteryHexa prefab, parented here at zero local position
        // and unit scale.
        GameObject obj = Instantiate( Resources.Load( kResPath ) ) as GameObject;
        Transform tr = obj.transform;
        tr.SetParent( transform );
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
    }

    /// <summary>
    /// 準備中を設定する
    /// </summary>
    public void SetComplete()
    {
        // SetComplete and SetComingSoon each show exactly one of the two markers when both are
        // assigned.
        if ( _objComplete != null )
        {
            _objComplete.SetActive( true );
        }

        if ( _objComingsoon != null )
        {
            _objComingsoon.SetActive( false);
        }
    }

	/// <summary>
	/// Comingsoonを描画する
	/// </summary>
    public void SetComingSoon()
    {
        if ( _objComplete != null )
        {
            _objComplete.SetActive( false );
        }

        if ( _objComingsoon != null )
        {
            _objComingsoon.SetActive( true );
        }
    }

    #endregion

    #region function Private

    /// <summary>
    /// Prefabから作成された後に作成
    /// </summary>
    private void Init()
    {
        _inited = true;
    }

    /// <summary>
    /// 各インスの生成
    /// </summary>
    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset. The lookups use
        // child names, so the prefab needs children named complete and comingsoon.
        _objComplete  = WidgetUtil.FindChildGameObject( cachedGameObject, "complete" );
        _objComingsoon = WidgetUtil.FindChildGameObject( cachedGameObject, "comingsoon" );
    }

    #endregion
}
