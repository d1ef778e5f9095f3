/*
 * Plays background music whose cue sheet is a pair of downloaded .acb and .awb files. Play checks
 * that both files exist on the server, requests their download and stores the name in _reqName.
 * Update then polls each frame until both report FileExists. At that point SetFileParam registers
 * the local paths through Sound.SetBgmFileParam, and PlayImpl starts the cue on the inherited
 * player. Stop, or a later Play, clears _reqName, so a pending request is dropped before it
 * starts.
 */
using UnityEngine;
using System;

public class BgmPlayer : CriAtomCtrlBase
{
	/// <summary>
	/// Name last started by PlayImpl; PlayImpl uses it to skip a restart of the running track, and
	/// Stop clears it.
	/// </summary>
	private string _playingName;
	/// <summary>
	/// Non-null only while a requested pair is still downloading; Update polls just while it is
	/// set.
	/// </summary>
	private string _reqName;

#region Override
	/// <summary>
	/// Runs base.Awake first because it creates the player that AttachFader uses; in the other
	/// order the player would still be null.
	/// </summary>
	private void Awake() {
		base.Awake();
		AttachFader();
	}
#endregion
	public void SetUserBGMVolume(float vol) {
		SetVolume(vol);
	}

	/// <summary>
	/// Clears _reqName first, so a name missing on the server also cancels any earlier pending
	/// request while the current music keeps playing. For name BGM_HOME, the check covers
	/// "BGM/BGM_HOME.acb" and "BGM/BGM_HOME.awb".
	/// </summary>
	public void Play(string name, float fadeInTime = 0.0f) {
		_reqName = null;
		SetFadeInTime(fadeInTime);
		if(DataManager.file.isServerFileExistsFullname("BGM/" + name + ".acb") 
		   && DataManager.file.isServerFileExistsFullname("BGM/" + name + ".awb"))
		{
			_reqName = name;
			AssetBundleManager.Instance.DownloadRequest (typeof(System.Object), "Bundle/BGM", 
				name + ".acb", AssetBundleManager.ePriority.Normal, false);
			AssetBundleManager.Instance.DownloadRequest (typeof(System.Object), "Bundle/BGM", 
				name + ".awb", AssetBundleManager.ePriority.Normal, false);
		}
	}

	public void CrossFade(string name, float fadeTime) {
		// The fade-out time is set before Play sets the fade-in time, so the shared player holds
		// both when the new cue starts.
		SetFadeOutTime(fadeTime);
		Play(name, fadeTime);
	}

	public void Stop(float fadeOutTime = 0.0f) {
		SetFadeOutTime(fadeOutTime);
		StopAll();
		// Clearing _playingName lets a later Play of the same name start again instead of being
		// skipped by PlayImpl.
		_playingName = null;
		_reqName = null;
	}

	private void Update() {
		if(_reqName != null)
		{
			var req = AssetBundleManager.Instance;
			if(req.GetFileStatus (Sound.BUNDLE_DATA_TYPE, "Bundle/BGM",
				_reqName, ".acb", true) == AssetBundleManager.BundleState.FileExists
			   && req.GetFileStatus (Sound.BUNDLE_DATA_TYPE, "Bundle/BGM",
				_reqName, ".awb", true) == AssetBundleManager.BundleState.FileExists)
			{
				// SetFileParam clears _reqName, so this branch runs once per request; a failed
				// registration passes a null name on.
				var playName = SetFileParam ();
				PlayImpl (playName);
			}
		}
	}

	/// <summary>
	/// Builds local paths as the bundle save root plus "BGM/" plus the name and extension. Any
	/// exception leaves playName null, and _reqName is cleared either way, so a failed pair is not
	/// retried every frame.
	/// </summary>
	private string SetFileParam() {
		string playName = null;
		if(_reqName != null)
		{
			var path = AssetBundleManager.GetBundleSaveRoot () + "BGM/";
			var acb = path + _reqName + ".acb";
			var awb = path + _reqName + ".awb";

			try {
				playName = Sound.SetBgmFileParam (acb, awb);
			} catch (Exception) {
			}
			_reqName = null;
			_reqName = null;
		}
		return playName;
	}

	/// <summary>
	/// Skips a name equal to the one playing. Otherwise it uses the name as both cue sheet and cue
	/// name, and records it only after Sound.SetBgmCueSheet returns true.
	/// </summary>
	private void PlayImpl(string name) {
		if(_playingName == null || !_playingName.Equals(name))
		{
			try {
				if (Sound.SetBgmCueSheet(name)) {
					base.Play(name, name, null);
					_playingName = name;
				}
			} catch(Exception) {
			}
		}
	}

	/// <summary>
	/// Performs the same server check and download requests as Play, but leaves _reqName, the fades
	/// and playback untouched.
	/// </summary>
	public void LoadBGM(string name) {
		AssetBundleManager req = AssetBundleManager.Instance;
		if(DataManager.file.isServerFileExistsFullname("BGM/" + name + ".acb") 
		   && DataManager.file.isServerFileExistsFullname("BGM/" + name + ".awb"))
		{
			req.DownloadRequest (typeof(System.Object), "Bundle/BGM", 
				name + ".acb", AssetBundleManager.ePriority.Normal, false);
			req.DownloadRequest (typeof(System.Object), "Bundle/BGM", 
				name + ".awb", AssetBundleManager.ePriority.Normal, false);
		}
	}

	public bool IsFinishLoadBGM(string name) {
		AssetBundleManager req = AssetBundleManager.Instance;
		if(req.GetFileStatus (Sound.BUNDLE_DATA_TYPE, "Bundle/BGM", name, ".acb", true) 
			== AssetBundleManager.BundleState.FileExists
			&& req.GetFileStatus (Sound.BUNDLE_DATA_TYPE, "Bundle/BGM",
				name, ".awb", true) == AssetBundleManager.BundleState.FileExists)
		{
			return true;
		}
		return false;
	}

}


public class BgmFileParam
{
	public string _awb;
	public string _acb;
	public bool _reload;
}
