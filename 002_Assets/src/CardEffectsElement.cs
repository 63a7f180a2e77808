using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Holds the in-match effect display of a card (damage, heal, poison, stun, stat changes); the
/// view forwards each effect to it.
/// </summary>
public class CardEffectsElement : ACardElement
{
    public CardEffectDisplay display;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
    }
}
