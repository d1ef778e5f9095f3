/*
 * Maps a character ID to the song it unlocks, returning 0 when there is no list or no matching
 * entry.
 */
using System;

public class LiveReleaseCondition
{
    // キャラクターID
    public int cid = 0;
    // 楽曲ID
    public int qid = 0;

}

public class daLiveReleaseCondition
{
    /// <summary>
    /// 解禁条件群
    /// </summary>
    public LiveReleaseCondition[] charaunlock;

    /// <summary>
    /// 解禁曲を取得する
    /// </summary>
    public int FindReleaseCondition(int cid)
    {
        if (charaunlock == null)
        {
            return 0;
        }

        // Takes the first entry whose cid matches, so later duplicates are ignored.
        LiveReleaseCondition lrc = System.Array.Find<LiveReleaseCondition>(charaunlock, delegate(LiveReleaseCondition p) { return p.cid == cid; });

        if (lrc != null)
        {
            return lrc.qid;
        }
        return 0;
    }
}
