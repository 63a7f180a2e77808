/*
 * Card element that exposes an Info button for other code to wire up; its Setup does nothing.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine.UI;

public class CardInfoElement : ACardElement
{
	public Button Info;

	public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
	{
	}
}
