/*
 * Shows a character's episode progress after a quest clear: the character stand, name and
 * nickname, a row of numbered story elements, and a localized title texture. Refresh must run
 * first, because it fills the element row and records which element was just cleared.
 * PlayElemEffect, IsEndElemEffect and Skip all index the row with that stored value. Skip moves
 * the slide-in and the element glow straight to their finished look.
 */
#region namespace

using UnityEngine;
using System.Collections;

#endregion

/// <summary>
/// 現在プレイヤーがクリアしているシナリオのエピソード情報を表示する
/// </summary>
public class EfScenarioRevenantQuest : BaseObject
{
    #region definition

    public const string kResPath = "2D_WC/Prefab/EffectScenarioClear/EfScEffectReveQuest";

    #endregion

    #region serialize

    /// <summary>
    /// キャラクタスタンド
    /// </summary>
    [SerializeField]
    private TextureController _texCtrChar;

    #endregion

    #region variable

    /// <summary>
    /// 名前ラベル
    /// </summary>
    private UILabel _labelName;

    /// <summary>
    /// ニックネームラベル
    /// </summary>
    private UILabel _labelNickname;

    /// <summary>
    /// 話数
    /// </summary>
    [SerializeField]
    private EfScenarioStoryElem[] _storyElemArr ;

    /// <summary>
    /// en/tw テキストテクスチャ
    /// </summary>
    [SerializeField]
    private TextureController _texCtrTitle;

    /// <summary>
    /// 現在選択している話数のインデックス
    /// </summary>
    private int _curClearedIdx;

    /// <summary>
    /// 話数を光らせるコルーティン
    /// </summary>
    private IEnumerator _coPlayEffectStoryElem ;

    /// <summary>
    /// ヒーローのスライドインアニメーション
    /// </summary>
    private Animation _animCtrIn ;

    /// <summary>
    /// 共通エフェクト
    /// </summary>
    private EfScenarioCommonAnim _cmnAnim ;

    #endregion

    #region function MonoBehaviour

    public void Refresh( QuestDigest qd, int cid )
    {
        // キャラスタンド
        string szChar = TextureManager.GetPartyCharaStandFileName( cid );

        // ユーザキャラ（仲間）をロード
        TextureManager.LoadPartyCharaStand( szChar );

        // スタンドを設定
        _texCtrChar.LoadWaitAndSet( szChar, null );

        heroCharaParameter chr = DataManager.hero.get( cid );

        // 名前
        SetName(chr.name);

        // ニックネーム
        SetNickname(chr.name_kana);

        daEpisode episode = DataManager.episode;
        EpisodeInfo[] arrEpi = episode.getCharaEpisode( cid );
        // Only the first episode returned for the character is shown, and the element array must
        // hold at least as many entries as that episode has quests.
        EpisodeInfo epInfo = arrEpi[0];

        // エピソードの話数
        int numQuest = epInfo.quest.Length;

        // 話数を使わないを設定
        for( int i = 0; i < _storyElemArr.Length; ++i )
        {
            EfScenarioStoryElem elem = _storyElemArr[i];
            bool isActive = i < numQuest; 
            elem.SetActiveImpl( isActive );
        }

        // 話数一つ分並びの数値に変更を加える
        if ( numQuest == 1 )
        {
            // Short lists get a vertical offset: -80 for one quest and -40 for two, applied to
            // both FrameSet and null_quest. Three or more quests keep the prefab layout.
            SetStoryElemPosY( -80 );
        }
        else if ( numQuest == 2 )
        {
            SetStoryElemPosY( -40 );
        }

        // 今クリアしてきたエピソードのインデックスを保持
        _curClearedIdx = System.Array.FindIndex( epInfo.quest, (qid) => qid == qd.quest_id );

        // 次の矢印を表示するか
        bool flagShowNext = false ;
        bool flagIsPrologDisp = true ;
        bool flagIsNextAndPrologPlayble = false ;
  
        // 次の話がプレイ可能か
		if ( flagIsPrologDisp && ( _curClearedIdx + 1 < numQuest ) )
        {
            // The next-quest arrow needs a following quest that is playable, and it is suppressed
            // while SeqMap reports a search.
            flagIsNextAndPrologPlayble = DataManager.quest.isPlayable( epInfo.quest[_curClearedIdx+1] );
        }

        if ( flagIsNextAndPrologPlayble )
        {
            if ( SeqMap.IsInSearch() )
            {
                flagShowNext = false;
            }
            else
            {
                flagShowNext = true;
            }
        }

        // 話数を使うを設定
        for( int i = 0; i < numQuest; ++i )
        {
            EfScenarioStoryElem elem = _storyElemArr[i];

            // Example with four quests, index 1 just cleared and the next quest playable: element
            // 0 is Active, 1 is Deactive with its title (PlayElemEffect later makes it Active), 2
            // is Next, and 3 is Deactive with the locked title. Without the arrow, element 2 also
            // falls to the locked case.
            if ( i < _curClearedIdx )
            {
                // 前回クリア
                elem.Refresh( i, epInfo, EfScenarioStoryElem.Mode.Active, true );
            }
            else if ( i == _curClearedIdx  )
            {
                // 今回クリア
                elem.Refresh( i, epInfo, EfScenarioStoryElem.Mode.Deactive, true );
            }
            else if ( i == _curClearedIdx + 1 && flagShowNext )
            {
                // クリアした次
                elem.Refresh( i, epInfo, EfScenarioStoryElem.Mode.Next, true );
            }
            else
            {
                // エピソードに解放されていない
                elem.Refresh( i, epInfo, EfScenarioStoryElem.Mode.Deactive, false );
            }
        }

        // テキストをローカライズテクスチャに変える
        string szAssetName = "opt_gdt_title_0007";
        // The texture is requested first and then handed to the title controller.
        TextureManager.LoadTimeleapTexture( szAssetName );

        _texCtrTitle.LoadWaitAndSet( szAssetName, null );
    }

