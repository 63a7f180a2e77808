using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

/// <summary>
/// Mark shown in a match while a card's attack is raised above its own value.
/// </summary>
public class CardAttackBuffElement : ACardElement
{
    public GameObject Buff;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        Buff.SetActive(false);
    }

    public void Set(MatchStatsCard matchCard)
    {
        Buff.SetActive(matchCard.GetAddedAttackValue() > 0);
    }
}
