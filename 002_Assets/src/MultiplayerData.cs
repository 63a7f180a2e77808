/*
 * Static multiplayer match state: a PlayFab cloud-script result is parsed into NextOpponent, and
 * OnOpponentTeamLoadedSignal fires once parsing succeeds. UseNextOpponent promotes that data to
 * CurrentOpponent, which EqualTeams reads together with the player's saved team to pick both match
 * line-ups. The match card-setup getters run EqualTeams lazily when no selection is cached, so
 * CurrentOpponent must be set before either getter is called. AI tuning values sit in private
 * fields with defaults until OnAISettingsReceived overwrites them.
 */
using Assets.Scripts.Data.Cards;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

public static class MultiplayerData
{
	/// <summary>
	/// Cleared only after an opponent team has been parsed successfully.
	/// </summary>
	public static bool IsCurrentlyGettingOpponent;

	public static OpponentData CurrentOpponent;

	/// <summary>
	/// Filled by OnOpponentTeamReceived; becomes CurrentOpponent only through UseNextOpponent.
	/// </summary>
	public static OpponentData NextOpponent;

	/// <summary>
	/// Cached line-ups chosen by EqualTeams; null means no selection has been computed yet.
	/// </summary>
	private static LevelCardSetup[] SelectedOpponent;

	private static LevelCardSetup[] SelectedPlayer;

	private static Signal _onOpponentTeamLoadedSignal = new Signal();

	public static Signal OnOpponentTeamLoadedSignal => _onOpponentTeamLoadedSignal;

	public static float AIBaseDiff => aiBaseDiff;

	public static float AIMinMaxDiff => aiMinMaxDiff;

	public static int AICrownThreshold => aiCrownThreshold;

	public static float AIMax => aiMax;

	public static string PlayerName = "Unnamed";

	public static string PlayerCountry = "Undefined";

    public static bool IsTournament = false;

	public static void UseNextOpponent()
    {
		CurrentOpponent = NextOpponent;
	}

    public static void OnOpponentTeamReceivedCallback(ExecuteCloudScriptResult result)
	{
        IsTournament = false;
        // A failed parse reissues the opponent request instead of marking the opponent as loaded,
        // so loading progress only advances on a usable result.
        if (!OnOpponentTeamReceived(result))
		{
			Singleton<PlayfabManager>.Instance.GetOpponentTeam();
			return;
		}
		PlayfabManager.bOpponentLoaded = true;
		Singleton<PlayfabManager>.Instance.UpdateLoadingProgress();
	}

    public static void OnTournamentOpponentReceivedCallback(ExecuteCloudScriptResult result)
    {
        IsTournament = true;
        // A failed tournament result falls back to the regular opponent request, and a successful
        // one does not set bOpponentLoaded or update loading progress.
        if (!OnOpponentTeamReceived(result))
        {
            Singleton<PlayfabManager>.Instance.GetOpponentTeam();
            return;
        }
    }

