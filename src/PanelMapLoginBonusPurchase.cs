/*
 * Shows the purchase login bonus calendar over two pages of fifteen cells, and animates the newly
 * received days one by one before the player can confirm. Refresh builds only the pages that hold
 * cells in the range received_cnt to received_cnt+receive_cnt. It marks earlier cells AlreadyGet
 * and the new ones Get, and opens the page that holds received_cnt. Bringin requests Anim, whose
 * coroutine plays each Get cell's animation and switches to the second page when the range goes
 * past the first. Idle then shows the button and waits for OK or the back key. Result shows a
 * fixed dialog, and its OK requests End and invokes the end callback.
 */
using UnityEngine;
using System.Collections;

//======================================================================
/// <summary>
/// ログインボーナス
/// </summary>
//======================================================================
public class PanelMapLoginBonusPurchase : BasePanelLoginBonus
{
	private const string kResPath = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusPurchase";
    /// <summary>
    /// The number of cells per page: page p holds indices p*15 to p*15+14.
    /// </summary>
    private const int _elemDispNumMax = 15;

    [SerializeField]
	private TextureController _texCtrBG;

    [SerializeField]
    private UIGrid[]           _uiGrid;      // 15個ごと
    [SerializeField]
    private GameObject[]       _objGrid;      // 15個ごと

    [SerializeField]
	private UIEventTrigger _evTrigger;

	[SerializeField]
	private GameObject _objBtn;
	[SerializeField]
	private UILabel _labelPriod;

	//----
	public struct InitDesc
	{
		public System.Action _onEndCallback;
	}
	private InitDesc _initdesc;
	private bool _onClickOK;
	/// <summary>
	/// CoElemAim sets this when a page's animations and the closing wait finish, and ST_Anim polls
	/// it.
	/// </summary>
	private bool _bAnimFinish;
    private int _currentBonusIdx;
    private int _currentReceivedCnt;
    private int _currentRecvCnt;
    private int _currentPage;
    /// <summary>
    /// The next cell to animate. CoElemAim advances it, so it finishes at _animEndIdx.
    /// </summary>
    private int _animStartIdx;
    /// <summary>
    /// One past the last cell to animate, computed as received_cnt + receive_cnt.
    /// </summary>
    private int _animEndIdx;


	//----
	private enum State
	{
		None = 0,
        Anim,
        Idle,
		Result,
		End,
	}
	private StateMachine<State> _stateMachine;

    private MapLoginBonusPurchaseElem[] _elemArr = null;
    private PurchaseLoginBonus _currentLoginBonus;


