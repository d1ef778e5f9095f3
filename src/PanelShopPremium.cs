/*
 * Shows a confirmation popup for a monthly pack, with its name and detail text, and records
 * whether the player chose Buy or Cancel. The caller calls Bringin, drives the state machine
 * through UpdateOutside each frame and polls IsEnd, then reads IsClickBuy or IsClickCancel. No
 * tween is played: In passes to Idle, and Out to End, on the first update that runs them.
 */
using UnityEngine;

public class PanelShopPremium : BaseObject
{
	public    const string    kResPath = "2D_WC/Prefab/Shop/PanelShopPremium";

	private  enum State
    {
        None,
        In,
        Idle,
        Out,
        End,
    }

	//--------------------------------------------------
	[SerializeField]	private    UILabel _labelTxt;
	[SerializeField]	private    UILabel _labelName;

	/// <summary>
	/// Awake adds handlers to both serialized triggers without a null check, so both must be
	/// assigned on the object.
	/// </summary>
	[SerializeField]
	private UIEventTrigger _evTriggerBuy;
	[SerializeField]
	private UIEventTrigger _evTriggerCancel;

	private    bool         _onClickBuy;
    private    bool         _onClickCancel;

    private StateMachine<State>    _statemachine;

	//--------------------------------------------------
    public    bool    IsClickBuy()
    {
        return _onClickBuy;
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
		// Both flags are cleared on every Bringin so the previous answer does not send the new
		// showing straight to Out.
		_onClickBuy    = false;
        _onClickCancel = false;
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

    public void Refresh( ShopStoneDetailInfo info )
    {
        SetName(info);
        SetText(info);
    }
    private void SetText( ShopStoneDetailInfo info )
    {
        if( _labelTxt != null )
        {
            // A null info clears both labels; otherwise the text comes from the pack's
            // monthly_param, which must then be set.
            _labelTxt.text = ( info == null ) ?  string.Empty : info.monthly_param.detail_text;
        }
    }
    
    private void SetName( ShopStoneDetailInfo info )
    {
        if( _labelName != null )
        {
            _labelName.text = ( info == null ) ?  string.Empty : info.name;
        }
    }

    //-- life cycle -------------------------------
    void Awake()
    {
        _evTriggerBuy.onClick.Add(new EventDelegate(OnClickBuy));
        _evTriggerCancel.onClick.Add(new EventDelegate(OnClickCancel));

        _statemachine = new StateMachine<State>( State.None , this.ToString() );
        _statemachine.Add( State.None    ,null,               null, null  );
        _statemachine.Add( State.In      ,ST_In_Enter,        ST_In,null  );
        _statemachine.Add( State.Idle    ,null,               ST_Idle,null);
        _statemachine.Add( State.Out     ,ST_Out_Enter,       ST_Out,null );
        _statemachine.Add( State.End     ,null,               null,null   );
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
    }
    private    void    ST_In()
    {
        // With no animation to wait for, In lasts a single update.
        _statemachine.SetNextStateImmediate( State.Idle );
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

        if( _onClickBuy || _onClickCancel )
        {
            _statemachine.SetNextStateImmediate( State.Out );
            return;
        }
    }
    //  Panel Out
    private    void    ST_Out_Enter()
    {
        ResetFlg();
    }
    private    void    ST_Out()
    {
        _statemachine.SetNextStateImmediate( State.End );
    }

    //  GO!
    private    void    OnClickBuy()
    {
        // First answer wins: once Buy or Cancel is set, both handlers ignore further taps and play
        // no sound.
        if( _onClickBuy == false
         && _onClickCancel == false )
        {
            Sound.SE.PlaySE("SE_FIX");

            _onClickBuy  = true;
        }
    }
    //  Cancel
    private    void    OnClickCancel()
    {
        if( _onClickBuy  == false
         && _onClickCancel == false )
        {
            Sound.SE.PlaySE("SE_CANCEL");

            _onClickCancel = true;
        }
    }
}
