/*
 * Keeps one shared, lazily created list of board squares. GetAll returns a copy so the pool can
 * change while a caller loops over it, and Get returns the first square with the given uniqueId,
 * or null.
 */
using System.Collections.Generic;

namespace GreatBattle
{
	public class SquarePool
	{
		private List<Square> _squares = new List<Square>();

		private SquarePool()
		{
		}
		
		private static SquarePool _instance = null;
		public static SquarePool GetInstance()
		{
			if (_instance == null) {
				_instance = new SquarePool();
			}
			return _instance;
		}
		
		public void Register(Square square)
		{
			_squares.Add(square);
		}
		
		public void UnRegister(Square square)
		{
			_squares.Remove(square);
		}
		
		public List<Square> GetAll()
		{
			return new List<Square>(_squares);
		}
		
		public Square Get(int uniqueId)
		{
			foreach (Square square in _squares) {
				if (square.uniqueId == uniqueId) {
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
