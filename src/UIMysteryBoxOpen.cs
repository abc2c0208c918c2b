/*
 * Shows a mystery box reward screen. OnEnable resets the tap state, takes a prize result from
 * BoxConfig and labels the gem reward. The first OnTap shows a wait panel and queries the box; the
 * callback OnBoxQueryCB picks gem or real-prize visuals, fills in the texts, starts the image
 * download and triggers the open animation. Animation events clear isAnimating and play prize
 * sounds, and a tap after that calls OnFinish, which closes the UI and either finishes the game or
 * returns to the categories.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Torrobex.Lantevia;

public class UIMysteryBoxOpen : MonoBehaviour
{

	[SerializeField] private GameObject boxObject;
	[SerializeField] private GameObject gemObject;

	[Space(10)]
	[SerializeField] private GameObject realPrizeObject;
	[SerializeField] private Image realPrizeImage;
	[SerializeField] private Text realPrizeText;
	[Tooltip("Will add prize name here")]
	[SerializeField] private Text realPrizeHeaderText;

	[Space(10)]
	[SerializeField] private GameObject pleaseWaitObject;

	[Space(10)]
	[SerializeField] private Text rewardLabel;

	private Animator animator;

	/// <summary>
	/// wasTapped and isAnimating make OnTap a two-step control: the first tap opens the box, and a
	/// later tap closes the screen once OnFinishTapAnim has run.
	/// </summary>
	private bool wasTapped = false;
	private bool isAnimating = false;
	private bool isRealPrize = false;

	private BoxPrizeResult result;

	[SerializeField] private string gadgetLabelText = "You got a prize. Please expect a call from customer service within 48 hours. Help? Call (02)5550123.";
	[SerializeField] private string loadLabelText = "You got a prize! Please expect it within 48 hours. Help? Call (02)5550123, Mondays to Fridays, 9 am to 6 pm.";

	[SerializeField] private string realPrizeHeaderLabelPreText = "You won a prize";

	[SerializeField] private string rewardSuffix = "Gem";
	[SerializeField] private string rewardSuffixPlural = "Gems";

	private void OnEnable()
	{
		wasTapped = false;
		isAnimating = false;
		isRealPrize = false;

		result = null;

		if (pleaseWaitObject != null) {
			pleaseWaitObject.SetActive(false);
		}

		if (boxObject == null) {
			Debug.LogWarning("boxObject is null; aborting");
			return;
		}

		animator = boxObject.GetComponent<Animator>();
		if (animator == null) {
			Debug.LogWarning("boxObject has no animator; aborting");
			return;
		}

		if (!isRealPrize) {
			result = BoxConfig.Instance.GetPrizeResult();
		}

		if (result != null) {
			// Amounts above 1 take the plural suffix; an amount of 1 gives "1 Gem".
			rewardLabel.text = result.amount.ToString() + " " + ((result.amount > 1) ? rewardSuffixPlural : rewardSuffix);
		}

		AudioHelper.PlaySFX(AudioConfig.Instance.boxShownOnScreenVO.Get(Voice.Anyone));
		AudioHelper.PlaySFX(AudioConfig.Instance.boxAcquiredSFX);


	}

	private void OnBoxQueryCB(ResponseType rt, RealRewardData rrd)
	{
		// Only ResponseType.BoxRealPrize counts as real; any other response shows the gem view.
		isRealPrize = (rt == ResponseType.BoxRealPrize);
		Debug.LogFormat("real: {0}, rt: {1}", isRealPrize, rt);

		if (gemObject != null) {
			gemObject.SetActive(!isRealPrize);
		}

		if (realPrizeObject != null) {
			realPrizeObject.SetActive(isRealPrize);
		}

		if (pleaseWaitObject != null) {
			pleaseWaitObject.SetActive(false);
		}

		if (realPrizeText != null) {
			realPrizeText.gameObject.SetActive(rrd != null);
		}

		if(rrd != null)
		{
			Debug.Log("rrd.type + " + rrd.type);
		}

		// With real-reward data, its label replaces the gem count; the body text depends on type,
		// and any type other than "gadget" or "load" leaves it null.
		if (rrd != null) {
			StartCoroutine(LoadAndSetImage(rrd.imageUrl));
			rewardLabel.text = rrd.label;

			string realPrizeLabelText = null;

			if (rrd.type == "gadget") {
				realPrizeLabelText = gadgetLabelText;
			}
			else if (rrd.type == "load") {
				realPrizeLabelText = loadLabelText;
			}

			if (realPrizeText != null) {
				realPrizeText.text = realPrizeLabelText;
			}

			if (realPrizeHeaderText != null) {
				// The header becomes the pre-text, a line break, then the reward label.
				realPrizeHeaderText.text = realPrizeHeaderLabelPreText + "\n" + rrd.label;
			}
		}
		else {
			if (realPrizeHeaderText != null) {
				realPrizeHeaderText.text = realPrizeHeaderLabelPreText;
			}
		}

		// A payload from a UIHelper on this object can override isRealPrize through its
		// "isRealDebug" entry. This happens after the views above were chosen, so it only changes
		// the animation trigger and the prize sound.
		Torrobex.Game.UIHelper uiHelper = GetComponent<Torrobex.Game.UIHelper>();
		if (uiHelper != null) {
			System.Collections.Generic.Dictionary<string, object> payLoad = uiHelper.GetPayload();
			if (payLoad != null) {
				bool.TryParse(payLoad["isRealDebug"].ToString(), out isRealPrize);
			}
		}

		if (!isRealPrize) {
			animator.SetTrigger("Open");
		}
		else {
			animator.SetTrigger("OpenReal");
		}

		// Gem credit depends only on the result fetched in OnEnable, not on the query response.
		if (result != null) {
			if (result.id == BoxConfig.PrizeTypeToID(PrizeType.Gem)) {
				PlayerData.IncGems(result.amount);
			}
		}

		AudioHelper.PlaySFX(AudioConfig.Instance.boxOpenedSFX);
	}

	#region button callbacks
	public void OnTap()
	{
		// Taps are ignored while the open animation runs.
		if (wasTapped) {
			if (!isAnimating) {
				OnFinish();
			}
			return;
		}

		if (pleaseWaitObject != null) {
			pleaseWaitObject.SetActive(true);
		}

		wasTapped = true;
		isAnimating = true;

		LanteviaSDK.QueryMysteryBox(OnBoxQueryCB);
	}
	#endregion

	#region animation events
	public void OnFinishTapAnim()
	{

		AudioHelper.PlaySFX(AudioConfig.Instance.boxContentsShownVO.Get(Voice.Anyone));

		isAnimating = false;
	}

	public void OnShowPrizeAnim()
	{

		if (isRealPrize) {
			AudioHelper.PlaySFX(AudioConfig.Instance.boxRealRewardSFX);
		}
		else {
			AudioHelper.PlaySFX(AudioConfig.Instance.boxGemRewardSFX);
		}
	}
	#endregion

	public void OnFinish()
	{
		Torrobex.Game.UIMgr.Close("UIMysteryBox");

		// If GameMgr still holds a box, the box is reset and the game is finished with false;
		// otherwise the category screen returns.
		if (GameMgr.Instance.HasBox()) {
			GameMgr.Instance.ResetBox();
			GameMgr.Instance.FinishGame(false);
		}
		else {
			GameMgr.Instance.ToggleUICategory(true);
		}
	}

	/// <summary>
	/// Returns quietly when there is no image target, no URL, or the download yields no texture.
	/// </summary>
	private IEnumerator LoadAndSetImage(string url)
	{
		if (realPrizeImage == null) {
			yield break;
		}

		if (string.IsNullOrEmpty(url)) {
			yield break;
		}

		using WWW downloader = new WWW(url);

		while (!downloader.isDone) {
			yield return null;
		}

		Texture2D tex = downloader.texture;

		if (tex == null) {
			yield break;
		}

		// The sprite covers the whole texture, with its pivot at the center.
		Sprite icon = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		realPrizeImage.sprite = icon;

		Destroy(downloader.texture);

		yield return null;
	}
}
