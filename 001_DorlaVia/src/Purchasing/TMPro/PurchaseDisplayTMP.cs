/*
 * Supplies TextMeshProUGUI targets for the base display's title, description and price. Any of the
 * three may be left unassigned, and that field is then skipped on every refresh.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing.TMPro
{
	public class PurchaseDisplayTMP : APurchaseDisplay {
		/// <summary>
		/// A target counts as enabled just when its field is assigned. The accessors below read it
		/// without a null check, so they depend on the base class checking these flags first.
		/// </summary>
		public override bool TitleEnabled { get { return TitleText != null; } }
		public override bool DescriptionEnabled { get { return DescriptionText != null; } }
		public override bool PriceEnabled { get { return PriceText != null; } }

		[Tooltip("[Optional] Displays the localized title from the app store")]
		public TextMeshProUGUI TitleText;
		[Tooltip("[Optional] Displays the localized description from the app store")]
		public TextMeshProUGUI DescriptionText;
		[Tooltip("[Optional] Displays the localized price from the app store")]
		public TextMeshProUGUI PriceText;

		public override string Title { get { return TitleText.text; } set { TitleText.text = value; } }
		public override string Description { get { return DescriptionText.text; } set { DescriptionText.text = value; } }
		public override string Price { get { return PriceText.text; } set { PriceText.text = value; } }
	}
}
