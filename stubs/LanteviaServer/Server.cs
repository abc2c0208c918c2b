// Stand-in for the Lantevia game server with its sign-in and billing: an HttpListener on 127.0.0.1
// that keeps its players in memory, prints each SMS code it would send, and answers every POSTed
// form with JSON {"code": N, ...} (N a ResponseType number). Billing answers unpaid unless Paid is
// set. Run it (port from the first argument, 8787 by default) or start a Server in-process.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace LanteviaServer
{
	public class Server
	{
		// The game's ResponseType numbers that this server answers.
		enum Code
		{
			Success = 0, SessionInvalid = 3, AccessTokenInvalid = 4, AlreadyExists = 8, NotSubscribed = 9,
			BoxRealPrize = 12, BoxVirtualPrize = 13, InvalidVCode = 15, TelcoNotSupported = 16,
			RedeemSuccess = 19, RedeemInvalidCode = 21, RedeemInvalidParam = 22,
			InAppSubSuccess = 24, InAppSubFail = 25, FacebookIDInvalid = 26,
		}

		class Player
		{
			public bool verified;
			public List<object> notifications = new List<object>();
		}

		// The game's sign-in, as in src/Resources/LanteviaConfig.json.
		const string username = "game";
		const string password = "devpass";
		static readonly string[] telcoPrefixes = { "0917", "0918", "0919", "0920" };
		static readonly byte[] blankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		// Test-settable state. Set it before the requests it should affect.
		public volatile bool Paid;
		public readonly HashSet<string> RedeemCodes = new HashSet<string>();
		// The last SMS code sent to each MIN.
		public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();

		readonly int port;
		readonly HttpListener listener = new HttpListener();
		readonly object gate = new object();
		readonly HashSet<string> tokens = new HashSet<string>();
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly Dictionary<string, string> fbLinks = new Dictionary<string, string>();
		readonly Random random = new Random();

		public Server(int port)
		{
			this.port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); }
					catch (Exception) { return; }
					ThreadPool.QueueUserWorkItem(_ =>
					{
						try { Handle(ctx); }
						catch (Exception e) { Console.Error.WriteLine("Lantevia server: " + e.Message); ctx.Response.Abort(); }
					});
				}
			}) { IsBackground = true }.Start();
		}

		void Handle(HttpListenerContext ctx)
		{
			string[] segments = ctx.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
			string action = segments.Length > 0 ? segments[segments.Length - 1] : "";
			byte[] body;
			if (action == "prize.png")
			{
				ctx.Response.ContentType = "image/png";
				body = blankPng;
			}
			else
			{
				string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				Dictionary<string, object> answer;
				lock (gate)
					answer = Answer(action, HttpUtility.ParseQueryString(text));
				if (answer == null)
					ctx.Response.StatusCode = 404;
				ctx.Response.ContentType = "application/json";
				body = Encoding.UTF8.GetBytes(answer == null ? "{}" : JsonConvert.SerializeObject(answer));
			}
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}

		// The answer to one action, or null for an unknown action.
		Dictionary<string, object> Answer(string action, NameValueCollection form)
		{
			var answer = new Dictionary<string, object>();
			if (action == "token")
			{
				bool ok = form["username"] == username && form["password"] == password;
				answer["code"] = ok ? Code.Success : Code.AccessTokenInvalid;
				if (ok)
				{
					string token = Guid.NewGuid().ToString("N");
					tokens.Add(token);
					answer["token"] = token;
				}
				return answer;
			}

			string min = form["min"] ?? "";
			Player player;
			players.TryGetValue(min, out player);
			bool verified = player != null && player.verified;
			Code code;
			if (form["token"] == null || !tokens.Contains(form["token"]))
			{
				code = Code.AccessTokenInvalid;
			}
			else if (action == "telcocheck")
			{
				bool ok = min.Length == 11 && min.All(char.IsAsciiDigit) && telcoPrefixes.Any(min.StartsWith);
				code = ok ? Code.Success : Code.TelcoNotSupported;
			}
			else if (action == "register")
			{
				string sms = random.Next(10000).ToString("D4");
				SmsCodes[min] = sms;
				Console.WriteLine("SMS to " + min + ": " + sms);
				code = player != null ? Code.AlreadyExists : Code.Success;
				if (player == null)
					players[min] = new Player();
			}
			else if (action == "verify")
			{
				if (player == null)
					code = Code.SessionInvalid;
				else if (form["vcode"] == SmsCodes[min])
				{
					player.verified = true;
					code = Code.Success;
				}
				else
					code = Code.InvalidVCode;
			}
			else if (action == "subscribed")
			{
				code = !verified ? Code.SessionInvalid : Paid ? Code.Success : Code.NotSubscribed;
				if (code == Code.Success)
				{
					answer["notifications"] = player.notifications;
					player.notifications = new List<object>();
				}
			}
			else if (action == "inappsub")
			{
				code = Paid && player != null ? Code.InAppSubSuccess : Code.InAppSubFail;
				if (code == Code.InAppSubSuccess)
					player.notifications.Add(new { attachment_code = "gem", attachment_quantity = 50 });
			}
			else if (action == "redeem")
			{
				string redeem = form["code"];
				code = string.IsNullOrEmpty(redeem) ? Code.RedeemInvalidParam
					: RedeemCodes.Contains(redeem) ? Code.RedeemSuccess : Code.RedeemInvalidCode;
			}
			else if (action == "fbid")
			{
				string owner;
				string fbid = form["fbid"] ?? "";
				if (fbLinks.TryGetValue(fbid, out owner) && owner != min)
					code = Code.FacebookIDInvalid;
				else
				{
					fbLinks[fbid] = min;
					code = Code.Success;
				}
			}
			else if (action == "mysterybox")
			{
				code = Paid && verified ? Code.BoxRealPrize : Code.BoxVirtualPrize;
				if (code == Code.BoxRealPrize)
				{
					bool load = random.Next(2) == 0;
					answer["realWorldReward"] = new
					{
						type = load ? "load" : "gadget",
						label = load ? "100 load credits" : "Wireless earphones",
						imageUrl = "http://127.0.0.1:" + port + "/prize.png",
					};
				}
			}
			else
			{
				return null;
			}
			answer["code"] = code;
			return answer;
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8787;
			new Server(port).Start();
			Console.WriteLine("Lantevia server stand-in on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
