/*
 * Declares plain data records: a level with its comment lines, and the sets of voice clips for
 * meeting, normal talk, friendship, search, invitations, live results, level-ups and wins.
 */
using UnityEngine;

public class MstLiveFriendshipCommentInfo
{
    public int lv;
    public string[] msg;
}

public class MstLiveVoiceInfo
{
    public SoundConstants.RewriterVoice meet_voice;
    public SoundConstants.RewriterVoice[] normal_voice;
    public SoundConstants.RewriterVoice[] friendship_voice;
    public SoundConstants.RewriterVoice[] search_voice;
    public SoundConstants.RewriterVoice[] invite_place_voice;
    public SoundConstants.RewriterVoice[] liveresult_voice;
    public SoundConstants.RewriterVoice[] lvup_voice;
    public SoundConstants.RewriterVoice[] win_voice;
}
