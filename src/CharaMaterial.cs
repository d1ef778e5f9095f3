/*
 * Drives a character body's per-frame look: tints for heal and status modes, a fading damage aura,
 * shaking, blinking, turning to face, and keeping the shadow's x on the body. Initialize must run
 * before Update and the setters, because it collects the transform, renderer arrays, shadow and
 * starting facing that they use. Heal outranks the other modes. When Heal ends, SetNextMode picks
 * Frozen, then Blind, then Provoke from the behavior's state. Facing is kept in quarter turns,
 * where yaw in degrees is 135 + 90 × value, wrapped to the range -2..2.
 */
using UnityEngine;

public class CharaMaterial : MonoBehaviour
{
    /// <summary>
    /// Last value passed to SetDepth; ResetCharaMaterial sets it back to 0.
    /// </summary>
    public int Depth
    {
        get { return _depth; }
    }

    /// <summary>
    /// Stores the colour and applies it at once with alpha forced to 1. Blind mode dims from this
    /// stored value, and SetNextMode and ResetCharaMaterial restore it.
    /// </summary>
    public Color BaseColor
    {
        set
        {
            _baseColor = value;
            SetBaseColor( _baseColor );
        }
    }

    private Transform               _myTransform;					//自身のトランスフォーム
    /// <summary>
    /// Skinned body renderers, including inactive ones. Tint, aura, depth and visibility are all
    /// written to these.
    /// </summary>
    private SkinnedMeshRenderer[]   _rendererList;					//メッシュのレンダー格納先。
    /// <summary>
    /// Non-skinned mesh renderers under the same body. Only visibility and depth are written to
    /// them.
    /// </summary>
    private MeshRenderer[]          _weaponRendererList;
    private Transform               _shadow;
    private Transform               _shadowRoot;
    /// <summary>
    /// Copied in Initialize from whichever work record has a body. If neither has one, both radii
    /// stay 0.
    /// </summary>
    private float                   _orgBoundRadius     = 0.0f;
    private float                   _newBoundRadius     = 0.0f;

    private CharaBehavior           _myBehavior         = null;             //キャラの行動管理。

    private MatMode                 _matMode            = MatMode.None;     //マテリアルモード。
    /// <summary>
    /// Seconds since the current material mode began, advanced with PauseManager's delta time.
    /// </summary>
    private float                   _modeCount          = 0;                //モードカウント。

    /// <summary>
    /// Seconds of damage aura left. SetDamage starts it at 0.4, above the 0.3 maximum, so the fade
    /// holds at its start for the first 0.1 s.
    /// </summary>
    private float                   _dmgCount           = 0;                //ダメージ演出カウント。
    private float                   _dmgCountMax;                           //ダメージ演出最大カウント。

    private bool                    _isVisible          = true;             //表示非表示フラグ。
    /// <summary>
    /// Set to 0.1 s by SetVisible. When it runs out, UpdateBlink writes _isVisible again to the
    /// first body renderer, but only while not blinking.
    /// </summary>
    private float                   _visibleTimer       = 0;                //非表示にした後の時間。モデルの更新の為に後で非表示。

    private bool                    _isBlink            = false;            //点滅しているか。
    private float                   _blinkTimer         = 0;                //点滅タイマー。

    private float                   _directionSpeed     = 1.0f;             //向きを変えるスピード。
    /// <summary>
    /// Eased facing in quarter turns that drives the rotation. For example, 1 gives 225° and 0
    /// gives 135°.
    /// </summary>
    private float                   _directionCurrent;                      //正面向きの現在値。
    /// <summary>
    /// Facing that _directionCurrent eases toward, in the same units.
    /// </summary>
    private float                   _directionTarget;                       //正面向きの目標値。
    /// <summary>
    /// Secondary facing that leads _directionCurrent by half a unit (45°) while standing. It is
    /// only read through GetRealDirection.
    /// </summary>
    private float                   _directionReal;                         //実際の振り向きの現在値。

