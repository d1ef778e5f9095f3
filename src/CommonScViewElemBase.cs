/*
 * Base for clickable scroll-view list elements. Awake looks for a UIEventTrigger on the element
 * or, failing that, on the child named by ButtonGameObjectName. It hooks OnClickElem to that
 * trigger and caches the trigger's UIButton and BoxCollider. Init stores the index and callback
 * that a click reports.
 */
using UnityEngine;

public class CommonScViewElemBase : BaseObject
{
    public struct InitDesc
    {
        public int _index ;
        public System.Action<int> _onClickCallback ;
    }

    private InitDesc _initdesc ;

    protected virtual string ButtonGameObjectName { get { return "btnBg" ;} } 

    /// <summary>
    /// Prefers the UIButton when one was found and falls back to the collider only without it; with
    /// neither, the call does nothing.
    /// </summary>
    public void	EnableBtn( bool b )
    {
        if( this._uiBtn != null )
        {
            this._uiBtn.isEnabled = b ;
            return ;
        }
        if( this._collider != null )
        {
            this._collider.enabled = b ;
            return ;
        }
    }

    public CommonScViewElemBase()
	{
	}

    public int	GetIndex()
    {
        return _initdesc._index ;
    }

    public virtual void Init( InitDesc desc )
    {
        _initdesc = desc ;
    }

    void	Awake()
    {
        AwakeImpl() ;
    }
    protected virtual void	AwakeImpl()
    {
        UIEventTrigger trigger = this.GetComponent<UIEventTrigger>() ;
        if( trigger == null )
        {
            // If no child with that name exists, go is null and the trigger stays null.
            GameObject go = WidgetUtil.FindChildGameObject( this.cachedGameObject, ButtonGameObjectName ) ;
            trigger = ( go != null ) ? go.GetComponent<UIEventTrigger>() : null ;
        }
        if(trigger!=null)
        {
            trigger.onClick.Add( new EventDelegate( this.OnClickElem ) ) ;
            _uiBtn      = trigger.GetComponent<UIButton>() ;
            _collider   = trigger.GetComponent<BoxCollider>() ;
        }
    }

    protected virtual void	OnClickElem()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04") ;

        // Before Init, or with a null callback, a click only plays the sound.
        if( _initdesc._onClickCallback != null )
        {
            _initdesc._onClickCallback( _initdesc._index ) ;
        }
    }

    private UIButton        _uiBtn = null ;
    private BoxCollider     _collider ;
}
