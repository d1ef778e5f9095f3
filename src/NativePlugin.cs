using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 端末ネイティブとの橋渡し。
/// Signatures, hashes, the UUID and file access are done here in C#; what only the device can do
/// (dialogs, clipboard, idle timer, counters) is handed to the activity through the Java bridge.
/// </summary>
public static class NativePlugin
{
	private const string kUuidKey = "UUID";

	// 署名・ハッシュの鍵(initializeNativeで渡されたもの)
	private static byte[] _key = new byte[0];

	// 端末側のアクティビティへ処理を渡す
	private static void CallDevice(string method, params object[] args)
	{
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			if (activity != null)
			{
				activity.Call(method, args);
			}
		}
	}

	// 鍵付きハッシュ(HMAC-SHA1)を16進小文字で返す
	private static string Hmac(byte[] key, string text)
	{
		using (HMACSHA1 hmac = new HMACSHA1(key))
		{
			byte[] sum = hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			StringBuilder sb = new StringBuilder(sum.Length * 2);
			foreach (byte b in sum)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public static void initializeNative(string key)
	{
		_key = Encoding.UTF8.GetBytes(key ?? string.Empty);
	}

	public static void InitBreakKey()
	{
		CallDevice("initBreakKey");
	}

	public static void TerminateBreakKey()
	{
		CallDevice("terminateBreakKey");
	}

	// 配信データの復元は端末側で行う
	public static void breakData(byte[] data, bool isMasterData)
	{
		CallDevice("breakData", data, isMasterData);
	}

	/// <summary>
	/// The UUID is kept across runs; issue makes a new one in its place. The callback runs at once
	/// with the id.
	/// </summary>
	public static void GetUUID(bool issue, Action<bool, string> callback)
	{
		string uuid = PlayerPrefs.GetString(kUuidKey, string.Empty);
		if (issue || string.IsNullOrEmpty(uuid))
		{
			uuid = Guid.NewGuid().ToString();
			SetUuid(uuid);
		}
		callback(true, uuid);
	}

	public static void SetUuid(string uuid)
	{
		PlayerPrefs.SetString(kUuidKey, uuid);
		PlayerPrefs.Save();
	}

	public static void updateSID(byte[] sid, int uid)
	{
		CallDevice("updateSID", sid, uid);
	}

	public static string HMACSHA1(string text, string key)
	{
		return Hmac(Encoding.UTF8.GetBytes(key ?? string.Empty), text);
	}

	// 敵セットのハッシュ(文字列そのものとタイムスタンプから)
	public static string GetHashEn(string eneset, string timestamp)
	{
		return Hmac(_key, eneset + timestamp);
	}

	// キャラセットのハッシュ
	public static string GetHashCh(string chara, string timestamp)
	{
		return Hmac(_key, chara + timestamp);
	}

	// 受信データのチェックサム確認
	public static bool CheckHashM(string sum, string text)
	{
		return string.Equals(sum, Hmac(_key, text), StringComparison.OrdinalIgnoreCase);
	}

	// 通信パラメータの署名
	public static string makeWebClientString(string param)
	{
		return Hmac(_key, param);
	}

	// 読めなければnull
	public static byte[] ReadBinary(string path)
	{
		try
		{
			return File.ReadAllBytes(path);
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static void WriteBinary(string path, byte[] data)
	{
		File.WriteAllBytes(path, data);
	}

	public static bool IsConnectNetwork()
	{
		return true;
	}

	public static void SetClipBoard(string text)
	{
		CallDevice("setClipBoard", text);
	}

	// 端末のダイアログ。押されたボタンは"Index0"/"Index1"としてobjName.callbackに返る
	public static void ShowAlert2(string title, string message, string yes, string no, string objName, string callback)
	{
		CallDevice("showAlert2", title, message, yes, no, objName, callback);
	}

	public static void AvoidIdleTimer(bool avoid)
	{
		CallDevice("avoidIdleTimer", avoid);
	}

	public static void SendMessageCounter()
	{
		CallDevice("sendMessageCounter");
	}
}
