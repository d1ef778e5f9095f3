/*
 * Plain data shapes for gacha master records: one info entry per gacha id and lottery type holds
 * card lists with rarity and rate, step-keyed lottery groups, and an id-rate table.
 */
using UnityEngine;

public class MstGachaInfo
{
    public int gacha_id;
    public GachaInfo.LotteryType type;
    public MstGachaCardList[] list;
    public MstGachaLotteryGroup[] lottery_group_list;
    public bool ssr_confirm_flag;
    public MstGachaRateInfo[] ssr_table;
}

public class MstGachaRateInfo
{
    public int id;
    public float rate;
}

public class MstGachaLotteryGroup
{
    public int step;
    public MstGachaCardList[] list;
}

public class MstGachaCardList
{
	public int	rarity;
    public float rate;
    public MstGachaCard[] card_ary;
}

public class MstGachaCard
{
	public TreasureKind type;
    public int id;
    public int lv;
	public int	cnt;
}
