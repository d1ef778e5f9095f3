/*
 * Builds and holds the display data for a search map of area 1: the opened places with their world
 * positions, lists that pair every place with the quest currently offered there for each partner,
 * and the partner entries shown for selection. The constructor runs Init, which fills the place
 * cache first, then the live-character, main and limited detail lists, and builds partners last,
 * because partner setup reads those detail lists. Detail entries point at the same
 * DispSearchPlaceInfo objects as the place cache rather than copies. The getters hand out the
 * internal lists themselves, so a caller that changes them changes the cache.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// One entry in partner selection; its _type decides which detail list GetDispPlaceInfoWithQuest
/// returns for it.
/// </summary>
public class DispSearchSelectPartner
{
    public enum Type
    {
        Main,
        Chara,
        Unknown,
        KizunaLimited
    }

    public Type _type = Type.Chara;
    public bool _bComplete = false;
    public int _cid = 0;
    public String _name = null;
    public CharaInfo _liveCharaInfo = null;

    /// <summary>
    /// Copies each field; _liveCharaInfo stays the same CharaInfo object in both instances, and
    /// sharing _name is fine because strings are immutable.
    /// </summary>
    public DispSearchSelectPartner ShallowCopy()
    {
        DispSearchSelectPartner newInst = new DispSearchSelectPartner
        {
            _type = _type,
            _bComplete = _bComplete,
            _cid = _cid,
            _name = _name,
            _liveCharaInfo = _liveCharaInfo
        };
        return newInst;
    }
}

/// <summary>
/// One opened place: its name, ID and world position taken from SearchBgBuilder.
/// </summary>
public class DispSearchPlaceInfo
{
    public Vector3 _wpos = Vector3.zero;
    public String _name = null;
    public int _placeID = 0;

    /// <summary>
    /// All fields are value types or an immutable string, so a field-by-field copy already gives an
    /// independent instance.
    /// </summary>
    public DispSearchPlaceInfo DeepCopy()
    {
        DispSearchPlaceInfo newInst = new DispSearchPlaceInfo
        {
            _wpos = _wpos,
            _name = _name,
            _placeID = _placeID
        };
        return newInst;
    }
}

/// <summary>
/// A place as seen for one partner, together with the quest available there (if any) and its cost.
/// </summary>
public class DispSearchPlaceInfoWithQuest
{
    public enum Type
    {
        None,
        Main,
        Live,
        KizunaLimited
    }

    /// <summary>
    /// Init code assigns the shared cache object here; DeepCopy replaces it with a private copy.
    /// </summary>
    public DispSearchPlaceInfo _info;

    public QuestDigest _qd = null;
    /// <summary>
    /// Filled by RefreshQuestCache4Live or the Init builders; 0 when the place has no quest.
    /// </summary>
    public int _discountedCost = 0;
    public bool _bComplete = false;
    public bool _bNew = false;

    /// <summary>
    /// Copies _info but keeps _qd as the same QuestDigest; _info must be set, or the
    /// _info.DeepCopy() call throws NullReferenceException.
    /// </summary>
    public DispSearchPlaceInfoWithQuest DeepCopy()
    {
        DispSearchPlaceInfoWithQuest newInst = new DispSearchPlaceInfoWithQuest
        {
            _info = _info.DeepCopy(),
            _qd = _qd,
            _discountedCost = _discountedCost,
            _bComplete = _bComplete,
            _bNew = _bNew
        };
        return newInst;
    }

    public Vector3 _wpos
    {
        get { return _info._wpos; }
    }

    public String _name
    {
        get { return _info._name; }
    }

    /// <summary>
    /// -1 stands for no quest at this place.
    /// </summary>
    public int _defaultCost
    {
        get { return _qd != null ? _qd.stamina : -1; }
    }

    public int _placeID
    {
        get { return _info._placeID; }
    }

    /// <summary>
    /// Main quests use their stamina unchanged; others use the smaller of discounted and default
    /// cost, so a rate above 1 can't raise it: stamina 10 with rate 1.5 gives _discountedCost 15,
    /// and this returns 10.
    /// </summary>
    public int _realCost
    {
        get
        {
            if (_qd == null)
            {
                return -1;
            }
            else if (_qd.type == QuestType.Main)
            {
                return _qd.stamina;
            }
            else
            {
                return Mathf.Min(_discountedCost, _defaultCost);
            }
        }
    }

    public bool IsMainType()
    {
        return (_qd != null) && (_qd.type == QuestType.Main);
    }

    /// <summary>
    /// Maps the quest's QuestType onto this class's Type; a null quest or any other QuestType gives
    /// None.
    /// </summary>
    public DispSearchPlaceInfoWithQuest.Type _type
    {
        get
        {
            if (_qd == null)
            {
                return DispSearchPlaceInfoWithQuest.Type.None;
            }
            switch (_qd.type)
            {
                case QuestType.Main:
                    return DispSearchPlaceInfoWithQuest.Type.Main;
                case QuestType.LiveChara:
                    return DispSearchPlaceInfoWithQuest.Type.Live;
                case QuestType.Limited:
                    return DispSearchPlaceInfoWithQuest.Type.KizunaLimited;
            }
            return DispSearchPlaceInfoWithQuest.Type.None;
        }
    }
}

/// <summary>
/// State of the limited-event icon, filled once in InitSelectPartner.
/// </summary>
public class DispSearchLimitedIcon
{
    public bool _isHolding;
    public bool _isComplete;
    public QuestDigest _qd;
}

public class DispSearchCache
{
    /// <summary>
    /// Set in Init to whether the player owns chara ID 11.
    /// </summary>
    public bool _openFortuneTelling { get; private set; }

    /// <summary>
    /// Opened places of area 1, in the order of the area's place_id array.
    /// </summary>
    List<DispSearchPlaceInfo> _diPlaceInfoCache = null;
    List<DispSearchSelectPartner> _diPartnerInfoList = null;
    /// <summary>
    /// Main and KizunaLimited partners are kept apart from _diPartnerInfoList; null means no such
    /// quest.
    /// </summary>
    DispSearchSelectPartner _diPartnerInfoForMain = null;
    DispSearchSelectPartner _diPartnerInfoForKizunaLimited = null;
    DispSearchLimitedIcon _diLimitedIcon = null;

    /// <summary>
    /// Keyed by chara ID; each list has one entry per cached place.
    /// </summary>
    Dictionary<int, List<DispSearchPlaceInfoWithQuest>> _diPlaceInfoDetailForLiveHash = null;
    /// <summary>
    /// Null when there is no main quest in area 1.
    /// </summary>
    List<DispSearchPlaceInfoWithQuest> _diPlaceInfoDetailForMain = null;
    List<DispSearchPlaceInfoWithQuest> _diPlaceInfoDetailForKizunaLimited = null;

    /// <summary>
    /// Being private, it leaves the builder constructor as the only way in from outside, so Init
    /// runs for every instance made elsewhere.
    /// </summary>
    private DispSearchCache()
    {
    }

    public DispSearchCache(SearchBgBuilder bgBuilder)
    {
        Init(bgBuilder);
    }

    public List<DispSearchPlaceInfo> GetDispPlaceInfoList()
    {
        return _diPlaceInfoCache;
    }

    public List<DispSearchSelectPartner> GetDispPartnerInfoList()
    {
        return _diPartnerInfoList;
    }

    /// <summary>
    /// Only Main and KizunaLimited can be missing; any other type reports true without checking the
    /// list.
    /// </summary>
    public bool DoExistPartner(DispSearchSelectPartner.Type e)
    {
        if (e == DispSearchSelectPartner.Type.Main)
        {
            return _diPartnerInfoForMain != null;
        }
        else if (e == DispSearchSelectPartner.Type.KizunaLimited)
        {
            return _diPartnerInfoForKizunaLimited != null;
        }
        return true;
    }

    /// <summary>
    /// Main and KizunaLimited ignore cid; other types look the cid up in _diPartnerInfoList.
    /// </summary>
    public DispSearchSelectPartner GetDispPartnerInfo(DispSearchSelectPartner.Type e, int cid)
    {
        if ((e == DispSearchSelectPartner.Type.Main) || (e == DispSearchSelectPartner.Type.KizunaLimited))
        {
            return GetDispPartnerInfo(e);
        }

        return GetDispPartnerInfo(cid);
    }

    /// <summary>
    /// Returns null for Chara and Unknown, whose entries live in the list.
    /// </summary>
    public DispSearchSelectPartner GetDispPartnerInfo(DispSearchSelectPartner.Type e)
    {
        if (e == DispSearchSelectPartner.Type.Main)
        {
            return _diPartnerInfoForMain;
        }
        else if (e == DispSearchSelectPartner.Type.KizunaLimited)
        {
            return _diPartnerInfoForKizunaLimited;
        }

        return null;
    }

    /// <summary>
    /// Returns the first entry with this cid, or null when none matches; null entries are skipped.
    /// </summary>
    public DispSearchSelectPartner GetDispPartnerInfo(int cid)
    {
        DispSearchSelectPartner retInfo = _diPartnerInfoList.Find(delegate (DispSearchSelectPartner p)
        {
            if (p == null) return false;
            return (p._cid == cid);
        });
        return retInfo;
    }

    public DispSearchLimitedIcon GetDispLimitedIcon()
    {
        return _diLimitedIcon;
    }

    /// <summary>
    /// Looks only at the live-character map; Main and KizunaLimited lists aren't keyed by cid.
    /// </summary>
    public bool DoExistDispPlaceInfoWithQuest(int cid)
    {
        return _diPlaceInfoDetailForLiveHash.ContainsKey(cid);
    }

    /// <summary>
    /// Main and KizunaLimited return their own lists, which may be null; other types use the
    /// partner's cid and get null when the map has no entry.
    /// </summary>
    public List<DispSearchPlaceInfoWithQuest> GetDispPlaceInfoWithQuest(DispSearchSelectPartner diPartner)
    {
        DispSearchSelectPartner.Type e = diPartner._type;
        if (e == DispSearchSelectPartner.Type.Main)
        {
            return _diPlaceInfoDetailForMain;
        }
        else if (e == DispSearchSelectPartner.Type.KizunaLimited)
        {
            return _diPlaceInfoDetailForKizunaLimited;
        }

        int cid = diPartner._cid;
        if (_diPlaceInfoDetailForLiveHash.ContainsKey(cid))
        {
            return _diPlaceInfoDetailForLiveHash[cid];
        }

        return null;
    }

    public List<DispSearchPlaceInfoWithQuest> GetDispPlaceInfoWithQuest(int cid)
    {
        if (_diPlaceInfoDetailForLiveHash.ContainsKey(cid))
        {
            return _diPlaceInfoDetailForLiveHash[cid];
        }
        return null;
    }

    /// <summary>
    /// Searches only the live-character list of cid; null when cid has no list or no entry has this
    /// placeID.
    /// </summary>
    public DispSearchPlaceInfoWithQuest FindDispPlaceInfoWithQuest(int cid, int placeID)
    {
        List<DispSearchPlaceInfoWithQuest> diList = GetDispPlaceInfoWithQuest(cid);
        if (diList != null)
        {
            DispSearchPlaceInfoWithQuest retInfo = diList.Find(delegate (DispSearchPlaceInfoWithQuest p)
            {
                return p._placeID == placeID;
            });
            return retInfo;
        }
        return null;
    }

    /// <summary>
    /// InitPlaceDetailMain puts the quest on just one place, so this finds that entry, or null when
    /// its place isn't among the opened ones.
    /// </summary>
    public DispSearchPlaceInfoWithQuest FindDispMainInfo()
    {
        DispSearchPlaceInfoWithQuest retInfo = null;
        if (_diPlaceInfoDetailForMain != null)
        {
            List<DispSearchPlaceInfoWithQuest> diList = _diPlaceInfoDetailForMain;
            retInfo = diList.Find(delegate (DispSearchPlaceInfoWithQuest p)
            {
                return p._type == DispSearchPlaceInfoWithQuest.Type.Main;
            });
        }

        return retInfo;
    }

    /// <summary>
    /// FindActiveLiveStory stores only LiveChara quests, so the first entry with a quest is where
    /// this chara can be met.
    /// </summary>
    public DispSearchPlaceInfoWithQuest FindDispMeetInfo(int cid)
    {
        DispSearchPlaceInfoWithQuest retInfo = null;
        if (_diPlaceInfoDetailForLiveHash.ContainsKey(cid))
        {
            List<DispSearchPlaceInfoWithQuest> diList = _diPlaceInfoDetailForLiveHash[cid];
            retInfo = diList.Find(delegate (DispSearchPlaceInfoWithQuest p)
            {
                return (p._qd != null);
            });
        }

        return retInfo;
    }

    public DispSearchPlaceInfoWithQuest FindDispKizunaLimitedInfo()
    {
        DispSearchPlaceInfoWithQuest retInfo = null;
        if (_diPlaceInfoDetailForKizunaLimited != null)
        {
            List<DispSearchPlaceInfoWithQuest> diList = _diPlaceInfoDetailForKizunaLimited;
            retInfo = diList.Find(delegate (DispSearchPlaceInfoWithQuest p)
            {
                return (p._type == DispSearchPlaceInfoWithQuest.Type.KizunaLimited);
            });
        }

        return retInfo;
    }

    /// <summary>
    /// Order matters: the detail builders iterate _diPlaceInfoCache, and InitSelectPartner reads
    /// the live map and the limited list built before it.
    /// </summary>
    void Init(SearchBgBuilder bgBuilder)
    {
        daMap dataMap = DataManager.map;
        // Area 1 is fixed here and in the quest lookups further down.
        daAreaInfo areaInfo = dataMap.getArea(1);
        PlaceCurrent currentPlace = dataMap.FindPlaceCurrent(areaInfo.areaId);
        int[] idList = currentPlace.place_id;

        _diPlaceInfoCache = new List<DispSearchPlaceInfo>();
        for (int index = 0; index < idList.Length; index++)
        {
            int placeID = idList[index];
            daPlaceInfo placeInfo = dataMap.FindPlaceInfo(areaInfo.areaId, placeID);

            // During the tutorial every place but place 6 is dropped.
            if (SequenceManager.IsTutorial() && (placeInfo.placeId != 6)) continue;

            //解禁されたpalceのみ
            if (!SearchUtil.IsPlaceOpen(placeInfo)) continue;

            DispSearchPlaceInfo diInfo = new DispSearchPlaceInfo();
            diInfo._name    = placeInfo.name;
            diInfo._placeID = placeID;
            // World position comes from the background builder, so it matches the drawn map.
            diInfo._wpos    = bgBuilder.GetPlacePos(placeID);
            _diPlaceInfoCache.Add(diInfo);
        }

        InitPlaceDetailLive();
        _diPlaceInfoDetailForMain = InitPlaceDetailMain();
        _diPlaceInfoDetailForKizunaLimited = InitPlaceDetailLimited();
        InitSelectPartner();

        CharaInfo fortuneTelling = DataManager.user.player.GetCharaInfoByID(11);
        _openFortuneTelling = (fortuneTelling != null);
    }

    /// <summary>
    /// Main and KizunaLimited partners go into their own fields; the list gets Chara entries for
    /// owned characters, then Unknown entries for unowned ones that have a meet quest.
    /// </summary>
    void InitSelectPartner()
    {
        List<DispSearchSelectPartner> diList = new List<DispSearchSelectPartner>();
        // The list is assigned before it is filled; each Add below lands in _diPartnerInfoList.
        _diPartnerInfoList = diList;

        //メインクエスト用
        if (MapUtil.IsContainMainQuest(1))
        {
            DispSearchSelectPartner diInfo = new DispSearchSelectPartner();
            diInfo._type = DispSearchSelectPartner.Type.Main;
            diInfo._bComplete = false;
            // Both Main and KizunaLimited partners use chara 1 with the hero's name.
            diInfo._cid = 1;
            diInfo._name = DataManager.user.player.heroName;
            diInfo._liveCharaInfo = DataManager.user.player.GetCharaInfoByID(1);
            _diPartnerInfoForMain = diInfo;
        }

        //限定絆クエスト用
        if (IsAnyLimitedQuest())
        {
            DispSearchSelectPartner diInfo = new DispSearchSelectPartner();
            diInfo._type = DispSearchSelectPartner.Type.KizunaLimited;
            diInfo._bComplete = false;
            diInfo._cid = 1;
            diInfo._name = DataManager.user.player.heroName;
            diInfo._liveCharaInfo = DataManager.user.player.GetCharaInfoByID(1);
            _diPartnerInfoForKizunaLimited = diInfo;
        }

        //限定アイコン
        DispSearchLimitedIcon limitedIcon = new DispSearchLimitedIcon();
        _diLimitedIcon = limitedIcon;
        // Three outcomes: no event gives all false; an event with a limited partner is not
        // complete and takes its quest; an event without one counts as complete with no quest.
        if (MapUtil.CheckHoldingLimitedEvent())
        {
            limitedIcon._isHolding = true;
            if (_diPartnerInfoForKizunaLimited != null)
            {
                limitedIcon._isComplete = false;
                DispSearchPlaceInfoWithQuest limitedQuestInfo = FindDispKizunaLimitedInfo();
                // Reads _diPlaceInfoDetailForKizunaLimited built earlier in Init; that list comes
                // from FindActiveLimitedQuest, a separate check from IsAnyLimitedQuest, so the
                // result can be null.
                limitedIcon._qd = ((limitedQuestInfo != null) ? limitedQuestInfo._qd : null);
            }
            else
            {
                //クリア済のため、locked要素はない
                limitedIcon._isComplete = true;
                limitedIcon._qd = null;
            }
        }
        else
        {
            limitedIcon._isHolding = false;
            limitedIcon._isComplete = false;
            limitedIcon._qd = null;
        }

        //全範囲（Chara）クエスト用
        CharaInfo[] liveCharaInfoList = DataManager.user.player.chara;
        foreach (CharaInfo charaInfo in liveCharaInfoList)
        {
            // IDs 1 and 9 get no Chara entry.
            if (charaInfo.ID == 1) continue;
            if (charaInfo.ID == 9) continue;

            liveCharaParameter lcParam = DataManager.live.get(charaInfo.ID);

            DispSearchSelectPartner diInfo = new DispSearchSelectPartner();
            diInfo._type = DispSearchSelectPartner.Type.Chara;
            // Marked complete when _charaQuestList holds no LiveChara quest owned by this
            // character.
            diInfo._bComplete = !IsAnyCharaQuest(charaInfo.ID);
            diInfo._liveCharaInfo = charaInfo;
            diInfo._cid = charaInfo.ID;
            diInfo._name = lcParam.name;
            diList.Add(diInfo);
        }

        //未知キャラのクエストがある？
        liveCharaParameter[] lcParamList = DataManager.live.liveinfo;
        // Unowned characters appear only if InitPlaceDetailLive built them a list, which needs
        // DoExistMeetLiveQuest to be true.
        foreach (liveCharaParameter lcParam in lcParamList)
        {
            int charaID = lcParam.cid;
            if (charaID == 1) continue;

            //キャラ保有？
            if (Array.Exists<CharaInfo>(liveCharaInfoList, delegate (CharaInfo p)
            {
                return p.ID == charaID;
            }))
            {
                continue;
            }

            if (!DoExistDispPlaceInfoWithQuest(charaID)) continue;

            List<DispSearchPlaceInfoWithQuest> diList2 = GetDispPlaceInfoWithQuest(charaID);

            DispSearchSelectPartner diInfo = new DispSearchSelectPartner();
            diInfo._type = DispSearchSelectPartner.Type.Unknown;
            diInfo._bComplete = false;
            diInfo._cid = charaID;
            diInfo._name = lcParam.name;
            diList.Add(diInfo);
        }
    }

    /// <summary>
    /// Returns true at the first limited quest that MapUtil reports as held; false for an empty
    /// list.
    /// </summary>
    bool IsAnyLimitedQuest()
    {
        List<QuestCurrent> diList = DataManager.quest._limitedQuestList;
        foreach (QuestCurrent qCurrent in diList)
        {
            if (MapUtil.CheckHoldingLimitedQuest(qCurrent.id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear scan; null entries and non-LiveChara quests are skipped, and the first owner match
    /// returns true.
    /// </summary>
    bool IsAnyCharaQuest(int cid)
    {
        daQuest dataQuest = DataManager.quest;

        List<QuestCurrent> qcList = dataQuest._charaQuestList;
        for (int index = 0; index < qcList.Count; index++)
        {
            QuestCurrent qCurrent = qcList[index];
            if (qCurrent == null) continue;
            if (qCurrent.type != QuestType.LiveChara) continue;

            int ownerID = dataQuest.GetQuestOwnerID(qCurrent.id);
            if (ownerID == cid)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Fills quest, completion, new flag and cost for each place of cid's list; cid must have a
    /// list, or ForEach is called on null.
    /// </summary>
    void RefreshQuestCache4Live(int cid)
    {
        int discountPlaceID = 0;
        // Characters the player doesn't own keep 0 here, so no place matches as discounted.
        CharaInfo charaInfo = DataManager.user.player.GetCharaInfoByID(cid);
        if (charaInfo != null)
        {
            discountPlaceID = charaInfo.discount_place;
        }

        List<DispSearchPlaceInfoWithQuest> diList = GetDispPlaceInfoWithQuest(cid);
        float discountedRate = DataManager.config.adventure_discount;
        diList.ForEach(delegate (DispSearchPlaceInfoWithQuest p)
        {
            int placeID = p._placeID;

            //現在出現している、場所毎の1クエストがとれる
            QuestDigest qd0 = FindActiveLiveStory(cid, placeID);
            p._qd = qd0;
            // A place with no live quest for this character counts as complete.
            p._bComplete = (qd0 == null);
            if (qd0 != null)
            {
                int curQuestID = qd0.quest_id;
                EpisodeInfo[] einfo = DataManager.episode.getRelaterEpisode(cid);
                // New when the current quest is the first quest of any related episode; null
                // episodes or empty quest arrays don't match.
                p._bNew = Array.Exists<EpisodeInfo>(einfo, delegate (EpisodeInfo episodeInfo)
                {
                    if (episodeInfo == null) return false;
                    if (episodeInfo.quest == null) return false;
                    if (episodeInfo.quest.Length == 0) return false;
                    return (curQuestID == episodeInfo.quest[0]);
                });
            }

            // Cast truncates: stamina 15 at rate 0.5 gives 7.5, stored as 7; places other than the
            // discount place keep full stamina.
            if ((qd0 != null) && (qd0.type != QuestType.Main) && (placeID == discountPlaceID))
            {
                p._discountedCost = (int)(qd0.stamina * discountedRate);
            }
            else if (qd0 != null)
            {
                p._discountedCost = qd0.stamina;
            }
            else
            {
                p._discountedCost = 0;
            }
        });
    }


    /// <summary>
    /// Returns nextMainQuest when area 1 has a main quest at placeID, else null.
    /// </summary>
    QuestDigest GetActiveMainQuest(int placeID)
    {
        daQuest dataQuest = DataManager.quest;
        if (dataQuest.DoExistMainQuest(1, placeID))
        {
            return dataQuest.nextMainQuest;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first LiveChara quest in area 1 at placeID owned by cid; null entries, entries
    /// without a digest and other quest types are skipped.
    /// </summary>
    QuestDigest FindActiveLiveStory(int cid, int placeID)
    {
        daQuest dataQuest = DataManager.quest;

        List<QuestProgressInfo> qpil = dataQuest.GetQuestProgressList(1, placeID);
        if (qpil == null)
        {
            return null;
        }

        for (int index = 0; index < qpil.Count; index++)
        {
            QuestProgressInfo qpi = qpil[index];
            if (qpi == null) continue;
            if (qpi._qd == null) continue;
            if (qpi._qd.type != QuestType.LiveChara) continue;

            int ownerID = dataQuest.GetQuestOwnerID(qpi._qd.quest_id);
            if (ownerID == cid)
            {
                return qpi._qd;
            }
        }

        return null;
    }

    /// <summary>
    /// Creates a list for each live character except 1 that the player owns or can meet, with one
    /// blank entry per cached place, then refreshes each list with current quests.
    /// </summary>
    void InitPlaceDetailLive()
    {
        liveCharaParameter[] liveInfoList = DataManager.live.liveinfo;
        PlayerInfo playerInfo = DataManager.user.player;
        _diPlaceInfoDetailForLiveHash = new Dictionary<int, List<DispSearchPlaceInfoWithQuest>>();

        //全Liveキャラ
        foreach (liveCharaParameter lcParam in liveInfoList)
        {
            int charaID = lcParam.cid;
            if (charaID == 1) continue;

            CharaInfo cInfo = playerInfo.GetCharaInfoByID(charaID);

            if ((cInfo == null) && !DataManager.quest.DoExistMeetLiveQuest(charaID))
            {
                continue;
            }

            List<DispSearchPlaceInfoWithQuest> diList = new List<DispSearchPlaceInfoWithQuest>();
            _diPlaceInfoDetailForLiveHash.Add(charaID, diList);

            //placeInfo分を作る
            _diPlaceInfoCache.ForEach(delegate (DispSearchPlaceInfo p)
            {
                DispSearchPlaceInfoWithQuest newPlaceInfo = new DispSearchPlaceInfoWithQuest();
                newPlaceInfo._info = p;

                newPlaceInfo._qd = null;
                newPlaceInfo._bComplete = false;
                newPlaceInfo._bNew = false;
                newPlaceInfo._discountedCost = 0;

                diList.Add(newPlaceInfo);
            });
        }

        //世界にいるキャラ毎に、現在受けられるクエストを確定する
        Dictionary<int, List<DispSearchPlaceInfoWithQuest>>.KeyCollection keyColl = _diPlaceInfoDetailForLiveHash.Keys;
        // RefreshQuestCache4Live changes only list contents, not the map, so enumerating Keys
        // stays valid.
        foreach (int cid in keyColl)
        {
            RefreshQuestCache4Live(cid);
        }
    }

    /// <summary>
    /// Null unless a main quest exists and its area is 1; otherwise one entry per opened place,
    /// with the quest only where place_id matches.
    /// </summary>
    List<DispSearchPlaceInfoWithQuest> InitPlaceDetailMain()
    {
        if (!DataManager.quest.DoExistMainQuest())
        {
            return null;
        }
        int dig_areaID = DataManager.quest.GetMainQuestAreaID();
        if (dig_areaID != 1)
        {
            return null;
        }

        List<DispSearchPlaceInfoWithQuest> diList = new List<DispSearchPlaceInfoWithQuest>();
        QuestDigest qd = DataManager.quest.nextMainQuest;

        _diPlaceInfoCache.ForEach(delegate (DispSearchPlaceInfo p)
        {
            DispSearchPlaceInfoWithQuest newPlaceInfo = new DispSearchPlaceInfoWithQuest();
            newPlaceInfo._info = p;

            newPlaceInfo._bComplete = false;
            newPlaceInfo._bNew = false;
            // If the quest's place isn't opened, no entry gets the quest, though the list is still
            // returned.
            if (p._placeID == qd.place_id)
            {
                newPlaceInfo._qd = qd;
                newPlaceInfo._discountedCost = qd.stamina;
            }
            else
            {
                newPlaceInfo._qd = null;
                newPlaceInfo._discountedCost = 0;
            }

            diList.Add(newPlaceInfo);
        });

        return diList;
    }

    /// <summary>
    /// Same shape as InitPlaceDetailMain, using the active limited quest; null when none is active.
    /// </summary>
    List<DispSearchPlaceInfoWithQuest> InitPlaceDetailLimited()
    {
        QuestCurrent qCurrent = MapUtil.FindActiveLimitedQuest();
        if (qCurrent == null)
        {
            return null;
        }

        List<DispSearchPlaceInfoWithQuest> diList = new List<DispSearchPlaceInfoWithQuest>();
        QuestDigest qd = DataManager.quest.findDigest(qCurrent.id);

        _diPlaceInfoCache.ForEach(delegate (DispSearchPlaceInfo p)
        {
            DispSearchPlaceInfoWithQuest newPlaceInfo = new DispSearchPlaceInfoWithQuest();
            newPlaceInfo._info = p;

            newPlaceInfo._bComplete = false;
            newPlaceInfo._bNew = false;
            if (p._placeID == qd.place_id)
            {
                newPlaceInfo._qd = qd;
                newPlaceInfo._discountedCost = qd.stamina;
            }
            else
            {
                newPlaceInfo._qd = null;
                newPlaceInfo._discountedCost = 0;
            }

            diList.Add(newPlaceInfo);
        });


        return diList;
    }
}
