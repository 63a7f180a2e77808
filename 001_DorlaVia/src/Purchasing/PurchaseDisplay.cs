using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
	/// <summary>
	/// Text variant; any text field left empty is skipped, because its Enabled flag is false.
	/// </summary>
	public class PurchaseDisplay : APurchaseDisplay {
		public override bool TitleEnabled { get { return TitleText != null; } }
		public override bool DescriptionEnabled { get { return DescriptionText != null; } }
		public override bool PriceEnabled { get { return PriceText != null; } }

		[Tooltip("[Optional] Displays the localized title from the app store")]
		public Text TitleText;
		[Tooltip("[Optional] Displays the localized description from the app store")]
		public Text DescriptionText;
		[Tooltip("[Optional] Displays the localized price from the app store")]
		public Text PriceText;

		/// <summary>
		/// Getters and setters assume the field is assigned; callers check TitleEnabled,
		/// DescriptionEnabled or PriceEnabled first.
		/// </summary>
		public override string Title { get { return TitleText.text; } set { TitleText.text = value; } }
		public override string Description { get { return DescriptionText.text; } set { DescriptionText.text = value; } }
		public override string Price { get { return PriceText.text; } set { PriceText.text = value; } }
	}
}
