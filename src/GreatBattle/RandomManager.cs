/*
 * Holds one process-wide seeded System.Random. Reset must be called with a seed first; until then
 * both Get overloads return 0.
 */
using System;

namespace GreatBattle
{
	public class RandomManager
	{
	    private	static RandomManager _instance = null;
	    public static RandomManager GetInstance()
	    {
	        if (_instance == null)
	            _instance = new RandomManager();
	        return _instance;
	    }

        private System.Random _generator;

	    private RandomManager()
	    {}

        public void Reset(int seed)
        {
            // A new generator per call, so resetting with the same seed replays the same sequence.
            _generator = new System.Random(seed);
        }

        public int Get(int max)
        {
            if (_generator == null) return 0;

            return _generator.Next(max);
        }

		public int Get(int min, int max)
		{
			if (_generator == null) return 0;

			// The upper bound is exclusive: Get(1, 4) yields 1, 2 or 3.
			return _generator.Next(min, max);
		}
	}
}
