using System;
using System.Collections.Generic;

namespace GreatBattle
{
	/// <summary>
	/// Singleton that keeps the great battle state the server sends (GREATBATTLE_DATA, _LIST,
	/// _ITEM and _DICE bodies) together with the choices made on the briefing screens.
	/// </summary>
	public class MetaDataManager
	{
		public const int INVALID_BATTLE_LEVEL = -1;

		/// <summary>
		/// Numbers as the server sends them in ability_status_list.
		/// </summary>
		public enum AbilityStatus
		{
			None = 0,
			Available = 1,
			Using = 2,
			Valid = 3,
		}

		public enum BattleStatus
		{
			None = 0,
			Entry = 1,
		}

		/// <summary>
		/// Client-side tuning set by SeqGreatBattle from its inspector values.
		/// </summary>
		public class Setting
		{
			public float squareIntervalOdds = 1.0f;
			public float durationWithoutActionDicePhase = 5.0f;
			public float treasureWaitTime = 0f;
			public float moveDuration = 0.7f;
		}

		public class DifficultyData
		{
			public int difficulty;
			public int battleLevelChange;
			public int battleLevelStart;
			public int battleLevelMax;
		}

		/// <summary>
		/// What the briefing screen chose before entering the board.
		/// </summary>
		public class Data
		{
			public string title;
			public string mainImg;
			public string infoImg;
			public DifficultyData difficultyData;
		}

		public class ResponseDataSquare
		{
			public int id;
		}

		public class ResponseDataParty
		{
			public long live;
			public long hero;
		}

		/// <summary>
		/// The player's run, mapped field by field from the GREATBATTLE_DATA body.
		/// </summary>
		public class ResponseData
		{
			public int greatbattle_id;
			public int difficulty_current = -1;
			public int difficulty_max = -1;
			public int battle_lv_current = INVALID_BATTLE_LEVEL;
			public int battle_lv_max = INVALID_BATTLE_LEVEL;
			public int battle_lv_max_before = INVALID_BATTLE_LEVEL;
			public BattleStatus battle_status;
			public int squares_current;
			public ResponseDataSquare[] squares_step;
			public int step;
			public int goal_cnt;
			public int retire_cnt;
			public int bulging_eyes;
			public int dice_get_num;
			public ResponseDataParty[] party;
			public ItemDetail treasure;
			public int[] ability_id_list;
			public AbilityStatus[] ability_status_list;
			public int ability_over;

			public bool IsValid()
			{
				return greatbattle_id != 0;
			}

			/// <summary>
			/// Brings the player's level, tokens and the characters' life up to this response.
			/// </summary>
			public void Apply(Player player)
			{
				DataLoader.GetInstance().ApplyCharacters();
				player.SetBattleLevel(battle_lv_current);
				int token = GetInstance().GetToken();
				player.SetRealToken(token);
				player.SetToken(token);
			}
		}

		/// <summary>
		/// One row per difficulty, in the order of the setting's difficulty_list.
		/// </summary>
		public class ResponseInfo
		{
			public int result_rank;
			public int battle_lv;
		}

		public class DiceInfo
		{
			public int dice_id;
			public int cnt;
		}

		public class ItemInfo
		{
			public int item_id;
			public int cnt;
		}

		public class ResponseDataTokenReward
		{
			public int lv;
			public ItemDetail reward;
			public bool pickup_flag;
		}

		private static MetaDataManager _instance = null;

		public ResponseData lastResponse = new ResponseData();
		public ResponseInfo[] lastResponseInfos;
		public DiceInfo[] diceInfos;
		public ItemInfo[] itemInfos;
		public Setting setting = new Setting();

		public bool needEffectGreatBattleTicket;
		public bool resumeConfirm;
		public int notReceivedGreatbattleId = -1;
		public int initialPartyIndex;
		public int battleLv;
		public int PrevDifficulty { get; set; }

		private Data _data;
		private List<long> _partyRewriterIds = new List<long>() { -1, -1, -1, -1 };
		private List<long> _partyRevenantIds = new List<long>() { -1, -1, -1, -1 };
		private Queue<ResponseDataTokenReward> _tokenRewards = new Queue<ResponseDataTokenReward>();

		private MetaDataManager()
		{
		}

		public static MetaDataManager GetInstance()
		{
			if (_instance == null) {
				_instance = new MetaDataManager();
			}
			return _instance;
		}

		public void SetData(Data data)
		{
			_data = data;
		}

		/// <summary>
		/// The great battle now open; once it has closed, the one the last response is about.
		/// </summary>
		public int GetCurrentGreatBattleId()
		{
			if (DataManager.user.eventList != null) {
				foreach (var eventInfo in DataManager.user.eventList) {
					if (eventInfo.type == AvailableEventInfo.Type.GreatBattle) {
						return eventInfo.id;
					}
				}
			}
			return lastResponse.greatbattle_id;
		}

		/// <summary>
		/// The difficulty chosen on entering the board; before any choice, the server's.
		/// </summary>
		public int GetCurrentDifficulty()
		{
			if (_data == null || _data.difficultyData == null) {
				return lastResponse.difficulty_current;
			}
			return _data.difficultyData.difficulty;
		}

		public int GetDifficulty()
		{
			return GetCurrentDifficulty();
		}

		public bool IsContinue()
		{
			return lastResponse.squares_step != null && lastResponse.squares_step.Length > 0;
		}

