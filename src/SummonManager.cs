/*
 * Keeps the battle's summon meter and the list of free-summon characters. In the checks below each
 * free summon takes 2 units of the meter, and the UI gauge is always given half the count, so 10
 * units show as 5. CanSummon and UseSummon spend either a free slot or the character's cost, while
 * AddCount, AddFreeSummon and CreateSummonIcon keep count plus the free summons' space within
 * SummonCountMax. Update gathers time while IsSRECTime holds and calls CreateThief every 15 s up
 * to the ShimatoraBonus limit; damage dealt while a summon is active turns into battle points.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SummonManager : SingletonMonoBehaviour<SummonManager>
{
    /// <summary>
    /// Both values live in ParamS_int wrappers; the properties below read and write them through
    /// Value.
    /// </summary>
    MemShuffle.ParamS_int _summonCountMax = new MemShuffle.ParamS_int(0);	// 召喚メーターの最大値	
    MemShuffle.ParamS_int _summonCount = new MemShuffle.ParamS_int(0);		// 召喚メーターの値	
    List<CharaBehavior> _summonCharas = new List<CharaBehavior>();			// 召喚可能アクティブリスト（１回のみ出撃可）
    float _srecTime = 0;													// 出撃確認します時間
    int _srecCount = 0;														// 出撃確認しますカウント
    /// <summary>
    /// Carries leftover damage between points; reset when the first summon starts.
    /// </summary>
    int _totalDamage;														// 召喚オーブ獲得用トータルダメージ

    public int SummonCountMax {
        get {
            return _summonCountMax.Value;
        }
        set {
            _summonCountMax.Value = value;
        }
    }

    public int SummonCount {
        get {
            return _summonCount.Value;
        }
        set {
            _summonCount.Value = value;
        }
    }

    public List<CharaBehavior> SummonCharas {
        get {
            return _summonCharas;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize()
    {
        // Initialize sets the maximum to 10; Clear keeps the maximum and resets only the count and
        // list.
        SummonCountMax = 10;
        SummonCount = 0;
        _summonCharas.Clear();
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        SummonCount = 0;
        _summonCharas.Clear();
    }

    /// <summary>
    /// 召喚可能か
    /// </summary>
    public bool CanSummon( CharaBehavior chara )
    {
        // A character in the free list can be summoned whatever the meter; otherwise its
        // summonCost is compared with the raw count, not the halved value shown.
        if( _summonCharas.Any( x=>x == chara ) ){
            // フリー召喚の場合
            return true;
        }

        if (chara._param.summonCost <= SummonCount) {
            // コストが足りている
            return true;
        }

        return false;
    }

    /// <summary>
    /// 召喚マナを作成
    /// </summary>
    /// <param name="mana">Mana.</param>
    public int CreateSummonIcon(Vector3 startPos, int mana, CharaBehavior chara, int offsetIdx = 0, float wait = 0)
    {
        if( chara != null ){
            // Each pending slot (offsetIdx plus free summons) counts 2, and character icons must
            // leave one more unit: max 10, count 4, one free summon gives 6 < 9 at offset 0 and 8
            // at offset 1, but offset 2 gives 10 and returns 0.
            if ( ( offsetIdx + SummonCharas.Count() ) * 2 + SummonCount >= SummonCountMax-1 ) {
                return 0;
            }
        }
        else{
            if ( ( offsetIdx + SummonCharas.Count() ) * 2 + SummonCount >= SummonCountMax ) {
                return 0;
            }
        }

        InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
        GameObject obj = NGUITools.AddChild(intfMgr.GetBattleGUI()._nullCutIn, SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/SummonIcon", false) as GameObject);
        SummonIcon icon = obj.GetComponent<SummonIcon>();
        int idx = offsetIdx + SummonCharas.Count();
        // Mana icons sit after the filled part of the meter: count 4, one free summon and offset 0
        // give slot 1 + 2 = 3. Returns 1 when an icon was created.
        if( chara == null ){
            idx += (int)( SummonCount * 0.5f );
        }
        icon.Initialize(startPos, idx, mana, chara );
        icon.SetWaitTime( wait );
        return 1;
    }

    /// <summary>
    /// メーター加算
    /// </summary>
    public void AddCount(int count = 1)
    {
        SummonCount += count;

        // The count is capped at the maximum less the free summons' space; e.g. max 10 with two
        // free summons caps it at 6.
        int countMax = SummonCountMax - _summonCharas.Count * 2;
        if( SummonCount > countMax ){
            SummonCount = countMax;
        }

        InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
        intfMgr.GetSummonGauge().SetGauge( SummonCount * 0.5f, _summonCharas );
    }

    /// <summary>
    /// 召喚を使用
    /// </summary>
    public void UseSummon( CharaBehavior chara )
    {
        // Remove takes out one occurrence of the character; the cost path subtracts without
        // checking the meter.
        if( _summonCharas.Any( x=>x == chara ) ){
            // フリー召喚の場合
            _summonCharas.Remove( chara );
        }
        else{
            // コストを使用
            SummonCount -= chara._param.summonCost;
        }

        InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
        intfMgr.GetSummonGauge().SetGauge( SummonCount * 0.5f, _summonCharas );
    }

    /// <summary>
    /// 四虎ボーナスが可能か
    /// </summary>
    bool CanShimatoraBonus()
    {
        // The bonus stops once _srecCount reaches the ShimatoraBonus setting; until then it is due
        // whenever 15 s of _srecTime have built up, on the first round and later ones alike.
        if (_srecCount >= SingletonMonoBehaviour<BattleSettingManager>.Instance.ShimatoraBonus) {
            return false;
        }

        if (_srecCount == 0) {
            return _srecTime >= 15;
        }
        return _srecTime >= 15;
    }

    /// <summary>
    /// 四虎ボーナの戦闘出場回数をクリア
    /// </summary>
    public void ClearShimatoraBonusCount()
    {
        _srecTime = 0;
        _srecCount = 0;
    }

    /// <summary>
    /// フリー召喚キャラを追加
    /// </summary>
    public void AddFreeSummon(CharaBehavior chara)
    {
        if (chara != null) {
            int sumCount = SummonCount + _summonCharas.Count * 2;
            // A free summon is added only if its 2 units still fit: max 10, count 6 and one free
            // summon give 8 + 2 = 10, which fits, but a third would not.
            if (sumCount + 2 <= SummonCountMax) {
                _summonCharas.Add(chara);
                InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
                intfMgr.GetSummonGauge().SetGauge( SummonCount * 0.5f, _summonCharas );
            }
        }
    }

    /// <summary>
    /// フリー召喚キャラを削除
    /// </summary>
    public void RemoveFreeSummon(CharaBehavior chara)
    {
        if (chara != null && _summonCharas.Contains(chara)) {
            _summonCharas.RemoveAll( x=>x==chara);

            InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
            intfMgr.GetSummonGauge().SetGauge( SummonCount * 0.5f, _summonCharas );
        }
    }

    /// <summary>
    /// 召喚ゲージ追加ダメージを蓄積する
    /// </summary>
    /// <param name="damage">Damage.</param>
    public void AddTotalDamage(int damage, CharaBehavior attacker, CharaBehavior target)
    {
        if (IsSummon() )
        {
            this._totalDamage += damage;

            // One point is granted when accumulated damage reaches 120% of party attack, rounded
            // down, and only that amount is subtracted so excess carries over; e.g. attack 1000
            // needs 1200, and 1500 leaves 300. At most one point per call.
            int reqDmg = Mathf.FloorToInt( SingletonMonoBehaviour<PlayerManager>.Instance.GetPartyAttack() * 1.2f );

            if (reqDmg <= this._totalDamage)
            {
                SingletonMonoBehaviour<BattlePointManager>.Instance.CreatePoint(1, attacker, target );
                this._totalDamage -= reqDmg;
            }
        }
    }

    /// <summary>
    /// コスト表示
    /// </summary>
    public void ShowCost( CharaBehavior chara = null )
    {
        // A character that cannot currently be summoned is shown as no selection.
        if( chara != null && !chara.CanSummon() ){
            chara = null;
        }
        InterfaceManager intfMgr = SingletonMonoBehaviour<InterfaceManager>.Instance;
        intfMgr.GetSummonGauge().ShowCost( SummonCount * 0.5f, _summonCharas, chara );
    }

    /// <summary>
    /// 召喚できるか
    /// </summary>
    public bool IsSummon()
    {
        List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
        return players.Any( a => a.CanAction() && a.IsSummon() );
    }

    /// <summary>
    /// 召喚開始
    /// </summary>
    public void StartSummon( CharaBehavior chara )
    {
        // IsSummon is checked before GroundManager starts this summon, so the damage reset and
        // score cut-in happen only when no summon is already active.
        if( !IsSummon() ){
            // 召喚開始
            _totalDamage = 0;

            // スコア演出を開始
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().StartScoreCutIn();
        }
        SingletonMonoBehaviour<GroundManager>.Instance.StartSummon( chara );

        StopAllCoroutines();
    }

    /// <summary>
    /// 召喚終了
    /// </summary>
    public void FinishSummon()
    {
        // The check runs before GroundManager.FinishSummon, so the cut-in ends only if IsSummon is
        // already false at call time.
        if( !IsSummon() ){
            // 召喚終了
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().EndScoreCutIn();
        }
        SingletonMonoBehaviour<GroundManager>.Instance.FinishSummon();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Neither the timer nor the bonus advances outside battle time.
        if( !SingletonMonoBehaviour<BattleManager>.Instance.IsBattleTime() ){
            return;
        }

        if( SingletonMonoBehaviour<EnemyManager>.Instance.IsSRECTime() ){
            _srecTime += Time.deltaTime;
        }

        // 四虎ボーナスの発生
        if (CanShimatoraBonus() ) {
            // Subtracting 15 rather than zeroing keeps surplus time; e.g. 16.3 s leaves 1.3 s
            // toward the next bonus.
            SingletonMonoBehaviour<EnemyManager>.Instance.CreateThief( false );
            if (_srecCount == 0) {
                _srecTime -= 15;
            } else {
                _srecTime -= 15;
            }
            _srecCount++;
        }
    }
}
