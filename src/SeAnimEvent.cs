using UnityEngine;

/// <summary>
/// Passes a cue name string to Sound.SE.PlaySE, one sound effect per call.
/// </summary>
public class SeAnimEvent : MonoBehaviour
{
	public void PlaySE(string name) {
		Sound.SE.PlaySE (name);
	}

}
