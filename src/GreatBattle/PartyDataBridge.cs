/*
 * Keeps one Status per party hero: HP, attack, skill counts and awakening. These are built by
 * SetPartyInfo and updated by hero index in UpdatePartyInfo. Reads return copies or a read-only
 * view, and BattleManagerBridge draws its starting statuses from them. Apart from that it tracks
 * which hero index fills each party member slot, taken from MetaDataManager, where 0 marks an
 * empty slot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GreatBattle
{
    public class PartyDataBridge
    {
        /*************************
         * private variables
         */
        private List<PartyDataBridge.Status> _statuses = new List<Status>();
        private int _selectedCharacterIndex;

        /// <summary>
        /// Null until SetPartyMembers or UpdatePartyMember runs. A value of 0 marks an empty slot.
        /// </summary>
        private List<long> _partyHeroIndexes;

        /************************
         * class define
         */
        public class Status
        {
            public long heroIndex;  //> カード表示番号
            public int hp;          //> 現在のHP
            public int maxHp;       //> 最大HP
            public int atk;         //> 攻撃力
            public int lifeCnt;     //> λスキル使用回数
            public int lifeCntMax;  //> λスキル最大使用回数
            public bool canAwakening;   //> 覚醒呪文使用可能かどうかのフラグ
            public bool forbidden;  //> 出撃禁止

            /// <summary>
            /// Copies every field, so callers of GetCharacterStatus can change the result without
            /// touching the stored status.
            /// </summary>
            public Status Clone()
            {
                return new Status(){
                    heroIndex = this.heroIndex,
                    hp = this.hp,
                    maxHp = this.maxHp,
                    atk = this.atk,
                    lifeCnt = this.lifeCnt,
                    lifeCntMax = this.lifeCntMax,
                    canAwakening = this.canAwakening,
                    forbidden = this.forbidden
                };
            }
        }

        /************************
         * function define
         */
        private PartyDataBridge()
            :base()
        {
        }
    
        /***********************
         * static variables
         */
        private static PartyDataBridge _instance = null;
    
        /************************
         * function define
         */
        public static PartyDataBridge GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PartyDataBridge();
            }
            
            return _instance;
        }

        public void SetPartyInfo( List<PlayerPartyCharacter> characters, Player player )
        {
            // Rebuilds the list from scratch, so heroes missing from characters are dropped.
            this._statuses.Clear();

            foreach (PlayerPartyCharacter character in characters)
            {
                if (character.isChip)
                {
                    // チップキャラ呪文によって加算されたキャラクター。
                    // 経路選択で表示しているキャラクター情報に加えてあげる必要はないだろ
                    continue;
                }
                
                // forbidden is not set here, so every rebuilt status starts with it false.
                this._statuses.Add( new Status(){
                    heroIndex = character.heroIndex,
                    hp = character.life,
                    maxHp = character.maxLife,
                    atk = character.atk,
                    lifeCnt = character.lifeCnt,
                    lifeCntMax = character.lifeCntMax,
                    canAwakening = character.canAwakening
                });
            }
        }
        
        /**
         * @fn
         * @brief 上陸後の状態を設定する
         */
        public void UpdatePartyInfo( List<PlayerPartyCharacter> characters )
        {
            Status status = null;

            foreach (PlayerPartyCharacter character in characters)
            {
                // Matches by hero index. Characters not already in the list are ignored, and
                // maxHp, atk and lifeCntMax stay unchanged.
                status = this._statuses.Find((Status p) => p.heroIndex == character.heroIndex);
                if (status != null)
                {
                    status.hp = character.life;
                    status.lifeCnt = character.lifeCnt;
                    status.canAwakening = character.canAwakening;
                }
            }
        }

        /**
         * @fn IsPartyWipedOut
         * @brief 現在HPが0以下のカードのみで編成されているパーティかどうか
         * @params [in] partyHeros パーティ
         */
        public bool IsPartyWipedOut(List<long> partyHeros)
        {
            // Starts as true, so a null or empty list, or one whose heroes are all unknown or at 0
            // HP, counts as wiped out.
            bool isPartyWipedOut = true;
            if (partyHeros != null && partyHeros.Count > 0)
            {
                foreach (long hero in partyHeros)
                {
                    PartyDataBridge.Status status = null;

					status = this._statuses . Find((Status p) => p.heroIndex == hero);

                    if (status != null && status.hp > 0)
                    {
                        isPartyWipedOut = false;
                        break;
                    }
                }
            }
            return isPartyWipedOut;
        }

        public void SelectCharacter( int index )
        {
            this._selectedCharacterIndex = index;
        }

        public ReadOnlyCollection<PartyDataBridge.Status> GetPartyInfo( )
        {
            // The list cannot be changed through this view, but the Status objects in it are the
            // stored ones.
            return this._statuses.AsReadOnly();
        }

        /**
         * @return nullは見つからなかった
         */
        public PartyDataBridge.Status GetCharacterStatus( long heroIndex )
        {
            foreach (var status in this._statuses)
            {
                if (status.heroIndex == heroIndex)
                {
                    // Returns a copy so that the stored status changes only through SetPartyInfo
                    // and UpdatePartyInfo.
                    return status.Clone();
                }
            }
            return null;
        }

        public void SetPartyMembers(List<long> members)
        {
            _partyHeroIndexes = members;
        }
        public List<long> GetPartyMembers()
        {
            return _partyHeroIndexes;
        }
        public bool IsMemberEmpty(int index)
        {
            if (_partyHeroIndexes == null)
            {
                return true;
            }
            // index must be inside the list. A slot holding 0 counts as empty.
            return _partyHeroIndexes[index] == 0;
        }
        public List<long> GetPartyRewriters()
        {
            return MetaDataManager.GetInstance().GetPartyRewriterIds();
        }
        public List<long> GetAllMembers()
        {
            List<long> list = new List<long>();
            foreach (var status in _statuses)
            {
                list.Add(status.heroIndex);
            }
            return list;
        }

        public void UpdatePartyMember()
        {
            // Replaces the member list with the one from MetaDataManager, which may be null.
            _partyHeroIndexes = MetaDataManager.GetInstance().GetPartyRevenantIds();

            if (_partyHeroIndexes != null) {
                // 空だった場合 リザルトで返ってくる値が-1なので補正する
                for (int i = 0; i < _partyHeroIndexes.Count; ++i) {
                    if (_partyHeroIndexes[i] < 0) {
                        // Turns -1 into 0, so IsMemberEmpty recognizes the slot as empty.
                        _partyHeroIndexes[i] = 0;
                    }
                }
            }
        }
    }
}
