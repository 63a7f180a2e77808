/*
 * Writes the level of the card it is given into the badge's text, as a plain number.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using TMPro;

/// <summary>
/// Level badge of an owned card.
/// </summary>
public class CardLevelElement : ACardElement
{
    public TextMeshProUGUI LevelText;

    public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
    {
        // Without a card the text is left untouched, keeping whatever it showed before.
        if (card != null)
        {
            LevelText.text = card.IData.Level.ToString();
        }
    }
}
