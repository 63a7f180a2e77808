/*
 * Keeps a button in step with whether a rewarded video ad is ready. Awake picks the button, and
 * OnEnable subscribes Refresh to the ad manager's availability signal and applies the current
 * state at once. Refresh then hides, disables or relabels according to WhenUnavailable, and a
 * click re-reads readiness to set interactability.
 */
using DorlaVia.Adverts;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile {
	public class VideoButtonEnabler : UnityEngine.MonoBehaviour {
		/// <summary>
		/// Chooses which reaction Refresh applies; a value outside the enum makes Refresh throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Behaviour WhenUnavailable;
		[Space(10)]
		public Button DifferentRootButton;
		[Space(10)]
		public GameObject DifferentRootObject;
		[Space(10)]
		public I2.Loc.Localize Localize;
		public I2ColoredTermSelector AvailableTerm;
		public I2ColoredTermSelector UnavailableTerm;

		private Button _button;

		#region Unity lifecycle

		/// <summary>
		/// Resolves _button before OnEnable, which needs it to attach the click listener.
		/// </summary>
		private void Awake() {
			if( DifferentRootButton != null ) {
				_button = DifferentRootButton;
			}
			else {
				_button = GetComponent<Button>();
			}
		}

		private void OnEnable() {
			Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener( Refresh );
			_button.onClick.AddListener( OnBtnClicked );
			// Applies the current state immediately instead of waiting for the next availability
			// change.
			Refresh( Singleton<AAdsManager>.Instance.IsRewardedVideoReady );
		}

		private void OnDisable() {
			// Skips unsubscribing when no manager instance exists.
			if( Singleton<AAdsManager>.Instance != null ) {
				Singleton<AAdsManager>.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener( Refresh );
			}
		}

		#endregion

		private void Refresh( bool ready ) {
			switch( WhenUnavailable ) {
				case Behaviour.Hide:
					if( DifferentRootObject != null ) {
						DifferentRootObject.SetActive( Singleton<AAdsManager>.Instance.IsRewardedVideoReady );
					}
					else {
						gameObject.SetActive( Singleton<AAdsManager>.Instance.IsRewardedVideoReady );
					}
					break;
				case Behaviour.Uninteractible:
					_button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
					break;
				case Behaviour.ChangeText:
					if( Localize != null ) {
						if( Singleton<AAdsManager>.Instance.IsRewardedVideoReady ) {
							// The chosen term's colour is applied to the TextMeshProUGUI on the
							// Localize object.
							Localize.Term = AvailableTerm.Term;
							AvailableTerm.UpdateColor( Localize.GetComponent<TextMeshProUGUI>() );
						}
						else {
							Localize.Term = UnavailableTerm.Term;
							UnavailableTerm.UpdateColor( Localize.GetComponent<TextMeshProUGUI>() );
						}
					}
					break;
				// Combines the Uninteractible and ChangeText handling.
				case Behaviour.UninteractibleAndChangeText:
					_button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
					if( Localize != null ) {
						if( Singleton<AAdsManager>.Instance.IsRewardedVideoReady ) {
							Localize.Term = AvailableTerm.Term;
							AvailableTerm.UpdateColor( Localize.GetComponent<TextMeshProUGUI>() );
						}
						else {
							Localize.Term = UnavailableTerm.Term;
							UnavailableTerm.UpdateColor( Localize.GetComponent<TextMeshProUGUI>() );
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnBtnClicked() {
			// Sets interactable from the current readiness, so the button stays disabled while no
			// video is ready.
			_button.interactable = Singleton<AAdsManager>.Instance.IsRewardedVideoReady;
		}

		public enum Behaviour {
			Hide,
			Uninteractible,
			UninteractibleAndChangeText,
			ChangeText,
		}
	}
}
