/*
 * Shows the user's friend list and lets the user remove friends or open a friend's detail view,
 * driven by a state machine that only advances when the owner calls UpdateOutside. BringIn
 * requests a fetch, and the fetch callback moves to Idle when DataManager.user.friendList has
 * entries and to Empty otherwise. In Idle, flags set by the list's click callbacks pick the next
 * step: a confirmation dialog followed by a RELEASE friend command, or a fade into the detail
 * view. Each state entry calls ResetFlg, so clicks recorded before a state change are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Option
{
	public class PanelFriendManage : PanelFriendBase
	{
#pragma warning disable 649
		[SerializeField]
		private PanelFriendListManage _friendList;
		[SerializeField]
		private UILabel _message;
		[SerializeField]
		private UIPanel _panelScrollBar;
		[SerializeField]
		private UIScrollBar _scrollBar;
#pragma warning restore 649
		/// <summary>
		/// Kept so that every later Refresh, after a fetch or a removal, reuses the order last
		/// chosen through BringIn or SortList.
		/// </summary>
		private SeqFriend.SortType _sortType;
		private PartyManager _partyMgr;
		/// <summary>
		/// Written by both click handlers and read by ConfirmReject, HttpReject and Detail, so it
		/// always holds the most recently clicked entry.
		/// </summary>
		private FriendInfo _selectedFriendInfo;
		/// <summary>
		/// Nonzero while a fade started by ST_Idle or CloseDetail is running; ST_Idle and ST_Detail
		/// ignore input until the next state entry resets it to 0.
		/// </summary>
		private int _substate;
		private bool _onClickDetail;
		private bool _onClickReject;
		private enum State{
			None,

			HttpGetList, Idle, ConfirmReject, HttpReject, Detail,
			Empty,
			Error,
			End,
		};
		private StateMachine<State> _stateMachine;

		/// <summary>
		/// The message label is hidden here and only shown again by ST_Empty_Enter.
		/// </summary>
		public void BringIn( SeqFriend.SortType sortType ) {
			cachedGameObject.SetActive( true );
			_sortType = sortType;
			_message.enabled = false;
			_stateMachine.SetNextState( State.HttpGetList );
		}

		public void Dismiss() {
			_friendList.Dismiss();
			cachedGameObject.SetActive( false );
			_stateMachine.SetNextState( State.End );
		}

		/// <summary>
		/// Returns true only when back was pressed during Detail, telling the caller the key was
		/// used; in any other state the caller must handle it.
		/// </summary>
		public bool CheckAndroidBackKey() {
			if( SequenceManager.IsAndroidBack() ) {
				if( _stateMachine.CurrentState == State.Detail ) {
					CloseDetail();
					return true;
				}
			}
			return false;
		}

		public int GetListNum() {
			return _friendList.GetListNum();
		}

		public void SortList( SeqFriend.SortType sortType ) {
			_sortType = sortType;
			_friendList.SortList( sortType ); // ソートボタンのみ使用するからリストソートのみでOK
		}

		public void SwitchInfo( SeqFriend.InfoType infoType ) {
			_friendList.SwitchInfo( infoType );
		}

		/// <summary>
		/// Calls the fetch directly without entering HttpGetList, so ResetFlg and the sort and
		/// switch button update are skipped; the callback still chooses Idle or Empty.
		/// </summary>
		public void UpdateFriendList() {
			SendFiendGetList();
		}

		//======================================================================
		// Unity
		//======================================================================
		protected override void AwakeImpl() {
			base.AwakeImpl();
			_partyMgr = new PartyManager();
			_stateMachine = new StateMachine<State>( State.None, this.ToString() );
			_stateMachine.Add( State.None, null );
			// The exit handler runs whenever HttpGetList is left, so the button state always
			// matches the list that was just fetched.
			_stateMachine.Add( State.HttpGetList, ST_HttpGetList_Enter, null, ST_HttpGetList_Exit );
			_stateMachine.Add( State.Idle, ST_Idle_Enter, ST_Idle, null );
			_stateMachine.Add( State.ConfirmReject, ST_ConfirmReject_Enter );
			_stateMachine.Add( State.HttpReject, ST_HttpReject_Enter );
			_stateMachine.Add( State.Detail, ST_Detail_Enter, ST_Detail, ST_Detail_Exit );
			_stateMachine.Add( State.Empty, ST_Empty_Enter );
			_stateMachine.Add( State.Error );
			_stateMachine.Add( State.End );
		}

		/// <summary>
		/// Face clicks lead to the detail view and remove clicks lead to the reject confirmation,
		/// both through ST_Idle.
		/// </summary>
		private void Start() {
			var initDesc = new PanelFriendListManage.InitDesc();
			initDesc._onClickFace = OnClcikDetail;
			initDesc._onClickRemove = OnClickReject;
			_friendList.Init( initDesc );
		}

		public void UpdateOutside () {
			_stateMachine.Update();
		}

		/// <summary>
		/// True once a fetch has finished and no dialog, request or detail view is in progress.
		/// </summary>
		public bool IsReady() {
			return _stateMachine.CurrentState == State.Idle 
				|| State.Empty == _stateMachine.CurrentState;
		}
		//======================================================================
		// Privates
		//======================================================================
		private void ResetFlg() {
			_substate         = 0;
			_onClickDetail    = false;
			_onClickReject    = false;
		}

		/// <summary>
		/// The scroll offset is read before Refresh so that, when bKeepPos is true as after a
		/// removal, ForceScroll puts the view back where the user had it; a fresh fetch passes
		/// false.
		/// </summary>
		private void RefreshManageList( bool bKeepPos ) {
			List<FriendInfo> friendList = DataManager.user.friendList;
			float scrollY = _friendList.GetCurrentScrollViewLocalY();
			_friendList.Refresh( SeqFriend.PageType.Manage, _sortType, friendList );
			if( bKeepPos ) {
				_friendList.ForceScroll( scrollY );
			}
		}

		//======================================================================
		// State
		//======================================================================
		//------------------------------------------
		private void ST_HttpGetList_Enter() {
			ResetFlg();
			SendFiendGetList();
		}
		/// <summary>
		/// A null or empty list disables both buttons; one or more entries enables them.
		/// </summary>
		private void ST_HttpGetList_Exit() {
			List<FriendInfo> friendList = DataManager.user.friendList;
			bool bSwitchable = ( friendList != null && friendList.Count >= 1 );
			FriendCommonInterface.EnableSortBtn( bSwitchable );
			FriendCommonInterface.EnableSwitchBtn( bSwitchable );
		}
		/// <summary>
		/// The progress icon stays up until the callback runs; the this == null check uses Unity's
		/// destroyed-object equality so a late reply cannot touch a destroyed panel. NOT_MODIFIED
		/// is handled like OK and redraws from the data already held, while any other result goes
		/// to Empty without an error dialog.
		/// </summary>
		private void SendFiendGetList() {
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.getFriendList( (res) => {
				SequenceManager.ShowProgressIcon( false );
				if( this == null ){
					return;
				}

				if( res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED ) {
					RefreshManageList( false );
					List<FriendInfo> li = DataManager.user.friendList;
					if( li != null && li.Count >= 1 ) {
						_stateMachine.SetNextState( State.Idle );
					} else {
						_stateMachine.SetNextState( State.Empty );
					}
				} else {
					_stateMachine.SetNextState( State.Empty );
				}
			} );
		}
		//------------------------------------------
		private void ST_Idle_Enter() {
			// The bar size is computed once on entry; ST_Idle then only syncs the bar value each
			// update.
			ResetFlg();
			_friendList.BringIn();
			_scrollBar.barSize = _friendList.GetScrollBarSize();
			SequenceManager.FinishTransition();
		}

		/// <summary>
		/// Reject is checked before detail, so if both flags are set in one update the confirmation
		/// wins. The detail path increments _substate so later updates return early until the fade
		/// callback switches to Detail.
		/// </summary>
		private void ST_Idle() {
			_scrollBar.value = _friendList.GetScrollBarValue();
			if( _substate != 0 ) {
				return;
			}

			// sub state to the next
			if( _onClickReject ) {
				_stateMachine.SetNextStateImmediate( State.ConfirmReject );
				return;
			} else if( _onClickDetail ) {
				_substate++;
				SequenceManager.StartTransition( TransitionType.FadeWait,
												 () => {
													_stateMachine.SetNextStateImmediate( State.Detail );
				},
												 FaderType.Black );
				return;
			}
		}

		//------------------------------------------
		private void ST_ConfirmReject_Enter () {
			// Yes goes to HttpReject and No back to Idle; _selectedFriendInfo must already be set
			// by OnClickReject.
			ResetFlg();
			string friendName = _selectedFriendInfo.name;
			InfoWindow.Show(
				( sel ) => {
					if( sel ) {
						_stateMachine.SetNextState( State.HttpReject );
					} else {
						_stateMachine.SetNextState( State.Idle );
					}
				},
				PanelCommonDialog.TitleType.None,
				null, string.Format( "{0}さんを\nフレンドから削除します。\n本当によろしいですか？", friendName ),
				"はい", "いいえ",
				true, true,
				PanelCommonDialog.WindowType.Type04, 0, 0, true, true
			);
		}
		//------------------------------------------
		private void ST_HttpReject_Enter() {
			ResetFlg();
			SendFriendReject();
		}

		/// <summary>
		/// Sends a RELEASE command for the selected uid; on success the list is redrawn keeping the
		/// scroll position and the remaining count picks Idle or Empty, and on any failure an error
		/// window is shown and closing it returns to Idle.
		/// </summary>
		private void SendFriendReject() {
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.friendCommand( ( res ) => {
				SequenceManager.ShowProgressIcon( false );
				if( this == null ){
					return;
				}

				// 解除失敗と拒否失敗はリフレッシュしていれば起こり得る
				if( res == DP_RESULT.OK ) {
					RefreshManageList( true );
					List<FriendInfo> li = DataManager.user.friendList;
					if( li != null && li.Count >= 1 ) {
						_stateMachine.SetNextState( State.Idle );
					} else {
						_stateMachine.SetNextState( State.Empty );
					}
				} else {
					SystemWindow.SetErrorWindow(
						(sel)=>{
							_stateMachine.SetNextState( State.Idle );
						},
						SeqFriend.GetFriendErrMsg( res, "解除" ),
						"OK",
						null
					);
				}
			}, FRIEND_OPERATION.RELEASE, _selectedFriendInfo.uid );
		}
		//------------------------------------------
		private void ST_Detail_Enter() {
			// The list object is hidden here and not reactivated in ST_Detail_Exit; returning to
			// Idle calls _friendList.BringIn instead.
			ResetFlg();
			ProcRevenantDetail_Enter( _selectedFriendInfo.hero );
			_friendList.cachedGameObject.SetActive( false );
			_panelScrollBar.enabled = false;
			SequenceManager.FinishTransition();
		}

		private void ST_Detail_Exit() {
			ProcRevenantDetail_Exit();
			_panelScrollBar.enabled = true;
		}

		private void ST_Detail() {
			// The exit button and the Android back key both leave through CloseDetail.
			if( _substate != 0 ) { // Transition中
				return;
			}
			if( FriendCommonInterface.IsClickedExitFromRevenantInfo() ) {
				CloseDetail();
				return;
			}
		}

		//------------------------------------------
		private void ST_Empty_Enter() {
			// Empty has no update handler, so it is only left through BringIn, UpdateFriendList or
			// Dismiss.
			ResetFlg();
			_message.enabled = true;
		}

		//======================================================================
		// Events
		//======================================================================
		//------------------------------------------
		// 閉じるボタンが押されてから、前の画面に行くまで
		private void CloseDetail() {
			// Blocks ST_Detail input during the fade; entering Idle resets _substate.
			_substate++;
			SequenceManager.StartTransition( TransitionType.FadeWait,
											 () => {
												_stateMachine.SetNextStateImmediate( State.Idle );
			},
											 FaderType.Black );
		}

		private void OnClickReject(FriendInfo item) {
			// Only records the click; ST_Idle acts on it on the next update in Idle.
			_onClickReject = true;
			_selectedFriendInfo = item;
		}
//-----------------------------------------
		private void OnClcikDetail( FriendInfo info ) {
			_onClickDetail = true;
			_selectedFriendInfo = info;
		}
	}
}
