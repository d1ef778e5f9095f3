/*
 * Caches the object's GameObject and Transform on first access, so later reads of cachedGameObject
 * and cachedTransform return the stored references; SafeDestroy hands a reference to
 * WcUtil.SafeDestroy.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour {

    private GameObject _goMy = null ;
    private Transform _trMy = null ;

    public GameObject	cachedGameObject
    {
        get
        {
            if( _goMy == null)	{ _goMy = base.gameObject ;}
            return _goMy ;
        }
    }

    public Transform	cachedTransform
    {
        get
        {
            if( _trMy == null)	{ _trMy = base.transform ;}
            return _trMy ;
        }
    }


    public static void	SafeDestroy(ref BaseObject obj)
    {
        WcUtil.SafeDestroy( ref obj ) ;
    }
}
