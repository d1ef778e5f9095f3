/*
 * Runs the friend-search panel as a state machine that advances on each UpdateOutside call. The
 * player types a numeric ID and presses search; the panel checks the ID locally, queries the
 * server, asks for confirmation, sends a friend offer and reports the outcome. BringIn shows the
 * panel and enters Idle. Idle reacts to the input field and to the _onClickSearch flag set by
 * OnClickSearchButton, and every dialog or server callback leads back to Idle through
 * SetNextState. _foundFriendInfo carries the search result into the confirm and register states,
 * and _errorResult carries a register failure code into the failure message.
 */
using UnityEngine;

namespace Option
{
	public class PanelFriendSearch : PanelFriendBase
	{
		//
		// 変数宣言
		//
		[SerializeField]
		private UILabel			_labelMyIDText			= null;
		// フレンドID
		[SerializeField]
		private	UIInput			_uiInputFriendID		= null;
		// フレンドIDをチェックするボタン
		[SerializeField]
		private	NGUIButtonColorRecursive	_searchButton	= null;
		[SerializeField]
		private	GameObject					_reviewButton	= null;

		// ユーザ検索結果
		private FriendInfo		_foundFriendInfo		= null;
		/// <summary>
		/// Failure code of the last register request, stored by the friendCommand callback and read
		/// only by ST_WarningRegisterFail_Enter to choose its message.
		/// </summary>
		private DP_RESULT		_errorResult			= DP_RESULT.OK;

		// IDが有効か
		private bool			_validateFriendID		= false;
		// 検索ボタンが押されたかどうか
		private bool			_onClickSearch			= false;

		// 状態定義
		private enum State
		{
			None = 0,
			Idle,
			ScreenKeyboard,			// スクリーンキーボード
			WarningMyID,			// 自分のIDを検索
			WarningFriendLimit,		// フレンド数上限
			HttpSearch,				// 検索
			ConfirmRegister,		// 検索結果を確し、登録する
			ConfirmNotFound,		// 該当するユーザがいなかった
			HttpRegister,			// フレンド登録
			ConfirmRegisterSuccess,	// 登録成功
			WarningRegisterFail,	// 登録失敗
			End,
		}
		/// <summary>
		/// Built in AwakeImpl with None as the start state, so AwakeImpl must run before BringIn.
		/// States registered with only an enter handler do nothing per frame and wait for a dialog
		/// or network callback to move them on.
		/// </summary>
		private StateMachine<State> _stateMachine = null;

		// IDの初期テキスト
		private readonly string _initialText = "ここをタップして入力！";

		//
		// メソッド定義
		// protected
		//
		protected override void AwakeImpl()
		{
			base.AwakeImpl();

			// フレンド検索ボタンのコリジョン制御を行う
			_searchButton.UseCollisionControl(true);
			// The search button starts disabled and is turned on only in ST_Idle_Enter, once a
			// keyboard session has left a usable ID in the field.
			_searchButton.isEnabled = false;
			_reviewButton.SetActive(false);

			// Every typed character passes through OnValidateImpl before it reaches the field.
			_uiInputFriendID.onValidate = OnValidateImpl;
			
			_stateMachine = new StateMachine<State> (State.None, this.ToString());
			_stateMachine.Add(State.None);
			// Idle and ScreenKeyboard are the only states with a per-frame handler; they poll the
			// input field and the click flag.
			_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
			_stateMachine.Add(State.ScreenKeyboard, ST_ScreenKeyboard_Enter, ST_ScreenKeyboard);
			_stateMachine.Add(State.WarningMyID, ST_WarningMyID_Enter);
			_stateMachine.Add(State.WarningFriendLimit, ST_WarningFriendLimit_Enter);
			_stateMachine.Add(State.HttpSearch, ST_HttpSearch_Enter);
			_stateMachine.Add(State.ConfirmRegister, ST_ConfirmRegister_Enter);
			_stateMachine.Add(State.ConfirmNotFound, ST_CofirmNotFound_Enter);
			_stateMachine.Add(State.HttpRegister, ST_HttpRegister_Enter);
			_stateMachine.Add(State.ConfirmRegisterSuccess, ST_ConfirmRegisterSuccess_Enter);
			_stateMachine.Add(State.WarningRegisterFail, ST_WarningRegisterFail_Enter);
			_stateMachine.Add(State.End);
		}

		/// <summary>
		/// Accepts only the digits 0 to 9; returning '\0' tells the input to drop the character, so
		/// typing "12a3" leaves "123".
		/// </summary>
		private char OnValidateImpl(string text, int pos, char ch)
		{
			if(ch >= '0' && ch <= '9')
			{
				return ch;
			}
			return '\0';
		}

