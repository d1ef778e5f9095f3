/*
 * Holds cue name strings, default volumes and voice index enums. Only the string values matter
 * when a sound plays, so renaming a constant keeps the same cue, while editing a value changes
 * which cue is looked up. An SE value that does not name a cue in the "SE" sheet makes
 * SePlayer.PlaySE return null without any error.
 */
using UnityEngine;

public class SoundConstants
{

#region const string
    /// <summary>
    /// Each value must equal the cue's stored name exactly, including its spelling.
    /// </summary>
    public const string kSEFix = "SE_FIX";
    public const string kSECancel = "SE_CANCEL";
    public const string kSECannotTouch = "SE_CANNOT_TOUCH";
    public const string kSEBattleStart = "SE_BATTLE_START";
	public const string kSEResultBonus = "SE_RESULT_BONUS";
	public const string kSEMoneyCount = "SE_MONEY_COUNT";
	public const string kJingleLevelUp = "JINGLE_LEVEL_UP";
	public const string kJinglePlayerLevelUp = "JINGLE_PLAYER_LEVEL_UP";
	public const string kJingleCharaLevelUp = "JINGLE_CHARA_LEVEL_UP";


	public const string kSEBattleArrowShot01 = "SE_BATTLE_ARROW_SHOT_01";
	public const string kSEBattleArrowShot02 = "SE_BATTLE_ARROW_SHOT_02";
	public const string kSEBattleAttack01 = "SE_BATTLE_ATTACK_01";
	public const string kSEBattleDamage01 = "SE_BATTLE_DAMAGE_01";
	public const string kSEBattleSummonPower = "SE_BATTLE_SUMMON_POWER";
	public const string kSEBattleWaveCutin = "SE_BATTLE_WAVE_CUTIN";
	public const string kSEBattleZangeki01 = "SE_BATTLE_ZANGEKI_01";
	public const string kSEDramaCut01 = "SE_DRAMA_CUT_01";
	public const string kSEDramaCut02 = "SE_DRAMA_CUT_02";
	public const string kSEDramaFlame01 = "SE_DRAMA_FLAME_01";
	public const string kSEDramaHit01 = "SE_DRAMA_HIT_01";
	public const string kSEDramaShot01 = "SE_DRAMA_SHOT_01";
	public const string kSEGacha01 = "SE_GACHA_01";
	public const string kSEWeapon = "SE_WEAPON";

	public const string kSEBattleBossCutin = "SE_BATTLE_BOSS_CUTIN";
	public const string kSEMusouCharge = "SE_MUSOU_CHARGE";
	public const string kSEMusouLeaser = "SE_MUSOU_LEASER";
	public const string kSEMusouLeaserLarge = "SE_MUSOU_LEASER_LARGE";
	public const string kJingleRevenentQuest = "JINGLE_REVENENT_QUEST";
	public const string kJingleItemGetOpen = "JINGLE_ITEM_GET_OPEN";
	public const string kSEBattleGuard = "SE_BATTLE_GUARD";
	public const string kSEBattleRifleShot01 = "SE_BATTLE_RIFLE_SHOT_01";
	public const string kSEBattleRifleShot02 = "SE_BATTLE_RIFLE_SHOT_02";
	public const string kSEComposition = "SE_COMPOSITION";
	public const string kSETimeDrive = "SE_TIME_DRIVE";
	public const string kSEWeapon02 = "SE_WEAPON_02";
	
