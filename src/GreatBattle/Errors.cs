using System;

namespace GreatBattle
{
	/// <summary>
	/// Shows the great battle's server errors and the end of its term.
	/// </summary>
	public class Errors
	{
		private static Errors _instance = null;

		private Errors()
		{
		}

		public static Errors GetInstance()
		{
			if (_instance == null) {
				_instance = new Errors();
			}
			return _instance;
		}

		/// <summary>
		/// True, after opening a dialog that leaves for the title, when res is not OK; a finished
		/// event leaves for the result instead.
		/// </summary>
		public bool CheckError(DP_RESULT res)
		{
			if (res == DP_RESULT.OK) {
				return false;
			}
			string scene = (res == DP_RESULT.ERR_GBBATTLE_EVENT_FINISHED) ? "GreatBattleResult" : "TitleTop";
			InfoWindow.Show(
				(bool sel) => {
					SequenceManager.ChangeSequence(scene, TransitionType.FadeWait);
				},
				PanelCommonDialog.TitleType.None, null, Message.GetErrorMsg(ToMessage(res), res), "OK", null,
				true, true, PanelCommonDialog.WindowType.Type04);
			return true;
		}

		/// <summary>
		/// True when the current great battle's term is over (or there is none). With showDialog
		/// the player is told and then sent to the result, or callback runs instead.
		/// </summary>
		public bool CheckTerm(Action callback = null, bool showDialog = false)
		{
			MasterData.Setting setting = DataManager.greatBattle.GetSetting(MetaDataManager.GetInstance().GetCurrentGreatBattleId());
			if (setting != null && DataManager.getServerTime() < setting.end) {
				return false;
			}
			if (showDialog) {
				InfoWindow.Show(
					(bool sel) => {
						if (callback != null) {
							callback();
						}
						else {
							SequenceManager.ChangeSequence("GreatBattleResult", TransitionType.FadeWait);
						}
					},
					PanelCommonDialog.TitleType.None, null, Message.Get(Message.Error.GBBattleOutOfTermError), "OK", null,
					true, true, PanelCommonDialog.WindowType.Type04);
			}
			return true;
		}

		private Message.Error ToMessage(DP_RESULT res)
		{
			switch (res) {
			case DP_RESULT.ERR_GBBATTLE_EVENT_FINISHED: return Message.Error.GBBattleEventFinishedError;
			case DP_RESULT.ERR_GBBATTLE_NOT_TICKET_ERROR: return Message.Error.GBBattleNoTicketError;
			case DP_RESULT.ERR_GBBATTLE_NOT_DICE_ERROR: return Message.Error.GBBattleNoDiceError;
			case DP_RESULT.ERR_GBBATTLE_CONDITION_ERROR: return Message.Error.GBBattleConditionError;
			case DP_RESULT.ERR_GBBATTLE_NOT_USER_DATA_ERROR: return Message.Error.GBBattleNoUserDataError;
			case DP_RESULT.ERR_GBBATTLE_DUPLICATE_HERO_CARD_ERROR: return Message.Error.GBBattleInvalidHeroCardError;
			case DP_RESULT.ERR_GBBATTLE_DECK_COST_OVER_ERROR: return Message.Error.GBBattleCostOverError;
			case DP_RESULT.ERR_GBBATTLE_ENTRY_ERROR: return Message.Error.GBBattleEntryFailed;
			case DP_RESULT.ERR_GBBATTLE_NO_PARTY_IDX_ERROR: return Message.Error.GBBattleNoPartyIndexError;
			case DP_RESULT.ERR_GBBATTLE_UNEXPECTED_ENTRY_ERROR: return Message.Error.GBBattleUnexpectedEntryError;
			case DP_RESULT.ERR_GBBATTLE_DECK_NO_LEADER: return Message.Error.GBBattleNoLeaderError;
			default: return Message.Error.GBBattleGeneralError;
			}
		}
	}
}