    private static bool OnOpponentTeamReceived(ExecuteCloudScriptResult result)
	{
		// The function result is re-serialized to text so JsonUtility can map it onto
		// OpponentTeamData; a null function result becomes the text "null" and counts as failure.
		string text = PlayFabSimpleJson.SerializeObject(result.FunctionResult);
		if (text == "null")
		{
			if (result != null && result.Error != null)
			{
				Debug.LogError("GetOpponent error: " + result.Error.Message);
			}
			return false;
		}
		OpponentTeamData opponentTeamData = JsonUtility.FromJson<OpponentTeamData>(text);
		NextOpponent = new OpponentData
		{
			PlayfabID = opponentTeamData.opponentId,
			Name = opponentTeamData.opponentName,
			Crowns = opponentTeamData.opponentMPPoints,
			Country = opponentTeamData.opponentCountry,
			XP = opponentTeamData.opponentXP,
			Cards = opponentTeamData.ToCardSetups()
		};
		// Clan data is read from the raw JsonObject and only when all four keys are present. A
		// missing or non-string ID is stored as empty, and an empty ID leaves name, badge and
		// owner unset.
		if ((result.FunctionResult is JsonObject jsonObject) && jsonObject.ContainsKey("opponentClan") && (jsonObject["opponentClan"] is JsonObject jsonObject2) && jsonObject2.ContainsKey("ID") && jsonObject2.ContainsKey("Name") && jsonObject2.ContainsKey("Flag") && jsonObject2.ContainsKey("Owner"))
		{
			NextOpponent.ClanID = (jsonObject2["ID"] as string);
            if(NextOpponent.ClanID == null)
            {
                NextOpponent.ClanID = string.Empty;
            }
            else if (NextOpponent.ClanID != string.Empty)
			{
				NextOpponent.ClanName = (jsonObject2["Name"] as string);
				NextOpponent.ClanBadgeHash = Convert.ToInt32(jsonObject2["Flag"]);
				NextOpponent.ClanOwner = (jsonObject2["Owner"] as string);
			}
		}
		// The flag is cleared and listeners are signalled before the calling callback sets
		// bOpponentLoaded.
		IsCurrentlyGettingOpponent = false;
		OnOpponentTeamLoadedSignal.Dispatch();
		return true;
	}

	private static float aiBaseDiff = 0.5f;

	private static float aiMinMaxDiff = 0.3f;

	private static int aiCrownThreshold = 500;

	private static float aiMax = 1f;

    /// <summary>
    /// When maxAI is omitted it becomes 0, replacing the initial value of 1.
    /// </summary>
    public static void OnAISettingsReceived(float baseDiff, float minMaxDiff, int crownThreshold, float maxAI = 0f)
	{
		aiBaseDiff = baseDiff;
		aiMinMaxDiff = minMaxDiff;
		aiCrownThreshold = crownThreshold;
		aiMax = maxAI;
    }

	public static List<CardID> GetFullPlayerTeam()
	{
		// Undefined IDs are dropped, so the list can be shorter than the stored team.
		List<CardID> list = (from id in new List<CardID>(CampaignGlobalData.GetPlayerTeam())
			where id != CardID.Undefined
			select id).ToList();
		return list;
	}

	public static List<CardID> GetPlayerTeamForMatch()
	{
		// Each card is ordered by its own random key, which shuffles the team; it is then cut to
		// the active slot count for the player's level. Example: 7 cards with 5 slots keeps the
		// first 5 shuffled cards.
		List<CardID> team = (from c in GetFullPlayerTeam()
			orderby UnityEngine.Random.Range(0f, 1f)
			select c).ToList();
		int slots = CardUpgradeConstants.ActivePlayersSlots(Singleton<PlayfabManager>.Instance.Player.Level);
		if (team.Count > slots)
		{
			team.RemoveRange(slots, team.Count - slots);
		}
		return team;
	}

