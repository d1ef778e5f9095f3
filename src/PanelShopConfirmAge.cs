/*
 * Shows an age-confirmation popup with a year and month readout and three touch targets, and
 * reports which one was used. A caller calls Bringin, calls UpdateOutside every frame to drive the
 * state machine from None through In, Idle and Out to End, polls IsEnd, and then reads
 * IsClickBirthday, IsClickOK or IsClickCancel. In and Out wait on a TweenScale on the PostWindow01
 * child. Any click, or the Android back key while in Idle, starts the Out tween.
 */
using UnityEngine;

public class PanelShopConfirmAge : BaseObject
{
	public    const string    kResPath = "2D_WC/Prefab/Shop/PanelShopAgeConfirmation_info";

	private  enum State
    {
        None,
        In,
        Idle,
        Out,
        End,
    }

	//--------------------------------------------------
	[SerializeField]	private    UILabel _labelYear;
	[SerializeField]	private    UILabel _labelMonth;

    private TweenScale    _twScale;
    
	/// <summary>
	/// The UIEventTrigger handlers wired in Awake set these flags and ST_Idle reads them. Only
	/// Bringin clears them, so they are still readable after End.
	/// </summary>
	private    bool         _onClickBirthday;
    private    bool         _onClickOK;
    private    bool         _onClickCancel;

    private StateMachine<State>    _statemachine;

	//--------------------------------------------------
    public    bool    IsClickBirthday()
    {
        return _onClickBirthday;
    }

    public    bool    IsClickOK()
    {
        return _onClickOK;
    }

    public    bool    IsClickCancel()
    {
        return _onClickCancel;
    }

    public    void    SetActiveImpl( bool b )
    {
        cachedGameObject.SetActive( b );
    }

	//	表示リクエスト
    public    void    Bringin()
    {
		// All click flags are reset here, so nothing from an earlier showing carries over.
		_onClickBirthday = false;
        _onClickOK       = false;
        _onClickCancel   = false;
        _statemachine.SetNextState(State.In);
    }
	//	表示終了
	public	bool	IsEnd()
	{
		return _statemachine.CurrentState == State.End;
	}

    public void SetDepthOffset( int offset )
    {
        var list = base.GetComponentsInChildren<UIPanel>();
        foreach(var panel in list)
        {
            panel.depth += offset;
        }
    }

    /// <summary>
    /// Writes the numbers as plain integers, e.g. Refresh(1990, 4) shows 1990 and 4; a label that
    /// is not assigned is skipped.
    /// </summary>
    public void Refresh( int year , int month )
    {
		SetYear ( year );
		SetMonth( month );
    }

    private void SetYear( int val )
    {
        if( _labelYear != null )
        {
            _labelYear.text = val.ToString();
        }
    }

    private void SetMonth( int val )
    {
        if( _labelMonth != null )
        {
            _labelMonth.text = val.ToString();
        }
    }

    //-- life cycle -------------------------------
    void Awake()
    {
        // Only the TweenScale is kept; ST_In_Enter and ST_Out_Enter use it without a null check,
        // so the window must carry it at this path.
        _twScale = WidgetUtil.FindChildByPath<TweenScale>( cachedTransform  ,"PostWindow01");

        UIEventTrigger trigger;

        //  生年月日
        trigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform  ,"PostWindow01/Null_Items/Null_Birthday_00/Input");
        if( trigger != null )
        {
            trigger.onClick.Add(new EventDelegate(OnClickInput));
        }
        //  OK
        trigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform  ,"PostWindow01/Null_Items/Null_Buttons/Button_OK");
        if( trigger != null )
        {
            trigger.onClick.Add(new EventDelegate(OnClickOK));
        }
        //  Cancel
        trigger = WidgetUtil.FindChildByPath<UIEventTrigger>( cachedTransform  ,"PostWindow01/Null_Items/Null_Buttons/Button_Cancel");
        if( trigger != null )
        {
            trigger.onClick.Add(new EventDelegate(OnClickCancel));
        }

        // Starts in None, where nothing is registered to run, so the panel stays idle until
        // Bringin asks for In.
        _statemachine = new StateMachine<State>( State.None , this.ToString() );
        _statemachine.Add( State.None    ,null,               null, null  );
        _statemachine.Add( State.In      ,ST_In_Enter,        ST_In,null  );
        _statemachine.Add( State.Idle    ,null,               ST_Idle,null);
        _statemachine.Add( State.Out     ,ST_Out_Enter,       ST_Out,null );
        _statemachine.Add( State.End     ,null,               null,null );
    }

    // Update is called once per frame
    public    void UpdateOutside ()
    {
        _statemachine.Update();
    }
    //  各種フラグの初期化
    private    void    ResetFlg()
    {
    }
    //  Panel In
    private    void    ST_In_Enter()
    {
        ResetFlg();
        // Rewinding to 0 before PlayForward makes every showing grow from the start; ST_In then
        // waits for the factor to reach 1.
        _twScale.tweenFactor = 0.0f;
        _twScale.PlayForward();
    }
    private    void    ST_In()
    {
        if( _twScale.tweenFactor >= 1.0f )
        {
            _statemachine.SetNextStateImmediate( State.Idle );
            return;
        }
    }
    //  操作待ち
    private    void    ST_Idle()
    {
		//	Androidバックボタン押下時の動作
        if ( SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false )
		{
			OnClickCancel();

			//	次のフレームを待たずに内部的に遷移させて有効にする
			_statemachine.SetNextStateImmediate( State.Out );
			return;
		}

        // All three clicks close the panel, the birthday field included, so the caller tells the
        // cases apart by the flags after IsEnd.
        if(  _onClickBirthday
          || _onClickOK      
          || _onClickCancel  )
        {
            _statemachine.SetNextStateImmediate( State.Out );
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
        // PlayReverse runs the factor back toward 0; End is reached once it gets there, which is
        // what IsEnd checks.
        if( _twScale.tweenFactor <= 0.0f)
        {
            _statemachine.SetNextStateImmediate( State.End );
            return;
        }
    }

    //  Birthday
    private    void    OnClickInput()
    {
        // Unlike OK and Cancel, the birthday click has no guard and can be set after either of
        // them.
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _onClickBirthday = true;
    }
    //  OK
    private    void    OnClickOK()
    {
        // OK and Cancel exclude each other: the first one recorded wins, and later taps play no
        // sound.
        if( _onClickOK  == false
         && _onClickCancel == false )
        {
            Sound.SE.PlaySE("SE_FIX");

            _onClickOK  = true;
        }
    }
    //  Cancel
    private    void    OnClickCancel()
    {
        if( _onClickOK  == false
         && _onClickCancel == false )
        {
            Sound.SE.PlaySE("SE_CANCEL");

            _onClickCancel = true;
        }
    }
}