		//
		// Public Methods
		//
		public void BringIn()
		{
			this.gameObject.SetActive(true);

			// Shows the player's own open_id with group separators, for example 1234567 as
			// "1,234,567".
			WidgetUtil.SafeSetLabel(_labelMyIDText, DataManager.user.player.open_id.ToString("#,0"));

			_searchButton.isEnabled = false;
			FriendCommonInterface.EnableSortBtn(false);
			FriendCommonInterface.EnableSwitchBtn(false);

			// Entering Idle through the state machine runs ST_Idle_Enter, which clears any stale
			// search click and sets the button from _validateFriendID.
			_stateMachine.SetNextState(State.Idle);
		}
		public void Dismiss()
		{
			cachedGameObject.SetActive(false);
		}

		private void EnableRegister(bool b)
		{
			if(_searchButton != null)
			{
				_searchButton.isEnabled = b;
			}
		}
		/// <summary>
		/// Both helpers return to Idle when the dialog closes, whatever button result the callback
		/// receives; this is how every warning, error and success state ends.
		/// </summary>
		private void ShowInfoWindowToIdle(string msg)
		{
			InfoWindow.Show( delegate( bool ret ) {
				_stateMachine.SetNextState(State.Idle);
			}, PanelCommonDialog.TitleType.None, null, msg, "OK", null );
		}
		private void ShowErrorWindowToIdle(string msg)
		{
			SystemWindow.SetErrorWindow( delegate( bool b ) {
				_stateMachine.SetNextState(State.Idle);
			}, msg, "OK", null );
		}

		/// <summary>
		/// Steps the state machine; ST_Idle and ST_ScreenKeyboard only run through this call, so
		/// the owner must call it each frame.
		/// </summary>
		public void UpdateOutside()
		{
			_stateMachine.Update();
		}

		/// <summary>
		/// True only in Idle, meaning no keyboard session, dialog or server request is in progress.
		/// </summary>
		public bool IsReady()
		{
			return State.Idle == _stateMachine.CurrentState;
		}

		// 全てのフラグリセット
		private void ResetFlg()
		{
			// Every enter handler calls this, so a search press made during a dialog or request is
			// discarded instead of firing when Idle resumes.
			_onClickSearch	= false;
		}

		//
		// ステートマシン
		//
		private void ST_Idle_Enter()
		{
			ResetFlg();
			
			EnableRegister(_validateFriendID);
		}
		private void ST_Idle()
		{
			// Focus on the input field takes priority over a pending search click.
			if(_uiInputFriendID.isSelected)
			{
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

				_stateMachine.SetNextStateImmediate(State.ScreenKeyboard);
			}

			else if(_onClickSearch)
			{
				// The checks run locally before any request, in this order: the typed text against
				// the unformatted open_id (1234567 matches "1234567"), then friendCnt at or above
				// friendMax.
				if(_uiInputFriendID.value == DataManager.user.player.open_id.ToString())
				{
					_stateMachine.SetNextStateImmediate(State.WarningMyID);
				}
				else if(DataManager.user.player.friendCnt >= DataManager.user.player.friendMax)
				{
					_stateMachine.SetNextStateImmediate(State.WarningFriendLimit);
				}
				else
				{
					_stateMachine.SetNextStateImmediate(State.HttpSearch);
				}
				return;
			}
		}

		private void ST_ScreenKeyboard_Enter()
		{
			ResetFlg();
		}
		private void ST_ScreenKeyboard()
		{
			if(!_uiInputFriendID.isSelected)
			{
				// Runs once the field loses focus. The ID counts as valid if it is non-empty and
				// differs from the placeholder text; no length or range check is made.
				_validateFriendID = (_uiInputFriendID.value != _initialText && !string.IsNullOrEmpty(_uiInputFriendID.value));

				_stateMachine.SetNextStateImmediate(State.Idle);
			}
		}

		private void ST_WarningMyID_Enter()
		{
			ResetFlg();

			string msg = Message.Get( Message.Error.FriendMyID );
			ShowInfoWindowToIdle(msg);
		}

		private void ST_WarningFriendLimit_Enter()
		{
			ResetFlg();

			string msg = Message.Get( Message.Error.FriendLimitNotify );
			ShowInfoWindowToIdle(msg);
		}

