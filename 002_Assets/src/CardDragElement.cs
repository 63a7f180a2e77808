using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Drag area of a card view; the view adds the drag handlers to it as the card's place needs.
/// </summary>
public class CardDragElement : ACardElement
{
    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
