using System;
using System.Collections.Generic;

namespace GreatBattle
{
	/// <summary>
	/// Singleton that fetches the run from the server and holds what the board is built from:
	/// the route's squares from master data and the revenants of the GREATBATTLE_CARD_LIST body.
	/// The PlayerPartyCharacter objects are kept, so views bound to them see later changes.
	/// </summary>
	public class DataLoader
	{
		/// <summary>
		/// One revenant as the server reports it; idx is the card index.
		/// </summary>
		public class Revenant
		{
			public long idx;
			public int hp_current;
			public int life_cnt;
			public int life_cnt_max;
			public int awakening;
		}

		private static DataLoader _instance = null;

		private List<Revenant> _revenants = new List<Revenant>();
		private List<PlayerPartyCharacter.Data> _datas = new List<PlayerPartyCharacter.Data>();
		private List<PlayerPartyCharacter> _characters = new List<PlayerPartyCharacter>();

		private DataLoader()
		{
		}

		public static DataLoader GetInstance()
		{
			if (_instance == null) {
				_instance = new DataLoader();
			}
			return _instance;
		}

		/// <summary>
		/// Starts the run chosen on the level dialog (battleLv set), otherwise reloads the one in
		/// progress. The callback runs only on success.
		/// </summary>
		public void Initialize(Action callback)
		{
			var metaData = MetaDataManager.GetInstance();
			Action<Dictionary<string, object>, DP_RESULT> onLoaded = (result, res) => {
				if (Errors.GetInstance().CheckError(res) || Errors.GetInstance().CheckTerm(null, true)) {
					return;
				}
				callback();
			};

			if (metaData.battleLv > 0) {
				int battleLv = metaData.battleLv;
				// Cleared first, so coming back from a battle or drama continues this run.
				metaData.battleLv = 0;
				DataManager.accessor.postGreatBattleStart(metaData.GetCurrentDifficulty(), metaData.initialPartyIndex, battleLv, onLoaded);
			}
			else {
				DataManager.accessor.getGreatBattleList(metaData.GetCurrentGreatBattleId(), onLoaded);
			}
		}

		public MasterData.Setting GetSetting()
		{
			return DataManager.greatBattle.GetSetting(MetaDataManager.GetInstance().GetCurrentGreatBattleId());
		}

		/// <summary>
		/// The squares of the current great battle's route (route_id is the greatbattle_id).
		/// </summary>
		public List<MasterData.Square> GetSquares()
		{
			var route = DataManager.greatBattle.GetRoute(MetaDataManager.GetInstance().GetCurrentGreatBattleId());
			if (route == null || route.squares == null) {
				return new List<MasterData.Square>();
			}
			return new List<MasterData.Square>(route.squares);
		}

		/// <summary>
		/// Stops on the square and reads the enemies the server answers with, as the party
		/// screen's entry does.
		/// </summary>
		public void GetEnemyData(Square square, Action<EnesetInfo> callback)
		{
			DataManager.accessor.postGreatBattleEntry(square.id, (result, res) => {
				if (Errors.GetInstance().CheckError(res)) {
					return;
				}
				object obj;
				var questInfo = (result != null && result.TryGetValue("questInfo", out obj)) ? obj as Dictionary<string, object> : null;
				if (questInfo != null && questInfo.ContainsKey("eneset")) {
					string eneset = questInfo["eneset"].ToString();
					questInfo.Remove("eneset");
					DataManager.battle.eneset = new EnesetInfo();
					MiniJSON.Json.ToObject(DataManager.battle.eneset, MiniJSON.Json.Deserialize(eneset));
					MiniJSON.Json.ToObject(DataManager.battle, questInfo);
					DataManager.battle.selectedHelper = null;

					BattleManagerBridge.GetInstance()._waveStatus = null;
					if (result.TryGetValue("enemyContinue", out obj) && obj != null) {
						BattleManagerBridge.GetInstance()._waveStatus = new BattleManagerBridge.WaveStatusBridge();
						MiniJSON.Json.ToObject(BattleManagerBridge.GetInstance()._waveStatus, obj);
					}
					BattleManagerBridge.GetInstance().ClampEnemyHp(DataManager.battle.eneset);
					DataManager.battle.start(BattleMode.GreatBattle, MapType.GreatBattle, MetaDataManager.GetInstance().GetCurrentGreatBattleId());
				}
				callback(DataManager.battle.eneset);
			});
		}

