/*
 * Sets the mystery box odds in an asset loaded from Resources. HasBox rolls against boxChance, and
 * GetPrizeResult draws one Prize by weight and returns its type, in lower case, as the id with its
 * amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoxPrizeResult {
	public string id;
	public int amount;
}

public class BoxConfig : ScriptableObject {
	[Serializable]
	public class Prize {
		public PrizeType type;
		public int amount;
		public float weight;
	}

	public int minCorrectBeforeSpawn = 3;
	public float boxChance = 0.5f;
	public List<Prize> prizes = new List<Prize> ();

	private static BoxConfig instance;

	public static BoxConfig Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<BoxConfig> ("BoxConfig");
			}
			return instance;
		}
	}

	// whether a box may spawn this round
	public bool HasBox () {
		return UnityEngine.Random.value < boxChance;
	}

	public BoxPrizeResult GetPrizeResult () {
		float total = 0f;
		foreach (Prize p in prizes) {
			total += p.weight;
		}
		float pick = UnityEngine.Random.Range (0f, total);
		Prize chosen = prizes [prizes.Count - 1];
		// Walks the prizes and subtracts each weight until pick falls under one. With weights 1
		// and 3 and a pick of 2.5, the first prize is passed (pick becomes 1.5) and the second is
		// chosen. The last prize is kept as the default for a pick equal to the total, which the
		// float form of Range can return.
		foreach (Prize p in prizes) {
			if (pick < p.weight) {
				chosen = p;
				break;
			}
			pick -= p.weight;
		}
		BoxPrizeResult result = new BoxPrizeResult ();
		result.id = PrizeTypeToID (chosen.type);
		result.amount = chosen.amount;
		return result;
	}

	public static string PrizeTypeToID (PrizeType type) {
		return type.ToString ().ToLowerInvariant ();
	}
}
