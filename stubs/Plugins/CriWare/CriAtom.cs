// Stand-in for the audio middleware (CriAtom, CriAtomEx, CriAtomExAcb, CriAtomExPlayer, CriAtomExPlayback, CriWare):
// a device with no sound output. Cue sheets are registered by name without reading the files, so every cue name is
// taken to be in a registered sheet; a playback runs on engine time and ends after its length (a fixed second, as the
// files are not read) unless it loops, so callers polling the status go on.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CriWare
{
	public static string streamingAssetsPath
	{
		get { return Application.streamingAssetsPath; }
	}
}

public class CriAtom : MonoBehaviour
{
	private static readonly Dictionary<string, CriAtomExAcb> _cueSheets = new Dictionary<string, CriAtomExAcb>();

	public static void AddCueSheet(string name, string acbFile, string awbFile, object binder)
	{
		_cueSheets[name] = new CriAtomExAcb();
	}

	public static void RemoveCueSheet(string name)
	{
		_cueSheets.Remove(name);
	}

	public static CriAtomExAcb GetAcb(string name)
	{
		CriAtomExAcb acb;
		return _cueSheets.TryGetValue(name, out acb) ? acb : null;
	}

	public static void AttachDspBusSetting(string settingName)
	{
	}
}

public static class CriAtomEx
{
	public enum SoundRendererType
	{
		Native,
		Asr,
	}

	public enum Speaker
	{
		FrontLeft,
		FrontRight,
	}

	public static void RegisterAcf(object binder, string acfPath)
	{
	}
}

public class CriAtomExAcb
{
	public bool Exists(string cueName)
	{
		return true;
	}
}

public class CriAtomExPlayback
{
	public enum Status
	{
		Prep,
		Playing,
		Removed,
	}

	/// <summary>
	/// Length in seconds of every cue, since the cue files are not read.
	/// </summary>
	private const float Length = 1.0f;

	private readonly float _startedAt;
	private readonly long _startTime;
	private readonly bool _loop;
	private bool _stopped;

	internal CriAtomExPlayback(bool loop, long startTime, bool hasCue)
	{
		_startedAt = Time.time;
		_startTime = startTime;
		_loop = loop;
		_stopped = !hasCue;
	}

	public Status status
	{
		get {
			if (_stopped || (!_loop && Time.time - _startedAt >= Length)) {
				return Status.Removed;
			}
			return Status.Playing;
		}
	}

	/// <summary>
	/// Milliseconds played, counted from the start time it was started at.
	/// </summary>
	public long GetTime()
	{
		return _startTime + (long)((Time.time - _startedAt) * 1000f);
	}

	public void Stop()
	{
		_stopped = true;
	}
}

public class CriAtomExPlayer : IDisposable
{
	public enum Status
	{
		Stop,
		Prep,
		Playing,
		PlayEnd,
		Error,
	}

	private readonly List<CriAtomExPlayback> _playbacks = new List<CriAtomExPlayback>();
	private bool _stopped = true;
	private bool _hasCue;
	private bool _loop;
	private long _startTime;

	public void SetCue(CriAtomExAcb acb, string cueName)
	{
		_hasCue = acb != null && acb.Exists(cueName);
	}

	public void SetCue(CriAtomExAcb acb, int cueId)
	{
		_hasCue = acb != null;
	}

	public CriAtomExPlayback Start()
	{
		CriAtomExPlayback playback = new CriAtomExPlayback(_loop, _startTime, _hasCue);
		_playbacks.Add(playback);
		_stopped = false;
		return playback;
	}

	public void Stop()
	{
		foreach (CriAtomExPlayback playback in _playbacks) {
			playback.Stop();
		}
		_playbacks.Clear();
		_stopped = true;
	}

	/// <summary>
	/// Stop before anything plays and after Stop; PlayEnd once every playback started since has ended.
	/// </summary>
	public Status GetStatus()
	{
		if (_stopped) {
			return Status.Stop;
		}
		_playbacks.RemoveAll(p => p.status == CriAtomExPlayback.Status.Removed);
		return _playbacks.Count > 0 ? Status.Playing : Status.PlayEnd;
	}

	public void Dispose()
	{
		Stop();
	}

	public void ResetParameters()
	{
		_loop = false;
		_startTime = 0;
	}

	public void Loop(bool loop)
	{
		_loop = loop;
	}

	public void SetStartTime(long startTime)
	{
		_startTime = startTime;
	}

	public void Update(CriAtomExPlayback playback)
	{
	}

	public void AttachFader()
	{
	}

	public void SetFadeInTime(int ms)
	{
	}

	public void SetFadeOutTime(int ms)
	{
	}

	public void SetFadeInStartOffset(int ms)
	{
	}

	public void SetVolume(float volume)
	{
	}

	public void SetPitch(float pitch)
	{
	}

	public void SetSoundRendererType(CriAtomEx.SoundRendererType type)
	{
	}

	public void SetSendLevel(int channel, CriAtomEx.Speaker speaker, float level)
	{
	}

	public void SetPan3dInteriorDistance(float distance)
	{
	}

	public void SetPan3dAngle(float angle)
	{
	}
}
