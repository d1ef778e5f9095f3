/*
 * Builds a lookup from gacha ID to display-ready box contents, filled once when the object is
 * constructed. Only Era-type lotteries are kept; null entries and other lottery types are skipped.
 * The constructor runs Refresh, which clears the dictionary and fills a fresh
 * DispLotteryEraBoxContents for each gacha. GetBoxContents then reads the dictionary and returns
 * null for any ID it does not hold.
 */
using System.Collections.Generic;

/*
活動ガチャ/特別ガチャで
ボックス情報を表示するためのキャッシュ
    
GachaInfoの情報をもとにボックス情報を表示するデータに整形
*/
public class DispLotteryCache
{
    //gachaID:DispLotteryEraBoxContents
    Dictionary<int, DispLotteryEraBoxContents> _diInfoBoxContentsHash = new Dictionary<int, DispLotteryEraBoxContents>();

    public DispLotteryCache(GachaInfo[] gachaInfoArr)
    {
        Refresh(gachaInfoArr);
    }

    //指定したIDのガチャ情報を返す
    public DispLotteryEraBoxContents GetBoxContents(int gachaID)
    {
        if (_diInfoBoxContentsHash.ContainsKey(gachaID)) {
            return _diInfoBoxContentsHash[gachaID];
        }
        else {
            return null;
        }
    }

    //キャッシュを更新
    void Refresh(GachaInfo[] gachaInfoArr)
    {
        // Clearing comes first, so a null or empty array leaves the cache empty rather than
        // keeping older entries.
        _diInfoBoxContentsHash.Clear();
        if (gachaInfoArr == null) {
            return;
        }

        for (int i = 0; i < gachaInfoArr.Length; i++) {
            GachaInfo gachaInfo = gachaInfoArr[i];
            if (gachaInfo == null) {
                continue;
            }
            if (gachaInfo.type != GachaInfo.LotteryType.Era) {
                continue;
            }
            DispLotteryEraBoxContents diInfoContent = CreateDiInfoBoxContents(gachaInfo);
            if (diInfoContent == null) {
                continue;
            }
            // Dictionary.Add throws on a duplicate key, so two Era entries with the same gacha_id
            // in one array would throw here.
            _diInfoBoxContentsHash.Add(gachaInfo.gacha_id, diInfoContent);
        }
    }

    //DispLotteryEraBoxContentsを生成
    DispLotteryEraBoxContents CreateDiInfoBoxContents(GachaInfo gachaInfo)
    {
        DispLotteryEraBoxContents diInfoContent = new DispLotteryEraBoxContents();
        diInfoContent.Refresh(gachaInfo);
        return diInfoContent;
    }
}