    private ShakeMode               _shakeMode          = ShakeMode.None;   //振動モード。
    private float                   _shakeCount         = 0;                //振動カウンタ。
    /// <summary>
    /// Total one-shot shake time, used to scale the amplitude down as the shake runs out.
    /// </summary>
    private float                   _shakeCountMax      = 0;

    private float                   _shakeScale         = 1.0f;             //振動スケール。
    /// <summary>
    /// Rest position that shake offsets are added to and that is written back when a shake ends.
    /// </summary>
    private Vector3                 _shakeDefPos;                           //振動直前の位置。

    private Color                   _baseColor          = Color.white;      //基本色。

    private int                     _depth              = 0;

    //===============================
    void Awake()
    {
        // Divisor for the damage fade. It stays fixed, while SetDamage starts the timer at 0.4.
        _dmgCountMax    = 0.3f;
        _matMode        = MatMode.None;
        _isVisible      = true;
        _visibleTimer   = 0;
        _isBlink        = false;
        _shakeMode      = ShakeMode.None;
        _shakeDefPos    = Vector3.zero;
    }

    //===============================
    /** 起動時初期化。 */
    public void Initialize( CharaBehavior cb )
    {
        _myBehavior = cb;

        _myTransform = cb._bodyTransform;

        // Live work is preferred, with hero work as the fallback.
        if ( cb._liveWork._body != null )
        {
            _orgBoundRadius = cb._liveWork._radiusOrg;
            _newBoundRadius = cb._liveWork._radius;
        }
        else
        if ( cb._heroWork._body != null )
        {
            _orgBoundRadius = cb._heroWork._radiusOrg;
            _newBoundRadius = cb._heroWork._radius;
        }

        // Captured before any shake so the body can return here.
        _shakeDefPos = _myTransform.localPosition;

        _rendererList = _myTransform.GetComponentsInChildren< SkinnedMeshRenderer >( true );
        _weaponRendererList = _myTransform.GetComponentsInChildren<MeshRenderer>(true);
        // Looked up by name and may be missing. UpdateShadow and SetActiveShadow both skip a null
        // shadow.
        _shadow = cb._transform.FindChild( "shadow_chara" );

        // The body's first child is the point the shadow follows along x.
        _shadowRoot = cb._bodyTransform.GetChild( 0 );
        InitDirection( cb._type );

    }

    /** リセット時初期化。 */
    public void ResetCharaMaterial( bool isResetMode )
    {
        // With false, the current mode, blink and shake mode are kept, but their counters restart.
        if ( isResetMode )
        {
            _matMode = MatMode.None;
            _isBlink = false;
            _shakeMode = ShakeMode.None;
        }
        _modeCount = 0;

        _dmgCount = 0;

        _isVisible = true;
        _visibleTimer = 0;
        _blinkTimer = 0;

        _shakeCount = 0;
        _shakeCountMax = 0;
        _shakeScale = 1.0f;
        // Takes the current local position as the new rest position for shaking.
        _shakeDefPos = _myTransform.localPosition;
        _depth = 0;

        // Writes neutral visuals to the materials: base colour, no added colour, aura off.
        SetBaseColor( _baseColor );
        SetAddColor( Color.black );
        SetEnableAura( false );
    }

    //===============================
    /* 初回更新。*/
    void Start()
    {
        SetBaseColor( _baseColor );
    }

