/*
 * Shows the offer period countdown in a text label. While enabled, Tick listens to the period
 * timer's time-change signal, and it stops listening on disable.
 */
using Assets.Scripts.Data.Offers;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

public class CardRewardTimer : MonoBehaviour
{
    public TextMeshProUGUI timerText;

    private void OnEnable()
    {
        // If no period timer exists when this enables, the label stays unchanged until it is
        // enabled again.
        if (OfferManager.PeriodTimerRef)
        {
            OfferManager.PeriodTimerRef.SignalOnTimeChange.AddListener(Tick);
        }
    }

    private void OnDisable()
    {
        if (OfferManager.PeriodTimerRef)
        {
            OfferManager.PeriodTimerRef.SignalOnTimeChange.RemoveListener(Tick);
        }
    }

    private void Tick(double time)
    {
        timerText.text = DateTimeHelper.TimeToStringHighest2(time);
    }
}
