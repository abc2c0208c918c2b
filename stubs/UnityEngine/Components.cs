// Stand-in for the Unity engine's math types, built-in components, UI, events and scene loading
// (it is not rebuilt here). Nothing is drawn: components hold the state that scripts set and the
// host shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
	}

	[Serializable]
	public struct Vector3
	{
		internal float x, y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		internal static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	[Serializable]
	public struct Quaternion
	{
		internal float x, y, z, w;

		/// <summary>The rotation of the given Euler angles in radians (z, then x, then y).</summary>
		public static Quaternion EulerAngles(Vector3 euler)
		{
			double cx = Math.Cos(euler.x / 2), sx = Math.Sin(euler.x / 2);
			double cy = Math.Cos(euler.y / 2), sy = Math.Sin(euler.y / 2);
			double cz = Math.Cos(euler.z / 2), sz = Math.Sin(euler.z / 2);
			return new Quaternion
			{
				x = (float)(sx * cy * cz + cx * sy * sz),
				y = (float)(cx * sy * cz - sx * cy * sz),
				z = (float)(cx * cy * sz - sx * sy * cz),
				w = (float)(cx * cy * cz + sx * sy * sz),
			};
		}
	}

	[Serializable]
	public struct Rect
	{
		public float width;

		public Rect(float x, float y, float width, float height) { this.width = width; }
	}

	/// <summary>The stand-in scene has no camera.</summary>
	public class Camera : Behaviour
	{
		public static Camera main { get { return null; } }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
	}

	public class SpriteRenderer : Behaviour
	{
		public int sortingOrder;
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
	}

	/// <summary>
	/// Keeps its parameters and a current state. A bool "Open" walks the state Opening then Open when set,
	/// Closing then Close when cleared, one state a frame (the controller every screen shares). events maps a
	/// state or trigger name to methods sent upwards from this object on the frame after Play or SetTrigger.
	/// </summary>
	public class Animator : Behaviour
	{
		[SerializeField] internal Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();

		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly List<(string name, int frame)> pending = new List<(string, int)>();
		string state = string.Empty;

		public void SetBool(string name, bool value) { parameters[name] = value; }

		public void SetFloat(string name, float value) { parameters[name] = value; }

		public void SetTrigger(string name) { pending.Add((name, Engine.frameCount)); }

		public void Play(string stateName)
		{
			state = stateName;
			pending.Add((stateName, Engine.frameCount));
		}

		public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { shortNameHash = StringToHash(state) };
		}

		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name) hash = (hash ^ c) * 16777619;
			return (int)hash;
		}

		internal void Step()
		{
			var due = pending.FindAll(p => p.frame < Engine.frameCount);
			pending.RemoveAll(p => p.frame < Engine.frameCount);
			foreach (var p in due)
				if (events.TryGetValue(p.name, out List<string> methods))
					foreach (string m in methods) gameObject.SendMessageUpwards(m);
			if (parameters.TryGetValue("Open", out object open))
			{
				string target = (bool)open ? "Open" : "Close";
				string between = (bool)open ? "Opening" : "Closing";
				if (state != target) state = state == between ? target : between;
			}
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// The persistent calls set in the editor, read from a prefab's JSON as "Method" or "Method arg": each
	/// calls the method on the nearest script that has it, on the event's object or its parents. Listeners
	/// added in code run after them.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<string> m_Calls = new List<string>();
		[SerializeField] internal GameObject m_Target;

		protected void InvokePersistent()
		{
			foreach (string call in m_Calls)
			{
				string[] p = call.Split(' ', 2);
				object arg = p.Length < 2 ? null : int.TryParse(p[1], out int n) ? n : (object)p[1];
				bool received = false;
				for (Transform t = m_Target.transform; !received && t != null; t = t.parent)
					received = t.gameObject.Receive(p[0], arg);
				if (!received) Console.WriteLine("Error: " + call + " has no receiver above " + m_Target.name);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (UnityAction call in listeners.ToArray()) call();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent();
			foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Image : MonoBehaviour
	{
		public enum FillMethod { Horizontal, Radial360 }

		public Sprite sprite;
		public float fillAmount = 1;
		public FillMethod fillMethod;
	}

	public class RawImage : MonoBehaviour
	{
		Material shown;

		public Material material { get { return shown ?? (shown = new Material()); } }
	}

	public class Button : MonoBehaviour
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : MonoBehaviour
	{
		[Serializable]
		internal class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = string.Empty;
		[SerializeField] internal OnChangeEvent onValueChanged = new OnChangeEvent();

		/// <summary>Fires onValueChanged when it changes.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value) return;
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Toggle : MonoBehaviour
	{
		[Serializable]
		internal class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] internal ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>Fires onValueChanged when it changes.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition;
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, Drag = 5 }

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene active;

		public static Scene GetActiveScene() { return active; }

		/// <summary>Destroys every object not kept by DontDestroyOnLoad, then has the host build the scene.</summary>
		public static void LoadScene(string sceneName)
		{
			foreach (GameObject g in Engine.Roots)
				if (!g.kept) Object.Destroy(g);
			active = new Scene { name = sceneName };
			Engine.SceneBuilder?.Invoke(sceneName);
		}
	}
}
