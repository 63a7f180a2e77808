/*
 * Keeps an inspector-assigned list of coin multiplier purchasers and steps through it when
 * enabled; the list must be assigned.
 */
using System.Collections.Generic;
using Assets;
using Assets.Scripts.Data;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Mobile
{ 
    public class CoinMultiplierEnabler : MonoBehaviour
    {
        public List<CoinMultiplierPurchaser> CoinMultipliers;

        void OnEnable()
        {
            for (int i = 0; i < CoinMultipliers.Count; i++)
            {
            }
        }
    }
}
