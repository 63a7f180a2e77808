using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

/// <summary>
/// Health, attack and initiative of a card. Outside a match they come from the card's level; in a
/// match the view feeds them from the match card.
/// </summary>
public class CardStatsViewElement : ACardElement
{
    public CardDetailInfoDisplay Health;
    public CardDetailInfoDisplay Attack;
    public CardDetailInfoDisplay Initiative;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        Card levelCard = card as Card;
        if (levelCard == null)
        {
            return;
        }
        CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(levelCard.ID, levelCard.Data.Level);
        Health.Set(stats.Health, false);
        Attack.Set(stats.Damage, false);
        Initiative.Set(levelCard.Definition.Initiative, false);
    }

    public void SetInitiative(MatchStatsCard matchCard)
    {
        Initiative.Set(matchCard.Initiative, false);
    }

    public void SetAttack(MatchStatsCard matchCard)
    {
        Attack.Set(matchCard.Attack, false);
    }

    public void SetHealth(MatchStatsCard matchCard, bool animate)
    {
        Health.Set(matchCard.Health, animate);
    }
}
