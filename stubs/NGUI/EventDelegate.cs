// Stand-in for the UI library (NGUI): EventDelegate, a callback kept in the lists that widgets run on events.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	/// <summary>
	/// Calls the target's method of that name (public or not, without parameters).
	/// </summary>
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute()
	{
		if (mCallback != null) {
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType) {
			MethodInfo mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (mi != null) {
				mi.Invoke(mTarget, null);
				return true;
			}
		}
		return false;
	}

	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (mCallback != null) return mCallback.Equals(other.mCallback);
		return other.mCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		if (mCallback != null) return mCallback.GetHashCode();
		return mMethodName != null ? mMethodName.GetHashCode() : 0;
	}

	/// <summary>
	/// Runs every delegate of the list in order. A delegate may change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray()) {
			if (del != null) del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	/// <summary>
	/// Adds the callback unless the list already holds it.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		Add(list, del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && !list.Contains(ev)) list.Add(ev);
	}
}
