using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// New-card ribbon, shown until the player first opens the card; the prefab holds all of it.
/// </summary>
public class CardNewElement : ACardElement
{
    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
