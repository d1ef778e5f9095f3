/*
 * Wraps one playback on a shared CriAtomExPlayer together with its parameters. Play selects the
 * cue, resets the player, applies start-only and then adjustable settings, and starts it. Update
 * later pushes changed settings to that running playback.
 */
using UnityEngine;


public class CriAtomPlayValue
{
	private CriAtomExPlayer _player = null;
	/// <summary>
	/// Stays null until Play runs, so time and Stop need a prior Play; CriAtomCtrlBase calls Play
	/// right after construction.
	/// </summary>
	public CriAtomExPlayback _playback = null;
	public CriAtomPlaybackParameters _params = null;
	
	public CriAtomPlayValue(CriAtomExPlayer player, CriAtomPlaybackParameters parameters) {
		_player = player;
		_params = parameters;
	}
	
	public long time {
		get { return _playback.GetTime(); }
	}
			
	protected CriAtomExAcb getCriAtomExAcb(string cueSheet)
	{
		CriAtomExAcb cueSheetObj = null;
		// A null or empty sheet name leaves the sheet null, and that null is passed to SetCue.
		if (!string.IsNullOrEmpty(cueSheet))
		{
			cueSheetObj = CriAtom.GetAcb(cueSheet);
		}
		return cueSheetObj;
	}
			
	/// <summary>
	/// The player is shared, so it is reset before this playback's values are applied; this keeps
	/// settings from another playback out of the update sent to _playback.
	/// </summary>
	public void Update() {
		if (_params.updated) {
			_player.ResetParameters();
			_params.Apply(_player);
			_player.Update(_playback);
		}
	}
	
	public void Play(string cue_sheet, int cue_id) {
		CriAtomExAcb cueSheetObj = getCriAtomExAcb(cue_sheet);
		_player.SetCue(cueSheetObj, cue_id);
		playInternal();
	}
	
	public void Play(string cue_sheet, string cue_name) {
		CriAtomExAcb cueSheetObj = getCriAtomExAcb(cue_sheet);
		_player.SetCue(cueSheetObj, cue_name);
		playInternal();
	}

	/// <summary>
	/// Order: reset, then renderer, loop and start time, then pitch, volume and pan, then Start.
	/// Apply clears updated, so the first LateUpdate does not re-send the values.
	/// </summary>
	private void playInternal() {
		_player.ResetParameters();
		_params.ApplyOnStart(_player);
		_params.Apply(_player);
		_playback = _player.Start();
	}
	
	public void Stop() {
		_playback.Stop();
	}
}
