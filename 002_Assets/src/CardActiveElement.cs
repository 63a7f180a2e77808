using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Selection frame of a card view, present while the card is selected; the prefab holds all of it.
/// </summary>
public class CardActiveElement : ACardElement
{
    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
