/*
 * Shows the daily login bonus calendar and waits for the player to acknowledge it. Refresh lays
 * out one MapLoginBonusElem per bonus day in a five-column grid, and shows either the event
 * texture banner or the normal title. Bringin activates the panel and requests Idle. The owner
 * drives the state machine through UpdateOutside: Idle waits for OnClickOK or the Android back
 * key, and Result opens a dialog with bonus_text. The dialog's OK requests End, which IsDone
 * reports, and invokes the end callback. Awake builds the state machine and finds the banner
 * widgets, so it must run before Bringin or UpdateOutside.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// ログインボーナス
/// </summary>
//======================================================================
public class PanelMapLoginBonus : BasePanelLoginBonus
{
	public const string kResPath = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonus";
	private const int kColumnMax  = 5;
	private const int kRowMax = 3;
	
	//----
	public struct InitDesc
	{
		public System.Action _onEndCallback;
	}
	private InitDesc    _initdesc;
	/// <summary>
	/// OnClickOK sets this flag, ST_Idle reads it every frame, and it is cleared on entering Idle
	/// and on entering Result.
	/// </summary>
	private bool        _onClickOK;

	//----
	private enum State
	{
		None = 0,
		Idle,
		Result,
		End,
	}
	private StateMachine<State> _stateMachine;

	private MapLoginBonusElem[]     _elemArr    = null;
	
	/// <summary>
	/// Kept so that ST_Result_Enter can show bonus_text.
	/// </summary>
	private GameLoginBonus       _gaLoginBonus;

	// イベント限定背景
	private UITexture           _texBanner;
	private TextureController   _texCtr;
	private UISprite            _spriteBanner;
	private UILabel             _labelComment;

	//-------
	public PanelMapLoginBonus() { }
	//=========================================================
	//=========================================================
	public override bool IsDone()
	{
		return ( _stateMachine.CurrentState == State.End );
	}

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}
	public void Bringin()
	{
		cachedGameObject.SetActive(true);

		// Entering Idle clears _onClickOK, so a click made before the panel came in is dropped.
		_stateMachine.SetNextState(State.Idle);
	}
	public void Dismiss()
	{
		cachedGameObject.SetActive(false);
	}

	public void Refresh( GameLoginBonus gaLoginBonus )
	{
		if( gaLoginBonus == null ){ return; }
		// The bonus is stored before the bonus_data check, so the result dialog can still read
		// bonus_text when there are no days.
		_gaLoginBonus = gaLoginBonus;

		if( gaLoginBonus.bonus_data == null ){ return; }
		
		SetBanner( gaLoginBonus );

		// ＝＝＝簡易 GRID登録＝＝＝
		var tr = cachedTransform.Find("null_iconRoot");
		int len = gaLoginBonus.bonus_data.Length;
		_elemArr = new MapLoginBonusElem[len];
		for( int i=0; i<len; ++i )
		{
			var c = MapLoginBonusElem.Create();

			// Cell i goes in column i%5 and row i/5, centred on the middle column, with x =
			// (column-2)*136 and y = (1-row)*128. For example, i=0 lands at (-272,128) and i=7 at
			// (0,0).
			Vector3 vpos = new Vector3(((i%kColumnMax) - (kColumnMax / 2))* 136.0f, (-i/kColumnMax + 1)*128.0f, 0.0f );
			WidgetUtil.Parent( c.cachedTransform, tr, vpos, Quaternion.identity );

			var item = gaLoginBonus.bonus_data[i];
			MapLoginBonusElem.Mode e = MapLoginBonusElem.Mode.None;
			// continuous is a one-based count. With continuous 3, index 2 is Get, indices 0 and 1
			// are AlreadyGet, and every later index is None.
			if( i == gaLoginBonus.continuous-1 )
			{   // 今日分
				e = MapLoginBonusElem.Mode.Get;
			}
			else if( i < (gaLoginBonus.continuous-1) )
			{ 
				e = MapLoginBonusElem.Mode.AlreadyGet;
			}
			c.Refresh( i, item, e );

            _elemArr[i] = c;
		}
	}
	
	private void SetBanner( GameLoginBonus gaLoginBonus )
	{
        // An empty img shows the normal sprite title and message. Any other value shows the event
        // texture and hides the title and message.
        if( string.IsNullOrEmpty(gaLoginBonus.img) == true )
		{
			EnableEventBanner( false );
			EnableNormalBanner( true );
		}
		else
		{
			EnableEventBanner( true, gaLoginBonus.img );
			EnableNormalBanner( false );
		}
	}
	private void EnableNormalBanner( bool b )
	{
		if( _spriteBanner != null )
		{
			_spriteBanner.enabled = b;
		}
		if( _labelComment != null )
		{
			_labelComment.enabled = b;
		}
	}
	private void EnableEventBanner( bool b, string fileName = null )
	{
		if( _texBanner != null )
		{
			_texBanner.enabled = b;
			// The banner is requested first, and then the controller waits for it by file name.
			// Disabling the banner skips loading.
			if( b == true && _texCtr != null )
			{
				TextureManager.LoadBanner( fileName );
				_texCtr.LoadWaitAndSet( fileName, null );
			}
		}
	}
	//----------------------------------------------------------------
	private void Awake()
	{
		// The banner widgets are optional: a failed lookup leaves its field null, and the Enable
		// methods skip that field.
		var trTitle = WidgetUtil.FindTransform(cachedTransform, "null_title" );
		if( trTitle != null )
		{
			_texBanner      = WidgetUtil.FindChildByPath<UITexture>(trTitle, "Event_loginbanner" );
			if( _texBanner != null )
			{
				_texCtr = _texBanner.GetComponent<TextureController>();
			}
			_spriteBanner   = WidgetUtil.FindChildByPath<UISprite>(trTitle, "SpriteTitle" );
			_labelComment   = WidgetUtil.FindChildByPath<UILabel>(trTitle, "LabelMessage" );
		}
		
		//----
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		// Only Idle has a per-frame handler, and Result acts only on entry. None and End have no
		// handlers.
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.Idle,	ST_Idle_Enter, ST_Idle);
		_stateMachine.Add(State.Result, ST_Result_Enter);
		_stateMachine.Add(State.End);
	}

	//----------------------------------------------------------------
	public override void UpdateOutside()
	{
		_stateMachine.Update();
	}
	//----------------------------------------------------------------
	private void ResetFlg()
	{
		_onClickOK      = false;
	}
	//----------------------------------------------------------------
	private void ST_Idle_Enter()
	{
		ResetFlg();
	}
	private void ST_Idle()
	{
		// The back key acts like OK, and the method returns early so the click check is skipped
		// this frame.
		if( CheckAndroidBackKey() == true ){ return; }	// バックキー


		if( _onClickOK == true )
		{
			_stateMachine.SetNextStateImmediate(State.Result);
			return;
		}
	}

	//----------------------------------------------------------------
	private void ST_Result_Enter()
	{
		ResetFlg();

		InfoWindow.Show( OnOKResult, 
			PanelCommonDialog.TitleType.None, null, _gaLoginBonus.bonus_text,
			"OK", null, true, true, PanelCommonDialog.WindowType.Type04 );
	}
	private void OnOKResult(bool b)
	{
		// End is requested before the callback is invoked.
		_stateMachine.SetNextStateImmediate(State.End);
		if (_initdesc._onEndCallback != null)
		{
			_initdesc._onEndCallback.Invoke();
		}
	}

	//----------------------------------------------------------------
	public void OnClickOK()
	{
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
		_onClickOK = true;
	}

	//----------------------------------------------------------------
	/// <summary>
	/// バック時の遷移
	/// </summary>
	private bool CheckAndroidBackKey()
	{
		// この画面は唯一のスタックなので自分で判断する
		if( SequenceManager.IsAndroidBack(false) == false ){ return false; }

		_stateMachine.SetNextStateImmediate(State.Result);
		
		return true;
	}
}
