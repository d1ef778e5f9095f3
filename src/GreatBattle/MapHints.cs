/*
 * Stores one hint per square id and returns it on request. Board fills it from the squares' help
 * messages at load time. Get hands back an empty-text Data for squares without a hint.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GreatBattle
{
    public class MapHints
    {
        private Dictionary<int, Data> _tips = new Dictionary <int, Data>();

        public MapHints()
        {}
        public void Register(Data data)
        {
            // A later hint for the same square id replaces the earlier one.
            _tips[data.squareId] = data;
        }

        /// <summary>
        /// 天の声のテキストを返す。登録されていないときは空を返す
        /// </summary>
        /// <returns>The text.</returns>
        public MapHints.Data Get(int squareId)
        {
            // The fallback is a new object on each call, with squareId left at 0.
            return _tips.ContainsKey(squareId) == false ?
                new MapHints.Data() { text = string.Empty } :
                _tips[squareId];
        }

        /// <summary>
        /// Squareから変換する
        /// </summary>
        /// <returns>The list from squares.</returns>
        /// <param name="squares">Squares.</param>
        public static List<Data> MakeListFromSquares(ReadOnlyCollection<Square> squares)
        {
            List<Data> datas = new List<Data>();
            foreach (var square in squares) {
                var data = new Data();
                data.squareId = square.id;
                // helpMessage picks a message at random on each read, so the text is fixed here
                // when the list is built.
                data.text = square.helpMessage;
                datas.Add(data);
            }
            return datas;
        }

        public class Data
        {
            public int squareId;
            public string text = string.Empty;

            public Data() { }
        }
    }
}
