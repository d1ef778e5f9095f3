using UnityEngine;

/// <summary>
/// Helpers that play a named clip from its start or backwards from its end.
/// </summary>
public class WcAnime
{
    public static void PlayStart(Animation anime, string name)
    {
        AnimationState a = anime[name];
        // Speed is made positive here, so a state reversed earlier plays forwards again.
        a.speed = Mathf.Abs(a.speed);
        a.time = 0f;
        anime.Play(a.name);
	}

    public static void PlayReverse(Animation anime, string name)
    {
        AnimationState a = anime[name];
        // A speed of -1 started at the clip length makes the clip run back to time zero.
        a.time = a.clip.length;
        a.speed = -1f;
        anime.Play(a.name);
    }
}
