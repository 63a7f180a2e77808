/*
 * Describes one power-up effect as a serializable data record, so it can be edited in the Unity
 * inspector, with a type, a strength, a duration, flags and icons.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.PowerUp
{
	[Serializable]
	public class Effect
	{
		/// <summary>
		/// Every parameter is optional, so new Effect() gives type None, weight 1, zero strength
		/// and zero duration.
		/// </summary>
		public Effect(EffectType type = EffectType.None, float probabilityWeight = 1f, float effectStrength = 0f, float duration = 0f, bool selfEffect = false)
		{
			this.Type = type;
			this.ProbabilityWeight = probabilityWeight;
			this.Duration = duration;
			this.EffectStrength = effectStrength;
			this.SelfEffect = selfEffect;
		}

		public EffectType Type;
		public float ProbabilityWeight;
		public float EffectStrength;
		public float Duration;

		public bool SelfEffect;

		public bool NegatedByShield;

		public Sprite IconSprite;
		public Sprite OverlayIconSprite;
	}
}
