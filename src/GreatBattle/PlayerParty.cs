/*
 * Holds a party of four slots, each pairing a revenant character with a rewriter, and answers
 * party-wide questions by walking the slots in index order. Initialize must run before anything
 * else, since every other method indexes the two lists it builds from four Pair objects. Life
 * changes go to each present character, which skips dead ones itself. The check methods test
 * rewriter and revenant pairing, forbidden or living revenants, total HP and bonus counts.
 */
using System;
using System.Collections.Generic;

namespace GreatBattle
{
	public class PlayerParty
	{
		private const int MAX_PARTY_SIZE = 4;

		// レヴナン陣
		private List<PlayerPartyCharacter> _characters = null;

		// リライター陣
		private List<PlayerPartyRewriter> _rewriters = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PlayerParty()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="character">Pair</param>
		public void Initialize(Pair pair1, Pair pair2, Pair pair3, Pair pair4)
		{
			// レヴナン陣
			_characters = new List<PlayerPartyCharacter>() {
				pair1.revenant,
				pair2.revenant,
				pair3.revenant,
				pair4.revenant
			};

			// リライター陣
			_rewriters = new List<PlayerPartyRewriter>() {
				pair1.rewriter,
				pair2.rewriter,
				pair3.rewriter,
				pair4.rewriter
			};

			// Only slots where both sides are present get linked; a slot with either side null
			// keeps the character's own rewriterId.
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_rewriters[i] != null && _characters[i] != null) {
					_characters[i].SetRewriter(_rewriters[i].rewriterId);
				}
			}
		}

		/// <summary>
		/// キャラクターを入れ変える
		/// </summary>
		/// <param name="character">PlayerPartyCharacter</param>
		/// <param name="index">対象</param>
		public void ReplaceCharacter(PlayerPartyCharacter character, int index)
		{
			// An index at or beyond the list length is ignored, and a null character may be
			// stored, which later loops skip.
			if (_characters.Count <= index) {
				return;
			}
			_characters[index] = character;
		}

		/// <summary>
		/// 回復
		/// </summary>
		/// <param name="value">MaxLife*valueの回復</param>
		public void GainLife(float value)
		{
			// Calls the same per-character method as GainLifebyRate, so the two party methods
			// behave alike; value 0.3 on a max of 200 adds 60.
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (!Exists(i)) {
					continue;
				}
				GetCharacter(i).GainLifebyRate(value);
			}
		}

		/// <summary>
		/// ダメージ
		/// </summary>
		/// <param name="value">Life*valueに減少</param>
		public void ReduceLife(float value)
		{
			// Calls the same per-character method as ReduceLifebyRate, so value 0.5 leaves each
			// living member at half its current life.
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (!Exists(i)) {
					continue;
				}
				GetCharacter(i).ReduceLifebyRate(value);
			}
		}

		/// <summary>
		/// 割合回復
		/// </summary>
		/// <param name="rate">割合</param>
		public void GainLifebyRate(float rate)
		{
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (!Exists(i)) {
					continue;
				}
				GetCharacter(i).GainLifebyRate(rate);
			}
		}

		/// <summary>
		/// 割合ダメージ
		/// </summary>
		/// <param name="rate">割合</param>
		public void ReduceLifebyRate(float rate)
		{
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (!Exists(i)) {
					continue;
				}
				GetCharacter(i).ReduceLifebyRate(rate);
			}
		}

		public void ApplyBattleResult()
		{
		}

		/// <summary>
		/// 開始時
		/// </summary>
		public void Start()
		{
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null) {
					continue;
				}
				// Re-applying the current life runs the clamp and fires the character's events,
				// including OnKilled for a member already at 0.
				_characters[i].UpdateLife(_characters[i].life);
			}
		}

		/// <summary>
		/// 所持しているかどうか
		/// </summary>
		/// <param name="index">番目</param>
		public bool Exists(int index)
		{
			return _characters.Count > index ? _characters[index] != null : false;
		}

		/// <summary>
		/// キャラクターの取得
		/// </summary>
		/// <param name="index">キャラクターが何番目に入っているか0～</param>
		/// <returns>CharacterData</returns>
		public PlayerPartyCharacter GetCharacter(int index)
		{
			return _characters[index];
		}

		public int GetIndex(PlayerPartyCharacter character)
		{
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				// Matches by heroIndex rather than by reference; -1 means no slot holds that hero.
				if (_characters[i] != null && _characters[i].heroIndex == character.heroIndex) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// リライターを取得
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>PlayerPartyRewriter</returns>
		public PlayerPartyRewriter GetRewriter(int index)
		{
			return _rewriters[index];
		}

		/// <summary>
		/// 現在編成されているキャラクター全ての最大HP・現在HP パーティ表示用スキル効果を加味したHP
		/// </summary>
		/// <param name="current">現在HP</param>
		/// <param name="max">最大HP</param>
		public void GetTotalHp(ref int current, ref int max)
		{
			// Both totals restart at 0, and slots without a rewriter or at 0 life add to neither,
			// so a wiped-out party reports 0 of 0.
			current = 0;
			max = 0;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null || _rewriters[i] == null) {
					continue;
				}

				if (_characters[i].life == 0) {
					continue;
				}

				CharaInfo charaInfo = DataManager.user.player.GetCharaInfoByID(_rewriters[i].rewriterId);
				CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(_characters[i].heroIndex);

				if (charaInfo == null || cardInfo == null) {
					continue;
				}
				heroCharaParameter parameter = DataManager.hero.get(cardInfo.ID);
				if (parameter == null) {
					continue;
				}
				// matching is a percentage; the skill HP and rate variables start at neutral
				// values before GetEffectHPATK fills them.
				int matching = BattleParam.GetMatching(charaInfo, cardInfo, parameter.job_type);
				int skillHP = 0;
				int skillATK = 0;
				float rateHP = 1.0f;
				float rateATK = 1.0f;
				BattleParam.GetEffectHPATK(cardInfo, ref skillHP, ref rateHP, ref skillATK, ref rateATK);
				// Example: maxLife 1000, skillHP 200, rateHP 1.1 and matching 80 give 1200 × 1.1 ×
				// 0.8 = 1056, which is added to max.
				float currentTotalHp = ((float)_characters[i].maxLife + (float)skillHP) * rateHP * ((float)matching / 100.0f);
				int intCurrentTotalHp = (int)currentTotalHp;
				max += intCurrentTotalHp;
				// Current HP scales the truncated total by life over maxLife: life 500 of 1000
				// gives 528, truncated again.
				intCurrentTotalHp = (int)(((float)intCurrentTotalHp) * (float)_characters[i].life / (float)_characters[i].maxLife);
				current += intCurrentTotalHp;
			}
		}

		public int GetBattleLevelUpSpecialAbilityCount()
		{
			int ret = 0;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null) {
					continue;
				}
				if (_characters[i].isDead) {
					continue;
				}
				// Counts only living members whose special effect includes the level-up type;
				// empty slots never count because HasSpecialEffect returns false for them.
				if (!_characters[i].HasSpecialEffect(AbilitySkillType.GreateBattleLv)) {
					continue;
				}

				++ret;
			}
			return ret;
		}

		public bool IsRewriterSetRevenant()
		{
			bool ret = true;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_rewriters[i] == null) {
					continue;
				}
				// A rewriter id of 0 or below counts as unset and needs no revenant; a set
				// rewriter facing a missing or empty revenant makes the result false.
				if (_rewriters[i].rewriterId <= 0) {
					continue;
				}
				if (_characters[i] == null || _characters[i].isEmpty) {
					ret = false;
					break;
				}
			}
			return ret;
		}

		public bool IstRevenantSetRewriter()
		{
			bool ret = true;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null || _characters[i].isEmpty) {
					continue;
				}
				// Mirror check: any non-empty revenant without a rewriter of positive id makes the
				// result false.
				if (_rewriters[i] == null || _rewriters[i].rewriterId <= 0) {
					ret = false;
					break;
				}
			}
			return ret;
		}

		public bool NotExistInvalidRevenant(List<PlayerPartyCharacter.Attribute> buffAttr)
		{
			bool ret = true;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null || _characters[i].isEmpty || _characters[i].isDead) {
					continue;
				}
				else if (_characters[i].IsForbidden(buffAttr)) {
					ret = false;
					break;
				}
			}
			return ret;
		}

		public bool ExistLivingRevenant()
		{
			bool ret = false;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null || _characters[i].isEmpty || _characters[i].isDead) {
					continue;
				}
				ret = true;
				break;
			}
			return ret;
		}

		public float GetTokenSpecialRate()
		{
			// The sum starts at 0, so it totals each member's bonus over base; 0.2 and 0.1 give
			// 0.3, and dead and empty members add 0.
			float rate = 0.0f;
			for (int i = 0 ; i < MAX_PARTY_SIZE ; ++i) {
				if (_characters[i] == null) {
					continue;
				}
				rate += _characters[i].GetSpecialEffectTokenUp(AbilitySkillType.GreateBattleTreasureTokenUp);
			}
			return rate;
		}

		/// <summary>
		/// Pair
		/// </summary>
		public class Pair
		{
			public PlayerPartyCharacter revenant = null;
			public PlayerPartyRewriter rewriter = null;

			public static Pair Create(PlayerPartyCharacter revenantArg, PlayerPartyRewriter rewriterArg)
			{
				return new Pair {
					revenant = revenantArg,
					rewriter = rewriterArg
				};
			}
		}
	}
}
