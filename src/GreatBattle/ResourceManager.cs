/*
 * Resolves the asset names and load paths for the board game screens. Nested string tables hold
 * prefab and effect names, and a lazily created single instance turns those names into loaded
 * GameObjects, animation clips and download lists. Prefab names are relative to Prefab.Dir and
 * effect names to Effect.Dir, both loaded through Unity's Resources, while asset-bundle lookups go
 * through AssetBundleManager by bare name. Motion clips are delegated to ResourceCache, and
 * GetAllMotionAssetNames and AssetTextures produce the name lists the board sequence requests
 * before play starts.
 */
namespace GreatBattle
{
    public class ResourceManager
    {
        /// <summary>
        /// Names here are appended to Dir by GetPrefabFromResouces, so entries with a folder prefix
        /// such as "Effect/" or "RandomEvent/" resolve to subfolders of Dir; the values are
        /// relative names, not full paths.
        /// </summary>
        public static class Prefab
        {
            /// <summary>
            /// Joined to every name loaded through GetPrefabFromResouces, including the fallback
            /// inside GetEffect; the trailing slash matters because the join is plain string
            /// concatenation.
            /// </summary>
            public static readonly string Dir = "2D_WC/Prefab/GreatBattle/";
            public static readonly string MainUI = "Panel_GreatBattle_Main";
            public static readonly string CharacterUI = "GreatBattle_CharaStatus";
            public static readonly string Piece = "GreatBattle_Piece";
            public static readonly string DicePip = "GreatBattle_ShowDicePip";
            public static readonly string DiceRoll = "GreatBattle_DiceRoll";
            public static readonly string SquareBaloon = "gbt_square_baloon";
            public static readonly string GetTokenReward = "GreatBattle_GetItem";

            public static readonly string BeginBattle = "Effect/GreatBattle_Effect_BeginBattle";
            public static readonly string WinBattle = "Effect/GreatBattle_Effect_WinBattle";
            public static readonly string LoseBattle = "Effect/GreatBattle_Effect_LoseBattle";

            public static readonly string StartEffect = "GreatBattle_Start";
            public static readonly string GoalEffect = "GreatBattle_Goal";

            /// <summary>
            /// ボタンタップエフェクト　
            /// </summary>
            public static readonly string ButtonEffect = "Effect/GreatBattle_Effect_Button";

            /// <summary>
            /// 依頼人イベント用エフェクト
            /// </summary>
            public static readonly string IntroEffect = "Effect/GreatBattle_Effect_Intro";

            /// <summary>
            /// 回復マス
            /// </summary>
            public static readonly string EffectRecovery = "Effect/GreatBattle_Effect_Recovery";

            /// <summary>
            /// ステータスアップマス
            /// </summary>
            public static readonly string EffectStatusUp = "Effect/GreatBattle_Effect_StatusUp";

            /// <summary>
            /// ステータスダウンマス
            /// </summary>
            public static readonly string EffectStatusDown = "Effect/GreatBattle_Effect_StatusDown";

            /// <summary>
            /// 宝箱出す時のエフェクト
            /// </summary>
            public static readonly string EffectTreasure = "Effect/GreatBattle_Effect_Treasure";

            /// <summary>
            /// 勝利時の演出
            /// </summary>
            public static readonly string CutinWin = "Effect/GreatBattle_Cutin_Win";

            /// <summary>
            /// 報酬画面用エフェクト
            /// </summary>
            public static readonly string ClearScene = "Effect/GreatBattle_Effect_Clear";

            /// <summary>
            /// ランダムイベント表示
            /// </summary>
            public static readonly string RandomEventHpUp = "RandomEvent/GreatBattle_ShowEvent_HPUp";
            /// <summary>
            /// Each random event kind has its own prefab in the RandomEvent subfolder; the summary
            /// above the first entry applies to the whole group.
            /// </summary>
            public static readonly string RandomEventHpDown = "RandomEvent/GreatBattle_ShowEvent_HPDown";
            public static readonly string RandomEventDice = "RandomEvent/GreatBattle_ShowEvent_Dice"; 
            public static readonly string RandomEventForward = "RandomEvent/GreatBattle_ShowEvent_Forward";
            public static readonly string RandomEventBackward = "RandomEvent/GreatBattle_ShowEvent_Backward";
            public static readonly string RandomEventBattleLevelUp = "RandomEvent/GreatBattle_ShowEvent_BattleLevelUp";
            public static readonly string RandomEventBattleLevelDown = "RandomEvent/GreatBattle_ShowEvent_BattleLevelDown";
            public static readonly string RandomEventEnemyParamUp = "RandomEvent/GreatBattle_ShowEvent_EnemyParamUp";
            public static readonly string RandomEventEnemyParamDown = "RandomEvent/GreatBattle_ShowEvent_EnemyParamDown";
            public static readonly string RandomEventRush = "RandomEvent/GreatBattle_ShowEvent_Rush";
            public static readonly string RandomEventResurrection = "RandomEvent/GreatBattle_ShowEvent_Resurrection";
            public static readonly string RandomEventRevenantForbidden = "RandomEvent/GreatBattle_ShowEvent_RevenantForbidden";
            public static readonly string RandomEventTreasureMultiply = "RandomEvent/GreatBattle_ShowEvent_TreasureMultiply";

