/*
 * Drives one battle character as a Unity component. Each unpaused frame advances the alive and
 * invincibility timers, abilities, the AI, the summon gauge, job-specific logic and the status,
 * support, effect and move helpers, then refreshes the status gauge and drops targets that can no
 * longer be targeted. The AI is a list of AIPatternWork entries sorted by descending priority,
 * each stepping through a sequence of bhBase states, and a separate ex behavior overrides that
 * list while it is set. A hit runs Attack, then the target's Attacked, AttackedChangeStatus and
 * Down, then DamageEffect; summoning swaps between the live and hero body works.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zip;
using System.IO;

// キャラクターの行動を管理
public class CharaBehavior : MonoBehaviour
{
    /**====================================================================
    * class
    *====================================================================*/
    public class AIPatternWork
    {
        /// <summary>
        /// One AI entry: an ordered list of behaviors run one after another starting at
        /// _stateIndex. CheckNextAIPattern picks among entries by _priority, and UpdateAIPattern
        /// advances _stateIndex when the current state reports completion.
        /// </summary>
        public BattleAIPattern _pattern;
        public int _stateIndex;
        /// <summary>
        /// Remaining full runs of this entry. -1 means unlimited and 0 makes CheckAICondition
        /// refuse entry; UpdateAIPattern only decrements positive values, so a count of 3 allows
        /// exactly three complete passes.
        /// </summary>
        public int _count;
        /// <summary>
        /// Weight handed to WcMath.Lottery when several entries share the highest eligible
        /// priority.
        /// </summary>
        public int _odds;
        public int _priority;
        /// <summary>
        /// When false, CheckNextAIPattern stops scanning at the first non-base entry while this
        /// entry runs, so only _baseAI entries above it can take over.
        /// </summary>
        public bool _interrupted;
        /// <summary>
        /// Marks the fixed high-priority entries (MoveToTarget, DashShot, Rush, Reaction, Dead)
        /// that may preempt non-interruptible patterns.
        /// </summary>
        public bool _baseAI;
        /// <summary>
        /// Set by SetAIPattern when a base entry preempts this one; on re-entry the current state
        /// receives Continue = true and _continueState, which holds the mode of the state that took
        /// over.
        /// </summary>
        public bool _continue = false;
        public BehaviorState _continueState;
        public List<bhBase> _states = new List<bhBase>();

        public AIPatternWork()
        {
        }

        /// <summary>
        /// Returns null once _stateIndex is past the end; callers treat null as nothing left to run
        /// or finish.
        /// </summary>
        public bhBase GetCurrentState()
        {
            if (_stateIndex < _states.Count)
            {
                return _states[_stateIndex];
            }
            return null;
        }

        public bool IsNextState()
        {
            return (_stateIndex + 1 < _states.Count);
        }

        /// <summary>
        /// UpdateAIPattern treats true as the current state being finished. With no current state
        /// this returns false, so the entry is not advanced here.
        /// </summary>
        public bool Execute()
        {
            bhBase current = GetCurrentState();
            if (current != null)
            {
                return current.Execute();
            }
            return false;
        }
    }

    /// <summary>
    /// RushReady is set by StartRiderAttack when a target is within rush reach, and UpdateRider
    /// sets None again when the rush motion actually starts.
    /// </summary>
    public enum RushRun
    {
        None,
        RushReady,              // 騎乗突撃準備中
    }


    /// <summary>
    /// _motion is created in Awake and _status, _support, _range, _ability, _effect and _move in
    /// Initialize, each given this instance. _material and _type are never assigned in this class
    /// and must be set before Initialize.
    /// </summary>
    public CharaMarker _marker;
    public CharaMaterial _material;
    public StatusGauge _statusGauge;
    public CharaStatus _status;
    public CharaSupport _support;
    public CharaRange _range;
    public CharaMotion _motion;
    public CharaAbility _ability;
    public CharaEffect _effect;
    public CharaMove _move;
    public CharaType _type;
    /// <summary>
    /// Replaced by the other body's BattleParam in SummonChangeBody, which carries the current hp
    /// across to the new object.
    /// </summary>
    public BattleParam _param; // 戦闘パラメータ
    /// <summary>
    /// Used as the key for _repeatHit, so each character on the opposing side can be hit once per
    /// spear cooldown.
    /// </summary>
    public int _index; // キャラクターの配列インデックス

    /// <summary>
    /// For helper summons ContinuePlayer sets this to GetHelperDefaultPos.
    /// </summary>
    public Vector3 _startPos;

    /// <summary>
    /// Destination written together with _moveReq by RequestMoveTarget; both are ignored while a
    /// provoke target is set.
    /// </summary>
    public Vector3 _moveTarget;

    /// <summary> 攻撃ターゲットの設定対象者 </summary>
    public List<CharaBehavior> _attackTargets;

    /// <summary> 被弾ターゲット </summary>
    public CharaBehavior _damagedTarget;

    /// <summary> 攻撃ターゲット キャラクタ </summary>
    public CharaBehavior _enemyTarget;

    /// <summary> 移動リクエスト </summary>
    public MoveReqType _moveReq = MoveReqType.None;

    /// <summary> ボディー ワーク </summary>
    public CharacterFactory.BodyWork _liveWork;

    /// <summary> ボディー ワーク </summary>
    public CharacterFactory.BodyWork _heroWork;

    /// <summary> 生存時間 </summary>
    public float _aliveTime = 0.0f;

    /// <summary> 無敵時間 </summary>
    public float _invincibleTime = 0.0f;

    /// <summary> アクティブフラグ </summary>
    public bool _isActive = false;
    /// <summary>
    /// Starts true in Awake. SetVisible keeps the material and body collider in step with it,
    /// IsTargetable requires it, and Attack sets it back to true after any hit is dealt.
    /// </summary>
    public bool _isVisible = false;

    /// <summary>
    /// Cached in Awake. The body, weapon and horse transforms below are replaced in
    /// SummonChangeBody with the other body work's parts.
    /// </summary>
    public Transform _transform;
    public Transform _bodyTransform;
    public Transform _weaponTransform1;
    public Transform _weaponTransform2;
    public Transform _horseTransform;
    public EnemyInfo _enemyInfo;

    // 近辺の敵リスト
    public List<BattleUtil.Pair<CharaBehavior, float>> _nearEnemyList;
    /// <summary>
    /// Head of _nearEnemyList after sorting, or null when the list is empty; returned by
    /// GetNearEnemy.
    /// </summary>
    private CharaBehavior _nearAttackChara;

    /// <summary> 前回死亡した時間 </summary>
    public float _lastDeadTime;

    /// <summary> 自動再生フラグ </summary>
    public bool _autoPlay;

    /// <summary> 攻撃ターゲット手動決定フラグ </summary>
    public bool _manualTarget = false;

    /// <summary> 動作停止時アニメ時間 </summary>
    public float _frozenStopAnimeTime;

    /// <summary> 動作停止時モーション </summary>
    public CharaMotionType _frozenMotionType;

    /// <summary> 攻撃途中か </summary>
    public bool _duringAttack = false;

    /// <summary> 近くで攻撃された </summary>
    public bool _nearAttacked = false;

    /// <summary> 攻撃ヒット待ち </summary>
    public bool _attackWaitHit = false;

    public float _battlePointTime = 0.0f;

    public int _battlePoint = 0;

    /// <summary> ボイスのタイマー </summary>
    private float _voiceTimer = 0.0f;

    /// <summary>
    /// Assigned in Initialize; Update dereferences it, so Initialize must run before the first
    /// Update.
    /// </summary>
    BattleManager _battleManager;           // バトル管理

    // パターン情報
    List<AIPatternWork> _patternWorks = new List<AIPatternWork>();

    // 現在のパターン
    AIPatternWork _currentAI = null;

    // 特殊行動
    bhBase _exBehavior = null;

    // AI優先度アンカー
    Dictionary<BehaviorState, int> _anchorList = new Dictionary<BehaviorState, int>();

    // AI
    private bool _isChangeAI;

    public float _nextAttackTime = 0.0f;
    public abAttack _exAttack = null;
    public CharaBehaviorLog _debugLog;

    /// <summary> ガード弾の弾チェックの合間クールタイム </summary>
    float _guardBulletCoolTime;
    /// <summary>
    /// Motion to return to when the bullet-guard animation ends; UpdateAttacker restores it once
    /// the guard clip has played through.
    /// </summary>
    CharaMotionType _prevGuardBulletState;

    // アタック電の SE鳴らす調整のために保持しておく攻撃数
    public int _attackCount = 0;
    /// <summary>
    /// Set elsewhere; while it matches the target and _attackCount is above zero, strong attackers
    /// get a larger near radius. UpdateAttacker clears it outside near-attack states.
    /// </summary>
    public CharaBehavior _lockTarget = null;                // ロック対象
    public CharaBehavior _provokeTarget = null;             // 挑発対象
    public RushRun _rushRun = RushRun.None;                 // 突撃
    /// <summary>
    /// Battle time at which a RushReady state set by StartRiderAttack lapses; set to the current
    /// battle time plus one second.
    /// </summary>
    public float _rushRunLimit;                             // 騎乗突撃する期限

    /// <summary>
    /// Per-target hit cooldown for the spear collision, keyed by _index.
    /// </summary>
    RepeatHit _repeatHit = new RepeatHit();
    /// <summary>
    /// Spear rotation phase: _spearStartRot is the facing when a spin began and _spearRotTime the
    /// seconds since then; float.MaxValue when the rotate ability is absent.
    /// </summary>
    private float _spearStartRot;
    private float _spearRotTime;
    /// <summary>
    /// _spearSmashTime is the remaining smash window and _spearSmashCoolTime counts down until
    /// another smash may trigger; both go negative freely.
    /// </summary>
    private float _spearSmashTime;
    private float _spearSmashCoolTime;

    // クロスボウチャージタイム
    public float _crossbowChargeTime;

    /// <summary>救出ゲージ管理</summary>
    private MemShuffle.ParamS_float _summonTime = new MemShuffle.ParamS_float(0.0f);
    /// <summary>
    /// Read and written only through SummonTime and SummonTimeMax.
    /// </summary>
    private MemShuffle.ParamS_float _summonTimeMax = new MemShuffle.ParamS_float(0.0f);
    /// <summary>
    /// True while the hero body is active. SummonChangeBody flips it, and helper summons start with
    /// it set in InitializeSummon.
    /// </summary>
    private bool _isSummonChara = false;
    /// <summary>
    /// Copy of the live body made by CreateSummonLive; SummonChangeBody destroys it when swapping
    /// bodies.
    /// </summary>
    private GameObject _summonObj = null;
    /// <summary>
    /// Summons left for a helper; set to 1 in InitializeSummon and SetDebugHelperSummonEnable,
    /// reduced by Summon.
    /// </summary>
    private int _helperSummonCount;

    /**===================================================================
     * MonoBehaviour
     *====================================================================*/

    public CharaBehavior()
    {
        // Created in the constructor so target and near-enemy queries work even before Awake or
        // Initialize.
        _attackTargets = new List<CharaBehavior>();
        _nearEnemyList = new List<BattleUtil.Pair<CharaBehavior, float>>();
    }

    /// <summary> 起動処理 </summary>
    public void Awake()
    {
        // Only the motion controller and debug log are built here; everything that needs _param,
        // _type or the BattleManager waits for Initialize.
        _transform = this.transform;
        _isVisible = true;

        _motion = new CharaMotion(this);
        _debugLog = new CharaBehaviorLog(this);
    }

    /// <summary> 初期化 </summary>
    public void Initialize()
    {
        // Helpers are created before InitializeAI so the behaviors it builds can reach a complete
        // character; _effect is handed the effect_root child as its anchor.
        _battleManager = BattleManager.Instance;

        _status = new CharaStatus(this);
        _support = new CharaSupport(this);
        _range = new CharaRange(this);

        _ability = new CharaAbility(this);
        _effect = new CharaEffect(this, _transform.FindChild("effect_root"));
        _move = new CharaMove(this);

        // AIの初期化
        InitializeAI();

        // Only players get a selection marker and a summon gauge; InitializeSummon reads
        // SummonTimeMax from _heroWork, so players need _heroWork assigned first.
        if (_type.IsPlayer())
        {
            _marker = this.gameObject.AddComponent<CharaMarker>();
            InitializeSummon();
        }

        // Created last; CreateStatusGauge destroys any existing gauge before making a new one.
        CreateStatusGauge();
    }

    /// <summary> プレイヤーコンテニュー処理 </summary>
    public void ContinuePlayer()
    {
        // Helper summons are not reactivated here; they are moved to their default spot at the end
        // instead.
        if (!IsHelperSummon)
        {
            SetActive(true);
        }

        // Full hp and an empty summon gauge, then SummonReturnOrginal swaps a summoned non-helper
        // back to the live body before the state and status resets, so those resets apply to the
        // body that stays.
        _param.hp = _param.hpMax;
        SummonTime = 0.0f;
        SummonReturnOrginal();
        ResetState();
        ResetStatus();

        _statusGauge.Reset();

        // 助っ人召喚ならすぐに移動
        if (IsHelperSummon)
        {
            // Start position, current position and move target are all set to the helper spot, so
            // the helper stands there without walking.
            Vector3 offset = GetHelperDefaultPos();
            _startPos = offset;
            _transform.position = offset;
            RequestMoveTarget(offset);
        }
    }

    /// <summary> エネミーコンテニュー処理 </summary>
    public void ContinueEnemy()
    {
        // 座標設定
        if (_enemyInfo != null)
        {
            // Puts the enemy at column -1 of its row, the same start point AppearEnemy uses for a
            // walk-in; a living enemy also has its warning cleared.
            _transform.position = GroundManager.GetPos(-1, _enemyInfo.pz);
            if (IsAlive())
            {
                _enemyInfo.warningInfo = false;
            }
        }

        // Revive bosses on the summoned body are switched back first, then the hero body object is
        // destroyed through the ref so the field is left in the state WcUtil.SafeDestroyGameObject
        // gives it.
        if (_param.IsReviveBoss())
        {
            if (_isSummonChara) SummonChangeBody();
            WcUtil.SafeDestroyGameObject(ref _heroWork._body);
        }

        // Unlike ContinuePlayer, enemies end inactive; ReqRepeat or AppearEnemy has to bring them
        // back.
        SetActive(false);
        ResetState();
        ResetStatus();
        _statusGauge.Reset();
    }

    private void OnDisable()
    {
        // _ability is only created in Initialize, so a component disabled before that skips the
        // cleanup.
        if (_ability != null)
        {
            _ability.DisableAll();
        }
    }

    private void OnDestroy()
    {
        // The status gauge lives on its own GameObject, so it has to be destroyed explicitly along
        // with this character's effects and range markers.
        if (_statusGauge != null)
        {
            GameObject.Destroy(_statusGauge.gameObject);
        }

        // エフェクト削除
        _effect.DeleteEffect();

        _range.ClearRangeMarker();
    }

    /// <summary> 更新処理 </summary>
    private void Update()
    {
        // While paused nothing below advances, but the gauge position and the target cleanup at
        // the end still run every frame.
        if (!_battleManager.IsPause())
        {
            // 実際の経過時間
            float deltaTime = Time.deltaTime;

            if (IsAlive())
            {
                // Both timers only move while alive. _invincibleTime keeps falling below zero,
                // which is harmless because IsInvincible only tests for a value above zero.
                _aliveTime += deltaTime;
                _invincibleTime -= deltaTime;
            }

            // Abilities update only during battle time, while UpdateAI runs whenever the game is
            // not paused and applies its own interlude and frozen checks.
            bool isBattleTime = _battleManager.IsBattleTime();
            if (isBattleTime)
            {
                _ability.Update(true);
            }

            UpdateAI();

            if (isBattleTime)
            {
                // Summon gauge and job logic need a living character; status, support, effect and
                // move keep updating for the dead.
                if (IsAlive()) {
                    UpdateSummon();
                    UpdateJob();
                }

                _status.Update();
                _support.Update();
                _effect.Update();
                _move.Update();
            }
        }

        // Runs even when paused so the gauge follows the body and invalid targets are dropped
        // before the next frame.
        UpdateStatusGauge();
        ClearTarget();
    }

    // ステータスリセット
    public void ResetStatus()
    {
        // Clears status effects, support buffs, material tint and range markers; targets and AI
        // are handled separately by ResetState.
        _status.ResetStatus();
        _support.ResetParam();
        _material.ResetCharaMaterial(true);

        // 移動マーカー削除
        _range.ClearRangeMarker();
    }

    /// <summary> ステータス リセット </summary>
    public void ResetState(bool isResetTarget = true)
    {
        // ターゲットのリセット
        if (isResetTarget)
        {
            // The full target reset is skipped when isResetTarget is false, which SummonChangeBody
            // uses so a body swap keeps the current targets.
            _moveReq = MoveReqType.None;
            _attackTargets.Clear();
            _damagedTarget = null;
            _enemyTarget = null;
            _manualTarget = false;
            _nearAttackChara = null;
            ClearProvokeTarget();
            // Passing None through ReqReaction cancels any pending hit reaction in the Reaction
            // entry.
            ReqReaction(bhReaction.eReactionType.None, CharaMotionType.None, 1.0f);
            _nearAttacked = false;
            _nextAttackTime = 0;
            _aliveTime = 0;

            // Enemy AI patterns restart from their first state with their configured run count; a
            // configured count of 0 becomes -1, meaning unlimited, while for example 2 allows two
            // more full runs.
            if (_type.IsEnemy())
            {
                foreach (AIPatternWork work in _patternWorks)
                {
                    work._continue = false;
                    work._stateIndex = 0;

                    if (work._pattern != null)
                    {
                        work._count = work._pattern.count;
                        if (work._count == 0)
                        {
                            work._count = -1;
                        }
                    }
                }

                // Re-shows the second weapon for enemies.
                if (_weaponTransform2 != null)
                {
                    _weaponTransform2.gameObject.SetActive(true);
                }
            }
        }

        // ResetAI finishes both the ex behavior and the running entry, so after this the next
        // CheckNextAIPattern starts from scratch.
        _move.Reset();
        _ability.Reset();

        ResetAI();

        // 移動マーカー削除
        _range.ClearRangeMarker();
    }

    /// <summary> 攻撃対象を設定する </summary>
    public void SetAttackTarget(CharaBehavior target)
    {
        // Replaces the whole target list with one entry; a null target leaves the list empty.
        ClearAttackTarget();
        AddAttackTarget(target);
    }

    /// <summary>
    /// 攻撃対象があればListの最初の物を返します。　<br />
    /// GetAttackTargetsで全てのターゲットを取得してください。
    /// </summary>
    public CharaBehavior GetAttackTarget()
    {
        // Only the first of possibly several targets; the list is pruned every frame by
        // ClearTarget.
        if (_attackTargets.Count > 0)
        {
            return _attackTargets[0];
        }
        return null;
    }

    /// <summary> アタックターゲットをクリアする </summary>
    public void ClearAttackTarget()
    {
        _attackTargets.Clear();
    }

    /// <summary> アタックターゲットの追加 </summary>
    public void AddAttackTarget(CharaBehavior target)
    {
        // Null is ignored, so the list never holds null from this path, though ClearTarget still
        // checks for destroyed entries.
        if (target != null)
        {
            _attackTargets.Add(target);
        }
    }

    /// <summary> アタックターゲットのチェック </summary>
    public bool IsAttackTarget(CharaBehavior target)
    {
        // Reference check over the whole list; duplicates can exist because AddAttackTarget does
        // not check for them.
        return _attackTargets.Contains(target);
    }

    /// <summary> 生存判定 </summary>
    public bool IsAlive()
    {
        // Alive means hp above zero, so Attacked's clamp to 0 and ForceDead both count as dead.
        if (_param.hp <= 0) return false;
        return true;
    }

    /// <summary> アクティブかどうか </summary>
    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary> ターゲットにできる状態か </summary>
    public bool IsTargetable()
    {
        // Active, alive, visible and without the Invisible guard flag; ClearTarget drops any
        // target that fails this, and ClearTarget runs every frame.
        return CanAction() && _isVisible &&  !Constants.GetGuardFlag(GetGuardFlag(), GuardFlag.Invisible);
    }

    /// <summary> マニュアルなどでターゲットにできる状態か </summary>
    public bool IsSelectable()
    {
        // Stricter than IsTargetable: characters under provoke, dance or berserk abilities, or
        // held by the tutorial, cannot be picked manually.
        return (IsTargetable() &&
                !_ability.HasAbility(AbilitySkillType.ProvokeAction) &&
                !_ability.HasAbility(AbilitySkillType.DanceAction) &&
                !_ability.HasAbility(AbilitySkillType.Berserk) &&
                !BattleTutorialManager.Instance.CheckPauseAIChara(this));
    }

    public void Unselect() 
    {
        // Only players can be in the drag selection, and only the selection that contains this
        // character is cancelled.
        if (_type.IsPlayer())
        {
            DragMarker marker = InterfaceManager.Instance.GetDragMarker();
            if (marker != null && marker.ContainsSelectCharacter(this))
            {
                marker.UnselectCharacter(false);
            }
        }
    }

    /// <summary> ボスかどうか </summary>
    public bool IsBoss()
    {
        return (_param.bossFlag != BossFlag.None);
    }

    /// <summary>中ボス or 大ボスかどうか</summary>
    public bool IsMiddleOrBigBoss()
    {
        // True for any boss flag other than None and Small.
        return _param.bossFlag != BossFlag.None && _param.bossFlag != BossFlag.Small;
    }

    /// <summary> 無敵か </summary>
    public bool IsInvincible()
    {
        return _invincibleTime > 0.0f;
    }

    /// <summary> 自動プレイしてるかどうか </summary>
    public bool IsAutoPlay()
    {
        return _autoPlay;
    }

    /// <summary> マニュアルプレイしてるかどうか </summary>
    public bool IsManualPlay()
    {
        return true;
    }

    /// <summary> 行動できるか </summary>
    public bool CanAction()
    {
        // Active and alive; the base requirement used by targeting, summoning and moving.
        return IsActive() && IsAlive();
    }

    /// <summary> 行動~移動できるか </summary>
    public bool CanMove()
    {
        if (!CanAction()) return false;

        // Provoke, dance and berserk abilities take control of movement even when the character
        // could otherwise act.
        if (_ability.HasAbility(AbilitySkillType.ProvokeAction) ||
            _ability.HasAbility(AbilitySkillType.DanceAction) ||
            _ability.HasAbility(AbilitySkillType.Berserk))
        {
            return false;
        }
        return true;
    }

    /// <summary> 召喚できる状態かどうか </summary>
    public bool CanSummon()
    {
        // Requires the battle state, not already summoned, an empty gauge cooldown approved by
        // SummonManager, the ability to act, no silence, no ex behavior running, and no tutorial
        // summon block.
        if (_battleManager.GetState() != BattleManager.State.Battle) return false;                                          // 戦闘中じゃない
        if (IsSummon()) return false;                                                                                       // すでに召喚している
        return (CanUseSummonGauge() && CanAction() && !_status.IsSilent() && _exBehavior == null && !BattleTutorialManager.Instance.IsSummonDisable);
    }

    /// <summary> 反応途中かどうか </summary>
    public void ReqReaction(bhReaction.eReactionType type, CharaMotionType state, float speed = 1.0f)
    {
        // GetBehavior<T> finds the Reaction entry's state even when another entry is running, so
        // reactions can be queued at any time; if the character has no Reaction entry the request
        // is dropped.
        bhReaction reaction = GetBehavior<bhReaction>();
        if (reaction != null)
        {
            reaction.ReqReaction(type, state, speed);
        }
    }

    /// <summary> 自身のモーションを取得 </summary>
    public CharaMotionType GetMotion()
    {
        return _motion.GetMotionType();
    }

    /// <summary> モーションを設定する </summary>
    public void SetMotion(CharaMotionType type, float speedScale = 1.0f, float totalTime = 0.0f)
    {
        // 移動モーションになったら、移動アビリティのフラグを立てる
        if (!GetMotion().IsWalk() && type.IsWalk())
        {
            // The dash flag is raised only on the transition from a non-walk motion into a walk
            // motion, not while already walking.
            AbilityEffect effect = _ability.GetAbility(AbilitySkillType.DashAction);
            if (effect != null)
            {
                abDash dash = effect._ability as abDash;
                if (dash != null)
                {
                    dash.Dash = true;
                }
            }
        }
        
        _motion.SetMotion(type, speedScale, totalTime);
    }

    public void PlayAttackVoice()
    {
        // Enemies never shout.
        if (_type.IsEnemy())
        {
            return;
        }

        // Cooldown in battle time: a shout at battle time 10 blocks the next one until after 12.
        if (_voiceTimer < _battleManager.GetBattleTime())
        {
            // Random.Range with int bounds excludes the upper bound, so this picks one value out
            // of 0, 1 and 2, giving btl_shout2 one chance in three and btl_shout1 the rest.
            if (UnityEngine.Random.Range(0, 3) == 0)
            {
                Sound.Voice.PlayVoice(_param.cid, "btl_shout2");
            }
            else
            {
                Sound.Voice.PlayVoice(_param.cid, "btl_shout1");
            }
            _voiceTimer = _battleManager.GetBattleTime() + 2.0f;
        }
    }

    /// <summary> アクティブ設定 </summary>
    public void SetActive(bool bActive)
    {
        // On an inactive-to-active transition the motion type is cleared, so GetMotion reports
        // None until a new motion is set.
        if (!_isActive && bActive)
        {
            _motion._type = CharaMotionType.None;
        }

        _isActive = bActive;
        gameObject.SetActive(bActive);

        // The gauge is a separate object and must be toggled with the character.
        if (_statusGauge != null)
        {
            _statusGauge.SetActive(bActive);
        }
    }

    /// <summary> 表示設定 </summary>
    public void SetVisible(bool bVisible)
    {
        // No-op when unchanged. Otherwise the material and the body collider follow the new
        // visibility; IsTargetable also reads _isVisible.
        if( _isVisible != bVisible )
        {
            _isVisible = bVisible;
            _material.SetVisible(_isVisible);

            Collider collider = _bodyTransform.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = bVisible;
            }
        }
    }

    public void SetMarkerBlink(bool flag)
    {
        // Only players have a marker; it is null for enemies.
        if (_marker != null)
        {
            _marker.SetBlink(flag);
        }
    }

    #region ムービーで使用
    public void SetDispInfomation(bool disp, bool includeStatusGauge = true)
    {
        // Expects a body collider and a status gauge to exist, and for players a marker; the gauge
        // is skipped only when includeStatusGauge is false.
        Collider collider = _bodyTransform.GetComponent<Collider>();
        collider.enabled = disp;
        
        if (includeStatusGauge)
        {
            _statusGauge.SetActive(disp);
        }
        SetDispThiefTreasure(disp);

        if (_type.IsPlayer())
        {
            _marker.SetVisible(disp);
        }

        // エフェクトの表示設定
        _effect.SetActive(disp);

        // キラキラエフェクトの表示設定
        _status.SetEffectVisibility(disp);
    }
    #endregion

    /// <summary> 動作停止 </summary>
    public void Frozen(bool enable)
    {
        // 表示変更
        _material.SetFrozen(enable);

        // Enable saves the animation time and motion type and stops the animation; disable replays
        // and restores both. Calls are expected to alternate, since enabling twice would save
        // Frozen as the motion to restore.
        if (enable)
        {
            _frozenStopAnimeTime = _motion.GetAnimeTime();
            _frozenMotionType = _motion._type;
            _motion._type = CharaMotionType.Frozen;
            _motion.StopAnime();
        }
        else
        {
            _motion.PlayPrevAnime();
            _motion._type =_frozenMotionType;
            _motion.SetAnimeTime(_frozenStopAnimeTime);
        }
    }

    #region モーションで使用
    // 怯ませ度で怯みリアクション
    public int Down(int level, CharaBehavior attacker, bool force = false)
    {
        // The stagger level is the attack's down level minus this character's guard. For example
        // level 3 against guard 1 gives 2, a medium reaction; any result of 0 or below is ignored
        // even when forced.
        int guard = GetGuardDown();
        int guardDown = level - guard;
        if (guardDown <= 0)
        {
            return 0;
        }

        if (!force)
        {
            if (guardDown <= 0)
            {
                return 0;
            }

            // Unless forced, a weaker stagger cannot replace a stronger one: _param.down holds the
            // last accepted level, and invincibility and the Invisible, Invincible and SuperArmor
            // guard flags each block the reaction.
            if (guardDown < _param.down)
            {
                return 0;
            }

            if (IsInvincible())
            {
                return 0;
            }

            int guard_flag = GetGuardFlag();
            if (Constants.GetGuardFlag(guard_flag, GuardFlag.Invisible))
            {
                return 0;
            }
            if (Constants.GetGuardFlag(guard_flag, GuardFlag.Invincible))
            {
                return 0;
            }
            if (Constants.GetGuardFlag(guard_flag, GuardFlag.SuperArmor))
            {
                return 0;
            }
        }
        _param.down = guardDown;

        // 地形の範囲外にいっていたら中に戻す
        Transform mesh = _bodyTransform.GetChild(0);
        // During a damage motion the body mesh may have left the field; the character is pulled
        // back so the mesh x lies inside the inbound rect, with 0.01 padding on each side.
        if (mesh != null && GetMotion().IsDamage())
        {
			// キャラの縦横は 0.3f位
            Rect rect = GroundManager.GetInboundRect(_type);
            float pad = 0.01f;
            float minX = rect.x + pad;
            float maxX = rect.x + rect.width - pad;
            float posX = Mathf.Clamp(mesh.position.x, minX, maxX);
            _transform.SetPositionX(posX);
        }
        

        // Base reaction length of 0.8, scaled by the DownSpeed ability's first float when present.
        float state_length = 0.8f;
        float state_scale = 1.0f;

        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.DownSpeed);
        if (effect != null)
        {
            state_scale = effect._param.GetFloat(0);
        }

        // 助っ人の場合丁寧に
        if (IsSummon())
        {
            // Summoned characters always play Guard, timed from the Guard clip length divided by
            // 1, 1.5 or 2 for levels 1, 2 and 3 or more, then times 0.8 and the scale; a 0.6 clip
            // at level 2 gives 0.4, then 0.32.
            float animeLength = (float)_motion.GetAnimeLength(CharaMotion.GetMotionName(CharaMotionType.Guard));
            if (guardDown == 1)
            {
                state_length = animeLength * 1.0f;
            }
            else if (guardDown == 2)
            {
                state_length = animeLength / 1.5f;
            }
            else
            {
                state_length = animeLength/ 2.0f;
            }
            state_length = state_length * 0.8f * state_scale;

            ReqReaction(bhReaction.eReactionType.Damage, CharaMotionType.Guard, state_length);
        }
        else
        {
            // Other characters pick small, medium or large damage motions by level, all with the
            // same scaled length.
            state_length = state_length * state_scale;
            switch (guardDown)
            {
                case 1:
                    {
                        ReqReaction(bhReaction.eReactionType.Damage, CharaMotionType.DamageS, state_length);
                    }
                    break;
                case 2:
                    {
                        ReqReaction(bhReaction.eReactionType.Damage, CharaMotionType.DamageM, state_length);
                    }
                    break;
                default:
                    {
                        ReqReaction(bhReaction.eReactionType.Damage, CharaMotionType.DamageL, state_length);
                    }
                    break;
            }
        }

        // GP thieves drop a battle point whenever a stagger is accepted.
        if (guardDown >= 1 && _param.IsGPThief())
        {
            BattlePointManager.Instance.CreatePoint(1, attacker, this);
        }

        // The accepted level, or 0 when rejected; AttackedChangeStatus uses it to size the
        // knockback and DamageEffect to choose the hit effect.
        return guardDown;
    }
    #endregion

    // グリッドのX座標取得
    public int GroundX()
    {
        // Grid cells are 1.5 units wide. The int cast truncates toward zero, so negative x is
        // moved down one cell: x = -0.75 gives -0.5, truncated to 0, then -1; x = 2.0 gives 1.
        int groundX = (int)(_transform.position.x / 1.5f);
        if (_transform.position.x < 0f)
        {
            groundX--;
        }
        return groundX;
    }

    // グリッドのZ座標
    public int GroundZ()
    {
        // Z uses plain truncation with no adjustment for negative positions.
        return (int)(_transform.position.z / 1.5f);
    }

    ////////////////////////////////////////////////////////////////////////
    // ステータスゲージ
    ////////////////////////////////////////////////////////////////////////

    // ステータスゲージ生成
    void CreateStatusGauge()
    {
        // Also called after a body swap, so any previous gauge is destroyed before the new one is
        // made.
        if (_statusGauge != null)
        {
            GameObject.Destroy(_statusGauge.gameObject);
        }

        // The gauge is created from the interface manager's template object and bound to this
        // character.
        GameObject go = InterfaceManager.Instance._nullStatusGauge;
        _statusGauge = StatusGauge.Create(go, this);
        _statusGauge.Initialize(this);
    }

    // ステータスゲージ設定
    public void UpdateStatusGauge()
    {
        if (_statusGauge != null)
        {
            // Follows the current body transform, which changes when summoning swaps bodies.
            _statusGauge.UpdatePosition(_bodyTransform.position, _material.Depth);
            _statusGauge.SetHPGage(_param.hpPercent);
        }
    }

    ////////////////////////////////////////////////////////////////////////
    // AI
    ////////////////////////////////////////////////////////////////////////

    // エネミーの設置
    public void AppearEnemy(EnemyInfo info, bool isRepeat)
    {
        // Places an enemy according to its advent code. On repeat, codes up to 10 become 0, the
        // default walk-in, while codes 11 to 13 keep their style; so 2 on repeat walks in and 12
        // on repeat still warps.
        if (info == null)
        {
            return;
        }

        int appear = info.advent;
        if (isRepeat && appear <= 10)
        {
            appear = 0;
        }

        // Bosses cannot use code 3 and jump in instead.
        if (info.boss_flag != BossFlag.None && appear == 3)
        {
            appear = 1;
        }

        switch (appear)
        {
            case 1:     // ジャンプ
            case 11:
                {
                    // Jump: placed straight at the target cell and given a jump toward that same
                    // point.
                    Vector3 target = GroundManager.GetPos(info.px, info.pz);
                    _transform.position = target;
                    _material.InitDirection(CharaType.Enemy, true);
                    _move.SetJump(0.5f, 5.0f, target, 0.25f);

                    SetMotion(CharaMotionType.Wait);
                }
                break;

            case 2:     // ワープ
            case 12:
                {
                    // Warp: the move target is set to the cell and the character is placed on it,
                    // so no walk follows.
                    Vector3 target = GroundManager.GetPos(info.px, info.pz);
                    RequestMoveTarget(target);
                    _transform.position = target;
                    _material.InitDirection(CharaType.Enemy, true);

                    SetMotion(CharaMotionType.Wait);
                }
                break;

            case 3:     // 次元穴
            case 13:
                {
                    // Placed at the target and handed to the exDimensionHole ex behavior, which
                    // replaces the normal AI until it finishes.
                    Vector3 target = GroundManager.GetPos(info.px, info.pz);
                    _transform.position = target;
                    _material.InitDirection(CharaType.Enemy, true);
                    SetMotion(CharaMotionType.Wait);
                    SetExBehaviorState(BehaviorState.exDimensionHole);
                }
                break;

            default:
                {
                    // Default: starts at column -1 of its row and walks to (px, pz).
                    Vector3 start = GroundManager.GetPos(-1, info.pz);
                    _transform.position = start;

                    Vector3 target = GroundManager.GetPos(info.px, info.pz);
                    RequestMoveTarget(target);

                    _material.InitDirection(CharaType.Enemy, false);
                    SetMotion(CharaMotionType.Walk);
                    // The move distance is preset to 10 only on first appearance, not on repeats.
                    if (!isRepeat)
                    {
                        _move._moveDistance = 10.0f;
                    }
                }
                break;
        }

        // ステータスゲージの更新
        UpdateStatusGauge();
    }

    private void InitializeAI() 
    {
        // The initial AI build; CreateAIWork(true) is the change path used by UpdateChangeAI and
        // ForceChangeAI.
        CreateAIWork(false);
    }

    private void CreateAIWork(bool isChange)
    {
        // Dead characters get no AI rebuild; the current entry and any ex behavior are finished
        // first.
        if (!IsAlive())
        {
            return;
        }

        ResetAI();

        // チェンジAIなら初期のみ削除
        if (isChange)
        {
            // A change keeps pattern and base entries with priority above zero and removes every
            // entry at zero or below, which includes every basic state built below, so those can
            // be rebuilt for the new AI type.
            for (int i=_patternWorks.Count - 1; i>=0; i--)
            {
                if (_patternWorks[i]._priority <= 0)
                {
                    _patternWorks.RemoveAt(i);
                }
            }
        }

        // 基本の動き
        foreach (BehaviorStateData data in Constants._BehaviorStateDataArray)
        {
            // Only the first state data set available for this character type, job and AI type is
            // used, because the loop breaks after it; if none matches, no basic states or Wait are
            // added.
            if (!_type.IsStateAvailable(data, _param.jobType, _param.aiType))
            {
                continue;
            }

            int priority = -1;
            if (data._states != null)
            {
                foreach (BehaviorState state in data._states)
                {
                    bhBase behavior = CreateBehavior(state);
                    // Basic states get -1, -2 and so on in listed order. After two states the
                    // counter is -3 and Wait gets -4, so Wait is always the lowest basic entry.
                    int thisPriority = priority--;
                    if (behavior != null)
                    {
                        AddAIStateImpl(behavior, thisPriority, false);
                    }
                }
            }
            AddAIState(BehaviorState.Wait, priority - 1, false);

            break;
        }

        // Patterns and base entries are added only on the first build, so a change keeps the
        // existing ones.
        if (!isChange)
        {
            // AIパターン
            int basePriority = 0;
            if (_param.aiPatterns != null)
            {
                foreach (int pattern in _param.aiPatterns)
                {
                    // Pattern ids of zero or below, or ids DataManager.battleAI cannot find, are
                    // skipped.
                    if (pattern <= 0)
                    {
                        continue;
                    }

                    BattleAIPattern work = DataManager.battleAI.GetPattern(pattern);
                    if (work == null)
                    {
                        continue;
                    }
                    AddAIState(work);

                    // basePriority ends as the highest pattern priority, or 0 if none is higher,
                    // so every base entry outranks every pattern.
                    if (basePriority < work.priority)
                    {
                        basePriority = work.priority;
                    }
                }
            }

            if (_type.IsEnemy())
            {
                // With patterns at 3 and 5, basePriority is 5: MoveToTarget 6 (enemies only),
                // anchors 7 and 8, DashShot 9, Rush 10, Reaction 11 and Dead 12, so Dead always
                // wins.
                AddAIState(BehaviorState.MoveToTarget, basePriority + 1, true);
            }
            // The anchors reserve priorities for action-ability entries that
            // AddAIState(AbilitySkillType) adds later.
            _anchorList[BehaviorState.Anchor_AbilityAction1] = basePriority + 2;
            _anchorList[BehaviorState.Anchor_AbilityAction2] = basePriority + 3;
            AddAIState(BehaviorState.DashShot, basePriority + 4, true);
            AddAIState(BehaviorState.Rush, basePriority + 5, true);
            AddAIState(BehaviorState.Reaction, basePriority + 6, true);
            AddAIState(BehaviorState.Dead, basePriority + 7, true);
        }

        // Highest priority first, which CheckNextAIPattern relies on to stop early and to skip
        // whole groups of equal priority.
        _patternWorks.Sort((AIPatternWork a, AIPatternWork b) => { return b._priority - a._priority;} );
    }

    private AIPatternWork AddAIState(BehaviorState state, int priority, bool baseAI = false)
    {
        AddAIStateImpl(CreateBehavior(state), priority, baseAI);
        return null;
    }

    /// <summary>
    /// Defaults for a single-behavior entry: odds 1, interruptible, unlimited runs. It does not
    /// sort; callers sort afterwards.
    /// </summary>
    private AIPatternWork AddAIStateImpl(bhBase bh, int priority, bool baseAI = false)
    {
        AIPatternWork work = new AIPatternWork();
        work._priority = priority;
        work._odds = 1;
        work._interrupted = true;
        work._baseAI = baseAI;
        work._states = new List<bhBase>(1);
        work._states.Add(bh);
        work._stateIndex = 0;
        work._count = -1;
        _patternWorks.Add(work);
        return work;
    }

    /// <summary>
    /// Builds an entry from data: each state gets its parameters, and a bhInterval follows any
    /// state whose matching state_wait entry is above zero. States A and B with waits 0 and 1.5
    /// become [A, B, interval 1.5].
    /// </summary>
    private void AddAIState(BattleAIPattern pattern)
    {
        AIPatternWork work = new AIPatternWork();

        work._pattern = pattern;
        work._stateIndex = 0;
        work._count = pattern.count;
        work._odds = pattern.odds;
        work._priority = pattern.priority;
        work._interrupted = (pattern.interrupt > 0);
        work._baseAI = false;
        work._states = new List<bhBase>();

        List<BattleAIState> stateList = pattern.GetListBattleAIState();
        if (stateList != null)
        {
            for (int i=0; i < stateList.Count; ++i)
            {
                BattleAIState state = stateList[i];

                bhBase behavior = CreateBehavior(state.state_type);
                behavior.SetParam(state);
                work._states.Add(behavior);

                // state_wait is indexed in step with the state list, so it must have at least as
                // many entries as states.
                float wait = pattern.state_wait[i];
                if (wait > 0f)
                {
                    bhInterval behaviorWait = new bhInterval(this, wait);
                    work._states.Add(behaviorWait);
                }
            }
        }

        // As in ResetState, a data count of 0 means unlimited.
        if (work._count == 0)
        {
            work._count = -1;
        }

        _patternWorks.Add(work);
    }

    public AIPatternWork AddAIState(AbilitySkillType abilityType)
    {
        // abilityType must be an action type: GetAnchor returns None for anything else, and None
        // is never a key in _anchorList, so the indexer would throw KeyNotFoundException.
        BehaviorState anchor = GetAnchor(abilityType);

        AIPatternWork work = AddAIStateImpl(CreateBehavior(abilityType), _anchorList[anchor]);

        // Re-sorted so the new entry takes its anchored place between the pattern entries and the
        // higher base entries.
        _patternWorks.Sort((AIPatternWork a, AIPatternWork b) => { return b._priority - a._priority; });

        return work;
    }

    public void RemoveAIState(AIPatternWork work)
    {
        // A running entry is finished through ResetAI before removal so its state gets
        // FinishBaseTask.
        if (work == _currentAI)
        {
            ResetAI();
        }

        _patternWorks.Remove(work);
    }

    private void CheckNextAIPattern()
    {
        // With no current entry everything is eligible: interruption is allowed and the priority
        // floor is int.MinValue.
        bool isInterrupted = true;
        int currentPriority = int.MinValue;
        if (_currentAI != null)
        {
            isInterrupted = _currentAI._interrupted;
            currentPriority = _currentAI._priority;
        }

        // チュートリアルでAIを止める場合
        if (BattleTutorialManager.Instance.IsPauseAI || BattleTutorialManager.Instance.CheckPauseAIChara(this))
        {
            // While the tutorial pauses this character's AI, the last and lowest-priority entry is
            // forced; it is only re-set when it is not already running at that priority.
            AIPatternWork pauseWork = _patternWorks[_patternWorks.Count - 1];
            if (currentPriority != pauseWork._priority)
            {
                SetAIPattern(pauseWork);
            }
            return;
        }

        // AI優先度順に判定
        for (int i=0; i<_patternWorks.Count; ++i)
        {
            AIPatternWork work = _patternWorks[i];
            // The list is sorted, so once an entry is not strictly above the current priority
            // nothing later can be.
            if (work._priority <= currentPriority)
            {
                return;
            }

            // A non-interruptible entry can only be preempted by base entries; the scan ends at
            // the first entry that is not one.
            if (!isInterrupted && !work._baseAI)
            {
                return;
            }

            // 同一プロイリティコレクション
            if (_patternWorks.Count <= i+1 || _patternWorks[i+1]._priority != work._priority)
            {
                // An entry with a unique priority is taken if its state can enter; a preempted
                // entry first hands its saved continue state to its current behavior.
                if (IsAIStateEntry(work))
                {
                    if (work._continue)
                    {
                        work._continue = false;
                        BehaviorState state = work._continueState;
                        work._continueState = BehaviorState.None;

                        bhBase current = work.GetCurrentState();
                        if (current != null)
                        {
                            current.Continue = true;
                            current.ContinueState = state;
                        }
                    }
                    SetAIPattern(work);
                    return;
                }
            }
            else
            {
                // Several entries share this priority. The whole list is filtered, not just the
                // neighbours, and only entries whose state can enter compete.
                List<AIPatternWork> priorityCollect = _patternWorks.Where(a => work._priority == a._priority).ToList();

                List<AIPatternWork> executeCollect = priorityCollect.Where(a => IsAIStateEntry(a)).ToList();
                if (executeCollect.Count > 0)
                {
                    // A preempted entry waiting to continue wins over the lottery, so interrupted
                    // work resumes before anything new starts.
                    AIPatternWork continueAI = executeCollect.Find(a => a._continue);
                    if (continueAI != null)
                    {
                        continueAI._continue = false;
                        BehaviorState state = continueAI._continueState;
                        continueAI._continueState = BehaviorState.None;

                        bhBase current = continueAI.GetCurrentState();
                        if (current != null)
                        {
                            current.Continue = true;
                            current.ContinueState = state;
                        }

                        SetAIPattern(continueAI);
                    }
                    else
                    {
                        // Otherwise WcMath.Lottery is given the candidates' _odds, and the index
                        // it returns selects from executeCollect.
                        int[] odds = executeCollect.Select(a => a._odds).ToArray();

                        int selectIndex = WcMath.Lottery(odds);
                        SetAIPattern(executeCollect[selectIndex]);
                    }
                    return;
                }
                else
                {
                    // No member of the group can enter, so the rest of it is skipped; the group is
                    // contiguous because of the sort. A group of 3 found at i = 2 moves i to 4,
                    // and the loop then continues at 5.
                    i += priorityCollect.Count - 1;
                }
            }
        }
    }

    private bool IsAIStateEntry(AIPatternWork ai)
    {
        // Entry needs the pattern condition and run count to pass, then the entry's current state,
        // or its first state when the index is out of range, must accept CheckEntry; only on
        // success is the corrected index stored.
        if (!CheckAICondition(ai))
        {
            return false;
        }

        // stateが無い場合
        if (ai._states != null && ai._states.Count == 0)
        {
            return false;
        }

        int stateIndex = ai._stateIndex;
        if (stateIndex < 0 || stateIndex >= ai._states.Count)
        {
            stateIndex = 0;
        }

        bhBase state = ai._states[stateIndex];
        bool isEntry = state.CheckEntry();
        if (isEntry)
        {
            ai._stateIndex = stateIndex;
            return true;
        }
        return false;
    }

    private void SetNextAIState()
    {
        // Finishes the current state and starts the next one that accepts entry. When none does,
        // _currentAI is cleared but the entry keeps its advanced _stateIndex and _count, so a
        // later entry check starts from that state.
        if (_currentAI != null)
        {
            bhBase current = _currentAI.GetCurrentState();
            if (current != null)
            {
                current.FinishBaseTask();
            }

            if (!CheckNextAIState())
            {
                _currentAI = null;
            }
        }
    }

    private bool CheckNextAIState()
    {
        if (_currentAI != null)
        {
            // Recursive: states whose CheckEntry fails are skipped. In [A, B, C] running A, if B
            // refuses and C accepts, the index ends at 2 with C started.
            if (_currentAI.IsNextState())
            {
                _currentAI._stateIndex++;
                bhBase state = _currentAI.GetCurrentState();
                if (state != null)
                {
                    if (state.CheckEntry())
                    {
                        state.StartBaseTask();
                        return true;
                    }
                    else
                    {
                        return CheckNextAIState();
                    }
                }
            }
        }
        return false;
    }
    public void ResetAI()
    {
        // The field is cleared before FinishBaseTask runs, so calls made from inside it already
        // see no ex behavior.
        if (_exBehavior != null)
        {
            bhBase ex = _exBehavior;
            _exBehavior = null;
            ex.FinishBaseTask();
        }

        SetAIPattern(null);
    }

    private void SetAIPattern(AIPatternWork ai)
    {
        // _currentAI is switched before the old state finishes, so code reached from
        // FinishBaseTask sees the new entry.
        AIPatternWork prev = _currentAI;
        _currentAI = ai;

        if (prev != null)
        {
            bhBase current = prev.GetCurrentState();
            if (current != null)
            {
                current.FinishBaseTask();
                // The old entry is marked to continue only when a base entry took over; it
                // remembers the new state's mode, or None when the new entry has no state.
                prev._continue = (ai != null && ai._baseAI);
                if (ai != null && ai.GetCurrentState() != null)
                {
                    prev._continueState = ai.GetCurrentState().mode;
                }
                else
                {
                    prev._continueState = BehaviorState.None; 
                }
            }
        }

        if (ai != null)
        {
            // Passing null only finishes the old entry; otherwise the new entry's current state is
            // started.
            bhBase current = ai.GetCurrentState();
            if (current != null)
            {
                current.StartBaseTask();
            }
        }
    }

    // 条件のチェック
    private bool CheckAICondition(AIPatternWork work)
    {
        if (work == null) return false;
        // An exhausted entry never enters, and entries without a pattern or with ai_condition at
        // zero or below always pass this check.
        if (work._count == 0) return false;

        BattleAIPattern pattern = work._pattern;
        if (pattern == null || pattern.ai_condition <= 0)
        {
            return true;
        }

        return _ability.CheckCondition(pattern.Condition, null, true);
    }

    // AIチェンジ
    private void UpdateChangeAI()
    {
        // 操作キャラは判定しない
        if (_type.IsPlayer())
        {
            // Players never switch AI tables.
            return;
        }

        // チェンジテーブルが無い場合はスキップ
        if (!_isChangeAI &&
            _param.changeAiType != AIType.None &&
            _ability.CheckCondition(_param.changeAiCondition, null, true)
            )
        {
            // The switch happens once: _isChangeAI is set afterwards and nothing in this class
            // sets it back.
            _param.aiType = _param.changeAiType;
            CreateAIWork(true);
            _isChangeAI = true;
        }
    }

    // パターンの更新
    private void UpdateAIPattern()
    {
        // Preemption is checked before executing, so a higher entry replaces the current one in
        // the same frame.
        CheckNextAIPattern();

        bool isUpdate = true;
        if (_currentAI != null)
        {
            isUpdate = _currentAI.Execute();
        }
        if (isUpdate)
        {
            AIPatternWork prev = _currentAI;
            if (prev != null && prev.IsNextState())
            {
                SetNextAIState();
            }
            else
            {
                // End of an entry: it is finished, rewound to its first state and its positive run
                // count is spent; an active character then picks its next entry right away instead
                // of idling a frame.
                ResetAI();
                if (prev != null)
                {
                    prev._stateIndex = 0;
                    if (prev._count > 0)
                    {
                        prev._count--;
                    }
                }

                if (IsActive())
                {
                    CheckNextAIPattern();
                }
            }
        }
    }

    // AIの変更
    public void ForceChangeAI(AIType ai)
    {
        // Enemies only. Stop also zeroes the search radius, and the change table is cleared so
        // UpdateChangeAI cannot override the forced type.
        if (_type.IsEnemy())
        {
            if (ai == AIType.Stop)
            {
                _param.searchRadius = 0f;
            }

            _param.aiType = ai;
            _param.changeAiType = AIType.None;
            CreateAIWork(true);
        }
    }

    // AI更新
    private void UpdateAI()
    {
        // While an ex behavior exists it runs alone; when its Execute returns true, ResetAI clears
        // it and normal AI resumes on a later frame.
        if (_exBehavior != null)
        {
            if (_exBehavior.Execute())
            {
                ResetAI();
            }
        }
        else if (!EnemyManager.Instance.IsInterlude())
        {
            // During an interlude or while frozen, the normal AI does nothing at all, not even the
            // near-enemy refresh.
            if (_status.IsFrozen())
            {
                return;
            }

            // The near-enemy list is refreshed before the change and pattern checks of the same
            // frame.
            UpdateNearEnemyList();
            UpdateChangeAI();
            UpdateAIPattern();
        }
    }

    public bhBase SetExBehaviorState(BehaviorState mode)
    {
        // リターン中は中断しない
        if (_exBehavior != null)
        {
            // While an ex behavior runs, requests to run away or return are ignored; any other
            // mode replaces it.
            if (mode == BehaviorState.exRunAway || mode == BehaviorState.exRunReturn)
            {
                return null;
            }
        }

        // The current entry is finished even when the mode turns out not to be handled, in which
        // case the method returns null with no ex behavior.
        ResetAI();

        switch (mode)
        {
            case BehaviorState.exAppear:
                {
                    _exBehavior = new exAppear(this);
                }
                break;

            case BehaviorState.exResult:
                {
                    _exBehavior = new exResult(this);
                }
                break;

            case BehaviorState.exReviveOut:
                {
                    _exBehavior = new exReviveOut(this);
                }
                break;

            case BehaviorState.exRunAway:
                {
                    _exBehavior = new exRunAway(this);
                }
                break;

            case BehaviorState.exRunReturn:
                {
                    _exBehavior = new exRunReturn(this);
                }
                break;

            case BehaviorState.exBlowAway:
                {
                    _exBehavior = new exBlowAway(this);
                }
                break;

            case BehaviorState.exKnockOut:
                {
                    _exBehavior = new exKnockOut(this);
                }
                break;

            case BehaviorState.exRiseFall:
                {
                    _exBehavior = new exRiseFall(this);
                }
                break;

            case BehaviorState.exDimensionHole:
                {
                    _exBehavior = new exDimensionHole(this);
                }
                break;
        }

        if (_exBehavior != null)
        {
            _exBehavior.StartBaseTask();
        }

        return _exBehavior;
    }

    // 現在の動作ステートを取得
    public BehaviorState GetBehaviorState()
    {
        // Max means nothing is running.
        bhBase behavior = GetBehavior();
        if (behavior != null)
        {
            return behavior.mode;
        }
        return BehaviorState.Max;
    }

    public bhBase GetBehavior()
    {
        // The ex behavior takes precedence over the AI entry, matching the order UpdateAI runs
        // them.
        if (_exBehavior != null)
        {
            return _exBehavior;
        }

        if (_currentAI != null)
        {
            return _currentAI.GetCurrentState();
        }

        return null;
    }

    public T GetBehavior<T>() where T : bhBase
    {
        // Searches the current state of every entry in priority order, not only the running one,
        // and returns the first of type T; this is how ReqReaction reaches the Reaction entry.
        T ret = null;
        _patternWorks.Find((work) =>
        {
            bhBase current = work.GetCurrentState();
            if (current != null && current is T)
            {
                ret = (T)current;
                return true;
            }
            return false;
        });

        return ret;
    }

    public void ExecActionEvent()
    {
        // Action events go to the same behavior GetBehavior would return.
        if (_exBehavior != null)
        {
            _exBehavior.ExecActionEvent();
        }
        else if (_currentAI != null)
        {
            bhBase current = _currentAI.GetCurrentState();
            if (current != null)
            {
                current.ExecActionEvent();
            }
        }
    }
    /// <summary>
    /// ターゲットチェック
    /// </summary>
    private void ClearTarget()
    {
        // Backward iteration keeps indices valid while removing entries that are destroyed or no
        // longer targetable.
        for (int i=_attackTargets.Count - 1; i>=0; i--)
        {
            if (_attackTargets[i] == null || !_attackTargets[i].IsTargetable())
            {
                _attackTargets.RemoveAt(i);
            }
        }

        if (_enemyTarget != null && !_enemyTarget.IsTargetable())
        {
            // Losing the enemy target also ends manual targeting.
            _enemyTarget = null;
            _manualTarget = false;
        }

        if (_provokeTarget != null && !_provokeTarget.IsTargetable())
        {
            ClearProvokeTarget();
        }

        if (_damagedTarget != null && !_damagedTarget.IsTargetable())
        {
            _damagedTarget = null;
        }

        if (_lockTarget != null && !_lockTarget.IsTargetable())
        {
            _lockTarget = null;
        }
    }

    /// <summary> 移動ターゲットリクエスト </summary>
    public void RequestMoveTarget(Vector3 pos, MoveReqType type = MoveReqType.Target)
    {
        // 挑発中
        if (_provokeTarget != null)
        {
            // Provoked characters ignore move requests. Otherwise every target is cleared,
            // abilities are told of the move, and the running behavior gets RequestMove.
            return;
        }

        _moveReq = type;
        _moveTarget = pos;
        _enemyTarget = null;
        _manualTarget = false;
        _damagedTarget = null;
        _lockTarget = null;
        _ability.RequestMove(false, false);

        bhBase behavior = GetBehavior();
        if (behavior != null)
        {
            behavior.RequestMove();
        }
    }

    /// <summary> 攻撃ターゲットリクエスト </summary>
    public void RequestEnemyTarget(CharaBehavior target, bool isAuto = false)
    {
        // 挑発中
        if (_provokeTarget != null)
        {
            // Provoked characters ignore target requests. Otherwise the target replaces the attack
            // list and move request, and abilities are informed.
            return;
        }

        SetAttackTarget(target);
        _enemyTarget = target;
        _damagedTarget = null;
        _lockTarget = null;
        _moveReq = MoveReqType.None;
        _ability.RequestMove(true, isAuto);

        // Automatic requests do not interrupt the running behavior and leave manual targeting off.
        if (!isAuto)
        {
            bhBase behavior = GetBehavior();
            if (behavior != null)
            {
                behavior.RequestMove();
            }
        }

        _manualTarget = !isAuto;
    }

    /// <summary>
    /// リクエストのキャンセル
    /// </summary>
    public void CancelRequest()
    {
        // Drops a pending move or target request without touching the attack list or lock target.
        _moveReq = MoveReqType.None;
        _enemyTarget = null;
        _manualTarget = false;
    }

    /// <summary>
    /// 挑発ターゲットリクエスト
    /// </summary>
    public void RequestProvokeTarget(CharaBehavior target)
    {
        // 既に挑発されてたら処理しない
        if (_provokeTarget != null || target == null)
        {
            // Only the first provoke counts; a null target or an active provoke is ignored, as is
            // a character with the Provoke guard flag.
            return;
        }

        // 挑発を防ぐ場合
        if (Constants.GetGuardFlag(GetGuardFlag(), GuardFlag.Provoke))
        {
            return;
        }

        if (_provokeTarget == null)
        {
            ReqReaction(bhReaction.eReactionType.Action, CharaMotionType.ColliHit, 1.0f);
        }

        _provokeTarget = target;

        // The provoke effect varies with the provoker's gender type, and the material shows the
        // provoked state until ClearProvokeTarget.
        _effect.StartProvoke(_provokeTarget._param.genderType == GenderType.Female);
        _material.SetProvoke(true);
     }

    /// <summary>
    /// 挑発ターゲットのクリア
    /// </summary>
    public void ClearProvokeTarget()
    {
        // Safe to call when not provoked; the effect and material are only cleared when a provoke
        // target exists.
        if (_provokeTarget != null)
        {
            _provokeTarget = null;
            _effect.ClearProvoke();
            _material.SetProvoke(false);
        }
    }

    /// <summary>
    /// 近辺にいる敵キャラを返します。
    /// </summary>
    public CharaBehavior GetNearEnemy()
    {
        return _nearAttackChara;
    }

    /// <summary>
    /// 近辺にいる敵キャラかどうか
    /// </summary>
    public bool IsNearEnemy(CharaBehavior target, float nearRate = 1.0f)
    {
        // Only targets already in _nearEnemyList from the last UpdateNearEnemyList count, tested
        // against attackRadius times nearRate.
        if (target == null)
        {
            return false;
        }

        float attackRadius = _param.attackRadius;
        // Non-shooter players with an attack ability use a fixed 1.3 instead of their own radius.
        if (!IsShooterMove() && _ability.AttackAbility != AbilitySkillType.None)
        {
            if (_type.IsPlayer()) attackRadius = 1.3f;
        }

        bool isStrongAttacker = IsStrongAttacker();
        // A strong attacker keeps its locked target in range longer once it has attacked: +0.9 for
        // players, +1.8 for enemies. A player radius of 1.3 then becomes 2.2, and with nearRate
        // 0.5 the test uses 1.1.
        if (isStrongAttacker && _lockTarget == target && _attackCount > 0 )
        {
            attackRadius += _type.IsPlayer() ? 0.9f : 1.8f;
        }

        foreach (BattleUtil.Pair<CharaBehavior, float> pair in _nearEnemyList)
        {
            if (pair.Chara == target)
            {
                if (pair.Chara != null &&  _range.IsCircleIn(pair.Chara, attackRadius * nearRate))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 近辺の敵キャラを更新
    /// </summary>
    public void UpdateNearEnemyList()
    {
        // Rebuilt from scratch each call with the same radius rules as IsNearEnemy, applied per
        // opposing character.
        _nearEnemyList.Clear();

        float attackRadius = _param.attackRadius;
        if (!IsShooterMove() && _ability.AttackAbility != AbilitySkillType.None)
        {
            if (_type.IsPlayer()) attackRadius = 1.3f; 
        }

        bool isStrongAttacker = IsStrongAttacker();

        // 設定を見て公平に
        CharaType opposition = _type.GetOpposition();
        List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(opposition);
        for (int i = 0; i < charas.Count; i++)
        {
            CharaBehavior chara = charas[i];
            float rate = attackRadius;
            if (isStrongAttacker && _lockTarget == chara && _attackCount > 0 )
            {
                rate += _type.IsPlayer() ? 0.9f : 1.8f;
            }

            float distance = 0f;
            // The distance IsCircleIn reports is stored with each match for sorting.
            if (_range.IsCircleIn(chara, rate, out distance))
            {
                _nearEnemyList.Add(new BattleUtil.Pair<CharaBehavior, float>(chara, distance));
            }
        }

        if (_nearEnemyList.Count > 0)
        {
            // Sorted with BattleUtil.Compare; the first entry becomes the near attack character.
            _nearEnemyList.Sort(BattleUtil.Compare);
            _nearAttackChara = _nearEnemyList[0].Chara;
        }
        else
        {
            _nearAttackChara = null;
        }
    }

    /// <summary>
    /// 優先度の一番高い遠隔敵を取得
    /// </summary>
    public CharaBehavior GetRangeEnemy()
    {
        // 飛込んで当てるならフィールド上の敵を取得
        if (IsShooterMove())
        {
            // Shooters ask CharacterManager.FindShot for the first shootable enemy on the field
            // and fall back to the near enemy when it returns nothing.
            CharaType opposition = _type.GetOpposition();
            List<BattleUtil.Pair<CharaBehavior, float>> list =
                    CharacterManager.Instance.FindShot(this, opposition, _transform.position);
            if (list.Count > 0)
            {
                return list[0].Chara;
            }
            else 
            {
                return _nearAttackChara;
            }
        }
        else
        {
            return _nearAttackChara;
        }
    }

    public bool IsFrontEnemy(Vector3 target, CharaBehavior ignoreEnemy = null)
    {
        // Only enemies already in the near list are considered, so an empty list means no enemy in
        // front.
        if (_nearEnemyList.Count == 0)
        {
            return false;
        }

        Vector3 vec = target - _transform.position;

        return IsFrontEnemyImpl(vec, ignoreEnemy);
    }

    private bool IsFrontEnemyImpl(Vector3 dir, CharaBehavior ignoreEnemy = null)
    {
        // An enemy counts as in front when it lies within 30 degrees of dir. Vector3.Angle is
        // unsigned, so the cone is 60 degrees wide; an enemy at 45 degrees is not in front.
        foreach (BattleUtil.Pair<CharaBehavior, float> pair in _nearEnemyList)
        {
            CharaBehavior chara = pair.Chara;
            if (chara == null || chara == ignoreEnemy)
            {
                continue;
            }

            Vector3 enemyVec = chara._transform.position - _transform.position;
            float orgAngle = Vector3.Angle(dir, enemyVec);

            // 30度以内にいる
            if (orgAngle < 30.0f)
            {
                return true;
            }
        }

        return false;
    }
    /**===================================================================
     * 行動クラス生成
     *====================================================================*/

    private bhBase CreateBehavior(BehaviorState type)
    {
        // Maps an AI state to its behavior class; states not listed here yield null.
        bhBase ret = null;
        switch (type)
        {
            case BehaviorState.Berserk: { ret = new bhBerserk(this); } break;
            case BehaviorState.Tired: { ret = new bhTired(this); } break;
            case BehaviorState.SpSkill: { ret = new bhSpSkill(this); } break;
            case BehaviorState.MoveOffset: { ret = new bhMoveOffset(this); } break;
            case BehaviorState.MoveToDefault: { ret = new bhMoveToDefault(this); } break;
            case BehaviorState.MoveTargetGrid: { ret = new bhMoveTargetGrid(this); } break;
            case BehaviorState.AttackNearSimple: { ret = new bhAttackNearSimple(this); } break;
            case BehaviorState.AttackLineSimple: { ret = new bhAttackLineSimple(this); } break;
            case BehaviorState.Reaction: { ret = new bhReaction(this); } break;
            case BehaviorState.Dead: { ret = new bhDead(this); } break;
            case BehaviorState.MoveToEnemy: { ret = new bhMoveToEnemy(this); } break;
            case BehaviorState.SaveField: { ret = new bhSaveField(this); } break;
            case BehaviorState.AdjustLine: { ret = new bhAdjustLine(this); } break;
            case BehaviorState.AutoPlay: { ret = new bhAutoPlay(this); } break;
            case BehaviorState.Wait: { ret = new bhWait(this); } break;
            case BehaviorState.MoveToTarget: { ret = new bhMoveToTarget(this); } break;
            case BehaviorState.MoveToEndLine: { ret = new bhMoveToEndLine(this); } break;
            case BehaviorState.MoveAvoid: { ret = new bhMoveAvoid(this); } break;
            case BehaviorState.MoveWeak: { ret = new bhMoveWeak(this); } break;
            case BehaviorState.MoveGuard: { ret = new bhMoveGuard(this); } break;
            case BehaviorState.AttackNear: { ret = new bhAttackNear(this); } break;
            case BehaviorState.AttackLine: { ret = new bhAttackLine(this); } break;
            case BehaviorState.AttackLineAuto: { ret = new bhAttackLineAuto(this); } break;
            case BehaviorState.Rush: { ret = new bhRush(this); } break;
            case BehaviorState.DashShot: { ret = new bhDashShot(this); } break;
            case BehaviorState.MoveAround: { ret = new bhMoveAround(this); } break;
            case BehaviorState.MoveFollow: { ret = new bhMoveFollow(this); } break;
            case BehaviorState.MoveProvoke: { ret = new bhMoveProvoke(this); } break;
            case BehaviorState.MoveAway: { ret = new bhMoveAway(this); } break;
            case BehaviorState.MoveStraight: { ret = new bhMoveStraight(this); } break;
            case BehaviorState.MoveJob: { ret = new bhMoveJob(this); } break;
            case BehaviorState.MoveReturn: { ret = new bhMoveReturn(this); } break;
            case BehaviorState.MoveEscape: { ret = new bhMoveEscape(this); } break;
            case BehaviorState.MoveSlide: { ret = new bhMoveSlide(this); } break;
            case BehaviorState.MoveNear: { ret = new bhMoveNear(this); } break;
            case BehaviorState.MoveFar: { ret = new bhMoveFar(this); } break;
            case BehaviorState.MoveSupport: { ret = new bhMoveSupport(this); } break;
            case BehaviorState.MoveSearch: { ret = new bhMoveSearch(this); } break;
            case BehaviorState.MoveStep: { ret = new bhMoveStep(this); } break;
            case BehaviorState.MoveTurn: { ret = new bhMoveTurn(this); } break;
            case BehaviorState.MoveSlideLine: { ret = new bhMoveSlideLine(this); } break;
            case BehaviorState.MoveCut: { ret = new bhMoveCut(this); } break;
            case BehaviorState.MoveInvader: { ret = new bhMoveInvader(this); } break;
            case BehaviorState.MoveAnimalBack: { ret = new bhMoveAnimalBack(this); } break;
            case BehaviorState.AttackAnimal: { ret = new bhAttackAnimal(this); } break;
        }
        return ret;
    }

    private bhBase CreateBehavior(AbilitySkillType type)
    {
        bhBase ret = null;

        // Only action abilities get a behavior; others yield null.
        if (type.IsAction())
        {
            ret = new bhActionAbility(this, type);
        }

        return ret;
    }

    private BehaviorState GetAnchor(AbilitySkillType type)
    {
        // BackStepAction takes the higher anchor, other action abilities the lower one, and
        // anything else gets None.
        if (type == AbilitySkillType.BackStepAction)
        {
            return BehaviorState.Anchor_AbilityAction2;
        }
        else if (type.IsAction())
        {
            return BehaviorState.Anchor_AbilityAction1;
        }
        else
        {
            return BehaviorState.None;
        }
    }
    /**===================================================================
     * Flag
     *====================================================================*/

    /// <summary> 攻撃フラグを追加する </summary>
    public void AddAttackFlag(AttackFlag flag)
    {
        // The state flags can be added and reset; GetAttackFlag and GetGuardFlag OR them with the
        // base flags, which ResetFlag leaves untouched.
        _param.attackFlagState = Constants.AddAttackFlag(_param.attackFlagState, flag);
    }

    /// <summary> ガードフラグを追加する </summary>
    public void AddGuardFlag(GuardFlag flag)
    {
        _param.guardFlagState = Constants.AddGuardFlag(_param.guardFlagState, flag);
    }

    /// <summary> flagのリセット </summary>
    public void ResetFlag()
    {
        _param.attackFlagState = 0;
        _param.guardFlagState = 0;
    }

    /// <summary> 攻撃時フラグ設定の取得 </summary>
    public int GetAttackFlag()
    {
        return (_param.attackFlagState | _param.attackFlag);
    }

    /// <summary> 防御時フラグ設定の取得 </summary>
    public int GetGuardFlag()
    {
        return (_param.guardFlagState | _param.guardFlag);
    }

    /// <summary> 攻撃時怯ませ度の取得 </summary>
    public int GetAttackDown()
    {
        // The base, bonus and state parts are summed, and Down subtracts the target's GetGuardDown
        // from this total.
        return _param.baseAttackDown + _param.attackDown + _param.attackDownState;
    }

    /// <summary> 防御時怯まされにくさ度の取得 </summary>
    public int GetGuardDown()
    {
        // Crackup replaces the base and bonus guard with -1. With state 1 and bonus 0 that gives
        // 0; normally base 2, guard 1, state 0 and bonus -1 give 2.
        if (_status.IsCrackup())
        {
            return -1 + _param.guardDownState + _param.guardDownBonus;
        }
        return _param.baseGuardDown + _param.guardDown + _param.guardDownState + _param.guardDownBonus;
    }

    public void DecrementGuardDownBonus()
    {
        // Sets the bonus to -1 rather than lowering it further, and only while the live body is in
        // use.
        if (_param.isLive)
        {
            _param.guardDownBonus = -1;
        }
    }
    /**===================================================================
     * Status
     *====================================================================*/
    /// <summary> 敵へダメージを与える </summary>
    public int Attack(DamageType damageType, CharaBehavior target, int damage, float pushPower, int downLevel, int attackFlag, int fixDamage = 0)
    {
        // Melee form without a bullet; hit effects then aim from the attacker instead of from a
        // projectile.
        return Attack(damageType, target, damage, pushPower, downLevel, attackFlag, fixDamage, null);
    }

    public int Attack(DamageType damageType, CharaBehavior target, int damage, float pushPower, int downLevel, int attackFlag, int fixDamage, Bullet bullet)
    {
        // A null target deals nothing, and a blind attacker shows a miss on the target instead of
        // hitting.
        if (target == null)
        {
            return 0;
        }

        if (_status.IsBlind())
        {
            target._statusGauge.SetMissText();
            return 0;
        }

        float damageRate = 1.0f;
        int orgdamage = damage;
        // Counter damage skips every attacker-side modifier below and is passed through unchanged.
        if (damageType != DamageType.Counter)
        {
            {
                // 助言士の倍率
                float supportRate = _support.GetSupportAttackRate();
                // Support and ability rates multiply in turn, each truncated: 100 at support 1.2
                // gives 120, then ability 1.5 gives 180. damageRate keeps only the ability
                // multiplier, which DamageEffect uses to pick the text style.
                damage = (int)(damage * supportRate);

                orgdamage = damage;

                // アビリティの倍率
                float abilityRate = _ability.GetAttack(target);
                damage = (int)(Mathf.Floor(damage * abilityRate));
                damageRate *= abilityRate;
            }

            // Knockback bonuses come from different abilities for melee and for bullets.
            if (!Constants.GetAttackFlag(attackFlag, AttackFlag.IsBullet))
            {
                // 援護攻撃による攻撃力加算
                AbilityEffect effect = _ability.GetAbility(AbilitySkillType.KnockBackAttack);
                if (effect != null)
                {
                    pushPower += effect._param.push_power;
                }
            } 
            else
            {
                // 貫通攻撃UP
                AbilityEffect effect = _ability.GetAbility(AbilitySkillType.KnockBackShot);
                if (effect != null)
                {
                    pushPower += effect._param.push_power;
                }
            }

            // Abilities can add status flags and stagger depending on the target.
            attackFlag = (attackFlag | _ability.GetAttackFlag(target));
            downLevel += _ability.GetAttackDown(target);

            // 強敵
            if (_type.IsEnemy())
            {
                // Enemy damage is scaled by the battle rule's strength_atk, or 1 without a rule:
                // 180 at 0.8 becomes 144.
                orgdamage = damage;
                float strength_atk = (DataManager.battle.rule != null) ? DataManager.battle.rule.strength_atk : 1;
                damage = (int)(damage * strength_atk);
            }
        }

        // Attacked is private, but callable here because the target is the same class.
        int ret = target.Attacked(damageType, this, damage, pushPower, downLevel, attackFlag, bullet, damageRate, fixDamage);

        // Dealing a hit makes a hidden attacker visible again.
        if (!_isVisible)
        {
            SetVisible(true);
        }

        // Records are taken from the final damage returned by the target.
        if (_type.IsPlayer())
        {
            RecordManager.Instance.AttackPlayer(ret);
        }
        if (target._type.IsPlayer())
        {
            RecordManager.Instance.AttackedPlayer(ret);
        }

        return ret;
    }

    /// <summary>
    /// Damage with no attacking character, used for example by Heal's invert path; it is recorded
    /// as player damage dealt when the target is an enemy and as damage taken otherwise.
    /// </summary>
    public static void AttackOther(DamageType damageType, CharaBehavior target, int damage, float pushPower, int downLevel, int attackFlag, int fixDamage)
    {
        int ret = target.Attacked(damageType, null, damage, pushPower, downLevel, attackFlag, null, 1.0f, fixDamage);

        if (target._type.IsEnemy())
        {
            RecordManager.Instance.AttackPlayer(ret);
        }
        else
        {
            RecordManager.Instance.AttackedPlayer(ret);
        }
    }
    /// <summary> 敵からダメージを受ける </summary>
    private int Attacked(DamageType damageType, CharaBehavior attacker, int damage, float pushPower, int downLevel, int attackFlag, Bullet bullet, float damageRate, int fixDamage)
    {
        // サポートショットのチェック
        if (!Constants.GetAttackFlag(attackFlag, AttackFlag.SupportShot))
        {
            // Every hit that is not itself a support shot may trigger support shots against the
            // attacker. This and the target and near-attack bookkeeping below run before the
            // battle-state, alive and Invisible checks, so even hits that deal nothing update
            // them.
            BulletManager.Instance.CheckSupportShot(this, attacker);
        }

        bool isBullet = Constants.GetAttackFlag(attackFlag, AttackFlag.IsBullet);

        bool isPoison = Constants.GetAttackFlag(attackFlag, AttackFlag.IsPoison);

        // 敵のターゲットを設定
        if (_type.IsEnemy() && attacker != null && attacker._type != _type)            // 敵キャラクター
        {
            // An enemy only adopts the attacker as its damaged target when the attacker is inside
            // its search radius.
            if (_range.IsCircleIn(attacker, _param.searchRadius))
            {
                _damagedTarget = attacker;
            }

            if (!attacker.IsHelperSummon)
            {
                PlayerManager.Instance.LastHit = attacker;
            }
        }

        // 近接攻撃ありか
        if (!isBullet)
        {
            // Any non-bullet hit marks the character as attacked at close range.
            _nearAttacked = true;
        }

        if (BattleManager.Instance.GetState() != BattleManager.State.Battle)
        {
            return 0;
        }

        // 死んでいるか
        if (!IsAlive())
        {
            return 0;
        }

        // ガードフラグ
        int guard_flag = GetGuardFlag();
        if (Constants.GetGuardFlag(guard_flag, GuardFlag.Invisible))
        {
            return 0;
        }

        // キルカウント追加
        if (attacker != null)
        {
            // The attacker's hit counter rises before evasion is checked, so evaded hits still
            // count.
            attacker._ability.AbilityHitUp();
        }

        // Poison skips evasion, bullet guard and defense.
        if (!isPoison)
        {
            // 回避に成功しているかチェック
            damage = _ability.Attacked(attacker, damage, attackFlag, bullet);
            // _ability.Attacked returns 0 for an evaded hit, which ends processing with no
            // effects.
            if (damage == 0)
            {
                return 0;
            }

            // 弾ガード
            // 状態異常や攻撃中以外なら弾ガード出来る
            bool isGuardBullet = (isBullet && (
                 (_param.jobType == JobType.Attacker && !IsSpearman() || _ability.HasAbility(AbilitySkillType.BulletGuard)) &&
                 !_ability.HasAbility(AbilitySkillType.BulletGuardDisable) &&
                 (GetMotion().IsWalk() || GetMotion().IsWait() || GetMotion() == CharaMotionType.Guard) &&
                 (!Constants.GetAttackFlag(attackFlag, AttackFlag.RejectBreak) && !Constants.GetAttackFlag(attackFlag, AttackFlag.GuardBreak)) &&
                 _guardBulletCoolTime <= 0));

            if (isGuardBullet)
            {
                // The motion before guarding is saved only when not already guarding, so a chain
                // of guards returns to the original motion.
                if (_motion._type != CharaMotionType.Guard)
                {
                    _prevGuardBulletState = _motion._type;
                }

                // A rush keeps running; otherwise a 0.5-second guard motion plays facing the
                // default direction.
                if (GetMotion() != CharaMotionType.Rush)
                {
                    SetMotion(CharaMotionType.Guard, 1.0f, 0.5f);
                    _material.InitDirection(_type, true);
                }
                // 0.3-second cooldown, counted down in UpdateAttacker.
                _guardBulletCoolTime = 0.3f;

                GuardEffect(isPoison);

                // 英雄の場合は、大ダメージ
                if (_param.isStrong)
                {
                    // Strong characters block the bullet completely but still take knockback and
                    // status changes; others take half, so 75 becomes 37.
                    AttackedChangeStatus(attacker, damageType, bullet, pushPower, ref downLevel, ref attackFlag, isBullet);
                    return 0;
                }
                else
                {
                    damage = Mathf.FloorToInt(damage * 0.5f);
                }
            }

            if (attacker != null)
            {
                // A heavy knight in a rider rush halves unbreakable bullet damage again, so 100
                // through both guards becomes 25.
                bool isFlagSuccess = (isBullet && IsHeavyKnight() && IsRiderRush() && !Constants.GetAttackFlag(attackFlag, AttackFlag.RejectBreak) && !Constants.GetAttackFlag(attackFlag, AttackFlag.GuardBreak));
                if (isFlagSuccess)
                {
                    GuardEffect(isPoison);
                    damage = Mathf.FloorToInt(damage * 0.5f);
                }
            }
        }

        // 無敵状態
        if (IsInvincible())
        {
            // Invincibility is checked after evasion and guarding, so guard effects can still play
            // on an invincible character.
            return 0;
        }

        // 無敵
        if (Constants.GetGuardFlag(guard_flag, GuardFlag.Invincible))
        {
            GuardEffect(isPoison);
            return 0;
        }

        // 復活状態
        if (GetMotion().IsRevive())
        {
            // Hits during the revive motion do nothing.
            return 0;
        }

        // ダメージ計算
        if (!isPoison)
        {
            // Defense is a damage multiplier built from defense, support and ability rates. For
            // example 200 damage with defense 0.8 against a rider hit by a shooter uses 0.8 × 1.5
            // = 1.2 and gives 240.
            int orgdamage = damage;

            // 助言士の倍率
            float supportRate = _support.GetSupportDefenseRate();

            // アビリティのバフ倍率
            float abilityRate = _ability.GetDefense(attacker);

            float defending = _param.defense * supportRate * abilityRate;

            // In PVP, enemies take at least 0.3 of the damage.
            if (BattleSettingManager.Instance.PVP && _type.IsEnemy())
            {
                defending = Mathf.Max(defending, 0.3f, 0.3f);
            }

            if (_status.IsWound())
            {
                defending *= _status.GetWoundRate();
            }

            // Riders take 1.2 times damage from attackers and 1.5 times from shooters.
            if (attacker != null && _param.jobType.IsRider())
            {
                switch (attacker._param.jobType)
                {
                    case JobType.Attacker:
                        {
                            defending *= 1.2f;
                        }
                        break;

                    case JobType.Shooter:
                        {
                            defending *= 1.5f;
                        }
                        break;
                }
            }

            damage = Mathf.FloorToInt(damage * defending);
            damageRate *= abilityRate;
        }

        // Metal caps every hit at 1 before fixed damage is added; the guard effect is skipped when
        // fixed damage is present.
        if (_ability.HasAbility(AbilitySkillType.Metal))
        {
            if (fixDamage == 0)
            {
                GuardEffect(isPoison);
            }
            damage = 1;
        }

        // Musou hits are reduced by MusouGuard's first float: 0.25 leaves 0.75 of the damage.
        if (Constants.GetAttackFlag(attackFlag, AttackFlag.Musou))
        {
            AbilityEffect effect = _ability.GetAbility(AbilitySkillType.MusouGuard);
            if (effect != null)
            {
                damage = Mathf.FloorToInt(damage * (1.0f - effect._param.GetFloat(0)));
            }
        }

        // Every hit that reaches this point deals at least 1, then fixed damage is added on top: 0
        // becomes 1, plus 5 gives 6.
        if (damage <= 0)
        {
            damage = 1;
        }
        damage += fixDamage;

        // Knockback, stagger and status flags are applied after damage is final; downLevel and
        // attackFlag come back changed for DamageEffect.
        AttackedChangeStatus(attacker, damageType, bullet, pushPower, ref downLevel, ref attackFlag, isBullet);
        
        // ダメージ
        AbilityEffect ability = _ability.GetAbility(AbilitySkillType.PatienceAction);
        // Patience accumulates all damage taken, including damage that only drains the summon
        // gauge.
        if (ability != null)
        {
            abPatience patience = ability._ability as abPatience;
            if (patience != null)
            {
                patience.CurrentDamage += damage;
            }
        }

        // A summoned character pays with summon time instead of hp and returns 0 before
        // DamageEffect, so no damage text or hit effect is shown.
        if (IsSummon())// HUGガードも助っ人と同じゲージ上昇
        {
            float timer = SetSummonTimeDamage(damage);
            return 0;
        }
        else
        {
            if (damage > 0)
            {
                int orgHp = _param.hp;
                // hp is clamped at 0 after the total damage is recorded, and the attacker drains
                // from the full damage value.
                _param.hp -= damage;

                if (_type.IsEnemy())
                {
                    SummonManager.Instance.AddTotalDamage(damage, attacker, this);
                }

                if (_param.hp < 0)
                {
                    _param.hp = 0;
                }

                if (attacker != null)
                {
                    attacker._ability.AbilityDrain(damage);
                }

                // 死亡
                if (orgHp > 0 && _param.hp <= 0)
                {
                    if (attacker != null)
                    {
                        attacker._ability.AbilityKillUp();
                    }

                    if (_param.IsGPThief())
                    {
                        BattlePointManager.Instance.CreatePoint(12, null, this);
                    }

                    if (_type.IsEnemy())
                    {
                        RecordManager.Instance.Kill(this, attacker);
                    }
                    else if (!IsHelperSummon)
                    {
                        RecordManager.Instance.DeadPlayer(this);
                    }
                }

                _motion.UpdateLifeWarning();
            }
        }

        DamageEffect(damage, damageRate, damageType, attacker, bullet, attackFlag, downLevel);

        return damage;
    }

    private void AttackedChangeStatus(CharaBehavior attacker, DamageType damageType, Bullet bullet, float pushPower, ref int downLevel, ref int attackFlag, bool isBullet)
    {
        // 怯ませ度
        if (attacker != null)
        {
            // Stagger and knockback need an attacker; downLevel becomes the level Down accepted, 0
            // when rejected.
            downLevel = Down(downLevel, attacker);

            // ノックバック
            if (!Constants.GetAttackFlag(attackFlag, AttackFlag.NoKnockback))
            {
                Vector3 dir = Vector3.zero;
                // Knockback direction: away from the bullet, along x only from the attacker, fixed
                // along x (+1 for players, -1 for enemies), a fixed side slant, or by default
                // straight away from the attacker.
                if (bullet != null && Constants.GetAttackFlag(attackFlag, AttackFlag.KnockbackBullet))
                {
                    dir = _transform.position - bullet.cachedTransform.position;
                }
                else if (Constants.GetAttackFlag(attackFlag, AttackFlag.KnockbackXAxis))
                {
                    dir = _transform.position - attacker._transform.position;
                    dir.z = 0;
                }
                else if (Constants.GetAttackFlag(attackFlag, AttackFlag.KnockbackFix))
                {
                    dir.x = _type.IsPlayer() ? 1.0f : -1.0f;
                }
                else if (Constants.GetAttackFlag(attackFlag, AttackFlag.KnockbackSide))
                {
                    float angleX = _type.IsPlayer() ? 0.25f : -0.25f;
                    dir = new Vector3(angleX, 0f, -1.0f);
                }
                else
                {
                    dir = _transform.position - attacker._transform.position;
                }

                // Accepted stagger adds push: 0.6, 0.8 or 1.0 for levels 1, 2 and 3 or more, so
                // 0.5 at level 2 becomes 1.3.
                if (downLevel > 0)
                {
                    switch (downLevel)
                    {
                        case 1:
                            {
                                pushPower += 0.6f;
                            }
                            break;

                        case 2:
                            {
                                pushPower += 0.8f;
                            }
                            break;

                        default:
                            {
                                pushPower += 1.0f;
                            }
                            break;
                    }
                }

                _move.Knockback(pushPower, dir, false);
            }
        }

        // 移動・スピード低下
        if (attackFlag != 0)
        {
            // With an attacker that has AttackFlag abilities, each ability's first int selects the
            // hit kind it applies to: 1 normal melee, 2 normal bullet, 3 skill, 4 action.
            if (attacker != null)
            {
                List<AbilityEffect> abilityList = attacker._ability.GetAbilityList(AbilitySkillType.AttackFlag);
                // アビリティの相性チェック
                if (abilityList != null)
                {
                    int ignore_flag = 0;
                    int onlyFlag = 0;
                    foreach (AbilityEffect effect in abilityList)
                    {
                        int flag_check = effect._param.GetInt(0);
                        int flag_value = effect._param.GetInt(1);

                        bool only_flag = false;
                        if ((flag_check == 1 && damageType == DamageType.Normal && !isBullet) ||
                           (flag_check == 2 && damageType == DamageType.Normal && isBullet) ||
                           (flag_check == 3 && damageType == DamageType.Skill) ||
                           (flag_check == 4 && damageType == DamageType.Action))
                        {
                            only_flag = true;
                        }

                        // A matching ability applies the bad statuses in attackFlag with its first
                        // float as duration, or -1 when that float is 0; a non-matching ability
                        // marks its flags for removal.
                        if (only_flag)
                        {
                            onlyFlag |= flag_value;

                            float duration = -1.0f;
                            float duration_value = effect._param.GetFloat(0);
                            if (duration_value != 0.0f)
                            {
                                duration = duration_value;
                            }
                            _status.AddBadStatus(attackFlag, attacker, duration);
                        }
                        else
                        {
                            ignore_flag |= flag_value;
                        }
                    }

                    // For each flag index below CharaStatus.EffectMax, flags marked only by
                    // non-matching abilities are stripped from attackFlag; because it is passed by
                    // ref, the caller's hit effects see the stripped flags. If no ability matches,
                    // no bad status is applied at all.
                    for (int i = 0; i < CharaStatus.EffectMax; ++i)
                    {
                        AttackFlag check_flag = (AttackFlag)i;
                        if (Constants.GetAttackFlag(ignore_flag, check_flag))
                        {
                            if (!Constants.GetAttackFlag(onlyFlag, check_flag))
                            {
                                attackFlag = Constants.RemoveAttackFlag(attackFlag, check_flag);
                            }
                        }
                    }
                }
                else
                {
                    // Without AttackFlag abilities, or without an attacker, every bad status in
                    // the flags applies with the default -1 duration.
                    _status.AddBadStatus(attackFlag, attacker, -1.0f);
                }
            }
            else
            {
                _status.AddBadStatus(attackFlag, null, -1.0f);
            }
        }

        // パラメータ上昇系
        if (attacker != null)
        {
            // The attacker's AttackParamUp abilities each apply a support change to this
            // character, using four floats and the ability id.
            List<AbilityEffect> abilityList = attacker._ability.GetAbilityList(AbilitySkillType.AttackParamUp);
            if (abilityList != null)
            {
                foreach (AbilityEffect effect in abilityList)
                {
                    _support.SetSupport(effect._param.GetFloat(0), effect._param.GetFloat(1), effect._param.GetFloat(2), effect._param.GetFloat(3), attacker, effect._info.Param.ability_id);
                }
            }
        }
    }

    public void Chain(CharaBehavior target, ChainMessage.HitType hitType = ChainMessage.HitType.Normal)
    {
        // A chain needs a target. Players show chain text and create a battle point on every
        // chain; enemies show text only for special hit types.
        if (target == null)
        {
            return;
        }

        if (_type.IsPlayer())
        {
            target._statusGauge.SetChainText(_param.jobType, _param.weaponID, hitType);
            BattlePointManager.Instance.CreatePoint(1, this, target);
        }
        else
        {
            if (hitType != ChainMessage.HitType.Normal)
            {
                target._statusGauge.SetChainText(_param.jobType, _param.weaponID, hitType);
            }
        }

        // HP回復判定
        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.Smash);
        // Smash heals the chaining character, and while summoned also refills the gauge by its
        // second float up to the maximum: 10 of 30 plus 5 gives 15.
        if (effect != null) 
        {
            _ability.AbilityHeal(effect._param, this);

            if (IsSummon())
            {
                float tRecoverRate = effect._param.GetFloat(1);
                if (tRecoverRate != 0)
                {
                    SummonTime = Math.Min(SummonTime + tRecoverRate, SummonTimeMax);
                    _statusGauge.SetTimerRecover();
                }
            }
        }
    }
    private void DamageEffect(int damage, float dmgRate, DamageType damageType, CharaBehavior attacker, Bullet bullet, int attackFlag, int downLevel)
    {
        // Hits from a summoned attacker or Musou hits shake the camera and use the impact ring
        // effect.
        bool isSummonAttack = (attacker != null) && attacker.IsSummon() || Constants.GetAttackFlag(attackFlag, AttackFlag.Musou);
        if (isSummonAttack)
        {
            CameraManager.Instance.SetShake(0.5f, 1f);
        }

        // ダメージエフェクトの再生
        HitEffect(attacker, bullet, attackFlag, downLevel, isSummonAttack);

        bool isPoison = Constants.GetAttackFlag(attackFlag, AttackFlag.IsPoison);
        _material.SetDamage(isPoison);

        // ステータスゲージにダメージを表示
        if (_statusGauge != null)
        {
            // Text style: poison first, then the ability damage rate, which counts as weak above 1
            // and protect below 1; damage to players is drawn in a reddish tint.
            TxtDamage.eMoveType move = TxtDamage.eMoveType.Normal;
            if (isPoison)
            {
                move = TxtDamage.eMoveType.Poison;
            }
            else if (dmgRate > 1)
            {
                move = TxtDamage.eMoveType.Weak;
            }
            else if (dmgRate < 1)
            {
                move = TxtDamage.eMoveType.Protect;
            }

            Color col = _type.IsPlayer() ? new Color(1.0f, 0.5f, 0.5f, 1.0f) : Color.white;
            _statusGauge.SetDamageText(damage, damage.ToString(), col, isSummonAttack, move);
        }

        bool isGeigeki = Constants.GetAttackFlag(attackFlag, AttackFlag.Geigeki);

        // ダメージSE(攻撃側が再生)
        if (attacker != null && attacker._type.IsPlayer())
        {
            bool isShoot = Constants.GetAttackFlag(attackFlag, AttackFlag.IsBullet);
            if (isGeigeki)
            {
                SoundUtil.PlaySE("SE_BATTLE_SPEAR_INTERCEPT", _transform.position);
            }
            else if (isShoot || attacker._param.weaponType.IsBeat())
            {
                SoundUtil.PlaySE("SE_BATTLE_ATTACK_01", _transform.position);
            }
            else
            {
                SoundUtil.PlaySE("SE_BATTLE_ZANGEKI_01", _transform.position);
            }
        }

        if (_type.IsPlayer())
        {
            if (isGeigeki)
            {
                SoundUtil.PlaySE("SE_BATTLE_SPEAR_INTERCEPT", _transform.position);
            }
            else
            {
                SoundUtil.PlaySE("SE_BATTLE_DAMAGE_01", _transform.position);
            }
        }
    }

    private void HitEffect(CharaBehavior attacker, Bullet bullet, int attackFlag, int downLevel, bool isSummonAttack)
    {
        // Only hits with an attacker get a hit effect.
        if (attacker == null)
        {
            return;
        }

        // Effect priority: wound, then any bad-status flag, then summon attack, then the stagger
        // level; level 0 keeps the default effect.
        bool isWoundRound = _status.IsWound();
        string effectName = "be_hit_a";

        // 傷口エフェクト
        if (isWoundRound)
        {
            effectName = "be_hit_wound_a";
        }
        // 状態異常攻撃に設定されてる場合
        else if (CharaStatus.CheckBadStatus(attackFlag))
        {
            effectName = "be_special_attack_sign_a";
        }
        // 召喚攻撃の場合
        else if (isSummonAttack)
        {
            effectName = "be_impact_ring_a";
        }
        else if (downLevel == 1)
        {
            effectName = "be_hit_b";
        }
        else if (downLevel == 2)
        {
            effectName = "be_hit_c";
        }
        else if (downLevel >= 3)
        {
            effectName = "be_hit_d";
        }

        if (effectName != null)
        {
            if (isWoundRound)
            {
                // Wound effects sit at the character's position with no rotation.
                Transform trans = BattleEffectManager.Instance.StartEffect(effectName, null, true, true, false);
                if (trans != null)
                {
                    trans.localPosition = _transform.position;
                }
            }
            // 弾の場合
            else if (bullet != null)
            {
                Transform trans = BattleEffectManager.Instance.StartEffect(effectName, null, true, true, false);
                if (trans != null)
                {
                    // Bullet hits get a random offset of ±0.3 in x and -0.2 to 1.2 in y, rotated
                    // to follow the bullet's direction.
                    Vector3 rand = new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.2f, 1.2f), 0);
                    trans.localPosition = rand + _transform.position + GroundManager.GetOffsetEffectHit();
                    float angle = WcMath.GetAngleZ(new Vector3(0, 1), bullet.Direction) - 90.0f;
                    trans.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
                }
            }
            else if (attacker != null)
            {
                Transform trans = BattleEffectManager.Instance.StartEffect(effectName, null, true, true, false);
                if (trans != null)
                {
                    // Melee hits appear 0.3 units from the target toward the attacker, flattened
                    // to the ground plane and turned around the Y axis.
                    Vector3 vec = _transform.position - attacker._transform.position;
                    vec.y = 0;
                    vec.Normalize();
                    vec *= 0.3f;
                    trans.localPosition = _transform.position - vec + GroundManager.GetOffsetEffectHit();
                    float angle = WcMath.GetAngleY(new Vector3(-1, 0), vec);
                    trans.localRotation = Quaternion.Euler(new Vector3(0, angle, 0));
                }
            }

        }
    }

    public void GuardEffect(bool isPoison = false)
    {
        // Poison never shows a guard; otherwise this plays the guard effect, a short shake and the
        // guard sound.
        if (!isPoison)
        {
            _effect.StartEffect("be_guard_a");
            _material.SetShake(CharaMaterial.ShakeMode.OneShot, 0.3f, 2.0f);
            SoundUtil.PlaySE("SE_BATTLE_GUARD", _transform.position);
        }
    }

    /// <summary> 回復 </summary>
    public void Heal(int healValue, int attackFlag, CharaBehavior healer, int maxOver = 0)
    {
        // 死亡
        if (!IsAlive())
        {
            // Dead characters are not healed and keep their bad statuses.
            return;
        }

        // HP回復反転
        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.HealInvert);
        // HealInvert turns the heal into an equal amount of attacker-less damage, and none of the
        // heal processing below runs.
        if (effect != null)
        {
            AttackOther(DamageType.Normal, this, healValue, 0, 0, 0, 0);
            return;
        }

        // HP回復UP
        if (healValue > 0 && BattleSettingManager.Instance.HealRate != 1.0f)
        {
            // Positive heals are scaled by the battle setting's HealRate and truncated.
            healValue = (int)Math.Floor(healValue * BattleSettingManager.Instance.HealRate);
        }

        // 回復不能か
        if (_status.IsWound())
        {
            // A wounded character is healed by 0 but still shows the wound effect, which is made
            // to follow the pause when the battle is paused.
            healValue = 0;
            GameObject eff = _effect.StartEffect("be_hit_wound_a");
            if (_battleManager.IsPause())
            {
                 PauseParticle particle = eff.AddComponent<PauseParticle>();
                 particle.SetIncludeChildren();
            }
       }

        int orgHp = _param.hp;
        // Even a zero heal goes through HealImpl, whose clamp raises hp to at least 1.
        HealImpl(healValue, maxOver);
        
        int healed = _param.hp - orgHp;

        if (healValue > 0)
        {
            _effect.StartEffect("be_heal_a");
            _material.SetHeal();
        }
 
        // Bad statuses named in attackFlag are removed even when the heal amount was zeroed.
        _status.RemoveBadStatus(attackFlag);

        _motion.UpdateLifeWarning();
    }

    private void HealImpl(int healValue, int maxOver = 0)
    {
        // maxOver is how far hp may exceed hpMax. At 0 the current overheal is kept; with hpMax
        // 100, hp 120 and a heal of 30, the limit stays 120 and hp does not change.
        if (maxOver == 0)
        {
            maxOver = _param.hp - _param.hpMax;
            if (maxOver < 0)
            {
                maxOver = 0;
            }
        }

        // An explicit limit below the current overheal is raised to it, so a heal never lowers hp,
        // and the overheal is capped at hpMax so hp tops out at twice hpMax. A limit of 50 from
        // 120 plus 30 gives 150.
        if (_param.hpMax + maxOver < _param.hp)
        {
            maxOver = _param.hp - _param.hpMax;
        }
        maxOver = Math.Min(_param.hpMax, maxOver);
        
        // 回復量を下に最大値を上に クランプ
        _param.hp = WcMath.Clamp(_param.hp + healValue, 1, _param.hpMax + maxOver);
    }

    /// <summary> ボス回復 </summary>
    public void BossHeal(AbilityScopeType scope, float healRate, int attackFlag)
    {
        // Each healed character gets its own hpMax times healRate: 0.25 of 1000 is 250. Party
        // includes this character when it can act; IgnoreSelfParty skips it.
        List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(_type);
        switch (scope)
        {
            case AbilityScopeType.Self:
                {
                    int healValue1 = Mathf.FloorToInt(_param.hpMax * healRate);
                    Heal(healValue1, attackFlag, this);
                }
                break;

            case AbilityScopeType.Party:
                {
                    for (int i = 0; i < charas.Count; i++)
                    {
                        if (charas[i].CanAction())
                        {
                            int healValue2 = Mathf.FloorToInt(charas[i]._param.hpMax * healRate);
                            charas[i].Heal(healValue2, attackFlag, this);
                        }
                    }
                }
                break;

            case AbilityScopeType.IgnoreSelfParty:
                {
                    for (int i = 0; i < charas.Count; i++)
                    {
                        if (charas[i] != this)
                        {
                            if (charas[i].CanAction())
                            {
                                int healValue2 = Mathf.FloorToInt(charas[i]._param.hpMax * healRate);
                                charas[i].Heal(healValue2, attackFlag, this);
                            }
                        }
                    }
                }
                break;
        }
    }

    // 復活
    public void ReqResurrect(float hpRate, int hp, bool force = false)
    {
        // A summoned character is returned to its live body before its hp is set.
        SummonReturnOrginal();

        // hp is hpMax times hpRate plus the flat hp, clamped to 1..hpMax: 0.5 of 1000 gives 500,
        // ChangeHealRate's fifth float of 1.2 gives 600, and a ResurrectRate of 1.5 gives 900,
        // each step clamped again.
        _param.hp = (int)(_param.hpMax * hpRate) + hp;
        _param.hp = WcMath.Clamp(_param.hp, 1, _param.hpMax);

        ResetState();
        ResetStatus();

        _statusGauge.Reset();

        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.ChangeHealRate);
        if (effect != null)
        {
            _param.hp = Mathf.FloorToInt(_param.hp * effect._param.GetFloat(4));
            _param.hp = WcMath.Clamp(_param.hp, 1, _param.hpMax);
        }

        // 復活率UP
        if (BattleSettingManager.Instance.ResurrectRate != 1.0f)
        {
            _param.hp = (int)Math.Floor(_param.hp * BattleSettingManager.Instance.ResurrectRate);
            _param.hp = WcMath.Clamp(_param.hp, 1, _param.hpMax);
        }

        // The character is reactivated and placed through PlayerManager.AppearRight.
        SetActive(true);

        // 所定の位置に設定する
        PlayerManager.Instance.AppearRight(this, true);

        // エフェクト再生
        _effect.StartEffect("be_return_a");

        // Players get five seconds of invincibility after resurrection.
        if (_type.IsPlayer())
        {
            _invincibleTime = 5.0f;
        }

        if (_type.IsPlayer())
        {
            RecordManager.Instance.ResurrectPlayer();
        }
    }

    /// <summary> 
    /// 繰り返し出現 
    /// </summary>
    public void ReqRepeat()
    {
        // Only enemies with placement info can repeat; the collider is re-enabled and the
        // character comes back at full hp through AppearEnemy's repeat path.
        if (_enemyInfo == null)
        {
            return;
        }

        Collider collider = _bodyTransform.GetComponent<Collider>();
        collider.enabled = true;

        ResetState();
        ResetStatus();
        SetActive(true);
        _param.hp = _param.hpMax;
        _statusGauge.Reset();

        AppearEnemy(_enemyInfo, true);
    }

    /// <summary> 強制的に殺す </summary>
    public void ForceDead()
    {
        // Only hp is zeroed; the AI then handles death on its own, and only non-helper players are
        // recorded as dead here.
        _param.hp = 0;
        if (_type.IsPlayer() && !IsHelperSummon)
        {
            RecordManager.Instance.DeadPlayer(this);
        }
    }
    /**===================================================================
    *　職アビリティ系
    *====================================================================*/
    /// <summary> 
    /// スキル判定のため、職の判定を実装します。個別クラスで使用
    /// </summary>
    private void UpdateJob()
    {
        // Each job updater checks its own conditions and returns early when it does not apply.
        UpdateAttacker();
        UpdateRider();
        UpdateSpearman();
        UpdateCrossbow();
    }

    /// <summary>
    /// スルーを含めた突進中か
    /// </summary>

    public bool CanThrough() {

        // True when left of x = 0, for thieves, or for players on a rider or shooter job that have
        // an enemy target.
        return (_transform.position.x < 0
            || _param.jobType.IsThief()
            || (_type.IsPlayer() && (_param.jobType.IsRider() || IsShooterMove()) && _enemyTarget != null)
           );
    }
    /// <summary> 
    /// ガンナー移動可能 
    /// </summary>
    public bool IsShooterMove() { return _param.jobType.IsShooter(); }

    /**===================================================================
     * Attacker
     *====================================================================*/
    // 更新処理
    private void UpdateAttacker()
    {
        // Runs for attackers and for anyone with Combo3 or BulletGuard.
        if (!_ability.HasAbility(AbilitySkillType.Combo3) && !_ability.HasAbility(AbilitySkillType.BulletGuard))
        {
            if (!_param.jobType.IsAttacker())
            {
                return;
            }
        }

        // Bullet-guard upkeep applies to non-spearmen and to BulletGuard holders: the cooldown
        // falls and a finished guard clip returns to the saved motion.
        if (!IsSpearman() || _ability.HasAbility(AbilitySkillType.BulletGuard))
        {
            // 弾ガードのクールタイム
            if (_guardBulletCoolTime > 0)
            {
                _guardBulletCoolTime -= Time.deltaTime;
            }

            // ガードモーション状態
            if (GetMotion() == CharaMotionType.Guard)
            {
                if (_motion.GetAnimeTime() >= _motion.GetAnimeLength())
                {
                    SetMotion(_prevGuardBulletState);
                }
            }
        }

        // The lock target only survives while a near-attack state is running.
        BehaviorState state = GetBehaviorState();
        if (state != BehaviorState.AttackNear && state != BehaviorState.AttackNearSimple)
        {
            _lockTarget = null;
        }
    }

    /**===================================================================
     * Rider
     *====================================================================*/
    // 騎兵突撃中かどうか
    public bool IsRiderRush() { return ((_ability.HasAbility(AbilitySkillType.Rush) || _param.jobType.IsRider()) && GetMotion() == CharaMotionType.Rush); }

    // 騎兵突撃命中モーション中かどうか
    public bool IsRiderRushHit() { return ((_ability.HasAbility(AbilitySkillType.Rush) || _param.jobType.IsRider()) && GetMotion() == CharaMotionType.RushHit); }

    // 攻撃開始時の処理
    public void StartRiderAttack(CharaBehavior target)
    {
        // Riders only. An attack ability, manual play or a null target cancels the rush state.
        if (!_param.jobType.IsRider()) return;
        if (_ability.AttackAbility != AbilitySkillType.None || !IsAutoPlay() || target == null)
        {
            _rushRun = RushRun.None;
            return;
        }

        float distance = (target._transform.position - _transform.position).magnitude;
        // Rush is readied when the target is within rush distance minus the distance already moved
        // plus the attack radius: with 5, 2 and 1 that is 4 or less.
        if (distance <= GetRiderRushDistance() - _move._moveDistance + _param.attackRadius)
        {
            _rushRun = RushRun.RushReady;
            _rushRunLimit = BattleManager.Instance.GetBattleTime() + 1.0f;
        }
        else
        {
            _rushRun = RushRun.None;
        }
    }

    private void UpdateRider()
    {
        // Runs only without an attack ability and for riders or Rush ability holders.
        if (_ability.AttackAbility != AbilitySkillType.None) return;
        if (!_ability.HasAbility(AbilitySkillType.Rush) && !_param.jobType.IsRider())
        {
            return;
        }

        CharaMotionType motion = GetMotion();
        // Once the accumulated move distance reaches the rush distance, calm motions turn into a
        // rush; non-hero bodies lose one guard-down point through the -1 bonus.
        if (_move._moveDistance >= GetRiderRushDistance())
        {
            if (motion == CharaMotionType.Wait ||
                motion == CharaMotionType.WalkWarn ||
                motion == CharaMotionType.EnemyAppear ||
                motion == CharaMotionType.Crackup ||
                motion == CharaMotionType.RiderBackWalk)
            {

                _rushRun = RushRun.None;
                SetMotion(CharaMotionType.Rush);

                // エフェクト再生
                _effect.StartRush();

                if (!_param.isHero)
                {
                    _param.guardDownBonus = -1;
                }
                return;
            }
        }

        // Outside the rush the effect is cleared, and the guard bonus returns to 0 once the
        // character is not attacking.
        if (motion != CharaMotionType.Rush)
        {
            // 次の攻撃まで
            if (!motion.IsAttack())
            {
                _param.guardDownBonus = 0;
            }

            _effect.ClearRush();
        }
    }

    // 突撃距離
    public float GetRiderRushDistance()
    {
        // RushEffect adds its third float to the base rush distance.
        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.RushEffect);
        if (effect != null)
        {
            return _param.rushDistance + effect._param.GetFloat(2);
        }
        else
        {
            return _param.rushDistance;
        }
    }


    /**===================================================================
     * Spearman
     *====================================================================*/
    /// <summary>
    /// 槍スマッシュ中か？
    /// </summary>
    private void UpdateSpearman()
    {
        // Runs the spear's passive sweep each frame: updates the spear effect and hits opposing
        // characters inside an ellipse ahead of the spear.
        if (!IsSpearman())
        {
            return;
        }

        // No sweep when the motion cannot act or between waves.
        if (!GetMotion().CanAction() || EnemyManager.Instance.IsWaveInterval())
        {
            ClearSpear();
            return;
        }

        _spearSmashCoolTime -= Time.deltaTime;

        bool isWalk = GetMotion().IsWalk();
        bool isSpearWindow = false;
        bool isRotChange = false;
        float angle = _material.GetRealDirection();

        // 回転
        AbilityEffect spearRotateEffect = _ability.GetAbility(AbilitySkillType.SpearRotate);
        // SpearRotate spins the spear: for float0 seconds the angle sweeps 360 degrees from the
        // start facing, then it pauses for float1 seconds, then restarts from the current facing.
        // With 1 and 2, at 0.5 s the angle is start + 180, at 1.5 s it pauses, and at 3 s it
        // restarts.
        if (spearRotateEffect != null)
        {
            abilityEffectParameter param = spearRotateEffect._param;
            // A first int of 0 lets the rotation keep working during attacks and near enemies.
            isRotChange = (param.GetInt(0) == 0);
            float orgSpear = _spearRotTime;

            _spearRotTime += Time.deltaTime;
            if (_spearRotTime < param.GetFloat(0))
            {
                angle = _spearStartRot + (360 * _spearRotTime / param.GetFloat(0));
                isSpearWindow = true;
            }
            else if (_spearRotTime < (param.GetFloat(0) + param.GetFloat(1)))
            {
                // 回転終了時のエフェクト
                if (orgSpear < param.GetFloat(0))
                {
                    _effect.ClearSpear(false, true);
                }
            }
            else
            {
                _spearRotTime = 0;
                _spearStartRot = angle;
                Sound.SE.PlaySE("SE_BATTLE_SPEAR_LOTATION", (CriAtomPlaybackParameters)null);

                // 回転中のエフェクト
                _effect.ClearSpear(false, false);

                isSpearWindow = true;
            }
        }
        else
        {
            _spearRotTime = float.MaxValue;
        }

        // 攻撃中で回転アビリティがなければ、ウインドウ無効
        if (_duringAttack && !isRotChange)
        {
            ClearSpear();
            return;
        }

        // 近くに敵がいる場合
        if (GetNearEnemy() != null && !isRotChange)
        {
            if (isWalk)
            {
                if (IsFrontEnemyImpl(_move._moveDirection))
                {
                    ClearSpear();
                    return;
                }
            }
            else
            {
                ClearSpear();
                return;
            }
        }

        // Base sweep values; non-strong characters get a weaker counter rate of 0.75 and a larger
        // value passed to _repeatHit.AddHit.
        float atkRate = 0.25f;
        int abDownLevel = 0;
        int abAtkDown = 0;
        float effectLength = 1.8f;
        float colliderEffectLength = 2.5f;
        float colliderEffectRadius = 0.75f;
        float effectWidthLength = 1.2f;
        float smash_rate = 1.75f;
        float smash_strong_rate = 2.75f;

        int attackFlag = _param.attackFlag;
        if (!_param.isStrong)
        {
            smash_rate = 0.75f;
            effectWidthLength = 1.5f;
        }

        // SpearEffect adjusts rate, stagger, flags, push and ellipse size; the collider length is
        // capped at 12.
        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.SpearEffect);
        if (effect != null)
        {
            abilityEffectParameter param = effect._param;

            if (param.GetFloat(0) > 0f)
            {
                atkRate *= param.GetFloat(0);
            }

            abDownLevel += param.GetInt(0);
            abAtkDown += param.attack_down;
            attackFlag |= param.attack_flag;

            effectLength += param.push_power;

            if (param.GetFloat(1) != 0f)
            {
                colliderEffectLength += param.GetFloat(1);
                colliderEffectLength = Mathf.Min(colliderEffectLength, 12f);
            }
            if (param.GetFloat(2) != 0f)
            {
                colliderEffectRadius += param.GetFloat(2);
            }
            if (param.GetFloat(3) > 0f)
            {
                smash_rate *= param.GetFloat(3);
            }
            if (param.GetFloat(4) > 0f)
            {
                smash_strong_rate *= param.GetFloat(4);
            }
            if (param.GetFloat(5) > 0f)
            {
                effectWidthLength *= param.GetFloat(5);
            }
        }

        // スマッシュ攻撃
        bool isSmash = false;
        // The effect length is taken before the smash extension, so the drawn spear and the smash
        // position can differ.
        float attackLength = colliderEffectLength;
        AbilityEffect smashEffect = _ability.GetAbility(AbilitySkillType.SpearSmash);
        if (smashEffect != null)
        {
            abilityEffectParameter param = smashEffect._param;
            _spearSmashTime -= Time.deltaTime;

            // 強攻撃時にも回転する条件を満たしているか
            float diffDir = _material.GetRealDirectionDiff();
            if (diffDir > 180.0f)
            {
                diffDir = 360.0f - diffDir;
            }

            // A smash triggers on a turn sharper than the fifth float once the cooldown has run
            // out; it lasts float1 seconds and the cooldown is that duration plus float2.
            if (_spearSmashCoolTime < 0 && diffDir > param.GetFloat(4))
            {
                _spearSmashTime = param.GetFloat(1);
                _spearSmashCoolTime = _spearSmashTime + param.GetFloat(2);
                _material.SetDirectionSpeed(3.0f);
                Sound.SE.PlaySE("SE_BATTLE_SPEAR_ATTACK", (CriAtomPlaybackParameters)null);
            }

            // During a smash the collider reaches float3 further and the rate is multiplied by
            // float0.
            if (_spearSmashTime > 0)
            {
                colliderEffectLength += param.GetFloat(3);

                if (param.GetFloat(0) > 0)
                {
                    atkRate *= param.GetFloat(0);
                }

                isSmash = true;
            }
        }

        // エフェクト
        Quaternion rot = Quaternion.Euler(new Vector3(0, angle, 0));
        // The ellipse is centred halfway along the reach, with half the reach as its long axis and
        // colliderEffectRadius as its width, turned to the spear angle.
        Vector3 pos = rot * new Vector3(0, 0, 1) * colliderEffectLength;
        UpdateSpearEffect(pos, rot, attackLength, colliderEffectRadius, isSmash, isSpearWindow);

        // コリジョン
        pos = pos * 0.5f; // 半径から座標に変換
        Vector3 firstPos = _transform.position + pos;

        _repeatHit.UpdateCoolTime();
        List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(_type.GetOpposition());
        foreach (CharaBehavior chara in charas)
        {
            // A character hit recently is skipped until its repeat-hit cooldown ends.
            if (!_repeatHit.CanHit(chara._index)) continue;

            if (_range.IsEllipseIn(chara, firstPos, colliderEffectLength * 0.5f, colliderEffectRadius, angle - 90.0f))
            {
                // ダメージ計算
                float damage = atkRate;
                int best_attackFlag = attackFlag;
                int totalAbDownLevel = abAtkDown;
                ChainMessage.HitType hitType = ChainMessage.HitType.Normal;

                // 強攻撃判定
                if (chara.IsRiderRush() || chara.IsRiderRushHit())
                {
                    // 強攻撃チェック
                    Vector3 enemy_dir = chara._move._moveDirection;
                    // Counter: a rider charging toward this spearman, less than 90 degrees off,
                    // adds 2 stagger. A head-on meeting within 30 degrees by a strong spearman
                    // that is moving uses the strong rate; otherwise the normal smash rate
                    // applies.
                    Vector3 my_pos = _transform.position - chara._transform.position;
                    float check_angle = Vector3.Angle(enemy_dir, my_pos);
                    if (check_angle < 90.0f)
                    {
                        totalAbDownLevel += 2;
                        float check_angle2 = Vector3.Angle(chara._move._moveDirection, -_move._moveDirection);
                        if (check_angle2 < 30.0f && _param.isStrong && _move._moveDistance > 0)
                        {
                            damage += smash_strong_rate;
                            hitType = ChainMessage.HitType.Daidageki;
                            best_attackFlag = Constants.AddAttackFlag(best_attackFlag, AttackFlag.Geigeki);
                        }
                        else
                        {
                            damage += smash_rate;
                            hitType = ChainMessage.HitType.Geigeki;
                            best_attackFlag = Constants.AddAttackFlag(best_attackFlag, AttackFlag.Geigeki);
                        }
                    }
                }

                // Damage is atk times the summed rate: 100 atk at 0.25 + 2.75 gives 300.
                int dmg = Mathf.FloorToInt(_param.atk * damage);
                dmg = this.Attack(DamageType.Normal, chara, Mathf.FloorToInt(dmg), effectLength, totalAbDownLevel, best_attackFlag, abDownLevel);

                // Chain text and a voice line play only for counters that dealt damage.
                if (hitType != ChainMessage.HitType.Normal && dmg > 0)
                {
                    Chain(chara, hitType);
                    PlayAttackVoice();
                }

                _repeatHit.AddHit(chara._index, effectWidthLength);
            }
        }
    }

    /// <summary>
    /// Hides the spear effect and ends any smash window; the smash cooldown is left running.
    /// </summary>
    private void ClearSpear()
    {
        _effect.ClearSpear(false, true);
        _spearSmashTime = 0;
    }

    private void UpdateSpearEffect(Vector3 smashPos, Quaternion rot, float effectLength, float radius, bool isSmash, bool isRotate)
    {
        Vector3 pos = rot * new Vector3(0, 0, 1) * effectLength;
        // The effect is scaled by the square root of the ratio to the base 2.5 length and 0.75
        // radius: a length of 10 gives scale 2.
        float lengthScale = Mathf.Sqrt(effectLength / 2.5f);
        float radiusScale = Mathf.Sqrt(radius / 0.75f);

        _effect.StartSpear(pos, smashPos, rot, lengthScale, radiusScale, isSmash, isRotate);
    }

    // 槍レインワーク
    public bool IsSpearRush()
    {
        return (IsSpearman() && _effect.IsSpear());
    }

    /// <summary>
    /// A spearman is an attacker holding a LANCE or HANDLANCE weapon.
    /// </summary>
    public bool IsSpearman() { return (_param.jobType == JobType.Attacker && (_param.weaponType == WeaponType.LANCE || _param.weaponType == WeaponType.HANDLANCE)); }

    /**===================================================================
    *  クロスボウ系
    *====================================================================*/
    private void UpdateCrossbow()
    {
        // Crossbow charge builds only while standing and able to act; IsChargeCrossbow reports
        // charged from 3 seconds on, and nothing in this class resets it.
        if (!IsCrossbow()) return;

        CharaMotionType motion = GetMotion();
        if (motion.IsWalk() || !motion.CanAction()) return;

        _crossbowChargeTime += Time.deltaTime;
    }

    public bool IsCrossbow()
    {
        return _ability.HasAbility(AbilitySkillType.Crossbow);
    }

    public bool IsChargeCrossbow()
    {
        return _crossbowChargeTime >= 3.0f;
    }

    public bool IsHeavyKnight()
    {
        return _ability.HasAbility(AbilitySkillType.HeavyKight);
    }

    // 近接(通常攻撃力UP)された際に、被ノックバック移動量減少
    public bool IsStrongAttacker() { return (_param.jobType == JobType.Attacker && _param.isStrong) || _ability.HasAbility(AbilitySkillType.Combo3) ; }
    public bool IsStrongShooter() { return (_param.jobType == JobType.Shooter && _param.isStrong); }

    // 盗賊かどうか
    public void SetDispThiefTreasure(bool disp)
    {
        // For thieves the horse transform is shown and hidden with the rest of the display.
        if (_param.jobType.IsThief())
        {
            _horseTransform.gameObject.SetActive(disp);
        }
    }

    /**===================================================================
     * 救出システム用メソッド
     *====================================================================*/

    /// <summary> 救出クールタイム </summary>
    public float SummonTime
    {
        // Counts down in UpdateSummon. While summoned it is the remaining summon time; otherwise
        // it is a cooldown that must reach 0 before CanUseSummonGauge passes.
        get { return _summonTime.Value; }
        set { _summonTime.Value = value; }
    }

    /// <summary> 救出クールタイム最大 </summary>
    public float SummonTimeMax
    {
        get { return _summonTimeMax.Value; }
        set { _summonTimeMax.Value = value; }
    }

    /// <summary> 助っ人召喚中 </summary>
    public bool IsHelperSummon
    {
        // Helper status is decided by PlayerManager, not stored here.
        get { return PlayerManager.Instance.IsHelper(this); }
    }

    /// <summary> 助っ人召喚できるか </summary>
    public bool CanHelperSummon
    {
        get
        {
            return IsHelperSummon && _helperSummonCount > 0 && !BattleTutorialManager.Instance.IsSummonDisable;
        }
    }

    public bool IsFriend
    {
        get
        {
            return IsHelperSummon && PlayerManager.Instance.IsFriend();
        }
    }

    public Vector3 GetHelperDefaultPos() 
    {
        Vector3 right = Vector3.zero;
        // Helpers stand at column 6, or 7 for shooters, in the middle of the field's z range.
        right.x = GroundManager.GetPosX(6 + (JobTypeExt.IsShooter(_param.jobType) ? 1 : 0));
        right.z = (GroundManager.GetPosZMin() + GroundManager.GetPosZMax()) * 0.5f;

        return right;
    }

    /// <summary> 初期化 </summary>
    public void InitializeSummon()
    {
        // Helpers start on the summoned body with one summon available.
        SummonTime = 0f;
        SummonTimeMax = _heroWork._battleParam.summonTime;

        if (IsHelperSummon)
        {
            _isSummonChara = true;
            _helperSummonCount = 1;
        }
    }

    /// <summary> ボディの表示切替 </summary>
    private void SetBodyActive(CharacterFactory.BodyWork target, bool active)
    {
        // Assumes any body that is present carries a Collider.
        if (target._body != null)
        {
            target._body.gameObject.SetActive(active);
            target._body.GetComponent<Collider>().enabled = active;
        }
        if (target._weapon1 != null)
        {
            target._weapon1.gameObject.SetActive(active);
        }
        if (target._weapon2 != null)
        {
            target._weapon2.gameObject.SetActive(active);
        }
        if (target._horse != null)
        {
            target._horse.gameObject.SetActive(active);
        }
    }

    /// <summary> 召喚可能か </summary>
    public bool CanUseSummonGauge()
    {
        // Needs an empty cooldown and SummonManager's approval.
        return (SummonTime <= 0 && SummonManager.Instance.CanSummon(this));
    }

    public bool IsCoolTime()
    {
        // True while the gauge is still cooling down outside a summon.
        return !IsSummon() && SummonTime > 0;
    }

    /// <summary> 召喚 </summary>
    public void Summon()
    {
        // Swaps to the hero body unless already summoned, fills the gauge and shows the timer;
        // only non-helpers charge SummonManager.
        if (!IsSummon())
        {
            SummonChangeBody();
        }

        SummonTime = SummonTimeMax;

        _statusGauge.SetEnableTimer(true);
        _statusGauge.SetTimer(SummonTime, SummonTimeMax, true);
        if (!IsHelperSummon)
        {
            SummonManager.Instance.UseSummon(this);
        }

        // 強化系
        List<CharaBehavior> charas = CharacterManager.Instance.GetCharas(_type);
        // Every other ally that can act gets the summon bonus.
        foreach (CharaBehavior chara in charas)
        {
            if (chara != this && chara.CanAction())
            {
                chara._ability.AbilitySummonUp();
            }
        }

        // HP回復
        int hpValue = Mathf.FloorToInt(_param.hpMax * 0.2f);
        AbilityEffect effect = _ability.GetAbility(AbilitySkillType.ChangeHealRate);
        if (effect != null)
        {
            hpValue = Mathf.FloorToInt(hpValue * effect._param.GetFloat(3));
        }
        HealImpl(hpValue);

        // 1.5 seconds of invincibility and an immediate next attack.
        _invincibleTime = 1.5f;
        _nextAttackTime = 0.0f;

        // 攻撃継続
        abAttack attack = _ability.GetAbilityClass<abAttack>(_ability.AttackAbility);
        // An attack already in progress keeps going after the swap.
        if (attack != null)
        {
            // 攻撃続行フラグを上げる
            attack.ForceAttack = true;
            _duringAttack = true;
        }
        // 助っ人召喚はゲージを回復しカウントを減らす
        if (IsHelperSummon)
        {
            // Helpers spend a summon, refill the gauge and get their collider back.
            _helperSummonCount--;
            SummonTime = SummonTimeMax;
            RecordManager.Instance.Support();

            Collider collider = _bodyTransform.GetComponent<Collider>();
            collider.enabled = true;
        }

        _effect.StartHero();
        RecordManager.Instance.RevivePlayer(this);
    }

    /// <summary> 召喚終了して対応のキャラクターに戻る </summary>
    public void SummonReturnOrginal()
    {
        // Nothing to do when not summoned. Helpers only empty the gauge and keep their hero body.
        if (!IsSummon())
        {
            return;
        }

        if (IsHelperSummon)
        {
            SummonTime = 0;
            return;
        }

        SummonChangeBody();
        SetMotion(CharaMotionType.Wait);
      

        _effect.ClearHero();
    }

    /// <summary> ボディを変更 </summary>
    public void SummonChangeBody()
    {
        // AI状態へ戻す
        ResetAI();

        // エフェクトを削除
        _effect.Clear();

        // Swaps between the live and hero body works; _isSummonChara decides the direction, and
        // the flag is flipped only after the swap.
        bool isSummon = !_isSummonChara;

        // チェンジ
        CharacterFactory.BodyWork prevOrginal = _liveWork;
        CharacterFactory.BodyWork prevSummon = _heroWork;

        if (_isSummonChara)
        {
            prevOrginal = _heroWork;
            prevSummon = _liveWork;
        }

        // 色のリセット
        _material.ResetCharaMaterial(false);

        // 変更前のリセット
        SetBodyActive(prevOrginal, false);

        // 変更後色々
        _bodyTransform = prevSummon._body;
        _weaponTransform1 = prevSummon._weapon1;
        _weaponTransform2 = prevSummon._weapon2;
        _horseTransform = prevSummon._horse;

        // モーション変更
        _motion.Initialize(prevSummon);
        // The new body's BattleParam becomes _param, taking over the hp from the body being left.
        _param = prevSummon._battleParam;
        _param.hp = prevOrginal._battleParam.hp;
        SetBodyActive(prevSummon, true);

        // コライダー変更
        _material.Initialize(this);

        // 召喚フラグの変更
        _isSummonChara = isSummon;

        // ターゲットリセット
        ResetState(false);

        // ステータスゲージ作成
        CreateStatusGauge();

        // 生前死亡ボディの削除
        if (_summonObj != null)
        {
            // The live-body copy from CreateSummonLive is destroyed on every swap.
            GameObject.Destroy(_summonObj);
        }
    }

    /// <summary> 更新処理 </summary>
    private void UpdateSummon()
    {
        // 敵キャラクターは処理しない
        if (_type.IsEnemy())
        {
            return;
        }

        if (!IsActive())
        {
            return;
        }

        // Summon time drains only outside wave intervals and ex behaviors; when it drops below 0
        // it is set to 3 and exReviveOut takes over.
        float deltaTime = Time.deltaTime;
        if (IsSummon())
        {
            if (!EnemyManager.Instance.IsWaveInterval() && _exBehavior == null)
            {
                SummonTime -= deltaTime;

                _statusGauge.SetTimer(SummonTime, SummonTimeMax);

                float limit = 0;
                if (SummonTime < limit)
                {
                    SummonTime = 3;
                    SetExBehaviorState(BehaviorState.exReviveOut);
                }
            }
        }
        else
        {
            // Outside a summon the cooldown keeps falling, below 0 as well.
            SummonTime -= deltaTime;
        }
    }

    /// <summary>
    /// Revive bosses never count as summoned, even on the hero body.
    /// </summary>
    public bool IsSummon() { return _isSummonChara && !_param.IsReviveBoss(); }

    /// <summary> 死亡モデルの作成 </summary>
    public GameObject CreateSummonLive()
    {
        // No copy without a live body. The copy is built once, with an extra weapon from Resources
        // attached at the sub-weapon node, and is then moved onto the live body and shown on each
        // call.
        if (_liveWork._body == null)
        {
            return null;
        }

        if (_summonObj == null)
        {
            _summonObj = GameObject.Instantiate(_liveWork._body.gameObject) as GameObject;

            GameObject subWeapon = GameObject.Instantiate(Resources.Load("Character/Model/weapon99001_body")) as GameObject;
            Transform parent = CharacterFactory.GetSubWeaponNode(_type, _summonObj.transform);

            Transform trans = subWeapon.transform;
            trans.parent = parent;
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.identity;
        }

        Transform t = _summonObj.transform;
        t.position = _liveWork._body.position;
        t.rotation = _liveWork._body.rotation;

        _summonObj.SetActive(true);

        return _summonObj;
    }

    /// <summary> 召喚中の被ダメージでゲージを減らす </summary>
    private float SetSummonTimeDamage(int damage)
    {
        // The gauge loses half of SummonTimeMax times damage times inv_hpMax: with inv_hpMax
        // 0.002, 50 damage gives 0.1, so 1.5 of a 30-second maximum, and the gauge stops at 0.
        float rate = damage * _param.inv_hpMax;
        float time = SummonTimeMax * rate * 0.5f;
        SummonTime -= time;
        if (SummonTime < 0f)
        {
            SummonTime = 0f;
        }

        _statusGauge.ResetDamageTimer();
        return time;
    }

    /// <summary>デバック助っ人召喚可能フラグ設定</summary>
    public void SetDebugHelperSummonEnable()
    {
        _helperSummonCount = 1;
    }
}
