/*
 * Window controller for a campaign list that has an empty constructor and an empty override of the
 * opening hook.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;
using DG.Tweening;



namespace Assets.Scripts.Windows
{
    public class CampaignListWindowController : WindowControllerExtended
    {

        public CampaignListWindowController()
        {

        }

        /// <summary>
        /// The context argument is ignored.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {

        }
    }
}
