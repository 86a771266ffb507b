// Stand-in for the Unity engine's physics (UnityEngine): box colliders, ray casts, trigger events
// and layer masks. Plain code written for this project; bodies are not simulated, only queried.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool isTrigger;
		public abstract Bounds bounds { get; }
		internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance);
	}

	/// <summary>A box turned and scaled with its object.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The world axis-aligned box around the turned box.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					var corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					Vector3 p = transform.TransformPoint(corner);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Slab test in the box's own space; a ray starting inside or on the box misses it, as in Unity.</summary>
		internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
		{
			distance = 0f;
			Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction), h = size * 0.5f;
			if (System.Math.Abs(o.x) <= h.x + 1e-4f && System.Math.Abs(o.y) <= h.y + 1e-4f && System.Math.Abs(o.z) <= h.z + 1e-4f) return false;
			float near = 0f, far = float.MaxValue;
			if (!Slab(o.x, d.x, h.x, ref near, ref far) || !Slab(o.y, d.y, h.y, ref near, ref far) || !Slab(o.z, d.z, h.z, ref near, ref far)) return false;
			distance = near;
			return true;
		}

		/// <summary>Narrows the ray's span inside the box to where it lies between the two faces of one axis.</summary>
		private static bool Slab(float from, float dir, float half, ref float near, ref float far)
		{
			if (System.Math.Abs(dir) < 1e-9f) return System.Math.Abs(from) <= half;
			float t1 = (-half - from) / dir, t2 = (half - from) / dir;
			near = Mathf.Max(near, Mathf.Min(t1, t2));
			far = Mathf.Min(far, Mathf.Max(t1, t2));
			return near <= far;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class LayerMask
	{
		private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "Waypoint", 8 }, { "Track", 9 }, { "Terrain", 10 },
		};

		public static int GetMask(params string[] names)
		{
			int mask = 0;
			foreach (string name in names) if (layers.TryGetValue(name, out int layer)) mask |= 1 << layer;
			return mask;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest box, on an active object whose layer is in the mask, that the ray meets within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (var collider in Engine.colliders)
			{
				GameObject go = collider.gameObject;
				if ((layerMask >> go.layer & 1) != 0 && collider.Raycast(origin, dir, out float distance) && distance <= maxDistance && go.activeInHierarchy)
				{
					maxDistance = distance;
					hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = collider };
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Sends OnTriggerEnter, once per entry, when the bounds of a body's collider come to overlap a
		/// trigger's: to the body's object with the trigger, and to the trigger's object with the body's collider.
		/// </summary>
		internal static void Triggers(HashSet<(Collider, Collider)> touching)
		{
			var active = Engine.colliders.Where(c => c.gameObject.activeInHierarchy).ToList();
			var triggers = active.Where(c => c.isTrigger).Select(c => (collider: c, bounds: c.bounds)).ToList();
			foreach (var body in active.Select(c => c.gameObject).Where(o => o.GetComponent<Rigidbody>() != null).Distinct().ToList())
			{
				var collider = body.GetComponent<Collider>();
				if (body.destroyed) continue;
				Bounds bounds = collider.bounds;
				foreach (var trigger in triggers)
				{
					if (trigger.collider.gameObject == body || trigger.collider.destroyed) continue;
					if (!bounds.Intersects(trigger.bounds)) touching.Remove((collider, trigger.collider));
					else if (touching.Add((collider, trigger.collider)))
					{
						body.SendMessage("OnTriggerEnter", trigger.collider);
						trigger.collider.gameObject.SendMessage("OnTriggerEnter", collider);
					}
				}
			}
		}
	}
}
