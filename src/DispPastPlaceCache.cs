/*
 * Builds, once in the constructor, two display lists for one area's past-mode place screen:
 * landmark entries (star or main icon and pin type) and selectable place entries (mode and boss
 * hero icons). Both lists walk the area's current place ID array, read master place data through
 * DataManager.map and read per-place quest state through the DispQuestInfoCache passed in. Place
 * IDs with no master place info are skipped in both lists. The getters hand out the same list
 * instances that were filled, and nothing in the class rebuilds them after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DispPastPlaceCache
{
    /// <summary>
    /// Both builders read per-place quest lists from this cache; a null list for a place is treated
    /// as that place having no quests.
    /// </summary>
    private DispQuestInfoCache _diQuestInfoCache;

    private List<DispPastPlaceLandmarkInfo> _diLandmarkInfoList = new List<DispPastPlaceLandmarkInfo>();
    private List<DispPastPlaceSelectInfo> _diSelectInfoList = new List<DispPastPlaceSelectInfo>();

    public DispPastPlaceCache(daAreaInfo areaInfo, DispQuestInfoCache diQuestInfoCache)
    {
        _diQuestInfoCache = diQuestInfoCache;

        _diLandmarkInfoList.Clear();
        CreateDispLandmarkInfoList(areaInfo, _diLandmarkInfoList, _diQuestInfoCache);

        _diSelectInfoList.Clear();
        // The select list gets only the area ID and reads master place data itself, so it does not
        // depend on the landmark list built just before.
        CreateDispSelectInfoList(_diSelectInfoList, areaInfo.areaId, _diQuestInfoCache);
    }

    public List<DispPastPlaceLandmarkInfo> GetLandmarkInfoList()
    {
        // Returns the cache's own list, not a copy, so changes made by the caller alter what later
        // callers get.
        return _diLandmarkInfoList;
    }

    public List<DispPastPlaceSelectInfo> GetSelectInfoList()
    {
        return _diSelectInfoList;
    }

    #region ランドマーク情報
    /// <summary>
    /// Appends one landmark entry per place ID, in the order of the area's current place array.
    /// </summary>
    private void CreateDispLandmarkInfoList(daAreaInfo mstAreaInfo, List<DispPastPlaceLandmarkInfo> list, DispQuestInfoCache diQuestInfoCache)
    {
        var dataQuest = DataManager.quest;
        var mainQuestProgressInfo = dataQuest.GetMainQuestProgressInfo();

        var diPlaceInfoList = list;

        var dataMap = DataManager.map;
        var placeCurrent = dataMap.FindPlaceCurrent(mstAreaInfo.areaId);

        var placeID_Array = placeCurrent.place_id;

        foreach (var placeID in placeID_Array)
        {
            // 場所情報
            var mstPlaceInfo = dataMap.FindPlaceInfo(mstAreaInfo.areaId, placeID);
            if (mstPlaceInfo == null)
            {
                continue;
            }

            // 場所の情報
            var diPlaceInfo = new DispPastPlaceLandmarkInfo();
            diPlaceInfo._name = mstPlaceInfo.name;
            diPlaceInfo._placeID = mstPlaceInfo.placeId;

            // May be null when the cache has nothing for this place; both icon checks below handle
            // that case.
            var diQuestList = diQuestInfoCache.GetDiInfoList(placeID);

            // 場所情報 => 開放状態＆★マーク表示情報
            diPlaceInfo._iconmode = CheckPlaceIconInfoMode(mstPlaceInfo, mainQuestProgressInfo, diQuestList);

            // 場所情報 => 開放状態＆種別表示情報
            diPlaceInfo._type = CheckPlaceIconPinType(diQuestList);

            diPlaceInfoList.Add(diPlaceInfo);
        }
    }

    // 場所情報 => ★マークの表示に使用する情報
    private DispPastPlaceLandmarkInfo.IconMode CheckPlaceIconInfoMode(daPlaceInfo mstPlaceInfo, QuestProgressInfo mainQuestProgressInfo, List<DispQuestInfo> diQuestList)
    {
        // メインクエストが進行中か && メインクエストが進行しているエリアID・場所IDが一致する場合はメインクエストアイコン.
        if (DataManager.quest.DoExistMainQuest() && (mstPlaceInfo.areaId == mainQuestProgressInfo.area_id && mstPlaceInfo.placeId == mainQuestProgressInfo.place_id))
        {
            // This check runs first, so the place hosting the running main quest shows the Main
            // icon whatever its S ranks are.
            return DispPastPlaceLandmarkInfo.IconMode.Main;
        }

        // No quest list means no S ranks, so no stars.
        if (diQuestList == null)
        {
            return DispPastPlaceLandmarkInfo.IconMode.SRank0;
        }

        // S評価数を求める
        int sCount = diQuestList.Where(qc => qc._resultRank == QuestCurrent.Rank.S).Count();

        // The star count is the number of S-ranked quests, capped at three: quests ranked S, A, S
        // give sCount 2 and SRank2, and four S results still give SRank3. Locked is never returned
        // by this method.
        if (sCount <= 0)
        {
            return DispPastPlaceLandmarkInfo.IconMode.SRank0;
        }
        else if (sCount == 1)
        {
            return DispPastPlaceLandmarkInfo.IconMode.SRank1;
        }
        else if (sCount == 2)
        {
            return DispPastPlaceLandmarkInfo.IconMode.SRank2;
        }
        return DispPastPlaceLandmarkInfo.IconMode.SRank3;
    }

    // どんなクエスト種が入っているかチェックする
    private DispPastPlaceLandmarkInfo.Type CheckPlaceIconPinType(List<DispQuestInfo> diQuestList)
    {
        // Priority is Main over Boss over Free, and only open quests count: an open Boss quest
        // plus a closed Main quest yields Boss. None is never returned here.
        if (diQuestList == null)
        {
            return DispPastPlaceLandmarkInfo.Type.Free;
        }

        if (diQuestList.Any(qc => qc._isOpen && qc._type == DispQuestInfo.Type.Main))
        {
            return DispPastPlaceLandmarkInfo.Type.Main;
        }

        if (diQuestList.Any(qc => qc._isOpen && qc._type == DispQuestInfo.Type.Boss))
        {
            return DispPastPlaceLandmarkInfo.Type.Boss;
        }

        return DispPastPlaceLandmarkInfo.Type.Free;
    }
    #endregion

    // 場所選択情報を作成する.
    private void CreateDispSelectInfoList(List<DispPastPlaceSelectInfo> placeList, int areaID, DispQuestInfoCache diQuestInfoCache)
    {
        var dataMap = DataManager.map;

        // Filled through ref by GetMainQuestAreaAndPlaceID; the values are only used when that
        // call returns true.
        int mainAreaID = 0;
        int mainPlaceID = 0;

        var isMainExistMainQuest = DataManager.quest.GetMainQuestAreaAndPlaceID(ref mainAreaID, ref mainPlaceID);
        // When the main quest is in this area, its place goes into the list first, as a Main entry
        // ahead of all free places.
        if (isMainExistMainQuest == true && mainAreaID == areaID)
        {
            var mstMainPlaceInfo = dataMap.FindPlaceInfo(areaID, mainPlaceID);

            var dispPlace = new DispPastPlaceSelectInfo();
            dispPlace._mode = DispPastPlaceSelectInfo.Mode.Main;
            dispPlace._name = mstMainPlaceInfo.name;
            dispPlace._placeID = mainPlaceID;
            dispPlace._enable = true;
            placeList.Add(dispPlace);
        }

        var placeCurrent = dataMap.FindPlaceCurrent(areaID);

        var placeIDs = placeCurrent.place_id;
        var diQuestList = new List<DispQuestInfo>();
        for (int i = 0, n = placeIDs.Length; i < n; ++i)
        {
            var placeID = placeIDs[i];

            var mstPlaceInfo = dataMap.FindPlaceInfo(areaID, placeID);
            if (mstPlaceInfo == null)
            {
                continue;
            }

            var dispPlace = new DispPastPlaceSelectInfo();
            dispPlace._name = mstPlaceInfo.name;
            dispPlace._placeID = placeID;
            dispPlace._enable = true;

            // Stays null unless open boss quests are found further down.
            dispPlace._heroArr = null;

            // NOTICE: とりあえず、メインクエストをスルー
            diQuestList = diQuestInfoCache.GetDiInfoList(placeID);
            // A place with no quest list is still listed, keeping the default FreeNone mode and no
            // hero icons.
            if (diQuestList == null)
            {
                placeList.Add(dispPlace);
                continue;
            }

            // Any place whose list holds a Main-type quest, open or not, is left out of the free
            // entries. If the main quest's place is in this area, it was already added above as
            // its Main entry.
            if (diQuestList.Any((p) => p != null && p._type == DispQuestInfo.Type.Main) == true)
            {
                // カット
                continue;
            }

            // ボス戦モードか
            if (IsAnyBossQuest(diQuestList) == true)
            {
                // Boss outranks weapon: a place with both an open boss quest and an open free
                // quest gets FreeBoss.
                dispPlace._mode = DispPastPlaceSelectInfo.Mode.FreeBoss;
            }
            // 武器クエストならそっち
            else if (IsAnyWeaponQuest(diQuestList) == true)
            {
                // Weapon mode is chosen when the place has an open quest of type Free, as
                // IsAnyWeaponQuest checks.
                dispPlace._mode = DispPastPlaceSelectInfo.Mode.FreeWeapon;
            }
            // 開いていない
            else
            {
                // Reached when the place has no open boss quest and no open free quest.
                dispPlace._mode = DispPastPlaceSelectInfo.Mode.FreeNone;
            }

            var diBossQuestList = new List<DispQuestInfo>();
            diBossQuestList.Clear();

            if (diQuestList != null)
            {
                // ボスHEROキャラアイコンを列挙
                foreach (DispQuestInfo diQuestInfo in diQuestList)
                {
                    var info = diQuestInfo;
                    if (info == null)
                    {
                        continue;
                    }

                    if (info._isOpen == false)
                    {
                        continue;
                    }

                    // NOTICE: ボス以外のクエストは省く
                    if (info._type != DispQuestInfo.Type.Boss)
                    {
                        continue;
                    }

                    // 既に登録済みである場合は continue
                    if (diBossQuestList.Exists(p => p._heroOrWeaponID == info._heroOrWeaponID) == true)
                    {
                        continue;
                    }

                    // 入れていく
                    diBossQuestList.Add(info);
                }
            }

            // ボスクエストが存在する場合
            if (diBossQuestList.Count >= 1)
            {
                // The array length equals the number of distinct boss heroes. Each slot is filled
                // from DataManager.hero in the order the quests were met.
                dispPlace._heroArr = new heroCharaParameter[diBossQuestList.Count];
                for (int j = 0; j < diBossQuestList.Count; ++j)
                {
                    DispQuestInfo qinfo = diBossQuestList[j];
                    var chara = DataManager.hero.get(qinfo._heroOrWeaponID);
                    dispPlace._heroArr[j] = chara;
                }
            }

            // 入れていく
            placeList.Add(dispPlace);
        }
    }

    private bool IsAnyBossQuest(List<DispQuestInfo> diQuestList)
    {
        // Null entries and closed quests are ignored.
        return diQuestList.Any((p) => { return p != null && p._isOpen && p._type == DispQuestInfo.Type.Boss; });
    }

    private bool IsAnyWeaponQuest(List<DispQuestInfo> diQuestList)
    {
        // Only open quests of type Free count; a true result gives the FreeWeapon mode.
        return diQuestList.Any((p) => { return p != null && p._isOpen && p._type == DispQuestInfo.Type.Free; });
    }
}
