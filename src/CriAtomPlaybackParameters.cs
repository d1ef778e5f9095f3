/*
 * Holds the settings of one playback and writes them onto a player. The renderer choice, loop and
 * startTime are read only by ApplyOnStart when a playback starts. The pan, pitch and volume
 * setters raise updated, Apply clears it, and CriAtomPlayValue.Update skips a playback while it is
 * clear. Defaults are volume 1, pitch 0, pan 0 and no loop.
 */
using UnityEngine;

public class CriAtomPlaybackParameters
{
	/// <summary>
	/// Only the pan, stereo-pan, pitch and volume setters raise this flag, since the other values
	/// are read only at start.
	/// </summary>
	protected bool _updated = false;
	public bool updated {
		get { return _updated; }
	}
	
	private bool _androidUseLowLatencyVoicePool = false;
	public bool androidUseLowLatencyVoicePool {
		get { return _androidUseLowLatencyVoicePool; }
		set { _androidUseLowLatencyVoicePool = value; }
	}
	
	private bool _loop = false;
	public bool loop {
		get { return _loop; }
		set { _loop = value; }
	}
	
	private int _startTime = 0;
	public int startTime {
		get { return _startTime; }
		set { _startTime = value; }
	}
	
	private float _pan2d = 0.0f;
	public float pan2d {
		get { return _pan2d; }
		set {
			_pan2d = value;
			_updated = true;
		}
	}
	
	private bool _pan2dForStereoEnabled = false;
	public bool pan2dForStereoEnabled {
		get { return _pan2dForStereoEnabled; }
		set {
			_pan2dForStereoEnabled = value;
			_updated = true;
		}
	}
	
	private float _pitch = 0.0f;
	public float pitch {
		get { return _pitch; }
		set {
			_pitch = value;
			_updated = true;
		}
	}
	
	private float _volume = 1.0f;
	public float volume {
		get { return _volume; }
		set {
			_volume = value;
			_updated = true;
		}
	}

	public void ApplyOnStart(CriAtomExPlayer player) {
		if (_androidUseLowLatencyVoicePool) {
			// True selects the Native renderer and false selects Asr.
			player.SetSoundRendererType (CriAtomEx.SoundRendererType.Native);
		} else {
			player.SetSoundRendererType (CriAtomEx.SoundRendererType.Asr);
		}
		
		player.Loop (_loop);
		player.SetStartTime (_startTime);
	}
	
	public void Apply(CriAtomExPlayer player) {
		player.SetPitch(_pitch);
		player.SetVolume(_volume);
		if (_pan2dForStereoEnabled) {
			// Stereo mode lowers only the side opposite the pan. With pan2d 0.25, left is 0.75 and
			// right is 1. With pan2d -0.5, left is 1 and right is 0.5. With 0, both are 1.
			float angleL = (pan2d > 0.0f) ? 1.0f - pan2d : 1.0f;
			float angleR = (pan2d < 0.0f) ? 1.0f + pan2d : 1.0f;
			player.SetSendLevel (0, CriAtomEx.Speaker.FrontLeft, angleL);
			player.SetSendLevel (1, CriAtomEx.Speaker.FrontRight, angleR);
		} else {
			// Otherwise pan2d becomes a 3D angle of pan2d times 30, so 1 gives 30 and -0.5 gives
			// -15, at interior distance 1.
			player.SetPan3dInteriorDistance(1.0f);
			player.SetPan3dAngle(pan2d * 30.0f);
		}
		_updated = false;
	}
}
