/*
 * Keeps the player's gems, bought category names and passed gates in one JSON profile through
 * SaveMgr. Get reads the profile on first use, and each change writes the whole profile and then
 * calls onChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;

public static class PlayerData {
	[Serializable]
	private class Data {
		public int gems;
		public List<string> categories = new List<string> ();
		public List<string> gates = new List<string> ();
	}

	private const string PROFILE_NAME = "player";

	public static VoidDelegate onChanged;

	private static Data data;

	private static Data Get () {
		if (data == null) {
			data = new Data ();
			// SaveMgr gives "{}" when no file exists, which leaves the defaults: zero gems and
			// empty lists.
			JsonUtility.FromJsonOverwrite (SaveMgr.Load (PROFILE_NAME), data);
		}
		return data;
	}

	private static void Changed () {
		SaveMgr.Save (JsonUtility.ToJson (data), PROFILE_NAME);
		if (onChanged != null) {
			onChanged ();
		}
	}

	public static int GetGems () {
		return Get ().gems;
	}

	public static void IncGems (int val) {
		Get ().gems += val;
		Changed ();
	}

	public static void ResetGems () {
		Get ().gems = 0;
		Changed ();
	}

	public static bool HasCategory (Category c) {
		// Categories are matched by name, so two categories with the same name share ownership.
		return Get ().categories.Contains (c.name);
	}

	public static void OwnCategory (Category c) {
		Get ().categories.Add (c.name);
		Changed ();
	}

	public static bool HasPassedGate (string gate) {
		return Get ().gates.Contains (gate);
	}

	public static void PassGate (string gate) {
		if (HasPassedGate (gate)) {
			return;
		}
		Get ().gates.Add (gate);
		Changed ();
	}

	public static void ResetGates () {
		Get ().gates.Clear ();
		Changed ();
	}
}