    //===============================
    void Update()
    {
        // Colour runs before blink, so while blinking, UpdateBlink's added colour replaces
        // UpdateColor's in the same frame.
        UpdateColor();
        UpdateDamage();

        // Facing only follows movement while the character is alive and the battle is running. The
        // rotation is still applied below in every case.
        if ( _myBehavior != null
        && _myBehavior.IsAlive()
        && BattleManager.Instance.IsBattleTime() )
        {
            if ( IsWalk() )
            {
                // This job has two facings only: moving left (x < 0) gives 1, the player side, and
                // any other move gives 0.
                if ( _myBehavior._param.jobType == JobType.Meta )
                {
                    float dir = (_myBehavior._move._moveDirection.x < 0) ? 1 : 0;
                    SetCurrentDirection( dir, false );
                }
                else
                {
                    // Converts the move direction's angle, measured against (1,0,-1), into quarter
                    // turns. Passing true keeps the real facing from getting the standing
                    // half-unit lead.
                    float dir = WcMath.GetAngleY( _myBehavior._move._moveDirection, new Vector3( 1, 0, -1 ) );
                    float d = (-dir / 90.0f);
                    SetCurrentDirection( d, true );
                }
            }
            else
            {
                // Standing keeps easing toward the stored target, with the real facing leading by
                // half a unit.
                SetCurrentDirection( _directionTarget, false );
            }
        }
        UpdateDirection();
        UpdateShake();
        UpdateBlink();
        UpdateShadow();
    }

    //===============================
    private bool IsWalk()
    {
        CharaMotionType state = _myBehavior.GetMotion();
        // Counts as walking only if the motion is a walk and movement actually happens: no
        // MoveShot ability, no backward animal walk, not in rush-ready, and a move distance above
        // 0.
        return state.IsWalk()
        && !_myBehavior._ability.HasAbility( AbilitySkillType.MoveShot )
        && state != CharaMotionType.AnimalBackWalk
        && _myBehavior._rushRun != CharaBehavior.RushRun.RushReady
        && _myBehavior._move._moveDistance > 0;
    }

    //===============================
    /** 色を変える。*/
    private void UpdateColor()
    {
        switch ( _matMode )
        {
        // Green pulse |sin(π t)| × 0.5 over one second, peaking at t = 0.5 s. After that,
        // SetNextMode hands over to any remaining status.
        case MatMode.Heal:
            _modeCount += PauseManager.GetDeltaTime();
            if ( _modeCount < 1.0f )
            {
                float val = Mathf.Abs( Mathf.Sin( (Mathf.PI * _modeCount) ) );
                Color addCol = val * Color.green;
                addCol *= 0.5f;
                SetAddColor( addCol );
            }
            else
            {
                SetNextMode();
            }
            break;
        case MatMode.Provoke:
            _modeCount += PauseManager.GetDeltaTime();
            // Rises for 0.25 s, then holds half red until the mode is switched off. At t = 0.25
            // the pulse is sin(π/4) × 0.5 ≈ 0.35, so it jumps up to 0.5.
            if ( _modeCount < 0.25f )
            {
                float val = Mathf.Abs( Mathf.Sin( (Mathf.PI * _modeCount) ) );
                Color addCol   = val * Color.red;
                addCol *= 0.5f;
                SetAddColor( addCol );
            }
            else
            {
                Color addCol   = Color.red;
                addCol *= 0.5f;
                SetAddColor( addCol );
            }
            break;
        // Unlike the other modes, Blind scales the base colour instead of adding colour. It stays
        // at 0.2 × the base colour, and the first 0.25 s is darker still, at most about 0.14 ×.
        case MatMode.Blind:
            _modeCount += PauseManager.GetDeltaTime();
            if ( _modeCount < 0.25f )
            {
                float val = Mathf.Abs( Mathf.Sin( (Mathf.PI * _modeCount) ) );
                Color addCol   = val * _baseColor;
                addCol *= 0.2f;
                SetBaseColor( addCol );
            }
            else
            {
                Color addCol   = _baseColor;
                addCol *= 0.2f;
                SetBaseColor( addCol );
            }
            break;
        // Same timing as Provoke, using blue.
        case MatMode.Frozen:
            _modeCount += PauseManager.GetDeltaTime();
            if ( _modeCount < 0.25f )
            {
                float val = Mathf.Abs( Mathf.Sin( (Mathf.PI * _modeCount) ) );
                Color addCol   = val * Color.blue;
                addCol *= 0.5f;
                SetAddColor( addCol );
            }
            else
            {
                Color addCol   = Color.blue;
                addCol *= 0.5f;
                SetAddColor( addCol );
            }
            break;
        }
    }

