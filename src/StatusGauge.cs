/*
 * Draws the floating status gauge over one battle character. It shows an HP bar with a trailing
 * damage bar, an optional numeric HP label, a summon timer, a target cursor, and damage, miss,
 * chain and status pop-ups. Create picks a prefab and parents it under an NGUI root. Initialize
 * must follow, because Update, UpdatePosition and the setters all read that character's
 * parameters. Each frame Update eases the trailing bar, pulses the low-HP warning, counts the HP
 * label, releases queued damage texts and plays status messages one at a time.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class StatusGauge : BaseObject
{
    private const float hpDamageDispTime = 1f;
    /// <summary>
    /// Serves both as the default height coefficient for non-player offsets in Initialize and as
    /// the wait, in seconds, that ResetDamageTimer sets before the timer's trailing bar drains
    /// faster.
    /// </summary>
    private const float timeDamageDispTime = 1.5f;

    [SerializeField]
    private Animation _rootAnim;
    [SerializeField]
    private GameObject _nullTop;
    [SerializeField]
    private GameObject _nullHpTop;
    [SerializeField]
    private Transform _damageGauge;
    [SerializeField]
    private Transform _hpGauge;
    [SerializeField]
    private Transform _damageOverGauge;
    [SerializeField]
    private Transform _hpOverGauge;
    [SerializeField]
    private UISprite _warningGauge;
    [SerializeField]
    private GameObject _nullTimer;
    [SerializeField]
    private UILabel _timerLabel;
    [SerializeField]
    private UISprite _timerGauge;
    [SerializeField]
    private UISprite _timerDamageGauge;
    [SerializeField]
    private UISprite _timerRecoverGauge;
    [SerializeField]
    private UILabel _hpValue;
    [SerializeField] 
    private UISprite _guest;
	
    private GameObject _cursor = null;
    private bool _cursorOut;
    /// <summary>
    /// HP as a percentage, the units SetHPGage and ResetHp receive; the HP bar snaps to it at once.
    /// </summary>
    private int _currentHP;
    /// <summary>
    /// Trailing bar value in the same percentage units, eased toward _currentHP by AnimateHPGage.
    /// </summary>
    private float _currentDamage;
    /// <summary>
    /// Seconds left before the trailing bar starts moving after a hit.
    /// </summary>
    private float _animHPCounter;
    /// <summary>
    /// Percent per second for the trailing bar, set to five times the last change so every ease
    /// lasts about 0.2 seconds.
    /// </summary>
    private float _gaugeAnimSpeed;
    private bool _animateGage;
    /// <summary>
    /// Damage texts created but not yet shown, released one at a time by Update.
    /// </summary>
    private Queue _damageQueue;
    private LinkedList<StatusMessage> _statuses;
    private float _damageQueueCounter;
    /// <summary>
    /// Cycles 0, 1, 2 to stack consecutive damage texts 15 units apart; it is reset once
    /// _damageLastCounter runs out.
    /// </summary>
    private int _damageCount;
    private float _damageLastCounter;
    /// <summary>
    /// Lowest timer value seen since SetTimer was last called with init, so the main timer fill
    /// never rises between resets.
    /// </summary>
    private float _prevTime;
    private Vector3 _offset3DPosition;
    /// <summary>
    /// Widgets and their prefab depths, captured once so UpdatePosition can add an offset to the
    /// original depth instead of compounding it.
    /// </summary>
    private UIWidget[] _widgetList;
    private int[] _widgetDepth;
    private float _warningCounter;
    private float _timerDamageSpeed;
    private float _timerDamageWait;
    /// <summary>
    /// Fill of the timer's trailing damage bar, which drains toward _timerDamageTarget, the real
    /// fill.
    /// </summary>
    private float _timerDamageTmp;
    private float _timerDamageTarget;
    private CharaBehavior _myBehavior;
    /// <summary>
    /// Absolute HP shown by the label; _hpValueAdd is the signed rate per second at which the
    /// current value moves toward the target.
    /// </summary>
    private int _hpValueTarget;
    private int _hpValueCurrent;
    private int _hpValueAdd;
    private static readonly string ResPathRew = "2D_WC/Prefab/Battle/StatusGauge_Rew";
    private static readonly string ResPathRev = "2D_WC/Prefab/Battle/StatusGauge_Rev";
    private static readonly string ResPathEne = "2D_WC/Prefab/Battle/StatusGauge_Enemy";
    private static readonly string ResPathBos = "2D_WC/Prefab/Battle/StatusGauge_Boss";
    private static readonly string ResPathFri = "2D_WC/Prefab/Battle/StatusGauge_Friend";
    /// <summary>
    /// Base depth offsets; player gauges sit 10000 above enemy gauges, so in NGUI they draw over
    /// them.
    /// </summary>
    private static readonly int _depthPlayer = -10000;
    private static readonly int _depthEnemy = -20000;
    private StatusBalloon _balloon;

    /// <summary>
    /// Player-side helper summons use the Friend prefab, other player summons Rev and remaining
    /// player characters Rew. Non-players use Boss for middle or big bosses and Enemy otherwise.
    /// Initialize still has to be called on the result.
    /// </summary>
    public static StatusGauge Create(GameObject goParent, CharaBehavior chara)
    {
        string path = null;
        if (chara._type.IsPlayer())
        {
            if (chara.IsHelperSummon)
            {
                path = ResPathFri;
            }
            else
            {
                path = chara.IsSummon() ? ResPathRev : ResPathRew;
            }
        }
        else
        {
            path = chara.IsMiddleOrBigBoss() ? ResPathBos : ResPathEne;
        }

        // The prefab is loaded through ResourceManager, and NGUITools.AddChild instantiates it
        // under goParent.
        GameObject obj = NGUITools.AddChild(goParent, SingletonMonoBehaviour<ResourceManager>.Instance.Load(path, false) as GameObject);
        obj.name = "StatusGauge";
        return obj.GetComponent<StatusGauge>();
    }

    public UISprite warningGauge
    {
        get { return _warningGauge; }
    }

    public void SetActive(bool active)
    {
        cachedGameObject.SetActive(active);
    }

    public void SetDisp(bool disp)
    {
        if (_nullHpTop != null)
        {
            _nullHpTop.SetActive(disp);
        }
    }

    /// <summary>
    /// Defaults to a full 100 percent bar and keeps the gauge hidden until Initialize activates it.
    /// </summary>
    private void Awake()
    {
        _currentHP = 100;
        _currentDamage = (float)100;
        _animHPCounter = 0f;
        _animateGage = false;

        _damageQueue = new Queue();
        _statuses = new LinkedList<StatusMessage>();

        _nullTop.SetActive(false);
        SetActive(false);
    }

    /// <summary>
    /// Must run before Update, because UpdateColor and the other per-frame code dereference
    /// _myBehavior.
    /// </summary>
    public void Initialize(CharaBehavior chara)
    {
        _myBehavior = chara;
        ResetHp(_myBehavior._param.hpPercent);

        if (_myBehavior._type.IsPlayer())
        {
            // Players get a fixed offset and a status balloon; other characters get an offset
            // scaled by model size.
            _offset3DPosition = new Vector3(0f, 1.46f, 1.46f);
            _balloon = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<InterfaceManager>.Instance._objBalloon).GetComponent<StatusBalloon>();
            _balloon.Initialize(_myBehavior._status);
        }
        else
        {
            // Example: a Rider with bounds radius 1.0 gets 1.8, while a default-job character with
            // radius 2.0 gets min(3.0, 2.0) = 2.0.
            float coef = timeDamageDispTime;
            if (_myBehavior._param.jobType == JobType.Rider)
            {
                coef = 1.8f;
            }
            else if (_myBehavior._param.jobType == JobType.Animal)
            {
                coef = 1f;
            }
            float pos = Mathf.Min(_myBehavior._material.GetOrgBoundsRadius() * coef, 2.0f);
            _offset3DPosition = new Vector3(0f, pos, pos);
        }

        // Passing true includes inactive widgets, so hidden parts such as the timer also get depth
        // offsets later.
        _widgetList = GetComponentsInChildren<UIWidget>(true);
        int num = _widgetList.Length;
        _widgetDepth = new int[num];
        for (int i = 0; i < num; i++)
        {
            if (_widgetList[i] != null)
            {
                _widgetDepth[i] = _widgetList[i].depth;
            }
        }

        SetActive(true);

        // Small enemies and summons start with the HP part hidden; SetDamageText reveals it again
        // for small enemies when they are hit.
        if ((_myBehavior._type.IsEnemy() && !_myBehavior.IsMiddleOrBigBoss())
            || _myBehavior.IsSummon())
        {
            SetDisp(false);
        }

        if (_guest != null)
        {
            if (_myBehavior.IsFriend)
            {
                _guest.spriteName = "btl_gui_guest_logo_02";
            }
        }

        if (_warningGauge != null)
        {
            _warningGauge.color = Color.clear;
        }
    }

    /// <summary>
    /// Snaps the bars to the character's current HP percentage, hides the timer and hides the
    /// cursor without destroying it.
    /// </summary>
    public void Reset()
    {
        ResetHp(_myBehavior._param.hpPercent);

        if (_nullTimer != null)
        {
            _nullTimer.SetActive(false);
        }

        ClearCursor();
    }

    /// <summary>
    /// Sets both bars and all counters directly, with no easing; the HP label is reset to the
    /// absolute HP, not the percentage.
    /// </summary>
    private void ResetHp(int hp)
    {
        SetHPScale(hp);
        SetDamageScale(hp);

        _currentHP = hp;
        _currentDamage = (float)hp;
        _animateGage = false;
        _animHPCounter = (float)0;
        _gaugeAnimSpeed = (float)0;

        if (_hpValue != null)
        {
            _hpValueAdd = 0;
            _hpValueCurrent = _hpValueTarget = _myBehavior._param.hp;
            _hpValue.text = _hpValueCurrent.ToString();
        }

        // Restores _nullTop to unit scale.
        _nullTop.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The bars, colour and label are updated first, then the timers, damage texts and status
    /// messages, all with PauseManager's delta so they stop during pause.
    /// </summary>
    private void Update()
    {
        UpdateLife();
        UpdateColor();
        UpdateValue();

        var deltaTime = PauseManager.GetDeltaTime();
        _damageQueueCounter -= deltaTime;
        _damageLastCounter -= deltaTime;

        // Until _timerDamageWait expires, the trailing bar drains at 1/max per second. After that
        // it also loses one full fill per second and is clamped at the target. Example: with max
        // 10 it then drains 1.1 per second.
        if (_timerDamageTmp > _timerDamageTarget)
        {
            _timerDamageWait -= deltaTime;
            _timerDamageTmp -= Time.deltaTime * _timerDamageSpeed;
            if (_timerDamageWait < 0f)
            {
                _timerDamageTmp -= deltaTime;
                if (_timerDamageTmp < _timerDamageTarget)
                {
                    _timerDamageTmp = _timerDamageTarget;
                }
            }
            if (_timerDamageGauge != null)
            {
                _timerDamageGauge.fillAmount = _timerDamageTmp;
            }
        }

        // At most one text is released per 0.25 s. Three quick hits appear at +0, +15 and +30
        // units and a fourth goes back to +0. A 0.5 s gap with nothing released resets the stack.
        if (_damageQueue.Count > 0 && _damageQueueCounter < 0f)
        {
            TxtDamage txt = (TxtDamage)_damageQueue.Dequeue();
            txt.Show();
            Transform t = txt.transform;
            t.SetLocalPositionY(t.localPosition.y + 15f * _damageCount);
            _damageQueueCounter = 0.25f;
            _damageLastCounter = 0.5f;
            _damageCount++;
            if (_damageCount >= 3)
            {
                _damageCount = 0;
            }
        }

        if (_damageLastCounter < 0f)
        {
            _damageCount = 0;
        }

        // Only the head message is handled: it is shown once, then destroyed when finished, and
        // the next one is shown on a later frame.
        if (_statuses.Count > 0)
        {
            StatusMessage msg = _statuses.First.Value;
            if (!msg.IsStarted())
            {
                msg.Show();
            }
            else if (msg.IsFinished())
            {
                Destroy(msg.gameObject);
                _statuses.RemoveFirst();
            }
            _nullTop.SetActive(msg.IsBadStatus());
        }
        else if (SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummonCutIn().IsCutInEnd() &&
                 SingletonMonoBehaviour<InterfaceManager>.Instance.GetBossCutIn().IsCutInEnd())
        {
            _nullTop.SetActive(true);
        }
        else
        {
            _nullTop.SetActive(false);
        }
    }

    /// <summary>
    /// The trailing bar waits out the post-hit delay before it starts moving.
    /// </summary>
    private void UpdateLife()
    {
        if (!_animateGage)
        {
            return;
        }

        if (_animHPCounter > 0f)
        {
            _animHPCounter -= PauseManager.GetDeltaTime();
            return;
        }

        AnimateHPGage();
    }

    /// <summary>
    /// If the trailing bar is above HP, a hit happened and only it shrinks. Otherwise a heal
    /// happened and both bars grow together from the old value. Example: SetHPGage 80 to 60 gives
    /// 100 per second, so after the 1 s delay the trailing bar reaches 60 in 0.2 s.
    /// </summary>
    private void AnimateHPGage()
    {
        float tmpGauge = 0f;
        if (_currentHP < _currentDamage)
        {
            tmpGauge = _currentDamage - _gaugeAnimSpeed * PauseManager.GetDeltaTime();
            // An overshoot is clamped to _currentHP and stops the animation.
            if (tmpGauge < _currentHP)
            {
                _currentDamage = _currentHP;
                _animateGage = false;
            }
            else
            {
                _currentDamage = tmpGauge;
            }
            SetDamageScale(_currentDamage);
        }
        else
        {
            tmpGauge = _currentDamage + _gaugeAnimSpeed * PauseManager.GetDeltaTime();
            if (tmpGauge > _currentHP)
            {
                _currentDamage = _currentHP;
                _animateGage = false;
            }
            else
            {
                _currentDamage = tmpGauge;
            }
            SetHPScale(_currentDamage);
            SetDamageScale(_currentDamage);
        }
    }

    /// <summary>
    /// Only for player characters. An integer percentage from 1 to 30 pulses the warning:
    /// |sin(2πt)| gives two pulses per second. Scaling the whole colour also scales alpha, up to
    /// 0.8.
    /// </summary>
    private void UpdateColor()
    {
        if (_myBehavior._param.IsPlayer() == false)
        {
            return;
        }

        if (_warningGauge == null)
        {
            return;
        }

        if (_currentHP <= 30.0000019f && _currentHP > 0)
        {
            _warningCounter += PauseManager.GetDeltaTime();
            float val = Mathf.Abs(Mathf.Sin(_warningCounter * Mathf.PI * 2f));
            _warningGauge.color = Color.red * 0.8f * val;
        }
        else
        {
            _warningGauge.color = Color.clear;
            _warningCounter = 0f;
        }
    }

    /// <summary>
    /// Moves the label by _hpValueAdd per second, at least 1 per frame, and snaps at the target.
    /// Because the rate is three times the gap, a change settles in about a third of a second.
    /// Example: 1000 to 700 gives -900 per second, about -15 per frame at 60 fps.
    /// </summary>
    private void UpdateValue()
    {
        if (_hpValue == null)
        {
            return;
        }

        if (_hpValueCurrent != _hpValueTarget)
        {
            if (_hpValueAdd > 0)
            {
                _hpValueCurrent += Mathf.Max(1, (int)(_hpValueAdd * PauseManager.GetDeltaTime()));
                if (_hpValueCurrent >= _hpValueTarget)
                {
                    _hpValueCurrent = _hpValueTarget;
                    _hpValueAdd = 0;
                }
            }
            else if (_hpValueAdd < 0)
            {
                _hpValueCurrent += Mathf.Min(-1, (int)(_hpValueAdd * PauseManager.GetDeltaTime()));
                if (_hpValueCurrent <= _hpValueTarget)
                {
                    _hpValueCurrent = _hpValueTarget;
                    _hpValueAdd = 0;
                }
            }

            _hpValue.text = _hpValueCurrent.ToString();
        }
    }

    /// <summary>
    /// Expected every frame from outside; index spaces gauges 20 depth units apart so overlapping
    /// gauges sort consistently.
    /// </summary>
    public void UpdatePosition(Vector3 pos3d, int index)
    {
        pos3d += _offset3DPosition;
        // The 3D point is clamped, x to at least 0.35 and z to at most 6.5, before projection to
        // GUI space, and z is zeroed for the 2D layer.
        pos3d.x = Mathf.Max(pos3d.x, 0.35f);
        pos3d.z = Mathf.Min(pos3d.z, 6.5f);
        Vector3 posGui = SingletonMonoBehaviour<CameraManager>.Instance.GetPositionWorldToGui(pos3d);
        posGui.z = 0;
        cachedTransform.position = posGui;

        if (_balloon != null)
        {
            _balloon.UpdatePosition(cachedTransform.localPosition);
        }

        int depth = _myBehavior._type.IsPlayer() ? _depthPlayer : _depthEnemy;
        // Example: an enemy at index 2 adds -20000 + 40 to each widget's original depth.
        depth += index * 20;
        for (int i = 0; i < _widgetList.Length; i++)
        {
            if (_widgetList[i] != null)
            {
                _widgetList[i].depth = _widgetDepth[i] + depth;
            }
        }
    }

    /// <summary>
    /// hp is a percentage, compared against _currentHP. Negative values become 0. The label target
    /// is refreshed from the absolute HP even when the percentage is unchanged.
    /// </summary>
    public void SetHPGage(int hp)
    {
        hp = Mathf.Max(hp, 0);

        if (_hpValue != null)
        {
            _hpValueTarget = _myBehavior._param.hp;
            _hpValueAdd = (_hpValueTarget - _hpValueCurrent) * 3;
        }

        if (_currentHP == hp) 
        {
            return;
        }

        float add = (float)0;

        // On a hit the HP bar drops at once and a 1 s delay starts, unless a delay is already
        // running, so rapid hits do not extend it.
        if (hp < _currentHP)
        {
            SetHPScale(hp);
            add = _currentHP - hp;
            if (_animHPCounter <= 0f)
            {
                _animHPCounter = 1f;
            }
        }
        else
        {
            // On a heal the trailing bar is pulled down to the old HP so both bars grow together,
            // with no delay.
            _currentDamage = _currentHP;
            SetDamageScale(_currentDamage);

            add = hp - _currentHP;
            _animHPCounter = 0f;
        }

        _gaugeAnimSpeed = add * 5f;
        _currentHP = hp;
        _animateGage = true;
    }

    /// <summary>
    /// val is a percentage. Example: 150 fills the normal bar to 1 and the Over bar to 0.5, and 250
    /// clamps the Over bar at 1.
    /// </summary>
    private void SetHPScale(float val)
    {
        if (_hpGauge == null)
        {
            return;
        }

        float normalHP = 0.01f * val;
        float overHP = WcMath.Clamp(normalHP - 1f, 0f, 1f);
        normalHP = Mathf.Min(normalHP, 1f);

        Vector3 scGauge = _hpGauge.localScale;
        scGauge.x = normalHP;
        _hpGauge.localScale = scGauge;

        if (_hpOverGauge != null)
        {
            Vector3 scOverGauge = _hpOverGauge.localScale;
            scOverGauge.x = overHP;
            _hpOverGauge.localScale = scOverGauge;
        }
    }

    /// <summary>
    /// Same mapping as SetHPScale, applied to the trailing damage bar.
    /// </summary>
    private void SetDamageScale(float val)
    {
        if (_damageGauge == null)
        {
            return;
        }

        float normalGauge = 0.01f * val;
        float overGauge = WcMath.Clamp(normalGauge - 1f, 0f, 1f);
        normalGauge = Mathf.Min(normalGauge, 1f);

        Vector3 scGauge = _damageGauge.localScale;
        scGauge.x = normalGauge;
        _damageGauge.localScale = scGauge;

        if (_damageOverGauge != null)
        {
            Vector3 scOverGauge = _damageOverGauge.localScale;
            scOverGauge.x = overGauge;
            _damageOverGauge.localScale = scOverGauge;
        }
    }

    public void SetActiveTimer(bool active)
    {
        if (_nullTimer != null)
        {
            _nullTimer.SetActive(active);
        }
    }

    /// <summary>
    /// Uses activeInHierarchy, so it returns false while the whole gauge is inactive even if the
    /// timer is set active.
    /// </summary>
    public bool IsActiveTimer()
    {
        if (_nullTimer != null)
        {
            return _nullTimer.activeInHierarchy;
        }

        return false;
    }

    /// <summary>
    /// The on clip plays only when the timer was inactive. Disabling plays the off clip but leaves
    /// the object active.
    /// </summary>
    public void SetEnableTimer(bool enable)
    {
        if (_nullTimer == null)
        {
            return;
        }

        if (enable)
        {
            if (!_nullTimer.activeSelf)
            {
                _nullTimer.SetActive(true);
                _nullTimer.GetComponent<Animation>().Play("Btl_SummonTimer_on");
            }
        }
        else
        {
            _nullTimer.GetComponent<Animation>().Play("Btl_SummonTimer_off");
        }
    }

    public void SetTimerRecover()
    {
        if (_nullTimer == null)
        {
            return;
        }

        _nullTimer.GetComponent<Animation>().Play("Btl_StatusGauge_recovery");
    }

    /// <summary>
    /// The main fill uses min(time, _prevTime), while the recover fill shows the actual time. The
    /// label uses floor(time + 0.99), so 4.2 shows 5 and 0 shows 0.
    /// </summary>
    public void SetTimer(float time, float max, bool init = false)
    {
        float tmp = time;
        if (init)
        {
            _prevTime = time;
        }

        if (_prevTime < time)
        {
            tmp = _prevTime;
        }

        if (_timerLabel != null)
        {
            int max_floor = Mathf.FloorToInt(time + 0.99f);
            _timerLabel.text = max_floor.ToString();
        }

        if (_timerGauge != null)
        {
            _timerDamageTarget = tmp / max;
            _timerGauge.fillAmount = _timerDamageTarget;

        }
        if (_timerRecoverGauge != null)
        {
            _timerRecoverGauge.fillAmount = time / max;
        }

        // At full time the trailing bar is reset to full and its base drain rate becomes 1/max per
        // second.
        if (time == max)
        {
            _timerDamageTmp = 1f;
            _timerDamageTarget = 1f;
            _timerDamageSpeed = 1f / max;
        }

        if (time <= _prevTime)
        {
            _prevTime = time;
        }
    }

    /// <summary>
    /// The small-damage clip is skipped when the timer fill is already zero. The wait is always
    /// restarted, delaying the trailing bar's faster drain.
    /// </summary>
    public void ResetDamageTimer()
    {
        if (_timerDamageTarget != 0f)
        {
            _rootAnim.Rewind();
            _rootAnim.Play("Btl_StatusGauge_Damage_S");
        }
        _timerDamageWait = timeDamageDispTime;
    }

    /// <summary>
    /// Has no effect for player characters. The cursor is created lazily and hidden, and _cursorOut
    /// records whether an In clip is needed before it is shown again.
    /// </summary>
    public void SetCursor(bool enable, bool apeal = false)
    {
        if (_myBehavior._type.IsPlayer())
        {
            return;
        }

        if (_cursor == null)
        {
            _cursor = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetCursor2D);
            _cursor.SetActive(false);
            _cursorOut = true;
        }

        if (_cursor != null)
        {
            // Places the cursor at the top of the model: the bounds radius is turned upward and
            // rotated about X by the character manager's rotation, then projected to GUI space.
            Vector3 posWorld = _myBehavior._transform.position;
            float radius = _myBehavior._material.GetBoundsRadius();
            Vector3 posOffset = new Vector3(0f, radius, 0f);
            Quaternion rotate = Quaternion.AngleAxis(SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate, new Vector3(1f, 0f, 0f));
            posWorld += rotate * posOffset;

            Transform t = _cursor.transform;

            Vector3 posGui = SingletonMonoBehaviour<CameraManager>.Instance.GetPositionWorldToGui(posWorld);
            posGui.z = 0f;
            t.position = posGui;

            if (enable)
            {
                // In is followed by a queued Loop, played only when the cursor was out, so
                // repeated enable calls do not restart it.
                if (_cursorOut)
                {
                    _cursor.SetActive(enable);
                    Animation anim = _cursor.GetComponent<Animation>();
                    anim.Play("TargetCursor_In");
                    anim.PlayQueued("TargetCursor_Loop");
                    _cursorOut = false;
                }
            }
            else
            {
                // While the gauge is inactive the cursor is hidden at once; otherwise the Apeal or
                // Out clip plays, and both mark the cursor as out.
                if (!gameObject.activeInHierarchy)
                {
                    ClearCursor();
                }
                else if (apeal && !_cursorOut)
                {
                    Animation anim = _cursor.GetComponent<Animation>();
                    anim.Play("TargetCursor_Apeal");
                    _cursorOut = true;
                }
                else if (!_cursorOut)
                {
                    Animation anim = _cursor.GetComponent<Animation>();
                    anim.Play("TargetCursor_Out");
                    _cursorOut = true;
                }
            }
        }
    }

    private void ClearCursor()
    {
        if (_cursor != null)
        {
            _cursor.SetActive(false);
            _cursorOut = true;
        }
    }

    //属性や攻撃アップ等の怪物の能力を表記
    public void SetExtraDescription(int attackFlag, bool isAtkDown, bool isSpdDown)
    {
        // Only non-boss enemies qualify, and the gauge must be active because Unity cannot start a
        // coroutine on an inactive object.
        if (_myBehavior._type.IsEnemy() && !_myBehavior.IsBoss() && cachedGameObject.activeInHierarchy) {
            StartCoroutine(StartExtraDescription(attackFlag, isAtkDown, isSpdDown));
        }
    }

    /// <summary>
    /// Waits until the wave cut-in ends, shows the description until its animation stops, then
    /// destroys it.
    /// </summary>
    private IEnumerator StartExtraDescription(int attackFlag, bool isAtkDown, bool isSpdDown)
    {
        while (!SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().IsEndWaveCutIn())
        {
            yield return null;
        }

        var obj = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<InterfaceManager>.Instance._objExtraDescription);
        var spr = obj.transform.FindChild("Sprite").GetComponent<UISprite>();

        //addスキル
        if (attackFlag > 0)
        {
            CharaStatus.StatusType statType = CharaStatus.StatusType.None;
                        
            //debuff
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Poison))        statType = CharaStatus.StatusType.Poison;
            // Each later matching flag overwrites the earlier one; for example, Poison together
            // with Stun shows Stun.
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Wound))         statType = CharaStatus.StatusType.Wound;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Crackup))       statType = CharaStatus.StatusType.Crackup;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Slow))          statType = CharaStatus.StatusType.Slow;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Blind))         statType = CharaStatus.StatusType.Blind;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Silent))        statType = CharaStatus.StatusType.Silent;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.Stun))          statType = CharaStatus.StatusType.Stun;
            if (Constants.GetAttackFlag(attackFlag, AttackFlag.DeathCount))    statType = CharaStatus.StatusType.DeathCount;

            spr.spriteName = CharaStatus.GetMessageSpriteName(statType);
        }
        else if (isAtkDown) {
            spr.spriteName = "btl_gui_hp_status13_Attackdown";
        }
        else if(isSpdDown) {
            spr.spriteName = "btl_gui_hp_status14_Speeddown";
        }

        spr.MakePixelPerfect();

        var anim = obj.GetComponent<Animation>();
        while (anim.isPlaying) {
            yield return null;
        }

        Destroy(obj);
        
    }
    
    /// <summary>
    /// The text is created at the gauge position but only queued; Update shows it. The root
    /// reaction clip plays even when damage display is off.
    /// </summary>
    public void SetDamageText(int num, string txt, Color col, bool isBig, TxtDamage.eMoveType type)
    {
        if (Singleton<BattleOptionManager>.Instance.DispDamage)
        {
            GameObject root = cachedGameObject;
            GameObject obj = NGUITools.AddChild(root, SingletonMonoBehaviour<InterfaceManager>.Instance._objTextDamage);
            TxtDamage txt2 = obj.GetComponent<TxtDamage>();
            Vector3 pos = cachedTransform.position;
            Transform t = txt2.transform;
            t.position = pos;
            txt2.SetDamageTxt(num, txt, col, isBig, type);
            _damageQueue.Enqueue(txt2);
        }

        if (_myBehavior._type.IsEnemy() && !_myBehavior.IsMiddleOrBigBoss())
        {
            SetDisp(true);
        }

        string anime = "Btl_StatusGauge_";
        if (_myBehavior.IsAlive())
        {
            anime += (isBig ? "Damage_L" : "Damage_S");
        }
        else
        {
            anime += "Dead";
        }
        _rootAnim.Rewind();
        _rootAnim.Play(anime);
    }

    public void SetStatusText(CharaStatus.StatusType type, CharaStatus.StatusType protectType = CharaStatus.StatusType.None)
    {
        if (type == CharaStatus.StatusType.None)
        {
            return;
        }

        // Past 10 entries, the first not-yet-started message is dropped, so the list stays within
        // 11. The break is required because removing from a LinkedList during foreach invalidates
        // the enumerator.
        if (_statuses.Count > 10)
        {
            foreach (StatusMessage status in _statuses)
            {
                if (!status.IsStarted())
                {
                    Destroy(status.gameObject);
                    _statuses.Remove(status);
                    break;
                }
            }
        }

        GameObject root = cachedGameObject;
        GameObject obj = NGUITools.AddChild(root, SingletonMonoBehaviour<InterfaceManager>.Instance._objStatusMessage);
        StatusMessage msg = obj.GetComponent<StatusMessage>();
        msg.SetStatus(type, protectType);
        _statuses.AddLast(msg);
    }

    /// <summary>
    /// Parented under the shared status gauge root, not this gauge, and placed 100 units below it;
    /// this method keeps no reference to it.
    /// </summary>
    public void SetMissText()
    {
        GameObject root = SingletonMonoBehaviour<InterfaceManager>.Instance._nullStatusGauge;
        GameObject obj = NGUITools.AddChild(root, SingletonMonoBehaviour<InterfaceManager>.Instance._objMissMessage);

        Vector3 pos = cachedTransform.position;
        obj.transform.position = pos;

        Transform t = obj.transform;
        t.SetLocalPositionY(t.localPosition.y - 100f);
    }

    /// <summary>
    /// Shares the root used by SetMissText and passes the character side to ChainMessage.Show.
    /// </summary>
    public void SetChainText(JobType jobType, int weaponId, ChainMessage.HitType hitType)
    {
        GameObject root = SingletonMonoBehaviour<InterfaceManager>.Instance._nullStatusGauge;
        GameObject obj = NGUITools.AddChild(root, SingletonMonoBehaviour<InterfaceManager>.Instance._objChainMessage);
        ChainMessage msg = obj.GetComponent<ChainMessage>();

        Vector3 pos = cachedTransform.position;
        msg.cachedTransform.position = pos;

        msg.Show(jobType, weaponId, hitType, _myBehavior._type);
    }

    public Vector3 GetOffset3DPosition()
    {
        return _offset3DPosition;
    }
}
