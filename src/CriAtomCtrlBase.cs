/*
 * Base for sound controllers that share one CriAtomExPlayer among every playback they start. Awake
 * creates the player and the list of CriAtomPlayValue wrappers, and OnDestroy disposes the player.
 * Each Play scales the caller's volume by the controller volume, adds the wrapper to the list and
 * starts it. LateUpdate drops removed playbacks and pushes changed parameters. Fade times are set
 * on the shared player, so they apply to the next start or stop.
 */
using System.Collections.Generic;
using UnityEngine;




public class CriAtomCtrlBase : MonoBehaviour
{
	private CriAtomExPlayer _player = null;
	
	private List<CriAtomPlayValue> _play_value_list;
	
	private float _volume;
	
	/// <summary>
	/// BgmPlayer declares its own Awake and calls this one explicitly; SePlayer declares none.
	/// </summary>
	protected void Awake()
	{
		initResources();
	}
	
	protected void OnDestroy()
	{
		clearResources();
	}

	protected void initResources() {
		_player = new CriAtomExPlayer ();
		_play_value_list = new List<CriAtomPlayValue>();
		
		_volume = 1f;
	}
	
	protected void clearResources() {
		if (_player != null) {
			_player.Dispose ();
			_player = null;
		}
	}
	
	protected void LateUpdate()
	{
		// Removal runs before the updates, so a finished playback is never updated; Update
		// re-applies only parameters whose updated flag is set.
		_play_value_list.RemoveAll(p => p._playback.status == CriAtomExPlayback.Status.Removed);
		
		foreach (CriAtomPlayValue playValue in _play_value_list)
		{
			playValue.Update();
		}
	}

	/// <summary>
	/// Null parameters become defaults with volume 1. The given object is scaled in place: volume
	/// 0.8 with _volume 0.5 becomes 0.4, and passing the same object to a second Play scales it
	/// again.
	/// </summary>
	protected CriAtomPlayValue prepareToPlay(CriAtomPlaybackParameters parameters)
	{
		CriAtomPlayValue playValue = null;
		if(parameters == null) {
			parameters = new CriAtomPlaybackParameters();
		}
		parameters.volume *= _volume;
		playValue = new CriAtomPlayValue(_player, parameters);
		_play_value_list.Add(playValue);
		return playValue;
	}
	public CriAtomPlayValue Play(string cue_sheet, string cue_name, CriAtomPlaybackParameters parameters = null)
	{
		CriAtomPlayValue playValue = null;
		playValue = prepareToPlay(parameters);
		playValue.Play(cue_sheet, cue_name);
		return playValue;
	}
	
	public CriAtomPlayValue Play(string cue_sheet, int cue_id, CriAtomPlaybackParameters parameters = null)
	{
		CriAtomPlayValue playValue = null;
		playValue = prepareToPlay(parameters);
		playValue.Play(cue_sheet, cue_id);
		return playValue;
	}
	
	/// <summary>
	/// Stops every playback of the shared player using the fade-out time already set, and empties
	/// the list so SetVolume and LateUpdate no longer reach those playbacks.
	/// </summary>
	public void StopAll() {
		_player.Stop();
		_play_value_list.Clear();
	}

	protected void AttachFader() {
		_player.AttachFader();
	}
	
	public void SetFadeInTime(float sec) {
		// Seconds become whole milliseconds rounded down: 1.5 gives 1500, and 0.0009 gives 0.
		_player.SetFadeInTime(Mathf.FloorToInt(sec * 1000));
	}
	
	public void SetFadeOutTime(float sec) {
		_player.SetFadeOutTime(Mathf.FloorToInt(sec * 1000));
	}
	
	public void SetFadeInStartOffset(float sec) {
		_player.SetFadeInStartOffset(Mathf.FloorToInt(sec * 1000));
	}

	/// <summary>
	/// Applies the new volume to current playbacks now, each rescaled from the old controller volume
	/// with its own pitch and pan (from 0 the caller's share is lost, so the new volume is used as
	/// is). The stored _volume scales later plays in prepareToPlay.
	/// </summary>
	public void SetVolume (float volume) {
		foreach (CriAtomPlayValue playValue in _play_value_list)
		{
			// With a playback at 0.4 under _volume 0.5 and a new volume 1.0, the result is 0.4 /
			// 0.5 * 1.0 = 0.8, so the caller's 0.8 share is kept.
			playValue._params.volume = (_volume > 0f) ? playValue._params.volume / _volume * volume : volume;
			playValue.Update();
		}
		_volume = volume;
	}

	public float GetVolume () {
		return _volume;
	}

	/// <summary>
	/// Reads the status of the shared player, not of any single playback.
	/// </summary>
	public bool IsPlayEnd() {
		return _player.GetStatus () == CriAtomExPlayer.Status.PlayEnd;
	}
}
