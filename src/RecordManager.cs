/*
 * Collects statistics for one battle as gameplay code reports events, then turns them into
 * bonus-condition results, a query string for the result request and a JSON-style battle log.
 * Initialize must run first: it sizes the per-character array and the two int arrays, reads
 * auto-play and records the real-time start mark. The event methods only add to counters, raise
 * sticky flags or remember the last killer. CheckBonusCondition reads those counters together with
 * live player data from CharacterManager, and the Success and Fail wrappers pass through only
 * fixed subsets of condition ids. SetSendResultData stamps the finish time, so elapsed time runs
 * up to its call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static MemShuffle;

/// <summary>
/// Initialize replaces the arrays and the start time, but the scalar counters such as deadNum,
/// attackNum and multiKill are not reset there and keep whatever they held on this instance.
/// </summary>
public class RecordManager : SingletonMonoBehaviour<RecordManager>
{
    /// <summary>
    /// Indexed by CharaBehavior._index and sized by Initialize's num, so every index reported
    /// through RevivePlayer, DeadPlayer or AddTouch must be below num.
    /// </summary>
    private RecordChara[] characters;
    private RecordDummy dummyE;
    /// <summary>
    /// Sized by Initialize's max; SetDummyT stores each entry as the reported value minus all
    /// earlier entries.
    /// </summary>
    private int[] dummyT;
    private int[] dummyA;
    /// <summary>
    /// Total deaths across every character; the per-character counts live in RecordChara.deadNum.
    /// </summary>
    private int deadNum = 0;
    private int resurrectNum = 0;
    /// <summary>
    /// Both flags are sticky: SetBadStatus only ORs into them, so once true they stay true for the
    /// battle.
    /// </summary>
    private bool resistStatus = false;
    private bool changeStatus = false;
    private int attackedNum = 0;
    private int damagedValue = 0;
    private int attackNum = 0;
    private int damageValue = 0;
    private int maxDamage = 0;
    private int musouNum = 0;
    private int supportNum = 0;
    /// <summary>
    /// The last player-side attacker that scored a kill; LastJob, LastLive, LastHero and
    /// LastSupport read it.
    /// </summary>
    private CharaBehavior lastKiller = null;
    private bool lastKillerSummon = false;
    /// <summary>
    /// Highest number of kills seen inside one-second windows, computed in Kill.
    /// </summary>
    private int multiKill = 0;
    /// <summary>
    /// touchNum counts touches not tied to a character; autoMode is 0 or 1 from Initialize and 3
    /// after ChangeAuto; endline and alldead count game-over results; gameoverWave holds the wave
    /// of the first game over.
    /// </summary>
    private int touchNum, autoMode = 0, endline, alldead, gameoverWave;
    /// <summary>
    /// Battle times of at most the ten most recent kills, oldest first.
    /// </summary>
    private List<float> preKillTimes = new List<float>();
    /// <summary>
    /// Taken from Time.realtimeSinceStartup, so time scaling inside the battle does not change the
    /// measured span.
    /// </summary>
    private float startTime, finishTime;
    private static ParamS_int _dummyParam = new ParamS_int(0);
    /// <summary>
    /// Static and therefore shared by every instance; SetDummyE copies its current value into
    /// dummyE.param1.
    /// </summary>
    public static int dummyParam { get { return _dummyParam.Value; } set { _dummyParam.Value = value; } }

    /// <summary>
    /// num is the character count that sizes characters and dummyA; max sizes dummyT.
    /// </summary>
    public void Initialize(int num, int max)
    {
        characters = new RecordChara[num];
        for (int i = 0; i < num; ++i)
        {
            characters[i] = new RecordChara();
        }

        // 1 when the player manager reports auto play at start, otherwise 0; ChangeAuto can later
        // raise it to 3.
        autoMode = SingletonMonoBehaviour<PlayerManager>.Instance.IsAutoPlay() ? 1 : 0;

        dummyE = new RecordDummy();
        dummyT = new int[max];
        dummyA = new int[num];

        SetBattleStartTime();
    }

    public void RevivePlayer(CharaBehavior chara)
    {
        // Per-character revive count; GetSummonNum and the ReviveNum conditions sum or compare
        // these.
        characters[chara._index].reviveNum += 1;
    }

    public void DeadPlayer(CharaBehavior chara)
    {
        // Updates both the battle-wide total and the per-character count.
        deadNum += 1;
        characters[chara._index].deadNum += 1;
    }

    public void ResurrectPlayer()
    {
        resurrectNum += 1;
    }

    public void SetBadStatus(bool isChange, bool isResist)
    {
        // OR keeps a flag set even when later calls pass false.
        changeStatus = changeStatus || isChange;
        resistStatus = resistStatus || isResist;
    }

    public void AttackedPlayer(int damage)
    {
        attackedNum += 1;
        damagedValue += damage;
    }

    public void AttackPlayer(int damage)
    {
        attackNum += 1;
        damageValue += damage;
        // Keeps the largest single hit, so MaxDamage compares against one hit, not the total.
        maxDamage = Mathf.Max(maxDamage, damage);
    }

    public void ExecMusou()
    {
        musouNum += 1;
    }

    public void Support()
    {
        supportNum += 1;
    }

    public void Kill(CharaBehavior target, CharaBehavior attacker)
    {
        // Multi. 記録
        preKillTimes.Add(SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime());
        // Caps the window at ten entries, so multiKill can never exceed 10.
        if (preKillTimes.Count > 10)
        {
            preKillTimes.RemoveAt(0);
        }
        // Counts every earlier kill within one second of the newest, with no stop at the first
        // gap. Example: times 3.0, 3.4, 3.9 and new 4.2 give gaps 1.2, 0.8 and 0.3, so kill is 3.
        float killed = preKillTimes[preKillTimes.Count-1];
        int kill = 1;
        for (int i = preKillTimes.Count-2; i >=0; --i)
        {
            if (killed - preKillTimes[i] <= 1f) kill += 1;
        }
        multiKill = System.Math.Max(multiKill, kill);

        // Last. 記録
        if (attacker == null)
        {
            // A kill with no attacker clears the record, while a kill by a non-player attacker
            // fails both branches and leaves the previous player killer in place.
            lastKiller = null;
            lastKillerSummon = false;
        }
        else if (attacker._type.IsPlayer())
        {
            lastKiller = attacker;
            // The summon state is captured at kill time for LastLive and LastHero.
            lastKillerSummon = attacker.IsSummon();
        }
    }

    private void SetBattleStartTime()
    {
        startTime = Time.realtimeSinceStartup;
    }

    private void SetBattleFinishTime()
    {
        finishTime = Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// With no character the touch goes to the shared touchNum; a non-player character adds
    /// nothing.
    /// </summary>
    public void AddTouch(CharaBehavior chara = null, int val = 1)
    {
        if (chara == null)
        {
            touchNum += val;
        }
        else if (chara._param.IsPlayer())
        {
            characters[chara._index].touchNum += val;
        }
    }

    public void GameOver(BattleManager.ResultType result)
    {
        // Any other result type only sets the wave below.
        if (result == BattleManager.ResultType.LineOver) endline += 1;
        else if (result == BattleManager.ResultType.AllDead) alldead += 1;

        // Only the first game over with a positive wave number is kept; later calls leave it
        // unchanged.
        if (gameoverWave <= 0)
            gameoverWave = SingletonMonoBehaviour<EnemyManager>.Instance.GetCurrentWave();
    }

    public void ChangeAuto()
    {
        // Overwrites the 0 or 1 from Initialize, so the log cannot tell whether the battle began
        // in auto mode.
        autoMode = 3;
    }
    
    public void SetDummyE(int cid, int rate0, float rate1, int param0)
    {
        // An unknown cid leaves every dummyE value unchanged.
        enemyParameter e = DataManager.enemy.get(cid);
        if (e != null)
        {
            dummyE.param0 = e.hp;
            dummyE.param1 = dummyParam;
            dummyE.param2 = rate0;
            // Stored as hundredths, truncated: 0.256 becomes 25.
            dummyE.param3 = (int)(rate1 * 100);
            dummyE.param4 = param0;
        }
    }

    public void SetDummyT(int no, int param)
    {
        if (dummyT == null)
            return;
        // Example: with entry 0 holding 10, SetDummyT(1, 25) stores 15, then SetDummyT(2, 40)
        // stores 40 - 10 - 15 = 15, so calls are expected in ascending order of no.
        if (no < dummyT.Length)
        {
            dummyT[no] = param;
            for (int i = 0; i < no; ++i)
                dummyT[no] -= dummyT[i];
        }
    }

    public void SetDummyA(int no, int param)
    {
        // An index past the end is silently ignored.
        if (no < dummyA.Length)
            dummyA[no] = param;
    }

    #region クエストクリア時の称号用
    public int GetDeadNum()
    {
        return deadNum;
    }

    public int GetSummonNum()
    {
        // Total revives across all characters.
        return characters.Sum(chara => chara.reviveNum);
    }

    #endregion

    // 称号条件判定
    bool CheckBonusCondition(BattleBonusCondition condition)
    {
        // The player list is fetched on every call, even for conditions that never use it.
        List<CharaBehavior> list = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
        switch ((BattleBonusId)condition.id)
        {
        case BattleBonusId.TimeLimit :
            // Battle time must be no more than val, in the same unit GetBattleTime returns.
            return (SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= condition.val);
        case BattleBonusId.ReviveNumUpper :
            return (characters.Sum(chara => chara.reviveNum) >= condition.val);
        case BattleBonusId.ReviveNumLower :
            return (characters.Sum(chara => chara.reviveNum) <= condition.val);
        case BattleBonusId.ReviveNumAlone :
            // Passes when any single character reaches val revives by itself.
            return (characters.Any(chara => chara.reviveNum >= condition.val));
        case BattleBonusId.NoRevive :
            return (characters.All(chara => chara.reviveNum == 0));
        case BattleBonusId.DeadNum :
            return (deadNum <= condition.val);
        case BattleBonusId.NoDead :
            return (deadNum == 0);
        case BattleBonusId.NoResurrect :
            return (resurrectNum == 0);
        case BattleBonusId.NoDeadFinish :
            // Passes when every death was matched by a resurrect: 2 deaths and 2 resurrects give
            // 0.
            return (deadNum - resurrectNum == 0);
        case BattleBonusId.ResistStatus :
            return (resistStatus);
        case BattleBonusId.NoStatus :
            return (!changeStatus);
        case BattleBonusId.CostLower :
            // Helper summons add no cost, so only own heroes count toward the limit.
            int cost = list.Sum(pl => (pl.IsHelperSummon) ? (0) : (DataManager.hero.get(pl._heroWork._battleParam.cid).cost));
            return (cost <= condition.val);
        case BattleBonusId.SetHero :
            return (list.Any(pl => (!pl.IsHelperSummon) && (pl._heroWork._battleParam.cid == condition.val)));
        case BattleBonusId.PartyNumLower :
            return (list.Count(pl => !pl.IsHelperSummon) <= condition.val);
        case BattleBonusId.RarityLower :
            // Unlike CostLower, helper summons are included here and must meet the rarity limit
            // too.
            return (list.All(pl => (DataManager.hero.get(pl._heroWork._battleParam.cid).rarity <= condition.val)));
        case BattleBonusId.FixJob :
            // FixJob and AvoidJob check every player, helper summons included.
            return (list.All(pl => ((int)pl._param.jobType == condition.val)));
        case BattleBonusId.AvoidJob :
            return (list.All(pl => ((int)pl._param.jobType != condition.val)));
        case BattleBonusId.JobNumLower :
            // Counts distinct job types: Attacker, Attacker, Shooter gives 2.
            int jobs = (list.Select(pl => pl._param.jobType)).Distinct().Count();
            return (jobs <= condition.val);
        case BattleBonusId.LifeUpper :
            int hp = list.Sum(pl => (pl.IsHelperSummon) ? (0) : (pl._param.hp));
            int hpMax = list.Sum(pl => (pl.IsHelperSummon) ? (0) : (pl._param.hpMax));
            // Percent of remaining HP, truncated: 759 of 1000 gives 75.
            return ((int)(((float)hp / (float)hpMax) * 100) >= condition.val);
        case BattleBonusId.AttackedLower :
            return (attackedNum <= condition.val);
        case BattleBonusId.DamagedLower :
            return (damagedValue <= condition.val);
        case BattleBonusId.NoDamage :
            return (attackedNum == 0);
        case BattleBonusId.AttackUpper :
            return (attackNum >= condition.val);
        case BattleBonusId.DamageUpper :
            return (damageValue >= condition.val);
        case BattleBonusId.MaxDamage :
            return (maxDamage >= condition.val);
        case BattleBonusId.NoMusou :
            return (musouNum == 0);
        case BattleBonusId.MusouUpper :
            // Passes once Musou has been used at least condition.val times.
            return (musouNum >= condition.val);
        case BattleBonusId.NoSupport :
            return (supportNum == 0);
        case BattleBonusId.LastSupport :
            // Reads the killer's current helper-summon state, while LastLive and LastHero use the
            // flag saved at kill time.
            return (lastKiller != null && lastKiller.IsHelperSummon);
        case BattleBonusId.LastJob :
            return (lastKiller != null && ((int)lastKiller._param.jobType == condition.val));
        case BattleBonusId.LastLive :
            return (lastKiller != null && !lastKillerSummon);
        case BattleBonusId.LastHero :
            return (lastKiller != null && lastKillerSummon);
        case BattleBonusId.MultiKill :
            return (multiKill >= condition.val);
        case BattleBonusId.Old :
            // Same test as TimeLimit.
            return SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() <= condition.val;
        }
        // Any id not handled above fails.
        return false;
    }

    // 称号達成判定用
    public bool CheckBonusConditionSuccess(BattleBonusCondition condition)
    {
        // Only ids listed here can report success; every other id returns false whatever its
        // state.
        switch ((BattleBonusId)condition.id)
        {
        case BattleBonusId.CostLower :
        case BattleBonusId.SetHero :
        case BattleBonusId.PartyNumLower :
        case BattleBonusId.RarityLower :
        case BattleBonusId.FixJob :
        case BattleBonusId.AvoidJob :
        case BattleBonusId.JobNumLower :
        case BattleBonusId.ReviveNumUpper :
        case BattleBonusId.ReviveNumAlone :
        case BattleBonusId.AttackUpper :
        case BattleBonusId.DamageUpper :
        case BattleBonusId.MaxDamage :
        case BattleBonusId.ResistStatus :
        case BattleBonusId.MusouUpper :
        case BattleBonusId.MultiKill :
            return CheckBonusCondition(condition);
        }

        return false;
    }

    // 称号未達成判定用
    public bool CheckBonusConditionFail(BattleBonusCondition condition)
    {
        // Returns the negated result for the listed ids; unlisted ids return false, so a false
        // result here does not mean the condition passes.
        switch ((BattleBonusId)condition.id)
        {
        case BattleBonusId.CostLower :
        case BattleBonusId.SetHero :
        case BattleBonusId.PartyNumLower :
        case BattleBonusId.RarityLower :
        case BattleBonusId.FixJob :
        case BattleBonusId.AvoidJob :
        case BattleBonusId.JobNumLower :
        case BattleBonusId.ReviveNumLower :
        case BattleBonusId.NoRevive :
        case BattleBonusId.DeadNum :
        case BattleBonusId.NoDead :
        case BattleBonusId.NoResurrect :
        case BattleBonusId.AttackedLower :
        case BattleBonusId.DamagedLower :
        case BattleBonusId.NoDamage :
        case BattleBonusId.Old :
        case BattleBonusId.TimeLimit :
        case BattleBonusId.NoStatus :
        case BattleBonusId.NoMusou :
        case BattleBonusId.NoSupport :
            return !CheckBonusCondition(condition);
        }

        return false;
    }

    // 称号作成
    public bool[] CreateBattleBonus()
    {
        // Stays null for any other battle mode or when no quest was played, leaving every flag
        // false.
        BattleBonusCondition[] conditions = null;

        switch (DataManager.battle.getBattleMode())
        {
        case BattleMode.Quest :
            if (DataManager.quest.lastPlayedQuest != null)
            {
                QuestDigest qd = DataManager.quest.lastPlayedQuest._qd;
                conditions = qd.bonus_text_list;
            }
            break;
        case BattleMode.Raid :
            EventEnesetInfo raidInfo = DataManager.raid.GetLastPlayedEnesetInfo();
            conditions = raidInfo.bonus_text_list;
            break;
        case BattleMode.Subjugation :
            EventEnesetInfo subInfo = DataManager.subjugation.GetLastPlayedEnesetInfo();
            conditions = subInfo.bonus_text_list;
            break;
        case BattleMode.DailyBattle :
            EventEnesetInfo dailyInfo = DataManager.dailyBattle.GetLastPlayedEnesetInfo();
            conditions = dailyInfo.bonus_text_list;
            break;
        }

        // Always three flags; entries with no condition stay false.
        bool[] flags = new bool[3];
        if (conditions != null)
        {
            for (int i = 0; i < conditions.Length; ++i)
            {
                flags[i] = CheckBonusCondition(conditions[i]);
            }
        }

        return flags;
    }

    public class SendData
    {
        public bool[] bonusResult = null;
        public int battlePoint = 0;
        public int battleTime = 0;
        public int[] expBonus = null;
    }

    /// <summary>
    /// Appends key=value pairs to the caller's string through ref; a null string or null data
    /// returns with nothing appended and no finish time stamped.
    /// </summary>
    public void SetSendResultData(ref string apiResult, BattleResult battleResult, SendData data)
    {
        if (apiResult == null || data == null)
            return;

        // Missing bonus results default to three false flags.
        if (data.bonusResult == null)
            data.bonusResult = new bool[3];

        // The rb pairs are sent only for a win.
        if (battleResult.IsWin())
        {
            for (int i = 0; i < data.bonusResult.Length; ++i)
                apiResult += "&rb" + i + "=" + (data.bonusResult[i] ? 1 : 0);
        }

        // Must come before tt is written, because tt uses finishTime.
        SetBattleFinishTime();

        apiResult += ("&bp=" + data.battlePoint);
        apiResult += ("&bt=" + data.battleTime);

        // Elapsed real time in whole milliseconds: start 12.5 and finish 95.25 give 82750.
        apiResult += ("&tt=" + Mathf.FloorToInt((finishTime - startTime) * 1000));
        apiResult += ("&td=" + damagedValue);

        if (data.expBonus != null)
        {
            for (int i = 0; i < data.expBonus.Length; ++i)
                apiResult += "&eb" + i + "=" + data.expBonus[i];
        }

        apiResult += ("&cc=" + DataManager.battle.tryCount);
        apiResult += ("&wc=" + DataManager.battle.waveMax);

        if (DataManager.battle.treasureOwnerIndex != null)
        {
            // Each owner index adds its own repeated t pair, in the collection's order.
            int[] temp = DataManager.battle.treasureOwnerIndex.ToArray();
            if (temp != null)
            {
                foreach (int ownerIndex in temp)
                {
                    apiResult += ("&t=" + ownerIndex);
                }
            }
        }
    }

    /// <summary>
    /// Builds a JSON array of {type,id,val} objects. Entry i of the player list is assumed to match
    /// characters[i], so that list needs at least as many entries as characters.
    /// </summary>
    public string CreateBattleLog()
    {
        List<CharaBehavior> list = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
        StringBuilder ls = new StringBuilder();
        ls.Append("[");
        AppendBattleLog(ls, (int)LogType.Touch, 0, touchNum, true);
        for (int i = 0; i < characters.Length; ++i)
        {
            // Helper summons are logged with id 4 instead of their slot index.
            int param = list[i].IsHelperSummon ? 4 : i;
            AppendBattleLog(ls, (int)LogType.Command, param, characters[i].touchNum, true);
            AppendBattleLog(ls, (int)LogType.Summon, param, characters[i].reviveNum, true);
            AppendBattleLog(ls, (int)LogType.Dead, param, characters[i].deadNum, true);
        }
        AppendBattleLog(ls, (int)LogType.Auto, 0, autoMode, true);
        AppendBattleLog(ls, (int)LogType.GameOver, 0, endline, true);
        // Both game-over counts share one type; id 0 is line over and id 1 is all dead.
        AppendBattleLog(ls, (int)LogType.GameOver, 1, alldead, true);
        AppendBattleLog(ls, (int)LogType.OverWave, 0, gameoverWave, true);
        AppendBattleLog(ls, (int)LogType.DummyE, 0, dummyE.param0, true);
        AppendBattleLog(ls, (int)LogType.DummyE, 1, dummyE.param1, true);
        AppendBattleLog(ls, (int)LogType.DummyE, 2, dummyE.param2, true);
        AppendBattleLog(ls, (int)LogType.DummyE, 3, dummyE.param3, true);
        AppendBattleLog(ls, (int)LogType.DummyE, 4, dummyE.param4, true);
        // Every DummyT entry uses id 0, so only their order tells them apart.
        for (int i = 0; i < dummyT.Length; ++i)
            AppendBattleLog(ls, (int)LogType.DummyT, 0, dummyT[i], true);
        for (int i = 0; i < dummyA.Length; ++i)
        {
            // Only the final DummyA entry closes without a trailing comma.
            bool next = (i != dummyA.Length-1);
            AppendBattleLog(ls, (int)LogType.DummyA, 0, dummyA[i], next);
        }
        ls.Append("]");

        return ls.ToString();
    }

    /// <summary>
    /// Example output for type 1, id 0, val 5 with next set: {"type":1,"id":0,"val":5},
    /// </summary>
    private void AppendBattleLog(StringBuilder sb, int type, int id, int val, bool next)
    {
        sb.Append("{");
        sb.Append("\"type\":" + type + ",");
        sb.Append("\"id\":" + id + ",");
        sb.Append("\"val\":" + val);
        sb.Append((next) ? "}," : "}");
    }

    /// <summary>
    /// Per-character counters filled by AddTouch, RevivePlayer and DeadPlayer.
    /// </summary>
    private class RecordChara
    {
        public int touchNum;
        public int reviveNum;
        public int deadNum;
    }

    /// <summary>
    /// Default numbering from Touch = 0 to DummyA = 9 is written as the log's type value, so
    /// reordering changes the output.
    /// </summary>
    private enum LogType
    {
        Touch,
        Command,
        Auto,
        Summon,
        Dead,
        GameOver,
        OverWave,
        DummyE,
        DummyT,
        DummyA
    }

    /// <summary>
    /// Five int values, each kept in a ParamS_int whose Value the properties read and write.
    /// </summary>
    private class RecordDummy
    {
        private ParamS_int _param0 = new ParamS_int(0);
        private ParamS_int _param1 = new ParamS_int(0);
        private ParamS_int _param2 = new ParamS_int(0);
        private ParamS_int _param3 = new ParamS_int(0);
        private ParamS_int _param4 = new ParamS_int(0);
        public int param0 { get { return _param0.Value; } set { _param0.Value = value; } }
        public int param1 { get { return _param1.Value; } set { _param1.Value = value; } }
        public int param2 { get { return _param2.Value; } set { _param2.Value = value; } }
        public int param3 { get { return _param3.Value; } set { _param3.Value = value; } }
        public int param4 { get { return _param4.Value; } set { _param4.Value = value; } }
    }
}
