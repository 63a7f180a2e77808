/*
 * Plays a card's destruction effect by firing an animator trigger, and for a burn first sizes the
 * burn particle system to where the card sits.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

public class CardDestroyElement : ACardElement
{
	public enum DestroyType
	{
		CardBurned,
		CardBurnedSpark
	}

	[SerializeField]
	private Animator DestroyAnimator;

	[SerializeField]
	private ParticleSystem CardBurnedPS;

	[SerializeField]
	private ParticleSystem CardBrokenGlassPS;

	[SerializeField]
	private ParticleSystem CardBurnedSparkPS;

	/// <summary>
	/// Nothing is prepared here; the element acts only when DestroyCard is called.
	/// </summary>
	public override void Setup(ICard card, CardViewConfig config, Signal despawn, CardID cardid = CardID.Undefined)
	{
	}

	/// <summary>
	/// Returns the animator so the caller can follow the triggered animation. For CardBurned,
	/// AfterLevel gives the burn particles 8x scale and gravity 4, and Level gives 2x scale and
	/// gravity 1. Other places keep whatever settings were applied last.
	/// </summary>
	public Animator DestroyCard(DestroyType type, CardPlace place)
	{
		switch (type)
		{
		case DestroyType.CardBurned:
			if (place == CardPlace.AfterLevel)
			{
				((Component)CardBurnedPS).gameObject.transform.localScale = new Vector3(8f, 8f, 8f);
				// MainModule is a struct, but Unity routes its setters to the particle system, so
				// writing to this copy takes effect.
				ParticleSystem.MainModule main2 = CardBurnedPS.main;
				main2.gravityModifier = 4f;
			}
			else if (place == CardPlace.Level)
			{
				((Component)CardBurnedPS).gameObject.transform.localScale = new Vector3(2f, 2f, 2f);
				ParticleSystem.MainModule main = CardBurnedPS.main;
				main.gravityModifier = 1f;
			}
			DestroyAnimator.SetTrigger("CardBurned");
			break;
		case DestroyType.CardBurnedSpark:
			DestroyAnimator.SetTrigger("CardBurnedSpark");
			break;
		}
		return DestroyAnimator;
	}
}
