/*
 * Plays the game's sounds through one persistent GameObject. It holds one AudioSource for one-shot
 * effects and three looping sources, for the title and category music, the results music and the
 * low-time loop, all with clips from AudioConfig. Every public member calls Setup first, so
 * callers need no set-up step. The Toggle methods start a loop only if it is stopped and has a
 * clip, and stop it only if it is playing, so calling one twice does no harm.
 */
using UnityEngine;

public static class AudioHelper {
	private static GameObject root;
	private static AudioSource sfx;
	private static AudioSource titleCategoryBGM;
	private static AudioSource resultsBGM;
	private static AudioSource timeLowLoop;

	// made on first use, and again after the object is destroyed
	private static void Setup () {
		if (root != null) {
			return;
		}
		root = new GameObject ("AudioHelper");
		// DontDestroyOnLoad keeps the sources, and any music playing on them, alive across
		// SceneManager.LoadScene, such as the reload in GameMgr.Restart.
		Object.DontDestroyOnLoad (root);
		AudioConfig config = AudioConfig.Instance;
		sfx = root.AddComponent<AudioSource> ();
		titleCategoryBGM = AddLoop (config.titleCategoryBGM);
		resultsBGM = AddLoop (config.resultsBGM);
		timeLowLoop = AddLoop (config.timeLowLoop);
	}

	private static AudioSource AddLoop (AudioClip clip) {
		AudioSource source = root.AddComponent<AudioSource> ();
		source.clip = clip;
		source.loop = true;
		return source;
	}

	private static void Toggle (AudioSource source, bool isOn) {
		if (isOn && !source.isPlaying && source.clip != null) {
			source.Play ();
		}
		else if (!isOn && source.isPlaying) {
			source.Stop ();
		}
	}

	public static void PlaySFX (AudioClip clip, float volume = 1f) {
		Setup ();
		if (clip != null) {
			sfx.PlayOneShot (clip, volume);
		}
	}

	public static void PlayClickSFX () {
		PlaySFX (AudioConfig.Instance.clickSFX);
	}

	public static void PlaySwitchModeSFX () {
		PlaySFX (AudioConfig.Instance.switchModeSFX);
	}

	public static void PlayCorrectOrPass (bool isCorrect, bool isPass, bool isParty = false) {
		AudioConfig config = AudioConfig.Instance;
		if (isCorrect) {
			PlaySFX (config.correctSFX);
		}
		else if (isPass) {
			// A pass plays passSFX only in party mode; elsewhere a pass plays wrongSFX, and an
			// answer that is neither correct nor a pass plays nothing.
			PlaySFX (isParty ? config.passSFX : config.wrongSFX);
		}
	}

	public static void PlayCorrectOrPassVO (bool isCorrect, bool isPass, bool isParty = false) {
		AudioConfig config = AudioConfig.Instance;
		if (isCorrect) {
			PlaySFX (config.correctVO.Get (Voice.Anyone));
		}
		else if (isPass) {
			PlaySFX ((isParty ? config.passVO : config.wrongVO).Get (Voice.Anyone));
		}
	}

	public static bool IsTitleCategoryBGMPlaying {
		get {
			Setup ();
			return titleCategoryBGM.isPlaying;
		}
	}

	public static void ToggleTitleCategoryBGM (bool isOn) {
		Setup ();
		Toggle (titleCategoryBGM, isOn);
	}

	public static void ToggleResultsBGM (bool isOn) {
		Setup ();
		Toggle (resultsBGM, isOn);
	}

	public static void ToggleTimeLowLoop (bool isOn) {
		Setup ();
		Toggle (timeLowLoop, isOn);
	}

	public static bool IsTimeLowLoopActive () {
		Setup ();
		return timeLowLoop.isPlaying;
	}
}
