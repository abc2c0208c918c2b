// Stand-in for the Unity engine's object model (it is not rebuilt here): objects, game objects,
// components, transforms, behaviours and coroutines, doing plainly what the engine does for the
// members that the game's scripts call. The frame loop lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public HideFlags hideFlags;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Gives the bare name in this stub, unlike Unity, which adds the type in parentheses after
		/// the name.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.Root().gameObject.kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true;
		internal bool isAsset;
		internal bool kept;

		internal string tag = "Untagged";

		public Transform transform { get; }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			// Every new game object gets a RectTransform in this stub, unlike Unity, which gives a
			// plain Transform to objects made from script.
			transform = new RectTransform();
			Attach(transform);
			if (!asset) Engine.roots.Add(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || destroyed || !activeFlag) return false;
				Transform p = transform.parentTransform;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (destroyed || activeFlag == value) return;
			activeFlag = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (!isAsset) Engine.RefreshComponent(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		internal Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Reaches no inactive object.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!(activeInHierarchy && Receive(methodName, value)) && options == SendMessageOptions.RequireReceiver)
				Console.WriteLine("Error: SendMessage " + methodName + " has no receiver on " + name);
		}

		// Calls the method on each of this object's scripts that has it; false where none has.
		internal bool Receive(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && Engine.Call(c, methodName, value)) received = true;
			return received;
		}

		internal void SendMessageUpwards(string methodName)
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
				t.gameObject.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// A tag that was never defined gives an empty array in this stub, unlike Unity, which
		/// throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Transform parent { get { return parentTransform; } }

		internal Transform Root() { return parentTransform == null ? this : parentTransform.Root(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>
		/// worldPositionStays is ignored in this stub, unlike Unity, which keeps the world
		/// position, rotation and scale when it is true.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays) { Engine.SetParent(this, parent); }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Rect rect;
		public Vector2 offsetMax;
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool wasLive;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!go.isAsset) Engine.RefreshComponent(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) return null;
			var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.done = true;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this && c.methodName == methodName) c.done = true;
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}

	public class ScriptableObject : Object
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int yieldFrame;
		internal float resumeTime;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}
}
