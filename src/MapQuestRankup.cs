/*
 * Rank-up effect for a Free quest row. Play shows the previous and current rank sprites and starts
 * one clip chosen from the pair of ranks, and IsDonePlayAnim polls until it stops.
 */
using UnityEngine;

public class MapQuestRankup : BaseObject 
{
    public const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestRankProgress";
    const string kAnimRankupFrom0ToS = "map_Srankprogress_in";
    const string kAnimRankupFrom0ToLow = "map_rankprogress_in";
    const string kAnimRankupFromLowToS = "map_rankchange_00";
    const string kAnimRankupFromLowToHigh = "map_rankchange_01";


    [SerializeField] Animation _animCtr;
    [SerializeField] UISprite _spriteRankPrev;
    [SerializeField] UISprite _spriteRankCur;


    public void Play(QuestCurrent.Rank prev, QuestCurrent.Rank cur)
    {
        WidgetUtil.SafeSetSpriteName(_spriteRankPrev, MapUtil.GetResultRankName(prev));
        WidgetUtil.SafeSetSpriteName(_spriteRankCur, MapUtil.GetResultRankName(cur));

        if (_animCtr != null)
        {
            string animName = null;
            // None to S uses the S entry clip. None to A, B or None uses the low entry clip. A, B
            // or None to S uses the change-to-S clip. Otherwise the change clip plays only if
            // prev's enum value is below cur's; with no match, nothing starts.
            if (prev == QuestCurrent.Rank.None && cur == QuestCurrent.Rank.S)
                animName = kAnimRankupFrom0ToS;
            else if (prev == QuestCurrent.Rank.None && (cur == QuestCurrent.Rank.A || cur == QuestCurrent.Rank.B || cur == QuestCurrent.Rank.None))
                animName = kAnimRankupFrom0ToLow;
            else if ((prev == QuestCurrent.Rank.A || prev == QuestCurrent.Rank.B || prev == QuestCurrent.Rank.None) && cur == QuestCurrent.Rank.S)
                animName = kAnimRankupFromLowToS;
            else if (prev < cur)
                animName = kAnimRankupFromLowToHigh;

            if (animName != null)
                _animCtr.Play(animName);
        }
    }
    public bool IsDonePlayAnim()
    {
        // Done when there is no Animation or it is not playing.
        return _animCtr != null ? _animCtr.isPlaying == false : true;
    }
}