    //===============================
    /** ダメージ時の演出。*/
    private void UpdateDamage()
    {
        // A timer at or below 0 means no damage fade is running.
        if ( _dmgCount <= 0 )
        {
            return;
        }

        _dmgCount -= PauseManager.GetDeltaTime();
        // When the timer crosses 0, the aura is switched off and the timer stays negative, so
        // later frames return early.
        if ( _dmgCount < 0 )
        {
            SetEnableAura( false );
            return;
        }
        // For example, 0.15 s left gives a range of 0.5, so _AuraPow is 0.375. Any time above 0.3
        // s clamps the range to 1, giving a power of 0.
        float range = Mathf.Min( 1.0f, _dmgCount / _dmgCountMax );

        foreach ( Renderer r in _rendererList )
        {
            if ( r == null )
            {
                continue;
            }
            foreach ( Material m in r.materials )
            {
                if ( m == null )
                {
                    continue;
                }
                m.SetFloat( "_AuraPow", 0.75f * (1.0f - range) );
            }
        }

    }

    //===============================
    /** 振動。*/
    private void UpdateShake()
    {
        switch ( _shakeMode )
        {
        case ShakeMode.OneShot:
            {
                // Uses Time.deltaTime, not PauseManager's delta time like the colour timers.
                _shakeCount -= Time.deltaTime;
                // A time of 0 or less ends the shake on the next update, before the division below
                // can run.
                if ( _shakeCount > 0.0f )
                {
                    Vector3 pos = _shakeDefPos;
                    // Linear decay: with scale 1 and half the time left, the amplitude is 0.05.
                    float per = (_shakeCount / _shakeCountMax);
                    float power = 0.1f * _shakeScale;
                    const float vibFast = 5000.0f;
                    const float vibSmall = 13000.0f;
                    const float vibSmallPow = 0.02f;

                    // Angles are in degrees per second of counter: 5000 is about 13.9 oscillations
                    // per second, plus a 2 % ripple at about 36.1 per second. One-shot shakes move
                    // along y.
                    pos.y += (power * per * Mathf.Sin( vibFast * Mathf.Deg2Rad * _shakeCount ));
                    pos.y += (power * per * vibSmallPow * Mathf.Sin( vibSmall * Mathf.Deg2Rad * _shakeCount ));

                    _myTransform.localPosition = pos;
                }
                else
                {
                    _myTransform.localPosition = _shakeDefPos;
                    _shakeMode = ShakeMode.None;
                }
                break;
            }
        // Continuous shake along x at constant amplitude. It has no end of its own and stops only
        // through SetShake(None), which restores the rest position.
        case ShakeMode.AllTime:
            {
                _shakeCount += Time.deltaTime;

                Vector3 pos = _shakeDefPos;
                float power = 0.1f * _shakeScale;
                const float vibFast = 5000.0f;
                const float vibSmall = 13000.0f;
                const float vibSmallPow = 0.02f;

                pos.x += (power * Mathf.Sin( vibFast * Mathf.Deg2Rad * _shakeCount ));
                pos.x += (power * vibSmallPow * Mathf.Sin( vibSmall * Mathf.Deg2Rad * _shakeCount ));

                _myTransform.localPosition = pos;
            }
            break;
        }
    }

    //===============================
    /** 点滅。*/
    private void UpdateBlink()
    {
        if ( _isBlink )
        {
            const float time = 0.5f;
            if ( InterfaceManager.Instance.GetBattleGUI().IsOpenPauseDialog() )
            {
                // While the pause dialog is open, the timer stays at 0, so no green is added.
                _blinkTimer = 0.0f;
            }
            else
            {
                float deltaTime = PauseManager.GetDeltaTime();
                // Clamping delta time to one period keeps the timer below 1.0, so the single
                // subtraction below brings it back into 0..0.5.
                if ( deltaTime > time ) { deltaTime = time; }
                _blinkTimer += deltaTime;
            }
            if ( _blinkTimer > time )
            {
                _blinkTimer -= time;
            }
            // One pulse per 0.5 s, peaking at 0.3 green at 0.25 s.
            float val = Mathf.Sin( (_blinkTimer / time) * Mathf.PI );
            SetAddColor( Color.green * 0.3f * val );
        }
        else if ( _visibleTimer > 0 )
        {
            _visibleTimer -= PauseManager.GetDeltaTime();
            if ( _visibleTimer <= 0 )
            {
                // Only the first body renderer is written again here.
                _rendererList[ 0 ].enabled = _isVisible;
            }
        }
    }

