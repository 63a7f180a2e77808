/*
 * Serializable subscription terms whose equality is decided by comparing every field.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Data.Subscriptions
{
	[Serializable]
	public class SubscriptionDefinition
	{
		public int NumOfDays;

		public string Currency;

		public int AmountPerDay;

		public int ValueTimes;

		public uint Cost;

		public override bool Equals(object obj)
		{
			SubscriptionDefinition def = obj as SubscriptionDefinition;
			if (def == null)
			{
				return false;
			}

			// All five fields must match; Currency uses string value comparison, so two null
			// currencies count as equal.
			return def.NumOfDays == NumOfDays && 
				def.Currency == Currency && 
				def.AmountPerDay == AmountPerDay && 
				def.ValueTimes == ValueTimes && 
				def.Cost == Cost;
		}
	}
}
