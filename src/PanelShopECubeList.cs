/*
 * Lists purchasable currency packs in a scroll view built by CommonScrollViewBase, shows the owned
 * count, and routes the player's choice through a state machine driven by UpdateOutside. Element
 * callbacks and the close, background and law buttons only set flags. ST_Idle reads those flags
 * each update and moves to Out, Purchase, Warning, WebView or Browser. Purchase has no handlers,
 * so the panel stays there while IsSelected is true and the caller takes the pack from
 * GetSelectedStoneDetailInfo. Warning, WebView and Browser each return to Idle when done, and
 * every enter handler clears the flags first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public    class    PanelShopECubeList : CommonScrollViewBase<ShopECubeElem>
{
	public    const    string    kResPath        = "2D_WC/Prefab/Shop/PanelShopECubeList";

	private    const	string    _businessDealWebUrl = "http://shop.example/game/transaction.html";    //  特定商取引法に基づく表記

	//--------------------------------------------------
	private     enum    State
	{
		None,
		In,
		Idle,
		Out,
		End,

		Purchase,
		Browser,
		WebView,

		Warning,

		Max,
	}
    
	//--------------------------------------------------
    public    struct    InitDesc
    {
		/// <summary>
		/// Init adds this to the depth of every UIPanel under the list.
		/// </summary>
		public    int		depthOffset;
        public    int       ownECube;           //  ownのエレキューブ
    }

	//--------------------------------------------------
    private    bool       _onClickClose;
	private    bool       _onClickLaw;			//	特定商取引法への表記クリック
    private    bool       _onClickElem;           //  エレキューブ選択
    private    bool       _onClickElemInfo;       //  エレキューブ購入時の詳細情報表示
    
    private    StateMachine<State>    _stateMachine;

    /// <summary>
    /// Either element callback sets this, and ST_Idle, CoShowWebView and the caller read it; the
    /// Warning dialog sets it back to null.
    /// </summary>
    private    ShopStoneDetailInfo    _selectedStoneShopInfo;
    private    ShopStoneDetailInfo[]  _stoneShopInfoArr;

    private    UILabel    _labelOwnECube;      //   所持エレキューブ数
    private    UITweener  _twScale;

	//--------------------------------------------------
    //  破棄時の選択エレキューブ情報
    public    ShopStoneDetailInfo    GetSelectedStoneDetailInfo()
    {
        return _selectedStoneShopInfo;
    }
	//	表示リクエスト
    public    void    BringIn()
    {
        _stateMachine.SetNextState(State.In);
    }
	//	表示遷移終了
	public	bool	IsEnd()
	{
        return _stateMachine.CurrentState == State.End;
	}

	//	購入遷移シーケンス中
    public    bool    IsSelected()
    {
        return _stateMachine.CurrentState == State.Purchase;
    }

	//-- public method.
    public    void    Init( InitDesc initdesc )
    {
        // Shifts every child panel by the same amount, so their order among themselves is kept;
        // e.g. offset 10 turns depths 1 and 2 into 11 and 12.
        var list = base.GetComponentsInChildren<UIPanel>();
        foreach(var panel in list)
        {
            panel.depth += initdesc.depthOffset;
        }
   
        //  ownのエレキューブ
        SetOwnECube( initdesc.ownECube );
    }

    public    void    Refresh( ShopStoneDetailInfo[] arr )
    {
        // A null array throws on Length. Element i shows info i, which relies on CreateScrollView
        // leaving at least num entries in _elemList.
        _stoneShopInfoArr = arr;

        var num = _stoneShopInfoArr.Length;
		CreateScrollView(num);

        for( int i=0;i< num;i++)
        {
			var elem = _elemList[i];
            var info = _stoneShopInfoArr[i];
            elem.Refresh( info );
        }
    }
    //  所持エレキューブ
    void    SetOwnECube( int val )
    {
        if( _labelOwnECube != null )
        {
            // The count is followed by a counter suffix, e.g. 120 is shown as 120 with the suffix
            // appended.
            _labelOwnECube.text = string.Format( "{0}個" , val );
        }
    }


	//	awake current class.
	protected override	void	AwakeImpl()
	{
      	base.AwakeImpl();

		//  所持エレキューブ
		_labelOwnECube = WidgetUtil.FindChild<UILabel>(cachedGameObject , "LabelValue");

		//  閉じる
		UISprite spriteClose = WidgetUtil.FindChildByPath<UISprite>( cachedTransform , "null_window/PanelScrollViewBg/btnClose/SpriteClose" );
        // The close sprite and the background collider both call OnClickClose, so tapping outside
        // the window also closes it.
        RegisterEventTrigger.SetClick(spriteClose.cachedGameObject, new EventDelegate(OnClickClose));

        //  背景部分をタッチでも閉じる
        UIWidget col = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform , "PanelBg/btnSpriteCol");
        RegisterEventTrigger.SetClick(col.cachedGameObject, new EventDelegate(OnClickClose));

        UIWidget widgetLaw = WidgetUtil.FindChildByPath<UIWidget>( cachedTransform , "null_window/PanelScrollViewBg/btnLaw" );
        RegisterEventTrigger.SetClick(widgetLaw.cachedGameObject, new EventDelegate(OnClickLaw));

		var wdw = cachedTransform.Find("null_window");
        _twScale = wdw.GetComponent<TweenScale>();	//	ポップウインドウアニメーションがTweenScaleかTweenPositionなので、手動でかませる。
        // The window starts at a tenth of its size until ST_In_Enter rewinds and plays the tween.
        wdw.localScale = new Vector3( 0.1f , 0.1f , 0.1f );

		//	ステートマシン
        _stateMachine = new StateMachine<State>( State.None , this.ToString() );
        _stateMachine.Add( State.None ,      null,                    null,null    );
        _stateMachine.Add( State.In   ,      ST_In_Enter,             ST_In,null   );
        _stateMachine.Add( State.Idle ,      null,                    ST_Idle,null );
        _stateMachine.Add( State.Out  ,      ST_Out_Enter,            ST_Out,null  );
        _stateMachine.Add( State.End  ,      null,                    null,null    );
        // Purchase has no handlers, so nothing in this class leaves it. IsSelected reports it, and
        // _onClickElem stays set because no enter handler runs ResetFlg.
        _stateMachine.Add( State.Purchase ,  null,                    null,null    );
        _stateMachine.Add( State.Browser  ,  ST_Browser_Enter,        null,null    );
        _stateMachine.Add( State.WebView  ,  ST_WebView_Enter,        null,null    );
        _stateMachine.Add( State.Warning  ,  ST_Warning_Enter,        null,null    );
	}

    // Update is called once per frame
    public    void UpdateOutside ()
    {
        _stateMachine.Update();
    }
    //  各種フラグの初期化
    private    void    ResetFlg()
    {
		_onClickClose    = false;
        _onClickElem     = false;
        _onClickElemInfo = false;
        _onClickLaw      = false;
    }
		//	override.
	protected override	string	GetResPath()
	{
		return "2D_WC/Prefab/Shop/ShopECubeElem";
	}
	//	override. child elem init.
	protected override	void	InitElem( int idx )
	{
		// Every element gets the same two callbacks; each passes back its own ShopStoneDetailInfo,
		// which becomes the selection.
		var elem = _elemList[idx];

        var initdesc = new ShopECubeElem.InitDesc();	
        initdesc._onClickItemCallback = OnClcikElem;
        initdesc._onClickInfoCallback = OnClcikElemInfo;
		elem.Init(initdesc);
	}



    //  Panel In
    private    void    ST_In_Enter()
    {
        ResetFlg();
        _twScale.tweenFactor = 0.0f;
        _twScale.PlayForward();
    }
    private    void    ST_In()
    {
        if ( _twScale.tweenFactor >= 1.0f )
        {
			_stateMachine.SetNextStateImmediate(State.Idle);
            return;
        }
    }
    //  操作待ち
    private    void    ST_Idle()
    {
        // The checks run in a fixed order, so if several flags are set in one frame, close wins
        // over a pack, a pack over its info, and info over the law link.
        if ( _onClickClose )
        {
            _stateMachine.SetNextStateImmediate(State.Out);
            return;
        }
        if( _onClickElem )
        {
            // A pack whose enable is false goes to the Warning dialog instead of Purchase.
            if ( _selectedStoneShopInfo.enable )
            {
                _stateMachine.SetNextStateImmediate( State.Purchase );
            }
            else
            {
                _stateMachine.SetNextStateImmediate( State.Warning );
            }
            return;
        }
        if( _onClickElemInfo )
        {
            _stateMachine.SetNextStateImmediate( State.WebView );
            return;
        }
        if( _onClickLaw )
        {
            _stateMachine.SetNextStateImmediate( State.Browser );
            return;
        }
    }
    //  Panel Out
    private    void    ST_Out_Enter()
    {
        ResetFlg();
        _twScale.PlayReverse();
    }
	//	Panel消去待ち
    private    void    ST_Out()
    {
        if ( _twScale.tweenFactor <= 0.0f )
        {
			_stateMachine.SetNextStateImmediate(State.End);
            return;
        }
    }
    //  ブラウザ表示
    private    void    ST_Browser_Enter()
    {
        ResetFlg();

        // OpenURL hands the page to the system browser, so the panel returns to Idle in the same
        // step without waiting for the player.
        Application.OpenURL( _businessDealWebUrl );

        _stateMachine.SetNextStateImmediate(State.Idle);
    }
    //  内部webview表示
    private    void    ST_WebView_Enter()
    {
        ResetFlg();
        StartCoroutine(CoShowWebView());
    }
    /// <summary>
    /// Runs as a coroutine so the web dialog can be pumped one frame at a time while the state
    /// machine sits in WebView, which has no update handler.
    /// </summary>
    private IEnumerator CoShowWebView()
    {

        // 電子決済明細書
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        //  パネル表示  ---
        var webDialog    = WidgetUtil.Create<PanelWebDialog>( "2D_WC/Prefab/Common/Panel_Web" );
        webDialog.name    = "Panel_Web";
        var    onDone         = false;
        webDialog._title = "INFORMATION";
        // The query appends the selected pack's monthly_type to the billing page address, so this
        // relies on the selection made by OnClcikElemInfo.
        webDialog._url    = DataManager.accessor.getWebURL(WebConstants.URL.MonthlyBillingItem)
                          + "?monthly_type="
                          + _selectedStoneShopInfo.monthly_param.monthly_type;
        // Closing the dialog and a map transition started from inside it both end the wait loop.
        webDialog._doneCallback        = () => { onDone = true;};
        webDialog._transitionCallback= (MapTransitionDesc desc) => { onDone = true;};
        webDialog.CreateAndBringin();

        //  表示終了待ち    ---
        while(onDone==false)
        {
            webDialog.UpdateOutside();
            yield return null;
        }
        //  パネル破棄    ---
        WcUtil.SafeDestroyGameObject(ref webDialog);

        _stateMachine.SetNextStateImmediate(State.Idle);
        yield    return null;
    }
    //  購入チェックエラー表示
    private    void    ST_Warning_Enter()
    {
        ResetFlg();
        
        var daShop = DataManager.shop;
        
        string strText = string.Empty;
        // A limit of 0 gives the reached-limit text. Any other value gives the would-exceed text
        // with the remainder in yen, e.g. 12345 is written as 12,345.
        if ( daShop.purchase.limit == 0 )
        {
            strText = "月の上限額に達したため、\n購入できません。";
        }
        else
        {
            strText = "月の上限額に達してしまうため、\n購入できません。\n残り" + daShop.purchase.limit.ToString("#,0")+"円";
        }
        
        InfoWindow.Show(
            (bool sel) =>
            {
                // Whatever the button, the selection is dropped and the list waits for input
                // again.
                _selectedStoneShopInfo = null;
                _stateMachine.SetNextStateImmediate(State.Idle);
            },
            PanelCommonDialog.TitleType.None,
            string.Empty , strText , "OK" , string.Empty , true , true, PanelCommonDialog.WindowType.Type04);
    }

    //  Close
    private    void    OnClickClose()
    {
        // Close has no guard, so repeated taps each play the cancel sound.
        _onClickClose = true;
        Sound.SE.PlaySE( "SE_CANCEL");
    }
    //  Law
    private    void    OnClickLaw()
    {
        if(    _onClickLaw == false )
        {
            _onClickLaw = true;
            Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04");
        }
    }
    //  エレキューブを選択
    private    void    OnClcikElem( ShopStoneDetailInfo info )
    {
        _onClickElem    = true;
        _selectedStoneShopInfo    = info;
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04");
    }
    //  エレキューブの詳細情報
    private    void    OnClcikElemInfo( ShopStoneDetailInfo info )
    {
        _onClickElemInfo    = true;
        _selectedStoneShopInfo    = info;
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04");
    }

	public    bool    CheckAndroidBackKey()
	{
		if ( SequenceManager.IsAndroidBack() == false )
		{
			return false;
		}
		
		// The back key is only taken in Idle. The method then sets _onClickClose and returns true,
		// so the next ST_Idle starts the Out tween.
		if ( _stateMachine.CurrentState != State.Idle )
		{
			return false;
		}

        return _onClickClose = true;
	}
}