		//--------------------------------------------------------------------
		// revenants.

		public void SetAllCharacters(List<object> list)
		{
			_revenants.Clear();
			_datas.Clear();
			_characters.Clear();
			OverrideCharacters(list);
		}

		/// <summary>
		/// Merges by idx; the characters take the new values at the next ApplyCharacters.
		/// </summary>
		public void OverrideCharacters(List<object> list)
		{
			foreach (var data in list) {
				var revenant = new Revenant();
				MiniJSON.Json.ToObject(revenant, data);
				int index = _revenants.FindIndex(r => r.idx == revenant.idx);
				if (index < 0) {
					_revenants.Add(revenant);
					_datas.Add(MakeData(revenant));
					_characters.Add(PlayerPartyCharacter.Create().SetData(_datas[_datas.Count - 1]));
				}
				else {
					_revenants[index] = revenant;
				}
			}
		}

		/// <summary>
		/// Gives every character the values of its revenant, raising its life events.
		/// </summary>
		public void ApplyCharacters()
		{
			for (int i = 0; i < _characters.Count; ++i) {
				var revenant = _revenants[i];
				_datas[i].lifeCnt = revenant.life_cnt;
				_datas[i].lifeCntMax = revenant.life_cnt_max;
				_datas[i].awakening = revenant.awakening;
				_characters[i].UpdateLife(revenant.hp_current);
			}
		}

		/// <summary>
		/// A new list of the kept characters, so callers may sort it.
		/// </summary>
		public List<PlayerPartyCharacter> GetAllCharacters()
		{
			return new List<PlayerPartyCharacter>(_characters);
		}

		public Revenant GetRevenant(long idx)
		{
			return _revenants.Find(r => r.idx == idx);
		}

		/// <summary>
		/// Hands the revenants and the server's party to the party screens.
		/// </summary>
		public void SetPartyInfo()
		{
			ApplyCharacters();
			PartyDataBridge.GetInstance().SetPartyInfo(GetAllCharacters(), null);
			PartyDataBridge.GetInstance().UpdatePartyMember();
		}

		public bool IsWipedOut()
		{
			foreach (var revenant in _revenants) {
				if (revenant.hp_current > 0 || revenant.life_cnt > 0) {
					return false;
				}
			}
			return true;
		}

		private PlayerPartyCharacter.Data MakeData(Revenant revenant)
		{
			var data = new PlayerPartyCharacter.Data() {
				heroIndex = revenant.idx,
				life = revenant.hp_current,
				lifeCnt = revenant.life_cnt,
				lifeCntMax = revenant.life_cnt_max,
				awakening = revenant.awakening,
			};
			CardInfo card = DataManager.user.player.GetCardInfoByIndex(revenant.idx);
			heroCharaParameter hero = card != null ? DataManager.hero.get(card.ID) : null;
			if (hero == null) {
				return data;
			}
			data.id = card.ID;
			data.revenantId = card.ID;
			data.maxLife = card.HP;
			data.maxAtk = card.ATK;
			data.rarity = (PlayerPartyCharacter.Rarity)CardInfo.GetRarityIndex(card.rarity);
			switch (hero.job_type) {
			case JobType.Attacker: data.atributes.Add(PlayerPartyCharacter.Attribute.Attaker); break;
			case JobType.Rider: data.atributes.Add(PlayerPartyCharacter.Attribute.Rider); break;
			case JobType.Shooter: data.atributes.Add(PlayerPartyCharacter.Attribute.Shooter); break;
			}
			switch (hero.area_id) {
			case MapConstants.AreaID.Sengoku: data.atributes.Add(PlayerPartyCharacter.Attribute.Sengoku); break;
			case MapConstants.AreaID.Roma: data.atributes.Add(PlayerPartyCharacter.Attribute.RomeAndEgypte); break;
			case MapConstants.AreaID.Yorozu: data.atributes.Add(PlayerPartyCharacter.Attribute.Miscellaneous); break;
			case MapConstants.AreaID.ThreeKingdoms: data.atributes.Add(PlayerPartyCharacter.Attribute.ThreeKingdoms); break;
			case MapConstants.AreaID.Ibunroku: data.atributes.Add(PlayerPartyCharacter.Attribute.Ibunroku); break;
			}
			return data;
		}
	}
}
