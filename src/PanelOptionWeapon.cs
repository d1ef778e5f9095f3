/*
 * A weapon list panel in the option menu, driven by a state machine that its owner advances
 * through UpdateOutside. UI callbacks only set flags; the current state's update handler reads
 * them and switches state, and every enter handler clears them first so a stale click cannot carry
 * over. Bringin shows the panel, refreshes the weapon cache and starts either at the user progress
 * request or at Idle. From Idle the panel opens the weapon detail or a sort panel, and IsEnd
 * reports when it has reached End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 合成素材用武器メニュー.
/// </summary>
public class PanelOptionWeapon : PanelOptionBase
{
	/// <summary>
	/// None waits for Bringin; HttpUserProgress only waits for the server reply before moving to
	/// Idle.
	/// </summary>
	private enum State
	{
		None,
		HttpUserProgress,
		Idle,
		Detail,
		Sort,
		End,
	}

	private const string kResPathSort = "2D_WC/Prefab/Common/Panel_SortWeapon";
	public const string kResPath = "2D_WC/Prefab/Option/Weapon/PanelOptionWeapon";

	[SerializeField]
	private OptionWeaponScrollView _scrollView;

	[SerializeField]
	private GameObject _goScrollViewRoot;

	[SerializeField]
	private UILabel _labelTotal;

	[SerializeField]
	private UILabel _labelSort;

	/// <summary>
	/// Cached weapon list, sorted and shown on entering Idle when _needRefreshSort is set.
	/// </summary>
	private DispOwnedWeaponCache _diInfoCache = new DispOwnedWeaponCache();

	private PanelWeaponInfo _panelWeaponInfo;

	private PanelSortWeapon _panelSortWeapon;

	/// <summary>
	/// Set by Bringin and by the sort panel closing with a change; consumed on the next entry to
	/// Idle.
	/// </summary>
	private bool _needRefreshSort = false;

	private DispOwnedWeapon _selectedDiInfo;

	private bool _onClickExit = false;

	private bool _onClickWeapon = false;

	private bool _onClickSort = false;

	private bool _onCloseSortWindow = false;

	private StateMachine<State> _stateMachine = null;


	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	/// <summary>
	///戻ってきた時のアニメ.
	/// </summary>
	public void Bringin(bool updateUserProgress)
	{
		OptionCommonInterface instance = OptionCommonInterface.instance;
		OptionEffectBtnsFader fader = instance.GetEffectBtnsFader();
		fader.PlayAnimAll(OptionEffectBtnsFader.BtnState.Zero, OptionEffectBtnsFader.ExitState.One);

		cachedGameObject.SetActive(true);
		_panelWeaponInfo.gameObject.SetActive(false);

		OptionWeaponScrollView.InitDesc desc;
		desc = new OptionWeaponScrollView.InitDesc();
		desc._onClickElem = OnClickElem;
		_scrollView.Init(desc);

		// Forces a re-sort so the list reflects any weapon changes since the panel was last shown.
		_diInfoCache.Refresh();
		_needRefreshSort = true;

		if (updateUserProgress)
		{
			_stateMachine.SetNextState(State.HttpUserProgress);
		} 
		else 
		{
			_stateMachine.SetNextState(State.Idle);
		}
	}

	public void Dismiss()
	{
	}

	private void SetTotal(int own, int total)
	{
		if (_labelTotal != null)
		{
			_labelTotal.text = string.Format("{0}/{1}", own, total);
		}
	}

	private void Awake()
	{
		// Bringin and UpdateOutside both depend on the state machine and detail panel built here.
		// The detail panel is created once, with its recycle and lock callbacks left null.
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None, null);
		_stateMachine.Add(State.HttpUserProgress, ST_HttpUserProgress_Enter);
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, Idle_Exit);
		_stateMachine.Add(State.Detail, ST_Detail_Enter, ST_Detail, ST_Detail_Exit);
		_stateMachine.Add(State.Sort, ST_Sort_Enter, ST_Sort, ST_Sort_Exit);
		_stateMachine.Add(State.End, null);

		PanelWeaponInfo.InitDesc detailDesc = new PanelWeaponInfo.InitDesc();
		detailDesc._onClickExitCB = OnClickExitDetail;
		detailDesc._reqWeaponRecycleCB = null;
		detailDesc._reqWeaponLockCB = null;
		detailDesc._reqWeaponUnLockCB = null;

		GameObject weaponInfoObj = NGUITools.AddChild(this.gameObject, Resources.Load("2D_WC/Prefab/Party/Panel_WeaponInfo") as GameObject);
		_panelWeaponInfo = weaponInfoObj.GetComponent<PanelWeaponInfo>();
		_panelWeaponInfo.Initialize(detailDesc);
	}

	public void UpdateOutside()
	{
		_stateMachine.Update();
	}

	/// <summary>
	/// 状態遷移に関わるフラグリセット.
	/// </summary>
	private void ResetFlg()
	{
		_onClickExit = false;
		_onClickWeapon = false;
		_onClickSort = false;
		_onCloseSortWindow = false;

		ResetClickExit();	//from PanelOptionBase
	}

	//----------------------------------------------------------------------------

	/// <summary>
	/// イベント進捗情報取得.
	/// </summary>
	private void ST_HttpUserProgress_Enter()
	{
		ResetFlg();

		SendUserProgress();
	}

	/// <summary>
	/// イベント進捗情報取得リクエスト送信.
	/// </summary>
	private void SendUserProgress()
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.getUserPlayedProgress((res) => 
		{
			SequenceManager.ShowProgressIcon(false);
			// The panel can be destroyed before the reply arrives; Unity's overloaded null check
			// then skips the state change.
			if (this == null)
				return;
			_stateMachine.SetNextState(State.Idle);
			return;
		});
	}


	/// <summary>
	/// 通常表示.
	/// </summary>
	private void ST_Idle_Enter()
	{
		ResetFlg();

		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.GetEffectBtnsFader().PlayAnimExitBtn(OptionEffectBtnsFader.ExitState.One);
		instance.GetHeader().cachedGameObject.SetActive(true);
		instance.GetFooter().cachedGameObject.SetActive(true);
		_goScrollViewRoot.SetActive(true);
		
		if (_needRefreshSort)
		{
			_needRefreshSort = false;
			// Sort type and filter come from WeaponManager for the option list. The total label
			// shows entries with _owned over all entries, for example 12/40.
			int sortType = WeaponManager.GetWeaponSortIndex(WeaponManager.ListType.Option);
			int filterBit = WeaponManager.GetWeaponFilterFlag(WeaponManager.ListType.Option);

			_diInfoCache.Sort(sortType, filterBit);
			List<DispOwnedWeapon> diList = _diInfoCache.GetSortedList();
			_scrollView.Refresh(diList);

			int ownCnt = diList.Where(p => p._owned).Count();
			SetTotal(ownCnt, diList.Count);

			// Only sort types 2, 3, 6 and 7 update the label; any other value leaves the previous
			// text.
			switch (sortType)
			{
			case 2:	_labelSort.text = "レア順";	break;
			case 3:	_labelSort.text = "レア順";	break;
			case 6:	_labelSort.text = "五十音順";	break;
			case 7:	_labelSort.text = "五十音順";	break;
			}
		}
	}

	void Idle_Exit()
	{
		
	}

	/// <summary>
	/// 通常状態.
	/// </summary>
	private void ST_Idle()
	{
		// Exit is checked first, then weapon, then sort, so at most one transition happens per
		// update.
		if (IsClickExit()) 
		{
			_stateMachine.SetNextStateImmediate(State.End);
			return;
		}

		if (_onClickWeapon)
		{
			_stateMachine.SetNextStateImmediate(State.Detail);
			return;
		}

		if (_onClickSort)
		{
			_stateMachine.SetNextStateImmediate(State.Sort);
			return;
		}
	}

	/// <summary>
	/// 詳細.
	/// </summary>
	private void ST_Detail_Enter()
	{
		ResetFlg();

		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.GetEffectBtnsFader().PlayAnimExitBtn(OptionEffectBtnsFader.ExitState.Zero);
		instance.GetHeader().cachedGameObject.SetActive(false);
		instance.GetFooter().cachedGameObject.SetActive(false);
		instance.SetBG( MapBgController.Mode.HeroDetail );
		_goScrollViewRoot.SetActive(false);

		_panelWeaponInfo.gameObject.SetActive(true);
		// Detail is shown for the weapon that OnClickElem saved.
		_panelWeaponInfo.SetInfoByID(_selectedDiInfo._wid);
	}

	private void ST_Detail_Exit()
	{
		// Leaving detail also hides the shared revenant info panel and restores the option
		// background.
		PanelRevenantInfo panelRevenant = OptionCommonInterface.instance.GetRevenantInfo();
		panelRevenant.gameObject.SetActive(false);

		OptionCommonInterface instance = OptionCommonInterface.instance;
		instance.SetBG( MapBgController.Mode.Option );

		_panelWeaponInfo.gameObject.SetActive(false);
	}

	private void ST_Detail()
	{
		if (_onClickExit)
		{
			Sound.SE.PlaySE( "SE_CANCEL" );
			_stateMachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	/// <summary>
	/// ソートメニュー.
	/// </summary>
	private void ST_Sort_Enter()
	{
		ResetFlg();

		// The sort panel is created under this object on each entry and destroyed on exit, so it
		// exists only in the Sort state.
		_panelSortWeapon = WidgetUtil.Create<PanelSortWeapon>(kResPathSort, gameObject);
		_panelSortWeapon.Initialize(gameObject);
		_panelSortWeapon.SetInfo(WeaponManager.ListType.Option);
	}

	private void ST_Sort_Exit()
	{
		WcUtil.SafeDestroyGameObject(ref _panelSortWeapon);
	}

	private void ST_Sort()
	{
		if (_onCloseSortWindow)
		{
			_stateMachine.SetNextStateImmediate(State.Idle);
			return;
		}
	}

	//----------------------------------------------------------------------------

	private void OnClickElem(DispOwnedWeapon diInfo)
	{
		// Only records the choice; ST_Idle performs the move to Detail.
		_onClickWeapon = true;
		_selectedDiInfo = diInfo;
	}

	public void OnClickSort()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickSort = true;
	}

	/// <summary>
	/// Closing the sort panel returns to Idle; change decides whether the list is re-sorted there.
	/// </summary>
	private void CloseWeaponSortPanelCB(bool change)
	{
		_onCloseSortWindow = true;
		_needRefreshSort = change;
	}

	private void OnClickExitDetail()
	{
		_onClickExit = true;
	}
}
