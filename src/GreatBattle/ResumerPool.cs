/*
 * Collects actions in one shared list and runs them all, in registration order, when SnapshotAll
 * is called; Clear drops them.
 */
using System;
using System.Collections.Generic;

namespace GreatBattle
{
	public class ResumerPool
	{
		private List<Action> _resumes = new List<Action>();

		private ResumerPool()
		{
		}

		private static ResumerPool _instance = null;
		public static ResumerPool GetInstance()
		{
			if (_instance == null) {
				_instance = new ResumerPool();
			}
			return _instance;
		}

		/// <summary>
		/// There is no duplicate check: an action registered twice runs twice.
		/// </summary>
		public void Register(Action snapshotFunction)
		{
			_resumes.Add(snapshotFunction);
		}

		public void Clear()
		{
			_resumes.Clear();
		}
		
		public void SnapshotAll()
		{
			foreach (Action snapshot in _resumes) {
				snapshot();
			}
		}
	}
}