    private void UpdateShadow()
    {
        if ( _shadow != null && _shadowRoot != null )
        {
            // Only x follows the body, so the shadow keeps its own height and depth.
            _shadow.SetPositionX( _shadowRoot.position.x );
        }
    }
    //===============================
    /** 基本色設定。*/
    private void SetBaseColor( Color col )
    {
        foreach ( Renderer r in _rendererList )
        {
            if ( r == null )
            {
                continue;
            }
            foreach ( Material m in r.materials )
            {
                if ( m == null )
                {
                    continue;
                }
                Color c = col;
                // Alpha is always forced to 1, whatever colour is passed.
                c.a = 1;
                m.color = c;
            }
        }
    }

    /** 加算色設定。*/
    private void SetAddColor( Color col )
    {
        foreach ( Renderer r in _rendererList )
        {
            if ( r == null )
            {
                continue;
            }
            foreach ( Material m in r.materials )
            {
                if ( m == null )
                {
                    continue;
                }
                // Black adds nothing, which is how tints are cleared.
                m.SetColor( "_AddColor", col );
            }
        }
    }

    //===============================
    /** ダメージ振り替え時。*/
    public void SetDamage( bool isPoison )
    {
        _dmgCount = 0.4f;

        if ( _myBehavior != null )
        {
            // Sets the aura colour at once, and the next UpdateDamage frame takes over _AuraPow.
            SetEnableAura( true, isPoison );
        }
    }

    /** 振動設定。*/
    public void SetShake( ShakeMode mode, float time, float scale )
    {
        // Switching to None during an active shake puts the body back at its rest position.
        if ( mode == ShakeMode.None && _shakeMode != ShakeMode.None && _myTransform != null )
        {
            _myTransform.localPosition = _shakeDefPos;
        }
        _shakeMode = mode;
        switch( mode )
        {
        case ShakeMode.OneShot:
            {
                // The duration is stored twice: once as the countdown and once as the fade
                // divisor.
                _shakeCount = _shakeCountMax = time;
                _shakeScale = scale;
                break;
            }
        case ShakeMode.AllTime:
            {
                // The time argument is ignored, and the counter continues from its current value.
                _shakeScale = scale;
                break;
            }
        }
    }

    /** 振動モード取得。*/
    public ShakeMode GetShakeMode()
    {
        return _shakeMode;
    }

    //===============================
    /** 次のモードへ。*/
    private void SetNextMode()
    {
        // Reads the behavior's state in priority order Frozen, Blind, Provoke. Each SetX(true)
        // restarts that mode's pulse.
        _matMode = MatMode.None;
        if ( _myBehavior._status.IsFrozen() )
        {
            SetFrozen( true );
        }
        else
        if ( _myBehavior._status.IsBlind() )
        {
            SetBlind( true );
        }
        else
        if ( _myBehavior._provokeTarget != null )
        {
            SetProvoke( true );
        }

        // Clears any leftover tint, and the chosen mode paints again on the next UpdateColor.
        SetBaseColor( _baseColor );
        SetAddColor( Color.black );
    }

    //===============================
    /** 回復エフェクトON。*/
    public void SetHeal()
    {
        // Overrides any mode and restarts the pulse, even if healing is already running.
        _matMode = MatMode.Heal;
        _modeCount = 0;
    }

