/*
 * Helpers for NGUI widget objects: finding children by name or path, loading and instantiating
 * prefabs from Resources with optional parenting, and setting widget state only when the target is
 * not null. The load and create methods build on each other: each Create calls ResLoad, the typed
 * forms call the untyped ones, and every Create returns a new instance that the caller must
 * destroy.
 */
using UnityEngine;

/// <summary>
///	Widget用Util
/// </summary>
public static class WidgetUtil
{
    /// <summary>
    /// GameObject検索用
    /// </summary>
    public static GameObject FindChildGameObject(GameObject goRoot, string name)
    {
        // The search is by Transform, so any named object matches, since every GameObject has one.
        Transform tr = FindChild<Transform>(goRoot, name);
        if (tr != null) return tr.gameObject;
        return null;
    }
    public static T FindChild<T>(GameObject goRoot, string name) where T : Component
    {
        if (goRoot == null) return null;
        if (string.IsNullOrEmpty(name)) return null;
        // Passing true includes inactive children, and the result also holds goRoot's own
        // component, so the root matches when its own name equals name.
        T[] children = goRoot.GetComponentsInChildren<T>(true);
        T child = null;
        for (int i = 0, imax = children.Length; i < imax; ++i)
        {
            T c = children[i];
            // The first match in the array order wins, so when names are duplicated only that one
            // is returned.
            if (c.name == name)
            {
                child = c;
                break;
            }
        }
        return child;
    }
    public static T FindChildByPath<T>(this Transform trRoot, string path) where T : Component
    {
        // The path is relative to trRoot and can descend several levels with slashes, such as
        // "Panel/Button"; unlike FindTransform, a null trRoot is not checked here.
        Transform tr = trRoot.FindChild(path);
        if (tr == null) return null;
        T t = tr.GetComponent<T>();
        if (t == null) return null;
        return t;
    }
    /// <summary>
    /// Returns plain GetComponent's result, null when the component is missing; nothing is logged
    /// here, and the InChildren forms below do the same.
    /// </summary>
    public static T GetComponentWarn<T>(this GameObject go) where T : Component
    {
        T t = go.GetComponent<T>();
        return t;
    }
    public static T GetComponentWarn<T>(this MonoBehaviour go) where T : Component
    {
        T t = go.GetComponent<T>();
        return t;
    }
    public static T GetComponentInChildrenWarn<T>(this GameObject go) where T : Component
    {
        T t = go.GetComponentInChildren<T>();
        return t;
    }
    public static T GetComponentInChildrenWarn<T>(this MonoBehaviour go) where T : Component
    {
        T t = go.GetComponentInChildren<T>();
        return t;
    }
    /// <summary>
    /// Null root or empty path returns null before Find is reached.
    /// </summary>
    public static Transform FindTransform(Transform trRoot, string path)
    {
        if (trRoot == null) return null;
        if (string.IsNullOrEmpty(path)) return null;
        Transform tr = trRoot.Find(path);
        return tr;
    }
    public static void Parent(Transform trChild, Transform trParent) {
        // Places the child at the parent's origin with no rotation and unit scale.
        Parent(trChild, trParent, Vector3.zero, Quaternion.identity);
    }
    public static void Parent(this Transform trChild, Transform trParent, Vector3 localPos, Quaternion localQut) {
        // SetParent keeps the world position, but the next three lines overwrite the local values,
        // so the result depends only on the arguments.
        trChild.SetParent(trParent);
        trChild.localPosition = localPos;
        trChild.localRotation = localQut;
        trChild.localScale = Vector3.one;
    }

    /// <summary>
    /// 指定パスのオブジェクトをロードする
    /// </summary>
    public static Object ResLoad(string path) {
        Object o = Resources.Load(path);
        return o;
    }

    /// <summary>
    /// 型をつけて指定パスのオブジェクトをロードする
    /// </summary>
    public static T ResLoad<T>(string path) where T : class {
        Object obj = ResLoad(path);
        // as T yields null when the loaded object is of another type, for example when asking for
        // a Texture2D from a prefab path.
        if(obj != null) return obj as T;
        return null;
    }

