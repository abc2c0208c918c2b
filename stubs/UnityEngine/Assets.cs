// Stand-in for the Unity engine's assets and serialization (it is not rebuilt here): Resources
// reads the game's JSON prefabs and assets from src/Resources (format in README.md),
// JsonUtility and Instantiate copy serialized fields as the engine does, missing art is a blank
// placeholder, and WWW does a plain HTTP request.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	internal class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class ResourceRequest : YieldInstruction
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// Loads at once and returns the request with its asset already set. Unity's request loads
		/// over later frames, and its asset is ready only once the request is done.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

		internal static Object Load(string path, Type type)
		{
			// Art and sound paths always give a blank placeholder named after the path, even where
			// no such asset exists. Unity's Resources.Load gives null for a path with no asset.
			if (type == typeof(AudioClip) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite))
				return Cached("art:" + path, () => Placeholder(path, type));
			if (type == typeof(TextAsset))
			{
				string txt = Path.Combine(root, path + ".txt");
				return Cached("txt:" + path, () => File.Exists(txt) ? new TextAsset { name = path, text = File.ReadAllText(txt) } : null);
			}
			string file = Path.Combine(root, path + ".json");
			Object o = Cached(path, () => File.Exists(file) ? Read(JObject.Parse(File.ReadAllText(file)), Path.GetFileName(path)) : null);
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Object Cached(string key, Func<Object> make)
		{
			if (!cache.TryGetValue(key, out Object o)) cache[key] = o = make();
			return o;
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Sprite)) return new Sprite { name = path };
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(null) { name = path };
			return new AudioClip { name = path };
		}

		static Object Read(JObject json, string name)
		{
			if (json["script"] == null) return Prefab(json, name, null);
			var asset = (ScriptableObject)Activator.CreateInstance(Serial.FindType((string)json["script"]), true);
			asset.name = name;
			Serial.Fill(asset, json, null);
			return asset;
		}

		/// <summary>A prefab: an asset GameObject, outside the scene.</summary>
		internal static GameObject Prefab(JObject json, string name, Transform parent)
		{
			var go = new GameObject(name, true) { tag = (string)json["tag"] ?? "Untagged", activeFlag = (bool?)json["active"] ?? true };
			if (parent != null) Engine.SetParent(go.transform, parent);
			var filled = new List<(Component, JObject)>();
			foreach (var p in (json["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				filled.Add((go.AddComponent(Serial.FindType(p.Name)), (JObject)p.Value));
			foreach (var p in (json["children"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				Prefab((JObject)p.Value, p.Name, go.transform);
			foreach (var (c, fields) in filled) Serial.Fill(c, fields, go);
			return go;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return Serial.Write(obj, obj.GetType()).ToString(Newtonsoft.Json.Formatting.None); }

		public static void FromJsonOverwrite(string json, object objectToOverwrite) { Serial.Fill(objectToOverwrite, JObject.Parse(json), null); }
	}

	/// <summary>Serialized fields as the engine sees them: public or [SerializeField], not properties.</summary>
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type t))
			{
				var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).ToList();
				t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
				types[name] = t ?? throw new ArgumentException("Unknown type " + name);
			}
			return t;
		}

		internal static FieldInfo[] Fields(Type type)
		{
			if (!fields.TryGetValue(type, out FieldInfo[] list))
			{
				var found = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					found.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
				fields[type] = list = found.ToArray();
			}
			return list;
		}

		static Type Element(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return t.GetGenericArguments()[1];
			return null;
		}

		static bool Serializable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// Any struct and any Dictionary counts as serializable here. Unity's serializer skips
			// Dictionary fields and user structs that lack [Serializable].
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = Element(t);
			return e != null ? Serializable(e) : t.IsDefined(typeof(SerializableAttribute), false);
		}

		// A game script's Component or GameObject field left out of a prefab is wired to the child
		// (or descendant) named after it, made blank where there is none.
		internal static void Fill(object target, JObject json, GameObject owner)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JToken token = json[f.Name];
				if (token != null)
					f.SetValue(target, Read(token, f.FieldType, owner, f.Name));
				else if (owner != null && target.GetType().Assembly != typeof(Object).Assembly && f.GetValue(target) == null
					&& (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
				{
					Transform child = Descendant(owner.transform, f.Name);
					f.SetValue(target, Part(child != null ? child.gameObject : Resources.Prefab(new JObject(), f.Name, owner.transform), f.FieldType));
				}
			}
		}

		static Transform Descendant(Transform parent, string name)
		{
			foreach (Transform t in parent)
				if ((t.name == name ? t : Descendant(t, name)) is Transform found) return found;
			return null;
		}

		static Object Part(GameObject go, Type type)
		{
			if (type == typeof(GameObject)) return go;
			Component c = go.GetComponent(type);
			if (c == null)
			{
				c = go.AddComponent(type);
				Fill(c, new JObject(), go);
			}
			return c;
		}

		static object Read(JToken token, Type type, GameObject owner, string name)
		{
			if (token.Type == JTokenType.Null) return null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (token is JObject inline && owner != null) return Part(Resources.Prefab(inline, name, owner.transform), type);
				return token.Type == JTokenType.String ? Resources.Load((string)token, type) : null;
			}
			if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (int)token);
			if (type.IsPrimitive || type == typeof(string)) return token.ToObject(type);
			Type e = Element(type);
			if (type.IsArray || (e != null && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var items = token.Select(t => Read(t, e, owner, name)).ToList();
				IList list = type.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
					if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
				return list;
			}
			if (e != null)
			{
				var dict = (IDictionary)Activator.CreateInstance(type);
				foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Read(p.Value, e, owner, name);
				return dict;
			}
			object value = Activator.CreateInstance(type, true);
			if (value is UnityEventBase persistent)
			{
				persistent.m_Calls = token.Select(t => (string)t).ToList();
				persistent.m_Target = owner;
			}
			else
				Fill(value, (JObject)token, null);
			return value;
		}

		internal static JToken Write(object value, Type type)
		{
			// References to engine objects are written as null, while Unity's JsonUtility writes
			// an instance id for them. Unity also leaves dictionaries out, which this writes as
			// JSON objects.
			if (value == null || value is Object) return JValue.CreateNull();
			if (type.IsEnum) return new JValue(Convert.ToInt32(value));
			if (type.IsPrimitive || type == typeof(string)) return new JValue(value);
			if (value is IDictionary dict)
				return new JObject(dict.Keys.Cast<object>().Select(k => new JProperty(k.ToString(), Write(dict[k], Element(type)))));
			if (value is IList list) return new JArray(list.Cast<object>().Select(v => Write(v, Element(type))));
			return new JObject(Fields(type).Select(f => new JProperty(f.Name, Write(f.GetValue(value), f.FieldType))));
		}

		/// <summary>Instantiate's copy: references inside the copy point at the copies, other objects stay.</summary>
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map));
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type type = value.GetType();
			if (type.IsValueType || type == typeof(string)) return value;
			if (value is Array a)
			{
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map), i);
				return copy;
			}
			object made = Activator.CreateInstance(type, true);
			if (value is IDictionary d)
				foreach (object k in d.Keys) ((IDictionary)made)[k] = Copy(d[k], map);
			else if (value is IList l)
				foreach (object v in l) ((IList)made).Add(Copy(v, map));
			else
				CopyFields(value, made, map);
			return made;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			// Only records the state and prints a line, so nothing is heard. isPlaying stays true
			// until Stop, whereas Unity's turns false when a clip that does not loop ends.
			isPlaying = true;
			Console.WriteLine("[audio] play " + clip + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			if (isPlaying) Console.WriteLine("[audio] stop " + clip);
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			Console.WriteLine("[audio] play " + clip);
		}
	}

	public class Texture : Object
	{
	}

	/// <summary>Holds the downloaded bytes; width and height come from a PNG header, nothing is decoded.</summary>
	public class Texture2D : Texture
	{
		public int width { get; }
		public int height { get; }

		internal Texture2D(byte[] png)
		{
			if (png != null && png.Length >= 24)
			{
				width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
				height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
			}
		}
	}

	public class Sprite : Object
	{
		/// <summary>
		/// The rect and pivot are ignored, and the sprite keeps only the texture's name. Unity's
		/// sprite shows the given rect of the texture around that pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
	}

	/// <summary>The stand-in device has one front-facing camera; Play and Stop print one line each.</summary>
	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Front Camera", isFrontFacing = true } }; } }

		public WebCamTexture(string deviceName) { name = deviceName; }

		public void Play() { Console.WriteLine("[camera] play " + name); }

		public void Stop() { Console.WriteLine("[camera] stop " + name); }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	/// <summary>Does its request when made (GET, or POST of a form); then isDone.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly byte[] bytes;

		readonly string url;
		public bool isDone { get; }
		public string error { get; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
				// Sends the request and waits here for the whole response, so the constructor
				// blocks. Unity's WWW runs in the background and is yielded on until isDone.
				using (HttpResponseMessage response = http.Send(request))
				using (var body = new MemoryStream())
				{
					response.Content.ReadAsStream().CopyTo(body);
					bytes = body.ToArray();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}

		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture { get { return error != null ? null : new Texture2D(bytes) { name = url }; } }

		/// <summary>Unity frees the request's native memory here; the stand-in holds none.</summary>
		public void Dispose() { }
	}
}
