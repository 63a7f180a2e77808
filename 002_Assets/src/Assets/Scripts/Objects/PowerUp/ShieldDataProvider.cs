/*
 * Tracks the shields left to a player in one of two modes. In Currency mode, a count of used
 * shields is checked against both MaxShields and the player's shield currency, and that currency
 * is spent only when PayForUsed is called. In PresetValue mode, a plain counter is decremented.
 * Every change pushes the new total to the optional CurrencyController for display.
 */
using System;
using UnityEngine;
using DorlaVia.Utils;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;

namespace Assets.Scripts.Objects.PowerUp
{
	[Serializable]
	public class ShieldDataProvider
	{
		[SerializeField]
		private ProviderType _type;
		public ProviderType Type
		{
			get
			{
				return _type;
			}
			set
			{
				// Going through the property reconfigures the display; the serialized field that
				// Unity fills bypasses it.
				SetType(value);
			}
		}

		public enum ProviderType
		{
			Currency = 0,
			PresetValue
		}

		public CurrencyID CurrencyID = CurrencyID.Shields;
		public CurrencyController CurrencyController;

		[Header("Currency Settings")]
		private int _maxShields;
		public int MaxShields
		{
			get
			{
				return _maxShields;
			}
			set
			{
				_maxShields = value;
				UpdateValue();
			}
		}

		private int _usedShields;
		public int UsedShields
		{
			get
			{
				return _usedShields;
			}
			set
			{
				_usedShields = value;
				UpdateValue();
			}
		}

		private long _presetValue;


		public long Shields
		{
			get
			{
				// Available shields are the smaller of the unused cap and the unused currency:
				// with a cap of 5, 2 used and a currency of 10, min(3, 8) gives 3; with a currency
				// of 3, min(3, 1) gives 1.
				if (Type == ProviderType.Currency)
				{
					int availableShields = MaxShields - UsedShields;					
					int currencyRemaining = (int)Currency.Instance.GetCurrency(CurrencyID) - UsedShields;
					availableShields = Mathf.Min(currencyRemaining, availableShields);

					return MathHelper.Min((long)MaxShields, (long)availableShields);
				}

				return _presetValue;
			}
		}

		public long PresetValue
		{
			set
			{
				_presetValue = value;
				UpdateValue();
			}
		}

		public bool UseShield()
		{
			if (Type == ProviderType.Currency)
			{
				if (Shields > 0)
				{
					// In Currency mode, a use only counts the shield; the currency is spent later
					// in PayForUsed.
					_usedShields++;
					UpdateValue();
					return true;
				}

				return false;
			}

			if (_presetValue > 0)
			{
				_presetValue--;
				UpdateValue();
				return true;
			}

			return false;
		}

		public void RefillShield()
		{
			_usedShields = 0;
			// The preset counter is reset to 5 while the used count drops to 0, so both modes
			// refill.
			_presetValue = 5;
			UpdateValue();
		}

		public void UpdateValue()
		{
			if (CurrencyController != null)
				CurrencyController.SetCurrency(CurrencyID, Shields);
		}

		public int GetShieldRefillNum()
		{
			// Limits the refill to the cap: with a cap of 5 and a currency of 3, it returns 3.
			return (int)MathHelper.Min((long)MaxShields, Currency.Instance.GetCurrency(CurrencyID));
		}

		private void SetType(ProviderType type)
		{
			_type = type;
			// Both modes turn auto updating off, so the display changes only through SetCurrency
			// calls made here.
			if (_type == ProviderType.PresetValue)
			{
				if (CurrencyController != null)
				{
					CurrencyController.AutoUpdate = false;
					CurrencyController.SetCurrency(CurrencyID, Shields);
				}
			}
			else
			{				
				if (CurrencyController != null)
				{
					// Currency mode also sets the controller's display ID to the shield currency.
					CurrencyController.CurrencyID = CurrencyID.Shields;
					CurrencyController.AutoUpdate = false;
					CurrencyController.SetCurrency(CurrencyID, Shields);
				}
			}
		}

		internal void PayForUsed()
		{
			if(Type == ProviderType.Currency)
				Currency.Instance.SpendCurrency(CurrencyID, UsedShields);		
		}
	}
}
