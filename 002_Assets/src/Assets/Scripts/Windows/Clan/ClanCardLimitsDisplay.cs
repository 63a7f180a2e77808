/*
 * Shows the clan's card limits per rarity. Each display slot is turned on with its amount when the
 * matching limit is at least 1, and hidden otherwise. The whole object is hidden when no limits
 * are given, and a placeholder is shown when every slot ends up hidden.
 */
using Facebook.MiniJSON;
using Assets.Scripts.UI;
using System.Linq;
using UnityEngine;
using DorlaVia;
using Assets.Scripts.Playfab;
using System;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanCardLimitsDisplay : MonoBehaviour
    {
        [Tooltip("Index in this array corresponds to rarity (0 = common)")]
        public ValueDisplay[] LimitDisplaysByRarity;

        public GameObject OrText;

        public GameObject EmptyLimits;

        public void Initialize(int[] limitsByRarity)
        {
            if (limitsByRarity == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            var isEmpty = true;

            for (int i = 0; i < LimitDisplaysByRarity.Length; ++i)
            {
                var limitDisplay = LimitDisplaysByRarity[i];
                if (limitDisplay == null) continue;

                // Slots beyond the end of the input array, or with a limit below 1, are hidden.
                if (i >= limitsByRarity.Length || limitsByRarity[i] < 1)
                {
                    limitDisplay.gameObject.SetActive(false);
                }
                else
                {
                    isEmpty = false;

                    limitDisplay.gameObject.SetActive(true);

                    limitDisplay.UpdateAmountText(limitsByRarity[i]);
                }
            }

            if (OrText != null)
                OrText.SetActive(limitsByRarity.Count(l => l > 0) == 2);

            if (EmptyLimits)
                EmptyLimits.SetActive(isEmpty);
        }

    }


}
