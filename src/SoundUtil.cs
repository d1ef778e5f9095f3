using UnityEngine;


/// <summary>
/// ゲーム独自の関数はここに書くようにしてね.
/// </summary>
public class SoundUtil
{

	public SoundUtil()
	{

	}

	/// <summary>
	/// SE Play
	/// </summary>
	/// <param name="name">SE Name</param>
	/// <param name="volume">0.0f - 1.0f</param>
	/// <param name="loop">true=loop</param>
	public static CriAtomPlayValue PlaySE(string name, Vector3 pos, float volume = 1.0f, bool loop = false)
	{
		// Without a CameraManager nothing plays and null is returned.
		if(SingletonMonoBehaviour<CameraManager>.Exists() == true)
		{
			return SingletonMonoBehaviour<CameraManager>.Instance.PlaySE(name, pos, volume, loop);
		}
		return	null;
	}
}
