/*
 * Plain holder that passes a quest digest, unit text and episode number together.
 */
#region namespace

using UnityEngine;

#endregion

/// <summary>
/// 表示用引数
/// </summary>
public class DispDramaTitle
{
    public QuestDigest _qd ;
    public string _unit ;
    public int _episodeNum ;
}
