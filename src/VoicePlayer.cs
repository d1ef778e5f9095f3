/*
 * Plays character voices through CriAtom. Each character id maps to a cue sheet named "VOICE_"
 * plus the id padded to four digits, backed by downloaded .acb and .awb files. Callers request
 * both files with LoadVoice or LoadDramaVoice and poll the matching IsFinish method. Every play
 * method then returns early when the user voice volume is zero, registers the sheet through
 * Sound.SetVoiceCueSheet, and plays only if the cue exists in the loaded ACB; the id-based paths
 * also require both files to be listed on the server.
 */
using System;

/// <summary>
/// Voiceプレイヤを管理する
/// </summary>
public class VoicePlayer : CriAtomCtrlBase
{
	public const string VOICE_DIR = "VOICE";
	/// <summary>
	/// Evaluates to "Bundle/VOICE", the folder passed to every download request and status query.
	/// </summary>
	public const string VOICE_BUNDLE_PATH = "Bundle/" +VOICE_DIR;

	/// <summary>
	/// Userが設定したVoiceのボリュームを設定する：内蔵Playerボリュームの増減はCriAtomCtrlBase側の関数を使用
	/// </summary>
	/// <param name="vol">DSPプロジェクトのAISACで指定したボリューム値</param>

	public void SetUserVoiceVolume(float vol)
	{
		base.SetVolume(vol);
	}

	/// <summary>
	/// ユーザの設定されているVoiceのボリュームを返す
	/// </summary>
	/// <returns>ボリューム値</returns>
	public float GetUserVoiceVolume()
	{
		return GetVolume();
	}

	/// <summary>
	/// 指定されたキューが存在するか調べる.
	/// 再生を試み、正常だったら存在していると判断
	/// </summary>
	private CriAtomPlayValue PlayImpl(string cue, string name, CriAtomPlaybackParameters param)
	{
		CriAtomPlayValue playValue = null;
		try
		{
			CriAtomExAcb acb = CriAtom.GetAcb(cue);
			if (acb != null)
			{
				if (acb.Exists(name))
				{
					playValue = Play(cue, name, param);
				}
				else
				{
				}
			}
			else
			{
			}
		}
		catch (Exception ex)
		{
		}
		return playValue;
	}
	public bool ExistsFile(int cid)
	{
		string fileBase = GetVoiceFileNameBase(cid);
		return ExistsFile(fileBase);
	}

	/// <summary>
	/// Both halves must be on the server list; for example, cid 7 checks "VOICE/VOICE_0007.acb" and
	/// "VOICE/VOICE_0007.awb".
	/// </summary>
	private bool ExistsFile(string filename)
	{
		return DataManager.file.isServerFileExistsFullname("VOICE/" + filename + ".acb")
				&& DataManager.file.isServerFileExistsFullname("VOICE/" + filename + ".awb");
	}

	/// <summary>
	/// 指定された音声があるかを返す
	/// </summary>
	public bool ExistsAcb(int cid, string name)
	{
		string fileBase = GetVoiceFileNameBase(cid);
		if (ExistsFile(fileBase))
		{
			// For example, cid 12 with name "X" gives "VOICE_0012_X".
			string cue = string.Format("VOICE_{0:0000}_{1}", cid, name);
			// Even though this only asks a question, it registers or refreshes the sheet so that
			// GetAcb can find it, which may load files or evict another voice sheet.
			Sound.SetVoiceCueSheet(fileBase);
			CriAtomExAcb acb = CriAtom.GetAcb(fileBase);
			if(acb != null)
			{
				return acb.Exists(cue);
			}
		}

		return false;
	}

	public void LoadVoice(int cid)
	{
		string fileBase = GetVoiceFileNameBase(cid);
		if (ExistsFile(fileBase))
		{
			AssetBundleManager.Instance.DownloadRequest(
				typeof(object),
				VOICE_BUNDLE_PATH,
				fileBase + ".acb",
				AssetBundleManager.ePriority.Normal,
				false
				);

			AssetBundleManager.Instance.DownloadRequest(
				typeof(object),
				VOICE_BUNDLE_PATH,
				fileBase + ".awb",
				AssetBundleManager.ePriority.Normal,
				false
				);
		}
	}

	public static string GetVoiceFileNameBase(int cid)
	{
		// The format pads to at least four digits: 5 becomes "VOICE_0005", while 12345 stays five
		// digits.
		return string.Format("VOICE_{0:0000}", cid);
	}

	public bool IsFinishLoadVoice(int cid)
	{
		string fileBase = GetVoiceFileNameBase(cid);

		var acbStatus = AssetBundleManager.Instance.GetFileStatus(
												typeof(object),
												VOICE_BUNDLE_PATH,
												fileBase + ".acb",
												string.Empty,
												false);

		var awbStatus = AssetBundleManager.Instance.GetFileStatus(
												typeof(object),
												VOICE_BUNDLE_PATH,
												fileBase + ".awb",
												string.Empty,
												false);

		// A file still on the download list counts as finished, the same as one already on disk.
		return (acbStatus == AssetBundleManager.BundleState.FileExists || acbStatus == AssetBundleManager.BundleState.OnList)
				&& (awbStatus == AssetBundleManager.BundleState.FileExists || awbStatus == AssetBundleManager.BundleState.OnList);
	}

