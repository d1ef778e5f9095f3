/*
 * Controls one map mission tab. EnableTab greys it and disables its collider, and SetSelected
 * swaps the background sprite.
 */
using UnityEngine;

public class MapMissionTab : BaseObject
{
	[SerializeField] private UISprite _spriteBtnBG;
	[SerializeField] private Collider _btnCol;
	[SerializeField] private UIWidget _colorInheriteWidget;

	private bool _enable = true;

	public void EnableTab( bool b )
	{
		_enable = b; // for mission close operation
		_colorInheriteWidget.color = b ? Color.white : Color.grey;
		_btnCol.enabled = b;
	}

	public void SetSelected( bool b )
	{
		string name = b ? "map_btn_active" : "map_btn_tab_noactive";
		WidgetUtil.SafeSetSpriteName( _spriteBtnBG, name );
		// The stored flag keeps a disabled tab unclickable even after it is deselected. A selected
		// tab is never clickable.
		_btnCol.enabled = _enable & !b;
	}

	private void Reset()
	{
		_spriteBtnBG = WidgetUtil.FindChildByPath<UISprite>( transform, "SpriteBtn" );
		_btnCol = GetComponent<BoxCollider>();
		_colorInheriteWidget = GetComponent<UIWidget>();
	}
}
