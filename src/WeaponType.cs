/// <summary>
/// 職種
/// </summary>
public enum WeaponType
{
    Guitar,
    Watermelon,
    Lance,
    Scarf,
    Fan,
    Dress,
    Flag,
    Bat,
    Foodstuff,
    Axe,
    BlindGuitar,
    BlindWatermelon,
    Bow,
    Sword,
    Spear,
    Bouquet,
    Star,
    Date,
    Ing,
    Crow,
    PokemonGuitar,
    PokemonWatermelon,
    Pickaxe,
    Crosssdstringm,
    Charging,
    Party,
    Leash,
    Cannon,
    EggBox,
    Jenka,
    Banana,
    PlayBall,
    CocaRin,
    LifeSaver,
    ConstructionCone,
    Hammerhead,
    Seeds,
    PokemonBall,
    Bunkie,
    JapaneseRedCross,
    Collider,
    Bag,
    Morningstar,
    JokerCard,
    Mouse,
    Gemstone,
    Lamp,
    Animal,
    Custard,
    /// <summary>
    /// None comes last, so new weapons inserted before it shift its numeric value.
    /// </summary>
    None,
}

public static class WeaponTypeExt
{
    public static bool IsGuitar(this WeaponType type)
    {
        switch (type)
        {
        case WeaponType.Guitar:
        // Blind and Pokemon variants count as guitars for these checks.
        case WeaponType.BlindGuitar:
        case WeaponType.PokemonGuitar:
            return true;
        default:
            return false;
        }
    }
    public static bool IsBow(this WeaponType type)
    {
        switch (type)
        {
        // Only Bow counts; IsBow decides the narrow 0.7 shooting lane.
        case WeaponType.Bow:
            return true;
        default:
            return false;
        }
    }
}