            /// <summary>
            /// 決戦レベル変化
            /// </summary>
            public static readonly string GainBattleLevel = "Effect/GreatBattle_Effect_GainBattleLevel";
            /// <summary>
            /// Unlike the effect above it, this name has no subfolder, so through
            /// GetPrefabFromResouces it resolves directly under Dir.
            /// </summary>
            public static readonly string BattleLevelEffect = "GreatBattle_LevelEffect";

            /// <summary>
            /// These square info names carry no folder prefix, so they work equally as a bare
            /// asset-bundle name or as a name relative to Dir.
            /// </summary>
            public static readonly string SquareToken = "gbt_squareinfo_pointtrout";     
            public static readonly string SquareAbility = "gbt_squareinfo_itemname";
            public static readonly string SquareDice = "gbt_squareinfo_diceget";
            public static readonly string SquareHeal = "gbt_squareinfo_hprecovery";

            public static readonly string TokenBonus = "Panel_Remuneration";

            /// <summary>
            /// Builds the grid background name from two ids, each zero-padded to at least two
            /// digits: bgId 3 and glidId 12 give "BackGround/bg03_grid12"; an id of 100 or more
            /// simply widens, so 105 yields "bg105".
            /// </summary>
            public static string BackGroundGlid(int bgId, int glidId) {
                return "BackGround/bg" + bgId.ToString("D2") + "_grid" + (glidId).ToString("D2");
            }
        }

        /// <summary>
        /// Names relative to Dir below; GetEffect tries this folder first and only then falls back
        /// to Prefab.Dir with the same name.
        /// </summary>
        public static class Effect
        {
            public static readonly string Dir = "Effect_WC/Prefab/GreatBattle/";

            public static readonly string MoveLanding = "gbt_eff_move_landing_a";
            public static readonly string EventGetVanish = "gbt_eff_event_get_a";
            public static readonly string CharacterJoyLarge = "gbt_eff_good_large_a";
            public static readonly string BranchText = "gbt_eff_branchtext_a";
            public static readonly string BranchArrow = "gbt_eff_branchpoint_a";
            public static readonly string DiceStopAll = "gbt_eff_dice_spot_all_a";
            public static readonly string SquareArrow = "gbt_tile_arrow_a";
            public static readonly string CharacterFinish = "gbt_eff_finish_a";
            public static readonly string TokenTrail = "gbt_eff_point_get_trail_a";
            public static readonly string TreasureMultiplySquareEffect = "gbt_eff_treasure_multiply_a";
            public static readonly string RandomEventSlot = "gbt_eff_roulette_a";
            public static readonly string RandomEventSlotPanel = "gbt_eff_rouletteelem_a";
        }

        /// <summary>
        /// Name/path pair describing one downloadable asset; both fields default to empty strings
        /// rather than null.
        /// </summary>
        public class AssetBundleFile
        {
            public string name = string.Empty;
            public string path = string.Empty;
        }

        private ResourceManager()
        {
        }

        /// <summary>
        /// Created on the first GetInstance call and never replaced, since nothing here resets it.
        /// </summary>
        private static ResourceManager _instance = null;


        public static ResourceManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ResourceManager();
            }

