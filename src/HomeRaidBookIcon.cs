/*
 * Shows the raid book button state. Refresh stores whether raids are open and shows the closed
 * overlay when they are not. It enables the button when open and shows the counter only when open
 * with at least one raid. RefreshRaidInfo updates just the counter and the raid-key widget,
 * reusing the stored flag, so it relies on an earlier Refresh.
 */
using UnityEngine;

public class HomeRaidBookIcon : BaseObject
{
	[SerializeField] private GameObject _goNullCondition;
	[SerializeField] private PanelQuestCounter _counter;
	[SerializeField] private NGUIButtonColorRecursive _btn;
	[SerializeField] private UIWidget _widgetUsingRaidKey;

	private bool _active;

	public void Refresh( bool active, int nRaidTotal, bool usingRaidKey )
	{
		_active = active;

		WidgetUtil.SafeSetActive( _goNullCondition, !active ); // !=close
		_btn.isEnabled = active;

		_counter.SetNum( nRaidTotal );
		// With 0 raids the counter hides even when raids are open. A count of 2 while closed also
		// stays hidden.
		_counter.SetActiveImpl( nRaidTotal >= 1 && active );

		// The raid-key widget is shown or hidden through its alpha rather than its active state.
		WidgetUtil.SafeSetAlphaWidget( _widgetUsingRaidKey, usingRaidKey );
	}

	public void RefreshRaidInfo( int nRaidTotal, bool usingRaidKey )
	{
		_counter.SetNum( nRaidTotal );
		_counter.SetActiveImpl( nRaidTotal >= 1 && _active );

		WidgetUtil.SafeSetAlphaWidget( _widgetUsingRaidKey, usingRaidKey );
	}

	private void Reset()
	{
		_goNullCondition = WidgetUtil.FindChildGameObject( this.gameObject, "null_close" );
		_counter = WidgetUtil.FindChildByPath<PanelQuestCounter>( transform, "SpriteBtnRaid/Panel_QuestCounter" );
		_btn = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive>( transform, "SpriteBtnRaid" );
		_widgetUsingRaidKey = WidgetUtil.FindChildByPath<UIWidget>( transform, "null_usingRaidkey" );
	}
}
