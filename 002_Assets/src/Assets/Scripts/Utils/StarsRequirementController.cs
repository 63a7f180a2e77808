/*
 * Holds an owned and a required star count, each shown in its own TextMeshPro label. Setting
 * either property stores the value and rewrites that label at once, so the text fields must be
 * assigned before any setter runs.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Utils
{
	public class StarsRequirementController : MonoBehaviour
	{
		public TextMeshProUGUI OwnedStarsText;
		public TextMeshProUGUI RequiredStarsText;
	
		private int _requiredStars;
		private int _ownedStars;

		public int RequiredStars
		{
			get => _requiredStars;
			set => SetRequiredStars(value);
		}
		
		public int OwnedStars
		{
			get => _ownedStars;
			set => SetOwnedStars(value);
		}

		private void SetOwnedStars(int value)
		{
			_ownedStars = value;
			OwnedStarsText.text = _ownedStars.ToString();
		}

		private void SetRequiredStars(int value)
		{
			_requiredStars = value;
			RequiredStarsText.text = _requiredStars.ToString();
		}
	}
}
