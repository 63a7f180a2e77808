/*
 * Serializable pairing of a chest with its shop purchase price.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.Chests;

namespace Assets.Scripts.Windows
{
	[Serializable]
	public class ShopChestSetup
	{
		public Chest Chest;
		public CurrencyAmount PurchasePrice;
	}
}