    /// <summary>
    /// 指定パスのオブジェクトを生成する
    /// ※注意：呼んだ側でDestroyすること
    /// </summary>
    public static GameObject Create(string resPath) {
        Object obj = ResLoad(resPath);
        if(obj == null) {
            return null;
        }
        // Instantiate clones the loaded asset, and as GameObject gives null when that asset is not
        // a GameObject.
        return GameObject.Instantiate(obj) as GameObject;
    }

    /// <summary>
    /// 型をつけて指定パスのオブジェクトを生成する
    /// ※注意：呼んだ側でDestroyすること
    /// </summary>
    public static T Create<T>(string resPath) where T : Component {
        GameObject go = Create(resPath);
        if(go == null) return null;
        // Returns null when the new instance has no T on its root object.
        T t = go.GetComponent<T>();
        return t;
    }

    /// <summary>
    /// 型をつけて指定パスのオブジェクトを生成しinstantiateした上で親のとして登録する
    /// ※注意：呼んだ側でDestroyすること
    /// </summary>
    public static T Create<T>(string resPath, GameObject goParent) where T : Component {
        Object obj = ResLoad(resPath);
        if(obj == null) return null;

        // NGUITools.AddChild instantiates under goParent, resets the local position, rotation and
        // scale, and copies the parent's layer.
        GameObject go = NGUITools.AddChild(goParent, obj as GameObject);
        T t = go.GetComponent<T>();
        return t;
    }
    /// <summary>
    /// 型をつけて指定パスのオブジェクトを生成しinstantiateした上で親のとして登録する。PositionもScaleも変更しない
    /// ※注意：呼んだ側でDestroyすること
    /// </summary>
    public static T CreateWithoutReset<T>(string resPath, GameObject goParent) where T : Component {
        // Every GameObject has a Transform, so null here means only that the load or the cast
        // failed.
        Transform traParent = Create<Transform>(resPath);

        if(traParent == null) return null;

        // Assigning parent directly keeps the world position, so the local values are recomputed
        // against goParent rather than reset; only the root's layer is copied, not its children's.
        traParent.parent = goParent.transform;
        traParent.gameObject.layer = goParent.layer;
        return traParent.GetComponent<T>();
    }
    /// <summary>
    /// UIScrollViewのScrollViewの表示を時にずれてる描画のずれを解消する
    /// </summary>
    public static void ResetScrollViewToZero(UIScrollView scrollView) {
        // Stops any spring motion first so it cannot move the view again after the correction.
        scrollView.DisableSpring();
        scrollView.ResetPosition();
        Vector3 offset = scrollView.transform.localPosition;
        offset *= -1.0f;
        // Moving by the negated local position brings it back to zero; for example, a
        // localPosition of (0, 35, 0) gives a move of (0, -35, 0).
        scrollView.MoveRelative(offset);
    }

    /// <summary>
    /// This setter and those below do nothing for null, and because a destroyed Unity object
    /// compares equal to null, it is skipped too.
    /// </summary>
    public static void SafeSetActive(Component co, bool b) {
        if(co != null) {
            co.gameObject.SetActive(b);
        }
    }

    public static void SafeSetActive(GameObject go, bool b) {
        if(go != null) {
            go.SetActive(b);
        }
    }

    public static void SafeEnableWidget(Behaviour w, bool b) {
        if(w != null) {
            w.enabled = b;
        }
    }

    public static void SafeSetAlphaWidget(UIRect r, float a) {
        if(r != null) {
            r.alpha = a;
        }
    }

    public static void SafeSetAlphaWidget(UIRect r, bool b) {
        if(r != null) {
            // true gives full opacity 1, false gives 0.
            r.alpha = (b == true) ? 1.0f : 0.0f;
        }
    }

    public static void SafeSetColorWidget(UIWidget w, Color c) {
        if(w != null) {
            w.color = c;
        }
    }

    public static void SafeSetLabel(UILabel label, string sz) {
        if(label != null) {
            label.text = sz;
        }
    }

    public static void SafeSetSpriteName(UISprite sprite, string name) {
        if(sprite != null) {
            sprite.spriteName = name;
        }
    }
}
