// Stand-in for the game engine (UnityEngine): no physics world; colliders are value holders, ray casts
// hit the box and capsule colliders of the live objects, layers get numbers by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			m_direction = direction.normalized;
		}

		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }

		public Vector3 point { get; set; }

		public float distance { get; set; }
	}

	public struct Plane
	{
		Vector3 m_normal;
		float m_distance;

		public Plane(Vector3 inNormal, float d)
		{
			m_normal = inNormal.normalized;
			m_distance = d;
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float a = Vector3.Dot(ray.direction, m_normal);
			float b = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Mathf.Abs(a) < 1e-6f)
			{
				enter = 0f;
				return false;
			}
			enter = b / a;
			return enter > 0f;
		}
	}

	public static class Physics
	{
		// Every layer but "Ignore Raycast".
		const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.MaxValue, DefaultRaycastLayers);
		}

		// The nearest enabled box or capsule collider of a live object on the masked layers that the ray meets.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool hit = false;
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.IsLive || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_components)
				{
					BoxCollider box = c as BoxCollider;
					CapsuleCollider capsule = c as CapsuleCollider;
					Collider collider = (Collider)box ?? capsule;
					float distance;
					if ((object)collider == null || !collider.enabled) continue;
					if (!((object)box != null ? Meets(box, ray, out distance) : Meets(capsule, ray, out distance)) || distance > maxDistance) continue;
					if (hit && distance >= hitInfo.distance) continue;
					hit = true;
					hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.origin + ray.direction * distance };
				}
			}
			return hit;
		}

		// The ray in the box's own space against its extent (slabs), from the ray's origin forward.
		static bool Meets(BoxCollider box, Ray ray, out float distance)
		{
			Transform t = box.transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(ds[i]) < 1e-6f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) { distance = 0f; return false; }
					continue;
				}
				float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
				near = Mathf.Max(near, Mathf.Min(a, b));
				far = Mathf.Min(far, Mathf.Max(a, b));
			}
			// the distance is along the ray in the world, which the box's scale may stretch
			distance = (t.TransformPoint(o + d * near) - ray.origin).magnitude;
			return near <= far;
		}

		// The ray in the capsule's own space (upright, along y) against its segment swept by the radius: the
		// nearest of the side and the two end spheres, from the ray's origin forward.
		static bool Meets(CapsuleCollider capsule, Ray ray, out float distance)
		{
			Transform t = capsule.transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			float r = capsule.radius, half = Mathf.Max(capsule.height * 0.5f - r, 0f);
			Vector3 a = capsule.center - Vector3.up * half, b = capsule.center + Vector3.up * half;
			float best = float.MaxValue;
			// the side: the ray's part across the y axis through the centre, within the segment
			float qa = d.x * d.x + d.z * d.z, qb = (o.x - a.x) * d.x + (o.z - a.z) * d.z;
			float qc = (o.x - a.x) * (o.x - a.x) + (o.z - a.z) * (o.z - a.z) - r * r;
			if (qa > 1e-12f && qb * qb - qa * qc >= 0f)
			{
				float s = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
				if (s < 0f) s = (-qb + Mathf.Sqrt(qb * qb - qa * qc)) / qa;
				float y = o.y + d.y * s;
				if (s >= 0f && y >= a.y && y <= b.y) best = s;
			}
			foreach (Vector3 end in new[] { a, b })
			{
				Vector3 oc = o - end;
				float sa = Vector3.Dot(d, d), sb = Vector3.Dot(oc, d), sc = Vector3.Dot(oc, oc) - r * r;
				if (sa < 1e-12f || sb * sb - sa * sc < 0f) continue;
				float s = (-sb - Mathf.Sqrt(sb * sb - sa * sc)) / sa;
				if (s < 0f) s = (-sb + Mathf.Sqrt(sb * sb - sa * sc)) / sa;
				if (s >= 0f) best = Mathf.Min(best, s);
			}
			distance = best < float.MaxValue ? (t.TransformPoint(o + d * best) - ray.origin).magnitude : 0f;
			return best < float.MaxValue;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
	}

	public class Collider2D : Behaviour
	{
	}

	public struct LayerMask
	{
		int m_mask;

		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

		// The engine's built-in layers; the project's own layer names get free numbers on first use.
		static readonly List<string> s_layers = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = s_layers.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}
}
