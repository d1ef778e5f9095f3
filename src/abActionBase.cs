/*
 * Base for ability actions that play a skill motion. StartTask reads the cool and cancel times and
 * starts the motion, Execute advances it each frame and counts the cancel time down, and
 * FinishTask stops it. A move request ends the action only once the cancel time has run out, by
 * making Execute return true.
 */
using UnityEngine;

/// <summary>
/// キャラアビリティ.アクションモーション
/// </summary>
public class abActionBase : abBase
{
    protected bool _abilityRequest = false;
    protected float _animationTime;                    // アニメーション再生時間（秒）
    protected float _coolTime;                         // 行動クールタイム（秒）.この時間は次のアビリティ発動を行わない.
    protected float _cancelTime;                       // キャンセル可能時間（秒）.キャンセルし移動が可能になるまでの時間.この時間の間しか移動準備結果によるキャンセルを行わない.
    protected bool _isCanceled;

    protected SkillMotion _skillMotion = new SkillMotion();

    public abActionBase(CharaBehavior chr, AbilityEffect ability) : base(chr, ability) { }

    public override void StartTask()
    {
        SetStateParam();

        _coolTime = GetCoolTime();
        _cancelTime = GetCancelTime();
        _isCanceled = false;
        _skillMotion.Initialize(_chara, _motion, GetMotionTime(0), 0f, false);
        _chara.PlayAttackVoice();
    }

    public override void FinishTask()
    {
        _abilityRequest = false;

        _skillMotion.Terminate();
    }

    public override bool Execute()
    {
        _skillMotion.Update();
        _cancelTime -= Time.deltaTime;
        return _isCanceled;
    }

    public override void RequestMove(bool isEnemyTarget, bool isAuto)
    {
        // Requests made while cancel time remains are dropped, not kept; a later request is needed
        // to cancel.
        if (_cancelTime <= 0f)
        {
            _isCanceled = true;  // 移動準備が出来たので移動キャンセル可能状態にしておく
        }
    }

    /// <summary>
    /// 任意のモーションを再生する.
    /// </summary>
    protected void SetMotion(int motionNo = 0, int motionTimeNo = 0)
    {
        float motionTime = GetMotionTime(motionTimeNo);
        // The motion length returned is kept in _animationTime.
        _animationTime = _skillMotion.StartMotion(motionNo, motionTime, 0f);
    }

    protected bool IsFrontEnemy(CharaBehavior enemy)
    {
        // Null, not waiting to hit, or not targeting this character all give false before the
        // direction is checked.
        if (enemy == null)
        {
            return false;
        }

        if (enemy._attackWaitHit == false)
        {
            return false;
        }

        if (enemy.IsAttackTarget(_chara) == false)
        {
            return false;
        }

        // With the player direction an enemy at the same or smaller x counts as in front;
        // otherwise only a strictly larger x does, so dif 0 counts only in the first case.
        var dif = enemy._transform.position.x - _chara._transform.position.x;
        if (_chara._material.IsPlayerDirection())
        {
            return (dif <= 0);
        }
        else
        {
            return (dif > 0);
        }
    }
}
