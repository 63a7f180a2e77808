using System;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	public static class CardIDUtils
	{
		public static string Default = "Priest_0";
		public static string DefaultSecond = "Berserker_0";
		public static string DefaultTutorial = "Priest_0";


		public static string ToStringID(this CardID cardEnumId)
		{
			return cardEnumId.ToString();
		}

		/// <summary>
		/// Tries current names first, then the CardIDOld names. An old name is converted by its
		/// name to the first level of that card (Priest to Priest_0). Returns Undefined if neither
		/// parses, or if the old card has no current one.
		/// </summary>
		public static CardID ToEnum(this string playerStringID)
		{

			try
			{
				return (CardID)Enum.Parse(typeof(CardID), playerStringID);
			}
			catch (ArgumentException) { }

			//Попытка перевести старый формат карт в новый
			try
			{
				CardIDOld temp = (CardIDOld)Enum.Parse(typeof(CardIDOld), playerStringID);
				Debug.LogError("Use convert from old ID " + playerStringID, null);
				return (CardID)Enum.Parse(typeof(CardID), temp + "_0");
			}
			catch (ArgumentException)
			{
				Debug.LogError("Not found card ID " + playerStringID, null);
			}
			return CardID.Undefined;
		}
	}
}
