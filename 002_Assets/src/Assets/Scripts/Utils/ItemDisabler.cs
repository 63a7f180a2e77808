/*
 * Hides its own object once in Start, based on multiplayer matches played and, when a currency is
 * set, the balance of that currency. OnCurrencyChange can show the object again once that
 * currency's balance rises above zero, not only at CurrencyValueRequired.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class ItemDisabler : MonoBehaviour
    {
        public int MatchesPlayedRequired;
        public CurrencyID CurrencyTypeRequired;
        public int CurrencyValueRequired;

        private void Start()
        {
            // With no currency, the match count alone decides. Otherwise the object hides only
            // when both fall short. For example, with 3 matches and 100 required, 2 matches with
            // 50 hides it, while 2 with 150 or 5 with 50 keeps it visible.
            if (CurrencyTypeRequired == CurrencyID.NONE)
            {
                CheckStarsCondition();
            }
            else
            {
                CheckCurrencyIDCondition();
            }
        }

        private void CheckCurrencyIDCondition()
        {
            if (GlobalData.StatsData.MatchesPlayedMultiplayer < MatchesPlayedRequired)
            {
                if (Currency.Instance.GetCurrency(CurrencyTypeRequired) < CurrencyValueRequired)
                {
                    this.gameObject.SetActive(false);
                }
            }
        }

        private void CheckStarsCondition()
        {
            if (GlobalData.StatsData.MatchesPlayedMultiplayer < MatchesPlayedRequired)
            {
                this.gameObject.SetActive(false);
            }
        }

        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            if (currencyID == CurrencyTypeRequired)
            {
                if (Currency.Instance.GetCurrency(currencyID) > 0)
                {
                    if (!this.gameObject.activeInHierarchy)
                    {
                        this.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
