/*
 * Turns one Era gacha's box state into remaining counts per card for display, grouped as SSR, SR
 * and rare. Refresh fetches the three master card lists and calls ProcCardLeft once per group.
 * Each call gets a start index into the box's flat sequence of card slots, where SSR slots come
 * first, SR next and rare last. Refresh then sums the remaining counts per group and overall. It
 * stops early when an input or a list is missing, so later arrays and totals are left unset.
 */
using System.Linq;

/*
表示用のボックス情報

GachaInfoから
表示用のデータを整形
*/
public class DispLotteryEraBoxContents
{
    const int SSR_CARD_TYPE = 4;
    const int START_IDX_SSR = 0;
    /// <summary>
    /// SR slots begin right after the four SSR slots, so slot index 4 is the first SR slot.
    /// </summary>
    const int START_IDX_SR = START_IDX_SSR + SSR_CARD_TYPE;

    public struct Elem
    {
        public JobType _jobtype;
        public int _mainWeaponID;
        public string _name;//表面上の名前。"傭兵_槍"とかではなく。これは表示側で作る
        /// <summary>
        /// Number of copies of this card that have not been drawn yet.
        /// </summary>
        public int _left;
    }

    public int _ssrLeftTotal;
    public int _srLeftTotal;
    public int _rareLeftTotal;
    public int _leftTotal;

    public Elem[] _ssrElemArr { get; private set; }
    public Elem[] _srElemArr { get; private set; }
    public Elem[] _rareElemArr { get; private set; }

    public DispLotteryEraBoxContents()
    {
        
    }

    public void Refresh(GachaInfo gachaInfo)
    {
        if (gachaInfo == null) {
            return;
        }

        GachaBoxInfo boxInfo = gachaInfo.boxinfo;
        if (boxInfo == null) {
            return;
        }
        daGachaInfo dataMgr = DataManager.gachainfo;
        if (dataMgr == null) {
            return;
        }
        MstGachaCardList cardListSSR = dataMgr.FindSSRCardListForBox(gachaInfo.gacha_id, GachaInfo.LotteryType.Era);
        MstGachaCardList cardListSR = dataMgr.FindCardListForBoxByByIdx(gachaInfo.gacha_id, GachaInfo.LotteryType.Era, boxInfo.sr_pack_idx);
        MstGachaCardList cardListRare = dataMgr.FindCardListForBoxByByIdx(gachaInfo.gacha_id, GachaInfo.LotteryType.Era, boxInfo.r_pack_idx);
        if (cardListSSR == null) {
            return;
        }

        int cntTotal = 0;
        // Sized to SSR_CARD_TYPE rather than to card_ary's length; ProcCardLeft writes one entry
        // per card in the list.
        _ssrElemArr = new Elem[SSR_CARD_TYPE];
        MstGachaCard[] cardArrSSR = cardListSSR.card_ary;
        ProcCardLeft(cardArrSSR, boxInfo, START_IDX_SSR, _ssrElemArr);
        _ssrLeftTotal = _ssrElemArr.Select(p => p._left).Sum();
        cntTotal = _ssrLeftTotal;

        if (cardListSR == null) {
            return;
        }

        int srCardNum = 0;
        MstGachaCard[] cardArrSR = cardListSR.card_ary;
        // Counts SR slots, the sum of every card's cnt, not the number of card kinds; this decides
        // where rare slots begin.
        srCardNum = cardArrSR.Select(p => p.cnt).Sum();
        _srElemArr = new Elem[cardArrSR.Length];
        daHero heroDataMgr = DataManager.hero;
        int startIdx = START_IDX_SR;
        ProcCardLeft(cardArrSR, boxInfo, startIdx, _srElemArr);
        _srLeftTotal = _srElemArr.Select(p => p._left).Sum();
        cntTotal += _srLeftTotal;

        if (cardListRare == null) {
            return;
        }
        MstGachaCard[] cardArrRare = cardListRare.card_ary;
        _rareElemArr = new Elem[cardArrRare.Length];
        daHero _heroDataMgr = DataManager.hero;
        // Example: SR cards with cnt 3 and 2 give srCardNum 5, so rare slots start at 4 + 5 = 9.
        startIdx = START_IDX_SR + srCardNum;
        ProcCardLeft(cardArrRare, boxInfo, startIdx, _rareElemArr);
        _rareLeftTotal = _rareElemArr.Select(p => p._left).Sum();
        cntTotal += _rareLeftTotal;

        _leftTotal = cntTotal;
    }

    //cardArrは入ってくる順序で集計する
    void ProcCardLeft(MstGachaCard[] cardArr, GachaBoxInfo boxInfo, int cardIdxStart, Elem[] elemArr)
    {
        daHero heroDataMgr = DataManager.hero;
        // Each card owns cnt consecutive slots starting at cardIdxStart, and every slot not yet
        // drawn adds one to left. Example: a card with cnt 3 on slots 4 to 6, where slot 5 was
        // drawn, gets left 2, and the next card starts at 7.
        for (int i = 0; i < cardArr.Length; i++) {
            MstGachaCard mstCard = cardArr[i];
            int masterID = mstCard.id;
            int cnt = mstCard.cnt;
            int left = 0;
            for (int j = 0; j < cnt; j++) {
                left += boxInfo.DidGetCardByIndex(cardIdxStart) ? 0 : 1;
                cardIdxStart++;
            }

            // Display fields come from the hero master entry for the card's id, and elemArr keeps
            // the same order as cardArr.
            heroCharaParameter hero = heroDataMgr.get(masterID);
            Elem elem = new Elem();
            elem._jobtype = hero.job_type;
            elem._mainWeaponID = hero.main_weapon_id;
            elem._left = left;
            elem._name = hero.TitleName;
            elemArr[i] = elem;
        }
    }
}
