/*
 * Field-only [Serializable] data classes. ResData groups a numeric code, a Notification list and
 * string status fields with nested PromoMessage, Bulletin and RealRewardData objects; the rest
 * stand alone. Being public fields on [Serializable] types, Unity's JsonUtility can fill them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Lantevia
{
	[Serializable]
	public class ResQueryMysteryBox
	{
		public bool is_real;
		public string timestamp;
		public bool is_subscribed;
		public string reward_code;
	}

	[Serializable]
	public class ResQueryServerTime
	{
		/// <summary>
		/// Starts as an empty string rather than null, so a reply without this field still leaves a
		/// non-null value.
		/// </summary>
		public string server_datetime = string.Empty;
	}

	[Serializable]
	public class PromoMessage
	{
		public string message;
		public string imageUri;
	}

	[Serializable]
	public class Bulletin
	{
		public string imageUrl;
		public string link;
	}

	[Serializable]
	public class Winners
	{
		
	}

	[Serializable]
	public class ResData
	{
		public int code;
		public List<Notification> notifications;

		// Query subscribed
		public string subsResStat;
		public string transType;
		public string fbId;
		public string saveResStat;
		public string saveData;
		public int gemReward;
		public PromoMessage promoMessage;
		public Bulletin bulletin;
		public RealRewardData realWorldReward;
	}

	[Serializable]
	public class RealRewardData
	{
		public string type;
		public string label;
		public string imageUrl;
	}
}
