/// <summary>
/// Classifies weapon types as bow, projectile or blunt weapons, gives each its display label, and
/// derives a standard motion ID from weapon and job. The groups overlap: BOW is both a bow and a
/// shooter.
/// </summary>
public static class WeaponTypeExt
{
    public static bool IsBow(this WeaponType type)
    {
        switch (type)
        {
        case WeaponType.BOW:
            return true;
        default:
            return false;
        }
    }
    // 射撃武器（弾を撃つ）かどうか
    public static bool IsShooter(this WeaponType type)
    {
        switch (type)
        {
        case WeaponType.BOW:
        case WeaponType.GUN:
        case WeaponType.RIFLE:
        case WeaponType.CROSSBOW:
            return true;
        default:
            return false;
        }
    }
    // 打撃武器（殴る）かどうか
    public static bool IsBeat(this WeaponType type)
    {
        switch (type)
        {
        case WeaponType.ROD:
        case WeaponType.CLUB:
        case WeaponType.HAMMER:
        case WeaponType.SHIELD:
            return true;
        default:
            return false;
        }
    }
    // 武器種の表示名
    public static string GetTypeSting(this WeaponType type)
    {
        switch (type)
        {
        case WeaponType.SWORD:      return "剣";
        case WeaponType.SICKLE:     return "大鎌";
        case WeaponType.LANCE:      return "槍";
        case WeaponType.BOW:        return "弓";
        case WeaponType.GUN:        return "銃";
        case WeaponType.ROD:        return "杖";
        case WeaponType.MAGIC:      return "魔導書";
        case WeaponType.KNIFE:      return "ナイフ";
        case WeaponType.AXE:        return "斧";
        case WeaponType.BLADE:      return "刃張りハリセン";
        case WeaponType.RIFLE:      return "ライフル";
        case WeaponType.KATANA:     return "刀";
        case WeaponType.CLUB:       return "棍棒";
        case WeaponType.HAMMER:     return "ハンマー";
        case WeaponType.SHIELD:     return "盾";
        case WeaponType.CROSSBOW:   return "弩";
        // HANDLANCE shares the LANCE label, so the two cannot be told apart by text; unlisted
        // types give an empty string.
        case WeaponType.HANDLANCE:  return "槍";
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// 武器種と職種から通常モーションのIDを決める。
    /// The swordsman (Attacker with SWORD) is 20002, the id callers fall back to; the others step
    /// from it by 1 per weapon type and 100 per job.
    /// </summary>
    public static int GetMotionID(this WeaponType type, JobType job)
    {
        // For a job whose value is 1 and a weapon two places after SWORD, the result is 20002 +
        // 100 + 2 = 20104. IDs stay distinct only while weapon offsets from SWORD lie between 0
        // and 99.
        return 20002 + (int)job * 100 + ((int)type - (int)WeaponType.SWORD);
    }
}
