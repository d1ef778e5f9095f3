/*
 * Holds the rewards of a finished great battle. Initialize posts the battle-end request and fills
 * Data from the reply's greatbattle_earns field, attaching the id and difficulty taken beforehand
 * and handing the data to MapSequenceBridge. On an error it shows a dialog that returns to the
 * title sequence. Finish raises OnPhaseFinished.
 */
using System;

namespace GreatBattle
{
	public class Result
	{
		//バトルレベルの報酬判定に必要な情報
		public class PreInfo
		{
			public int greatbattle_id;
			public int difficulty;
		}

		public class BattleLvReward
		{
			public int lv;
			public ItemDetail reward;
		}

		public class Data
		{
			public int step;
			public int battle_lv;
			public int point;
			public int gold;
			public ItemDetail[] greatbattle_reward;
			public ItemDetail[] treasure;
			public BattleLvReward[] battle_lv_reward;
			public ItemDetail[] fragment_items;
			//報酬判定に使う情報
			public PreInfo preInfo;
		}

		/// <summary>
		/// Created with the instance, so GetData never returns null, though its fields keep default
		/// values until the reply arrives.
		/// </summary>
		private Data _data = new Data();

		public Data GetData()
		{
			return _data;
		}

		public delegate void OnPhaseFinishedHandler();
		public event OnPhaseFinishedHandler OnPhaseFinished;
		
		public void Initialize(Action callback, bool isDebug)
		{
			LoadData(() =>
			{
				callback();
			});
		}

		public void Finish()
		{
			// Does nothing when no handler is subscribed.
			if (OnPhaseFinished != null) OnPhaseFinished();
		}

		private void LoadData(Action callback)
		{
			// Taken before the end request, whose response resets the run; it becomes preInfo, which
			// the battle-level reward check relies on.
			var info = new PreInfo() {
				greatbattle_id = MetaDataManager.GetInstance().lastResponse.greatbattle_id,
				difficulty = MetaDataManager.GetInstance().GetCurrentDifficulty()
			};
			DataManager.accessor.postGreatBattleEnd(
				(res, result) =>
				{
					if (res == DP_RESULT.OK && result.ContainsKey("greatbattle_earns"))
					{
						MiniJSON.Json.ToObject(_data, result["greatbattle_earns"]);
						_data.preInfo = info;
						MapSequenceBridge.GetInstance().data = _data;
					}
					else
					{
						InfoWindow.Show(
							(sel) =>
							{
								SequenceManager.ChangeSequence("TitleTop");
							}, PanelCommonDialog.TitleType.None, null,
							Message.GetErrorMsg(Message.Error.GBBattleNoUserDataError, res),
							"OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
					}
					// Runs in both branches, so callers continue even after the error dialog, with
					// Data left unfilled.
					callback();
				});
		}
	}
}
