// Stand-in for the movie middleware (CriManaPlayer, CriManaMovieController, CriMana.Player): a device that shows no
// picture. Nothing gives these components a movie to play, so they stay stopped, with no frame and no material.
using UnityEngine;

namespace CriMana
{
	public class Player
	{
		public enum Status
		{
			Stop,
			Playing,
			PlayEnd,
		}

		public Status status
		{
			get { return Status.Stop; }
		}
	}
}

public class CriManaMovieController : MonoBehaviour
{
	public readonly CriMana.Player player = new CriMana.Player();

	public Material material
	{
		get { return null; }
	}
}

public class CriManaPlayer : MonoBehaviour
{
	public enum Status
	{
		Stop,
		Playing,
		PlayEnd,
	}

	public Status status
	{
		get { return Status.Stop; }
	}

	public bool frameUpdated
	{
		get { return false; }
	}

	public Material movieMaterial
	{
		get { return null; }
	}
}
