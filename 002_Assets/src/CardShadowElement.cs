using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Shadow laid over a card the player does not own yet; the prefab holds all of it.
/// </summary>
public class CardShadowElement : ACardElement
{
    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
