/// <summary>
/// Treats an ability status as valid when it is Valid or Using; any other status is not valid.
/// </summary>
public static class ResponseDataAbilityExt
{
    //---------------------------------------------------------------------------------
    public static bool IsValid(this GreatBattle.MetaDataManager.AbilityStatus type)
    {
        return (type == GreatBattle.MetaDataManager.AbilityStatus.Valid || type == GreatBattle.MetaDataManager.AbilityStatus.Using);
    }
}
