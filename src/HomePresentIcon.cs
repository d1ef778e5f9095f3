/*
 * Polls the player's pending present count every frame, writes it to the counter, and enables the
 * button only when at least one present waits.
 */
using UnityEngine;

public class HomePresentIcon : BaseObject
{
	[SerializeField] private PanelQuestCounter _panelQuestCnt;
	[SerializeField] private UIButtonColor _btnColor;

	private void EnableBtn( bool b )
	{
		if ( _btnColor != null )
		{
			_btnColor.isEnabled = b;
		}
	}

	private void SetQuestCount( int num )
	{
		if ( _panelQuestCnt != null )
		{
			_panelQuestCnt.SetNum( num );
		}
	}

	private void Start()
	{
		// The button starts disabled, and the first Update sets its real state.
		EnableBtn( false );
	}

	private void Update()
	{
		int num = DataManager.user.player.presentCnt;
		SetQuestCount( num );
		EnableBtn( num >= 1 );
	}

	private void Reset()
	{
		_panelQuestCnt = GetComponentInChildren<PanelQuestCounter>();
		_btnColor = GetComponent<UIButtonColor>();
	}
}
