/// <summary>
/// Implements IDragBgIgnoreInfo as a distance test: a local position is inside when it lies within
/// the radius of the center, edge included.
/// </summary>
public class DragBgIgnoreInfoCircle : IDragBgIgnoreInfo
{
    private UnityEngine.Vector3 _localCenter;
    private float _radius = 1f;

    public DragBgIgnoreInfoCircle(UnityEngine.Vector3 localCenter, float radius)
    {
        _localCenter = localCenter;
        _radius = radius;
    }

    public bool IsInArea(UnityEngine.Vector3 localPos)
    {
        return UnityEngine.Vector3.Distance(_localCenter, localPos) <= _radius;
    }
}
