/*
 * Wraps treasure data, giving each instance a running number and checks for the chest kind. Data
 * holds the id and chest kind, and AsReadOnly returns a copy that Board hands out so the stored
 * entry stays unchanged.
 */
namespace GreatBattle
{
    public class Treasure
    {
        public enum Chest
        {
            Wooden = 1,
            Silver = 2,
            Gold = 3,
        }
        private int _uniqueId;
        /// <summary>
        /// Shared by all Treasure instances; the first one gets 1.
        /// </summary>
        static int uniqueCounter = 0;
        private Data _data;

        public Treasure(Data data)
        {
            _uniqueId = ++uniqueCounter;
            _data = data;
        }

        public int uniqueId
        {
            get { return _uniqueId; }
        }

        public bool IsWooden()
        {
            return _data.chest == Chest.Wooden;
        }

        public bool IsSilver()
        {
            return _data.chest == Chest.Silver;
        }

        public bool IsGold()
        {
            return _data.chest == Chest.Gold;
        }

        public class Data
        {
            /// <summary>
            /// Defaults to id -1 and a wooden chest, which is what Board.FindTreasure returns for
            /// an unknown id.
            /// </summary>
            public int id = -1;
            public Chest chest = Chest.Wooden;

            public Data() { }

            public Treasure.Data AsReadOnly()
            {
                return new Data() { id = this.id, chest = this.chest };
            }
        }
    }
}
