// Stand-in for the game engine (UnityEngine): the Java bridge answers as a device would, with defaults;
// an answer typed AndroidJavaObject is a new object that again answers defaults. showAlert2's question is held
// for the host (EngineHost.Alert) until a button is tapped.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_className;

		public AndroidJavaObject(string className, params object[] args) { m_className = className; }

		static T Answer<T>()
		{
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass("");
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("");
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "showAlert2") EngineHost.Alert = Array.ConvertAll(args, a => (string)a);
		}

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }

		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }

		public T GetStatic<T>(string fieldName) { return Answer<T>(); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
