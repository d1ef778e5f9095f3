/*
 * Sound-effect controller on CriAtomCtrlBase. Every PlaySE overload builds or forwards a
 * CriAtomPlaybackParameters and ends in PlayImpl. PlayImpl plays from the cue sheet named "SE"
 * only when that sheet is loaded and holds the cue. The returned wrapper lets the caller adjust or
 * stop that sound.
 */
using UnityEngine;

public class SePlayer : CriAtomCtrlBase
{
	public void SetUserSEVolume(float vol) {
		SetVolume(vol);
	}

	/// <summary>
	/// Returns null when the sheet is not found, the cue is absent or any exception is thrown, so a
	/// bad cue name fails silently.
	/// </summary>
	private CriAtomPlayValue PlayImpl(string cue, string name, CriAtomPlaybackParameters param) {
		CriAtomPlayValue ret = null;
		try {
			CriAtomExAcb acb = CriAtom.GetAcb (cue);
			if (acb != null) {
				if (acb.Exists (name)) {
					ret = Play (cue, name, param);
				}
			}
		} catch (System.Exception) {
		}
		return ret;
	}

	public CriAtomPlayValue PlaySE(string name, CriAtomPlaybackParameters param = null) {
		return PlayImpl ("SE", name, param);
	}
		
	/// <summary>
	/// This chain fills in loop false and then pitch 0.0.
	/// </summary>
	public CriAtomPlayValue PlaySE(string name, float volume) {
		return PlaySE (name, volume, false);
	}
	
	public CriAtomPlayValue PlaySE(string name, float volume, bool loop) {
		return PlaySE (name, volume, loop, 0.0f);
	}
	
	public CriAtomPlayValue PlaySE(string name, float volume, bool loop, float pitch) {
		CriAtomPlaybackParameters param = new CriAtomPlaybackParameters ();
		param.volume = volume;
		param.loop = loop;
		param.pitch = pitch;
		return PlaySE (name, param);
	}
	
	/// <summary>
	/// This overload defaults pitch to 1.0, whereas the overloads without pan default it to 0.0.
	/// </summary>
	public CriAtomPlayValue PlaySE(string name, float pan2d, float volume, bool loop) {
		return PlaySE (name, pan2d, volume, loop, 1.0f);
	}
	
	public CriAtomPlayValue PlaySE(string name, float pan2d, float volume, bool loop, float pitch) {
		CriAtomPlaybackParameters param = new CriAtomPlaybackParameters ();
		param.pan2d = pan2d;
		param.volume = volume;
		param.loop = loop;
		param.pitch = pitch;
		return PlaySE (name, param);
	}

	/// <summary>
	/// Stops all sound effects on the shared player with its current fade-out time.
	/// </summary>
	public void Stop() {
		StopAll ();
	}
}
