/*
 * Holds the game's audio clips in an asset loaded from Resources under the name AudioConfig. Voice
 * lines come in VoiceClips sets, one clip a voice, and Get picks one by Voice, or at random for
 * Voice.Anyone; AudioHelper reads every clip through Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VoiceClips {
	// one clip a voice, in Voice order: Anne, Belle, Erwan, Kim
	public List<AudioClip> clips = new List<AudioClip> ();

	public AudioClip Get (Voice voice) {
		// With int bounds, UnityEngine.Random.Range leaves out the maximum, so with four clips the
		// index runs from 0 to 3.
		if (voice == Voice.Anyone) {
			return clips [UnityEngine.Random.Range (0, clips.Count)];
		}
		// The index is the Voice number minus one, so a Voice value of 1 gives clips[0].
		return clips [(int)voice - 1];
	}
}

public class AudioConfig : ScriptableObject {
	[Header("Voice Sets")]
	public VoiceClips registerVO;
	public VoiceClips vcodeVO;
	public VoiceClips subscribeVO;
	public VoiceClips congratsVO;
	public VoiceClips boxShownOnScreenVO;
	public VoiceClips boxContentsShownVO;
	public VoiceClips correctVO;
	public VoiceClips passVO;
	public VoiceClips wrongVO;

	[Header("Mystery Box")]
	public AudioClip boxAcquiredSFX;
	public AudioClip boxOpenedSFX;
	public AudioClip boxRealRewardSFX;
	public AudioClip boxGemRewardSFX;

	[Header("Rounds")]
	public AudioClip newQuestionSFX;
	public AudioClip readySFX;
	public AudioClip readyCountSFX;
	public AudioClip roundEndSFX;
	public AudioClip correctSFX;
	public AudioClip passSFX;
	public AudioClip wrongSFX;
	public AudioClip timeLowLoop;

	[Header("UI and Music")]
	public AudioClip clickSFX;
	public AudioClip switchModeSFX;
	public AudioClip titleCategoryBGM;
	public AudioClip resultsBGM;

	private static AudioConfig instance;

	public static AudioConfig Instance {
		get {
			// The asset is loaded once and cached; Resources.Load gives null when no asset has
			// that name, so the next call tries again.
			if (instance == null) {
				instance = Resources.Load<AudioConfig> ("AudioConfig");
			}
			return instance;
		}
	}
}
