/*
 * Drives one numbered story element whose look depends on a mode. Each Mode value indexes one
 * entry of _spriteNumCtrArr, and SetMode activates only that entry. The array therefore needs an
 * entry for every mode used, up to index 4 for Wire. SetAll writes the number, title and year to
 * every entry, so the text survives a mode change. PlayAnim, IsEndAnim and Skip act only on the
 * entry for the current mode.
 */
#region namespace

using UnityEngine;
using System;

#endregion

public class EfScenarioStoryElem : BaseObject
{
    #region definition

    /// <summary>
    /// 未開放時のタイトル
    /// </summary>
    private const string defaultTitle = "未開放";

    #endregion

    #region serialize

    /// <summary>
    /// 左枠スプライト
    /// </summary>
    [SerializeField]
    private UISprite _spriteFrameL;

    /// <summary>
    /// 右枠スプライト
    /// </summary>
    [SerializeField]
    private UISprite _spriteFrameR;

    /// <summary>
    /// 番号スプライトコンポーネント
    /// </summary>
    [SerializeField]
    private EfScenarioStoryElemHexa[] _spriteNumCtrArr ;

    #endregion

    #region enum

    /// <summary>
    /// スプライトカットの種類
    /// </summary>
    public enum Mode
    {
        Deactive = 0,  // 非アクティブ(デフォルト)
        Active   = 1,  // アクティブ
        Next     = 2,  // 次へアクティブ
        Complete = 3,  // 準備中
		Wire     = 4,  // ワイヤーフレーム表示用
    }

    #endregion

    /// <summary>
    /// 現在のモード
    /// </summary>
    private Mode _mode ;

    #region public Feature

    /// <summary>
    /// アクティブを設定する
    /// </summary>
    public void SetActiveImpl( bool b )
    {
        cachedGameObject.SetActive( b );
    }

    /// <summary>
    /// アニメーション自体のギミック部分を再生
    /// </summary>
    public void PlayAnim()
    {
        // Deactive has no gimmick to play; IsEndAnim likewise reports it as finished.
        if ( _mode == Mode.Deactive )
        {
            return ;
        }

        EfScenarioStoryElemHexa sp = _spriteNumCtrArr[(int)_mode];
        sp.PlayAnim();
    }

	/// <summary>
	/// アニメーション自体のギミック部分が終了したかどうか
	/// </summary>
    public bool IsEndAnim()
    {
        if ( _mode == Mode.Deactive )
        {
            return true;
        }

        EfScenarioStoryElemHexa sp = _spriteNumCtrArr[(int)_mode];
        return sp.IsEndAnim() ;
    }

	/// <summary>
    /// エピソードの情報で情報を設定する
    /// </summary>
    public void Refresh( int idx, EpisodeInfo episodeInfo, EfScenarioStoryElem.Mode e, bool flag )
    {
        // 表示タイプ
        SetMode(e, episodeInfo.quest[idx]);

        // 数値、タイトル、表示年と、ガチャクエストか
        if( flag )
        {
            // A locked element shows the placeholder title but still shows its real year.
            SetAll( idx, episodeInfo.title[idx], episodeInfo.disp_year[idx], false );
        }             
        else
        {
            SetAll( idx, defaultTitle, episodeInfo.disp_year[idx], false );
        }

        // 偶数の場合は、右側枠のスプライトを非表示にする
        if ( (idx % 2) == 0 )
        {
            // Even indexes use the left frame and odd ones the right: index 0 left, 1 right, 2
            // left.
            EnableEmptyFrameR( false );
        }
        else
        {
            EnableEmptyFrameR( true );
        }
    }

    /// <summary>
    /// 話数を設定する
    /// </summary>
    public void SetIndex( int idx )
    {
        // Displayed numbers are one-based, so index 0 shows as 1.
        SetNum( idx + 1 );
    }

	/// <summary>
	/// モードを更新する
	/// </summary>
    public void SetMode( Mode e, int questId = -1 )
    {
        _mode = e;

        // modeに対応したギミックのみを有効する
        int idx = (int)e;
        for ( int i = 0 ; i < _spriteNumCtrArr.Length; ++i )
        {
            EfScenarioStoryElemHexa sp = _spriteNumCtrArr[i];
            bool flag = ( i == idx );
            sp.cachedGameObject.SetActive( flag );
        }

        if ( e == Mode.Complete )
        {
            // Complete always uses entry 3. It switches to coming soon only for the quest recorded
            // as main last, and only while that episode's step is below episodeMax minus 1. Other
            // quests keep the complete marker.
            _spriteNumCtrArr[3].SetComplete() ;

            // トライアルは初回クリア時以外は、COMING SOONにする
            if ( questId == DataManager.quest.questMainLast.questId )
            {
                EpisodeDesc ed = DataManager.episode.getEpisodeDesc( questId );
                if ( ed.step < DataManager.quest.questMainLast.episodeMax - 1 )
                {
                    _spriteNumCtrArr[3].SetComingSoon();
                }
            }

        }
    }

    #endregion


    #region private feature

    /// <summary>
    /// 番号・タイトル・西暦を一括設定
    /// </summary>
    public void SetAll( int num, string title, string year, bool gacha )
    {
        Array.ForEach(_spriteNumCtrArr, p => {
            // A null title or year leaves that label unchanged; gacha set to true adds another
            // marker on each call.
            p.SetNum( num + 1 );

            if ( title != null )
            {
                p.SetTitle( title );
            }

            if ( year != null )
            {
                p.SetDispYear( year );
            }

            if ( gacha )
            {
                p.SetGacha();
            }
        });
    }

    /// <summary>
    /// 番号設定
    /// </summary>
    private void SetNum( int val )
    {
        Array.ForEach(_spriteNumCtrArr, p => p.SetNum( val ));
    }

    /// <summary>
    /// 右側の枠を無効にする
    /// </summary>
    private void EnableEmptyFrameR( bool b )
    {
        if ( _spriteFrameL != null )
        {
            // The two frames are exclusive: enabling the right one disables the left.
            _spriteFrameL.enabled = !b ;
        }

        if ( _spriteFrameR != null )
        {
            _spriteFrameR.enabled = b ;
        }
    }

    /// <summary>
    /// スキップしたときに表示を切り替える
    /// </summary>
    public void Skip()
    {
        // Finishes the current mode's animation, then switches to Active. That hides every other
        // entry, including the one just skipped unless it was the Active entry.
        _spriteNumCtrArr[(int)_mode].Skip();

        // アクティブで設定しなおす
        SetMode( EfScenarioStoryElem.Mode.Active );
    }

    #endregion
}