            return _instance;
        }

        /// <summary>
        /// Looks the object up by bare name in AssetBundleManager; the "as" cast yields null when
        /// the stored object is not a GameObject, so callers must handle null.
        /// </summary>
        public UnityEngine.GameObject GetPrefabFromAssetBundle(string name)
        {
            return AssetBundleManager.Instance.GetObject(typeof(UnityEngine.GameObject), name) as UnityEngine.GameObject;
        }

        /// <summary>
        /// Resources.Load returns null when nothing exists at Prefab.Dir plus name, so a name meant
        /// only for an asset bundle comes back null here.
        /// </summary>
        public UnityEngine.GameObject GetPrefabFromResouces(string name)
        {
            return UnityEngine.Resources.Load<UnityEngine.GameObject>(Prefab.Dir + name);
        }

        /// <summary>
        /// Tries Effect.Dir first and loads from Prefab.Dir only on a null result, so the effect
        /// folder wins when both hold an asset of the same name. Example:
        /// GetEffect(Prefab.BeginBattle), if missing under Effect.Dir, resolves to Prefab.Dir plus
        /// "Effect/GreatBattle_Effect_BeginBattle". Null means neither folder has it.
        /// </summary>
        public UnityEngine.GameObject GetEffect(string name)
        {
            UnityEngine.GameObject obj = GetEffectFromResouces(name);
            if (obj != null)
            {
                return obj;
            }

            return GetPrefabFromResouces(name);
        }

        private UnityEngine.GameObject GetEffectFromAssetBundle(string name)
        {
            return AssetBundleManager.Instance.GetObject(typeof(UnityEngine.GameObject), name) as UnityEngine.GameObject;
        }

        private UnityEngine.GameObject GetEffectFromResouces(string name)
        {
            return UnityEngine.Resources.Load<UnityEngine.GameObject>(Effect.Dir + name);
        }

        /// <summary>
        /// GetMotion and GetCacheMotion differ only in which ResourceCache method they forward to;
        /// the cache object itself is created by the board sequence's resource step.
        /// </summary>
        public UnityEngine.AnimationClip GetMotion(string name, string path)
        {
            return ResourceCache.Instance.GetMotion(name, path);
        }

        public UnityEngine.AnimationClip GetCacheMotion(string name, string path)
        {
            return ResourceCache.Instance.GetCacheMotion(name, path);
        }

        /// <summary>
        /// Collects every motion clip to pre-download as name/path pairs in four groups appended in
        /// order: the GetHumanMotions(true) list with false flags, the GetHumanMotions(false) list
        /// with true flags, the rider list, then the golem list. Nothing is de-duplicated. Each
        /// rider motion yields two entries, human then horse, so lists of 10, 5, 3 and 2 motions
        /// give 10 + 5 + 3×2 + 2 = 23 entries.
        /// </summary>
        public System.Collections.Generic.List<AssetBundleFile> GetAllMotionAssetNames()
        {
            System.Collections.Generic.List<AssetBundleFile> ret = new System.Collections.Generic.List<AssetBundleFile>();
            System.Collections.Generic.List<string> allHumanMotions = CharacterMotionManager.Motion.GetHumanMotions(true);

            // 性別なし
            foreach (string motion in allHumanMotions) {
                ret.Add(
                    new AssetBundleFile() {
                        name = CharacterMotionManager.GetInstance().GetHumanMotionFileName(motion, false),
                        path = CharacterMotionManager.GetInstance().GetHumanMotionPath(false)
                    }
                );
            }

            // 性別からでないもの
            System.Collections.Generic.List<string> allHumanMotionsWithGender = CharacterMotionManager.Motion.GetHumanMotions(false);
            foreach (string motion in allHumanMotionsWithGender) {
                ret.Add(
                    new AssetBundleFile() {
                        name = CharacterMotionManager.GetInstance().GetHumanMotionFileName(motion, true),
                        path = CharacterMotionManager.GetInstance().GetHumanMotionPath(true)
                    }
                );
            }

            System.Collections.Generic.List<string> allRiderMotions = CharacterMotionManager.Motion.GetRiderMotions();
            foreach (string motion in allRiderMotions) {
                // ライダー
                ret.Add(
                    new AssetBundleFile() {
                        name = CharacterMotionManager.GetInstance().GetHumanMotionFileName(motion, true),
                        path = CharacterMotionManager.GetInstance().GetHumanMotionPath(true)
                    }
                );

                ret.Add(
                    new AssetBundleFile() {
                        name = CharacterMotionManager.GetInstance().GetHorseMotionFileName(motion, true),
                        path = CharacterMotionManager.GetInstance().GetHorseMotionPath(true)
                    }
                );
            }

            System.Collections.Generic.List<string> allGolemMotions = CharacterMotionManager.Motion.GetGolemMotions();
            // ゴーレム
            foreach (string motion in allGolemMotions) {
                ret.Add(
                    new AssetBundleFile() {
                        name = CharacterMotionManager.GetInstance().GetGolemMotionFileName(motion, true),
                        path = CharacterMotionManager.GetInstance().GetGolemMotionPath(true)
                    }
                );
            }

            return ret;
        }

        /// <summary>
        /// Rebuilt on every get from the current battle id padded to four digits: id 7 gives
        /// "gbt_0007_start_00" through "gbt_0007_start_03" followed by "gbt_title_0007", five names
        /// in that order. Each get returns a new list, so callers may modify it.
        /// </summary>
        public System.Collections.Generic.List<string> AssetTextures {
            get {
                int greatBattleId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();

                System.Collections.Generic.List<string> ret = new System.Collections.Generic.List<string>();

                ret.Add(string.Format("gbt_{0:D4}_start_00", greatBattleId));
                ret.Add(string.Format("gbt_{0:D4}_start_01", greatBattleId));
                ret.Add(string.Format("gbt_{0:D4}_start_02", greatBattleId));
                ret.Add(string.Format("gbt_{0:D4}_start_03", greatBattleId));
                ret.Add(string.Format("gbt_title_{0:D4}", greatBattleId));

                return ret;
            }
        }
    }
}
