using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

/// <summary>
/// Mark shown in a match while a card's maximum health is raised above the health of its level.
/// </summary>
public class CardHealthBuffElement : ACardElement
{
    public GameObject Buff;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        Buff.SetActive(false);
    }

    public void Set(MatchStatsCard matchCard)
    {
        Buff.SetActive(matchCard.MaxHealth > CardUpgradeConstants.GetFighterLevelStats(matchCard.card, matchCard.Level).Health);
    }
}
