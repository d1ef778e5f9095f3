/*
 * Shows incoming friend requests from DataManager.user.offeredList and lets the user accept or
 * refuse each one, or open the sender's detail view, through a state machine advanced by
 * UpdateOutside. Whether the list counts as empty is decided by user.offeredCount.cnt, not by the
 * list length. Accepting first checks the friend limit, then sends an ACCEPT command; refusing
 * sends friendRemoveOffer. After either succeeds the entry is removed locally, the list is redrawn
 * at its previous scroll position, and the optional update callback is invoked. Every state entry
 * calls ResetFlg, which drops clicks recorded earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Option
{
	public class PanelFriendNotice : PanelFriendBase
	{
		private const string kDialogTitleFriendRegister = "フレンド登録";
		public PanelFriendListNotice _friendList;
		public UILabel _message;
		[SerializeField] private UIPanel _panelScrollBar;
		/// <summary>
		/// Set through setFriendListUpdateCallback and called after each successful accept or
		/// refusal; null is allowed and skipped.
		/// </summary>
		private Action _onFriendListUpdated;
		private int _clearOfferNum;
		private FriendInfo _selectedFriendInfo;
		private SeqFriend.SortType _sortType;
		/// <summary>
		/// Nonzero while a fade into or out of the detail view runs; ST_Idle and ST_Detail ignore
		/// input until the next state entry resets it.
		/// </summary>
		private int _substate;
		private bool _onClickDetail;
		private bool _onClickAccept;
		private bool _onClickReject;
		private enum State {
			None,
			HttpGetList, Idle, ConfirmAccept, HttpAccept, ConfirmReject, HttpReject, Detail,
			Empty,
			End,
		};
		private StateMachine<State> _stateMachine;

		/// <summary>
		/// The message is hidden through its game object and shown again only by ST_Empty_Enter.
		/// </summary>
		public void BringIn( SeqFriend.SortType sortType ) {
			cachedGameObject.SetActive( true );
			_message.gameObject.SetActive( false );
			_sortType = sortType;
			_stateMachine.SetNextState( State.HttpGetList );
		}

		/// <summary>
		/// Switches to End with the immediate call rather than the queued one used elsewhere.
		/// </summary>
		public void Dismiss() {
			_friendList.Dismiss();
			cachedGameObject.SetActive( false );
			_stateMachine.SetNextStateImmediate( State.End );
		}

		/// <summary>
		/// Returns true only when back was pressed during Detail; otherwise the caller keeps
		/// handling the key.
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

		/// <summary>
		/// Each call replaces the previous callback, so only one listener is kept.
		/// </summary>
		public void setFriendListUpdateCallback(Action onFriendListUpdated) {
			_onFriendListUpdated = onFriendListUpdated;
		}

		
		//======================================================================
		// Unity
		//======================================================================
		protected override void AwakeImpl() {
			base.AwakeImpl();
			_stateMachine = new StateMachine<State>( State.None, this.ToString() );
			_stateMachine.Add( State.None, null );
			// The exit handler refreshes the sort and switch buttons whenever HttpGetList is left.
			_stateMachine.Add( State.HttpGetList, ST_HttpGetList_Enter, null, ST_HttpGetList_Exit );
      _stateMachine.Add( State.Idle, ST_Idle_Enter, ST_Idle, ST_Idle_Exit );
			_stateMachine.Add( State.ConfirmAccept, ST_ConfirmAccept_Enter );
			_stateMachine.Add( State.HttpAccept, ST_HttpAccept_Enter );
			_stateMachine.Add( State.ConfirmReject, ST_ConfirmReject_Enter );
			_stateMachine.Add( State.HttpReject, ST_HttpReject_Enter );
			_stateMachine.Add( State.Detail, ST_Detail_Enter, ST_Detail, ST_Detail_Exit );
			_stateMachine.Add( State.Empty, ST_Empty_Enter );
			_stateMachine.Add( State.End );
		}

		/// <summary>
		/// Accept, remove and face clicks are all routed through flags read by ST_Idle.
		/// </summary>
		private void Start () {
			var initDesc = new PanelFriendListNotice.InitDesc();
			initDesc._onClickFace = OnClcikDetail;
			initDesc._onClickAccept = OnClickAccept;
			initDesc._onClickRemove = OnClickReject;
			_friendList.Init( initDesc );
		}

		public void UpdateOutside () {
			_stateMachine.Update();
		}

		/// <summary>
		/// True once the request list has been loaded and no dialog, request or detail view is
		/// active.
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
			_onClickAccept    = false;
			_onClickReject    = false;
		}

		/// <summary>
		/// The scroll offset is read before Refresh so that ForceScroll can restore it when
		/// bKeepPos is true, as after an accept or refusal.
		/// </summary>
		private void RefreshNoticeList( bool bKeepPos ) {
			List<FriendInfo> offeredList = DataManager.user.offeredList;
			float scrollY = _friendList.GetCurrentScrollViewLocalY();
			_friendList.Refresh( SeqFriend.PageType.Notice, _sortType, offeredList  );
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
			SendGetNoticeList();
		}
		/// <summary>
		/// Uses offeredCount.cnt, so a count of 0 disables both buttons even if offeredList still
		/// holds entries.
		/// </summary>
		private void ST_HttpGetList_Exit() {
			daUser user = DataManager.user;
			bool bSwitchable = user.offeredCount.cnt >= 1;
			FriendCommonInterface.EnableSortBtn( bSwitchable );
			FriendCommonInterface.EnableSwitchBtn( bSwitchable );
		}
		/// <summary>
		/// On OK or NOT_MODIFIED with cnt of 1 or more the list is redrawn and Idle follows; with
		/// cnt 0 the list view is not redrawn and Empty follows, and any other result also goes to
		/// Empty without a dialog. After every result that reaches it, offereds is set from the
		/// current offeredList length, but the destroyed-panel check returns before that.
		/// </summary>
		private void SendGetNoticeList() {
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.getFriendOfferedList( (res) => {
				SequenceManager.ShowProgressIcon(false);
				if( this == null ){
					return;
				}

				if( res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED ) {
					daUser user = DataManager.user;
					if( user.offeredCount.cnt >= 1 ) {
						RefreshNoticeList( false );
						_stateMachine.SetNextState( State.Idle );
					} else {
						_stateMachine.SetNextState( State.Empty );
					}
				} else {
					_stateMachine.SetNextState( State.Empty );
				}
				DataManager.user.offereds = DataManager.user.offeredList.Count;
			} );
		}
		//------------------------------------------
		private void ST_Idle_Enter() {
			// Unlike the friend list panel, no scroll bar values are set here.
			ResetFlg();
			_friendList.BringIn();
			SequenceManager.FinishTransition();
		}

		private void ST_Idle_Exit() {
		}

		/// <summary>
		/// Priority is accept, then refuse, then detail, when several flags are set in one update.
		/// Only the detail path starts a fade, using _substate to block input until the fade
		/// callback switches to Detail.
		/// </summary>
		private void ST_Idle() {
			if( _substate != 0 ) {
				return;
			}

			// sub state to the next
			if( _onClickAccept ) {
				_stateMachine.SetNextStateImmediate( State.ConfirmAccept );
				return;
			} else if( _onClickReject ) {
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
		private void ST_ConfirmAccept_Enter() {
			// At or over the limit, for example friendCnt 50 with friendMax 50, only an OK dialog
			// is shown and the state returns to Idle without sending anything; otherwise Yes leads
			// to HttpAccept and No to Idle.
			ResetFlg();
			if( DataManager.user.player.friendCnt >= DataManager.user.player.friendMax ) {
				InfoWindow.Show(
					( sel ) => {
						_stateMachine.SetNextState( State.Idle );
					},
					PanelCommonDialog.TitleType.None,
					null, Message.Get( Message.Error.FriendLimitNotify ),
					"OK", null,
					true, true,
					PanelCommonDialog.WindowType.Type04, 0, 0, true, true
				);
			} else {
				string friendName = _selectedFriendInfo.name;

				InfoWindow.Show(
					( sel ) => {
						if( sel ) {
							_stateMachine.SetNextState( State.HttpAccept );
						} else {
							_stateMachine.SetNextState( State.Idle );
						}
					},
					PanelCommonDialog.TitleType.None,
					null, string.Format( "{0}さんからの\nフレンド申請を承認します。\nよろしいですか？", friendName ),
					"はい", "いいえ",
					true, true,
					PanelCommonDialog.WindowType.Type04, 0, 0, true, true
				);
			}
		}
		//------------------------------------------
		private void ST_HttpAccept_Enter() {
			ResetFlg();
			SendFriendAccept();
		}

		/// <summary>
		/// On OK the uid is removed from the local offered list before the redraw, so the accepted
		/// entry disappears without a new fetch, and offeredCount.cnt then picks Idle or Empty.
		/// ERR_FRIEND_OVER_REQUEST_CNT shows the limit message and any other failure a message from
		/// GetFriendErrMsg; both dialogs return to Idle.
		/// </summary>
		private void SendFriendAccept() {
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.friendCommand( ( res ) => {
				SequenceManager.ShowProgressIcon( false );
				if( this == null ){
					return;
				}

				if( res == DP_RESULT.OK ) {
					DataManager.user.RemoveOfferedList(_selectedFriendInfo.uid);
					RefreshNoticeList( true );
					if(_onFriendListUpdated != null) {
						_onFriendListUpdated();
					}

					daUser user = DataManager.user;
					if( user.offeredCount.cnt >= 1 ) {
						_stateMachine.SetNextState( State.Idle );
					} else {
						_stateMachine.SetNextState( State.Empty );
					}
				} else if( res == DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT ) {
					InfoWindow.Show(
						(sel) => {
							_stateMachine.SetNextState( State.Idle );
						},
						PanelCommonDialog.TitleType.None,
						null, Message.Get( Message.Error.FriendLimitSearch ),
						"OK", null,
						true, true,
						PanelCommonDialog.WindowType.Type04, 0, 0, true, true
					);
				} else {
					InfoWindow.Show(
						( sel ) => {
							_stateMachine.SetNextState( State.Idle );
						},
						PanelCommonDialog.TitleType.None,
						null, SeqFriend.GetFriendErrMsg( res, "承認" ),
						"OK", null,
						true, true,
						PanelCommonDialog.WindowType.Type04, 0, 0, true, true
					);
				}
			}, FRIEND_OPERATION.ACCEPT, _selectedFriendInfo.uid );
		}
		//------------------------------------------
		private void ST_ConfirmReject_Enter () {
			ResetFlg();
			// Yes goes to HttpReject and No back to Idle; _selectedFriendInfo comes from
			// OnClickReject.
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
				null, string.Format( "{0}さんからの\nフレンド申請を拒否します。\nよろしいですか？", friendName ),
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

		private void SendFriendReject() {
			// The request takes an array of uids; only the selected one is sent.
			int[] targets = new int[]{ _selectedFriendInfo.uid };
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.friendRemoveOffer( ( res ) => {
				SequenceManager.ShowProgressIcon( false );
				if( this == null ){
					return;
				}

				// Success follows the same path as an accept: local removal, redraw keeping
				// position, callback, then Idle or Empty by offeredCount.cnt.
				if( res == DP_RESULT.OK ) {
					DataManager.user.RemoveOfferedList(_selectedFriendInfo.uid);
					RefreshNoticeList( true );
					if(_onFriendListUpdated != null) {
						_onFriendListUpdated();
					}

					daUser user = DataManager.user;
					if( user.offeredCount.cnt >= 1 ) {
						_stateMachine.SetNextState( State.Idle );
					} else {
						_stateMachine.SetNextState( State.Empty );
					}
				} else {
					SystemWindow.SetErrorWindow(
						(ok) => {
							if( this == null ){
								return;
							}
							_stateMachine.SetNextState(State.Idle);
						},
						SeqFriend.GetFriendErrMsg(res, "承認拒否"),
						"OK",
						null
					);
				}
			}, targets );
		}
		//------------------------------------------
		private void ST_Detail_Enter() {
			// The list object is hidden here and not reactivated on exit; the return to Idle calls
			// _friendList.BringIn.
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
			// Empty has no update handler; only BringIn or Dismiss moves the panel on from here.
			ResetFlg();
			_message.gameObject.SetActive( true );
		}
		//------------------------------------------
		// 閉じるボタンが押されてから、前の画面に行くまで
		private void CloseDetail() {
			// Blocks ST_Detail input while the fade runs; entering Idle resets _substate.
			_substate++;
			SequenceManager.StartTransition( TransitionType.FadeWait,
											 () => {
				_stateMachine.SetNextStateImmediate( State.Idle );
			},
											 FaderType.Black );
		}
		public int GetListNum() {
			return _friendList.GetListNum();
		}

		/// <summary>
		/// Redraws the list in the new order without fetching again; the stored order is reused by
		/// later refreshes.
		/// </summary>
		public void SortList( SeqFriend.SortType sortType ) {
			_sortType = sortType;
			_friendList.SortList( sortType );
		}

		public void SwitchInfo( SeqFriend.InfoType infoType ) {
			_friendList.SwitchInfo( infoType );
		}

		/// <summary>
		/// Public, but only records the entry; ST_Idle acts on it on the next update in Idle.
		/// </summary>
		public void OnClickAccept( FriendInfo info ) {
			_onClickAccept = true;
			_selectedFriendInfo = info;
		}

		public void OnClickReject( FriendInfo info ) {
			_onClickReject = true;
			_selectedFriendInfo = info;
		}
		//-----------------------------------------
		private void OnClcikDetail( FriendInfo info ) {
			// Opens the detail view only through ST_Idle, after a fade.
			_onClickDetail = true;
			_selectedFriendInfo = info;
		}
	}
}
