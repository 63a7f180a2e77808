/*
 * Builds a boss description from a PlayFab JSON object and turns its card list into level card
 * setups. A key is read only when it is present. Strings and the card array must also have the
 * expected type, otherwise the field keeps its initializer. The initializers are "Undefined",
 * level 1, "CZ" and 100 crowns.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Data.AppData
{
	public class BossDefinition
	{
		public BossDefinition(JsonObject json)
		{
			if (json.ContainsKey("Name") && json["Name"] is string)
			{
				this.Name = (json["Name"] as string);
			}
			if (json.ContainsKey("Lvl"))
			{
				// Convert.ToInt32 accepts numeric JSON values and numeric strings, and throws on
				// anything else.
				this.Lvl = Convert.ToInt32(json["Lvl"]);
			}
			if (json.ContainsKey("Country") && json["Country"] is string)
			{
				this.Country = (json["Country"] as string);
			}
			if (json.ContainsKey("Cards") && json["Cards"] is JsonArray)
			{
				JsonArray jsonArray = (JsonArray)json["Cards"];
				this.Cards = new LoadedCard[jsonArray.Count];
				for (int i = 0; i < jsonArray.Count; i++)
				{
					LoadedCard loadedCard = new LoadedCard();
					// Each element is cast to JsonObject, so a non-object element in the array
					// throws.
					JsonObject jsonObject = (JsonObject)jsonArray[i];
					if (jsonObject.ContainsKey("ID") && jsonObject["ID"] is string)
					{
						loadedCard.ID = (jsonObject["ID"] as string);
					}
					if (jsonObject.ContainsKey("BaseLvl"))
					{
						loadedCard.Level = Convert.ToInt32(jsonObject["BaseLvl"]);
					}
					this.Cards[i] = loadedCard;
				}
				// A loaded card list returns early. A missing or non-array Cards logs the error
				// and leaves Cards null, and GetCards expects it to be set.
				return;
			}
			Debug.LogError("Not loaded cards for boss with name " + this.Name);
		}

		/// <summary>
		/// Maps each loaded card's string ID to its CardID enum and keeps its base level, in the
		/// same order.
		/// </summary>
		public LevelCardSetup[] GetCards()
		{
			LevelCardSetup[] setups = new LevelCardSetup[this.Cards.Length];
			for (int i = 0; i < this.Cards.Length; i++)
			{
				setups[i] = new LevelCardSetup
				{
					CardID = CardIDUtils.ToEnum(this.Cards[i].ID),
					Level = this.Cards[i].Level
				};
			}
			return setups;
		}

		public string Name = "Undefined";
		public int Lvl = 1;
		public LoadedCard[] Cards;
		public string Country = "CZ";
		public int RewardCrowns = 100;
	}
}