		private void ST_HttpSearch_Enter()
		{
			ResetFlg();

			string friendID = _uiInputFriendID.value;
			SendSearch(friendID);
		}
		private void SendSearch(string friendID)
		{
			SequenceManager.ShowProgressIcon(true);

			// The progress icon stays up until the callback runs.
			DataManager.accessor.searchFriend(
				delegate (DP_RESULT res, FriendInfo info) 
				{
					SequenceManager.ShowProgressIcon(false);

					// 終了後PanelFriendManagerは削除されることがあるため、その場合はスキップする
					if(this == null)
					{
						return;
					}

					// Any result other than OK is reported as "not found", whatever the actual
					// cause.
					if(res == DP_RESULT.OK)
					{
						// 成功
						_foundFriendInfo = info;
						// Kept so ConfirmRegister can display it and HttpRegister can take its
						// uid.
						_stateMachine.SetNextState(State.ConfirmRegister);
					}
					else
					{
						// 失敗(プレイヤーが見つからなかった)
						_stateMachine.SetNextState(State.ConfirmNotFound);
					}
				}
				, friendID
			);

		}

		private void ST_ConfirmRegister_Enter()
		{
			ResetFlg();

			// A yes answer sends the offer; a no answer returns to Idle without a request.
			FriendConfirmRegister.Show( delegate( bool sel ) {
				if (sel) {
					_stateMachine.SetNextState (State.HttpRegister);
				} else {
					_stateMachine.SetNextState (State.Idle);
				}
			}, _foundFriendInfo, this.cachedGameObject );
		}

		private void ST_CofirmNotFound_Enter()
		{
			ResetFlg();

			// エラーメッセージ
			string msg = Message.Get( Message.Error.FriendNotFound );

			ShowErrorWindowToIdle(msg);
		}

		private void ST_HttpRegister_Enter()
		{
			ResetFlg();

			// Sends the uid from the search result, not the typed text. _foundFriendInfo is set
			// here because this state is reached only after an OK search and a confirmation.
			SendRegister(_foundFriendInfo.uid);
		}

		private void SendRegister(int friendID)
		{
			SequenceManager.ShowProgressIcon(true);

			// Sends a friend OFFER for the given uid; OK leads to the success message, and any
			// other code is stored for the failure message.
			DataManager.accessor.friendCommand(
				delegate (DP_RESULT result)
				{
					SequenceManager.ShowProgressIcon(false);

					// 終了後PanelFriendManagerは削除されることがあるため、その場合はスキップする
					if(this == null)
					{
						return;
					}

					if(result == DP_RESULT.OK)
					{
						// 登録成功
						_stateMachine.SetNextState(State.ConfirmRegisterSuccess);
					}
					else
					{
						// 失敗
						_errorResult = result;
						_stateMachine.SetNextState(State.WarningRegisterFail);
					}
				}
				, FRIEND_OPERATION.OFFER, friendID
			);

		}
		private void ST_ConfirmRegisterSuccess_Enter()
		{
			ResetFlg();

			string msg = "このプレイヤーにフレンド申請を送りました";
			ShowInfoWindowToIdle(msg);
		}
		private void ST_WarningRegisterFail_Enter()
		{
			ResetFlg();

			string msg = string.Empty;
			// Known offer errors each get their own message, and the multiple-offer message
			// includes the found player's name; any other code falls back to the general
			// register-failure message.
			if (_errorResult == DP_RESULT.ERR_FRIEND_OFFER_TO_FRIEND) {
				msg = Message.Get (Message.Error.FriendOfferToFriend);
			} else if (_errorResult == DP_RESULT.ERR_FRIEND_MULTIPLE_OFFER) {
				msg = Message.GetErrorMsg (Message.Error.FriendMultipleOffer, _foundFriendInfo.name);
			} else if (_errorResult == DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT) {
				msg = Message.GetErrorMsg (Message.Error.FriendLimitSearch, _errorResult);//こちらが申請しすぎている場合
			} else if (_errorResult == DP_RESULT.ERR_FRIEND_TARGET_OVER_REQUEST_CNT) {
				msg = Message.GetErrorMsg (Message.Error.FriendTargetLimitOffer, _errorResult);//相手が申請されすぎ
			} else if (_errorResult == DP_RESULT.ERR_FRIEND_TARGET_OVER_FRIEND_CNT) {
				msg = Message.GetErrorMsg (Message.Error.FriendTargetLimit, _errorResult);
			} else {
				msg = Message.GetErrorMsg (Message.Error.FriendRegisterFail, _errorResult);
			}
			ShowErrorWindowToIdle(msg);
		}

		//
		// コールバック
		//
		public void OnClickCopyID()
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

			// Copies the raw ID without separators, for example "ID:1234567です！".
			string kui = string.Format("ID:{0}です！", DataManager.user.player.open_id);

			NativePlugin.SetClipBoard(kui);
		}

		public void OnClickSearchButton()
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

			// Only raises the flag; ST_Idle acts on it during the next state machine update, and
			// only while Idle is current.
			_onClickSearch = true;
		}

		public void OnClickReviewButton()
		{
		}
	}
}