    /** 挑発ON/OFF。*/
    public void SetProvoke( bool enable )
    {
        // Ignored during Heal, both on and off. When Heal ends, SetNextMode reads the state again.
        if ( _matMode == MatMode.Heal )
        {
            return;
        }
        if ( enable )
        {
            _matMode = MatMode.Provoke;
        }
        else
        {
            // Turning off does not just clear the mode. It re-evaluates, so another active status,
            // or this one if it still holds, takes over.
            SetNextMode();
        }
        _modeCount = 0;
    }

    /** 暗闇ON/OFF。*/
    public void SetBlind( bool enable )
    {
        if ( _matMode == MatMode.Heal )
        {
            return;
        }
        if ( enable )
        {
            _matMode = MatMode.Blind;
        }
        else
        {
            SetNextMode();
        }
        _modeCount = 0;
    }

    public void SetFrozen( bool enable )
    {
        if ( _matMode == MatMode.Heal )
        {
            return;
        }
        if ( enable )
        {
            _matMode = MatMode.Frozen;
        }
        else
        {
            SetNextMode();
        }
        _modeCount = 0;
    }

    //===============================
    /** 表示フラグ設定。*/
    public void SetVisible( bool flag )
    {
        // Does nothing when the flag is unchanged. Otherwise it updates body and weapon renderers
        // and schedules one more write 0.1 s later.
        if ( _isVisible != flag )
        {
            foreach ( Renderer r in _rendererList )
            {
                if ( r == null )
                {
                    continue;
                }
                r.enabled = flag;
            }
            foreach ( Renderer r in _weaponRendererList)
            {
                if (r == null)
                {
                    continue;
                }
                r.enabled = flag;
            }
            _isVisible = flag;
            _visibleTimer = 0.1f;
        }
    }

    //===============================
    /** 正面の向きを初期化。*/
    public void InitDirection( CharaType type, bool halfFront = true )
    {
        if ( halfFront ) 
        {
            // Player type starts at 1 (225°) with real facing 1.5 (270°). Enemy starts at 0 (135°)
            // with real facing -0.5 (90°).
            _directionTarget= _directionCurrent = (type.IsPlayer()) ? 1.0f : 0.0f;
            _directionReal  = _directionTarget + ( (type.IsPlayer()) ? 0.5f : -0.5f );
        }
        else
        {
            // Without the half front, both facings jump to the full side view: 270° for player,
            // 90° for enemy.
            _directionTarget= _directionCurrent = _directionReal = (type.IsPlayer()) ? 1.5f : -0.5f;
        }
        UpdateDirection();
    }
    /** 正面の向きを初期化。*/
    public void InitDirection( Vector3 target )
    {
        // A target to the left gives player-side facing. Within 0.01 in x, nothing changes.
        float dir = (target.x - _myTransform.position.x);
        if ( Mathf.Abs( dir ) > 0.01f )
        {
            InitDirection( (dir < 0) ? CharaType.Player : CharaType.Enemy );
        }
    }

    /** 向きを更新。*/
    public void UpdateDirection()
    {
        // First tilts about x by the manager's shared angle, then applies the eased yaw from
        // _directionCurrent in that tilted frame.
        Quaternion quat = Quaternion.AngleAxis(
            SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate
            ,new Vector3(1.0f, 0.0f, 0.0f)
        );
        quat = quat * Quaternion.Euler( 0, GetFreeDirection(), 0 );
        _myTransform.localRotation = quat;
    }

