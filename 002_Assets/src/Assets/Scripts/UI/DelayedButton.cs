/*
 * Keeps a button non-interactable for Delay seconds of real time after each enable, optionally
 * showing a whole-second countdown in CountdownText. Localize on that text can be switched off
 * during the countdown and restored afterwards. The button is either this object's Button or
 * ExtButton.
 */
using System.Collections;
using I2.Loc;
using DorlaVia.EditorUtils.EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class DelayedButton : MonoBehaviour
	{
		public bool ShowCountdown;

		[ConditionalHide("ShowCountdown")]
		public bool DisableLocalize;

		[ConditionalHide("ShowCountdown")]
		public TextMeshProUGUI CountdownText;

		[Header("ExternalComponents")]
		public bool UseExtButton;

		private Button _button;

		[ConditionalHide("UseExtButton")]
		public Button ExtButton;

		public float Delay = 3f;

		/// <summary>
		/// Enabled state of the countdown text's Localize before this component turned it off,
		/// restored by ReenableLocalize.
		/// </summary>
		private bool _localizePrevState;

		private void OnEnable()
		{
			if (UseExtButton)
			{
				_button = ExtButton;
			}
			else
			{
				_button = GetComponent<Button>();
			}
			// Turns off Localize so that it cannot overwrite the countdown digits.
			if (ShowCountdown && DisableLocalize)
			{
				Localize component = CountdownText.GetComponent<Localize>();
				if (component != null)
				{
					_localizePrevState = component.enabled;
					component.enabled = false;
				}
			}
			_button.interactable = false;
			StartCoroutine(CountdownCoroutine(Delay));
		}

		private void OnDisable()
		{
			_button = null;
			ReenableLocalize();
		}

		private IEnumerator CountdownCoroutine(float duration)
		{
			// The fractional part is waited out first, so the remaining time counts in whole
			// seconds: Delay 3.5 waits 0.5s, then shows 3, 2, 1, 0 one real-time second apart.
			float modulo = duration % 1f;
			if (modulo > 0f)
			{
				duration -= modulo;
				yield return new WaitForSecondsRealtime(modulo);
			}
			int intDuration = Mathf.RoundToInt(duration);
			if (ShowCountdown)
			{
				CountdownText.text = intDuration.ToString();
			}
			while (intDuration > 0)
			{
				yield return new WaitForSecondsRealtime(1f);
				intDuration--;
				if (ShowCountdown)
				{
					CountdownText.text = intDuration.ToString();
				}
			}
			_button.interactable = true;
			ReenableLocalize();
		}

		private void ReenableLocalize()
		{
			if (ShowCountdown && DisableLocalize)
			{
				Localize component = CountdownText.GetComponent<Localize>();
				if (component != null)
				{
					component.enabled = _localizePrevState;
				}
			}
		}
	}
}
