// Stand-in for the Unity engine (UnityEngine): objects, components, scripts and transforms, as the
// game's scripts use them. Plain code written for this project from its callers; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored in this stub, so adding a script does not add its required
		/// component; Unity adds the required components when the script is added.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		private string m_name = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Unity's Equals counts a destroyed object as equal to null, as its == does; this stub
		/// compares references only.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Unity's ToString gives the name followed by the type in brackets; this stub returns the
		/// bare name.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static GameObject Instantiate(GameObject original) { return Engine.Clone(original); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		internal bool activeSelfField = true;
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when a tag is set that is not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			Engine.Join(this);
		}

		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get { return activeSelfField && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			if (activeInHierarchy) Engine.Wake(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.go = this;
			components.Add(component);
			Engine.Joined(component, true);
			Engine.Wake(this);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (var component in components) if (component is T found) return found;
			return default(T);
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(transform, found, includeInactive);
			return found.ToArray();
		}

		private static void Collect<T>(Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (Transform child in t) Collect(child, found, includeInactive);
		}

		/// <summary>Calls the named method on each script of this object, as Unity's SendMessage.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var script in components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, methodName, value);
		}

		/// <summary>An active object by name; "a/b/c" finds the active root a, then b/c below it, active or not.</summary>
		public static GameObject Find(string name)
		{
			int slash = name.IndexOf('/');
			if (slash < 0) return Engine.scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
			string rootName = name.Substring(0, slash);
			var root = Engine.scene.FirstOrDefault(o => o.transform.parent is null && o.name == rootName && o.activeSelf);
			Transform found = root?.transform.Find(name.Substring(slash + 1));
			return found is null ? null : found.gameObject;
		}

		public static GameObject FindWithTag(string tag) { return Engine.scene.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;
		/// <summary>
		/// Unity calls OnEnable and OnDisable when this flag changes; in this stub the setter only
		/// stores the value.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		/// <summary>
		/// Unity's StartCoroutine returns a Coroutine that can be stopped or yielded on; this stub
		/// returns nothing.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		private Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		/// <summary>Setting the parent keeps the world pose, as in Unity.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 worldPosition = position, worldScale = lossyScale;
				Quaternion worldRotation = rotation;
				m_parent?.children.Remove(this);
				m_parent = value;
				value?.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				localScale = value is null ? worldScale : Vector3.Divide(worldScale, value.lossyScale);
				if (gameObject.activeInHierarchy) Engine.Wake(gameObject);
			}
		}

		internal void Attach(Transform parent)
		{
			m_parent = parent;
			parent.children.Add(this);
		}

		internal void Detach()
		{
			m_parent?.children.Remove(this);
			m_parent = null;
		}

		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale { get { return m_parent is null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

		public Quaternion rotation
		{
			get { return m_parent is null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_parent is null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }
		public Vector3 InverseTransformPoint(Vector3 point) { return InverseTransformVector(point - position); }
		public Vector3 InverseTransformVector(Vector3 vector) { return Vector3.Divide(Quaternion.Inverse(rotation) * vector, lossyScale); }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }

		/// <summary>Finds a child by name or by a path of names, active or not.</summary>
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.FirstOrDefault(c => c.name == part);
				if (current is null) return null;
			}
			return current;
		}

		public Transform FindChild(string path) { return Find(path); }
	}
}
