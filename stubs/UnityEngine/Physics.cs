// Stand-in for the Unity engine's physics (UnityEngine): box colliders, ray casts, trigger events
// and layer masks. Plain code written for this project; bodies are not simulated, only queried.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance) { distance = 0f; return false; }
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
			Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction);
			float[] from = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
			if (Enumerable.Range(0, 3).All(i => System.Math.Abs(from[i]) <= half[i] + 1e-4f)) return false;
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(dir[i]) < 1e-9f)
				{
					if (System.Math.Abs(from[i]) > half[i]) return false;
					continue;
				}
				float t1 = (-half[i] - from[i]) / dir[i], t2 = (half[i] - from[i]) / dir[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
				if (near > far) return false;
			}
			distance = near;
			return true;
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
			foreach (var go in Engine.scene)
			{
				if ((layerMask >> go.layer & 1) == 0 || !go.activeInHierarchy) continue;
				foreach (var collider in go.components.OfType<Collider>())
				{
					if (collider.Raycast(origin, dir, out float distance) && distance <= maxDistance)
					{
						maxDistance = distance;
						hitInfo = new RaycastHit { point = origin + dir * distance, distance = distance, collider = collider };
						found = true;
					}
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
			var active = Engine.scene.Where(o => o.activeInHierarchy).ToList();
			var triggers = active.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.isTrigger).ToList();
			foreach (var body in active.Where(o => o.GetComponent<Rigidbody>() != null))
			{
				var collider = body.GetComponent<Collider>();
				if (collider == null || body.destroyed) continue;
				foreach (var trigger in triggers)
				{
					if (trigger.gameObject == body || trigger.destroyed) continue;
					bool overlapping = collider.bounds.Intersects(trigger.bounds);
					if (!overlapping) touching.Remove((collider, trigger));
					else if (touching.Add((collider, trigger)))
					{
						body.SendMessage("OnTriggerEnter", trigger);
						trigger.gameObject.SendMessage("OnTriggerEnter", collider);
					}
				}
			}
		}
	}
}