	public static void EqualTeams()
	{
		List<CardID> fullPlayerTeam = GetFullPlayerTeam();
		// Cards with no cached data keep the default level, alternate name and ability of a new
		// LevelCardSetup.
		LevelCardSetup[] playerCards = new LevelCardSetup[fullPlayerTeam.Count];
		for (int i = 0; i < fullPlayerTeam.Count; i++)
		{
			playerCards[i] = new LevelCardSetup();
			LevelCardSetup levelCardSetup = playerCards[i];
			CardID cardID = (levelCardSetup.CardID = fullPlayerTeam[i]);
			CardData cachedCardData = CardData.GetCachedCardData(cardID);
			if (cachedCardData != null)
			{
				levelCardSetup.Level = cachedCardData.Level;
				levelCardSetup.AltName = cachedCardData.AltName;
				levelCardSetup.AbilityIndex = cachedCardData.SelectedAbility;
			}
		}
		LevelCardSetup[] cards = CurrentOpponent.Cards.ToArray();
		SortedTeam sortedTeam = SortTeam(playerCards, Singleton<PlayfabManager>.Instance.Player.XP);
		SortedTeam sortedTeam2 = SortTeam(cards, CurrentOpponent.XP);
		if (sortedTeam2 == null)
		{
			Debug.LogError("Oponennt not load");
			SelectedPlayer = sortedTeam.GetTeamByRandom();
			SelectedOpponent = CurrentOpponent.Cards.ToArray();
			return;
        }
		// The winning-streak check runs first, so it takes priority when both streak limits are
		// reached; the losing-streak branch swaps the two setup indices.
		if (Singleton<PlayfabManager>.Instance.Player.WinningStreak >= ApplicationDataLoaded.MaxWinningStreak)
		{
			SelectedPlayer = sortedTeam.GetTeamBySetup(3);
			SelectedOpponent = sortedTeam2.GetTeamBySetup(1);
			return;
		}
		if (Singleton<PlayfabManager>.Instance.Player.LosingStreak >= ApplicationDataLoaded.MaxLosingStreak)
		{
			SelectedPlayer = sortedTeam.GetTeamBySetup(1);
			SelectedOpponent = sortedTeam2.GetTeamBySetup(3);
			return;
		}
		// The lowest matrix value picks setups x and y. If it exceeds half of either team's
		// BestQuality, both teams are chosen at random instead. Example: BestQuality 10 and 8 with
		// a lowest value of 4.5 gives random teams, because 4.5 exceeds 4.
		MatrixAndLowestPoint matrixAndLowestPoint = sortedTeam.DifMatrix(sortedTeam2);
		if (matrixAndLowestPoint.lowest > sortedTeam.BestQuality * 0.5 || matrixAndLowestPoint.lowest > sortedTeam2.BestQuality * 0.5f)
		{
			SelectedPlayer = sortedTeam.GetTeamByRandom();
			SelectedOpponent = sortedTeam2.GetTeamByRandom();
			return;
		}
		SelectedPlayer = sortedTeam.GetTeamBySetup(matrixAndLowestPoint.x);
		SelectedOpponent = sortedTeam2.GetTeamBySetup(matrixAndLowestPoint.y);
	}

	public static LevelCardSetup[] GetPlayerCardSetupsForMatch()
	{
		// One EqualTeams call fills both cached selections.
		if (SelectedPlayer == null)
		{
			EqualTeams();
		}
		return SelectedPlayer;
	}

	public static LevelCardSetup[] GetOpponentCardSetupsForMatch()
	{
		if (SelectedOpponent == null)
		{
			EqualTeams();
		}
		return SelectedOpponent;
	}

	/// <summary>
	/// Builds indices sorted by ascending quality score using insertion. The strict comparison
	/// places equal scores after earlier ones, keeping input order. Example: scores 3, 1, 2 give
	/// index order 1, 2, 0. The active slot count comes from the level that the given XP maps to.
	/// </summary>
	public static SortedTeam SortTeam(LevelCardSetup[] cards, int xp)
	{
		List<int> sortedIndex = new List<int>();
		List<float> sortedQuality = new List<float>();
		for (int i = 0; i < cards.Length; i++)
		{
			bool inserted = false;
			CardID cardID = cards[i].CardID;
			int level = cards[i].Level;
			float qualityScore = Singleton<LeveledCardPresets>.Instance.GetQualityScore(cardID, level);
			for (int j = 0; j < sortedIndex.Count; j++)
			{
				if (qualityScore < sortedQuality[j])
				{
					sortedIndex.Insert(j, i);
					sortedQuality.Insert(j, qualityScore);
					inserted = true;
					break;
				}
			}
			if (!inserted)
			{
				sortedIndex.Add(i);
				sortedQuality.Add(qualityScore);
			}
		}
		int levelByXP = PlayerProfile.GetLevelByXP(xp);
		int activeSlots = CardUpgradeConstants.ActivePlayersSlots(levelByXP);
		return new SortedTeam(sortedIndex, sortedQuality, cards, activeSlots);
	}
}
