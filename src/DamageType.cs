/// <summary>
/// Kinds of damage source, numbered 0 to 3 in declaration order.
/// </summary>
public enum DamageType
{
    Normal,
    Skill,
    Action,
    Counter,
}
