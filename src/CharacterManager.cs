/*
 * Keeps the battle roster in three lists, one with every character and one each for players and
 * enemies, and answers queries on it. Queries cover lookups by id or index, counts of units that
 * can act, and circle or strip searches that return hits sorted by distance. Each frame it counts
 * down queued resurrections and enemy repeats, both paused outside battle time and during wave
 * intervals, then orders characters by z to set their render depth. The lists are created in
 * Awake, so adding or querying must come after it, and getters hand out the live lists rather than
 * copies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static BattleUtil;

/// <summary>
/// Character管理クラス
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
    //CharacterBaseのPrefab
    public GameObject CharaPrefab;

    public float _charaRotate;
    //現在いるCharacterごとのリスト
    private List<CharaBehavior> _charas;
    /// <summary>
    /// Player and enemy units are also kept in _charas; a unit of any other type lives only in
    /// _charas.
    /// </summary>
    private List<CharaBehavior> _players;
    private List<CharaBehavior> _enemies;

    // 復活する情報
    private class ResurrectWork
    {
        public CharaBehavior chara;
        /// <summary>
        /// Seconds left before revival, reduced by Time.deltaTime in UpdateResurrect.
        /// </summary>
        public float time;
        public float hpRate;
        public int hp;
    }
    private List<ResurrectWork> _resurrects = new List<ResurrectWork>();

    // 敵リピート情報
    private class RepeatWork
    {
        public CharaBehavior chara;
        /// <summary>
        /// Seconds left before the enemy repeats, at least 2 when set by AddRepeat.
        /// </summary>
        public float time;
    }
    private List<RepeatWork> _repeats = new List<RepeatWork>();

    //起動直後に呼び出されます
    void Awake()
    {
        //リストを初期化
        _charas = new List<CharaBehavior>();
        _players = new List<CharaBehavior>();
        _enemies = new List<CharaBehavior>();
    }

    //更新
    void Update()
    {
        UpdateResurrect();
        UpdateRepeat();

        UpdateRenderSort();
    }

    // RenderSortの更新
    private void UpdateRenderSort()
    {
        // Zによる、手前奥のソート
        _charas.Sort(CompareCharaZ);

        // Characters come sorted by rising z and each takes the next lower value. For example, z =
        // 1, 2 and 3 get depths 254, 253 and 252, so the smallest z ends with the highest depth.
        int nDepth = 255;       //255からデクリメントしていく
        foreach (CharaBehavior chr in _charas)
        {
            chr._material.SetDepth(--nDepth);        //重なり順を調整する
        }
    }

    // キャラクタをZで比較
    private static int CompareCharaZ(CharaBehavior a, CharaBehavior b)
    {
        float aPosZ = a._transform.position.z;
        float bPosZ = b._transform.position.z;

        // 位置が同じ場合、番号順に戻す
        if (aPosZ == bPosZ)
        {
            // Ties are broken by _index because List.Sort is not stable, which would otherwise let
            // equal-z characters swap depth between frames.
            return a._index - b._index;
        }

        return aPosZ.CompareTo(bPosZ);
    }

    //*************************************************************
    // キャラリスト管理
    //*************************************************************

    // キャラクタ追加
    public void AddCharaBehavior(CharaBehavior chr, bool bActive = false)
    {
        // 存在してなければ追加する
        if (!_charas.Contains(chr))
        {
            // Membership is checked per list, so calling again for a unit already registered
            // changes no list but still sets its active state.
            _charas.Add(chr);
        }

        // 存在してなければ追加する
        if(chr._type.IsPlayer())
        {
            if (!_players.Contains(chr))
            {
                _players.Add(chr);
            }
        }
        // 存在してなければ追加する
        else if (chr._type.IsEnemy())
        {
            if (!_enemies.Contains(chr))
            {
                _enemies.Add(chr);
            }
        }
        //初期状態アクティブにするかどうか
        chr.SetActive(bActive);
    }

    // キャラクタ取り除く
    public void DeleteCharaBehavior(CharaBehavior chr, bool forceDelete = false)
    {
        // 全て削除の場合
        if (forceDelete)
        {
            // With force on, the unit leaves _charas and its side list.
            _charas.Remove(chr);

            // A unit of any type is destroyed here, players included.
            if (chr._type.IsEnemy())
            {
                _enemies.Remove(chr);
            }
            else if (chr._type.IsPlayer())
            {
                _players.Remove(chr);
            }

            Destroy(chr.gameObject);
        }
        // 全てではない場合
        else
        {
            // 敵だけ削除する場合
            if (chr._type.IsEnemy())
            {
                // Without force, only enemies are removed and destroyed; a player or other unit is
                // left as it is.
                _charas.Remove(chr);
                _enemies.Remove(chr);
                Destroy(chr.gameObject);
            }
        }
    }

    // プレイヤー追加.
    public void AddPlayer(CharaBehavior chr)
    {
        // 存在してなければ追加する
        if (!_charas.Contains(chr))
        {
            _charas.Add(chr);
        }
        // 存在してなければ追加する
        if (chr._type.IsPlayer())
        {
            if (!_players.Contains(chr))
            {
                _players.Add(chr);
            }
        }
        // Unlike AddCharaBehavior, the unit is always activated, and a non-player is added to
        // _charas only.
        chr.SetActive(true);
    }

    /// <summary>
    /// プレイヤーキャラを削除する
    /// </summary>
    public void DeletePlayers()
    {
        // Removing from _charas while looping over _players is allowed because the loop reads a
        // different list, and _players is emptied only after the loop. Unity destroys the objects
        // at the end of the frame.
        foreach (CharaBehavior chr in _players)
        {
            _charas.Remove(chr);
            Destroy(chr.gameObject);
        }
        _players.Clear();
    }

    /// <summary>
    /// 敵キャラを削除する
    /// </summary>
    public void DeleteEnemies()
    {
        foreach (CharaBehavior chr in _enemies)
        {
            _charas.Remove(chr);
            Destroy(chr.gameObject);
        }
        _enemies.Clear();
    }

    //キャラの検索
    public CharaBehavior FindChara(CharaType type, int cid)
    {
        // Players match on their live battle parameters' cid and enemies on _param.cid; any type
        // that is not Player searches the enemy list. The first match is returned, or null when
        // there is none.
        if (type.IsPlayer())
        {
            foreach (CharaBehavior chr in _players)
            {
                if (chr._liveWork._battleParam.cid == cid)
                    return chr;
            }
        }
        else
        {
            foreach (CharaBehavior chr in _enemies)
            {
                if (chr._param.cid == cid)
                    return chr;
            }
        }
        return null;
    }

    public CharaBehavior FindEnemy(int idx)
    {
        // Matches _index, not cid, and returns null when no enemy has it.
        foreach (CharaBehavior chr in _enemies)
        {
            if (chr._index == idx)
                return chr;
        }
        return null;
    }

    /// <summary>
    /// 相手を発見出来るか
    /// </summary>
    public List<Pair<CharaBehavior, float>> FindNear(CharaBehavior src, CharaType charaType, float radius)
    {
        return FindNear(src, charaType, src._transform.position, radius);
    }

    /// <summary>
    /// 相手を発見出来るか
    /// </summary>
	public List<Pair<CharaBehavior, float>> FindNear(CharaBehavior src, CharaType charaType, Vector3 pos, float radius)
    {
        List<Pair<CharaBehavior, float>> result = new List<Pair<CharaBehavior, float>>(8);

        // Unlike FindShot, neither src nor untargetable units are skipped here; the circle test on
        // src._range alone decides and also reports each hit's distance.
        List<CharaBehavior> charas = GetCharas(charaType);
        foreach (CharaBehavior chara in charas)
        {
            float dist;
            // 見つかったら返す
            if (src._range.IsCircleIn(chara, pos, radius, out dist))
            {
                result.Add(new Pair<CharaBehavior, float>(chara, dist));
            }
        }

        // 自分に近い順に並び変える
        result.Sort(BattleUtil.Compare);
        return result;
    }

    /// <summary>
    /// 矩形範囲で射撃相手を発見出来るか
    /// </summary>
    public List<Pair<CharaBehavior, float>> FindShot(CharaBehavior src, CharaType charaType, Vector3 pos, float forceRadius = 0.0f)
    {
        // 幅1.3(ピッタリで当たる)の矩形範囲で射撃相手を探す
        // 弓の場合は小さい値で探す
        float radius = src._param.weaponType.IsBow() ? 0.7f : 1.3f;
        // スキルで変化する場合
        if (forceRadius != 0)
        {
            // A forceRadius of 0 means no override, so a skill cannot request a zero-width strip.
            radius = forceRadius;
        }
        List<Pair<CharaBehavior, float>> result = new List<Pair<CharaBehavior, float>>(8);

        bool sourceIsEnemy = src._type.IsEnemy();
        bool sourceIsPlayer = src._type.IsPlayer();

        List<CharaBehavior> charas = GetCharas(charaType);
        foreach (CharaBehavior chara in charas)
        {
            if (chara == src)
                continue;
            // ターゲットにできない場合は無視
            if (chara.IsTargetable() == false)
                continue;

            // The search area is a strip along x: y is dropped, the z offset must lie within
            // radius plus the target's body radius, and only the side the source faces counts. For
            // a non-bow source and a target with body radius 0.5, offsets up to 1.8 in z qualify.
            Vector3 dir = chara._transform.position - pos;
            dir.y = 0;

            // z軸方向の範囲外は無視
            float radiusZ = radius + chara._param.bodyRadius;
            // A target at an x offset of exactly 0 passes both side checks below, and a source
            // that is neither player nor enemy has no side limit.
            if (dir.z < -radiusZ || dir.z > radiusZ)
                continue;

            // x軸方向は自分が敵の場合、自分より正方向にいる相手に当てる
            if (sourceIsEnemy && dir.x < 0)
                continue;
            // x軸方向は自分がプレイヤーの場合、自分より負方向にいる相手に当てる
            if (sourceIsPlayer && dir.x > 0)
                continue;

            // 見つかったら返す
            result.Add(new Pair<CharaBehavior, float>(chara, dir.magnitude - chara._param.bodyRadius));
        }

        // 自分に近い順に並び変える
        result.Sort(BattleUtil.Compare);
        // Distances are full planar lengths minus body radius, so an overlapping target can sort
        // first with a negative value.
        return result;
    }

    /// <summary>
    /// 円範囲で相手を発見出来るか
    /// </summary>
    public bool CheckNear(CharaBehavior src, CharaType charaType, Vector3 pos, float radius, CharaBehavior target=null)
    {
        // Returns at the first hit without sorting, and when target is given only that unit is
        // tested. No targetable check is made, unlike CheckShot.
        List<CharaBehavior> charas = GetCharas(charaType);
        foreach (CharaBehavior chara in charas)
        {
            if (target != null && chara != target)
                continue;
            // 相手のポジションが範囲内か
            if (src._range.IsCircleIn(chara, pos, radius))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 矩形範囲で射撃相手を発見出来るか
    /// </summary>
    public bool CheckShot(CharaBehavior src, CharaType charaType, Vector3 pos, bool checkOnlyShooter = false, CharaBehavior target = null)
    {
        // 幅1.3(ピッタリで当たる)の矩形範囲で射撃相手を探す
        // 弓の場合は小さい値で探す
        float radius = src._param.weaponType.IsBow() ? 0.7f : 1.3f;

        // レーザーに持たせている場合はそのスキルのサイズで探す
        if (src._ability.AttackAbility == AbilitySkillType.Laser)
        {
            // For a laser attacker, the strip is narrowed to the laser's own size: half of size_y
            // for box shapes, or the radius for circle shapes. The value only replaces the default
            // when smaller, so a bow's 0.7 stays 0.7 under a laser box with size_y 2.0, while 1.3
            // drops to 1.0.
            AbilityEffect ability = src._ability.GetAbility(src._ability.AttackAbility);
            if (ability != null)
            {
                float laserRadius = radius;     // レーザー上の射程
                // With no range data, or a shape not listed, laserRadius stays equal to radius and
                // nothing changes.
                skillRange range = ability._param.Range;
                if(range != null)
                {
                    switch(range.type)
                    {
                    case RangeType.BoxSelf:
                    case RangeType.BoxAdjust:
                    case RangeType.BoxFix:
                    case RangeType.BoxTarget:
                    case RangeType.BoxAdjustEnemyTarget:
                    case RangeType.BoxTargetEnemyTarget:
                        laserRadius = ability._param.Range.size_y * 0.5f;
                        break;
                    case RangeType.CircleSelf:
                    case RangeType.CircleAdjust:
                    case RangeType.CircleFix:
                    case RangeType.CircleTarget:
                    case RangeType.CircleAdjustEnemyTarget:
                    case RangeType.CircleTargetEnemyTarget:
                        laserRadius = ability._param.Range.radius;
                        break;
                    }
                }
                if (laserRadius < radius)
                {
                    radius = laserRadius; // 範囲が小さい値
                }
            }
        }

        bool sourceIsEnemy = src._type.IsEnemy();
        bool sourceIsPlayer = src._type.IsPlayer();

        List<CharaBehavior> charas = GetCharas(charaType);
        foreach (CharaBehavior chara in charas)
        {
            // The filters otherwise match FindShot, with checkOnlyShooter also dropping every unit
            // whose job is not Shooter; the first unit to pass returns true.
            if (target != null && chara != target)
                continue;
            // ターゲットにできない場合は無視
            if (chara.IsTargetable() == false)
                continue;
            // シューターのみ
            if (checkOnlyShooter && chara._param.jobType != JobType.Shooter)
                continue;

            // y is not cleared here, but only the x and z offsets are tested, so height still does
            // not matter.
            Vector3 dir = chara._transform.position - pos;

            // z軸方向の範囲外は無視
            float radiusZ = radius + chara._param.bodyRadius;
            if (dir.z < -radiusZ || dir.z > radiusZ)
                continue;

            // x軸方向は自分が敵の場合、自分より正方向にいる相手に当てる
            if (sourceIsEnemy && dir.x < 0)
                continue;
            // x軸方向は自分がプレイヤーの場合、自分より負方向にいる相手に当てる
            if (sourceIsPlayer && dir.x > 0)
                continue;

            // 見つかったら返す
            return true;
        }

        // 見つからなかった
        return false;
    }

    /// <summary>
    /// 弓矢範囲で相手キャラを発見出来るか
    /// </summary>
    public bool CheckBowShot(CharaBehavior src, CharaType charaType, Vector3 pos, CharaBehavior target = null, float radius = 1.8f)
    {
        // Tests a circle of radius 1.8 around pos through CheckNear, limited to target when one is
        // given.
        return CheckNear(src, charaType, pos, 1.8f, target);
    }

    // リスト取得
    public List<CharaBehavior> GetCharas()
    {
        return _charas;
    }
    public List<CharaBehavior> GetCharas(CharaType type)
    {
        // Player and Enemy select their own list, and any other value gets the full list.
        List<CharaBehavior> list = _charas;
        switch (type)
        {
        case CharaType.Player:
            list = _players;
            break;
        case CharaType.Enemy:
            list = _enemies;
            break;
        }
        return list;
    }

    public List<CharaBehavior> GetTargetableCharas(CharaBehavior src, CharaType type)
    {
        // Builds a new list, so callers may change it freely; src and untargetable units are left
        // out.
        List<CharaBehavior> result = new List<CharaBehavior>();
        List<CharaBehavior> list = GetCharas(type);
        list.ForEach(delegate(CharaBehavior chr)
        {
            // 同じなら除外
            if(chr == src)
            {
                return;
            }
            // ターゲットに出来ない場合は除外
            if(!chr.IsTargetable())
            {
                return;
            }
            result.Add(chr);
        });
        return result;
    }

    public List<Pair<CharaBehavior, float>> GetSortCharas(CharaBehavior src, CharaType type)
    {
        List<Pair<CharaBehavior, float>> result = new List<Pair<CharaBehavior, float>>();
        List<CharaBehavior> list = GetCharas(type);
        list.ForEach(delegate(CharaBehavior chr)
        {
            // 同じなら除外
            if (chr == src)
            {
                return;
            }
            // ターゲットに出来ない場合は除外
            if (!chr.IsTargetable())
            {
                return;
            }

            // The distance is planar, from src to the unit's centre, minus the unit's body radius,
            // and the list is then sorted by BattleUtil.Compare.
            Vector3 dir = chr._transform.position - src._transform.position;
            dir.y = 0;
            float distance = dir.magnitude;

            result.Add(new Pair<CharaBehavior, float>(chr, distance - chr._param.bodyRadius));
        });
        result.Sort(BattleUtil.Compare);

        return result;
    }

    public List<CharaBehavior> GetPlayers()
    {
        return _players;
    }
    public int GetPlayerCount()
    {
        // Counts only units whose CanAction is true, so the result can be below the list's length.
        int count = 0;
        List<CharaBehavior> list = GetPlayers();
        foreach(CharaBehavior chr in list)
        {
            if(chr.CanAction())
            {
                count ++;
            }
        }
        return count;
    }
    public CharaBehavior GetLive(int cid)
    {
        // Returns the first player whose live battle cid matches, or null when none does.
        return _players.Where((a) => { return a._liveWork._battleParam.cid == cid; }).FirstOrDefault();
    }
    public CharaBehavior GetLeader()
    {
        // The leader is whichever player sits first in _players, which is the earliest added one
        // still present; an empty list throws ArgumentOutOfRangeException.
        return _players[0];
    }

    public List<CharaBehavior> GetEnemies()
    {
        return _enemies;
    }

    public int GetEnemyCount()
    {
        int count = 0;
        List<CharaBehavior> list = GetEnemies();
        foreach (CharaBehavior chr in list)
        {
            if(chr.CanAction())
            {
                count++;
            }
        }
        return count;
    }

    // 復活登録
    public void AddResurrect(CharaBehavior chara, float time, float hpRate, int hp)
    {
        // Entries are not merged, so registering the same character twice queues two countdowns.
        ResurrectWork work = new ResurrectWork();
        work.chara = chara;
        work.time = time;
        work.hpRate = hpRate;
        work.hp = hp;

        _resurrects.Add(work);
    }

    /// <summary>
    /// 復活予約クリア
    /// </summary>
    public void ClearResurrect()
    {
        _resurrects.Clear();
    }

    // 復活更新
    private void UpdateResurrect()
    {
        // The countdown stops outside battle time and during wave intervals, so paused time does
        // not count.
        if (!SingletonMonoBehaviour<BattleManager>.Instance.IsBattleTime())
        {
            return;
        }

        // WAVE間隔中は進めない
        if (SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval())
        {
            return;
        }

        float time = Time.deltaTime;
        // Looping backwards lets RemoveAt drop the current entry without shifting entries still to
        // be visited.
        for(int i=_resurrects.Count-1; i >= 0; i--)
        {
            ResurrectWork work = _resurrects[i];

            // 時間減らして0になったら復活させる
            work.time -= time;

            // 既に生きていたら除外
            if (work.chara != null && work.chara.IsAlive())
            {
                // The time is reduced before this check, but an entry whose character is already
                // alive is dropped without reviving it.
                _resurrects.RemoveAt(i);
            }
            else if(work.time <= 0.0f)
            {
                // 蘇生回数を加算して復活させる
                if (work.chara != null)
                {
                    // The dead behaviour's ResurrectCount is raised before ReqResurrect is called.
                    // An entry whose character is null is simply dropped once its time runs out.
                    bhDead dead = work.chara.GetBehavior<bhDead>();
                    if(dead != null)
                    {
                        dead.ResurrectCount++;
                    }
                    work.chara.ReqResurrect(work.hpRate, work.hp);
                }
                _resurrects.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 敵のリピートを登録
    /// </summary>
    /// <param name="chara"></param>
    public void AddRepeat(CharaBehavior chara)
    {
        // Units without enemy info are never queued, and a repeat_type of 0 or below means no
        // repeat.
        if(chara._enemyInfo == null)
        {
            return;
        }

        // リピート設定から選んで時間を設定する
        int repeatID = chara._enemyInfo.repeat_type;
        if (repeatID > 0)
        {
            // 警告表示をリセット
            chara._enemyInfo.warningInfo = false;

            // The first table entry is the default when no ID matches. The loop does not stop at a
            // match, so with duplicate IDs the last one wins.
            RepeatEnemy repeat = Constants._repeatEnemyList[0];
            foreach (RepeatEnemy work in Constants._repeatEnemyList)
            {
                if (work._repeatID == repeatID)
                {
                    repeat = work;
                }
            }

            RepeatWork work2 = new RepeatWork();
            work2.chara = chara;
            // Random.Range with floats can return either bound. The result is then raised to at
            // least 2 seconds, so each countdown starts at or above the 2-second warning point in
            // UpdateRepeat; a 0.5 to 1.5 range, for example, becomes 2.0.
            work2.time = UnityEngine.Random.Range(repeat._minTime, repeat._maxTime);
            work2.time = UnityEngine.Mathf.Max(2.0f, work2.time);   // 最低2秒

            _repeats.Add(work2);
        }
    }

    //リピート予約クリア
    public void ClearRepeat()
    {
        _repeats.Clear();
    }

    // リピート更新
    private void UpdateRepeat()
    {
        // Besides the pauses of UpdateResurrect, repeats also stop once EnemyManager has ended
        // generation.
        if (!SingletonMonoBehaviour<BattleManager>.Instance.IsBattleTime() ||
            SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() ||
            SingletonMonoBehaviour<EnemyManager>.Instance.IsEndGenerate)
        {
            return;
        }

        for (int i = _repeats.Count - 1; i >= 0; i--)
        {
            RepeatWork work = _repeats[i];
            CharaBehavior chr = work.chara;
            // Entries whose enemy info has gone are dropped without repeating.
            if (chr._enemyInfo == null)
            {
                _repeats.RemoveAt(i);
                continue;
            }

            // 時間減らして0になったらリピートさせる
            work.time -= Time.deltaTime;

            // 既に生きていたら除外
            if (chr.IsAlive())
            {
                _repeats.RemoveAt(i);
            }
            else if (work.time < 0.0f)   // 戻る開始時間
            {
                // Unlike resurrection, the trigger needs the time to be strictly below zero.
                chr.ReqRepeat();
                _repeats.RemoveAt(i);
            }
            else if (chr._enemyInfo.warningInfo == false && work.time < 2.0f)   // 戻る開始時間の2秒前
            {
                // 警告を表示する
                float waveStart = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime() - SingletonMonoBehaviour<EnemyManager>.Instance.WaveStartTime + 2.0f;
                // waveStart is the time elapsed in the current wave plus 2 seconds, about when the
                // repeat falls due. For example, a battle time of 50 and a wave start of 40 give
                // 12.
                SingletonMonoBehaviour<EnemyManager>.Instance.DispEnemyLineWarning(chr._enemyInfo, waveStart, true, false);
            }
        }
    }
}
