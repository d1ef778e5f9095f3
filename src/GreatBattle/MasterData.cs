/*
 * Great battle master records, deserialized into nested plain classes: a Setting with its
 * difficulty list, rewards, token distribution and stir-up notices; board Routes made of Squares
 * with next_ids; dice, items, events grouped by EventInfoList, message lists and level-based
 * corrections. Only BonusBattleLv and Setting carry behaviour: BonusBattleLv builds its display
 * text and Setting reports whether a quest id is set.
 */
namespace GreatBattle
{
    public class MasterData
    {
        /// <summary>
        /// Explicit values fix the integer each member maps to; Square.force_stop holds this type.
        /// </summary>
        public enum StopType
        {
            Normal                  = 0,
            ForceStop               = 1,
            ForceStopOnce           = 2,
        }
        /// <summary>
        /// Type of Item.type, fixed to the integers 0 to 2.
        /// </summary>
        public enum ItemType
        {
            Not                     = 0,
            TokenItem               = 1,
            LifeRecover             = 2,
        }

        /// <summary>
        /// Read by BonusBattleLv; only RetireCount produces display text.
        /// </summary>
        public enum BonusRegulationType
        {
            None                    = 0,
            RetireCount             = 1,
            BattleRegulation        = 2,
        }

        /// <summary>
        /// An id plus a type string, the same shape as Setting.MainReward.
        /// </summary>
        public class EndReward
        {
            public int          id;
            public string       type;
        }
        /// <summary>
        /// One difficulty tier; clear_bonus_battle_lv lists extra bonuses, each with its own
        /// regulation and display text.
        /// </summary>
        public class Difficulty
        {
            public int          difficulty;
            public int          dice_max;
            public int          battle_lv_start;
            public int          battle_lv_max;
            public string       release_message;
            public string       conditions_message;
            public int          conditions_type;
            public int          conditions_value;
            public int          regulation_id;
            public string       play_time;
            public int          clear_base_battle_lv;
            public BonusBattleLv[] clear_bonus_battle_lv;
            public int          indication_score;
            public int          clear_bonus_token;
        }
        public class BonusBattleLv
        {
            public BonusRegulationType regulation_type;
            public int          regulation_id;
            public int          regulation_val;
            public int          bonus;
            
            /// <summary>
            /// Joins the regulation text and the bonus text with three full-width spaces; for
            /// RetireCount with regulation_val 3 and bonus 5 this gives 撤退回数3回以下, the spaces, then
            /// "+   5". When the regulation text is empty, the result begins with the spaces.
            /// </summary>
            public string GetText()
            {
                string regulation = GetBonusRegulationText();
                string param = GetBonusParamText();

                return regulation + "　　　" + param;
            }

            public string GetBonusRegulationText()
            {
                // None, BattleRegulation and any unlisted value fall to the default and yield an
                // empty string.
                switch( regulation_type )
                {
                case BonusRegulationType.RetireCount:     return "撤退回数" + regulation_val + "回以下";
                default:                        return string.Empty;
                }             
            }
            /// <summary>
            /// Puts a plus sign and three ASCII spaces before the bonus, so bonus 20 gives "+
            /// 20".
            /// </summary>
            public string GetBonusParamText()
            {
                return "+" + "   " + bonus;
            }
        }
        public class Dice
        {
            public int          id;
            public int          greatbattle_id;
            public string       name;
        }
        public class Item
        {
            public int          id;
            public int          greatbattle_id;
            public ItemType     type;
            public string       name;
            public string       comment;
        }

        public class TokenReward
        {
            public int          token_id;
            public string       name;
            public TokenRewardData[]   reward_list;
        }

        /// <summary>
        /// One row of a token reward list: token_val alongside a reward type, id and amount, with
        /// pickup_flag as a plain boolean.
        /// </summary>
        public class TokenRewardData
        {
            public int          token_val;
            public string       type;
            public int          id;
            public int          val;
            public bool         pickup_flag;
        }
        /// <summary>
        /// Pairs a level with a value; Setting keeps a list of these.
        /// </summary>
        public class TokenDistributionData
        {
            public int          lv;
            public int          val;
        }

        public class Setting
        {
            public int          greatbattle_id;
            public string       name;
            public string       gadget_img;
            public string       main_img;
            public string       info_img;
            public int          quest_id;
            public int          chapter_id;
            public int          dice_shimatora_id;
            public int          correction_id;
            public Difficulty[]       difficulty_list;
            public int[]        special_ability_list;
            public int          start;
            public int          end;
            public MainReward[] main_reward_list;
            public TokenDistributionData[] token_distribution_list; 
            public StirUpInfo[] stir_up_list;

            /// <summary>
            /// 開催中のクエストが存在するか
            /// </summary>
            public bool DoExistOpening()
            {
                // Only checks that quest_id is nonzero; start and end are not consulted.
                return quest_id != 0;
            }

            public class MainReward
            {
                public int          id;
                public string       type;
            }

            /// <summary>
            /// Notice shown when a battle level is first reached.
            /// </summary>
            public class StirUpInfo
            {
                public int          lv;
                public string       comment;
                public int          id;
                public string       type;
            }
        }
        public class Square
        {
            /// <summary>
            /// Zero is the value this constant names; the class itself never compares against it.
            /// </summary>
            public const int   INVALID_ID = 0;
            
            public int          id;
            public float        x;
            public float        y;
            public int          enemy_id;
            public int          treasure_id;
            public int          event_id;
            public StopType     force_stop;
            public int          quest_id;
            public int          chapter_id;
            /// <summary>
            /// Ids named as next squares; being an array, it lets one square list several or none.
            /// </summary>
            public int[]        next_ids;
            public float        rate;
            public int          dice_num;
            public TreasureType treasure_type;
            public int          cid;
            public string       info;
            public int          help_list_id;
            public int          event_list_id;//マス目イベント用を見る。
        }
        public class Route
        {
            public int          route_id;
            public string       name;
            public Square[]   squares;
        }
        public class ShimatoraMessage
        {
            public string message;
        }
        /// <summary>
        /// Keys a message list by shimatora_id; Setting stores a dice_shimatora_id field.
        /// </summary>
        public class Shimatora
        {
            public int              shimatora_id;
            public ShimatoraMessage[] messages;
        }
        public class Event
        {
            public int              event_id;
            public string           name;
            public string           type;
            public int              revenantType;
            public int              parameterType;
            public float            odds;
            public int              value;
        }
        /// <summary>
        /// Carries only an event_id, the same key field that Event declares; EventInfoList groups
        /// these under event_list_id, which Square.event_list_id also holds.
        /// </summary>
        public class EventInfo
        {
            public int              event_id;
        }
        public class EventInfoList
        {
            public int              event_list_id;
            public EventInfo[]      events;
            public string           name;
        }

        /// <summary>
        /// One level's hp and atk values as floats; Correction collects these under correction_id,
        /// a field Setting also carries.
        /// </summary>
        public class CorrectionData
        {
            public int              lv;
            public float            hp;
            public float            atk;
        }
        public class Correction
        {
            public int              correction_id;
            public string           name;
            public CorrectionData[] corrections;
        }
    }
}
