/*
 * Builds the list of selectable difficulties for the current great battle and hands the chosen one
 * over to the battle sequence. Initialize enters the map's great-battle proc state and then starts
 * LoadData. LoadData requests the battle list from the server. Its response handler turns each
 * master-data difficulty into an Info, overlays the player's progress from the last server
 * response by position, and sets the title and images. It then searches the token reward table for
 * the next pickup reward and finally invokes the callback. _infos stays null until a response with
 * a setting has been handled, so callers should wait for the callback or IsInitialized before
 * calling GetInfos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GreatBattleBriefing {

	/// <summary>
	/// Null until a list response with a setting has been handled. IsInitialized and
	/// currentDifficultyIndex check for this, but GetInfos calls AsReadOnly on it directly and
	/// throws while it is null.
	/// </summary>
	private List<Info> _infos = null;

	private string _title = string.Empty;

	private string _mainImg = string.Empty;

	private string _infoImg = string.Empty;

	private bool _isFoundLossLeader = false;

	private int _remainLossLeaderPoint = 0;

	private ItemDetailParam _lossLeaderParam = null;

	public GreatBattleBriefing() {
	}

	/// <summary>
	/// The callback runs later, from the response handler in LoadData, and not before this method
	/// returns.
	/// </summary>
	public void Initialize(System.Action callback) {

		// ItemDetailParamのAssetbundle取得用
		MapCommonInterface.ProcEnter (MapCommonInterface.ProcState.GreatBattle);

		LoadData(callback);
	}

	public bool IsInitialized() {
		return !(_infos == null);
	}

	public ReadOnlyCollection<Info> GetInfos() {
		return _infos.AsReadOnly();
	}

	/// <summary>
	/// Uses the first GreatBattle-type event in the user's event list and formats the time left
	/// until its end. Returns an empty string when no such event exists.
	/// </summary>
	public string GetLimitTime() {
		foreach (var eventInfo in DataManager.user.eventList) {
			if (eventInfo.type == AvailableEventInfo.Type.GreatBattle) {
				return DataManager.getDiffTime(eventInfo.end, true);
			}
		}
		return string.Empty;
	}

	public string title {
		get {
			return _title;
		}
		set {
			_title = value;
		}
	}

	public string mainImg {
		get {
			return _mainImg;
		}
		set {
			_mainImg = value;
		}
	}

	public string infoImg {
		get {
			return _infoImg;
		}
		set {
			_infoImg = value;
		}
	}

	/// <summary>
	/// チケットダイアログに持って行くためのインデックス
	/// </summary>
	public int currentDifficultyIndex {
		get {
			if (_infos == null) {
				return 0;
			}

			// Example: rows with difficulties 0, 1 and 2 and a difficulty_current of 1 give index
			// 1. A value that matches no row falls back to index 0.
			int lastDifficult = GreatBattle.MetaDataManager.GetInstance().lastResponse.difficulty_current;

			int defaultIndex = 0;
			for (var i = 0; i < _infos.Count; ++i) {
				var info = _infos[i];
				if (info.difficulty == lastDifficult) {
					return i;
				}
			}
			return defaultIndex;
		}
	}

	public bool isFoundLossLeader {
		get {
			return _isFoundLossLeader;
		}
	}

	public int remainLossLeaderPoint {
		get {
			return _remainLossLeaderPoint;
		}
	}

	public ItemDetailParam lossLeaderParam {
		get {
			return _lossLeaderParam;
		}
	}

	/// <summary>
	/// index is a position in GetInfos, not a difficulty value. LoadData never assigns
	/// battleLevelChange, so that field passes on the Info's default of 0.
	/// </summary>
	public void GoToGreatBattle(int index) {
		var info = GetInfos()[index];
		GreatBattle.MetaDataManager.GetInstance().SetData(
			new GreatBattle.MetaDataManager.Data()  {
				title = this.title,
				mainImg = this.mainImg,
				infoImg = this.infoImg,
				difficultyData = new GreatBattle.MetaDataManager.DifficultyData() {
					difficulty = info.difficulty,
					battleLevelChange = info.battleLevelChange,
					battleLevelStart = info.battleLevelStart,
					battleLevelMax = info.battleLevelMax
				}
			}
		);

		// 決戦へ
		SequenceManager.ChangeSequence("GreatBattle", TransitionType.FadeWait);
	}

	private void LoadData(System.Action callback) {
		// The id and the response object are read once, before the request is sent. The response
		// handler uses these captured values.
		int greatBattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
		GreatBattle.MetaDataManager.ResponseData lastResponse = GreatBattle.MetaDataManager.GetInstance().lastResponse;

		DataManager.accessor.getGreatBattleList( greatBattleId,
		                                        (result, res) => {
			// If either check returns true, the handler stops here without invoking the callback
			// and leaves all earlier state as it was.
			if (GreatBattle.Errors.GetInstance().CheckError(res)) {
				return;
			}
			if (GreatBattle.Errors.GetInstance().CheckTerm(null,true)) {
				return;
			}

			GreatBattle.MasterData.Setting setting = DataManager.greatBattle.GetSetting(greatBattleId);

			// マスターデータをInfoへコピー
			if (setting != null) {
				var infoList = new List<Info>();
				foreach (var diff in setting.difficulty_list) {
					// Nothing is added to this list, so every Info gets an empty rewards list.
					var rewards = new List<Reward>();

					var bonusList = new List<BonusBattleLevel>();
					foreach (var bonus in diff.clear_bonus_battle_lv) {
						// Entries with null or empty regulation text are dropped, so
						// bonusBattleLevels can be shorter than clear_bonus_battle_lv.
						string bonusText = bonus.GetBonusRegulationText();
						if (!bonusText.IsNullOrEmpty()) {
							bonusList.Add(new BonusBattleLevel() {
								title = bonus.GetBonusRegulationText(),
								value = bonus.bonus
							});
						}
					}
					var info = new Info() {
						difficulty = diff.difficulty,
						battleLevelStart = diff.battle_lv_start,
						battleLevelMax = diff.battle_lv_max,
						clearBonusToken = diff.clear_bonus_token,
						conditionText = diff.release_message, // 上級解放条件.・'
						requireText = diff.conditions_message, // 参加条件：レブナントレベル50以上 フル強化かつ転生済みの六人以上
						rewards = rewards,
						clearBaseBattleLevel = diff.clear_base_battle_lv,
						bonusBattleLevels = bonusList
					};
					infoList.Add(info);
				}

				GreatBattle.MetaDataManager.ResponseInfo[] responseInfos = GreatBattle.MetaDataManager.GetInstance().lastResponseInfos;
				// Progress is paired by position: responseInfos[i] updates infoList[i]. A
				// result_rank below 0 marks the row new, 1 or more marks it cleared, and 0 marks
				// neither. isPlaying compares difficulty values, not indexes.
				if (responseInfos != null) {
					for(int i = 0, length = responseInfos.Length; i < length; ++i) {
						infoList[i].isNew = responseInfos[i].result_rank < 0;
						infoList[i].isClear = responseInfos[i].result_rank >= 1;
						infoList[i].isPlaying = infoList[i].difficulty == lastResponse.difficulty_current;
						infoList[i].battleLevel = responseInfos[i].battle_lv;
					}
				}

				_infos = infoList;

				title = setting.name;
				mainImg = setting.main_img;
				infoImg = setting.info_img;
			}

			//─────────────────────────────────
			// ロスリ探索
			//─────────────────────────────────
			_isFoundLossLeader = false;
			_remainLossLeaderPoint = 0;
			_lossLeaderParam = null;

			// The three loss-leader values are reset above. Only the first reward, in table order,
			// that the player hasn't reached yet and that has pickup_flag set can fill them.
			// Example: with 120 tokens and rewards at 100, 150 (no pickup) and 300 (pickup), the
			// result is 300 - 120 = 180 remaining points.
			int currentPoint = GreatBattle.MetaDataManager.GetInstance().GetToken();
			GreatBattle.MasterData.TokenReward tokenReward = DataManager.greatBattle.GetTokenRewardFromGreatBattleId(greatBattleId);
			if(tokenReward != null && tokenReward.reward_list != null) {
				for(int i = 0; i < tokenReward.reward_list.Length; i++) {
					GreatBattle.MasterData.TokenRewardData rewardData = tokenReward.reward_list[i];
					if(currentPoint < rewardData.token_val) {
						if(rewardData.pickup_flag) {
							_remainLossLeaderPoint = rewardData.token_val - currentPoint;
							ItemDetail detail = new ItemDetail();
							// The numeric type is turned into a string and parsed
							// case-insensitively. Enum.Parse accepts a numeric string and yields
							// the TreasureKind with that value.
							detail.type = (TreasureKind)Enum.Parse(typeof(TreasureKind), Convert.ToString(rewardData.type), true);
							detail.id = rewardData.id;
							detail.val = rewardData.val;
							_lossLeaderParam = new ItemDetailParam();
							_lossLeaderParam.Refresh(detail);
							_isFoundLossLeader = true;
							break;
						}
					}
				}
			}

			// This is reached whether or not a setting was found or a loss leader matched.
			if (callback != null) {
				callback();
			}
		});
	}

	public class Reward {
		public ItemDetail detail;//　決戦報酬
	}

	public class BonusBattleLevel {
		public string title;
		public int value;
	}

	/// <summary>
	/// Holds one difficulty row's master data and the player's progress on it. The scroll view rows
	/// and the detail panel share the same instances.
	/// </summary>
	public class Info {
		public int difficulty;      // 決戦の難易度
		public bool isNew;          // 未プレイのチャレンジ中（今回より１つ先）の難易度
		public bool isClear;        // 既にクリアしている決戦難易度
		public bool isPlaying;      // 前回プレイした決戦難易度
		public int battleLevel;     //プレイヤーLV
		/// <summary>
		/// These defaults only remain on Info objects built outside LoadData, because LoadData
		/// overwrites both texts.
		/// </summary>
		public string conditionText = "上級解放条件.・'"; // 解放される為の条件
		public string requireText = "参加条件：レブナントレベル1以上"; // このレベル以上のレブナントしか参加できない
		public int battleLevelChange; // ボス撃破後のＬＶ増減値
		public int battleLevelStart; // 決戦開始時のボスLV
		public int battleLevelMax; //決戦中のLV最大
		public int clearBonusToken; // クリア時のボーナストークン
		public List<Reward> rewards; // 決戦報酬
		public int clearBaseBattleLevel; // クリア時の基礎加算数
		public List<BonusBattleLevel> bonusBattleLevels; // クリア時のボーナス加算数

		/// <summary>
		/// 予想プレイ時間
		/// </summary>
		public string estimatedPlayTime {
			// Looks the difficulty up in master data on every read, using the current great battle
			// id. It throws if that lookup returns null.
			get {
				var target = DataManager.greatBattle.GetDifficultyInfo(GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId(), this.difficulty);
				return target.play_time;
			}
		}

		/// <summary>
		/// 挑戦できる難易度だったらtrue
		/// </summary>
		public bool isEnabled() {
			// サーバー側が管理している最高報酬フラグ
			int serverMaxDifficult = GreatBattle.MetaDataManager.GetInstance().lastResponse.difficulty_max;
			// Reads difficulty_max from the latest response on each call, so the result follows
			// whatever response MetaDataManager holds at that moment.
			return this.difficulty <= serverMaxDifficult;
		}

		// ボスレベルは最大か
		public bool isMaxBattleLevel() {
			// Example: a battleLevel of 50 with a battleLevelMax of 50 returns true, and so does
			// any level above the max.
			return this.battleLevel >= this.battleLevelMax;
		}
	}

}