	public const string kSEBattleExpUp = "SE_BATTLE_EXP_UP";
	public const string kSEDramaRain = "SE_DRAMA_RAIN";
	public const string kSEBattelEnemyFix = "SE_BATTEL_ENEMY_FIX";
	public const string kSEBattleCancel = "SE_BATTLE_CANCEL";
	public const string kSEBattleGroundFix = "SE_BATTLE_GROUND_FIX";
	public const string kSEBattleSelect = "SE_BATTLE_SELECT";
public const string kSEBattleChainAttacker = "SE_BATTLE_CHAIN_ATTACKER";
public const string kSEBattleChainRider = "SE_BATTLE_CHAIN_RIDER";
public const string kSEBattleChainShooter = "SE_BATTLE_CHAIN_SHOOTER";
public const string kSEBattleEnergyAppear = "SE_BATTLE_ENERGY_APPEAR";
public const string kSEBattleEnergyToRevive = "SE_BATTLE_ENERGY_TO_REVIVE";
public const string kSEBattleReviveFlick = "SE_BATTLE_REVIVE_FLICK";
public const string kSEBattleSupportReviveFlick = "SE_BATTLE_SUPPORT_REVIVE_FLICK";
public const string kSEBattleReviveOk = "SE_BATTLE_REVIVE_OK";
public const string kSEBattleReviveUp = "SE_BATTLE_REVIVE_UP";
public const string kSEBattleSecretOk = "SE_BATTLE_SECRET_OK";
public const string kSEBattleSecretActivate = "SE_BATTLE_SECRET_ACTIVATE";
public const string kSEBattleSecretNameEngoku = "SE_BATTLE_SECRET_NAME_ENGOKU";
public const string kSEBattleSecretNameGoran = "SE_BATTLE_SECRET_NAME_GORAN";
public const string kSEBattleSecretNameSaiki = "SE_BATTLE_SECRET_NAME_SAIKI";
public const string kSEBattleSecretNameShiden = "SE_BATTLE_SECRET_NAME_SHIDEN";
public const string kSEBattleSecretNameJiai = "SE_BATTLE_SECRET_NAME_JIAI";
public const string kSEBattleSecretNameSyukufuku = "SE_BATTLE_SECRET_NAME_SYUKUFUKU";
public const string kSEBattleSecretNameMeikai = "SE_BATTLE_SECRET_NAME_MEIKAI";
public const string kSEBattleBossAppear = "SE_BATTLE_BOSS_APPEAR";



public const string kSEAbilityEffect = "SE_ABILITY_EFFECT";
public const string kSEAbilityName = "SE_ABILITY_NAME";
public const string kSEBatlleRouletteHit = "SE_BATLLE_ROULETTE_HIT";
public const string kSEBattleExplosion = "SE_BATTLE_EXPLOSION";
public const string kSEBattleRouletteIn = "SE_BATTLE_ROULETTE_IN";
public const string kSEBattleRouletteRound = "SE_BATTLE_ROULETTE_ROUND";
public const string kSEBattleRouletteStop = "SE_BATTLE_ROULETTE_STOP";
public const string kSEBattleRouletteTap = "SE_BATTLE_ROULETTE_TAP";
public const string kSEBattleSecretKorin = "SE_BATTLE_SECRET_KORIN";
public const string kSEEnemyRockBroken = "SE_ENEMY_ROCK_BROKEN";
public const string kSEEnemyRockHit = "SE_ENEMY_ROCK_HIT";
public const string kSEMusouSwordBeam = "SE_MUSOU_SWORD_BEAM";
public const string kSEMusouTatsumaki = "SE_MUSOU_TATSUMAKI";

public const string kSEAbilityGet = "SE_ABILITY_GET";
public const string kSEBossCharaGet = "SE_BOSS_CHARA_GET";
public const string kSEFragmentCountUp = "SE_FRAGMENT_COUNT_UP";
public const string kSEFriendshipLevelUp = "SE_FRIENDSHIP_LEVEL_UP";
public const string kSEFriendshipUp = "SE_FRIENDSHIP_UP";
public const string kSEHanyouTouch04 = "SE_HANYOU_TOUCH_04";
public const string kSEGacha03 = "SE_GACHA_03";
public const string kSEGacha02 = "SE_GACHA_02";
public const string kSEOp = "SE_OP";
public const string kSEBattleBossFinish = "SE_BATTLE_BOSS_FINISH";
public const string kSEQuestClearNextPanel = "SE_QUEST_CLEAR_NEXT_PANEL";
public const string kSEQuestClearPanelOpen = "SE_QUEST_CLEAR_PANEL_OPEN";
public const string kSEQuestClearText = "SE_QUEST_CLEAR_TEXT";
public const string kSEQuestClearWindow = "SE_QUEST_CLEAR_WINDOW";
public const string kSEQuestClear = "SE_QUEST_CLEAR";
public const string kSEQuestClearLast = "SE_QUEST_CLEAR_LAST";
public const string kSEHanyouGet03 = "SE_HANYOU_GET_03";
public const string kSEQuestTitle = "SE_QUEST_TITLE";
public const string kSEHanyouGet02 = "SE_HANYOU_GET_02";
public const string kSESrank = "SE_SRANK";
public const string kSEChainClrar = "SE_CHAIN_CLRAR";
public const string kSEChainNext = "SE_CHAIN_NEXT";
public const string kSEChainOpen = "SE_CHAIN_OPEN";
public const string kSEGbtTreasure = "SE_GBT_TREASURE";
public const string kSEGbtBattle1st = "SE_GBT_BATTLE_1ST";
public const string kSEGbtBattleLose = "SE_GBT_BATTLE_LOSE";
public const string kSEGbtBattleRestart = "SE_GBT_BATTLE_RESTART";
public const string kSEGbtBattleStart = "SE_GBT_BATTLE_START";
public const string kSEGbtBattleWin = "SE_GBT_BATTLE_WIN";
public const string kJingleGbtClear = "JINGLE_GBT_CLEAR";
public const string kSEGbtDiceStop = "SE_GBT_DICE_STOP";
public const string kSEGbtDiceThrow = "SE_GBT_DICE_THROW";
public const string kSEGbtEnemyBlow = "SE_GBT_ENEMY_BLOW";
public const string kSEGbtLanding = "SE_GBT_LANDING";
public const string kSEGbtLvDown = "SE_GBT_LV_DOWN";
public const string kSEGbtLvUp = "SE_GBT_LV_UP";
public const string kJingleGbtResultReward = "JINGLE_GBT_RESULT_REWARD";
public const string kSEGbtResultShine01 = "SE_GBT_RESULT_SHINE_01";
public const string kSEGbtResultShineGrow = "SE_GBT_RESULT_SHINE_GROW";
public const string kSEGbtRouletteStop = "SE_GBT_ROULETTE_STOP";
public const string kSEGbtStart = "SE_GBT_START";
public const string kSEGbtResultWhiteout = "SE_GBT_RESULT_WHITEOUT";
public const string kSEGbtResultLvup = "SE_GBT_RESULT_LVUP";
public const string kSEGbtTreasureCount = "SE_GBT_TREASURE_COUNT";
public const string kSEBattleXmasShot = "SE_BATTLE_XMAS_SHOT";
public const string kSEBattleXmasHit = "SE_BATTLE_XMAS_HIT";
public const string kSESecretPress = "SE_SECRET_PRESS";
public const string kSESecretFlick = "SE_SECRET_FLICK";
public const string kSEBattleShootDragon = "SE_BATTLE_SHOOT_DRAGON";
public const string kSEBattleSpearIntercept = "SE_BATTLE_SPEAR_INTERCEPT";
public const string kSEBattleSpearLotation = "SE_BATTLE_SPEAR_LOTATION";
public const string kSEBattleSpearAttack = "SE_BATTLE_SPEAR_ATTACK";

/// <summary>
/// If a value is passed to BgmPlayer.Play, BGM_TITLE becomes the files BGM/BGM_TITLE.acb and .awb
/// and is also used as the cue sheet and cue name. Several names differ from their values, such as
/// kBGMShop holding BGM_QUIZ, so search by value.
/// </summary>
public const string kBGMTitle = "BGM_TITLE";
public const string kBGMHome = "BGM_HOME";
public const string kBGMField01 = "BGM_FIELD_01";
public const string kBGMTansaku = "BGM_FIELD_02";
public const string kBGMGadgetMenu = "BGM_MENU";
/// <summary>
/// The lower-case part of this value is kept in the file paths built from it.
/// </summary>
public const string kBGMTimeDrive = "BGM_EVENT_field";
public const string kBGMQuest01 = "BGM_QUEST_01";
public const string kBGMQuest02 = "BGM_QUEST_02";
public const string kBGMQuest03 = "BGM_QUEST_03";
public const string kBGMQuest04 = "BGM_QUEST_04";
public const string kBGMQuest05 = "BGM_QUEST_05";
public const string kBGMQuest06 = "BGM_QUEST_06";
public const string kBGMBattle = "BGM_BATTLE_01";
public const string kBGMWin = "BGM_WIN";
public const string kBGMShop = "BGM_QUIZ";
public const string kBGMGreatBattle = "BGM_GBT";
public const string kBGMEnd = "BGM_SCENARIOEND_02";
#endregion

