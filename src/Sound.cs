/*
 * Manages CriAtom cue sheets and the three sound players. BGM sheets are first described by file
 * key through SetBgmFileParam; SetBgmCueSheet then loads them on demand, keeps at most three
 * registered, and flags evicted ones for reload. Voice sheets are kept in a list ordered from
 * oldest to most recently used, and the oldest is removed when it grows past the cap. Each player
 * accessor creates a persistent player object on first use, and first forces the nested
 * initializer to set up the CRI library, the ACF and the SE sheet. User volumes are stored in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public static class Sound
{
	public const string SE_CUE = "SE";
	public static readonly Type BUNDLE_DATA_TYPE = typeof(Type);
	private const int REGIST_BGM_MAX = 3;
	private const int REGIST_VOICE_MAX = 10;

	/// <summary>
	/// Keyed by the ACB file name without extension; a _reload value of true means the sheet must
	/// be added to CriAtom again before use.
	/// </summary>
	private static Dictionary<string, BgmFileParam> _bgmFileParamDict = new Dictionary<string, BgmFileParam>();
	/// <summary>
	/// Ordered from oldest to newest; index 0 is the one evicted when the count goes over
	/// REGIST_BGM_MAX.
	/// </summary>
	private static List<string> _registBgmList = new List<string>();
	private static List<string> _registVoiceList = new List<string>();
	private static List<string> _registedCueList = new List<string>();
	private static BgmPlayer _bgmPlayer = null;
	private static SePlayer _sePlayer = null;
	private static VoicePlayer _voicePlayer = null;

	public static string SetBgmFileParam(string acb_fullpath, string awb_fullpath)
	{
		// .acbファイルの拡張子を外してキーに使用
		string key = Path.GetFileNameWithoutExtension(acb_fullpath);
		BgmFileParam bgmFileParam = new BgmFileParam
		{
			_acb = acb_fullpath,
			_awb = awb_fullpath,
			_reload = true
		};

		// 未登録
		if (!_bgmFileParamDict.ContainsKey(key))
		{
			_bgmFileParamDict.Add(key, bgmFileParam);
		}
		// 登録済み
		else
		{
			// 渡されたファイルパスが前回と違うかどうか
			if (_bgmFileParamDict[key]._acb != acb_fullpath)
			{
				_bgmFileParamDict[key] = bgmFileParam;
			}
		}
		return key;
	}

	public static bool SetBgmCueSheet(string name)
	{
		bool b = false;

		// Returns false for names that have not been registered through SetBgmFileParam.
		if (!_bgmFileParamDict.ContainsKey(name))
		{
			return false;
		}

		BgmFileParam bgmFile = _bgmFileParamDict[name];

		if (bgmFile != null)
		{
			// BGMキューシートをリストから削除してリロードを試行
			for (int i = _registBgmList.Count - 1; i >= 0; i--)
			{
				string registedName = _registBgmList[i];
				if (registedName == name)
				{
					_registBgmList.RemoveAt(i);
					if (bgmFile._reload == true)
					{
						// リロード使用
						CriAtom.RemoveCueSheet(registedName);
					}
					else
					{
					}
				}
			}
			// The flag is cleared before adding, so the next call for the same name skips loading.
			if (bgmFile._reload == true)
			{
				// リロード使用
				bgmFile._reload = false;

				// 一度破棄されたキューシートを追加
				CriAtom.AddCueSheet(name, bgmFile._acb, bgmFile._awb, null);
			}

			// キューシートを追加
			_registBgmList.Add(name);

			// 上限数オーバー
			if (_registBgmList.Count > REGIST_BGM_MAX)
			{
				// 先頭の名前を取得
				string removeBgmName = _registBgmList[0];

				// 登録キー名と違えば先頭を削除して外す
				if (removeBgmName != name)
				{
					_registBgmList.RemoveAt(0);
					CriAtom.RemoveCueSheet(removeBgmName);

					// 破棄したファイルパラメータにリロードフラグを立ておく
					if (_bgmFileParamDict.ContainsKey(removeBgmName))
					{
						BgmFileParam removeFile = _bgmFileParamDict[removeBgmName];
						if (removeFile != null)
						{
							removeFile._reload = true;
						}
					}
				}
			}
			b = true;
		}
		return b;
	}

	/// <summary>
	/// ボイスキューシートを登録
	/// 上限の10件だった場合は最初に登録したキューシートを外す。登録済みの時は再登録（配列の末尾に登録）
	/// </summary>
	public static void SetVoiceCueSheet(string name, bool isLocal = false)
	{
		// 余計なロードを行わないようにする
		for (int i = 0; i < _registVoiceList.Count; i++)
		{
			string registedName = _registVoiceList[i];
			if (registedName == name)
			{
				_registVoiceList.RemoveAt(i);
				_registVoiceList.Add(name);
				return;
			}
		}

		string filepath = null;
		if (isLocal)
		{
			// ローカルファイルから
			filepath = Path.Combine(CriWare.streamingAssetsPath, "Sound/VOICE/" + name);
		}
		else
		{
			// AssetBundleファイルから
			filepath = AssetBundleManager.GetFullPath("Bundle/VOICE/" + name);
		}
		try
		{
			string acbPath = filepath + ".acb";
			string awbPath = filepath + ".awb";

			// Local sheets are added without checking for files; downloaded ones need both the
			// .acb and the .awb on disk, otherwise nothing is registered.
			if (isLocal || (File.Exists(acbPath) && File.Exists(awbPath)))
			{
				CriAtom.AddCueSheet(name, acbPath, awbPath, null);

				// 上限オーバー
				if (_registVoiceList.Count > REGIST_VOICE_MAX)
				{
					string removeName = _registVoiceList[0];
					_registVoiceList.RemoveAt(0);
					CriAtom.RemoveCueSheet(removeName);
				}
				_registVoiceList.Add(name);
			}
		}
		catch (System.Exception ex)
		{
		}
	}

	/// <summary>
	/// Reading each accessor creates the CRI initializer and all three players immediately rather
	/// than on first use.
	/// </summary>
	public static void Init()
	{
		//---初期化したい人は存在確認でもさせておくかな---------------
		SoundInitializer sndInitializer = SoundInitializer.Instance;
		BgmPlayer bgmPlayer = BGM;
		SePlayer sePlayer = SE;
		VoicePlayer voicePlayer = Voice;
		//---初期化したい人は存在確認でもさせておくかな---------------
	}

	/// <summary>
	/// 一部にしか登録されていないキューシートだがin database関数使用
	/// </summary>
	public static bool IsRegistedCueName(string name)
	{
		return _registedCueList.Contains(name);
	}

	/// <summary>
	/// BGMプレイヤー取得
	/// </summary>
	/// <value>The BGM.</value>
	public static BgmPlayer BGM
	{
		get
		{
			if (_bgmPlayer == null)
			{
				// Accessing Instance ensures CRI is initialized before any player component is
				// fetched.
				SoundInitializer sndInitializer = SoundInitializer.Instance;
				GameObject _playerObj = GameObject.Find("BGMPlayer");
				// An existing scene object with this name is reused. Otherwise the prefab is
				// instantiated, renamed so later Find calls locate it, and kept across scene
				// loads.
				if (_playerObj == null)
				{
					_playerObj = Resources.Load("Sound/BGMPlayer") as GameObject;
					_playerObj = GameObject.Instantiate(_playerObj) as GameObject;
					_playerObj.name = "BGMPlayer";
					GameObject.DontDestroyOnLoad(_playerObj);
				}
				_bgmPlayer = _playerObj.GetComponent<BgmPlayer>();
			}
			return _bgmPlayer;
		}
	}

	/// <summary>
	/// SEプレイヤー取得
	/// </summary>
	/// <value>The SE.</value>
	public static SePlayer SE
	{
		get
		{
			if (_sePlayer == null)
			{
				SoundInitializer sndInitializer = SoundInitializer.Instance;
				GameObject _playerObj = GameObject.Find("SEPlayer");
				if (_playerObj == null)
				{
					_playerObj = Resources.Load("Sound/SEPlayer") as GameObject;
					_playerObj = GameObject.Instantiate(_playerObj) as GameObject;
					_playerObj.name = "SEPlayer";
					GameObject.DontDestroyOnLoad(_playerObj);
				}
				_sePlayer = _playerObj.GetComponent<SePlayer>();
			}
			return _sePlayer;
		}
	}

	/// <summary>
	/// VOICEプレイヤー取得
	/// </summary>
	/// <value>The Voice.</value>
	public static VoicePlayer Voice
	{
		get
		{
			if (_voicePlayer == null)
			{
				SoundInitializer sndInitializer = SoundInitializer.Instance;
				GameObject _playerObj = GameObject.Find("VoicePlayer");
				if (_playerObj == null)
				{
					_playerObj = Resources.Load("Sound/VoicePlayer") as GameObject;
					_playerObj = GameObject.Instantiate(_playerObj) as GameObject;
					_playerObj.name = "VoicePlayer";
					GameObject.DontDestroyOnLoad(_playerObj);
				}
				_voicePlayer = _playerObj.GetComponent<VoicePlayer>();
			}
			return _voicePlayer;
		}
	}

	/// <summary>
	/// デフォルトボリュームを設定
	/// 音量が初回の保存値がない場合に適応する。
	/// </summary>
	public static void SetDefaultVolume()
	{
		// Sets all three channels to half volume and saves them, so later SetSavedVolume calls
		// return 0.5 instead of the 1.0 fallback.
		BgmPlayer bgm = BGM;
		SePlayer se = SE;
		VoicePlayer voice = Voice;

		bgm.SetUserBGMVolume(0.5f);
		se.SetUserSEVolume(0.5f);
		voice.SetUserVoiceVolume(0.5f);

		PlayerPrefs.SetFloat("volbgm", 0.5f);
		PlayerPrefs.SetFloat("volse", 0.5f);
		PlayerPrefs.SetFloat("volvoice", 0.5f);
		PlayerPrefs.Save();
	}

	private static float LoadVolume(string prefKey)
	{
		// A missing key returns full volume 1.0 and is saved, so the next read finds a stored
		// value.
		float vol = 1.0f;
		if (PlayerPrefs.HasKey(prefKey))
		{
			vol = PlayerPrefs.GetFloat(prefKey);
		}
		else
		{
			PlayerPrefs.SetFloat(prefKey, vol);
			PlayerPrefs.Save();
		}
		return vol;
	}

	/// <summary>
	/// 保存された音量を取得、設定
	/// </summary>
	public static void SetSavedVolume()
	{
		BgmPlayer bgm = BGM;
		SePlayer se = SE;
		VoicePlayer voice = Voice;

		bgm.SetUserBGMVolume(Sound.LoadVolume("volbgm"));
		se.SetUserSEVolume(Sound.LoadVolume("volse"));
		voice.SetUserVoiceVolume(Sound.LoadVolume("volvoice"));
	}

	/// <summary>
	/// BGMリソースを破棄しCriAtom.RemoveUnusedCueSheet()
	/// パブリック関数的にはRemoveUnusedCueSheet()と同等
	/// </summary>
	public static void ClearBgmResources()
	{
		// Every BGM sheet is removed from CriAtom and every file entry is discarded. After this,
		// SetBgmCueSheet returns false until SetBgmFileParam registers the names again.
		if (_bgmFileParamDict != null)
		{
			foreach (KeyValuePair<string, BgmFileParam> kvPair in _bgmFileParamDict)
			{
				CriAtom.RemoveCueSheet(kvPair.Key);
			}
			_bgmFileParamDict.Clear();
		}
		_registBgmList.Clear();
	}

	/// <summary>
	/// シングルトン管理しているCRIサウンドの初期化クラス
	/// </summary>
	private sealed class SoundInitializer : Singleton<SoundInitializer>
	{
		public SoundInitializer()
		{
			GameObject.Instantiate(Resources.Load("Prefab/CriWareLibraryInitializer"));
			GameObject.Instantiate(Resources.Load("Prefab/CriAtom"));

			//純正でacfは1つだけ設定で良いと思うので
			//動的読み込みしない
			string acfFileName = Path.Combine(CriWare.streamingAssetsPath, "Sound/worcha.acf");
			CriAtomEx.RegisterAcf(null, acfFileName);

			CriAtom.AttachDspBusSetting("DspBusSetting_0");
			string acbFileName = Path.Combine(CriWare.streamingAssetsPath, "Sound/SeSheet_0.acb");
			CriAtom.AddCueSheet(SE_CUE, acbFileName, null, null);
		}
	}
}
