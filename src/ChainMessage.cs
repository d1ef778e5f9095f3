/*
 * Shows a single chain popup. Show sets the icon, plate colour and sound from the job type and
 * plays one of three clips chosen by the hit type. Update then destroys the object once that clip
 * stops.
 */
using UnityEngine;

public class ChainMessage : BaseObject 
{
	public enum HitType
	{
		Normal = 0,
		Geigeki,
		Daidageki,
	};

	[SerializeField]
	private UISprite 	_icon = null;
	[SerializeField]
	private GameObject	_plateRed = null;
	[SerializeField]
	private GameObject	_plateBlue = null;
	[SerializeField]
	private GameObject	_plateYellow = null;

	[SerializeField]
	private Animation _anime = null;

	void Update()
	{
		// Show has to start a clip before this object's first Update runs; otherwise the popup is
		// destroyed at once.
		if (_anime.isPlaying == false)
		{
			GameObject.Destroy( gameObject );
		}
	}

	public void Show( JobType jobType, int weaponId, ChainMessage.HitType hitType ,CharaType charaType)
	{
		// Player chains hide the icon and get no plate and no sound.
		if (charaType.IsPlayer())
		{
			_icon.gameObject.SetActive( false );
		}
		else
		{
			_icon.spriteName = MapUtil.GetJobIconSimpleName( jobType, weaponId );

			switch( jobType )
			{
			case JobType.Attacker:
				// Attackers play their sound only on normal hits, while riders and shooters always
				// play theirs. Other job types get no plate and no sound.
				if( hitType == HitType.Normal )
				{
					Sound.SE.PlaySE( "SE_BATTLE_CHAIN_ATTACKER" );
				}
				_plateRed.SetActive( true );
				break;

			case JobType.Rider:
				Sound.SE.PlaySE( "SE_BATTLE_CHAIN_RIDER" );
				_plateBlue.SetActive( true );
				break;

			case JobType.Shooter:
				Sound.SE.PlaySE( "SE_BATTLE_CHAIN_SHOOTER" );
				_plateYellow.SetActive( true );
				break;
			}
		}

		switch( hitType )
		{
		case HitType.Normal:
			_anime.Play( "StatusMessage_04" );
			break;

		case HitType.Geigeki: 
			_anime.Play( "StatusMessage_05" );
			break;

		case HitType.Daidageki:
			_anime.Play( "StatusMessage_06" );
			break;
		}
	}
}
