/*
 * Keeps one shared, lazily created list of enemy squares that callers add and remove themselves.
 * GetAll hands out a copy, so membership may change while a caller loops over it, and Get returns
 * the first square with a matching id, or null.
 */
using System.Collections.Generic;

namespace GreatBattle
{
	public class EnemySquarePool
	{
		private List<EnemySquare> _squares = new List<EnemySquare>();

		private EnemySquarePool()
		{
		}

		private static EnemySquarePool _instance = null;
		public static EnemySquarePool GetInstance()
		{
			if (_instance == null) {
				_instance = new EnemySquarePool();
			}
			return _instance;
		}

		public void Register(EnemySquare square)
		{
			_squares.Add(square);
		}

		public void UnRegister(EnemySquare square)
		{
			_squares.Remove(square);
		}

		public List<EnemySquare> GetAll()
		{
			return new List<EnemySquare>(_squares);
		}

		public EnemySquare Get(int id)
		{
			foreach (EnemySquare square in _squares) {
				if (square.id == id) {
					return square;
				}
			}
			return null;
		}

		public void Clear()
		{
			_squares.Clear();
		}
	}
}
