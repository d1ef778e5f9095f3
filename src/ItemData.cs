/*
 * Item-use kinds and item codes. The codes cluster in ranges: 10 to 20, 200001 to 200004, and
 * 311001 to 311002.
 */
using UnityEngine;

//App互換
public enum ITEMUSE_TYPE {
    USE_STONE,
    USE_STAMINADRINK,
    USE_STAMINADRINK10,
};

public enum ItemCode {
    UNDEFINED = 0,
    MONEY = 10,
    GACHA_COIN = 11,
    SHIMATORA_PT = 12,
    FRAGMENT_ITEM = 13,
    STAMINA_DRINK = 14,
    GACHA_TICKET = 15,
    TOKEN_ITEM = 16,
    STAMINA_DRINK10 = 17,
    SEARCH_TICKET = 18,
    RAID_SKIP = 19,
    VIP_PT = 20,

    /// <summary>
    /// Raid keys are numbered from 200001 upward, with RAID_KEY_MAX at 200004, one past the last
    /// key.
    /// </summary>
    RAID_KEY_01 = 200001,
    RAID_KEY_02 = 200002,
    RAID_KEY_03 = 200003,
    RAID_KEY_MAX = 200004,

    GREATBTL_TICKET_01 = 311001,
    GREATBTL_TICKET_MAX = 311002,

    Max = 311002,
};
