/*
 * Keeps party and enemy battle state in one shared, lazily created instance, so the state outlives
 * the scene that sets up a battle. Party slots and their statuses sit in four matching positions.
 * SetPartyCharacters or SetInitialStatuses fill them, SetHeroHp scales the saved HP onto a battle
 * character, and SetResultStatusesWin or SetResultStatusesLose write the outcome back. Statuses
 * are found by card index, not by slot. A WaveStatusBridge holds the enemies' remaining HP for a
 * continued battle: ClampEnemyHp caps it, SetEnemyStatus applies it, and the JSON and total
 * methods report party and enemy HP.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GreatBattle
{
    public class BattleManagerBridge
    {
        /********************
         * private variables
         */
        private List<StatusBridge> _statuses;
        /// <summary>
        /// One entry per party slot, null until a SetPartyCharacters overload fills that slot.
        /// </summary>
        private List<PartyCharacterBridge> _partyCharacters;
        /// <summary>
        /// Enemy parameters stored by SetEnemyHp and read later by GetEnemyHpJson.
        /// </summary>
        private List<BattleParam> _leftEnemies;

        /// <summary>
        /// Remaining enemy HP for a continued battle. An enemy array of null means the battle
        /// starts fresh, and IsContinue, GetContinueWave, SetEnemyStatus and ClampEnemyHp all test
        /// for it.
        /// </summary>
        public BattleManagerBridge.WaveStatusBridge _waveStatus;

        private int _preBattleLevel;

        /****************************
         * class define
         */
        public class StatusBridge
        {
            public int hp;          //>> 現在HP
            public int hpMax;       //>> HP最大値
            public int atk;         //>> AT
            public long heroIndex;  //>> カードの表示番号
            public bool canAwakening;   //>> 覚醒呪文が使用可能かどうかのフラグ
        }

        public class PartyCharacterBridge
        {
            public CharaInfo rewriter;  //>> リライター情報
            public CardInfo revenant;   //>> レヴェナント情報
        }

        /***************************
         * private functions
         */
        private BattleManagerBridge()
            : base()
        {
            // Exactly four slots are created here. The fixed loops of 4 in SetInitialStatuses and
            // SetResultStatusesLose depend on this count.
            _statuses = new List<StatusBridge>();
            _statuses.Add(new StatusBridge());
            _statuses.Add(new StatusBridge());
            _statuses.Add(new StatusBridge());
            _statuses.Add(new StatusBridge());

            _partyCharacters = new List<PartyCharacterBridge>();
            // Slots start as null so that GetCharaInfoAt and GetCardInfoAt return null for any
            // slot never filled.
            _partyCharacters.Add(null);
            _partyCharacters.Add(null);
            _partyCharacters.Add(null);
            _partyCharacters.Add(null);

            // Starts with a null enemy array, so a new instance is not treated as a continued
            // battle.
            _waveStatus = new BattleManagerBridge.WaveStatusBridge();
        }

        /***********************
         * static variables
         */
        private static BattleManagerBridge _instance = null;

        /**********************
         * function define
         */

        /**
         * @fn GetInstance
         * @brief インスタンスを取得
         */
        public static BattleManagerBridge GetInstance()
        {
            // Built on first request and kept until TearDown clears the static reference.
            if (_instance == null)
            {
                _instance = new BattleManagerBridge();
            }

            return _instance;
        }

        /**
         * @fn TearDown
         * @brief 解放処理
         */
        public void TearDown()
        {
            // Only drops the static reference. The next GetInstance builds a new object with empty
            // slots, and callers that still hold this object keep its old data.
            _instance = null;
        }

        /**
         * @fn SetEneset
         * @brief バトルシーンで使用するエネミー用パーティを登録する
         */
        public void SetEneset(Enemy enemyData)
        {
            EnesetInfo eneset = enemyData.GetData();
            EnemyManager.SetEneset(1, eneset);
            // The level the battle is fought at, before its result raises it.
            _preBattleLevel = MetaDataManager.GetInstance().lastResponse.battle_lv_current;
        }

        public int GetPreBattleLevel()
        {
            return _preBattleLevel;
        }

        /**
         * @fn SetPartyCharacters
         * @brief リライター、レヴェナント情報の登録
         */
        public void SetPartyCharacters( System.Collections.Generic.List<PlayerParty.Pair> party)
        {
            // Reads indexes 0 to 3 of party, so the list needs at least four entries. A null entry
            // leaves that slot holding whatever it held before.
            int max = 4;
            for (int idx = 0; idx < max; ++idx)
            {
                if (party[idx] == null)
                {
                    continue;
                }
                _partyCharacters[idx] = new PartyCharacterBridge();
                // This overload looks up the rewriter by its ID, while the parameterless overload
                // looks it up by index from the server party data.
                _partyCharacters[idx].rewriter = DataManager.user.player.GetCharaInfoByID(party[idx].rewriter.rewriterId);
                _partyCharacters[idx].revenant = DataManager.user.player.GetCardInfoByIndex(party[idx].revenant.heroIndex);
            }
        }

        /**
         * @fn SetPartyCharacters
         * @brief リライター、レヴェナント情報の登録
         */
        public void SetPartyCharacters()
        {
            // Party slots come from the last server response, and HP figures come from the copies
            // kept by PartyDataBridge.
            MetaDataManager.ResponseDataParty[] partyDatas = MetaDataManager.GetInstance().lastResponse.party;

            int max = 4;
            for (int idx = 0; idx < max; ++idx)
            {
                if (partyDatas[idx] == null)
                {
                    continue;
                }
                _partyCharacters[idx] = new PartyCharacterBridge();

                _partyCharacters[idx].rewriter = DataManager.user.player.GetCharaInfoByIndex(partyDatas[idx].live);
                _partyCharacters[idx].revenant = DataManager.user.player.GetCardInfoByIndex(partyDatas[idx].hero);

                // GetCharacterStatus returns a copy, or null when the hero is unknown. A null
                // result gives zero HP, zero attack, no awakening and card index -1.
                PartyDataBridge.Status status = PartyDataBridge.GetInstance().GetCharacterStatus(partyDatas[idx].hero);
                _statuses[idx].hp = (status != null) ? status.hp : 0;
                _statuses[idx].hpMax = (status != null) ? status.maxHp : 0;
                _statuses[idx].atk = (status != null) ? status.atk : 0;
                _statuses[idx].heroIndex = (status != null) ? status.heroIndex : -1;

                _statuses[idx].canAwakening = (status != null) ? status.canAwakening : false;
            }
        }

        /**
         * @fn SetInitialStatuses
         * @brief ステータスの登録
         */
        public void SetInitialStatuses(List<PlayerPartyCharacter> characters)
        {
            // characters must hold at least four entries. A null entry zeroes its slot and sets
            // card index -1, so card-index lookups never match that slot.
            for (int idx = 0; idx < 4; ++idx)
            {
                _statuses[idx].hp = (characters[idx] != null) ? characters[idx].life : 0;
                _statuses[idx].hpMax = (characters[idx] != null) ? characters[idx].maxLife : 0;
                _statuses[idx].atk = (characters[idx] != null) ? characters[idx].atk : 0;
                _statuses[idx].heroIndex = (characters[idx] != null) ? characters[idx].heroIndex : -1;

                _statuses[idx].canAwakening = (characters[idx] != null) ? characters[idx].canAwakening : false;
            }
        }

        /**
         * @fn SetResultStatusesWin
         * @brief リザルト用ステータスの登録（Win）
         */
        public void SetResultStatusesWin(List<CharaBehavior> players)
        {
            // Each slot is first set to 0 HP, so a hero with no matching battle character comes
            // out as defeated.
            for (int idx = 0; idx < this._statuses.Count; ++idx)
            {
                _statuses[idx].hp = 0;
                foreach (var player in players) 
                {
                    //INFO: タイムオーバー時に一部レヴェナントのbattleParamが存在しないことがある
                    if (player._heroWork._battleParam == null)
                    {
                        continue;
                    }
                    if (player._heroWork._battleParam.cardIndex == _statuses[idx].heroIndex)
                    {
                        decimal playerHp = player._param.hp;
                        decimal playerHpMax = player._param.hpMax;
                        // The battle character's HP fraction is carried over to the slot's own
                        // maximum. Example: 37 of 100 in battle with hpMax 1000 gives ratio 0.37,
                        // so hp becomes 370.
                        decimal hpRatio = playerHp / playerHpMax;
                        // decimal.Round uses banker's rounding, so a midpoint such as 2.5 becomes
                        // 2.
                        _statuses[idx].hp = decimal.ToInt32(decimal.Round(_statuses[idx].hpMax * hpRatio));
                        // Keeps the result from going above the slot maximum if rounding or the
                        // battle values push it over.
                        _statuses[idx].hp = System.Math.Min(_statuses[idx].hp, _statuses[idx].hpMax);
                        //INFO: 味方のHPが残っているのにHPが0になると、ゲームオーバー扱いになってしまう
                        if (_statuses[idx].hp <= 0 && player._param.hp > 0)
                        {
                            _statuses[idx].hp = 1;
                        }
                    }
                }
            }
        }

        /**
         * @fn SetResultStatusesLose
         * @brief リザルト用ステータスの登録（Lose）
         */
        public void SetResultStatusesLose()
        {
            for (int idx = 0; idx < 4; ++idx)
            {
                _statuses[idx].hp = 0;
            }
        }

        /**
         * @fn GetCharaInfoAt
         * @brief リライター情報の取得
         * @param [in] index 取得するキャラクタのインデックス
         */
        public CharaInfo GetCharaInfoAt(int index)
        {
            // Returns null past the fourth slot, for an empty slot, or when the list is missing.
            if(_partyCharacters == null || _partyCharacters.Count <= index || _partyCharacters[index] == null)
            {
                return null;
            }
            return _partyCharacters[index].rewriter;
        }

        /**
         * @fn GetCardInfoAt
         * @brief カード情報の取得
         * @param [in] index 取得するキャラクタのインデックス
         */
        public CardInfo GetCardInfoAt(int index)
        {
            if(_partyCharacters == null || _partyCharacters.Count <= index || _partyCharacters[index] == null)
            {
                return null;
            }
            return _partyCharacters[index].revenant;
        }

        /// <summary>
        /// Exposes the live list, so callers change the stored statuses directly.
        /// </summary>
        public List<BattleManagerBridge.StatusBridge> statuses { get { return this._statuses; } }
        
        /**
         * @fn SetHeroHp
         * @brief ヒーローHP の登録
         * @param [in] chara 設定するキャラクタ情報
         */
        public void SetHeroHp(CharaBehavior chara)
        {
            // Does nothing for characters without battle parameters, which leaves their battle HP
            // as it was.
            if (chara == null || chara._heroWork._battleParam == null)
            {
                return;
            }
            for (int idx = 0; idx < this._statuses.Count; ++idx)
			{
                if (chara._heroWork._battleParam.cardIndex == _statuses[idx].heroIndex)
                {
                    // The opposite of SetResultStatusesWin: the saved fraction is applied to the
                    // battle maximum. Example: 250 of 1000 saved, with battle hpMax 4000, gives
                    // 1000.
                    decimal currentHp = _statuses[idx].hp;
                    decimal hpMax = _statuses[idx].hpMax;
                    decimal hpRatio = currentHp / hpMax;
                    chara._param.hp = decimal.ToInt32(decimal.Round(chara._param.hpMax * hpRatio));
                    // Sets a floor of 1 so that a hero placed into battle always starts alive,
                    // even if the saved HP or rounding gives 0.
                    if (chara._param.hp <= 0)
                    {
                        chara._param.hp = 1;
                    }
                    // Only the first slot with a matching card index is used.
                    break;
                }
			}
        }

        /**
         * @fn GetHeroAttack
         * @brief AT の取得
         * @param [in] cardIndex カードインデックス
         */
        public int GetHeroAttack(long cardIndex)
        {
            for (int idx = 0; idx < this._statuses.Count; ++idx)
            {
                if(cardIndex == this._statuses[idx].heroIndex)
                {
                    return _statuses[idx].atk;
                }
            }
            // A card not found in any slot gets 1 as its default attack value.
            return 1;
        }

        /**
         * @fn GetHeroHpMax
         * @brief 最大HP の取得
         * @param [in] cardIndex カードインデックス
         */
        public int GetHeroHpMax(long cardIndex)
        {
            for (int idx = 0; idx < this._statuses.Count; ++idx)
            {
                if(cardIndex == this._statuses[idx].heroIndex)
                {
                    return _statuses[idx].hpMax;
                }
            }
            // Returns 1 rather than 0 for an unknown card, so dividing by this value does not hit
            // zero.
            return 1;
        }

        /**
         * @fn IsHeroAlive
         * @brief ヒーローの生存
         * @param [in] heroIndex ヒーローインデックス
         */
        public bool IsHeroAlive(long heroIndex)
        {
            for(int idx = 0; idx < this._statuses.Count; ++idx)
            {
                if(heroIndex == this._statuses[idx].heroIndex)
                {
                    return _statuses[idx].hp > 0;
                }
            }
            // A card held by no slot counts as not alive.
            return false;
        }

        /**
         * @fn CanAwakening
         * @brief 覚醒状態
         * @param [in] chara キャラクタ情報
         */
        public bool CanAwakening(CharaBehavior chara)
        {
            for (int idx = 0; idx < this._statuses.Count; ++idx)
            {
                // chara must have battle parameters here. No null check is made, unlike in
                // SetHeroHp.
                if (chara._heroWork._battleParam.cardIndex == _statuses[idx].heroIndex)
                {
                    return _statuses[idx].canAwakening;
                }
            }
            return false;
        }
        
        /**
         * @fn GetPartyCharacterHpJson
         * @brief 現在残りHPパーティのhp情報を返す
         */
        public string GetPartyCharacterHpJson(System.Collections.Generic.List<MusouManager.MusouResult> results)
        {
            List<object> jsonList = new List<object>();
            foreach (StatusBridge status in _statuses)
            {
                Dictionary<string, object> jsonUnit = new Dictionary<string, object>();
                jsonUnit["hero_idx"] = status.heroIndex;
                jsonUnit["hp_current"] = status.hp;
                // A musou result for the same hero takes priority over the stored awakening flag,
                // which is sent as 1 or 0.
                MusouManager.MusouResult result = results.Find((MusouManager.MusouResult a) => { return a.heroIdx == status.heroIndex; });
                if (result != null) {
                    jsonUnit["awakening"] = result.awakening;
                } else {
                    jsonUnit["awakening"] = status.canAwakening ? 1 : 0;
                }
                // Only positive card indexes are sent, so slots left at -1 or 0 are not included.
                if (status.heroIndex > 0) {
                    jsonList.Add(jsonUnit);
                }
            }

            return MiniJSON.Json.Serialize(jsonList);
        }
        
        /**
         * @fn SetEnemyHp
         * @brief 敵HPの登録（勝敗が決定したタイミングで呼ぶ）
         */
        public void SetEnemyHp(List<BattleParam> enemies)
        {
            // The list reference itself is kept, so GetEnemyHpJson reports each enemy's HP as it
            // is when that method runs.
            _leftEnemies = enemies;
        }

        /**
         * @fn GetEnemyHpJson
         * @brief 任意のタイミングの敵HP情報を順に返す
         */
        public string GetEnemyHpJson()
        {
            List<object> jsonList = new List<object>();
            // SetEnemyHp must be called first, because a foreach over a null list throws.
            foreach (BattleParam battleParam in _leftEnemies)
            {
                Dictionary<string, object> jsonUnit = new Dictionary<string, object>();
                jsonUnit["enemyIdx"] = battleParam.cardIndex;
                jsonUnit["hp_current"] = battleParam.hp;
                jsonList.Add(jsonUnit);
            }

            return MiniJSON.Json.Serialize(jsonList);
        }

        /**
         * @fn IsContinue
         * @brief 途中参戦かどうか
         */
        public bool IsContinue()
        {
            // A battle counts as continued only when saved enemy HP is present.
            return (this._waveStatus != null) && (this._waveStatus.enemy != null);
        }

        /**
         * @fn ClearEnemyStatus
         * @brief HP削った状態をクリアする
         */
        public void ClearEnemyStatus()
        {
            // Drops saved enemy HP. Afterwards IsContinue is false and GetContinueWave returns 1.
            this._waveStatus = new BattleManagerBridge.WaveStatusBridge();
        }

        /**
         * @fn SetEnemyStatus
         * @brief HP削った状態で生存している敵に設定する
         */
        public void SetEnemyStatus(BattleParam param)
        {
            if (param == null || this._waveStatus == null || this._waveStatus.enemy == null)
            {
                return;
            }

            // Every entry with a matching enemy index writes its HP, so with duplicates the last
            // match decides.
            for (int idx = 0; idx < this._waveStatus.enemy.Length; ++idx)
            {
                if (param.cardIndex == this._waveStatus.enemy[idx].enemyIdx)
                {
                    param.hp = this._waveStatus.enemy[idx].hp_current;
                }
            }
        }

        /**
         * @fn GetContinueWave
         * @brief 次が途中参戦戦闘戦闘中なら戦闘数を返す
         */
        public int GetContinueWave()
        {
            if (this._waveStatus == null || this._waveStatus.enemy == null)
            {
                // A fresh battle starts at wave 1.
                return 1;
            }

            return this._waveStatus.wave_seq;
        }

        public class WaveStatusBridge
        {
            public int wave_seq;
            public EnemyStatusBridge[] enemy;
            
            public class EnemyStatusBridge
            {
                public int enemyIdx;
                public int hp_current;
            }
        }
        
        /*********************
         * 敗走可能ＩＤリストの取得
         */
        public List<int>GetEventAbility()
        {
            //> MetaDataManager.GetInstance().lastResponse から敗走可能ＩＤリストを抜き出して返す
            List<int> ability_id_list =  new List<int>();
            
            MetaDataManager.ResponseData response = MetaDataManager.GetInstance().lastResponse;
            // ability_id_list and ability_status_list are parallel arrays. An ID is kept only when
            // the status at the same position is Using, and IDs past the end of the status array
            // are skipped.
            if(  response != null  && response.ability_id_list != null &&  response.ability_status_list != null){
                for( int idx=0; idx<response.ability_id_list.Length; idx++ ){
                    if( idx < response.ability_status_list.Length && response.ability_status_list[idx] == MetaDataManager.AbilityStatus.Using ){
                        ability_id_list.Add( response.ability_id_list[idx] );
                    }
                }
            }
            return ability_id_list;
        }
        
        /******************
         * 敵HPのクランプ
         */
        public void ClampEnemyHp( EnesetInfo eneset )
        {
            // Needs both saved enemy HP and the placement data for the upcoming battle.
            if (this._waveStatus == null || this._waveStatus.enemy == null 
                    || eneset == null || eneset.wave == null) {
                return;
            }
            
            float strength = DataManager.battle.rule.strength_hp;
    
            enemyParameter enemyParam = null;
    
            for (int idx = 0; idx < this._waveStatus.enemy.Length; ++idx)
            {            
                //>> 次戦闘の最大HP = 敵パラメータ表の最大HP * 配置ファイルの倍率 * 12億２５万補正
                int enemyIdx = this._waveStatus.enemy[idx].enemyIdx;
                
                //>> 倍率取得のためにwaveを探索
                EnemyInfo info = GetEnemyInfo( eneset, enemyIdx );
                
                //>> パラメータ取得
                if( enemyParam == null || enemyParam.cid != info.eneid ){
                    enemyParam = DataManager.enemy.get( info.eneid );
                }
                
                //>> 最大HP算出
                int max_hp = Mathf.FloorToInt(enemyParam.hp * info.hp / 100 * strength);
                
                //>> 計算したHPが戦闘戦闘の残りのHPを上回っていたら無効
                if ( max_hp < this._waveStatus.enemy[idx].hp_current )
                {
                    this._waveStatus.enemy[idx].hp_current = max_hp;
                }
            }
        }
    
        /// <summary>
        /// Searches every wave in order and returns the first enemy entry with that index, or null
        /// if none has it.
        /// </summary>
        private EnemyInfo GetEnemyInfo( EnesetInfo eneset, int idx ){
            foreach (WaveInfo wave in eneset.wave) {
                foreach (EnemyInfo info in wave.enemy) {
                    if (info.enemyIdx == idx) {
                        return info;
                    }
                }
            }
            return null;
        }
        
        /***********************
         * チャレンジ可能回数へ送信用
         */
        public int GetTotalEnemyHpCrrent()
        {
            // With no saved progress, the current total is the full maximum of all waves.
            if (this._waveStatus == null || this._waveStatus.enemy == null) {
                return GetTotalEnemyHpMax();
            }
            
            int hp = 0;
            for (int idx = 0; idx < this._waveStatus.enemy.Length; ++idx)
            {
                hp += this._waveStatus.enemy[idx].hp_current;
            }
            
            return hp;
        }
        
        /// <summary>
        /// Adds up the maximum HP of every enemy in every wave of the current battle, using the
        /// same formula as ClampEnemyHp.
        /// </summary>
        public int GetTotalEnemyHpMax()
        {
            int hp = 0;
            
            float strength = DataManager.battle.rule.strength_hp;
            
            WaveInfo[] waves = DataManager.battle.eneset.wave;
            if( waves != null ){
                foreach (WaveInfo wave in waves) {
                    foreach (EnemyInfo info in wave.enemy) {
                        enemyParameter param = DataManager.enemy.get( info.eneid );
                        int max_hp = Mathf.FloorToInt(param.hp * info.hp / 100 * strength);
                        hp += max_hp;
                    }
                }
            }
            
            return hp;
        }

        }
    }
