/*
 * Drives one character's skill animation: Initialize reads the motion list (index 0 pre, 1 loop, 2
 * post) and decides whether the skill charges, and Start begins either the charge or the attack.
 * Update must then be called each frame to advance charge timing, the post-motion switch and the
 * range and timer display. Effects named per motion index are spawned inactive and queued in
 * _delayEffects, then shown once their delay elapses. Attack timing scales clip lengths to the
 * configured motion time or by the attack slow rate. Terminate clears queued effects and the
 * charge effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkillMotion
{
    CharaBehavior _chara;														// キャラクタ
    SkillMotionList _motion;													// モーション情報
    float _motionTime;															// モーション時間

    float _preMotionTime;														// プレモーション時間
    float _loopMotionTime;														// ループモーション時間
    float _postMotionTime;														// ポストモーション時間
    float _attackMotionTime;													// 攻撃モーション時間

    float _hitMaxTime;															// スキル発動時間（チャージタイムを含む）
    float _hitTime;																// スキル発動時間（チャージタイムを含む）

    bool _isAutoDispRange;														// 自動的に範囲を表示するか
    float _chargeTime;															// チャージ時間
    float _chargeMaxTime;														// チャージ最大時間
    bool _isChargeFinished;														// チャージ完了判定
    bool _isAuto;																// 自動で行うかどうか
    Action _callback;															// コールバック

    /// <summary>
    /// Pairs a spawned, inactive effect with its remaining delay in seconds; UpdateEffect counts
    /// _time down and activates the object when it drops below zero.
    /// </summary>
    class DelayEffect
    {
        public float _time;
        public GameObject _effect;

        public DelayEffect(GameObject effect, float time)
        {
            _effect = effect;
            _time = time;
        }
    }
    List<DelayEffect> _delayEffects = new List<DelayEffect>();					// 遅延エフェクトリスト

    /// <summary>
    /// Returns the total computed by CalcHitTime (charge plus hit offset), not the remaining
    /// countdown in _hitTime; it is 0 until CalcHitTime runs.
    /// </summary>
    public float HitTime{
        get{
            return _hitMaxTime;
        }
    }

    /// <summary>
    /// True only when Initialize found a post motion at index 2 and chargeTime was positive.
    /// </summary>
    public bool IsCharge()
    {
        return _chargeMaxTime > 0;
    }

    public bool IsChargeFinished()
    {
        return _isChargeFinished;
    }

    /// <summary>
    /// Only sets the flag, so UpdateAutoMotion stops accumulating; neither the callback nor the
    /// attack motion runs and the charge effect is not stopped here.
    /// </summary>
    public void CancelCharge()
    {
        _isChargeFinished = true;
    }

    string[] skillMotion{
        get{
            return _motion.motion;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(
        CharaBehavior chara, 
        SkillMotionList motion,
        float motionTime,
        float chargeTime,
        bool isAutoDispRange = false)
    {
        _chara = chara;
        _motion = motion;
        _motionTime = motionTime;
        _chargeTime = 0;
        _hitTime = 0;
        _hitMaxTime = 0;
        _preMotionTime = 0;
        _loopMotionTime = 0;
        _postMotionTime = 0;
        _attackMotionTime = 0;
        _isChargeFinished = false;
        _isAutoDispRange = isAutoDispRange;
        _isAuto = false;

        // Without a post motion the charge time is added to the motion time instead; e.g.
        // motionTime 1.5 and chargeTime 0.5 give _motionTime 2 and no charge.
        if( _motion.motion.Length > 2 && !string.IsNullOrEmpty(_motion.motion[2]) ){
            // ポストモーションがある場合はチャージを行う
            _chargeMaxTime = chargeTime;
        }
        else{
            _motionTime = motionTime + chargeTime;
            _chargeMaxTime = 0;
        }

        // Hit time is precomputed here only when the range is shown automatically, because
        // UpdateRange counts it down; otherwise _hitTime stays 0.
        if( _isAutoDispRange ){
            CalcHitTime();
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void Terminate()
    {
        ClearDelayEffect();
        ClearCharge();
    }

    /// <summary>
    /// 開始
    /// </summary>
    public void Start(Action callback = null)
    {
        _callback = callback;

        // A charging skill starts only its charge motions and leaves the callback or attack to
        // UpdateAutoMotion; otherwise a supplied callback replaces the attack motion, else the
        // attack starts at once. _isAuto is set afterwards in every case.
        if( IsCharge() ){
            StartChargeMotion();
        }
        else if( _callback != null ){
            _callback ();
        }
        else{
            StartAttackMotion();
        }

        _isAuto = true;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
        // Delayed effects advance even before Start, while charge, post-motion and range updates
        // wait for _isAuto.
        UpdateEffect();
        if( _isAuto ){
            UpdateAutoMotion();
            UpdateRange();
        }
    }

    /// <summary>
    /// エフェクトを更新
    /// </summary>
    void UpdateEffect()
    {
        float deltaTime = Time.deltaTime;
        // Iterates backwards so RemoveAt does not skip entries; an entry whose time is already
        // negative is passed over and stays queued until ClearDelayEffect.
        for (int i = _delayEffects.Count - 1; i >= 0; i--) {
            DelayEffect effect = _delayEffects[i];
            if (effect._time >= 0) {
                effect._time -= deltaTime;
                if (effect._time < 0) {
                    effect._effect.SetActive(true);
                    _delayEffects.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// 自動モーションの更新
    /// </summary>
    void UpdateAutoMotion()
    {
        if( IsCharge() ){
            // チャージ
            if( !_isChargeFinished ){
                _chargeTime += Time.deltaTime;
                // StartCharge is called on every frame of the charge, not once.
                if (!_motion.charge_effect.IsNullOrEmpty()) {
                    _chara._effect.StartCharge(_motion.charge_effect);
                }
                // When the accumulated time reaches the maximum, the charge effect stops and the
                // callback runs in place of StartAttackMotion; the finished flag then blocks
                // further charge frames.
                if( _chargeTime >= _chargeMaxTime ){
                    _chara._effect.StopCharge();
                    if( _callback != null ){
                        _callback ();
                    }
                    else{
                        StartAttackMotion();
                    }
                    _isChargeFinished = true;
                }
            }
        }
        else{
            // モーション
            UpdatePostMotion();
        }
    }

    /// <summary>
    /// 範囲を更新
    /// </summary>
    void UpdateRange()
    {
        if (_isAutoDispRange ) {
            float preHitTime = _hitTime;
            _hitTime -= Time.deltaTime;
            // The skill range is shown once, on the frame the countdown crosses 1 second
            // remaining; e.g. 1.02 to 0.99 triggers it, later frames do not.
            if( 1 <= preHitTime && _hitTime < 1 ){
                _chara._range.DispRange(_chara._range._skillRange, _chara._transform.position, false, true );
            }
            // The gauge shows remaining time against the total, and its timer is switched off once
            // the countdown reaches zero, but only while it is active.
            if( _chara._statusGauge.IsActiveTimer() ){
                _chara._statusGauge.SetTimer(_hitTime, _hitMaxTime, false);
                if( _hitTime <= 0 ){
                    _chara._statusGauge.SetActiveTimer( false );
                }
            }
        }
    }

    /// <summary>
    /// チャージモーションを開始
    /// </summary>
    public void StartChargeMotion()
    {
        // Index 0 plays at once with its effect at speed 1; index 1 is queued after it, and its
        // effect delay is offset by GetAnimeLength() read at that point so it lines up with the
        // queued loop.
        if (_motion.motion.Length > 0 && !string.IsNullOrEmpty(_motion.motion[0])) {
            _chara._motion.SetSkillMotion(_motion.motion[0], 0, 0);
            StartEffect(0, 1);
        }

        if (_motion.motion.Length > 1 && !string.IsNullOrEmpty(_motion.motion[1])) {
            StartEffect(1, 1, _chara._motion.GetAnimeLength());
            _chara._motion.PlayQueuedAnime(_motion.motion[1], 0);
        }
    }

    /// <summary>
    /// チャージ後の攻撃モーションを開始
    /// </summary>
    public float StartChargeAttackMotion(float motionTime)
    {
        float totalTime = 0;
        string motionName = null;
        int index = -1;
        // The name is the last non-empty entry, but index ends as Length - 1 whichever entries are
        // empty; e.g. {"a","b",""} plays "b" and starts effect 2.
        foreach (string motion in _motion.motion) {
            if( !motion.IsNullOrEmpty()){
                motionName = motion;
            }
            index++;
        }
        if( !motionName.IsNullOrEmpty() ){
            _chara._motion.SetSkillMotion(motionName, motionTime, 0);
            // A motionTime of 0 means natural length scaled by the attack slow rate, e.g. a 2 s
            // clip at rate 1.5 returns 3; otherwise the given time is returned.
            if (motionTime == 0) {
                float slow = _chara._status.GetAttackSlowRate();
                totalTime = _chara._motion.GetAnimeLength() * slow;
            } else {
                totalTime = motionTime;
            }
        }
        // No effect is started when the list has one entry or none.
        if( index > 0 )
        {
            StartEffect( index, _chara._motion.GetAnimeSpeed() );
        }
        return totalTime;
    }

    /// <summary>
    /// 攻撃モーションを開始
    /// </summary>
    public float StartAttackMotion()
    {
        float totalTime = 0;
        float preMotionTotalTime = 0;
        float loopMotionTotalTime = 0;
        float postMotionTotalTime = 0;

        bool isPreMotion = ( skillMotion.Length > 0 && !skillMotion[0].IsNullOrEmpty() );
        bool isLoopMotion = ( skillMotion.Length > 1 && !skillMotion[1].IsNullOrEmpty() );
        bool isPostMotion = ( skillMotion.Length > 2 && !skillMotion[2].IsNullOrEmpty() );

        // A charging skill's attack uses only its last non-empty motion, treated as the pre
        // motion; loop and post times stay 0.
        if ( IsCharge() ) {
            string motionName = GetLastMotionName();
            isPreMotion = !motionName.IsNullOrEmpty();
            isLoopMotion = false;
            isPostMotion = false;
            preMotionTotalTime = _chara._motion.GetAnimeLength(motionName);
        } else {
            if (isPreMotion) {
                preMotionTotalTime = _chara._motion.GetAnimeLength(_motion.motion[0]);
            }
            if (isLoopMotion) {
                loopMotionTotalTime = _chara._motion.GetAnimeLength(_motion.motion[1]);
            }
            if (isPostMotion) {
                postMotionTotalTime = _chara._motion.GetAnimeLength(_motion.motion[2]);
            }
        }

        float aninmTotalTime = preMotionTotalTime + loopMotionTotalTime + postMotionTotalTime;
        // With a configured motion time the three parts are rescaled proportionally to fill it:
        // clips 0.5 + 1.0 + 0.5 = 2 s with _motionTime 1 give speed 2 and part times 0.25, 0.5,
        // 0.25. Otherwise each part is stretched by the attack slow rate.
        if (_motionTime != 0 && aninmTotalTime != 0) {
            // モーション時間とアニメーションの総再生時間が設定されている場合
            float speed = aninmTotalTime / _motionTime;
            _preMotionTime = preMotionTotalTime / speed;
            _loopMotionTime = loopMotionTotalTime / speed;
            _postMotionTime = postMotionTotalTime / speed;
            totalTime = _motionTime;
        } else {
            float slow = _chara._status.GetAttackSlowRate();
            _preMotionTime = preMotionTotalTime * slow;
            _loopMotionTime = loopMotionTotalTime * slow;
            _postMotionTime = postMotionTotalTime * slow;
            totalTime = aninmTotalTime * slow;
        }

        // Only the pre and loop motions start here; the post motion is switched in later by
        // UpdatePostMotion once elapsed time passes pre + loop.
        if (IsCharge()) {
            string motionName = GetLastMotionName();
            _chara._motion.SetSkillMotion(motionName, _preMotionTime, 0);
            int index = GetLastMotionIndex();
            StartEffect(index, _chara._motion.GetAnimeSpeed() );
        } else {
            if (isPreMotion) {
                _chara._motion.SetSkillMotion(skillMotion[0], _preMotionTime, 0);
                StartEffect(0, _chara._motion.GetAnimeSpeed() );
            }

            if (isLoopMotion) {
                _chara._motion.PlayQueuedAnime(skillMotion[1], _loopMotionTime);
                StartEffect(1, _chara._motion.GetAnimeSpeed(), _chara._motion.GetAnimeLength() );
            }
        }

        return totalTime;
    }

    /// <summary>
    /// ポストモーションを更新
    /// </summary>
    void UpdatePostMotion()
    {
        bool isPostMotion = ( skillMotion.Length > 2 && !skillMotion[2].IsNullOrEmpty() );
        if( !isPostMotion ){
            return;
        }

        float preAttackMotionTime = _attackMotionTime;
        _attackMotionTime += Time.deltaTime;
        float time = _preMotionTime + _loopMotionTime;
        // Fires on the single frame where the running attack time crosses pre + loop; e.g. with
        // pre 0.25 and loop 0.5, frames ending at 0.7 and 0.77 start the post motion on the
        // second. _attackMotionTime is reset only by Initialize, so this fires once per
        // initialization.
        if (preAttackMotionTime <= time && time < _attackMotionTime) {
            float fadeTime = IsCharge() ? 0.1f : 0;
            _chara._motion.SetSkillMotion(skillMotion[2], _postMotionTime, fadeTime);
            StartEffect(2, _chara._motion.GetAnimeSpeed() );
        }
    }

    /// <summary>
    /// モーションを開始
    /// </summary>
    public float StartMotion(int index, float motionTime, float fadeTime = 0)
    {
        // Returns 0 when the index has no motion name; the effect for the index is still
        // attempted, at the current animation speed.
        float totalTime = 0;
        string motionName = GetMotionName(index);
        if (!motionName.IsNullOrEmpty()) {
            _chara._motion.SetSkillMotion(motionName, motionTime, fadeTime);
            if (motionTime == 0) {
                float slow = _chara._status.GetAttackSlowRate();
                totalTime = _chara._motion.GetAnimeLength() * slow;
            } else {
                totalTime = motionTime;
            }
        }
        StartEffect(index, _chara._motion.GetAnimeSpeed() );
        return totalTime;
    }

    /// <summary>
    /// 最後のモーション の名前を取得
    /// </summary>
    string GetLastMotionName()
    {
        string motionName = null;
        foreach (string motion in _motion.motion) {
            if (!motion.IsNullOrEmpty()) {
                motionName = motion;
            }
        }
        return motionName;
    }

    /// <summary>
    /// 最後のモーション のインデックスを取得
    /// </summary>
    int GetLastMotionIndex()
    {
        // Returns 0 both when no entry is set and when only index 0 is.
        int index = 0;
        for (int i = 0; i < skillMotion.Length; i++) {
            if (!skillMotion[i].IsNullOrEmpty()) {
                index = i;
            }
        }
        return index;
    }

    /// <summary>
    /// モーション名を取得
    /// </summary>
    string GetMotionName(int index)
    {
        if (index >= 0 && index < _motion.motion.Length) {
            return _motion.motion[index];
        }
        return null;
    }

    /// <summary>
    /// エフェクトを開始
    /// </summary>
    void StartEffect(int index, float speed = 1, float offsetTime = 0)
    {
        // The delay is divided by playback speed: effect_time 0.6 with offset 0 at speed 2 waits
        // 0.3 s. The effect is deactivated right after creation so UpdateEffect can reveal it on
        // time.
        if (index >= 0 && index < _motion.effect.Length && !string.IsNullOrEmpty(_motion.effect[index])) {
            // エフェクトの作成
            GameObject effect = _chara._effect.StartEffect(_motion.effect[index], true, true);
            effect.SetActive(false);

            DelayEffect delayEffect = new DelayEffect(effect, ( _motion.effect_time[index] + offsetTime ) / speed);
            _delayEffects.Add(delayEffect);
        }
    }

    /// <summary>
    /// 攻撃演出のエフェクト名を取得
    /// </summary>
    public string GetLogicEffect(int index)
    {
        // Returns null for out-of-range indices or empty names.
        if (index >= 0 && index < _motion.effect.Length && !string.IsNullOrEmpty(_motion.logic_effect[index])) {
            return _motion.logic_effect[index];
        }
        return null;
    }

    /// <summary>
    /// チャージをクリア
    /// </summary>
    public void ClearCharge()
    {
        // _chara is null before Initialize, so Terminate can run on an uninitialized instance
        // without touching effects.
        if (_chara != null) {
            _chara._effect.StopCharge();
        }
    }

    /// <summary>
    /// 遅延エフェクトをクリア
    /// </summary>
    void ClearDelayEffect()
    {
        foreach (DelayEffect effect in _delayEffects) {
            // Entries still queued are those not yet fired; inactive ones are destroyed, and the
            // list is emptied in any case.
            if(!effect._effect.activeInHierarchy){
                GameObject.Destroy(effect._effect);
            }
        }
        _delayEffects.Clear();
    }

    /// <summary>
    /// Estimates when the hit lands: it sums clip lengths and, for the first clip found, adds the
    /// time of its ExecActionEvent event or its full length if there is none; a first event at time
    /// 0 lets the next clip count too. The offset is rescaled to _motionTime and the charge time is
    /// added: clips 1 and 2, event at 0.4, _motionTime 1.5 give 0.2, plus charge 1 gives 1.2.
    /// </summary>
    public void CalcHitTime()
    {
        float totalTime = 0;
        float hitTime = 0;
        if (IsCharge()) {
            string motionName = GetLastMotionName();
            AnimationClip clip = _chara._motion.GetAnimeClip(motionName);
            if (clip != null) {
                totalTime += clip.length;

                if( hitTime == 0 ){
                    bool existFunc = false;
                    foreach (AnimationEvent evt in clip.events) {
                        if( evt.functionName == "ExecActionEvent" ){
                            hitTime += evt.time;
                            existFunc = true;
                            break;
                        }
                    }
                    if( !existFunc ){
                        hitTime += clip.length;
                    }
                }

            }
        } else {
            foreach (string motionName in skillMotion) {
                if (!motionName.IsNullOrEmpty()) {
                    AnimationClip clip = _chara._motion.GetAnimeClip(motionName);
                    if (clip != null) {
                        totalTime += clip.length;

                        if( hitTime == 0 ){
                            bool existFunc = false;
                            foreach (AnimationEvent evt in clip.events) {
                                if( evt.functionName == "ExecActionEvent" ){
                                    hitTime += evt.time;
                                    existFunc = true;
                                    break;
                                }
                            }
                            if( !existFunc ){
                                hitTime += clip.length;
                            }
                        }

                    }
                }
            }
        }

        // With no clips found, _hitTime keeps its previous value and _hitMaxTime is set to it.
        if (totalTime != 0 ) {
            if( _motionTime != 0 ){
                hitTime = ( hitTime * _motionTime ) / totalTime;
            }
            _hitTime = _chargeMaxTime + hitTime;
        }
        _hitMaxTime = _hitTime;
    }
}
