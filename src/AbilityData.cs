/*
 * Classifies ability kinds and ability skill kinds through extension methods on the two enums, so
 * callers test a value's group without comparing members themselves. Skill kinds fall into numeric
 * bands: 100 to 199 are actions and 200 to 299 are attacks. Every value outside both bands counts
 * as a field effect, and the other tests are explicit member lists.
 */
using System;
using UnityEngine;

internal static class AbilityTypeExt
{
    // 潜在かどうか
    public static bool IsPotential(this AbilityType type)
    {
        return type == AbilityType.PotentialHp || type == AbilityType.PotentialAtk;
    }
    // 表示対象かどうか
    public static bool IsDispType(this AbilityType type)
    {
        // The other types, potential ones included, are not displayed.
        return type == AbilityType.Attack || type == AbilityType.Field || type == AbilityType.Action || type == AbilityType.Musou;
    }
}

public static class AbilitySkillTypeExt
{
    public static bool IsAttack(this AbilitySkillType type)
    {
        // The range is 200 to 299; the Musou band (300 up) is not an attack.
        return (int)type >= 200 && (int)type < 300;
    }
    public static bool IsAction(this AbilitySkillType type)
    {
        return (int)type >= 100 && (int)type < 200;
    }
    public static bool IsFieldEffect(this AbilitySkillType type)
    {
        // Defined by exclusion: 300 fails both band tests and returns true, while 150 passes
        // IsAction and returns false.
        return !IsAction(type) && !IsAttack(type);
    }
    public static bool IsOnetime(this AbilitySkillType type)
    {
        return type == AbilitySkillType.Heal || type == AbilitySkillType.Resurrection;
    }
    public static bool IsShot(this AbilitySkillType type)
    {
        return type == AbilitySkillType.NormalShot || type == AbilitySkillType.Laser || type == AbilitySkillType.RepeatShot ||
            type == AbilitySkillType.AllDirShot || type == AbilitySkillType.FallRock || type == AbilitySkillType.ExplosionShot || 
            type == AbilitySkillType.PenetrateShot || type == AbilitySkillType.ScatterShot || type == AbilitySkillType.XmasShot ||
            type == AbilitySkillType.RemoteShot;
    }
    public static bool IsAllDirShot(this AbilitySkillType type)
    {
        // Both members here are also in IsShot, so an all-direction shot is always a shot as well.
        return type == AbilitySkillType.AllDirShot || type == AbilitySkillType.FallRock;
    }
    public static bool IsDerive(this AbilitySkillType type)
    {
        return type == AbilitySkillType.PlayerDeadCount || type == AbilitySkillType.RevenantCount ||
            type == AbilitySkillType.RangeCount || type == AbilitySkillType.Job || type == AbilitySkillType.Range ||
            type == AbilitySkillType.RangeCountFirst;
    }
    public static bool IsRange(this AbilitySkillType type)
    {
        // RangeCount, Range and RangeCountFirst also pass IsDerive, so a skill can be both a
        // derive kind and a range kind.
        return type == AbilitySkillType.RangeCount || type == AbilitySkillType.Range || type == AbilitySkillType.RangeCountFirst || 
            type == AbilitySkillType.RangeSlipDamage || type == AbilitySkillType.RangeParamUp;
    }
}
