/*
 * Toggles a background object on a card: Setup hides it and SetAsNew shows it, so SetAsNew must
 * come after Setup for the background to stay visible.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

public class CardVeteranElement : ACardElement
{
	public GameObject Background;

	public override void Setup(ICard card = null, CardViewConfig config = null, Signal despawn = null, CardID cardid = CardID.Undefined)
	{
		Background.SetActive(false);
	}

	public void SetAsNew()
	{
		Background.SetActive(true);
	}
}
