// The example host: does the engine's part for the game and no more. It builds the scene (one
// GameObject holding GameMgr, built again when SceneManager.LoadScene asks), steps frames through
// the engine stand-in and reads one command a line from standard input or a file; the game's log
// goes to standard output as it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	public const string MainScene = "Main";

	public static void Main(string[] args)
	{
		Start(Path.Combine(AppContext.BaseDirectory, "save"));
		bool echo = args.Length > 0 || Console.IsInputRedirected;
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (echo) Console.WriteLine("> " + line);
			Run(line);
		}
	}

	/// <summary>Saves go to saveFolder; the scene is built and runs half a second.</summary>
	public static void Start(string saveFolder)
	{
		Application.persistentDataPath = saveFolder;
		Input.acceleration = new Vector3(0, 0, -1);
		Engine.SceneBuilder = scene => new GameObject("GameMgr").AddComponent<GameMgr>();
		SceneManager.LoadScene(MainScene);
		Engine.Run(0.5f);
	}

	public static void Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		string rest = w.Length > 2 ? string.Join(" ", w.Skip(2)) : string.Empty;
		GameObject target = w.Length > 1 && w[0] != "wait" && w[0] != "tilt" && w[0] != "key" ? Find(w[1]) : null;
		switch (w[0])
		{
			case "wait": Engine.Run(Number(w[1])); return;
			case "tilt": Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3])); return;
			case "key":
				var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
				Input.SetKey(key, true);
				Engine.Step();
				Input.SetKey(key, false);
				Engine.Step();
				return;
			case "show":
				foreach (string shown in Show()) Console.WriteLine(shown);
				return;
		}
		if (target == null)
		{
			Console.WriteLine("? " + line);
			return;
		}
		switch (w[0])
		{
			case "send":
				string method = w[2];
				string arg = string.Join(" ", w.Skip(3));
				target.SendMessage(method, arg.Length == 0 ? null : int.TryParse(arg, out int n) ? n : (object)arg);
				break;
			case "click":
				Button button = target.GetComponent<Button>();
				if (button != null && Interactable(button) && Shown(target)) button.onClick.Invoke();
				break;
			case "type": target.GetComponent<InputField>().text = rest; break;
			case "toggle": target.GetComponent<Toggle>().isOn = rest == "on"; break;
			case "activate": target.SetActive(rest == "on"); break;
			case "swipe": Swipe(target.GetComponent<EventTrigger>(), rest == "up" ? 1 : -1); break;
			default: Console.WriteLine("? " + line); break;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// As in Unity, a button takes taps only while it and every CanvasGroup above it are interactable.
	static bool Interactable(Button button)
	{
		for (Transform t = button.transform; t != null; t = t.parent)
			if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable) return false;
		return button.interactable;
	}

	// Shown as `show` lists it: active, under a Canvas, and no Canvas above it disabled.
	static bool Shown(GameObject g)
	{
		bool underCanvas = false;
		for (Transform t = g.transform; t != null; t = t.parent)
			if (t.GetComponent<Canvas>() is Canvas canvas && !(underCanvas = canvas.enabled)) return false;
		return underCanvas && g.activeInHierarchy;
	}

	// Pointer down, a drag a quarter of the screen up or down, pointer up.
	static void Swipe(EventTrigger trigger, int direction)
	{
		if (trigger == null || !trigger.gameObject.activeInHierarchy) return;
		float y = Screen.height / 2f, end = y + direction * Screen.height / 4f;
		foreach (var (type, at) in new[] { (EventTriggerType.PointerDown, y), (EventTriggerType.Drag, end), (EventTriggerType.PointerUp, end) })
			foreach (EventTrigger.Entry e in trigger.triggers.ToArray())
				if (e.eventID == type) e.callback.Invoke(new PointerEventData { position = new Vector2(0, at) });
	}

	/// <summary>The object at a path of names from a root; Name#N is the Nth sibling of that name.</summary>
	public static GameObject Find(string path)
	{
		IEnumerable<GameObject> level = Engine.Roots;
		GameObject found = null;
		foreach (string part in path.Split('/'))
		{
			string[] p = part.Split('#');
			int nth = p.Length > 1 ? int.Parse(p[1]) : 1;
			found = level.Where(g => g.name == p[0]).Skip(nth - 1).FirstOrDefault();
			if (found == null) return null;
			level = found.transform.Cast<Transform>().Select(t => t.gameObject);
		}
		return found;
	}

	/// <summary>Every visible object (active, under an enabled Canvas): its path and what it shows.</summary>
	public static List<string> Show()
	{
		var lines = new List<string>();
		foreach (GameObject root in Engine.Roots) Show(root, root.name, null, lines);
		return lines;
	}

	static void Show(GameObject g, string path, Canvas canvas, List<string> lines)
	{
		if (!g.activeInHierarchy) return;
		canvas = g.GetComponent<Canvas>() ?? canvas;
		if (canvas != null && !canvas.enabled) return;
		if (canvas != null) lines.Add(path + State(g));
		var seen = new Dictionary<string, int>();
		foreach (Transform t in g.transform)
		{
			string name = t.gameObject.name;
			seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 1;
			Show(t.gameObject, path + "/" + name + (seen[name] > 1 ? "#" + seen[name] : ""), canvas, lines);
		}
	}

	static string State(GameObject g)
	{
		string s = string.Empty;
		if (g.GetComponent<Text>() is Text text) s += " \"" + text.text + "\"";
		if (g.GetComponent<InputField>() is InputField input) s += " [input \"" + input.text + "\"]";
		if (g.GetComponent<Toggle>() is Toggle toggle) s += toggle.isOn ? " [on]" : " [off]";
		if (g.GetComponent<Button>() is Button button) s += Interactable(button) ? " [button]" : " [button disabled]";
		return s;
	}
}
