/*
 * Loads atlas textures from asset bundle files saved under the documents folder, and keeps a
 * separate name-to-bytes map for registered bundle data. GetAtlasTexture reads and unloads the
 * bundle on every call and returns the black texture when anything fails.
 */
using System.Collections.Generic;
using UnityEngine;

internal class AtlasBundleManager : Singleton<AtlasBundleManager>
{
	private System.Collections.Generic.Dictionary<string, byte[]> _texDict = new Dictionary<string, byte[]>();

	public static string GetSaveDir()
	{
		return FileLoader.GetDocumentsPath() + "/AtlasBundle/";
	}

	public static string GetSavedFullPath(string file)
	{
		return GetSaveDir() + file;
	}

	/// <summary>
	/// Adds a new entry or replaces an existing one; the result is the same as assigning through
	/// the indexer.
	/// </summary>
	public void RegistBundleData(string name, byte[] bytes)
	{
		//登録済みだったら上書き(上書きしないとまずいかどうか謎)
		if (!_texDict.ContainsKey(name))
			_texDict.Add(name, bytes);
		else
			_texDict[name] = bytes;
	}

	public Texture2D GetAtlasTexture(string name)
	{
		Texture2D resultTex = null;

		//Unity側では必ず小文字で取ってくるようになっているのでDLするファイル名
		//も小文字にする必要がある(バグでもおかしくない動きしてんなぁ)
		try
		{
			// The file name is lowercased, but the asset is loaded by the original name; for
			// example, "IconA" reads "icona.bdl" and then loads asset "IconA".
			string fullPath = GetSavedFullPath(name.ToLower()) + ".bdl";
			if (System.IO.File.Exists(fullPath))
			{
				byte[] data = System.IO.File.ReadAllBytes(fullPath);
				var assetBundle = FileLoader.LoadBinaryImmediate(data);
				if (assetBundle != null)
				{
					resultTex = assetBundle.LoadAsset(name) as Texture2D;
					// Unload(false) releases the bundle but keeps the already loaded texture
					// usable.
					assetBundle.Unload(false);
				}
				else
				{
				}
			}
			else
			{
			}
		}
		catch (System.Exception ex)
		{
		}

		// A missing file, a failed load, a wrong asset type or an exception all end here with a
		// non-null placeholder.
		if (resultTex == null)
		{
			resultTex = Texture2D.blackTexture;
		}

		return resultTex;
	}
}
