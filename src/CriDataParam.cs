/// <summary>
/// Holds an acb name and an awb name together as one value.
/// </summary>
public struct CriDataParam
{
    public string acb;
    public string awb;
}
