/*
 * Destroys the message once its animation stops, or after ten seconds of pause-aware time.
 */
using UnityEngine;

public class MissMessage : MonoBehaviour
{
	[SerializeField] Animation _anime;
	float _timer = 10;
	
	void Update()
	{
		_timer -= PauseManager.GetDeltaTime();
		if(IsFinished())
		{
			Destroy(gameObject);
		}
	}
	
	bool IsFinished()
	{
		return !_anime.isPlaying || _timer < 0;
	}
}
