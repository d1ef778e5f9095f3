/*
 * Loads a resource through the ResourceManager cache when that singleton exists, and otherwise
 * straight from Resources.
 */
using UnityEngine;

public class LoadUtil
{
    public static Object ResourcesLoad(string resPath)
    {
        if (SingletonMonoBehaviour<ResourceManager>.Exists())
        {
            return SingletonMonoBehaviour<ResourceManager>.Instance.Load(resPath, false);
        }
        return Resources.Load(resPath);
    }
}
