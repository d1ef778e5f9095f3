/*
 * Refresh looks up the limited-event icon texture name and requests it from the texture manager.
 * If a controller is assigned, it waits for the texture and sets it.
 */
using UnityEngine;

public class HomeKizunaLimitedIcon : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/Home/Panel_effect_Event";

    [SerializeField] private TextureController _texCtrIcon;

    public void Refresh()
    {
        string texName = MapUtil.FindTexNameLimitedIcon();
        TextureManager.LoadSearchPlaceTexture( texName );
        if ( _texCtrIcon != null )
        {
            _texCtrIcon.LoadWaitAndSet( texName );
        }
    }

    private void Reset()
    {
	    _texCtrIcon = WidgetUtil.FindChildByPath<TextureController>( transform, "null_EventHolding/Texture" );
    }
}
