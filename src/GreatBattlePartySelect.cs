/*
 * Checks which characters and decks meet a difficulty's level regulation. The constructor takes
 * the character list once and sorts it by card level, highest first. Each check rebuilds the index
 * list from that snapshot and keeps only the cards whose level passes the regulation of the
 * current great battle's difficulty. IsValidParty applies this to a deck's first four slots.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GreatBattle;

/// <summary>
/// 決戦で選択できるパーティ数の検証を担当するクラス.
/// </summary>
public class GreatBattlePartySelect {

	List<PlayerPartyCharacter> _rawValidRevenants;

	public GreatBattlePartySelect() {
		_rawValidRevenants = DataLoader.GetInstance().GetAllCharacters();

		// Subtracting x's level from y's sorts highest level first. For example, levels 30 and 50
		// order as 50 then 30.
		_rawValidRevenants.Sort((x, y) => {
			return DataManager.user.player.GetCardInfoByIndex(y.heroIndex).lv - 
				DataManager.user.player.GetCardInfoByIndex(x.heroIndex).lv;
		});
	}

	/// <summary>
	/// The party is invalid if the first slot isn't alive, or if any living member among the first
	/// four fails the regulation or has a hero id of 0 or less. Non-living slots after the first
	/// are ignored.
	/// </summary>
	public bool IsValidParty(int index, int difficulty) {
		bool isActive = true;
		
		PartyDeck.DeckStatus deck = DataManager.user.player.deck.getDeckStatus(index);
		if (deck.party [0].live <= 0) {
			isActive = false;
		}
		
		for (int i = 0; i < 4; i++) {
			PartyDeck.DeckInfo info = deck.party [i];
			if( info.live > 0 && !IsValidMember(info.hero, difficulty) ) {
				isActive = false;
			}
		}

		for (int i = 0; i < 4; i++) {
			PartyDeck.DeckInfo info = deck.party [i];
			if( info.live > 0 && info.hero <= 0 ) {
				isActive = false;
			}
		}
		
		return isActive;
	}

	public bool IsValidMember(long heroIndex, int difficulty) {
		// Each call rebuilds and filters the whole list, so IsValidParty repeats this for every
		// living member.
		return GetValidRevenantIndexes(difficulty).Contains(heroIndex);
	}

	public List<long> GetValidRevenantIndexes(int difficulty) {
		List<long> validIndexes = new List<long>();

		// リストを作ったところ
		foreach (var rawValidChara in _rawValidRevenants) {
			validIndexes.Add(rawValidChara.heroIndex);
		}

		// フィルターをかける
		MasterData.Difficulty diff = DataManager.greatBattle.GetDifficultyInfo(MetaDataManager.GetInstance().GetCurrentGreatBattleId(), difficulty);
		int regulationId = diff.regulation_id;
		return GetFilteredIndexes( regulationId, validIndexes );
	}

	private List<long> GetFilteredIndexes(int regulationId, List<long> rawIndexes) {
		List<long> indexes = new List<long>();

		RegulationInfo reguInfo = DataManager.regulation.GetRegulation(regulationId);
		// An unknown regulation id yields an empty list, so every member then counts as invalid.
		if (reguInfo == null) {
			return indexes;
		}
		foreach (var rawIndex in rawIndexes) {
			CardInfo card = DataManager.user.player.GetCardInfoByIndex(rawIndex);
			if (card == null) {
				continue;
			}
			if (!reguInfo.lv.IsValid(card.lv)) {
				continue;
			}
			indexes.Add(rawIndex);
		}
		return indexes;
	}
}
