/*
 * One queued status pop-up for StatusGauge. SetStatus fills its sprites, and it stays inactive
 * until it reaches the head of the gauge's list and Show runs. The gauge then polls IsFinished to
 * destroy it. Show picks a clip by which type array holds the status, or a guard clip when a
 * protect type was given.
 */
using System.Linq;
using UnityEngine;

public class StatusMessage : BaseObject
{
    [SerializeField]
    private UISprite _iconSprite;

    [SerializeField]
    private UISprite _messageSprite;

    private Animation _anime;
    private CharaStatus.StatusType _type;
    private float _timer;
    private bool _isStarted;
    private bool _invalid;

    /// <summary>
    /// Positive and protect types both play the posi clip, while only StatusNegative feeds
    /// IsBadStatus.
    /// </summary>
    private CharaStatus.StatusType[] StatusPositive = new CharaStatus.StatusType[] 
    {
        CharaStatus.StatusType.AttackUp,
        CharaStatus.StatusType.SpeedUp,
        CharaStatus.StatusType.DefenseUp,
        CharaStatus.StatusType.HpUp,
        CharaStatus.StatusType.Regenerate,
        CharaStatus.StatusType.Invincible,
        CharaStatus.StatusType.Invisible,
    };

    private CharaStatus.StatusType[] StatusNegative = new CharaStatus.StatusType[]
    {
        CharaStatus.StatusType.Poison,
        CharaStatus.StatusType.Wound,
        CharaStatus.StatusType.Crackup,
        CharaStatus.StatusType.Slow,
        CharaStatus.StatusType.Blind,
        CharaStatus.StatusType.Provoke,
        CharaStatus.StatusType.Silent,
        CharaStatus.StatusType.Stun,
        CharaStatus.StatusType.DeathCount,
        CharaStatus.StatusType.AttackDown,
        CharaStatus.StatusType.SpeedDown,
        CharaStatus.StatusType.DefenseDown,
        CharaStatus.StatusType.HpDown,
    };

    private CharaStatus.StatusType[] StatusProtect = new CharaStatus.StatusType[] 
    {
        CharaStatus.StatusType.ResistPoison,
        CharaStatus.StatusType.ResistWound,
        CharaStatus.StatusType.ResistCrackup,
        CharaStatus.StatusType.ResistSlow,
        CharaStatus.StatusType.ResistBlind,
        CharaStatus.StatusType.ResistProvoke,
        CharaStatus.StatusType.ResistSilent,
        CharaStatus.StatusType.ResistStun,
        CharaStatus.StatusType.ResistDeathCount,
        CharaStatus.StatusType.GuardKnockback,
        CharaStatus.StatusType.GuardDown,
    };

    /// <summary>
    /// Starts inactive so the message stays hidden while queued.
    /// </summary>
    private void Awake()
    {
        _anime = GetComponent<Animation>();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        _timer -= PauseManager.GetDeltaTime();
    }

    public bool IsStarted()
    {
        return _isStarted;
    }

    /// <summary>
    /// Done when the clip stops or the 10 s cap set in Show runs out; StatusGauge only asks after
    /// Show.
    /// </summary>
    public bool IsFinished()
    {
        return (!_anime.isPlaying || _timer < 0f);
    }

    public bool IsBadStatus()
    {
        return StatusNegative.Contains(_type);
    }

    public void SetStatus(CharaStatus.StatusType type, CharaStatus.StatusType protectType)
    {
        // Any protect type marks the status as resisted: the message shows the protect type while
        // the icon keeps the applied type.
        _invalid = (protectType != CharaStatus.StatusType.None);
        _type = type;
        _messageSprite.spriteName = CharaStatus.GetMessageSpriteName(_invalid ? protectType : type);
        _iconSprite.spriteName = CharaStatus.GetStatusSpriteName(type, true);
        _messageSprite.MakePixelPerfect();
        _iconSprite.MakePixelPerfect();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        _timer = 10f;

        // Default clip for a type in none of the arrays.
        string anim = "StatusMessage_03";

        if (_invalid)
        {
            anim = "StatusMessage_Guard";
        }
        else
        {
            if (StatusPositive.Contains(_type))
            {
                anim = "StatusMessage_Hit_posi";
            }
            if (StatusNegative.Contains(_type))
            {
                anim = "StatusMessage_Hit_nega";
            }
            if (StatusProtect.Contains(_type))
            {
                anim = "StatusMessage_Hit_posi";
            }
        }

        _anime.Play(anim);
        _isStarted = true;
    }
}