		/// <summary>
		/// A run that was started and neither finished nor retired.
		/// </summary>
		public bool IsLeftGreatBattle()
		{
			return lastResponse.IsValid() && lastResponse.difficulty_current >= 0;
		}

		/// <summary>
		/// Reads the party out of the last response: rewriters by character master id, revenants
		/// by card index, -1 for an empty slot.
		/// </summary>
		public void SetParty()
		{
			var party = lastResponse.party;
			if (party == null) {
				return;
			}
			for (int i = 0; i < _partyRevenantIds.Count; ++i) {
				ResponseDataParty data = i < party.Length ? party[i] : null;
				CharaInfo chara = (data != null && data.live > 0) ? DataManager.user.player.GetCharaInfoByIndex(data.live) : null;
				_partyRewriterIds[i] = chara != null ? chara.ID : -1;
				_partyRevenantIds[i] = (data != null && data.hero > 0) ? data.hero : -1;
			}
		}

		/// <summary>
		/// Copies, so callers may change their list.
		/// </summary>
		public List<long> GetPartyRewriterIds()
		{
			return new List<long>(_partyRewriterIds);
		}

		public List<long> GetPartyRevenantIds()
		{
			return new List<long>(_partyRevenantIds);
		}

		public int GetDiceCount(int greatBattleId)
		{
			int count = 0;
			if (diceInfos == null) {
				return count;
			}
			foreach (var info in diceInfos) {
				if (info == null) {
					continue;
				}
				var dice = DataManager.greatBattle.GetDice(info.dice_id);
				if (dice != null && dice.greatbattle_id == greatBattleId) {
					count += info.cnt;
				}
			}
			return count;
		}

		/// <summary>
		/// Points earned: the count of the current great battle's token item.
		/// </summary>
		public int GetToken()
		{
			return GetItemCount(MasterData.ItemType.TokenItem);
		}

		public int GetLifeRecover()
		{
			return GetItemCount(MasterData.ItemType.LifeRecover);
		}

		private int GetItemCount(MasterData.ItemType type)
		{
			int count = 0;
			if (itemInfos == null) {
				return count;
			}
			int greatBattleId = GetCurrentGreatBattleId();
			foreach (var info in itemInfos) {
				if (info == null) {
					continue;
				}
				var item = DataManager.greatBattle.GetItem(info.item_id);
				if (item != null && item.greatbattle_id == greatBattleId && item.type == type) {
					count += info.cnt;
				}
			}
			return count;
		}

		//--------------------------------------------------------------------
		// abilities.

		public bool IsAbilityOver()
		{
			return lastResponse.ability_over != 0;
		}

		public int GetAbilityCount()
		{
			int count = 0;
			if (lastResponse.ability_id_list != null) {
				foreach (var id in lastResponse.ability_id_list) {
					if (id > 0) {
						++count;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Names of the held abilities in the given state, one per line.
		/// </summary>
		public string GetAbilityNames(AbilityStatus status)
		{
			var ids = lastResponse.ability_id_list;
			var statuses = lastResponse.ability_status_list;
			var names = new List<string>();
			if (ids != null && statuses != null) {
				for (int i = 0; i < ids.Length && i < statuses.Length; ++i) {
					var ability = statuses[i] == status ? DataManager.ability.GetAbility(ids[i]) : null;
					if (ability != null) {
						names.Add(ability.name);
					}
				}
			}
			return string.Join("\n", names.ToArray());
		}

		/// <summary>
		/// An index past the held list names the ability the player's event square offers.
		/// </summary>
		public string GetAbilityName(int index, Player player)
		{
			var ids = lastResponse.ability_id_list;
			int abilityId = 0;
			if (ids != null && index < ids.Length) {
				abilityId = ids[index];
			}
			else {
				var eventData = DataManager.greatBattle.GetEvent(player.square.prevEventId);
				abilityId = eventData != null ? eventData.value : 0;
			}
			var ability = DataManager.ability.GetAbility(abilityId);
			return ability != null ? ability.name : string.Empty;
		}

		//--------------------------------------------------------------------
		// token rewards.

		/// <summary>
		/// The token rewards whose threshold is passed when curToken grows by getToken.
		/// </summary>
		public List<ResponseDataTokenReward> GetRewards(int greatBattleId, int curToken, int getToken)
		{
			var rewards = new List<ResponseDataTokenReward>();
			MasterData.TokenReward tokenReward = DataManager.greatBattle.GetTokenRewardFromGreatBattleId(greatBattleId);
			if (tokenReward == null || tokenReward.reward_list == null) {
				return rewards;
			}
			for (int i = 0; i < tokenReward.reward_list.Length; ++i) {
				var data = tokenReward.reward_list[i];
				if (curToken < data.token_val && data.token_val <= curToken + getToken) {
					rewards.Add(new ResponseDataTokenReward() {
						lv = i + 1,
						pickup_flag = data.pickup_flag,
						reward = new ItemDetail() {
							type = (TreasureKind)Enum.Parse(typeof(TreasureKind), Convert.ToString(data.type), true),
							id = data.id,
							val = data.val,
						},
					});
				}
			}
			return rewards;
		}

		public void RegisterTokenReward(ResponseDataTokenReward reward)
		{
			_tokenRewards.Enqueue(reward);
		}

		/// <summary>
		/// Takes the next registered reward; null when none is left.
		/// </summary>
		public ResponseDataTokenReward GetTokenReward()
		{
			return _tokenRewards.Count > 0 ? _tokenRewards.Dequeue() : null;
		}
	}
}
