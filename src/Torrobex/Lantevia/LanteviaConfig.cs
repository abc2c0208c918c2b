/*
 * Holds server settings for each environment, plus service endpoints, in an asset loaded once from
 * Resources. The server field picks which ServerInfo Active returns, and URL, Username and
 * Password each read from that choice, so changing server switches all three together.
 */
using UnityEngine;

namespace Torrobex.Lantevia
{
	[CreateAssetMenu(fileName = "Assets/Resources/LanteviaConfig", menuName = "Torrobex Config/LanteviaConfig")]
	public class LanteviaConfig : ScriptableObject
	{
		public EnvType server;
		public ServerInfo development;
		public ServerInfo staging;
		public ServerInfo production;

		#region Singleton

		private static LanteviaConfig instance = null;

		public static LanteviaConfig Instance
		{
			get
			{
				if (null == instance)
				{
					// Resources.Load returns null when no LanteviaConfig asset sits under a
					// Resources folder; each later access then tries the load again.
					instance = Resources.Load<LanteviaConfig>("LanteviaConfig");
				}
				return instance;
			}
		}

		#endregion

		public ServerInfo Active
		{
			get
			{
				if (server == EnvType.Development) return development;
				if (server == EnvType.Staging) return staging;
				// Any value other than Development or Staging falls through to production.
				return production;
			}
		}

		public string URL
		{
			get { return Active.url; }
		}

		public string Username
		{
			get { return Active.username; }
		}

		public string Password
		{
			get { return Active.password; }
		}

		[Space(10)]
		public LogLevel logLevel;
		public LogLevel logLevelGold;
		public static bool CanLog(LogLevel level)
		{
			LogLevel min = Instance.logLevelGold;
			// A level passes when it is at or below logLevelGold in the enum's order.
			return level <= min;
		}

		[Space(10)]
		public string redeemCodeGameID = "VVX";
		public string redeemCodeUrl = "http://203.0.113.10/services/tropa/game/TropaGameController";
		
		[Space(5)]
		public string telcoCheckUrl = "http://203.0.113.20/services/app01/telcocheck/input";
		public string telcoCheckUsername = "TELCO_CHECK_USERNAME";
		public string telcoCheckPassword = "TELCO_CHECK_PASSWORD";

		[Space(5)]
		public string inAppSubUrl = "http://203.0.113.20/services/vvx/api/input.jsp";
	}
}
