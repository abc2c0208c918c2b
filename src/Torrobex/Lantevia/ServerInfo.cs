/*
 * Inspector-editable server endpoint and credentials, plus a flag to mock calls instead of using
 * the URL.
 */
using System;
using UnityEngine;

namespace Torrobex.Lantevia
{
	[Serializable]
	public class ServerInfo
	{
		[Tooltip("If true, game will NOT call url")]
		public bool useMockCalls;

		public string url;

		[Tooltip("Also called the sID")]
		public string username;
		public string password;
	}
}