	/// <summary>
	/// シマトラのボイスをVOICEフォルダが固定で再生するようにする。
	/// </summary>
	public void PlayVoice(SoundConstants.ShimatoraVoice voice)
	{
		// Fixed voices always use character id 100.
		PlayVoice(100, voice.ToString());
	}

	/// <summary>
	/// Rewriter声優ボイス（再生時はこっちを使用）
	/// </summary>
	public void PlayVoice(int cid, SoundConstants.RewriterVoice voice)
	{
		PlayVoice(cid, voice.ToString());
	}

	/// <summary>
	/// Revenant声優ボイス
	/// </summary>
	public void PlayVoice(int cid, SoundConstants.RevenantVoice voice)
	{
		PlayVoice(cid, voice.ToString());
	}

	/// <summary>
	/// ボイス再生系は共通でこっちを使っていると思われるので、確認。
	/// </summary>
	public void PlayVoice(int cid, string voice_type)
	{
		//---ボリュームチェック----------------
		if (!CheckVoice()) return;
		//------------------------------------

		//存在チェック 見つからない時に鳴らない
		if (cid <= 0) return;

		// Ids of zero or below were rejected above, so no name like "VOICE_-001" is built.
		string fileBase = GetVoiceFileNameBase(cid);
		if (ExistsFile(fileBase))
		{
			string voice = string.Format("VOICE_{0:0000}_{1}", cid, voice_type);
			Sound.SetVoiceCueSheet(fileBase);
			PlayImpl(fileBase, voice, null);
		}
	}

	public void PlayVoice(string voice_name)
	{
		if (voice_name.IsNullOrEmpty()) return;

		//---ボリュームチェック----------------
		if (!CheckVoice()) return;
		//------------------------------------

		//cidをキューシート名から抜き出す
		var cidStr = voice_name.Substring(6, 4); // VOICE_XXXX_
		var cid = -1;
		// A non-numeric id section returns without playing.
		if (!int.TryParse(cidStr, out cid)) return;

		//存在チェック 見つからない時に鳴らない
		string fileBase = GetVoiceFileNameBase(cid);
		if (ExistsFile(fileBase))
		{
			Sound.SetVoiceCueSheet(fileBase);
			PlayImpl(fileBase, voice_name, null);
		}
	}

	/// <summary>
	/// ドラマボイスのプリロードダウンロード
	/// </summary>
	public void LoadDramaVoice(string cue)
	{
		// For drama voices the cue name is used directly as the file base, with no id formatting.
		if (ExistsFile(cue))
		{
			AssetBundleManager.Instance.DownloadRequest(
				typeof(object),
				VOICE_BUNDLE_PATH,
				cue + ".acb",
				AssetBundleManager.ePriority.Normal,
				false
			);

			AssetBundleManager.Instance.DownloadRequest(
				typeof(object),
				VOICE_BUNDLE_PATH,
				cue + ".awb",
				AssetBundleManager.ePriority.Normal,
				false
			);
		}
	}

	/// <summary>
	/// ドラマボイスのダウンロード完了チェック
	/// </summary>
	public bool IsFinishLoadDramaVoice(string cue)
	{
		var fileBase = cue;
		var acbStatus = AssetBundleManager.Instance.GetFileStatus(
												typeof(object),
												VOICE_BUNDLE_PATH,
												fileBase + ".acb",
												string.Empty,
												false);

		var awbStatus = AssetBundleManager.Instance.GetFileStatus(
												typeof(object),
												VOICE_BUNDLE_PATH,
												fileBase + ".awb",
												string.Empty,
												false);

		return (acbStatus == AssetBundleManager.BundleState.FileExists || acbStatus == AssetBundleManager.BundleState.OnList)
				&& (awbStatus == AssetBundleManager.BundleState.FileExists || awbStatus == AssetBundleManager.BundleState.OnList);
	}

	/// <summary>
	/// ドラマボイスの再生
	/// </summary>
	public void PlayDramaVoice(string voice)
	{
		if (!CheckVoice()) return;

		// There is no server-list check here; if the files are not on disk, SetVoiceCueSheet
		// registers nothing and PlayImpl finds no ACB.
		Sound.SetVoiceCueSheet(voice);
		PlayImpl(voice, voice, null);
	}

	/// <summary>
	/// ドラマボイスの再生２
	/// </summary>
	public void PlayDramaVoice(string cue, string voice)
	{
		if (!CheckVoice()) return;

		Sound.SetVoiceCueSheet(cue);
		PlayImpl(cue, voice, null);
	}

	/// <summary>
	/// SEGAロゴの音声再生
	/// ローカルに入っているファイルを再生する
	/// </summary>
	public void PlayDorbetorLogo(string voice)
	{
		if (!CheckVoice()) return;
		//ローカルのキューシート名は固定
		string cue = "VOICE_DORBETOR";
		// The sheet is read from streaming assets, and isLocal skips the file existence check.
		Sound.SetVoiceCueSheet(cue, true);  //ロード方法をローカルファイルによるもの
		PlayImpl(cue, voice, null);
	}

	//オールストップ
	public void Stop()
	{
		StopAll();
	}

	private bool CheckVoice()
	{
		// Zero volume counts as muted, so every play method returns early instead of playing
		// silently.
		return GetUserVoiceVolume() > 0.0f;
	}
}
