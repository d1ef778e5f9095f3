/*
 * Pops up a damage or status text that destroys itself 0.75 s after Awake. SetDamageTxt sets the
 * text, color, size and motion type, and Show activates the object and plays a clip chosen by
 * type.
 */
using UnityEngine;

public class TxtDamage : MonoBehaviour {

    [SerializeField]
    private UILabel _damageTxt;
    [SerializeField]
    private Transform _nullTop;
    [SerializeField]
    private Animation _anime;

    private float _counter;

    public enum eMoveType
    {
        Normal = 0, // default
        Weak,
        Protect,
        Poison,
        Heal,
    }

    private eMoveType _moveType;

    void Awake()
    {
        // The lifetime counts from Awake with PauseManager's delta time, not from Show.
        _counter = 0.75f;
    }

    void Update()
    {
        if (_counter > 0f)
        {
            _counter -= PauseManager.GetDeltaTime();
            if (_counter <= 0f)
            {
                // ちょっと強引だけどオブジェクト削除
                Destroy(gameObject);
            }
        }
    }

    public void SetDamageTxt(int num, string text, Color col, bool isBig, eMoveType type)
    {
        _damageTxt.text = text;
        _damageTxt.color = col;

        _moveType = type;

        // Big text is twice the size, 58 against 29, and its top anchor is raised by 20 units.
        int size = (isBig == true) ? 58 : 29;
        _damageTxt.fontSize = size;

        if (isBig == true)
        {
            _nullTop.SetLocalPositionY(_nullTop.localPosition.y + 20f);
        }

    }

    public void Show()
    {
        gameObject.SetActive(true);

        if (_anime != null)
        {
            // Normal and Heal share StatusMessage_00; without an Animation, the text just shows.
            switch (_moveType)
            {
                case eMoveType.Normal:
                case eMoveType.Heal:
                    _anime.Play("StatusMessage_00");
                    break;
                case eMoveType.Weak:
                    _anime.Play("StatusMessage_01");
                    break;
                case eMoveType.Protect:
                    _anime.Play("StatusMessage_02");
                    break;
                case eMoveType.Poison:
                    _anime.Play("StatusMessage_03");
                    break;
            }
        }
    }
}
