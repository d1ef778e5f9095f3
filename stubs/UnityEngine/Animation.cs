// Stand-in for the game engine (UnityEngine): legacy Animation and ParticleSystem that only keep time:
// a state plays for its clip's length (1 s when the length is unknown) and then ends as its wrap mode says.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public enum AnimationCullingType { AlwaysAnimate = 0 }

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
	}

	public sealed class AnimationClip : Object
	{
		internal AnimationEvent[] m_events = new AnimationEvent[0];

		public WrapMode wrapMode;

		// Clip data is not loaded: every clip lasts the stand-in's fixed length.
		public float length { get { return 1f; } }

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])m_events.Clone(); }
			set { m_events = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			Array.Resize(ref m_events, m_events.Length + 1);
			m_events[m_events.Length - 1] = evt;
		}

		// Poses are not computed.
		public void SampleAnimation(GameObject go, float time) { }
	}

	// Serializable so that Instantiate copies an Animation's states with it.
	[Serializable]
	public sealed class AnimationState
	{
		internal Animation m_owner;
		internal bool m_enabled;
		float m_time;

		public string name { get; internal set; }

		public AnimationClip clip { get; internal set; }

		public float speed = 1f;

		public WrapMode wrapMode;

		public int layer;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public float time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public float length { get { return clip ? clip.length : 1f; } }

		public float normalizedTime
		{
			get { return m_time / length; }
			set { m_time = value * length; }
		}

		internal WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (clip && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				return m_owner.wrapMode;
			}
		}

		internal void Advance(float dt)
		{
			if (!m_enabled) return;
			float from = m_time;
			m_time += dt * speed;
			float len = length;
			SendEvents(from, m_time);
			bool past = speed >= 0f ? m_time >= len : m_time <= 0f;
			if (!past) return;
			switch (EffectiveWrap)
			{
				case WrapMode.Loop:
					m_time = Mathf.Repeat(m_time, len);
					break;
				case WrapMode.PingPong:
					m_time = speed >= 0f ? 2f * len - m_time : -m_time;
					speed = -speed;
					break;
				case WrapMode.ClampForever:
					m_time = Mathf.Clamp(m_time, 0f, len);
					break;
				default:
					m_enabled = false;
					m_time = 0f;
					break;
			}
			// a loop's new round passes the events from its start again
			if (m_enabled && (speed >= 0f ? m_time < from : m_time > from)) SendEvents(speed >= 0f ? -1f : len + 1f, m_time);
		}

		// The clip's events that playback passed going from one time to the other go to the object's scripts.
		void SendEvents(float from, float to)
		{
			if (!clip) return;
			foreach (AnimationEvent e in clip.m_events)
				if (from < to ? from < e.time && e.time <= to : to <= e.time && e.time < from)
					m_owner.gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationState> m_states = new List<AnimationState>();
		readonly List<string> m_queue = new List<string>();
		// Clips given by AddClip or clip: only those exist. A stand-in Animation given none (built by the
		// host in place of a prefab's) answers every name with a state of the fixed length.
		[SerializeField] bool m_hasClips;
		[SerializeField] AnimationClip m_clip;

		public WrapMode wrapMode;
		public AnimationCullingType cullingType;
		// The default clip plays by itself once the object is live, as the engine plays it on start.
		public bool playAutomatically = true;
		bool m_autoPlayed;

		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value) { m_hasClips = true; AddState(value, value.name); }
			}
		}

		AnimationState AddState(AnimationClip c, string name)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				s = new AnimationState { m_owner = this, name = name };
				m_states.Add(s);
			}
			s.clip = c;
			return s;
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_states)
				if (s.name == name) return s;
			return null;
		}

		AnimationState State(string name)
		{
			AnimationState s = Find(name);
			if (s == null && !m_hasClips) s = AddState(EngineHost.BlankClip(name), name);
			return s;
		}

		public AnimationState this[string name] { get { return State(name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			m_hasClips = true;
			AddState(clip, newName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = State(name);
			return s == null ? null : s.clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states)
					if (s.m_enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.m_enabled;
		}

		string DefaultName { get { return m_clip ? m_clip.name : ""; } }

		public bool Play() { return Play(DefaultName, PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode) { return Play(DefaultName, mode); }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = State(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			// Every other playing state is stopped and rewound whatever its layer, and mode is not
			// read, unlike Unity, where StopSameLayer stops only the states of the same layer.
			foreach (AnimationState o in m_states)
				if (o != s && o.m_enabled) { o.m_enabled = false; o.time = 0f; }
			m_queue.Clear();
			s.m_enabled = true;
			return true;
		}

		/// <summary>
		/// Both overloads play at once with no blend, and fadeLength is ignored, unlike Unity,
		/// which fades the states' weights over the fade length.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			AnimationState s = State(animation);
			if (s == null) return null;
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
			else m_queue.Add(animation);
			// Returns the named state itself, unlike Unity, which plays a queued clip through a
			// new copy of the state and returns that copy.
			return s;
		}

		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }

		public void Stop()
		{
			m_queue.Clear();
			foreach (AnimationState s in m_states) { s.m_enabled = false; s.time = 0f; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_states) s.time = 0f;
		}

		// Poses are not computed.
		public void Sample() { }

		internal void Advance(float dt)
		{
			if (!m_autoPlayed)
			{
				m_autoPlayed = true;
				if (playAutomatically && m_clip && !isPlaying) Play();
			}
			foreach (AnimationState s in m_states.ToArray()) s.Advance(dt);
			if (m_queue.Count > 0 && !isPlaying)
			{
				string next = m_queue[0];
				m_queue.RemoveAt(0);
				AnimationState s = State(next);
				if (s != null) s.m_enabled = true;
			}
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			readonly ParticleSystem m_system;

			internal EmissionModule(ParticleSystem system) { m_system = system; }

			public bool enabled
			{
				get { return m_system.m_emission; }
				set { m_system.m_emission = value; }
			}
		}

		internal bool m_emission = true;
		// Plays on awake, as the engine's default does.
		bool m_playing = true;
		bool m_paused;
		float m_elapsed;

		// Effects are not loaded: each lasts the stand-in's fixed length once, unless set to loop.
		public float duration { get { return 1f; } }

		public bool loop;
		public float startDelay;
		public float startLifetime = 1f;
		public float startRotation;

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isPlaying { get { return m_playing && !m_paused; } }

		public bool isPaused { get { return m_paused; } }

		/// <summary>
		/// Always 0, since no particles are made, unlike Unity, which counts the live particles.
		/// </summary>
		public int particleCount { get { return 0; } }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_paused) p.m_elapsed = 0f;
				p.m_playing = true;
				p.m_paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_playing = false;
				p.m_paused = false;
			}
		}

		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_elapsed = restart ? t : p.m_elapsed + t;
				p.m_playing = true;
				p.m_paused = true;
				p.Advance(0f);
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		internal void Advance(float dt)
		{
			if (!m_playing || m_paused) return;
			m_elapsed += dt;
			if (!loop && m_elapsed >= startDelay + duration) m_playing = false;
		}
	}
}
