using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 配信ファイル一覧。
/// The deliver list names every file the server hands out, as "dir/file.ext" with its SHA-1:
/// { "files": { "Prefab": { "gbt_bg01.bdl": "sha1", ... }, "BGM": { "BGM_X.acb": "sha1" } } }.
/// A local file whose SHA-1 differs from the list is deleted, so it is downloaded again.
/// </summary>
public class daFile
{
	// "dir/file.ext" -> SHA-1
	private Dictionary<string, string> _serverFiles = new Dictionary<string, string>();

	// 前回処理した一覧のハッシュ
	private string _listHash;

	// 配信ファイルの保存先
	private string _dataFilePath;

	public int serverBundleFiles
	{
		get { return _serverFiles.Count; }
	}

	public void updateDataFilePath()
	{
		_dataFilePath = AssetBundleManager.GetBundleSaveRoot();
	}

	/// <summary>
	/// May run on a worker thread; the new list replaces the old one in a single assignment. An
	/// unchanged list (same hash) is not checked against the local files again.
	/// </summary>
	public void processServerBundleFileList(Dictionary<string, object> result, string hash)
	{
		if (hash != null && hash == _listHash)
		{
			return;
		}
		Dictionary<string, string> files = new Dictionary<string, string>();
		Dictionary<string, object> dirs = result["files"] as Dictionary<string, object>;
		if (dirs != null)
		{
			foreach (KeyValuePair<string, object> dir in dirs)
			{
				Dictionary<string, object> names = dir.Value as Dictionary<string, object>;
				if (names == null)
				{
					continue;
				}
				foreach (KeyValuePair<string, object> file in names)
				{
					string key = dir.Key + "/" + file.Key;
					string sha1 = (file.Value == null) ? string.Empty : file.Value.ToString();
					files[key] = sha1;

					string local = _dataFilePath + key;
					if (sha1.Length > 0 && File.Exists(local) && CalcSHA1.CheckData(File.ReadAllBytes(local)) != sha1)
					{
						File.Delete(local);
					}
				}
			}
		}
		_serverFiles = files;
		_listHash = hash;
	}

	// dir: "Font"、name: 拡張子なしのバンドル名
	public bool isServerFileExists(string dir, string name)
	{
		return isServerFileExistsFullname(dir + "/" + name + ".bdl");
	}

	// fullname: "dir/file.ext"
	public bool isServerFileExistsFullname(string fullname)
	{
		return _serverFiles.ContainsKey(fullname);
	}

	/// <summary>
	/// The listed files not in the bundle folder, as "dir/file.ext". pathList and fileList, when
	/// given, keep only those directories and files; excludePathList leaves directories out.
	/// </summary>
	public List<string> getNonExistFileList(List<string> pathList, List<string> fileList, List<string> excludePathList, bool withExtension)
	{
		List<string> ret = new List<string>();
		string root = AssetBundleManager.GetBundleSaveRoot();
		foreach (string key in _serverFiles.Keys)
		{
			string dir = key.Substring(0, key.LastIndexOf('/'));
			if ((pathList != null && !pathList.Contains(dir)) || (fileList != null && !fileList.Contains(key)))
			{
				continue;
			}
			if (excludePathList != null && excludePathList.Contains(dir))
			{
				continue;
			}
			if (!File.Exists(root + key))
			{
				ret.Add(withExtension ? key : key.Substring(0, key.LastIndexOf('.')));
			}
		}
		return ret;
	}

	// ディレクトリから読み込む型を決める。BGM・ボイスはファイルそのもの
	public static Type getTypeByPath(string path)
	{
		if (path == "BGM" || path == "VOICE")
		{
			return typeof(object);
		}
		if (path == "Prefab" || path == "Character")
		{
			return typeof(GameObject);
		}
		if (path.StartsWith("Motion") || path.EndsWith("Motion"))
		{
			return typeof(AnimationClip);
		}
		if (path == "Font")
		{
			return typeof(Font);
		}
		return typeof(Texture2D);
	}
}