	/// <summary>
	/// Through SetUserBGMVolume, a value of 0.5 would scale a playback requested at 0.8 to 0.4.
	/// </summary>
	public const float kDefVolBGM = 0.5f;
	public const float kDefVolSE = 0.5f;
	public const float kDefVolVoice = 0.5f;

	/// <summary>
	/// none is -1, so title is 0 and each later member counts up by one. character_9 is 55, not 9,
	/// and inserting a member shifts every value after it.
	/// </summary>
	public enum RewriterVoice {
		none = -1,
		title,
		birthday,
		din_invite,
		din_fav,
		din_like,
		din_normal,
		din_bad,
		btl_str_1,
		btl_shout1,
		btl_shout2,
		btl_skill,
		btl_sum,
		btl_finish1,
		btl_finish2,
		btl_finish3,
		friend1,
		friend2,
		friend3,
		greeting_1,
		greeting_2,
		greeting_3,
		greeting_4,
		greeting_5,
		greeting_6,
		murmur_1,
		murmur_2,
		murmur_3,
		murmur_4,
		murmur_5,
		murmur_6,
		character_1,
		character_2,
		character_3,
		character_4,
		character_5,
		home1,
		home2,
		home3,
		home4,
		home5,
		home6,
		home7,
		home8,
		home9,
		home10,
		home11,
		home12,
		city_start1,
		city_start2,
		city_select1,
		city_select2,
		city_finish1,
		city_finish2,
		city_finish3,
		city_meet,
		character_9
	}
		
