/*
 * Card element with no state or behaviour of its own; Setup accepts the common arguments and
 * ignores them.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;

public class CardReplaceElement : ACardElement
{
	public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
	{
	}
}
