/*
 * Stores per-card data objects in a saved list and indexes them by ID in a dictionary that only
 * InitializeAfterLoad and GetSO fill. InitializeAfterLoad must run after loading, or GetSO misses
 * saved cards and adds duplicates.
 */
using System.Collections.Generic;
using DorlaVia.Saving;
using UnityEngine;

namespace Assets.Scripts.Data.Cards
{
    public class CardsSO : ASaveObject
    {
        [SerializeField] private List<CardDataSO> _pData;
        private readonly Dictionary<string, CardDataSO> _dataDictionary = new Dictionary<string, CardDataSO>();

        public override void WriteDefaults()
        {
            _pData = new List<CardDataSO>();
        }

        public void InitializeAfterLoad()
        {
            if (_pData == null)
            {
                return;
            }
            _dataDictionary.Clear();

            for (int i = 0; i < _pData.Count; i++)
            {
                var so = _pData[i];
                // Add throws if the saved list holds two entries with the same ID.
                _dataDictionary.Add(so.ID, so);
            }
        }

        public CardDataSO GetSO(string cardID)
        {
            var hadSO = _dataDictionary.TryGetValue(cardID, out var so);
            if (!hadSO)
            {
                // An unknown ID creates a new entry in both the list and the dictionary, so this
                // never returns null.
                so = new CardDataSO {ID = cardID};
                _pData.Add(so);
                _dataDictionary.Add(cardID, so);
            }
            return so;
        }
    }
}