    /** 振り向き計算。*/
    private void SetCurrentDirection( float target, bool move )
    {
        // Exponential easing. At 60 fps with speed 1, each frame covers about 8 % of the remaining
        // gap, capped at the whole gap.
        float spd   = Mathf.Min( Time.deltaTime * 5.0f * _directionSpeed, 1.0f );
        float dif   = target - _directionCurrent;
        float dif2  = Mathf.Abs( dif );
        // Turns the short way round: 4 units is 360°. For example, current -1.5 and target 1.5
        // give a difference of 3, which becomes -1, a 90° turn.
        if ( dif2 > 2.0f )
        {
            dif += ( dif > 0 ) ? -4.0f : 4.0f;
        }
        _directionCurrent += (dif * spd);
        if ( _directionCurrent > 2.0f ) { _directionCurrent -= 4.0f; }
        if ( _directionCurrent < -2.0f ) { _directionCurrent += 4.0f; }
        float realTarget    = target;
        // While standing, the real facing aims half a unit (45°) further toward its side.
        if ( move == false )
        {
            realTarget += IsPlayerDirection() ? 0.5f : -0.5f;
        }
        SetRealDirection( realTarget, dif );

        // Uses the gap measured before this step. Once the target is reached, any speed set by
        // SetDirectionSpeed reverts to 1.
        if ( dif2 < 0.001f )
        {
            _directionSpeed = 1.0f;
        }
        _directionTarget = target;
    }

    /** 振り向き計算。*/
    private void SetRealDirection( float target, float currentDif )
    {
        float spd   = Mathf.Min( Time.deltaTime * 5.0f * _directionSpeed, 1.0f );
        float dif   = target - _directionReal;
        float dif2  = Mathf.Abs( dif );
        if ( dif2 > 2.0f )
        {
            dif += ( dif > 0 ) ? -4.0f : 4.0f;
        }
        // When the main turn is more than half a unit, the real facing is made to rotate the same
        // way, even if that is the longer way round.
        if ( (dif > 0 && currentDif < 0 && currentDif < -0.5f)
        || (dif < 0 && currentDif > 0 && currentDif > 0.5f) )
        {
            dif = -dif;
        }
        _directionReal += (dif * spd);
        if ( _directionReal > 2.0f ) { _directionReal -= 4.0f; }
        if ( _directionReal < -2.0f ) { _directionReal += 4.0f; }

    }

    /** 向きを指定。*/
    public void SetDirection( CharaType type )
    {
        _directionTarget = ( type.IsPlayer() ) ? 1.0f : 0.0f;
    }

    /** 更新用目標向きを取得。*/
    public float GetDirectionTarget()
    {
        // Same degree mapping as GetFreeDirection, applied to the target.
        return 135.0f + (90.0f * _directionTarget);
    }

    /** 向きを指定。*/
    public void SetDirection( Vector3 target )
    {
        float dir = (target.x - _myTransform.position.x);
        if ( Mathf.Abs( dir ) > 0.01f )
        {
            SetDirection( (dir < 0) ? CharaType.Player : CharaType.Enemy );
        }
    }

    /** 向きを自由度を用いて指定。*/
    public void SetFreeDirection( Vector3 target, float offset )
    {
        float dirt  = WcMath.GetAngleY( target - _myTransform.position, new Vector3( 1, 0, -1 ) ) + offset;
        // The offset is in degrees and is added before converting with the same mapping used for
        // walking.
        _directionTarget = (-dirt / 90.0f);
    }

    /** 向きの更新スピードを設定。*/
    public void SetDirectionSpeed( float spd )
    {
        _directionSpeed = spd;
    }

    /** 向きを取得。*/
    public CharaType GetDirection()
    {
        return (IsPlayerDirection()) ? CharaType.Player : CharaType.Enemy;
    }

    /** 自由度を用いた向きを取得。*/
    public float GetFreeDirection()
    {
        return 135.0f + (90.0f * _directionCurrent);
    }

    /** リアルな向きを取得。*/
    public float GetRealDirection()
    {
        return 135.0f + (90.0f * _directionReal);
    }

    /** 向かせたい角度からの差分を取得。*/
    public float GetRealDirectionDiff()
    {
        if ( IsWalk() )
        {
            // Walking has no half-unit lead, so target and real facing compare directly.
            return Mathf.Abs( GetDirectionTarget() - GetRealDirection() );
        }
        else
        {
            // Standing removes the 45° lead. For example, player target 225 and real 270 give |225
            // − 270 + 45| = 0.
            float add = IsPlayerDirection() ? 45 : -45;
            return Mathf.Abs( GetDirectionTarget() - GetRealDirection() + add );
        }
    }

