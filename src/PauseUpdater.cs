/*
 * Steps registered animation states, particle systems and UV animations by a pause-aware clock
 * instead of their own timers. Start arms a run; each Update adds PauseManager.GetDeltaTime to the
 * raw clock and, once the delay has passed, drives every target from the speed-scaled elapsed
 * time. While the run lasts, UV animations and particle life controllers are held out of their
 * automatic mode. Once elapsed time passes the finish time they are handed back, the lists are
 * cleared and IsFinished turns true.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseUpdater
{
    private float _time = 0.0f;
    private float _startTime = 0.0f;
    private float _finishTime = 0.0f;
    /// <summary>
    /// Last speed-scaled elapsed value, so each Update steps particles only by the change since the
    /// previous tick.
    /// </summary>
    private float _prevTime = 0.0f;
    private float _speed = 0.0f;
    private List<UVScroll> _uvAnimes = new List<UVScroll>();
    private List<NGUIUVAnimation> _uiUvAnimes = new List<NGUIUVAnimation>();
    private List<ParticleSystem> _particles = new List<ParticleSystem>();
    private List<AnimationState> _animStates = new List<AnimationState>();
    private List< BattleEffectParticleLifeCtrl> _particleCtrls = new List<BattleEffectParticleLifeCtrl>();

    /// <summary>
    /// Starts true so Update does nothing until Start is called.
    /// </summary>
    private bool _isFinished = true;

    public float PrevTime
    {
        get { return _prevTime; }
    }

    /// <summary>
    /// The finish time is compared with scaled elapsed time, not raw time: with time 2, delay 0.5
    /// and speed 2, the run ends once the raw clock passes 1.5.
    /// </summary>
    public void Start( float time, float delayTime = 0.0f, float speed = 1.0f )
    {
        _isFinished = false;
        _time = 0.0f;
        _startTime = delayTime;
        _finishTime = time;
        _prevTime = 0.0f;
        _speed = speed;
    }

    public void SetTime( float time )
    {
        _time = time;
        _prevTime = time;
    }

    public float GetTime()
    {
        return _time;
    }

    public void AddAnime( AnimationState animState )
    {
        if ( animState != null )
        {
            _animStates.Add( animState );
        }
    }

    /// <summary>
    /// Includes inactive child particle systems; the life controller is looked up on the root
    /// object only.
    /// </summary>
    public void AddParticles( GameObject effect )
    {
        if ( effect != null )
        {
            _particles.AddRange( effect.GetComponentsInChildren<ParticleSystem>( true ) );
            BattleEffectParticleLifeCtrl ctrl = effect.GetComponent<BattleEffectParticleLifeCtrl>();
            if ( ctrl != null )
            {
                _particleCtrls.Add( ctrl );
            }
        }
    }

    public void AddUvAnime( NGUIUVAnimation uvAnime )
    {
        if ( uvAnime != null )
        {
            _uiUvAnimes.Add( uvAnime );
        }
    }
    public void AddUvAnime( UVScroll uvAnime )
    {
        if ( uvAnime != null )
        {
            _uvAnimes.Add( uvAnime );
        }
    }

    public void Clear()
    {
        _animStates.Clear();
        _particles.Clear();
        _particleCtrls.Clear();
        _uvAnimes.Clear();
        _uiUvAnimes.Clear();
    }

    public bool IsFinished()
    {
        return _isFinished;
    }

    public float Elapsed()
    {
        // Negative during the delay, but Update returns before using it then.
        float elapsed = _speed * ( _time - _startTime );
        return elapsed;
    }

    public void Update()
    {
        if ( _isFinished )
        {
            return;
        }

        _time += PauseManager.GetDeltaTime();

        if ( _time < _startTime )
        {
            return;
        }

        float currentTime = Elapsed();

        float deltaTime = currentTime - _prevTime;

        _prevTime = currentTime;

        foreach ( AnimationState animState in _animStates )
        {
            // Zero-speed states keep their time; otherwise elapsed 1.5 at speed 0.5 gives a clip
            // time of 0.75.
            if( animState.speed != 0 )
            {
                animState.time = currentTime * animState.speed;
            }
        }

        foreach ( var particleCtrl in _particleCtrls )
        {
            if ( particleCtrl != null )
            {
                particleCtrl._isAuto = false;
            }
        }

        foreach ( ParticleSystem particle in _particles )
        {
            if ( particle != null )
            {
                // Simulate without restart advances each system by this tick's delta, and
                // startDelay is reduced by the same amount.
                particle.startDelay -= deltaTime;
                particle.Simulate( deltaTime, false, false );
                particle.Play( true );
            }
        }

        foreach ( UVScroll uvAnime in _uvAnimes )
        {
            uvAnime.isPausable = true;
        }

        foreach ( NGUIUVAnimation uvAnime in _uiUvAnimes )
        {
            uvAnime.isAuto = false;
        }

        // Strict comparison: a run whose elapsed time exactly equals the finish time takes at
        // least one more tick.
        if ( currentTime > _finishTime )
        {
            foreach ( UVScroll uvAnime in _uvAnimes )
            {
                uvAnime.isPausable = false;
            }

            foreach ( NGUIUVAnimation uvAnime in _uiUvAnimes )
            {
                uvAnime.isAuto = true;
            }

            foreach ( BattleEffectParticleLifeCtrl ctrl in _particleCtrls )
            {
                ctrl._isAuto = true;
            }

            Clear();
            _isFinished = true;
        }
    }
}
