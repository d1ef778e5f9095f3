/*
 * Fills a sliding window of story elements around the player's progress in an episode. Awake
 * collects every EfScenarioStoryElem under this object in hierarchy order. Refresh maps element i
 * to episode index clearStep + i - 3 and sets the text and mode for each slot. The remaining
 * accessors act on _elemList at _clearIndex and at the entry after it, for the clear glow and the
 * next-quest animation.
 */
#region namespace

using UnityEngine;
using System.Collections.Generic;

#endregion

/// <summary>
/// シナリオのエピソードを表示するコンポーネント
/// </summary>
public class EfScenarioStoryList : BaseObject
{
    #region constant

    /// <summary>
    /// 現代パートのindex
    /// </summary>
    private const int PartContemporary = 0;

    /// <summary>
    /// 左パネルに表示する数
    /// </summary>
    private const int LeftSidePanelNumber = 3;

    #endregion
    #region serialize

    /// <summary>
    /// 設定用エレメント
    /// </summary>
    [SerializeField]
    private EfScenarioStoryElem[] _elemArr ;

    #endregion

    #region variable

    /// <summary>
    /// リストで管理してるエレメント
    /// </summary>
    private List<EfScenarioStoryElem> _elemList   = new List<EfScenarioStoryElem>();

    /// <summary>
    /// 先頭の子のTransform
    /// </summary>
    private UnityEngine.Transform _trNull;

    /// <summary>
    /// 更新をかけた時にエフェクトがかかるエレメントのインデックス
    /// </summary>
    private int _clearIndex;

    #endregion

    #region function public

    /// <summary>
    /// 先頭の子のTransformを取得する
    /// </summary>
    public Transform GetNull()
    {
        return _trNull ;
    }

	/// <summary>
    /// 光らせるエフェクト用のエレメントのTransform返す
    /// </summary>
    public Transform GetEffectElem()
    {
        return _elemList[_clearIndex].cachedTransform;
    }

	/// <summary>
    /// エフェクト終了後にメインのアニメーションを生成する
    /// </summary>
    public void PlayAnimElem()
    {
        _elemList[_clearIndex].PlayAnim();
    }

	/// <summary>
    /// アニメーション自体のアニメーションが終了しているかどうか
    /// </summary>
    public bool IsEndAnimElem()
    {
        return _elemList[_clearIndex].IsEndAnim();
    }

	/// <summary>
    /// 次のGameObjecを返す
    /// </summary>
    public Transform GetNextGameElem()
    {
        return _elemList[_clearIndex+1].cachedTransform;
    }

	/// <summary>
    /// 次のGameObjectを有効にする
    /// </summary>
    public void ActivateNextGameElem()
    {
        // Switches the element after the cleared one to Next mode before playing, so the Next
        // gimmick is the one that runs; IsEndAnimNextElem polls the same element.
        EfScenarioStoryElem nextElem = _elemList[_clearIndex+ 1];

        // 走らせるアニメーションの設定
        nextElem.SetMode( EfScenarioStoryElem.Mode.Next );
        nextElem.PlayAnim();
    }

    /// <summary>
    /// 次のエレメントのアニメーションが終了したかどうか
    /// </summary>
    public bool IsEndAnimNextElem()
    {
        EfScenarioStoryElem elem = _elemList[_clearIndex+1] ;
        return elem.IsEndAnim() ;
    }

    /// <summary>
    /// 引数よりリストを更新する
    /// </summary>
    /// <param name="episodeInfo"></param>
    /// <param name="clearStep"></param>
    /// <param name="gachaStory"></param>
    public void Refresh( EpisodeInfo episodeInfo, int clearStep, List<int> gachaStory )
    {
        // エピソードの最終話インデックス
        int epLastIdx = episodeInfo.quest.Length - 1;

        for( int i = 0; i < _elemArr.Length; ++i )
        {
            // Three slots sit to the left of the cleared story: with clearStep 5, slot 0 shows
            // index 2 and slot 3 shows index 5.
            int idx = clearStep + i - LeftSidePanelNumber;
            var elem = _elemArr[i];

            // Slots before the first title or after the last one get only a number; their title
            // and year labels keep whatever they showed before.
            if ( idx >= 0 && idx < episodeInfo.title.Length )
            {
                var TitleString = GetStoryTitle( idx, episodeInfo, clearStep );
                // Titles and historic titles past clearStep + 1 are masked with ？？？？. For a
                // contemporary part both pieces are empty, so the year text is a single space.
                var HistoricString = GetStoryDisplayHistoricTitle( idx, episodeInfo, clearStep );

                // 現代パートは表示年・歴史タイトルを表示しない
                elem.SetAll(
                    idx,
                    TitleString,
                    GetStoryDisplayYear( idx, episodeInfo) + " " + HistoricString,
                    gachaStory.Contains(episodeInfo.quest[idx]));
            }
            else
            {
                elem.SetAll(
                    idx,
                    null,
                    null,
                    false);
            }

            // Modes for clearStep 5 and eight quests (last index 7): indexes 2 to 5 are Active, 6
            // is Next, 7 is Deactive, 8 is Complete using quest 7's id, and anything above 8 or
            // below 0 is Wire. Complete is tested first, so the slot just past the end never
            // becomes Wire.
            if ( idx == epLastIdx + 1 )
            {
                elem.SetMode( EfScenarioStoryElem.Mode.Complete , episodeInfo.quest[idx-1]);
            }
            else if ( idx > epLastIdx || idx < 0 )
            {
                elem.SetMode( EfScenarioStoryElem.Mode.Wire );
            }
            else if ( idx == clearStep + 1 )
            {
                elem.SetMode( EfScenarioStoryElem.Mode.Next);
            }
            else if ( idx < clearStep + 1 )
            {
                elem.SetMode( EfScenarioStoryElem.Mode.Active );
            }
            else
            {
                elem.SetMode( EfScenarioStoryElem.Mode.Deactive );
            }
        }
    }

    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        // GetNull exposes the first child. The serialized array is replaced by all child elements,
        // inactive ones included, so slot order follows the hierarchy.
        _trNull = cachedTransform.GetChild( 0 );

        // 子のエレメントをすべて取得
        _elemArr = GetComponentsInChildren<EfScenarioStoryElem>( true );
    }

    #endregion

    #region private function

    /// <summary>
    /// タイトル
    /// </summary>
    private string GetStoryTitle( int idx, EpisodeInfo episodeInfo, int clearStep )
    {
        // For example, clearStep 5 reveals titles up to index 6.
        int addNum = clearStep + 1 ;

        // クリア話数 + 1 までは表示する
        if (  idx <= addNum )
        {
            return episodeInfo.title[idx];
        }
        else
        {
            return "？？？？";
        }
    }

    /// <summary>
    /// 表示年
    /// </summary>
    private string GetStoryDisplayYear( int idx, EpisodeInfo episodeInfo )
    {
        // Part 0 marks the contemporary part, which shows no year.
        if ( episodeInfo.part[idx] == PartContemporary )
        {
            return string.Empty;
        }
        else
        {
            return episodeInfo.disp_year[idx];
        }
    }

    /// <summary>
    /// 歴史タイトル
    /// </summary>
    private string GetStoryDisplayHistoricTitle( int idx, EpisodeInfo episodeInfo, int clearStep )
    {
        if ( episodeInfo.part[idx] == PartContemporary )
        {
            return string.Empty;
        }

        int addNum = clearStep + 1 ;

        // クリア話数 + 1 までは表示する
        if ( idx <= addNum )
        {
            return episodeInfo.disp_historic_title[idx];
        }
        else
        {
            return "？？？？";
        }
    }
    #endregion
}
