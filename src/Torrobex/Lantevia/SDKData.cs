/*
 * Keeps per-player SDK state as JSON in SaveMgr under one fixed profile name: player and FB IDs, a
 * data hash, server and session flags, and notifications. Load reads the stored JSON, overwrites
 * this instance's serialized fields and marks it loaded. Save writes nothing until then, so an
 * instance that was never loaded cannot replace the stored profile with its defaults.
 */
using System;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;

namespace Torrobex.Lantevia
{
	[Serializable]
	public class SDKData : ISDKData
	{
		const string PROFILE_NAME = "lantevia";

		[SerializeField]
		string playerID;
		[SerializeField]
		string fbID;
		[SerializeField]
		int gameDataHash;
		[SerializeField]
		bool getDataFromServer;

		[SerializeField]
		bool sessionInvalidated;

		[SerializeField]
		List<Notification> notifications;

		/// <summary>
		/// Has no SerializeField, so JsonUtility leaves it out of ToJson and FromJsonOverwrite
		/// never changes it.
		/// </summary>
		bool isLoaded;

		public string PlayerID { get { return playerID; } set { playerID = value; } }
		public string FBID { get { return fbID; } set { fbID = value; } }
		public bool GetDataFromServer { get { return getDataFromServer; } set { getDataFromServer = value; } }
		public bool SessionInvalidated { get { return sessionInvalidated; } set { sessionInvalidated = value; } }
		public int GameDataHash { get { return gameDataHash; } set { gameDataHash = value; } }
		public List<Notification> Notifs { get { return notifications; } set { notifications = value; } }

		public SDKData()
		{
		}

		public string ToJson()
		{
			return JsonUtility.ToJson(this);
		}

		public void FromJsonOverwrite(string json)
		{
			JsonUtility.FromJsonOverwrite(json, this);
		}

		public void Save()
		{
			if (!isLoaded)
				return;

			SaveMgr.Save(ToJson(), PROFILE_NAME);
		}

		public void Load()
		{
			string json = SaveMgr.Load(PROFILE_NAME);
			FromJsonOverwrite(json);
			isLoaded = true;

			Debug.LogFormat("SDKData loaded: {0}", json);
		}
	}
}