    //=========================================================
    //=========================================================
    public static PanelMapLoginBonusPurchase Create(GameObject objParent)
    {
        GameObject obj = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
        return obj.GetComponent<PanelMapLoginBonusPurchase>();
    }
	//=========================================================
	//=========================================================
	public override bool IsDone()
	{
		return (_stateMachine.CurrentState == State.End);
	}

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}
	public void Bringin()
	{
		cachedGameObject.SetActive(true);

		// The panel starts in Anim rather than Idle, and the Anim enter handler launches the
		// coroutine.
		_stateMachine.SetNextState(State.Anim);
	}
	public void Dismiss()
	{
		cachedGameObject.SetActive(false);
	}

	public void Refresh(PurchaseLoginBonus loginBonus)
	{
		if (loginBonus == null) { return; }
        _currentLoginBonus = loginBonus;

		if (loginBonus.bonus_data == null) { return; }
        
		SetBanner( loginBonus.img );

		// ＝＝＝簡易 GRID登録＝＝＝
		int len             = loginBonus.bonus_data.Length;
        int elemDispCnt     = 0;
        int end             = _elemDispNumMax;
		_elemArr            = new MapLoginBonusPurchaseElem[len];
        _currentReceivedCnt = loginBonus.received_cnt;
        _currentRecvCnt     = loginBonus.receive_cnt;

        _animStartIdx       = loginBonus.received_cnt;
        _animEndIdx         = loginBonus.received_cnt + loginBonus.receive_cnt;

		// The confirm button stays hidden until Idle is entered.
		_objBtn.SetActive(false);

        // A page is built only when it is needed: page 0 when the animation starts on it, and page
        // 1 when the animation ends past it. For example, received 13 and receive 4 give start 13
        // and end 17, so both pages are built. With received 20, page 0 is skipped and its
        // _elemArr entries stay null.
        for( int j=0; j<2; ++j )
        {
            var tr = _uiGrid[j].transform;
            if( j == 0 && _animStartIdx < _elemDispNumMax 
                ||
                j == 1 && _animEndIdx > _elemDispNumMax ) 
            {
                // elemDispCnt and end advance by 15 on each pass, so pass j covers indices j*15 to
                // j*15+14 whether or not it was built.
                for( int i=elemDispCnt; i<end; ++i )
                {
                    var c = MapLoginBonusPurchaseElem.Create();
                    c.name = string.Format("elem{0:D2}", i);
                    WidgetUtil.Parent(c.cachedTransform, tr);
                    var item = loginBonus.bonus_data[i];
                    MapLoginBonusPurchaseElem.Mode e = MapLoginBonusPurchaseElem.Mode.None;
                    // Cells before received_cnt are AlreadyGet, the next receive_cnt cells are
                    // Get, and any later cells are None.
                    if( i < loginBonus.received_cnt )
                    {   // 獲得済み
                        e = MapLoginBonusPurchaseElem.Mode.AlreadyGet;
                    }
                    else if( i < (loginBonus.received_cnt + loginBonus.receive_cnt) )
                    {
                        e = MapLoginBonusPurchaseElem.Mode.Get;
                    }
                    c.Refresh(i, item, e);
                    _elemArr[i] = c;
                }
            }
            elemDispCnt += _elemDispNumMax;
            end         += _elemDispNumMax;

            // Reposition runs on both grids, even when one of them received no cells.
            _uiGrid[j].Reposition();
        }

		// The period label stays hidden until UpdateOutside sees that the background has loaded.
		_labelPriod.enabled = false;
        // The panel opens on the page that holds the first new cell, which is where CoElemAim
        // starts.
        if( loginBonus.received_cnt < _elemDispNumMax )
        {   // 1ページ目
            _currentPage    = 0;
            _objGrid[0].SetActive(true);
            _objGrid[1].SetActive(false);
			_labelPriod.text = "1日目～15日目";
        }
        else
        {
            _currentPage = 1;
            _objGrid[0].SetActive(false);
            _objGrid[1].SetActive(true);
			_labelPriod.text = "16日目～30日目";
        }
	}

	private void SetBanner( string sz )
	{
        if( !string.IsNullOrEmpty( sz ) )
		{
			if(_texCtrBG != null)
			{
				TextureManager.LoadBanner(sz);
				_texCtrBG.LoadWaitAndSet( sz, null );
			}
		}
	}
	
	//----------------------------------------------------------------
	private void Awake()
	{
		//----
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add(State.None);
        _stateMachine.Add(State.Anim, ST_Anim_Enter, ST_Anim);
        _stateMachine.Add(State.Idle,	ST_Idle_Enter, ST_Idle);
		_stateMachine.Add(State.Result, ST_Result_Enter);
		_stateMachine.Add(State.End);
		// _evTrigger must be assigned. Clicks made during Anim are discarded, because entering
		// Idle clears the flag.
		_evTrigger.onClick.Add( new EventDelegate(OnClickOK) );
	}

	//----------------------------------------------------------------
	public override void UpdateOutside()
	{
		_stateMachine.Update();

		// 背景画像
		if( _texCtrBG != null )
		{
			// Shows the period label once the background finishes loading; with no controller the
			// label stays hidden.
			if( _texCtrBG.IsLoadDone() == true )
			{
				_labelPriod.enabled = true;
			}
		}
	}
	//----------------------------------------------------------------
	private void ResetFlg()
	{
		_onClickOK = false;
	}
	//----------------------------------------------------------------
    private void ST_Anim_Enter()
    {
        ResetFlg();

        // The coroutine runs on this component, so deactivating the panel's GameObject stops it.
        StartCoroutine( CoElemAim() );
    }
    private void ST_Anim()
    {
		if (_bAnimFinish)
		{

			// Finishes when the current page's end reaches _animEndIdx. With an end of 17, page 0
			// gives 15, so the panel turns to page 1; page 1 gives 30, so the animation ends.
			if ((_currentPage + 1) * _elemDispNumMax >= _animEndIdx)
			{   //演出終了 
				_stateMachine.SetNextStateImmediate(State.Idle);
				return;
			}
			else
			{
				// Moves to the second page and animates that page's share of the range.
				++_currentPage;
				_objGrid[0].SetActive(false);
				_objGrid[1].SetActive(true);
				_labelPriod.text = "16日目～30日目";
				StartCoroutine( CoElemAim() );
			}
		}
    }

    IEnumerator CoElemAim()
    {
		_bAnimFinish = false;

		// Animates from _animStartIdx up to the page end or _animEndIdx, whichever is smaller. On
		// page 0 with a start of 13 and an end of 17, cells 13 and 14 play.
		int end = Mathf.Min( (_currentPage+1)*_elemDispNumMax, _animEndIdx );
        while ( _animStartIdx < end )
        {
            _elemArr[_animStartIdx].PlayAnim();
            ++_animStartIdx;
            // Waits 0.35 s between cells and 1.5 s after the last one before _bAnimFinish is set.
            // An empty range only waits the 1.5 s.
            yield return new WaitForSeconds(0.35f);
        }
        yield return new WaitForSeconds(1.5f);
		_bAnimFinish = true;

		yield return null;
    }

    //----------------------------------------------------------------
	private void ST_Idle_Enter()
	{
		ResetFlg();
		// The button appears only now, after the animations have finished.
		_objBtn.SetActive(true);
	}
	private void ST_Idle()
	{
		// The back key acts like OK.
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

		// The dialog text here is fixed rather than taken from the bonus data.
		InfoWindow.Show( OnOKResult, 
			PanelCommonDialog.TitleType.None, null, "獲得したアイテムは\nプレゼントBOXで確認できます",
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
