/*
 * Static helpers built on a card's quality from the card cache: reading it, deriving a shield
 * count, checking whether the selected campaign card matches the best owned one, and turning two
 * strengths into a pair of heights.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Multiplayer;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public class CardQualityUtils
	{
		public static int GetPlayerQuality(CardID cardID)
		{
			var card = Card.GetCachedCard(cardID);
			int quality = card.GetQuality();
			return quality;
		}

		public static bool IsBestQualityOwnedCardSelected()
		{
			CardID bestID = Singleton<LeveledCardPresets>.Instance.GetBestQualityOwnedCardID();
			CardID selectedID = CampaignGlobalData.CurrentLeveledCardID;
			// Equal quality also counts as best, so a tie with another card still returns true.
			if (bestID == selectedID)
				return true;

			var bestCard = Card.GetCachedCard(bestID);
			var selectedCard = Card.GetCachedCard(selectedID);
			if (bestCard.GetQuality() == selectedCard.GetQuality())
				return true;

			return false;
		}

		public static int GetPlayerMaxShields(CardID cardID)
		{
			// Integer division: quality 250 gives 3 shields, and 99 gives 1.
			return 1 + GetPlayerQuality(cardID)/100;
		}
		/// <summary>
		/// Конвертирует разницу между сил в значения высот для ранки
		/// </summary>
		public static Vector2 QualityToBrankaHeights(int force1, int force2, int forceClippingLimit, float minHeight, float maxHeight)
		{
			var result = new Vector2();
			// limit
			int forceLimit = forceClippingLimit;

			// normalize diff of strength
			int diff = force1 - force2;
			int sideMul = diff > 0 ? 1 : -1;
			int diffAbs = Mathf.Abs(diff);
			if (diffAbs > forceLimit) diffAbs = forceLimit;

			// Force 150 vs 100, limit 100, heights 0..10: ang is 0.5, so x = 5 - 2.5 = 2.5 and y =
			// 7.5. A stronger first side puts y above the midpoint.
			float ang = diffAbs / (float)forceLimit;

			float width = maxHeight - minHeight;
			float halfWidth = width / 2;
			float halfWidthPoint = minHeight + halfWidth;
			result.x = halfWidthPoint - halfWidth * ang * sideMul;
			result.y = halfWidthPoint + halfWidth * ang * sideMul;

			return result;
		}

	}
}
