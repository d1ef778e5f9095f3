using UnityEngine;

/// <summary>
/// Values 1 and 2 are unused. The explicit numbers must stay as they are.
/// </summary>
public enum CardType
{
    Chara = 0,          //キャラカード
    CharaReinforce = 3,	//キャラ強化カード
    CharaLimitBreak = 4,//キャラ限界突破カード
};

public enum CardListType
{
    NormList,			//スクロールありのリストタイプ
    SellList,			//スクロールありのリストタイプ(売却対象集計あり)
    PotentialList,		//スクロールありのリストタイプ
    Base,				//素材のセットされていない状態
    Helper,				//補助素材のセットされている状態
    None,				//どのリストでもない
}

/// <summary>
/// MAX is the count of growth kinds (3), so it can size arrays indexed by this enum.
/// </summary>
public enum CharaGrowthType
{
    HP = 0,
    ATK,
    ABILITY,
    MAX
};

public enum CardFlag
{
    Normal,		//通常
    Encount,	//出会い
}
