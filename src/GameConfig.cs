/*
 * Holds the currency labels and the intro movie paths in an asset loaded from Resources under
 * GameConfig, cached after the first load that succeeds.
 */
using UnityEngine;

public class GameConfig : ScriptableObject {
	public string currencyLabelSingle = "Gem";
	public string currencyLabelPlural = "Gems";

	[Header("Intro Movies")]
	public string partyIntroMovie;
	public string soloIntroMovie;

	private static GameConfig instance;

	public static GameConfig Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<GameConfig> ("GameConfig");
			}
			return instance;
		}
	}
}
