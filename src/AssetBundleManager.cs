using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 配信アセットの読み込み管理。
/// Requests are queued by priority and worked off in Update. A file the server lists that is not
/// yet in the bundle folder (or is asked to be fetched again) is downloaded there first; a load
/// request then resolves the asset through Resources.Load at "path/name" and keeps it by name until
/// it is released. Bundles are "name.bdl"; requests of type object (BGM, voice) name the file itself.
/// Callbacks run on a later frame than the request.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
	public enum ePriority
	{
		High,
		Normal,
		Low,
	}

	public enum BundleState
	{
		None,			// 無い
		Loading,		// リクエスト処理中
		FileExists,		// ファイルがある
		OnList,			// 読み込み済み一覧にある
	}

	// ダウンロード失敗時の扱い
	public enum ErrorHandleMode
	{
		QueryRetry,			// リトライを確認する
		TutorialForceRetry,	// 確認せずにリトライし続ける
		ForceIgnore,		// 失敗を無視して先に進む
	}

	public class AssetInfo
	{
		public Type type;
		public string path;
		public string name;
	}

	private class Request
	{
		public AssetInfo info;
		public ePriority priority;
		public bool downloadOnly;
		public bool alwaysReLoad;
		public bool resident;
		public Action<object, AssetInfo> callback;
		public int handle = -1;		// ダウンロード中のハンドル
		public bool downloaded;
		public bool cancelled;
	}

	private class Loaded
	{
		public UnityEngine.Object obj;
		public string path;
		public bool resident;
	}

	private const string kBundleExt = ".bdl";

	private static AssetBundleManager _instance;

	private List<Request> _requests = new List<Request>();
	private List<KeyValuePair<Request, object>> _callbacks = new List<KeyValuePair<Request, object>>();
	private Dictionary<string, Loaded> _objects = new Dictionary<string, Loaded>();
	private int _callbackCount;
	private ErrorHandleMode _errorMode = ErrorHandleMode.QueryRetry;
	private bool _waitRetry;

	public static AssetBundleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("AssetBundleManager");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<AssetBundleManager>();
			}
			return _instance;
		}
	}

	// ダウンロードしたファイルの置き場所
	public static string GetBundleSaveRoot()
	{
		return FileLoader.GetDocumentsPath() + "/Bundle/";
	}

	// "Bundle/..."の相対パスを端末上のパスにする
	public static string GetFullPath(string path)
	{
		return FileLoader.GetDocumentsPath() + "/" + path;
	}

	// "Bundle/Prefab/" -> "Prefab" (配信一覧のディレクトリ)
	private static string ListDir(string path)
	{
		string dir = path.TrimEnd('/');
		return dir.StartsWith("Bundle/") ? dir.Substring("Bundle/".Length) : dir;
	}

	private static string FileName(AssetInfo info)
	{
		return info.type == typeof(object) ? info.name : info.name + kBundleExt;
	}

	public void SetDownloadErrorHandle(ErrorHandleMode mode)
	{
		_errorMode = mode;
	}

	public void LoadRequest(Type type, string path, string name, ePriority priority = ePriority.Normal, bool resident = false, bool alwaysReLoad = false)
	{
		AddRequest(type, path, name, priority, false, alwaysReLoad, resident, null);
	}

	public void LoadRequest(Type type, string path, string name, ePriority priority, Action<object, AssetInfo> callback)
	{
		AddRequest(type, path, name, priority, false, false, false, callback);
	}

	// ファイルを置くだけで読み込みはしない
	public void DownloadRequest(Type type, string path, string name, ePriority priority = ePriority.Normal, bool alwaysReLoad = false)
	{
		AddRequest(type, path, name, priority, true, alwaysReLoad, false, null);
	}

	private void AddRequest(Type type, string path, string name, ePriority priority, bool downloadOnly, bool alwaysReLoad, bool resident, Action<object, AssetInfo> callback)
	{
		Request req = new Request();
		req.info = new AssetInfo { type = type, path = path, name = name };
		req.priority = priority;
		req.downloadOnly = downloadOnly;
		req.alwaysReLoad = alwaysReLoad;
		req.resident = resident;
		req.callback = callback;
		if (callback != null)
		{
			_callbackCount++;
		}
		// Goes behind the requests of the same or a higher priority.
		int pos = _requests.FindIndex(r => r.priority > priority);
		_requests.Insert(pos < 0 ? _requests.Count : pos, req);
	}

	public int GetLoadRequestNum()
	{
		return _requests.Count;
	}

	public bool IsLoadFinish()
	{
		return _requests.Count == 0;
	}

	// 要求したコールバックが全て呼ばれたか
	public bool IsCallbackFinish()
	{
		return _callbackCount == 0;
	}

	/// <summary>
	/// Requests waiting are dropped with their callbacks; one being downloaded is dropped when its
	/// download returns, so the count reaches zero once they have drained.
	/// </summary>
	public void CancelRequestAll()
	{
		foreach (Request req in _requests.ToArray())
		{
			if (req.callback != null)
			{
				_callbackCount--;
				req.callback = null;
			}
			if (req.handle >= 0)
			{
				req.cancelled = true;
			}
			else
			{
				_requests.Remove(req);
			}
		}
	}

	public UnityEngine.Object GetObject(Type type, string name, string path = null)
	{
		Loaded loaded;
		if (name == null || !_objects.TryGetValue(name, out loaded))
		{
			return null;
		}
		if (path != null && ListDir(path) != ListDir(loaded.path))
		{
			return null;
		}
		// A bundle holds its asset in more than one form (a face is a texture and a material).
		if (loaded.obj != null && !type.IsInstanceOfType(loaded.obj) && type != typeof(UnityEngine.Object) && type != typeof(GameObject))
		{
			return Resources.Load(loaded.path.TrimEnd('/') + "/" + name, type);
		}
		return loaded.obj;
	}

	public T GetObject<T>(string name, string path) where T : UnityEngine.Object
	{
		return GetObject(typeof(T), name, path) as T;
	}

	public bool DoesAssetExist<T>(string name, string path) where T : UnityEngine.Object
	{
		return GetObject<T>(name, path) != null;
	}

	// path: "Prefab/xxx" (拡張子抜き)
	public bool DoesBundleExist(string path, string ext)
	{
		return File.Exists(GetBundleSaveRoot() + path + ext) || DataManager.file.isServerFileExistsFullname(path + ext);
	}

	/// <summary>
	/// fileOnly looks at the bundle folder alone; otherwise a pending request reads as Loading and a
	/// loaded asset as OnList.
	/// </summary>
	public BundleState GetFileStatus(Type type, string path, string name, string ext, bool fileOnly)
	{
		string file = name + ext;
		if (!fileOnly)
		{
			string dir = ListDir(path);
			if (_requests.Exists(r => ListDir(r.info.path) == dir && FileName(r.info) == file))
			{
				return BundleState.Loading;
			}
			if (GetObject(typeof(UnityEngine.Object), name, path) != null)
			{
				return BundleState.OnList;
			}
		}
		return File.Exists(GetFullPath(path.TrimEnd('/') + "/" + file)) ? BundleState.FileExists : BundleState.None;
	}

	public void ReleaseObject(string name)
	{
		_objects.Remove(name);
	}

	// all=falseなら常駐指定のものは残す
	public void ReleaseAll(bool all)
	{
		List<string> names = new List<string>();
		foreach (KeyValuePair<string, Loaded> pair in _objects)
		{
			if (all || !pair.Value.resident)
			{
				names.Add(pair.Key);
			}
		}
		foreach (string name in names)
		{
			_objects.Remove(name);
		}
	}

	void Update()
	{
		// Callbacks queued on an earlier frame; each is taken off before it runs.
		while (_callbacks.Count > 0)
		{
			KeyValuePair<Request, object> cb = _callbacks[0];
			_callbacks.RemoveAt(0);
			_callbackCount--;
			cb.Key.callback(cb.Value, cb.Key.info);
		}

		if (_waitRetry)
		{
			return;
		}
		foreach (Request req in _requests.ToArray())
		{
			if (req.handle >= 0)
			{
				continue;
			}
			if (NeedDownload(req))
			{
				StartDownload(req);
				continue;
			}
			Finish(req);
		}
	}

	private bool NeedDownload(Request req)
	{
		if (req.downloaded)
		{
			return false;
		}
		string file = FileName(req.info);
		if (!DataManager.file.isServerFileExistsFullname(ListDir(req.info.path) + "/" + file))
		{
			return false;
		}
		return req.alwaysReLoad || !File.Exists(GetFullPath(req.info.path.TrimEnd('/') + "/" + file));
	}

	private void StartDownload(Request req)
	{
		string dir = ListDir(req.info.path);
		req.handle = DataManager.accessor.requestDownload(new DeliverFileInfo(dir + "/" + FileName(req.info), dir));
		DataManager.accessor.startDownload((res) => OnDownloaded(req, res), req.handle);
	}

	private void OnDownloaded(Request req, DP_RESULT res)
	{
		if (res == DP_RESULT.OK)
		{
			DownloadInfo download = DataManager.accessor.getDownloadInfo(req.handle);
			string full = GetFullPath(req.info.path.TrimEnd('/') + "/" + FileName(req.info));
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, download.www.bytes);
			req.downloaded = true;
		}
		DataManager.accessor.releaseDownload(req.handle);
		req.handle = -1;

		if (req.cancelled)
		{
			_requests.Remove(req);
			return;
		}
		if (res == DP_RESULT.OK)
		{
			return;
		}
		switch (_errorMode)
		{
		case ErrorHandleMode.ForceIgnore:
			// The file stays missing; the request ends as if it had been fetched.
			req.downloaded = true;
			break;
		case ErrorHandleMode.QueryRetry:
			if (!_waitRetry)
			{
				_waitRetry = true;
				SystemWindow.SetErrorWindow((ret) => { _waitRetry = false; },
					"データのダウンロードに失敗しました。\n通信環境の良いところでリトライしてください。", "リトライ", null);
			}
			break;
		}
		// TutorialForceRetry: left as it is, so the next frame downloads it again.
	}

	private void Finish(Request req)
	{
		_requests.Remove(req);
		object obj = null;
		if (!req.downloadOnly)
		{
			Loaded loaded;
			if (req.alwaysReLoad || !_objects.TryGetValue(req.info.name, out loaded) || loaded.obj == null)
			{
				loaded = new Loaded();
				loaded.obj = Resources.Load(req.info.path.TrimEnd('/') + "/" + req.info.name, req.info.type);
				loaded.path = req.info.path;
				_objects[req.info.name] = loaded;
			}
			loaded.resident |= req.resident;
			obj = loaded.obj;
		}
		if (req.callback != null)
		{
			_callbacks.Add(new KeyValuePair<Request, object>(req, obj));
		}
	}
}
