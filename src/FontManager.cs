/*
 * Lazily creates a singleton component that loads a custom TTF font from an asset bundle when the
 * server lists one. CreateFontFromAssetBundle queues the bundle load and starts a coroutine. The
 * coroutine polls the bundle manager once per frame until the font object appears, then publishes
 * it through CustomTTF, which yields null outside play mode. UnloadResource releases the bundle
 * object and clears the font. Clear resets both static fields, so the next Instance access builds
 * a new GameObject.
 */
using UnityEngine;
using System.Collections;

public class FontManager : SingletonMonoBehaviour< FontManager >
{
    private static FontManager _mgr = null;
    public static FontManager Instance
    {
        get { 
            if (_mgr == null)
            {
                System.Type kType = typeof(FontManager);
                GameObject obj = new GameObject(kType.Name);
                _mgr = obj.AddComponent<FontManager>();
            }

            return _mgr; 
        }
    }

    private static Font _customTTF = null; 
    /// <summary>
    /// Edit-mode callers always get null here, even if a font was loaded.
    /// </summary>
    public static Font CustomTTF { get { return Application.isPlaying ? _customTTF : null; } }
    public const string DEFAULT_FONT = "wc_font";

    void Awake()
    {
        base.Awake();
        _customTTF = null;
    }

    //フォントバンドルの読み込み
    public void CreateFontFromAssetBundle()
    {
        // 配信されているか
        if (DataManager.file.isServerFileExists("Font", DEFAULT_FONT))
        {
            AssetBundleManager bundlemgr = AssetBundleManager.Instance;
            bundlemgr.LoadRequest(typeof(Font), "Bundle/Font", DEFAULT_FONT, AssetBundleManager.ePriority.Normal, true);
            // The coroutine is started by name so that StopCoroutines can stop it by the same
            // string.
            StartCoroutine("LoadFontFromAssetBundle");
        }
    }

    IEnumerator LoadFontFromAssetBundle(){
        
        AssetBundleManager bundlemgr = AssetBundleManager.Instance;
        Font font = null;
        // The loop keeps polling until GetObject returns a Font, and StopCoroutines is the only
        // shown way to end it early.
        while(font == null){
            font = bundlemgr.GetObject(typeof(Font), DEFAULT_FONT) as Font;
            yield return null;
        }
        _customTTF = font;
        yield return null;
    }

    public void StopCoroutines() {
        StopCoroutine("LoadFontFromAssetBundle");
    }

    public bool IsLoadFinish()
    {
        return AssetBundleManager.Instance.IsLoadFinish();
    }

    public void UnloadResource()
    {
        AssetBundleManager.Instance.ReleaseObject(DEFAULT_FONT);
        _customTTF = null;
    }

    public static void Clear()
    {
        _customTTF = null;
        _mgr = null;
    }

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
