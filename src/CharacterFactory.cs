/*
 * Builds battle characters in two phases that share static state. The Load methods queue asset
 * bundle requests for models, weapons, voices, animation clips and skill effects. CreateCharacter
 * and CreateBody later fetch those assets, instantiate the body, weapons and mount, register clips
 * under motion state names and attach a trigger capsule collider. CheckUseAnime must run before
 * either phase, because the three ability flags it raises decide whether blow-away, rise/fall and
 * knockout clips are requested and registered. LoadMotion and SetAnimations build the same bundle
 * path and clip prefix from the motion list entry, so every clip SetAnimations fetches is one
 * LoadMotion requested under the same name. Clear resets the flags and the record of requested
 * motion sets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターを作成する
/// </summary>
public static class CharacterFactory
{
	public const string CharaPath = "Bundle/Character";   // アセットバンドルのキャラ格納ディレクトリ
	public const string WeaponPath = "Bundle/Weapon";     // アセットバンドルの武器格納ディレクトリ
	/// <summary>
	/// Unlike the other paths this one ends with a slash, because a bone name and a side suffix are
	/// appended directly: bone "horse" for a player gives "Bundle/Motion/horse_r".
	/// </summary>
	public const string MotionPath = "Bundle/Motion/";    // アセットバンドルのアニメ格納ディレクトリ
	public const string EffectPath = "Bundle/Prefab";     // アセットバンドルのエフェクト格納ディレクトリ

	/// <summary>
	/// CheckUseAnime only ever sets these three flags to true, and Clear resets them. LoadMotion
	/// and SetAnimations both read them, so they must be raised before a character's motions are
	/// first requested, or the optional reaction clips are left out.
	/// </summary>
	private static bool _cyclone = false;				  // 竜巻攻撃フラグ
	private static bool _knockout = false;				  // ノックアウトフラグ
	private static bool _blowAway = false;				  // 吹っ飛ばしフラグ
	/// <summary>
	/// Keys of motion sets already requested: the optional bone name, then the motion id, then "_r"
	/// for players or "_l" otherwise, e.g. "20002_r" for a body or "horse20002_r" for its mount.
	/// Keys persist across LoadCharacter calls until Clear.
	/// </summary>
	private static List<string> _loadMotions = new List<string>();   // ロードしたモーションのリスト

	/// <summary>
	/// データクリア
	/// </summary>
	public static void Clear()
	{
		// Emptying the key list lets the next LoadMotion call request every base clip again.
		_loadMotions.Clear();
		_cyclone = false;
		_knockout = false;
		_blowAway = false;
	}

	/// <summary>
	/// 使用しているモーションを確認
	/// </summary>
	public static void CheckUseAnime()
	{
		// Players and enemies are scanned as one list because the flags are global: an ability on
		// either side makes LoadMotion and SetAnimations add the matching reaction clip to every
		// character.
		var list = SingletonMonoBehaviour<PlayerManager>.Instance.PlayerParams;
		list.AddRange(SingletonMonoBehaviour<EnemyManager>.Instance.EnemyParams);
		foreach (var param in list)
		{
			foreach (var info in param.AbilityInfos)
			{
				foreach (var ability in info.Param.Effects)
				{
					// Empty effect slots in an ability are skipped.
					if (ability == null)
					{
						continue;
					}
					// Flags only move from false to true, so later or repeated abilities never
					// lower one. Chabudai and MusouKnockback both raise the blow-away flag.
					switch (ability.ability_effect_type)
					{
						case AbilitySkillType.CycloneAttack:
							_cyclone = true;
							break;
						case AbilitySkillType.KnockOut:
							_knockout = true;
							break;
						case AbilitySkillType.Chabudai:
						case AbilitySkillType.MusouKnockback:
							_blowAway = true;
							break;
						default:
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// 戦闘キャラクターのロード
	/// </summary>
	/// <param name="param">戦闘パラメータ</param>
	/// <param name="type">キャラ種別</param>
	public static void LoadCharacter(BattleParam param, CharaType type)
	{
		// A null param requests nothing.
		if (param != null)
		{
			// Requests are only queued here. CreateBody later fetches the same model name through
			// GetObject, so these requests need to have completed before it runs.
			LoadObject(typeof(GameObject), CharaPath, param.modelName);
			// LoadWeapon ignores ids of zero or below, so a character without a sub weapon adds no
			// request.
			LoadWeapon(param.weaponID);
			LoadWeapon(param.subWeaponID);

			if (type == CharaType.Player)
			{
				// Player voices are requested only when the user's voice volume is above zero; the
				// revive boss voices below are requested regardless of volume.
				var volume = Sound.Voice.GetUserVoiceVolume();
				if (volume > 0.0f)
				{
					Sound.Voice.LoadVoice(param.cid);
				}
			}
			// The body's motions use the motion entry's own bone type (isOther false) and no bone
			// prefix in the dedupe key.
			LoadMotion(param, type, param.motionID, false, false);

			// Riders and the three thief jobs also load a mount model chosen by horse id. Riders
			// use the "horse" bone; thieves use the "treasure" bone with isTreasure set, so no
			// reaction clips are requested for it. Both reuse the body's motion id, and the bone
			// name in the dedupe key keeps the two sets apart.
			switch (param.jobType)
			{
				case JobType.Rider:
					LoadObject(typeof(GameObject), CharaPath, GetHorseModel(param.horseID));
					LoadMotion(param, type, param.motionID, true, false, "horse");
					break;
				case JobType.SummonThief:
				case JobType.PointThief:
				case JobType.Thief:
					LoadObject(typeof(GameObject), CharaPath, GetHorseModel(param.horseID));
					LoadMotion(param, type, param.motionID, true, true, "treasure");
					break;
			}
			// The boss id serves as the five-digit model number, a voice id and the stand picture
			// id; for example id 123 loads "wac_char00123_body". The revenant id only loads a
			// voice.
			if (param.IsReviveBoss())
			{
				var bossID = param.revive_revenant_id;
				var revenantID = param.revive_rewriter_id;
				var boss = string.Format("wac_char{0:D5}_body", bossID);
				LoadObject(typeof(GameObject), CharaPath, boss);
				Sound.Voice.LoadVoice(revenantID);
				Sound.Voice.LoadVoice(bossID);
				TextureManager.LoadPartyCharaStand(TextureManager.GetPartyCharaStandFileName(bossID));
			}
		}
	}

	/// <summary>
	/// モーションのロード
	/// </summary>
	/// <param name="param">戦闘パラメータ</param>
	/// <param name="motionType">キャラ種別</param>
	/// <param name="motionid">モーション</param>
	/// <param name="isOther">その他</param>
	private static void LoadMotion(BattleParam param, CharaType motionType, int motionid, bool isOther, bool isTreasure, string otherBoneName = null)
	{
		// Returns silently when the motion list is not available or the id has no entry; nothing
		// at all is requested for this character in that case.
		var motionlist = DataManager.motionlist;
		if (motionlist == null)
		{
			return;
		}
		var motionparam = motionlist.Get(motionid);
		if (motionparam == null)
		{
			return;
		}

		// IsPlayer picks the side: players use "_r" paths and "_r-r_" prefixes, everyone else "_l"
		// and "_l-l_". With bone "horse" a player gets path "Bundle/Motion/horse_r" and prefix
		// "horse_r-r_", so "knight_blind01" is requested as "horse_r-r_knight_blind01".
		var isPC = motionType.IsPlayer();
		var bone = isOther ? otherBoneName : motionparam._boneType;
		var filePath = MotionPath + bone + (isPC ? "_r" : "_l");
		var fileHead = bone + (isPC ? "_r-r_" : "_l-l_");

		var jobType = param.jobType;
		// モーションリストに追加して、ロード済みのモーションをスキップ
		// ※指定するオブジェクトを入れれば、同名でも分けられる
		var key = otherBoneName != null ? otherBoneName + motionid.ToString() : motionid.ToString();
		key += (isPC ? "_r" : "_l");
		// Only the clips inside this block are deduplicated: base clips, job extras, status clips
		// and the flag-gated reaction clips. The enemy appearance, summon, win, ability and AI
		// clips after it are requested again on every call.
		if (_loadMotions.Contains(key) == false)
		{
			_loadMotions.Add(key);

			// モーションの登録
			if (motionparam._wait.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._wait);
			}
			if (motionparam._waitWarn.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._waitWarn);
			}
			if (motionparam._walk.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._walk);
			}
			if (motionparam._walkWarn.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._walkWarn);
			}
			if (motionparam._atk.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._atk);
			}
			if (motionparam._shot.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._shot);
			}
			if (motionparam._guard.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._guard);
			}
			if (motionparam._stun.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._stun);
			}
			if (motionparam._collision.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._collision);
			}
			if (motionparam._dmg_s.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._dmg_s);
			}
			if (motionparam._dmg_m.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._dmg_m);
			}
			if (motionparam._dmg_l.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._dmg_l);
			}
			if (motionparam._death.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._death);
			}
			// ジョブ別セットアップ
			switch (jobType)
			{
				case JobType.Attacker:
				case JobType.Golem:
					{
						if (motionparam._ex1.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex1);
						}
						if (motionparam._ex2.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex2);
						}
						if (motionparam._ex3.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex3);
						}
					}
					break;
				case JobType.Rider:
					{
						if (motionparam._ex1.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex1);
						}
						if (motionparam._ex2.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex2);
						}
						if (motionparam._ex3.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex3);
						}
						if (motionparam._ex4.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex4);
						}
					}
					break;
				case JobType.Animal:
					{
						if (motionparam._ex1.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex1);
						}
						if (motionparam._ex2.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex2);
						}
						if (motionparam._ex3.IsNullOrEmpty() == false)
						{
							LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._ex3);
						}
					}
					break;
			}
			// Blind and crack-up clips have fixed names: knight_ clips for riders, atk_ clips for
			// other non-special jobs. Special jobs request none here, because SetAnimations reuses
			// their wait and walk clips for those states.
			if (jobType.IsRider())
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + "knight_blind01");	// 騎兵の場合商法中
				LoadObject(typeof(AnimationClip), filePath, fileHead + "knight_crackup_walk");	// 騎兵の場合爆笑状態
			}
			else if (jobType.IsSpecial() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_blind01");	// 商法中
				LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_crackup_walk");			// 爆笑状態
			}

			// 宝箱は無視
			if (isTreasure == false)
			{
				if (_blowAway)
				{
					if (motionparam._blow_away.IsNullOrEmpty() == false)
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._blow_away);
					}
				}
				if (_cyclone)
				{
					if (motionparam._rise.IsNullOrEmpty() == false)
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._rise);
					}
					if (motionparam._fall.IsNullOrEmpty() == false)
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._fall);
					}
				}
				if (_knockout)
				{
					if (motionparam._knockout.IsNullOrEmpty() == false)
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._knockout);
					}
				}
			}
		}

		// Enemies request appearance clips and, for a revive boss body (not its mount), one live
		// and one hero summon clip, the hero clip using spd_ for riders.
		if (motionType == CharaType.Enemy)
		{
			if (motionparam._appear.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._appear);
			}
			if (motionparam._boss_appear.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._boss_appear);
			}
			if (param.IsReviveBoss())
			{
				if (isOther == false)
				{
					LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon01_live");
					if (jobType.IsRider())
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + "spd_summon01_hero");
					}
					else
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon01_hero");
					}
				}
			}
		}
		else
		{
			// Every non-enemy body requests two summon clips, hero or live by isHero and spd_ or
			// atk_ for heroes by rider status. The win clip follows gender: any gender other than
			// Male takes the female clip.
			if (isOther == false)
			{
				if (param.isHero)
				{
					if (jobType.IsRider())
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + "spd_summon01_hero");
						LoadObject(typeof(AnimationClip), filePath, fileHead + "spd_summon02_hero");
					}
					else
					{
						LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon01_hero");
						LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon02_hero");
					}
				}
				else
				{
					LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon01_live");
					LoadObject(typeof(AnimationClip), filePath, fileHead + "atk_summon02_live");
				}
			}
			if (param.genderType == GenderType.Male)
			{
				if (motionparam._win_male.IsNullOrEmpty() == false)
				{
					LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._win_male);
				}
			}
			else
			{
				if (motionparam._win_female.IsNullOrEmpty() == false)
				{
					LoadObject(typeof(AnimationClip), filePath, fileHead + motionparam._win_female);
				}
			}
		}

		// Each ability effect's skill motion is resolved against this character's job and weapon
		// type, so the same skill id can map to different clips for different characters.
		foreach (var сurrentAbilityInfo in param.AbilityInfos)
		{
			foreach (var ability in сurrentAbilityInfo.Param.Effects)
			{
				if (ability == null)
				{
					continue;
				}
				// A derived ability loads the motions of its DeriveAbilityMax linked abilities in
				// place of its own motion. Linked ids that are not found are skipped.
				if (ability.ability_effect_type.IsDerive())
				{
					// 派生スキルは除外
					for (int i = 0; i < CharaAbility.DeriveAbilityMax; i++)
					{
						var skillID = CharaAbility.GetDeriveAbilityID(ability, i);
						var ablity = DataManager.ability.GetAbility(skillID);
						if (ablity != null)
						{
							foreach (var effect in ablity.Effects)
							{
								if (effect == null) {
									continue;
								}
								LoadSkill(effect.motion, jobType, param.weaponType, filePath, fileHead);
							}
						}
					}
				}
				else
				{
					LoadSkill(ability.motion, jobType, param.weaponType, filePath, fileHead);
				}
			}
		}

		// AIリストに登録されたパターンすべて確認
		if (param.aiPatterns != null)
		{
			// Pattern ids of zero or below are treated as empty slots. Each AI state's motion goes
			// through the same LoadSkill path as abilities, so skills used only by the AI are also
			// requested.
			foreach (var pattern_id in param.aiPatterns)
			{
				if (pattern_id > 0)
				{
					var pattern = DataManager.battleAI.GetPattern(pattern_id);
					if (pattern != null)
					{
						var states = pattern.GetListBattleAIState();
						foreach (var state in states)
						{
							if (state == null)
							{
								continue;
							}
							LoadSkill(state.motion, jobType, param.weaponType, filePath, fileHead);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// スキルモーションのロード
	/// </summary>
	/// <param name="skillMotionId">モーションID</param>
	/// <param name="jobType">ジョブタイプ</param>
	/// <param name="weaponType">武器タイプ</param>
	/// <param name="motionPath">ファイルパス</param>
	/// <param name="motionHeader">ファイルヘッダー</param>
	private static void LoadSkill(int skillMotionId, JobType jobType, WeaponType weaponType, string motionPath, string motionHeader)
	{
		// Motion ids of zero or below mean the ability or state has no skill motion.
		if (skillMotionId <= 0)
		{
			return;
		}
		// GetSkill picks the variant for this job and weapon type; when none matches, neither
		// clips nor effects are requested.
		var skill = DataManager.motionlist.GetSkill(skillMotionId, jobType, weaponType);
		if (skill != null)
		{
			foreach (var motion in skill.motion)
			{
				if (motion.IsNullOrEmpty() == false)
				{
					LoadObject(typeof(AnimationClip), motionPath, motionHeader + motion);
				}
			}
			// Effects are requested after the clips on every call for this skill; nothing here
			// records what was already requested.
			LoadSkillEffect(skill);
		}
	}

	/// <summary>
	/// スキルエフェクトのロード
	/// </summary>
	/// <param name="motion">モーションデータ</param>
	private static void LoadSkillEffect(SkillMotionList motion)
	{
		// Effect prefabs come from EffectPath. Blank entries in both effect arrays are skipped,
		// and the bullet and charge effects are single optional names.
		foreach (var effect in motion.effect)
		{
			if (effect.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(GameObject), EffectPath, effect);
			}
		}
		foreach (var effect in motion.logic_effect)
		{
			if (effect.IsNullOrEmpty() == false)
			{
				LoadObject(typeof(GameObject), EffectPath, effect);
			}
		}
		if (motion.bullet_effect.IsNullOrEmpty() == false)
		{
			LoadObject(typeof(GameObject), EffectPath, motion.bullet_effect);
		}
		if (motion.charge_effect.IsNullOrEmpty() == false)
		{
			LoadObject(typeof(GameObject), EffectPath, motion.charge_effect);
		}
	}

	/// <summary>
	/// 武器のロード
	/// </summary>
	/// <param name="weaponid">武器ID</param>
	public static void LoadWeapon(int weaponid)
	{
		if (weaponid > 0)
		{
			// Weapons are requested padded to five digits, matching the {0:D5} lookup in
			// CreateWeapon. Example: id 42 loads and looks up "wac_weapon00042_body".
			var name = string.Format("wac_weapon{0:D5}_body", weaponid);
			LoadObject(typeof(GameObject), WeaponPath, name);
		}
	}

	/// <summary>
	/// オブジェクトのロード
	/// </summary>
	/// <param name="fileType">データタイプ</param>
	/// <param name="filePath">ファイルパス</param>
	/// <param name="fileName">ファイル名</param>
	public static void LoadObject(System.Type fileType, string filePath, string fileName)
	{
		// Every load in this class passes through here with Normal priority and the same two false
		// options, so changing how characters are requested needs changing only this call.
		AssetBundleManager.Instance.LoadRequest(fileType, filePath, fileName, AssetBundleManager.ePriority.Normal, false, false);
	}

	/// <summary>
	/// キャラ生成
	/// </summary>
	/// <param name="type">キャラ種別</param>
	/// <param name="liveParam">戦闘パラメータ</param>
	/// <param name="heroParam">戦闘パラメータ</param>
	/// <param name="name">キャラ名</param>
	/// <param name="x">配置位置X</param>
	/// <param name="z">配置位置Z</param>
	/// <returns></returns>
	public static GameObject CreateCharacter(CharaType type, BattleParam liveParam, BattleParam heroParam, string name, int x, int z)
	{
		CharaBehavior behavior;
		// Grid cell (x, z) is turned into a world position that serves as spawn point, start
		// position and first move target.
		var pos = GroundManager.GetPos(x, z);

		// クラス作成に先に行う必要がある。その処理のあとに移動
		GameObject character = Object.Instantiate(SingletonMonoBehaviour<CharacterManager>.Instance.CharaPrefab, pos, Quaternion.identity) as GameObject;

		character.name = name;
		// キャラクターのコンポーネントをキャラクタープレハブに追加
		behavior = character.AddComponent<CharaBehavior>();
		behavior._type = type;
		// The character starts idle, since its start position and move target both equal the spawn
		// position.
		behavior._startPos = pos;
		behavior._moveTarget = pos;

		// When a live body exists it becomes the active one: its transforms, motion setup and
		// params drive the behavior.
		if (liveParam != null)
		{
			behavior._liveWork = CreateBody(character.transform, type, liveParam);
			behavior._liveWork._body.name = "body_live";
			// Each body's motion events report back to the same behavior.
			behavior._liveWork._event.SetCharaBehavior(behavior);
			behavior._bodyTransform = behavior._liveWork._body;
			behavior._weaponTransform1 = behavior._liveWork._weapon1;
			behavior._weaponTransform2 = behavior._liveWork._weapon2;
			behavior._horseTransform = behavior._liveWork._horse;
			behavior._motion.Initialize(behavior._liveWork);
			behavior._param = liveParam;
		}
		// A hero body is built whenever heroParam is given, but it becomes the active body only
		// when there is no live body; otherwise it is created and then hidden.
		if (heroParam != null)
		{
			behavior._heroWork = CreateBody(character.transform, type, heroParam);
			behavior._heroWork._body.name = "body_hero";
			behavior._heroWork._event.SetCharaBehavior(behavior);
			if (liveParam == null)
			{
				behavior._bodyTransform = behavior._heroWork._body;
				behavior._weaponTransform1 = behavior._heroWork._weapon1;
				behavior._weaponTransform2 = behavior._heroWork._weapon2;
				behavior._horseTransform = behavior._heroWork._horse;
				behavior._motion.Initialize(behavior._heroWork);
				behavior._param = heroParam;
			}
			else
			{
				// 動作モーション側は無効化しておく
				behavior._heroWork._body.gameObject.SetActive(false);
			}
		}

		// The material component is created after both bodies and initialised with the behavior;
		// behavior.Initialize runs last, once _material and all body fields are set.
		var material = character.AddComponent<CharaMaterial>();
		behavior._material = material;
		material.Initialize(behavior);

		behavior.Initialize();

		return character;
	}

	/// <summary>
	/// キャラボディ生成
	/// </summary>
	/// <param name="parent">親</param>
	/// <param name="type">キャラ種別</param>
	/// <param name="param">戦闘パラメータ</param>
	/// <returns>ボディワークデータ</returns>
	public static BodyWork CreateBody(Transform parent, CharaType type, BattleParam param)
	{
		// Fields start cleared so that any step skipped below (no weapon, no mount, no skinned
		// renderer) leaves null or zero.
		var body = new BodyWork();
		body._body = null;
		body._weapon1 = null;
		body._weapon2 = null;
		body._horse = null;
		body._battleParam = param;
		body._radius = 0f;
		body._radiusOrg = 0f;
		body._event = null;

		Transform trans = null;

		///////////////////////////////////////////////
		// ボディのロード
		var modelprefab = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), param.modelName);
		body._body = Object.Instantiate(modelprefab).transform;
		// Uniform scale from modelScale; the radius measurement below sees the scaled size.
		var scale = new Vector3(param.modelScale, param.modelScale, param.modelScale);
		body._body.transform.localScale = scale;
		var bodyanim = body._body.GetComponent<Animation>();
		// Clips are registered before Wait is played. When the entry names a wait clip, the Wait
		// state exists even if the bundle clip is absent, because SetAnimation falls back to a
		// dummy clip.
		SetAnimations(param.motionID, type, bodyanim, param, false, false);
		bodyanim.Play(CharaMotion.GetMotionName(CharaMotionType.Wait));
		trans = body._body;

		///////////////////////////////////////////////
		// 武器ロード
		body._weapon1 = CreateWeapon(param.weaponID);
		if (body._weapon1 != null)
		{
			var node = CharacterFactory.GetMainWeaponNode(type, trans);
			body._weapon1.parent = node;
			body._weapon1.localPosition = Vector3.zero;
			body._weapon1.localScale = Vector3.one;
			body._weapon1.localRotation = Quaternion.identity;
		}
		body._weapon2 = CreateWeapon(param.subWeaponID);
		if (body._weapon2 != null)
		{
			// The sub weapon goes to the opposite hand from the main weapon.
			var node = CharacterFactory.GetSubWeaponNode(type, trans);
			body._weapon2.parent = node;
			body._weapon2.localPosition = Vector3.zero;
			body._weapon2.localScale = Vector3.one;
			body._weapon2.localRotation = Quaternion.identity;
		}
		// ジョブごとの追加モデル
		switch (param.jobType)
		{
			case JobType.Rider:
				{
					var prefab = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), GetHorseModel(param.horseID));
					body._horse = Object.Instantiate(prefab).transform;
					body._horse.parent = trans;
					body._horse.localPosition = Vector3.zero;
					body._horse.localScale = Vector3.one;
					var horseanim = body._horse.GetComponent<Animation>();
					SetAnimations(param.motionID, type, horseanim, param, true, false, "horse"); // 乗っている
					horseanim.Play(CharaMotion.GetMotionName(CharaMotionType.Wait));
				}
				break;
			case JobType.SummonThief:
			case JobType.PointThief:
			case JobType.Thief:
				{
					var prefab = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), GetHorseModel(param.horseID));
					body._horse = Object.Instantiate(prefab).transform;
					body._horse.parent = trans;
					body._horse.localPosition = Vector3.zero;
					body._horse.localScale = Vector3.one;
					var horseanim = body._horse.GetComponent<Animation>();
					SetAnimations(param.motionID, type, horseanim, param, true, true, "treasure"); // 宝箱を運んでいる
					horseanim.Play(CharaMotion.GetMotionName(CharaMotionType.Wait));
				}
				break;
		}

		var obj = body._body.gameObject;
		// Only players are moved to the "Player" layer, including all child objects; other types
		// keep the prefab's layer.
		obj.tag = "Character";
		if (type.IsPlayer())
		{
			obj.SetLayerRecursively(LayerMask.NameToLayer("Player"));
		}

		///////////////////////////////////////////////
		// 半径計算
		// サイズ調整
		var mrenderer = obj.GetComponentInChildren<SkinnedMeshRenderer>();
		if (mrenderer != null)
		{
			var bounds = mrenderer.bounds;
			var ysize = bounds.size.y;
			body._radius = body._radiusOrg = ysize * 0.5f;
		}
		// 大きすぎたら上限値に設定
		if (body._radiusOrg > 0.5f)
		{
			var rate = Mathf.Max(1.0f / (1.0f + (body._radiusOrg - 0.5f)), 0.5f);
			body._radius = Mathf.Min(body._radiusOrg * rate, 1.3f);
		}

		///////////////////////////////////////////////
		// コリジョンの設定
		var rot = 0.55f;
		var height = 0.86f;
		var footHeight = 0.25f;
		var horseHeight = 0.0f;
		if (param.jobType.IsRider()) { horseHeight = 0.15f; }
		if (type.IsEnemy())
		{
			rot = body._radius / param.modelScale;
			height = body._radiusOrg / param.modelScale;
		}
		// コリジョン作成
		var collider = obj.AddComponent<CapsuleCollider>();
		collider.isTrigger = true;
		collider.center = new Vector3(0f, height - footHeight + horseHeight, 0);
		collider.radius = rot;
		collider.height = (height + footHeight + horseHeight) * 2;

		///////////////////////////////////////////////
		// 親に登録
		body._body.parent = parent;
		body._body.localPosition = GroundManager.GetOffsetChara();

		///////////////////////////////////////////////
		// イベント設定
		body._event = obj.AddComponent<CharaMotionEvent>();
		body._event.Initialize(body._weapon1, body._weapon2);

		return body;
	}

	/// <summary>
	/// 武器生成
	/// </summary>
	/// <param name="weaponid">武器ID</param>
	/// <returns>武器モデルインスタンス</returns>
	public static Transform CreateWeapon(int weaponid)
	{
		// Builds the same five-digit name as LoadWeapon. Returns null for ids of zero or below, or
		// when no loaded prefab has that name.
		if (weaponid > 0)
		{
			var name = string.Format("wac_weapon{0:D5}_body", weaponid);
			var prefab = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), name);
			if (prefab != null)
			{
				return Object.Instantiate(prefab).transform;
			}
		}
		return null;
	}

	/// <summary>
	/// アニメーションのセット
	/// </summary>
	/// <param name="motionid">モーションID</param>
	/// <param name="type">キャラ種別</param>
	/// <param name="bodyanim">アニメーションコンポーネント</param>
	/// <param name="param">戦闘パラメータ</param>
	/// <param name="isOther">その他</param>
	/// <param name="otherBoneName">指定の骨格名</param>
	public static void SetAnimations(int motionid, CharaType type, Animation bodyanim, BattleParam param, bool isOther, bool isTreasure, string otherBoneName = null)
	{
		AnimationFileData anim_data = null;
		// motionid must name an existing motion list entry; its fields are read directly below.
		var motionparam = DataManager.motionlist.Get(motionid);
		// ボーンがすべて表示されている状態かどうか
		bodyanim.cullingType = AnimationCullingType.AlwaysAnimate;

		// Path and prefix are built exactly as in LoadMotion, so each lookup here asks for a name
		// LoadMotion requested.
		var bone = isOther ? otherBoneName : motionparam._boneType;
		var filePath = MotionPath + bone + (type.IsPlayer() ? "_r" : "_l");
		var fileHead = bone + (type.IsPlayer() ? "_r-r_" : "_l-l_");

		// モーションの登録
		// 開始時にクリップは登録してしまう
		if (motionparam._wait.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._wait, CharaMotion.GetMotionName(CharaMotionType.Wait), anim_data);
		}
		if (motionparam._waitWarn.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._waitWarn, CharaMotion.GetMotionName(CharaMotionType.WaitWarn), anim_data);
		}
		if (motionparam._walk.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._walk, CharaMotion.GetMotionName(CharaMotionType.Walk), anim_data);
		}
		if (motionparam._walkWarn.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._walkWarn, CharaMotion.GetMotionName(CharaMotionType.WalkWarn), anim_data);
		}
		if (motionparam._atk.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._atk, CharaMotion.GetMotionName(CharaMotionType.Attack), anim_data);
		}
		if (motionparam._shot.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._shot, CharaMotion.GetMotionName(CharaMotionType.Shot), anim_data);
		}
		if (motionparam._guard.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._guard, CharaMotion.GetMotionName(CharaMotionType.Guard), anim_data);
		}
		if (motionparam._stun.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._stun, CharaMotion.GetMotionName(CharaMotionType.Stun), anim_data);
		}
		if (motionparam._collision.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._collision, CharaMotion.GetMotionName(CharaMotionType.ColliHit), anim_data);
		}
		if (motionparam._dmg_s.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._dmg_s, CharaMotion.GetMotionName(CharaMotionType.DamageS), anim_data);
		}
		if (motionparam._dmg_m.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._dmg_m, CharaMotion.GetMotionName(CharaMotionType.DamageM), anim_data);
		}
		if (motionparam._dmg_l.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._dmg_l, CharaMotion.GetMotionName(CharaMotionType.DamageL), anim_data);
		}
		if (motionparam._death.IsNullOrEmpty() == false)
		{
			SetAnimation(bodyanim, filePath, fileHead + motionparam._death, CharaMotion.GetMotionName(CharaMotionType.Dead), anim_data);
		}

		// ジョブ別セットアップ
		var jobType = param.jobType;
		if (jobType.IsRider())
		{
			SetAnimation(bodyanim, filePath, fileHead + "knight_blind01", CharaMotion.GetMotionName(CharaMotionType.Blind), anim_data);			// 商法中
			SetAnimation(bodyanim, filePath, fileHead + "knight_crackup_walk", CharaMotion.GetMotionName(CharaMotionType.Crackup), anim_data);	// 爆笑状態
		}
		else
		{
			if (jobType.IsSpecial() == false)
			{
				SetAnimation(bodyanim, filePath, fileHead + "atk_blind01", CharaMotion.GetMotionName(CharaMotionType.Blind), anim_data);			// 商法中
				SetAnimation(bodyanim, filePath, fileHead + "atk_crackup_walk", CharaMotion.GetMotionName(CharaMotionType.Crackup), anim_data);		// 爆笑状態
			}
			// 特殊
			else
			{
				if (motionparam._wait.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._wait, CharaMotion.GetMotionName(CharaMotionType.Blind), anim_data);
				}
				if (motionparam._walk.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._walk, CharaMotion.GetMotionName(CharaMotionType.Crackup), anim_data);
				}
			}
		}

		// 宝箱は無視
		if (isTreasure == false)
		{
			if (_blowAway)
			{
				if (motionparam._blow_away.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._blow_away, CharaMotion.GetMotionName(CharaMotionType.BlowAway), anim_data);
				}
			}
			if (_cyclone)
			{
				if (motionparam._rise.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._rise, CharaMotion.GetMotionName(CharaMotionType.Rise), anim_data);
				}
				if (motionparam._fall.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._fall, CharaMotion.GetMotionName(CharaMotionType.Fall), anim_data);
				}
			}
			if (_knockout)
			{
				if (motionparam._knockout.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._knockout, CharaMotion.GetMotionName(CharaMotionType.KnockOut), anim_data);
				}
			}
		}

		if (type == CharaType.Enemy)
		{
			if (motionparam._appear.IsNullOrEmpty() == false)
			{
				SetAnimation(bodyanim, filePath, fileHead + motionparam._appear, CharaMotion.GetMotionName(CharaMotionType.EnemyAppear), anim_data);
			}
			if (motionparam._boss_appear.IsNullOrEmpty() == false)
			{
				SetAnimation(bodyanim, filePath, fileHead + motionparam._boss_appear, CharaMotion.GetMotionName(CharaMotionType.BossAppear), anim_data);
			}
		}
		else
		{
			// A non-enemy mount (isOther) gets only a ReviveIn state, and only for heroes, reusing
			// the wait clip. Bodies get ReviveIn and ReviveOut from the summon clips that match
			// isHero and rider status.
			if (isOther)
			{
				if (param.isHero)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._wait, CharaMotion.GetMotionName(CharaMotionType.ReviveIn), anim_data);
				}
			}
			else
			{
				if (param.isHero)
				{
					if (jobType.IsRider())
					{
						SetAnimation(bodyanim, filePath, fileHead + "spd_summon01_hero", CharaMotion.GetMotionName(CharaMotionType.ReviveIn), anim_data);
						SetAnimation(bodyanim, filePath, fileHead + "spd_summon02_hero", CharaMotion.GetMotionName(CharaMotionType.ReviveOut), anim_data);

					}
					else
					{
						SetAnimation(bodyanim, filePath, fileHead + "atk_summon01_hero", CharaMotion.GetMotionName(CharaMotionType.ReviveIn), anim_data);
						SetAnimation(bodyanim, filePath, fileHead + "atk_summon02_hero", CharaMotion.GetMotionName(CharaMotionType.ReviveOut), anim_data);
					}
				}
				else
				{
					SetAnimation(bodyanim, filePath, fileHead + "atk_summon01_live", CharaMotion.GetMotionName(CharaMotionType.ReviveIn), anim_data);
					SetAnimation(bodyanim, filePath, fileHead + "atk_summon02_live", CharaMotion.GetMotionName(CharaMotionType.ReviveOut), anim_data);
				}
			}
			// Any gender other than Male takes the female win clip.
			if (param.genderType == GenderType.Male)
			{
				if (motionparam._win_male.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._win_male, CharaMotion.GetMotionName(CharaMotionType.Win), anim_data);
				}
			}
			else
			{
				if (motionparam._win_female.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, filePath, fileHead + motionparam._win_female, CharaMotion.GetMotionName(CharaMotionType.Win), anim_data);
				}
			}
		}

		// ジョブ別セットアップ
		switch (jobType)
		{
			case JobType.Attacker:
			case JobType.Golem:
				{
					// Attacker combo states are registered only for strong units; Golem combo
					// states always.
					if (param.isStrong || jobType == JobType.Golem)
					{
						if (motionparam._ex1.IsNullOrEmpty() == false)
						{
							SetAnimation(bodyanim, filePath, fileHead + motionparam._ex1, CharaMotion.GetMotionName(CharaMotionType.Combo0), anim_data);
						}
						if (motionparam._ex2.IsNullOrEmpty() == false)
						{
							SetAnimation(bodyanim, filePath, fileHead + motionparam._ex2, CharaMotion.GetMotionName(CharaMotionType.Combo1), anim_data);
						}
						if (motionparam._ex3.IsNullOrEmpty() == false)
						{
							SetAnimation(bodyanim, filePath, fileHead + motionparam._ex3, CharaMotion.GetMotionName(CharaMotionType.Combo2), anim_data);
						}
					}
				}
				break;
			// The ex slots stand for different states per job: riders map ex1 to ex4 to Rush,
			// RushHit, RushKnockback and RiderBackWalk; animals map ex1 to ex3 to run, bite and
			// back walk.
			case JobType.Rider:
				{
					if (motionparam._ex1.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex1, CharaMotion.GetMotionName(CharaMotionType.Rush), anim_data);
					}
					if (motionparam._ex2.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex2, CharaMotion.GetMotionName(CharaMotionType.RushHit), anim_data);
					}
					if (motionparam._ex3.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex3, CharaMotion.GetMotionName(CharaMotionType.RushKnockback), anim_data);
					}
					if (motionparam._ex4.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex4, CharaMotion.GetMotionName(CharaMotionType.RiderBackWalk), anim_data);
					}
				}
				break;
			case JobType.Animal:
				{
					if (motionparam._ex1.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex1, CharaMotion.GetMotionName(CharaMotionType.AnimalRun), anim_data);
					}
					if (motionparam._ex2.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex2, CharaMotion.GetMotionName(CharaMotionType.AnimalBite), anim_data);
					}
					if (motionparam._ex3.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._ex3, CharaMotion.GetMotionName(CharaMotionType.AnimalBackWalk), anim_data);
					}
				}
				break;
		}

		// アビリティ
		foreach (var сurrentAbilityInfo in param.AbilityInfos)
		{
			foreach (var ability in сurrentAbilityInfo.Param.Effects)
			{
				if (ability == null)
				{
					continue;
				}
				if (ability.ability_effect_type == AbilitySkillType.Rush)
				{
					if (ability.motion > 0)
					{
						// The first clip of the rush skill serves both Rush and RushHit, and the
						// small damage clip serves as RushKnockback. A missing skill entry is
						// skipped.
						var rush = DataManager.motionlist.GetSkill(ability.motion, jobType, param.weaponType);
						if (rush != null && rush.motion[0].IsNullOrEmpty() == false)
						{
							SetAnimation(bodyanim, filePath, fileHead + rush.motion[0], CharaMotion.GetMotionName(CharaMotionType.Rush), anim_data);
							SetAnimation(bodyanim, filePath, fileHead + rush.motion[0], CharaMotion.GetMotionName(CharaMotionType.RushHit), anim_data);
						}
					}
					if (motionparam._dmg_s.IsNullOrEmpty() == false)
					{
						SetAnimation(bodyanim, filePath, fileHead + motionparam._dmg_s, CharaMotion.GetMotionName(CharaMotionType.RushKnockback), anim_data);
					}
				}
				else if (ability.ability_effect_type.IsDerive())
				{
					// 派生スキルは除外
					for (int i = 0; i < CharaAbility.DeriveAbilityMax; i++)
					{
						var skillID = CharaAbility.GetDeriveAbilityID(ability, i);
						var ablity = DataManager.ability.GetAbility(skillID);
						if (ablity != null)
						{
							foreach (var effect in ablity.Effects)
							{
								if (effect == null) {
									continue;
								}
								SetSkillAnimation(effect.motion, jobType, param.weaponType, filePath, fileHead, bodyanim, anim_data);
							}
						}
					}
				}
				else
				{
					SetSkillAnimation(ability.motion, jobType, param.weaponType, filePath, fileHead, bodyanim, anim_data);
				}
			}
		}

		// AIリストに登録されたパターンすべて確認
		// スキルを行う可能性があるキャラクター
		if (param.aiPatterns != null)
		{
			foreach (var pattern_id in param.aiPatterns)
			{
				if (pattern_id > 0)
				{
					var pattern = DataManager.battleAI.GetPattern(pattern_id);
					if (pattern != null)
					{
						var states = pattern.GetListBattleAIState();
						foreach (var state in states)
						{
							if (state == null)
							{
								continue;
							}
							// AI-pattern skills are registered with the same per-job lookup as
							// abilities, so any skill state an AI pattern lists is added to this
							// Animation.
							SetSkillAnimation(state.motion, jobType, param.weaponType, filePath, fileHead, bodyanim, anim_data);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Registers each clip of a skill under its own clip name without the bone prefix, so skills
	/// are played by the names stored in the skill motion list. Motion ids of zero or below and
	/// skills with no match for the job and weapon type add nothing.
	/// </summary>
	private static void SetSkillAnimation(int skillMotionId, JobType jobType, WeaponType weaponType, string motionPath, string motionHeader, Animation bodyanim, AnimationFileData anim_data)
	{
		if (skillMotionId <= 0)
		{
			return;
		}
		var skill = DataManager.motionlist.GetSkill(skillMotionId, jobType, weaponType);
		if (skill != null)
		{
			foreach (var motion in skill.motion)
			{
				if (motion.IsNullOrEmpty() == false)
				{
					SetAnimation(bodyanim, motionPath, motionHeader + motion, motion, anim_data);
				}
			}
		}
	}
	/// <summary>
	/// Looks the clip up by file name and bundle path and adds it under the given state name. When
	/// none is found the Resources clip "Motion/dummy" is added in its place, so the state name
	/// exists either way.
	/// </summary>
	public static void SetAnimation(Animation anim, string path, string file, string name, AnimationFileData anim_data = null)
	{
		var clip = (AnimationClip)AssetBundleManager.Instance.GetObject(typeof(AnimationClip), file, path);
		if (clip != null)
		{
			anim.AddClip(clip, name);
		}
		else
		{
			clip = (AnimationClip)Resources.Load("Motion/dummy");
			anim.AddClip(clip, name);
		}
	}

	/// <summary>
	/// モーションを取得
	/// </summary>
	/// <param name="weaponid">武器ID</param>
	/// <returns></returns>
	public static int GetMotionID(int weaponid, JobType jobType)
	{
		// When the weapon id has no entry the fixed motion 20002 is returned; otherwise the
		// weapon's type chooses the motion for the given job.
		int motionid = 20002;	// デフォルト : 剣士
		var weapon = DataManager.weapon.get(weaponid);
		if (weapon != null)
		{
			motionid = weapon.type.GetMotionID(jobType);
		}
		return motionid;
	}

	/// <summary>
	/// 馬アセットを取得
	/// </summary>
	/// <param name="id">ID</param>
	/// <returns>モデル名</returns>
	public static string GetHorseModel(int id)
	{
		// Returns null when the horse id has no entry; the result goes straight to LoadObject and
		// GetObject as a model name.
		var horse = DataManager.other.GetHorse(id);
		if (horse != null)
		{
			return horse.model_name;
		}
		return null;
	}

	/// <summary>
	/// メイン武器ノードを取得
	/// </summary>
	/// <param name="type">キャラ種別</param>
	/// <param name="trans">ボディのトランスフォーム</param>
	/// <returns></returns>
	public static Transform GetMainWeaponNode(CharaType type, Transform trans)
	{
		// The pattern is a case-insensitive regex anchored only at the end, so any node whose name
		// ends in "r_weapon_pos" matches, for example "Bip_r_weapon_pos". Players hold the main
		// weapon in the right node, others in the left.
		var match_str = (type.IsPlayer() ? "r_weapon_pos$" : "l_weapon_pos$");	// 右手or左手
		var node = GetNodeFromName(match_str, trans);
		return node;
	}
	/// <summary>
	/// サブ武器ノードを取得
	/// </summary>
	/// <param name="type">キャラ種別</param>
	/// <param name="trans">ボディのトランスフォーム</param>
	/// <returns></returns>
	public static Transform GetSubWeaponNode(CharaType type, Transform trans)
	{
		// Mirror of the main node: the sub weapon goes left for players and right for everyone
		// else.
		var match_str = (type.IsPlayer() ? "l_weapon_pos$" : "r_weapon_pos$");	// 右手or左手
		var node = GetNodeFromName(match_str, trans);
		return node;
	}
	/// <summary>
	/// ツリーから指定したノードを検索する
	/// </summary>
	/// <param name="match_str"></param>
	/// <param name="trans"></param>
	/// <returns></returns>
	public static Transform GetNodeFromName(string match_str, Transform trans)
	{
		// Depth-first pre-order search: the node itself is tested first, then each child subtree
		// in index order, and the first match is returned. Returns null when nothing in the tree
		// matches.
		Transform ret = null;
		var ismatch = System.Text.RegularExpressions.Regex.IsMatch(trans.name, match_str, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		if (ismatch)
		{
			ret = trans;
		}
		if (ret == null)
		{
			var max = trans.childCount;
			for (int i = 0; i < max; ++i)
			{
				var child = trans.GetChild(i);
				ret = GetNodeFromName(match_str, child);
				if (ret != null)
				{
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// ボディデータ
	/// </summary>
	public struct BodyWork
	{
		/// <summary>
		/// BodyWork is a struct, so CreateBody hands back a copy; the Transform and component
		/// references inside it still point at the same scene objects.
		/// </summary>
		public Transform _body;				// ボディトランスフォーム
		public Transform _weapon1;			// 武器1のトランスフォーム
		public Transform _weapon2;			// 武器2のトランスフォーム
		public Transform _horse;			// 乗馬のトランスフォーム
		public BattleParam _battleParam;	// 戦闘パラメータ
		/// <summary>
		/// CreateBody stores the capped value in _radius and the raw half height in _radiusOrg;
		/// enemy capsule heights are derived from _radiusOrg.
		/// </summary>
		public float _radius;				// 半径
		public float _radiusOrg;			// オリジナル半径
		public CharaMotionEvent _event;		// イベント
	}
}