	/// <summary>
	/// Values run 0 through 4 in declaration order.
	/// </summary>
	public enum RevenantVoice {
		gacha = 0,
		btl_skill,
		btl_shout1,
		btl_shout2,
		btl_finish1,
	}

	/// <summary>
	/// Digits in the names are not the values; for example, menu11 is 5.
	/// </summary>
	public enum ShimatoraVoice {
		title = 0,
		btl_full,
		menu1,
		menu4,
		menu5,
		menu11,
		menu18,
		wep_start,
		wep_result,
		wep_1,
		wep_2,
		wep_3,
		gacha_1,
		gacha_2,
		gacha_3,
	}

	/// <summary>
	/// Values follow declaration order, not the digits in the names: VOICE_0009_dorbetor is 6 and
	/// VOICE_0013_dorbetor is 9. Max is 10, which equals the number of voice members.
	/// </summary>
	public enum DorbetorLogoVoice {
		VOICE_0001_dorbetor = 0,
		VOICE_0002_dorbetor,
		VOICE_0003_dorbetor,
		VOICE_0004_dorbetor,
		VOICE_0005_dorbetor,
		VOICE_0006_dorbetor,
		VOICE_0009_dorbetor,
		VOICE_0011_dorbetor,
		VOICE_0012_dorbetor,
		VOICE_0013_dorbetor,

		Max
	}

}
