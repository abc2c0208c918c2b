// Test helper: starts the game as the host does, against a Lantevia server stand-in running
// in-process on a free port, and plays the host's commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Torrobex.Lantevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static LanteviaServer.Server Server;
	public static string SaveFolder;
	static int players;

	/// <summary>A new install (a new save folder), or the same one started again.</summary>
	public static void Start(bool newInstall = true)
	{
		if (Server == null)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new LanteviaServer.Server(port);
			Server.Start();
			LanteviaConfig config = LanteviaConfig.Instance;
			string root = "http://127.0.0.1:" + port + "/";
			config.Active.url = root + "lantevia/";
			config.redeemCodeUrl = root + "redeem";
			config.telcoCheckUrl = root + "telcocheck";
			config.inAppSubUrl = root + "inappsub";
		}
		Server.Paid = false;
		if (newInstall) SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		// A new process: the engine and the game's static caches start empty.
		Engine.Reset();
		typeof(PlayerData).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		FieldInfo data = typeof(LanteviaSDK).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);
		data.SetValue(null, Activator.CreateInstance(data.GetValue(null).GetType(), true));
		typeof(LanteviaSDK).GetField("isSubscribed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Host.Start(SaveFolder);
	}

	public static void Run(params string[] lines)
	{
		foreach (string line in lines) Host.Run(line);
	}

	/// <summary>What the game and the server print while the commands run.</summary>
	public static string Log(params string[] lines)
	{
		TextWriter was = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { Run(lines); }
		finally { Console.SetOut(was); }
		return log.ToString();
	}

	public static GameObject Find(string path) { return Host.Find(path); }

	public static bool Visible(string path) { return Host.Show().Any(l => l == path || l.StartsWith(path + " ")); }

	public static string Text(string path) { return Find(path).GetComponent<Text>().text; }

	/// <summary>The category titles in one of UICategory's lists.</summary>
	public static string[] Titles(string list)
	{
		return Find("UICategory/" + list).GetComponentsInChildren<Text>(true).Where(t => t.name == "title").Select(t => t.text).ToArray();
	}

	public static string NewMIN() { return "0917" + (1000000 + Environment.ProcessId % 1000 * 1000 + ++players); }

	/// <summary>Opens the gate from the solo tab and registers a MIN up to its SMS code.</summary>
	public static void EnterMIN(string min)
	{
		Run("click UICategory/soloBtnInactive", "wait 1",
			"type UILantevia/enterMIN/input " + min, "click UILantevia/enterMIN/btnSubmit", "wait 1");
	}

	public static void EnterCode(string code)
	{
		Run("type UILantevia/enterVCode/input " + code, "toggle UILantevia/enterVCode/tglAgree on",
			"click UILantevia/enterVCode/btnSubmit", "wait 1");
	}

	/// <summary>Registers a new player through the gate, which then closes.</summary>
	public static string Register()
	{
		string min = NewMIN();
		EnterMIN(min);
		EnterCode(Server.SmsCodes[min]);
		return min;
	}

	/// <summary>A registered, unpaid player who chooses Solo again: the gate opens on the subscribe screen.</summary>
	public static void OpenSubscribeScreen()
	{
		Start();
		Register();
		Run("click UICategory/partyBtnInactive", "click UICategory/soloBtnInactive", "wait 1");
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}
}
