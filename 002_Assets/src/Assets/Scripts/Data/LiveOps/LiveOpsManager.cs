/*
 * Defines the results of entering and finishing live-ops missions, the mission definition itself,
 * and the card requirements that missions and challenges check. Requirements are serialized with
 * Json.NET type information so that interface-typed lists and fields can be read back as concrete
 * classes. The concrete requirements count how many cards match a rule and compare that count with
 * NumCards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;

using DorlaVia.Saving;
using DorlaVia.Utils;

using UnityEngine;

using Newtonsoft.Json;
using Sirenix.OdinInspector;


namespace Assets.Scripts.Data.LiveOps
{
  [Serializable]
  public class LiveOpsFinishMissionResult
  {
    public bool Success;
    public LiveOpsUserData UserLiveOpsData;
    public LiveOpsRewards LiveOpsRewards;
    public List<bool> Challenges;
    public LiveOpsProgressUpdate ProgressUpdate;
    public List<string> NewVeterans;
    public List<CardID> AliveCards;
    public int Stars;
  }

  [Serializable]
  public class LiveOpsEnterMissionResult
  {
    public bool Success;
    public int Tickets;
    public LiveOpsRewards LiveOpsRewards;
  }

  public class LiveOpsMission
  {
    public enum EventDifficulty
    {
      /// <summary>
      /// None is -1, outside the Easy-to-Hard range that starts at 0.
      /// </summary>
      None = -1,
      Easy = 0,
      Normal,
      Hard
    }

    [TableColumnWidth(150, false)]
    public string Name;

    [TableColumnWidth(70, false)]
    public EventDifficulty Difficulty;

    [TableColumnWidth(40, false)]
    public int Price = 0;

    [TableColumnWidth(65, false)]
    public int Reward = 0;

    [TableColumnWidth(35, false)]
    public int Type = 0;

    [TableColumnWidth(50, false)]
    public PlayerClassTag BgType;

    [TableColumnWidth(65, false)]
    public int NumSlots = 0;

    [TableColumnWidth(250, true)]
    public List<OpponentTeamCard> EnemyTeam;

    /// <summary>
    /// Writes a type entry for each list item, so deserialization can rebuild the concrete
    /// requirement classes behind the interface.
    /// </summary>
    [TableColumnWidth(250, true)]
    [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Objects)]
    public List<ILiveOpsRequirement> Requirements;

    [TableColumnWidth(250, true)]
    public List<LiveOpsChallenge> Challenges;

    /// <summary>
    /// Shown in the inspector only while playing: the mean of base rarity level plus lvl over enemy
    /// cards with real ids. For example, bases 10 and 20 with lvl 2 and 0 give (12 + 20) / 2 =
    /// 16.00, right-aligned in a 12-character field after a leading space.
    /// </summary>
    [ShowInInspector, ReadOnly, ShowIf("_runningApp")]
    string LevelAverage
    {
      get
      {
        if (!_runningApp || LeveledCardPresets.Instance == null)
          return "Loading";

        int sum = 0;
        int counted = 0;
        foreach (var enemyCard in EnemyTeam)
        {
          // Entries with no id, or with the "Undefine" placeholder, are left out of both the sum
          // and the count.
          if (enemyCard.id != null && enemyCard.id != "Undefine")
          {
            var cardId = CardIDUtils.ToEnum(enemyCard.id);
            int level;
            try
            {
              level = LeveledCardPresets.BaseLevelRarity(LeveledCardPresets.
                Instance.GetCardDefinition(cardId).Rarity) + enemyCard.lvl;
              ++counted;
              sum += level;
            }
            catch (Exception e)
            {
              // Any failure while looking up a card definition replaces the whole average with
              // this message.
              return "Not style load";
            }
          }
        }
        
        return string.Format(" {0,12:0.00}",
          ((float) sum)/counted);
      }
    }

    bool _runningApp { get { return Application.isPlaying; } }
  }

  public abstract class ALiveOpsRequirement : ILiveOpsRequirement
  {
    public int NumCards;

    protected abstract bool PassesRequirement(Card card);

    /// <summary>
    /// Null or empty input fails even when NumCards is 0. Otherwise the matching cards are counted;
    /// for example, NumCards 3 with 2 matches among 4 cards returns false.
    /// </summary>
    public virtual bool IsPassed(List<Card> cards)
    {
      if (cards == null || cards.Count < 1)
        return false;

      int passing = 0;
      foreach (var card in cards)
        if (PassesRequirement(card))
          ++passing;

      return passing >= NumCards;
    }
  }

  [JsonTypeName("_LoRarity")]
  public class RarityRequirement : ALiveOpsRequirement
  {
    public PlayerRarityTag Rarity;

    protected override bool PassesRequirement(Card card)
    {
      return card.Definition.Rarity == Rarity;
    }
  }

  [JsonTypeName("_LoRace")]
  public class RaceRequirement : ALiveOpsRequirement
  {
    public PlayerClassTag Race;

    protected override bool PassesRequirement(Card card)
    {
      return card.Definition.ClassTag == Race;
    }
  }

  public class LiveOpsChallenge
  {
    /// <summary>
    /// With Auto, a type name is written when the runtime type differs from the declared type,
    /// which holds for any concrete class behind this interface.
    /// </summary>
    [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
    public ILiveOpsRequirement Condition;

    public int Reward;

    /// <summary>
    /// Widens the integer Reward to float.
    /// </summary>
    public float GetReward()
    {
      return Reward;
    }
  }
}
