/*
 * Gives the app's writable folder from Unity's persistent data path and opens bundle bytes held in
 * memory.
 */
using UnityEngine;

/// <summary>
/// 端末上のファイルの置き場所と読み込み
/// </summary>
public static class FileLoader
{
	// アプリが書き込めるフォルダ(ダウンロードしたバンドルやキャッシュの置き場)
	public static string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}

	// メモリ上のバンドルデータをその場で開く。開けなければnull
	public static AssetBundle LoadBinaryImmediate(byte[] data)
	{
		return AssetBundle.LoadFromMemory(data);
	}
}
