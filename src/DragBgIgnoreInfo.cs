/// <summary>
/// Tests whether a local-space position lies within the given radius of a center point, on all
/// three axes, edge included.
/// </summary>
public class DragBgIgnoreInfo
{
    private UnityEngine.Vector3 _localCenter;
    private float _radius = 1f;

    public DragBgIgnoreInfo(UnityEngine.Vector3 localCenter, float radius)
    {
        _localCenter = localCenter;
        _radius = radius;
    }

    public bool IsInArea(UnityEngine.Vector3 localPos)
    {
        return UnityEngine.Vector3.Distance(_localCenter, localPos) <= _radius;
    }
}
