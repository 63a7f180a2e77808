/*
 * Builds an in-memory card collection from PlayFab inventory items and loads the player's campaign
 * team from PlayFab user data. SetItems turns card items into CardInfo entries keyed by item ID,
 * merges repeated IDs and hands them to PlayfabManager, and it must run before GetLoadedCards
 * reads that dictionary. SetCardsInTeam prefers a MainDeck list from read-only data and falls back
 * to eight separate keys, passing the result to CampaignGlobalData, while SavePositions sends the
 * team back under MainDeck. An empty inventory, a missing Priest_0 card and an unloaded team are
 * reported through Debug.LogError, with request timing added for newly created players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Playfab
{
	/// <summary>
	/// Hold data about cards in inventory.
	/// </summary>
	public class InventoryServer
	{
		//static backing store for  _instance
		private static InventoryServer _instance;
		//stored items
		private List<ItemInstance> items;

		//List of owned cards
		private Dictionary<string, CardInfo> ownedCards;

        static Action<UpdateUserDataResult> pm;

        static Action<PlayFabError> pn;

		public InventoryServer()
		{
				
		}

		/// <summary>
		/// Created on first access; the public constructor still allows separate instances that do
		/// not share this one's data.
		/// </summary>
		public static InventoryServer Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new InventoryServer();
				}
				return _instance;
			}
		}

		public void SetItems(List<ItemInstance> items){
			this.items = items;

          
			// An empty list is only logged; processing continues and yields an empty collection.
			if(items.Count <= 0)
            {
				string inventoryError = " Inventory is empty";
				if (PlayfabManager.Instance.NewlyCreated)
				{
					inventoryError = "Newly Created Make Trouble request: " + PlayfabManager.Instance.timeRequest.ToString("yyyy dd.MM HH:mm:ss") +
									 " Now is: " + DateTime.UtcNow.ToString("yyyy dd.MM HH:mm:ss") + inventoryError;
				}
				Debug.LogError(inventoryError);
			}
			
            var bPriestFound = false;
			
			// Loaded is raised before the dictionary is rebuilt.
			Loaded = true;
			//create inventory based on items from server
			ownedCards = new Dictionary<string, CardInfo>();
			var duplicities = new List<string>();
			foreach(var item in items){
				// Only items whose ItemClass is exactly "Card" become cards; all others are
				// skipped.
				if(item.ItemClass != null && item.ItemClass.Equals("Card")){
					if(ownedCards.ContainsKey(item.ItemId) == false){
						var cardToAdd = new CardInfo();
						cardToAdd.ID = CardIDUtils.ToEnum(item.ItemId);
                        if (cardToAdd.ID == CardID.Priest_0)
                        {
                            bPriestFound = true;
                        }
						// RemainingUses counts the card itself, so the stored count is one less,
						// floored at zero: 3 uses gives 2, while 0 or null gives 0.
						cardToAdd.Count = item.RemainingUses ?? 0;
						
					    cardToAdd.Count = Mathf.Max(cardToAdd.Count-1, 0);
						
						
						// Without a "lvl" entry, or with no custom data at all, the level defaults
						// to 1; int.Parse throws on a non-numeric value.
						if(item.CustomData != null){
							if(item.CustomData.ContainsKey("lvl")){
								cardToAdd.level = int.Parse(item.CustomData["lvl"]);
							}
							else
							{
								cardToAdd.level = 1;
							}
							if(item.CustomData.ContainsKey("name")){
								cardToAdd.AltName = item.CustomData["name"];
							}
							if(item.CustomData.ContainsKey("ability")){
								cardToAdd.AbilitySelected = int.Parse(item.CustomData["ability"]);
							}
						}
						else
						{
							cardToAdd.level = 1;
						}
						ownedCards.Add(item.ItemId, cardToAdd);
					}
					else
					{
                        //If there is 2 card with same id it is duplicate
						//Maybe different transaction ids
						duplicities.Add(item.ItemId);
						// A repeated ID keeps its single entry; the extra item can only replace
						// the entry's level and count, never its name or ability.
						var card = ownedCards[item.ItemId];
						var lvl = 1;
						// A null RemainingUses counts as one use, giving zero extra cards.
						var count = Mathf.Max((item.RemainingUses ?? 1)-1, 0);
						if(item.CustomData != null && item.CustomData.ContainsKey("lvl")){
							lvl = int.Parse(item.CustomData["lvl"]);
						}
						// && binds tighter than ||, so the entry is replaced only while it is
						// still level 1 and either the duplicate has a higher level, or both are
						// level 1 and the duplicate has more copies; e.g. stored level 1 with
						// count 2 against a duplicate at lvl 1 with 5 uses (count 4) is replaced,
						// while a stored level 2 never is.
						if(card.level == 1 && card.level < lvl || card.level == 1 && lvl == 1 && count > card.Count)
						{
							card.level = lvl;
							card.Count = count;
						}
					}
				}
			}
			
			if (duplicities.Count > 0)
			{
				// An ID is listed once per extra item, so an ID seen three times is passed twice.
				PlayfabManager.Instance.FixDuplicityInInventory(duplicities);
			}

			if(!bPriestFound)
			{
				string priestError = " Priest not in inventory. Data: " + PlayFab.Json.JsonWrapper.SerializeObject(items);
				if (PlayfabManager.Instance.NewlyCreated)
				{
					priestError = "Newly Created Make Trouble request: " + PlayfabManager.Instance.timeRequest.ToString("yyyy dd.MM HH:mm:ss") +
								  " Now is: " + DateTime.UtcNow.ToString("yyyy dd.MM HH:mm:ss") + priestError;
				}
				Debug.LogError(priestError);
			}
			
		}

		public void SetCardsInTeam(Dictionary<string,string> data, Dictionary<string,UserDataRecord> ReadOnlydata)
		{
            // The MainDeck list in read-only data takes priority; the separate keys in data are
            // read only when it is absent.
            if(ReadOnlydata.ContainsKey("MainDeck"))
            {
                var cardsData = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonArray>(ReadOnlydata["MainDeck"].Value);

                if(cardsData != null)
                {
                    var cardsInTeam = new List<CardID>();

                    for(var i=0;i<cardsData.Count;i++)
                    {
                        // Non-string entries are logged and skipped, so the team can be shorter
                        // than the stored list.
                        if(cardsData[i] is string)
                        {
                            var cardID = CardDef.StringToID((string)cardsData[i]);
                            cardsInTeam.Add(cardID);
                        }
                        else
                        {
                            Debug.LogError("MainDeck have someting else then string");
                        }
                    }
                    CampaignGlobalData.SetArrayCardsLikePlayerTeam(cardsInTeam.ToArray());
                }
            }
            else
            {
                //OLD
			    var bLoaded = false;
			    //Load for campaign
			    var cardsInTeam = new CardID[8];
			    if(data.ContainsKey("TAS")){
				    var c = CardDef.StringToID(data["TAS"]);
				    cardsInTeam[0] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[0] = CardID.Troll_0; 
			    }
			    if(data.ContainsKey("TGS")){
				    var c = CardDef.StringToID(data["TGS"]);
				    cardsInTeam[1] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[1] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("TMS")){
				    var c = CardDef.StringToID(data["TMS"]);
				    cardsInTeam[2] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[2] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("TDS")){
				    var c = CardDef.StringToID(data["TDS"]);
				    cardsInTeam[3] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[3] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("AltTAS")){
				    var c = CardDef.StringToID(data["AltTAS"]);
				    cardsInTeam[4] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[4] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("AltTGS")){
				    var c = CardDef.StringToID(data["AltTGS"]);
				    cardsInTeam[5] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[5] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("AltTMS")){
				    var c = CardDef.StringToID(data["AltTMS"]);
				    cardsInTeam[6] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[6] = CardID.Undefined; 
			    }
			    if(data.ContainsKey("AltTDS")){
				    var c = CardDef.StringToID(data["AltTDS"]);
				    cardsInTeam[7] = c;
                    bLoaded = true;
			    }
			    else
			    {
				    cardsInTeam[7] = CardID.Undefined; 
			    }

			    CampaignGlobalData.SetArrayCardsLikePlayerTeam(cardsInTeam);

                // bLoaded stays false only when none of the eight keys exist, and the defaulted
                // team has already been applied by then.
                if (!bLoaded)
				{
					string teamNotLoadedError = "Team is not loaded, data: " + PlayFab.Json.JsonWrapper.SerializeObject(data);
					if (PlayfabManager.Instance.NewlyCreated)
					{
						teamNotLoadedError = "Newly Created Make Trouble request: " + PlayfabManager.Instance.timeRequest.ToString("yyyy dd.MM HH:mm:ss") +
										  " Now is: " + DateTime.UtcNow.ToString("yyyy dd.MM HH:mm:ss") + teamNotLoadedError;
					}
					Debug.LogError(teamNotLoadedError);
				}
			
            }
		}

		/// <summary>
		/// Always returns a new object with ID set; level, count, selected ability, alternate name
		/// and ownership flags are filled only for IDs in ownedCards, so SetItems must have run
		/// first.
		/// </summary>
		public CardDataSO GetLoadedCards(string fullID)
		{
			var card = new CardDataSO();
			card.ID = fullID;
			if(ownedCards.ContainsKey(fullID))
			{
				var info = ownedCards[fullID];
				card.Level = info.level;
				card.NumOfCards = info.Count;
				card.Own = true;
				card.Unlck = true;
				card.SelectedAbility = info.AbilitySelected;
                card.AltName = info.AltName;
				return card;
			}
			return card;
		}

        public void UpdateSelectedCard(CardID cardID)
        {
            // Stores the enum name under "STC"; the success and error callbacks are empty, so the
            // outcome is not reported.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest {Data =  new Dictionary<string, string> {{"STC", cardID.ToString()}}},
                result =>
                {
                }, error =>
                {
                }, null);
        }

        public void SavePositions()
        {
            var dataToSave = new Dictionary<string, string>();

            var cardsAsString = CampaignGlobalData.GetStringPlayerTeam();
            // Stored under MainDeck, the key SetCardsInTeam checks first.
            dataToSave.Add("MainDeck", cardsAsString);
            PlayfabManager.Instance.UpdatePlayerTeamOnServer(dataToSave);
        }

        /// <summary>
        /// Set true by SetItems, even when the item list is empty.
        /// </summary>
        public bool Loaded;
    }
}
