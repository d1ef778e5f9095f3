/*
 * Wraps one revenant slot's data and keeps its life in the range 0 to maxLife, firing update, gain
 * and kill events as life changes. Every accessor reads the Data object passed to SetData, so an
 * instance from Create is unusable until SetData runs. CreateEmpty supplies a default Data whose
 * revenantId is INVALID_ID, which isEmpty reports as empty. All the gain and reduce methods route
 * through UpdateLife, and the special-effect methods look up this revenant's effect for the
 * current great battle in master data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	/// <summary>
	/// プレイヤーパーティに編成された情報のうち、
	/// 1つのレヴナンと1つのドレスを編成した情報(PlayerPartyCharacter)
	/// ゲームとしてのプレイヤーパーティは
	/// 四組のPlayerPartyCharacterのみで表す(PlayerPartyクラス)
	/// </summary>
	public class PlayerPartyCharacter
	{
		/// <summary>
		/// 士別
		/// Attributeの番号はCSV上の番号と一致しているので、
		/// 追加削除はしないでください。
		/// </summary>
		public enum Attribute
		{
			Base = 0,		//士別なし
			Attaker,		//アタッカー
			Rider,			//ライダー
			Shooter,		//シューター
			Sengoku,		//戦国生存者
			RomeAndEgypte,	//ローマ・エジプト生存者
			Miscellaneous,	//雑多な生存者
			Chip,			//相棒的生存者
			ThreeKingdoms,	//三国生存者
			Ibunroku,		//異聞禄生存者
		}

		/// <summary>
		/// パラメータ種別
		/// </summary>
		public enum ParameterType
		{
			/// <summary>
			/// RandomEvent casts a master-data integer to this type, so the declared order decides
			/// which number means which parameter.
			/// </summary>
			AttackUp = 0,
			DefUp,
			SpdUp,
			HpUp,
			Heal,
			Regene,
			GuardKnockback,
			GuardPoison,
			GuardWound,
			GuardCrackup,
			GuardSlow,
			GuardBlind,
			GuardStun,
			GuardProvoke,
		}

		/// <summary>
		/// レア度
		/// </summary>
		public enum Rarity
		{
			Normal = 0,
			Rare,
			SR,
			SSR,
			UR
		}

		/// <summary>
		/// HP更新イベント
		/// </summary>
		public delegate void OnLifeUpdatedHandler();
		public event OnLifeUpdatedHandler OnLifeUpdated = null;

		/// <summary>
		/// HP回復イベント
		/// </summary>
		public delegate void OnLifeGainedHandler();
		public event OnLifeGainedHandler OnLifeGained = null;

		/// <summary>
		/// KOイベント
		/// </summary>
		public delegate void OnKilledHandler();
		public event OnKilledHandler OnKilled = null;

		/// <summary>
		/// データ
		/// </summary>
		private Data _data = null;
		public class Data
		{
			public int id = INVALID_ID;
			public int revenantId = INVALID_ID;
			public int rewriterId = INVALID_ID;
			public int life = 0;
			public int lifeCnt = 0;
			public int lifeCntMax = 0;
			public int maxLife = 0;
			public int maxAtk = 0;
			public int awakening = 0;
			public List<Attribute> atributes = new List<Attribute>();
			public long heroIndex = -1;
			public Rarity rarity = Rarity.Normal;
		}

		/// <summary>
		/// 不正値
		/// </summary>
		public const int INVALID_ID = Int32.MinValue;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PlayerPartyCharacter()
		{
		}

		/// <summary>
		/// 作成
		/// </summary>
		/// <returns>CharacterData</returns>
		public static PlayerPartyCharacter Create()
		{
			PlayerPartyCharacter character = new PlayerPartyCharacter();
			return character;
		}

		/// <summary>
		/// 空の作成
		/// </summary>
		/// <returns>CharacterData</returns>
		public static PlayerPartyCharacter CreateEmpty()
		{
			PlayerPartyCharacter character = new PlayerPartyCharacter();
			return character.SetData(new Data());
		}

		/// <summary>
		/// データのセット
		/// </summary>
		/// <param name="data">データ</param>
		public PlayerPartyCharacter SetData(Data data)
		{
			_data = data;
			return this;
		}

		public void UpdateLife(int life)
		{
			// Clamps first to maxLife, then to 0; with maxLife 100, 150 becomes 100 and -20
			// becomes 0.
			_data.life = life;
			if (_data.life > _data.maxLife) {
				_data.life = _data.maxLife;
			}

			// OnKilled fires on every call that ends at 0, not only on the transition, and always
			// before OnLifeUpdated.
			if (_data.life <= 0) {
				_data.life = 0;
				if (OnKilled != null) {
					OnKilled();
				}
			}

			if (OnLifeUpdated != null) {
				OnLifeUpdated();
			}
		}

		public void GainLife(float value)
		{
			if (isDead) {
				return;
			}
			// Caps at maxLife before flooring; life 90, max 100 and value 15.5 give 100.
			// OnLifeGained fires after OnLifeUpdated.
			UpdateLife((int)System.Math.Floor((double)(_data.life + value >_data.maxLife ? _data.maxLife : _data.life + value)));
			if (OnLifeGained != null) {
				OnLifeGained();
			}
		}

		public void ReduceLife(float value)
		{
			// Dead members take no damage and fire no events.
			if (isDead) {
				return;
			}
			// A flat hit that reaches or exceeds current life floors life at 0 and kills.
			UpdateLife((int)System.Math.Floor((double)(_data.life - value < 0 ? 0 : _data.life - value)));
		}

		public void GainLifebyRate(float rate)
		{
			if (isDead) {
				return;
			}
			// Adds rate times maxLife, then floors: life 40, max 200 and rate 0.25 give 90. A
			// negative rate lowers life but still fires OnLifeGained.
			UpdateLife((int)System.Math.Floor((double)(_data.life + _data.maxLife * rate)));
			if (OnLifeGained != null) {
				OnLifeGained();
			}
		}

		public void ReduceLifebyRate(float rate)
		{
			if (isDead) {
				return;
			}
			// rate is the fraction of current life kept, not lost: life 90 with rate 0.3 becomes
			// 27.
			UpdateLife((int)System.Math.Floor((double)(_data.life * rate)));
		}

		public void Resurrection()
		{
			// There is no isDead check, so this restores dead members to full life with the usual
			// events.
			UpdateLife(_data.maxLife);
		}

		/// <summary>
		/// True if the character holds any attribute in the list; an empty list gives false.
		/// </summary>
		public bool IsForbidden(List<Attribute> forbiddenAttributes)
		{
			foreach (Attribute a in forbiddenAttributes) {
				if (atributes.Contains(a)) {
					return true;
				}
			}
			return false;
		}

		public string GetFaceFileName()
		{
			// INVALID_ID is negative, so empty slots return an empty name.
			if (_data.revenantId < 0) {
				return string.Empty;
			}
			return TextureManager.GetPartyCharaFaceFileName(_data.revenantId);
		}

		public string GetRewriterFaceFileName()
		{
			// isRewriterEmpty treats only negative ids as empty, so id 0 still asks for a face
			// name.
			if (isRewriterEmpty) {
				return string.Empty;
			}
			return TextureManager.GetPartyCharaFaceFileName(_data.rewriterId);
		}

		public void SetRewriter(int rewriterId)
		{
			_data.rewriterId = rewriterId;
		}

		public bool HasMusouAbility()
		{
			//自身のレヴナンの武想を所有しているか
			CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(_data.heroIndex);
			// Looks up the player's card by heroIndex and then its hero master data; the result is
			// false if either is missing or the musou ability id is not positive.
			if (cardInfo == null) {
				return false;
			}
			heroCharaParameter heroData = DataManager.hero.get(cardInfo.ID);
			if (heroData == null) {
				return false;
			}
			return heroData.GetAbilityIDMusou() > 0;
		}

		private int GetLimitBreakCount()
		{
			//自身のレヴナンの再臨値を取得する
			CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex(_data.heroIndex);
			if (cardInfo == null) {
				return 0;
			}
			return cardInfo.limit_break;
		}

		/// <summary>
		/// 特効スキルを取得する
		/// </summary>
		/// <returns>AbilitySkillType</returns>
		public bool HasSpecialEffect(AbilitySkillType type)
		{
			// Empty slots return false; dead members are not excluded here, so the party methods
			// filter them.
			if (isEmpty) {
				return false;
			}

			int greatBattleId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
			battleSpecialEffect special = DataManager.ability.FindSpecialEffect(DispTDEventInfo.EventType.GreatBattle, greatBattleId, RevenantId);
			if (special != null) {
				abilityParameter ability = DataManager.ability.GetAbility(special.ability_id);
				if (ability != null) {
					foreach (abilityEffectParameter effect in ability.Effects) {
						if (effect == null) {
							continue;
						}
						// Returns true on the first effect of the requested type in the ability
						// tied to this revenant for the current great battle.
						if (effect.ability_effect_type != type) {
							continue;
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 特効スキルを取得する
		/// </summary>
		/// <returns>AbilitySkillType</returns>
		public float GetSpecialEffectTokenUp(AbilitySkillType type)
		{
			if (isEmpty) {
				return 0.0f;
			}
			// Dead members give 0 only for the treasure token type; other types still count.
			if (type == AbilitySkillType.GreateBattleTreasureTokenUp && isDead) {
				return 0.0f;
			}

			float ret = 0.0f;

			int greatBattleId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
			battleSpecialEffect special = DataManager.ability.FindSpecialEffect(DispTDEventInfo.EventType.GreatBattle, greatBattleId, RevenantId);
			if (special != null) {
				abilityParameter ability = DataManager.ability.GetAbility(special.ability_id);
				if (ability != null) {
					foreach (abilityEffectParameter effect in ability.Effects) {
						if (effect == null) {
							continue;
						}
						if (effect.ability_effect_type != type) {
							continue;
						}
						// Each matching effect adds its first float minus 1, plus param_x per
						// limit break: 1.2, 0.05 and 3 limit breaks give 0.2 + 0.15 = 0.35.
						ret += (effect.GetFloat(0) - 1.0f) + effect.param_x * GetLimitBreakCount();
					}
				}
			}

			return ret;
		}

		public int id { get { return _data.id; } }
		public long heroIndex { get { return _data.heroIndex; } }
		public int lifeCnt { get { return _data.lifeCnt; } }
		public int lifeCntMax { get { return _data.lifeCntMax; } }
		public int life { get { return _data.life; } }
		public int maxLife { get { return _data.maxLife; } }
		public int atk { get { return _data.maxAtk; } }
		/// <summary>
		/// Only the exact value 1 enables awakening.
		/// </summary>
		public bool canAwakening { get { return _data.awakening == 1; } }
		/// <summary>
		/// This is a read-only view over the live list, so later changes to Data show through.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<Attribute> atributes { get { return _data.atributes.AsReadOnly(); } }
		public bool isEmpty { get { return _data.revenantId == INVALID_ID; } }
		public bool isRewriterEmpty { get { return _data.rewriterId < 0; } }
		/// <summary>
		/// An empty slot is never dead, whatever its life.
		/// </summary>
		public bool isDead { get { return isEmpty ? false : _data.life <= 0; } }
		public bool isShooter { get { return _data.atributes.Contains(Attribute.Shooter); } }
		public bool isRider { get { return _data.atributes.Contains(Attribute.Rider); } }
		public bool isAttacker { get { return _data.atributes.Contains(Attribute.Attaker); } }
		public bool isChip { get { return _data.atributes.Contains(Attribute.Chip); } }
		public bool isYorozu { get { return _data.atributes.Contains(Attribute.Miscellaneous); } }
		public bool isSengoku { get { return _data.atributes.Contains(Attribute.Sengoku); } }
		public bool isRoma { get { return _data.atributes.Contains(Attribute.RomeAndEgypte); } }
		public bool isThreeKingdoms { get { return _data.atributes.Contains(Attribute.ThreeKingdoms); } }
		public bool isIbunroku { get { return _data.atributes.Contains(Attribute.Ibunroku); } }
		public bool isNormalRarity { get { return _data.rarity == Rarity.Normal; } }
		public bool isRare { get { return _data.rarity == Rarity.Rare; } }
		public bool isSR { get { return _data.rarity == Rarity.SR; } }
		public bool isSSR { get { return _data.rarity == Rarity.SSR; } }
		public bool isUR { get { return _data.rarity == Rarity.UR; } }
		public int RevenantId { get { return _data.revenantId; } }
	}
}
