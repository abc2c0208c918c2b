/*
 * An internal contract for SDK state: player and Facebook IDs, server and session flags, a
 * game-data hash and notifications. The state is turned into JSON or overwritten from it, and
 * persisted through Save and Load.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torrobex.Lantevia
{
	internal interface ISDKData {
		string PlayerID { get; set; }
		string FBID { get; set; }
		bool GetDataFromServer { get; set; }
		int GameDataHash { get; set; }
		bool SessionInvalidated { get; set; }
		List<Notification> Notifs { get; set; }

		string ToJson();
		void FromJsonOverwrite(string json);
		void Save();
		void Load();
	}
	
} // end namespace
