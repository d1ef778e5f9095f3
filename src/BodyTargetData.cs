/// <summary>
/// Contracts for objects identified by a long key, either single or chosen by key type.
/// </summary>
public interface IBodyTargetData
{
    long _uniqueKey { get; }
}

public interface IBodyTragetDataMulti
{
    long GetUniqueKey(int keyType);
}
