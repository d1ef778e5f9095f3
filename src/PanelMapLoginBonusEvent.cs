/*
 * Shows an event login bonus calendar whose cells are laid out by an NGUI UIGrid rather than at
 * fixed positions, with an optional background banner. Refresh creates one MapLoginBonusElem per
 * bonus day under the grid, picks each cell's Mode from continuous, and then repositions the grid.
 * The owner calls Init and Bringin, then UpdateOutside every frame. Idle waits for OnClickOK or
 * the Android back key, and Result opens a dialog with bonus_text; its OK requests End and invokes
 * the end callback. Awake builds the state machine, so it must run before Bringin.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// ログインボーナスイベント用
/// </summary>
//======================================================================
public class PanelMapLoginBonusEvent : BasePanelLoginBonus
{
	public const string kResPath1 = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow1";
	public const string kResPath2 = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow2";
	public const string kResPath3 = "2D_WC/Prefab/Map/LoginBonus/Panel_Map_LoginBonusRow3";

	public const int kColumnMax = 5;

	[SerializeField]
	private TextureController _texCtrBG;
	/// <summary>
	/// This is the parent of the cells, and it must be assigned because Refresh uses it without a
	/// check.
	/// </summary>
	[SerializeField]
	private UIGrid _uigrid;


	//----
	public struct InitDesc
	{
		public System.Action _onEndCallback;
	}
	private InitDesc _initdesc;
	/// <summary>
	/// OnClickOK sets this flag, ST_Idle reads it, and it is cleared when Idle or Result is
	/// entered.
	/// </summary>
	private bool _onClickOK;

	//----
	private enum State
	{
		None = 0,
		Idle,
		Result,
		End,
	}
	private StateMachine<State> _stateMachine;

	private MapLoginBonusElem[] _elemArr = null;
	private GameLoginBonus _gaLoginBonus;


	//-------
	public PanelMapLoginBonusEvent() { }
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

		_stateMachine.SetNextState(State.Idle);
	}
	public void Dismiss()
	{
		cachedGameObject.SetActive(false);
	}

	public void Refresh(GameLoginBonus gaLoginBonus)
	{
		if (gaLoginBonus == null) { return; }
		// The bonus is stored before the bonus_data check, so the result dialog can still show
		// bonus_text.
		_gaLoginBonus = gaLoginBonus;

		if (gaLoginBonus.bonus_data == null) { return; }

		SetBanner( gaLoginBonus.img );

		// ＝＝＝簡易 GRID登録＝＝＝
		var tr = _uigrid.transform;
		int len = gaLoginBonus.bonus_data.Length;
		_elemArr = new MapLoginBonusElem[len];
		for ( int i=0; i<len; ++i)
		{
			var c = MapLoginBonusElem.Create();
			// Zero-padded names such as elem07 keep alphabetical order the same as index order
			// beyond nine cells.
			c.name = string.Format("elem{0:D2}", i);

			WidgetUtil.Parent(c.cachedTransform, tr);

			var item = gaLoginBonus.bonus_data[i];
			MapLoginBonusElem.Mode e = MapLoginBonusElem.Mode.None;
            // continuous is one-based. With continuous 4, index 3 is Get, indices 0 to 2 are
            // AlreadyGet, and the rest are None.
            if (i == gaLoginBonus.continuous - 1)
            {   // 今日分
				e = MapLoginBonusElem.Mode.Get;
			}
            else if (i < (gaLoginBonus.continuous-1))
            {
				e = MapLoginBonusElem.Mode.AlreadyGet;
			}
			c.Refresh(i, item, e);

			_elemArr[i] = c;
		}

		// Lays out the new children once they have all been added.
		_uigrid.Reposition();
	}

	private void SetBanner( string sz )
	{
        // An empty img leaves the prefab's background as it is. Otherwise the banner is requested
        // before the controller waits for it.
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
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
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
		_onClickOK = false;
	}
	//----------------------------------------------------------------
	private void ST_Idle_Enter()
	{
		ResetFlg();
	}
	private void ST_Idle()
	{
		// The back key goes straight to Result, the same as OK.
		if (CheckAndroidBackKey() == true) { return; }   // バックキー


		if (_onClickOK == true)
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
		if (SequenceManager.IsAndroidBack(false) == false) { return false; }

		_stateMachine.SetNextStateImmediate(State.Result);

		return true;
	}
}
