/*
 * Keeps a clamped 0–1 progress value and shows it on a UI image, either through the image's fill
 * amount or by pulling the fill rect's right edge in. Every setter ends in SetProgress(float,
 * bool), which stores the value, inverts it or maps it into an arc, then applies it at once or
 * through the TweenCR coroutine. The Animator always receives the stored, unmapped value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torrobex.Game
{
	public class UIProgressBar : MonoBehaviour
	{
		#region Serialized fields
		[SerializeField] private Image fillImage;
		[SerializeField] private Text overlayText;
		[SerializeField] private bool inverted;
		[SerializeField] private float radialAngleStart;

		// Optional
		[Range(0, 1)]
		[SerializeField] private float progress = 1;
		[SerializeField] private float tweenSpeed = 0.25f; // per second
		[SerializeField] private bool isFillMethod = true;

		// Only if fillmethod = radial360
		[SerializeField] private float radialAngleEnd = 360;

		// Only if text overlay
		[SerializeField] private string textFormat = "{0}/{1}";
		#endregion

		private Animator animator;

		#region Unity events
		void Start()
		{
			// Looked up once here, so SetProgress calls made before Start skip the animator
			// update.
			animator = GetComponent<Animator>();
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
			StopAllCoroutines();
		}

		private void OnValidate()
		{
			SetProgress(progress);
		}
		#endregion

		#region Public methods
		public float GetProgress()
		{
			return progress;
		}

		public void IncProgress(float p)
		{
			SetProgress(progress + p);
		}

		public void SetProgress(float p)
		{
			SetProgress(p, false);
		}

		public string GetOverlayText()
		{
			if (overlayText == null) return null;
			return overlayText.text;
		}

		public void SetOverlayText(string t)
		{
			overlayText.text = t;
		}

		public void SetProgress(float p, bool tween)
		{
			// Stops an older tween before applying the new value, so the fill does not keep moving
			// toward a stale target.
			StopCoroutine("TweenCR");

			// Coroutines cannot start on an inactive object, so the value is applied directly.
			if (!gameObject.activeInHierarchy) { // if obj is not active, dont tween
				tween = false;
			}

			p = Mathf.Clamp(p, 0, 1);
			this.progress = p;
			if (fillImage == null) return;

			float updateP = progress;

			// inversion
			if (inverted) {
				updateP = 1 - progress;
			}

			// radial handling
			if (fillImage.fillMethod == Image.FillMethod.Radial360) {
				// The value becomes a fraction of a full turn: with an arc from 90 to 270, p 0.5
				// gives (180*0.5+90)/360 = 0.5.
				updateP = GetRadialProgress360(updateP);
			}

			updateP = Mathf.Clamp(updateP, 0, 1);

			// apply
			if (tween) {
				StartCoroutine("TweenCR", updateP);
			} else {
				SetFillImageValue(updateP);
			}

			if (animator != null) {
				animator.SetFloat("Progress", progress);
			}
		}

		public void SetProgress(float curr, float max, bool tween)
		{
			if (overlayText != null) {
				// The label truncates while the bar does not: 2.7 of 10 shows "2/10" but fills
				// 0.27.
				overlayText.text = string.Format(textFormat, (int) curr, (int) max);
			}

			// Dividing by a zero maximum would give NaN or infinity, so the bar shows empty.
			if (max == 0) {
				SetProgress(0, tween);
			}
			else {
				SetProgress(curr / max, tween);
			}
		}
		#endregion

		#region Private methods
		private float GetRadialProgress360(float p)
		{
			float start = 0;
			float end = 360;

			// The arc limits can only narrow the 0–360 range.
			if (radialAngleStart > start)
				start = radialAngleStart;

			if (radialAngleEnd < end)
				end = radialAngleEnd;

			float val = (end - start) * p + start;
			return val / 360;
		}

		IEnumerator TweenCR(float end)
		{
			if (fillImage == null) yield break;

			if (Mathf.Approximately(fillImage.fillAmount, end)) yield break;

			float start = fillImage.fillAmount;
			float delta = 0;
			float curr = start;

			yield return null;

			while (!Mathf.Approximately(curr, end)) {
				// At the default 0.25 per second, a full 0 to 1 sweep takes four seconds.
				delta = tweenSpeed * Time.deltaTime;
				if (start < end) {
					curr += delta;
					// Snapping an overshoot to the target lets the approximate-equality loop end.
					if (curr > end) {
						curr = end;
					}
				}
				else {
					curr -= delta;
					if (curr < end) {
						curr = end;
					}
				}

				SetFillImageValue(curr);
				yield return null;
			}
		}

		private void SetFillImageValue(float p)
		{
			if (fillImage == null) return;

			if (isFillMethod) {
				fillImage.fillAmount = p;
			}
			else {
				RectTransform rt = GetComponent<RectTransform>();
				RectTransform fillRt = fillImage.GetComponent<RectTransform>();

				if (rt != null && fillRt != null) {
					float scale = rt.rect.width;
					Vector2 v = fillRt.offsetMax;
					// With a bar width of 200 and p 0.25, offsetMax.x becomes -150.
					v.x = -(((1 - p)) * scale);
					fillRt.offsetMax = v;
				}
			}
		}
		#endregion
	}
}
