using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using TMPro;

/// <summary>
/// Name line of a card view, in the current language.
/// </summary>
public class CardTextElement : ACardElement
{
    public TextMeshProUGUI Text;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        if (card != null)
        {
            Text.text = card.IDefinition.GetLocalizedName();
        }
    }
}
