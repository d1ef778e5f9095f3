// Stand-in for the game engine (UnityEngine): coroutines and what they can yield (null, WaitForSeconds,
// WaitWhile, WWW, AsyncOperation, a nested IEnumerator, another Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitWhile
	{
		internal readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_methodName;
		internal bool m_done;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_waitFrame;
		float m_waitUntil;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			c.m_stack.Push(routine);
			s_running.Add(c);
			owner.m_routines.RemoveAll(r => r.m_done);
			owner.m_routines.Add(c);
			c.Step(true);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in owner.m_routines)
				if (!c.m_done && which(c)) c.m_done = true;
		}

		internal static void Clear() { s_running.Clear(); }

		// One pass over the running coroutines (after Update each frame).
		internal static void StepAll()
		{
			foreach (Coroutine c in s_running.ToArray()) c.Step(false);
			s_running.RemoveAll(c => c.m_done);
		}

		bool Ready()
		{
			if (m_wait == null) return m_waitFrame < Time.frameCount;
			if (m_wait is WaitForSeconds) return m_waitFrame < Time.frameCount && Time.time >= m_waitUntil;
			WaitWhile ww = m_wait as WaitWhile;
			if (ww != null) return !ww.m_predicate();
			WWW www = m_wait as WWW;
			if (www != null) return www.isDone;
			AsyncOperation op = m_wait as AsyncOperation;
			if (op != null) return op.isDone;
			Coroutine co = m_wait as Coroutine;
			if (co != null) return co.m_done;
			return m_waitFrame < Time.frameCount;
		}

		void Step(bool first)
		{
			if (m_done) return;
			if (m_owner.m_destroyed || !m_owner.m_gameObject.IsLive) { m_done = true; return; }
			if (!first)
			{
				try
				{
					if (!Ready()) return;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_done = true;
					return;
				}
			}
			while (true)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_done = true;
					return;
				}
				if (m_done) return;
				if (!moved)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { m_done = true; return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = y;
				m_waitFrame = Time.frameCount;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) m_waitUntil = Time.time + wfs.m_seconds;
				return;
			}
		}
	}
}
