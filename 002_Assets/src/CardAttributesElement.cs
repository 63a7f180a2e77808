using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Armor, shield, spike and life drain of a card. Each shows only while the card has some of it:
/// from the definition outside a match, from the match card during one.
/// </summary>
public class CardAttributesElement : ACardElement
{
    public CardDetailInfoDisplay Armor;
    public CardDetailInfoDisplay Shield;
    public CardDetailInfoDisplay Spike;
    public CardDetailInfoDisplay LifeDrain;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        Card levelCard = card as Card;
        if (levelCard == null)
        {
            return;
        }
        SetAttribute(Armor, levelCard.Definition.Armor);
        SetAttribute(Shield, levelCard.Definition.Shield);
        SetAttribute(Spike, levelCard.Definition.Spike);
        SetAttribute(LifeDrain, levelCard.Definition.LifeDrain);
    }

    public void UpdateMatchValues(MatchStatsCard matchCard)
    {
        SetAttribute(Armor, matchCard.Armor);
        SetAttribute(Shield, matchCard.Shield);
        SetAttribute(Spike, matchCard.Spike);
        SetAttribute(LifeDrain, matchCard.LifeDrain);
    }

    private void SetAttribute(CardDetailInfoDisplay display, int value)
    {
        display.gameObject.SetActive(value > 0);
        display.Set(value, false);
    }
}
