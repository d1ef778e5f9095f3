/*
 * Lists the behavior states a character can run, and a record that ties a side, an AI type and a
 * job to an ordered array of states. The CharaBSDict alias keys such records by BehaviorState.
 */
using UnityEngine;
using System.Collections.Generic;

using CharaBSDict = System.Collections.Generic.Dictionary<BehaviorState, BehaviorStateData>;

public enum BehaviorState
{
    None,
    Dead,
    Reaction,
    Wait,
    Interval,
    SaveField,
    AdjustLine,
    AttackLineAuto,
    AttackNear,
    AttackLine,
    Rush,
    MoveToTarget,
    MoveToEnemy,
    MoveToEndLine,
    MoveFollow,
    MoveAway,
    MoveStraight,
    MoveAvoid,
    MoveGuard,
    MoveAround,
    MoveReturn,
    MoveWeak,
    MoveJob,
    MoveNear,
    MoveFar,
    MoveSupport,
    MoveSlide,
    MoveStep,
    MoveTurn,
    MoveSlideLine,
    MoveCut,
    MoveInvader,
    ActionAbility,
    AutoPlay,
    AttackAnimal,
    MoveAnimalBack,
    DashShot,

    /// <summary>
    /// Numbering jumps to 1000 here. Berserk is set to 1002 and Tired follows at 1003, then
    /// MoveToDefault restarts at 1007, so 1001 and 1004 to 1006 have no name.
    /// </summary>
    SpSkill = 1000,
    Berserk = 1002,
    Tired,
    MoveToDefault = 1007,
    AttackNearSimple,
    AttackLineSimple,
    MoveSearch,
    MoveOffset,
    MoveTargetGrid,
    MoveEscape,
    MoveProvoke,
    exAppear,
    exResult,
    exReviveOut,
    exRunAway,
    exRunReturn,
    exBlowAway,
    exKnockOut,
    exRiseFall,
    exDimensionHole,
    Anchor_AbilityAction1,
    Anchor_AbilityAction2,

    Max,
};

public struct BehaviorStateData
{
    public CharaType _charaType;
    public AIType _aiType;
    public JobType _jobType;
    public BehaviorState[] _states;
};
