/*
 * Declares enums shared across the game for job and attribute types, character side, move
 * requests, motion states, core kinds, gender and fade colors. A member without an explicit value
 * is one more than the member before it. So JobType.Max is 92 after PointThief = 91, and
 * CharaMotionType starts at Walk = 0 after None = -1. Inserting a member therefore shifts all
 * later implicit values.
 */
using UnityEngine;
using System.Security.Cryptography;

public enum JobType
{
	Attacker,	//アタッカー
	Rider,		//騎兵
	Shooter,	//射手
	Healer,		//傷命士

	Normal,     //無属性
	All,		//全属性
	Thief,		//盗賊
	Golem,      //ゴーレム
	Animal,     //動物
	Meta,       //メタ

	SummonThief = 90,	//盗賊用特殊属性
	PointThief = 91,	//盗賊用特殊属性
	Max,
};

public enum CharaType
{
    Player,
    Enemy,
    All,
};

public enum MoveReqType
{
    None,
    Auto,
    Return,
    Target,
};


public enum CharaMotionType
{
    None = -1,

    Walk,
    WalkWarn,
    Wait,
    WaitWarn,
    Attack,
    Shot,
    Guard,

    Stun,
    ColliHit,
    DamageS,
    DamageM,
    DamageL,
    Dead,

    Win,
    BlowAway,
    Rise,
    Fall,
    KnockOut,

    Blind,
    Crackup,
    Frozen,

    EnemyAppear,
    BossAppear,
    ReviveIn,
    ReviveOut,

    Combo0,
    Combo1,
    Combo2,

	Rush,
	RushHit,
	RushKnockback,

	RiderBackWalk,
	AnimalRun,
	AnimalBite,

	AnimalBackWalk,
	Skill,
};

public enum CoreType
{
    None,
    Colored,
    Unique,
    Almighty,
}

public enum GenderType
{
    Male,
    Female,
};


public enum FaderType
{
	Black,
	White,
}
