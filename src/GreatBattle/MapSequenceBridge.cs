namespace GreatBattle
{
    /// <summary>
    /// Singleton that carries the great battle's result data from the end request to the screens
    /// shown after it.
    /// </summary>
    public class MapSequenceBridge
    {
        private static MapSequenceBridge _instance = null;

        public Result.Data data;

        private MapSequenceBridge()
        {
        }

        public static MapSequenceBridge GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MapSequenceBridge();
            }
            return _instance;
        }
    }
}
