using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Stats placeholder shown on a card view whose configuration does not allow the stats; the prefab holds all of it.
/// </summary>
public class CardDisabledStatsViewElement : ACardElement
{
    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
