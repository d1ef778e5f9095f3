using UnityEngine;

/// <summary>
/// Plays the serialized _seName through Sound.SE.PlaySE each time the component is enabled.
/// </summary>
public class SeObject : MonoBehaviour
{
	[SerializeField]
	private string _seName;

	public void OnEnable() {
		Sound.SE.PlaySE (_seName);
	}
}
