/*
 * Serializable opponent record whose lowercase fields hold a team of cards plus name, points, id,
 * country and XP. ToCardSetups turns the team into LevelCardSetup entries in team order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;

[Serializable]
public class OpponentTeamData
{
    public List<OpponentTeamCard> team;
    public string opponentName;
    public int opponentMPPoints;
    public string opponentId;
    public string opponentCountry;
    public int opponentXP;

    public List<LevelCardSetup> ToCardSetups()
    {
        List<LevelCardSetup> result = new List<LevelCardSetup>();
        for (int i = 0; i < team.Count; i++)
        {
            // Each card's level comes from its own lvl, not data.lvl. data must be present, and a
            // null data.name becomes an empty AltName.
            LevelCardSetup sd = new LevelCardSetup
            {
                CardID = team[i].id.ToEnum(),
                Level = team[i].lvl,
                AltName = team[i].data.name != null ? team[i].data.name : string.Empty,
                AbilityIndex = team[i].data.ability,
            };
            result.Add(sd);
        }
        return result.ToList();
    }
}

[Serializable]
public class CardLoadData
{
    public int lvl;
    public int ability;
    public string name;   
}

[Serializable]
public class OpponentTeamCard
{
    public string id;
    public int lvl;
    public CardLoadData data;
}
