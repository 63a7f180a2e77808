using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.UI.Commands;
using Assets.Scripts.BCGame;
using Assets.Scripts.Data.MainState;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Player.Data;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Common;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using TMPro;
using UnityEngine.UI.Extensions;
using Assets.Scripts.AnimeSystem;
using UnityEngine.Events;
using Assets.Scripts.Sound;
using Assets.Scripts.Windows.Sound;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Obstacles.Parameters;
using DG.Tweening;



namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Campaign list window. It needs no preparation before opening, so the context given to
    /// PrepareToOpenWindow is ignored.
    /// </summary>
    public class CampaignListWindowController : WindowControllerExtended
    {

        public CampaignListWindowController()
        {

        }

        public override void PrepareToOpenWindow(object context)
        {

        }
    }
}