    /** プレイヤー向きかどうか。*/
    public bool IsPlayerDirection()
    {
        // Player side is a yaw of 180° exclusive up to 360°, that is, values from 0.5 to 2 plus
        // the wrapped range -2 to -1.5.
        return (_directionCurrent <= -1.5f)
        || (_directionCurrent > 0.5f);
    }

    /** 点滅フラグ。*/
    public void SetBlink( bool enable )
    {
        _isBlink = enable;
        if ( _isBlink )
        {
            _blinkTimer = 0.0f;
        }
        else
        {
            // Clears added colour. An active Heal, Provoke or Frozen mode paints its tint again on
            // the next UpdateColor.
            SetAddColor( Color.black );
        }
    }

    /** 再計算されたモデルの境界線の半径を取得。*/
    public float GetBoundsRadius()
    {
        return _newBoundRadius;
    }
    /** モデルの元の境界線半径を取得。 */
    public float GetOrgBoundsRadius()
    {
        return _orgBoundRadius;
    }

    /** オーラ表示のオン/オフ。*/
    public void SetEnableAura( bool enable, bool isPoison = false )
    {
        foreach ( Renderer r in _rendererList )
        {
            if ( r == null )
            {
                continue;
            }
            foreach ( Material m in r.materials )
            {
                if ( m == null )
                {
                    continue;
                }
                if ( enable )
                {
                    if ( isPoison )
                    {
                        // Poison gets a purple aura, and other damage gets red.
                        m.SetColor( "_AuraColor", new Color( 0.56f, 0.0f, 0.94f, 1.0f ) );
                    }
                    else
                    {
                        m.SetColor( "_AuraColor", Color.red );
                    }
                    m.SetFloat( "_AuraAdd", 0 );
                    m.SetFloat( "_AuraPow", 0.5f );
                }
                else
                {
                    // These values are the aura's resting state, also used by ResetCharaMaterial
                    // and the end of the damage fade.
                    m.SetColor( "_AuraColor", Color.gray );
                    m.SetFloat( "_AuraAdd", 1 );
                    m.SetFloat( "_AuraPow", 4.0f );
                }
            }
        }
    }

    /** 奥行き設定。 */
    public void SetDepth( int depth )
    {
        // Skips material writes when the depth is unchanged. Weapons get the same depth as the
        // body.
        if ( depth != _depth )
        {
            _depth = depth;
            foreach ( Renderer r in _rendererList )
            {
                if ( r == null )
                {
                    continue;
                }
                foreach ( Material m in r.materials )
                {
                    if ( m == null )
                    {
                        continue;
                    }
                    m.SetInt( "_Depth", depth );
                }
            }
            foreach (Renderer r in _weaponRendererList)
            {
                if (r == null)
                {
                    continue;
                }
                foreach (Material m in r.materials)
                {
                    if (m == null)
                    {
                        continue;
                    }
                    m.SetInt("_Depth", depth);
                }
            }
        }
    }

    /** 影を表示するかどうか */
    public void SetActiveShadow(bool active)
    {
        if (_shadow != null)
        {
            _shadow.gameObject.SetActive( active );
        }
    }

    //===============================
    //  キャラマテリアルモード。
    private enum MatMode
    {
        /// <summary>
        /// Only one material mode is active at a time. Heal blocks the status setters until it
        /// ends.
        /// </summary>
        None = 0,   // なし。
        Heal,       // 回復エフェクト。
        Provoke,    // 挑発。
        Blind,      // 暗闇。
        Frozen,     // 氷漬け。

    };
    /// <summary>
    /// OneShot decays along y over a set time. AllTime shakes along x at full strength until
    /// cleared.
    /// </summary>
    public enum ShakeMode
    {
        None = 0,   // なし。
        OneShot,    // 単発。
        AllTime,    // 通常時。
    }
}
