/*
 * Home-screen constants and enums, plus DispLiveComment, a value record that bundles a message, a
 * voice file name and a nested display Type starting at Simple = 0.
 */
using UnityEngine;

public static class HomeConstants
{
    public const int kBGID = 9;
}

public enum HomePickupEventType
{
    BattleBonus,
    SearchZero,
    MergeBonus,
    APHalf,
}

public enum LiveCommentType
{
    None,
    Meet,
    Normal,
    Friendship,
    Search,
    LiveResult,
    LVUP,
    Win,
}

public struct DispLiveComment
{
    public enum Type
    {
        Simple = 0,     //それだけを表示
        InvitePlace,    //『プレイヤーに知らせる』が必要はフィールド
    }

    public string _msg;
    public Type _type;
    public string _voiceFile;
}
