/*
 * Holds app-wide static settings: a content root that only the first assignment can set, the asset
 * bundle location mode, and an asset bundle root path built from a base name that the static
 * constructor fills in.
 */
using UnityEngine;
using MiniJSON;
using Rect = UnityEngine.Rect;

public static class AppConfig
{
	public enum AssetBundleLocation
	{
		Server,
		Local,
		Asset
	};

	private static string _assetBundleRootBase;

	private static string _contentRoot;
	public static string contentRoot
	{
		get { return _contentRoot; }
		set
		{
			// Later assignments are ignored once a value is stored, so the first caller fixes the
			// root for the life of the process.
			if (_contentRoot == null)
			{
				_contentRoot = value;
			}
		}
	}

	public const UnityEngine.Rendering.GraphicsDeviceType DesktopD3DType = UnityEngine.Rendering.GraphicsDeviceType.Direct3D9;
	public const UnityEngine.Rendering.GraphicsDeviceType DesktopOpenGLType = UnityEngine.Rendering.GraphicsDeviceType.OpenGLCore;

	//デフォルト設定
	static AppConfig()
	{
		_assetBundleRootBase = "Bdl536";
	}

	public static AssetBundleLocation assetBundleLocation
	{
		get;
		set;
	}

	public static string AssetBundleRoot
	{
		// With the default base this yields the base name followed by "_And/", ending in a slash
		// so file names can be appended directly.
		get { return _assetBundleRootBase + "_And/"; }
	}

	public static void ApplyAssetBundleLocation()
	{
	}
}
