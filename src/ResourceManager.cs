/*
 * Keeps a singleton cache of loaded assets keyed by the exact name passed to Load; each entry
 * holds the asset and a count of the Load calls that returned it. Load reuses a live cached asset,
 * loads again when the entry's object has been destroyed, and caches only successful loads. Clear
 * empties the whole table; nothing in this class lowers the count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
    class Cache
    {
        public Object _obj;
        public int _ref;
    }

    private Dictionary<string, Cache> _cacheTable = new Dictionary<string, Cache>();

    void Awake()
    {
    }

    // キャッシュしているゴミオブジェクトの掃除
    public void Clear()
    {
        _cacheTable.Clear();
    }

    /// <summary>
    /// プレハブ読み込み.
    /// </summary>
    /// <param name="prefabName">プレハブ名.拡張子不要. resources直下のプレハブは PrefabName のみ resources/temp/abc.prefabは "temp/abc"</param>
    /// <param name="isAssetBundle">アセットバンドルからのロードの場合はtrue</param>
    public Object Load(string prefabName, bool isAssetBundle = false)
    {
        Object obj = null;
        bool isLoad = false;

        Cache cache = null;
        if (_cacheTable.TryGetValue(prefabName, out cache))
        {
            // A destroyed or unloaded Unity object compares equal to null, so such a stale entry
            // is dropped and the asset loaded again.
            if (cache == null || cache._obj == null)
            {
                _cacheTable.Remove(prefabName);
                isLoad = true;
            }
            else
            {
                obj = cache._obj;
                cache._ref++;
            }
        }
        else
        {
            isLoad = true;
        }

        if (isLoad)
        {
            // Bundle and Resources loads share one table, so the same name loaded both ways
            // returns whichever was cached first.
            if (isAssetBundle)
            {
                obj = AssetBundleManager.Instance.GetObject(typeof(GameObject), prefabName, null);
            }
            else
            {
                obj = Resources.Load(prefabName);
            }

            // A failed load is not cached, so every later call for a missing name tries again and
            // returns null.
            if (obj != null)
            {
                Cache cacheNew = new Cache();
                cacheNew._obj = obj;
                cacheNew._ref = 1;

                _cacheTable[prefabName] = cacheNew;
            }
        }


        return obj;
    }
}