    /// <summary>
    /// Y座標のみの変更
    /// </summary>
    private void SetStoryElemPosY( float offsetY )
    {
        // Both objects move relative to their current position, so each call adds another offset.
        Transform tr = cachedTransform.Find( "FrameSet" );
        float y = tr.localPosition.y;
        tr.SetLocalPositionY( y + offsetY );

        tr = cachedTransform.Find( "null_quest" );
        y = tr.localPosition.y;
        tr.SetLocalPositionY( y + offsetY );
    }

    /// <summary>
    /// 名前を設定
    /// </summary>
    private void SetName( string sz )
    {
        if ( _labelName != null )
        {
            _labelName.text = sz;
        }
    }

    /// <summary>
    /// ニックネームを設定
    /// </summary>
    private void SetNickname( string sz )
    {
        if ( _labelNickname != null )
        {
            _labelNickname.text = sz;
        }
    }

    /// <summary>
    /// ヒーローを滑り込ませる
    /// </summary>
    public void SlideInHero()
    {
        _animCtrIn.Play();
    }

    public bool IsEndSlideIn()
    {
        // A disabled Animation counts as finished.
        if ( !_animCtrIn.enabled )
        {
            return true;
        }

        return !_animCtrIn.isPlaying ;
    }

	/// <summary>
    /// エフェクトを再生する
    /// </summary>
    public void PlayElemEffect()
    {
        // Uses the index saved by Refresh; the element switches to its Active gimmick before
        // playing it.
        var elem = _storyElemArr[_curClearedIdx];

        elem.SetMode( EfScenarioStoryElem.Mode.Active );
        elem.PlayAnim();

        if ( _coPlayEffectStoryElem != null )
        {
            // Only one glow coroutine runs at a time; starting again stops the previous one.
            StopCoroutine( _coPlayEffectStoryElem );
        }

        _coPlayEffectStoryElem = CoPlayEffectStoryElem( elem.cachedGameObject );
        StartCoroutine( _coPlayEffectStoryElem );
    }

	/// <summary>
    /// 話数を光らせるエフェクトの再生が終了したかどうか
    /// </summary>
    public bool IsEndElemEffect()
    {
        var elem = _storyElemArr[_curClearedIdx];
        return elem.IsEndAnim();
    }

	/// <summary>
    /// スキップしたときに最後の表示にする
    /// </summary>
    public void Skip()
    {
        // アニメーションの時間をずらして、終了させる
        foreach ( AnimationState state in _animCtrIn )
        {
            // Only the first playing clip is moved, to one second into that clip.
            if ( _animCtrIn.IsPlaying( state.name ) )
            {
                _animCtrIn[state.name].time = 1.0f;
                break;
            }
        }

        _storyElemArr[_curClearedIdx].Skip();

        // Unity object truthiness also treats a destroyed effect as absent.
        if ( _cmnAnim )
        {
            _cmnAnim.Skip();
        }
    }

    #endregion

    #region function Private

    private IEnumerator CoPlayEffectStoryElem( GameObject goParent )
    {
        // 共通のアニメーション生成
        _cmnAnim = WidgetUtil.Create<EfScenarioCommonAnim>( "2D_WC/Prefab/EffectScenarioClear/EfScEffectClearStoryElem", goParent );

        // Polls once per frame until the common effect ends, then destroys it. _cmnAnim still
        // holds the reference afterwards, and Skip's check treats it as absent.
        while ( !_cmnAnim.IsEndAnim() )
        {
            yield return null;
        }

        // エフェクト用オブジェクトを削除
        Destroy( _cmnAnim.cachedGameObject );
    }

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        _labelName = WidgetUtil.FindChildByPath<UILabel>( cachedTransform , "rev_name/LabelName" );
        _labelNickname = WidgetUtil.FindChildByPath<UILabel>( cachedTransform , "rev_name/LabelNickname" );
        _animCtrIn = WidgetUtil.FindChildByPath<Animation>( cachedTransform , "PanelRevenant" );
        // Replaces the serialized title controller with the rev_name/title child, so the child
        // path takes precedence.
        _texCtrTitle = WidgetUtil.FindChildByPath<TextureController>( cachedTransform , "rev_name/title" ) ;
    }

    #endregion
}
