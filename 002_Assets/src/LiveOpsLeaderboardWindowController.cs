/*
 * Window wrapper around the live-ops leaderboard display. Preparing to open asks the display to
 * draw the current leaderboard, and opening enables the scroll view. Closing disables the scroll
 * view and has the display despawn its rows. The close button listener follows the component's
 * enable and disable.
 */
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Windows.Extensions;
using DG.Tweening;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpsLeaderboardWindowController : WindowControllerExtended
{
    public Button CloseButton;
    public ScrollRect Scroller;
    public LiveOpsLeaderboardDisplayController Display;

    protected override void OnEnable()
    {
        base.OnEnable();
        
        if (CloseButton != null)
        {
            CloseButton.onClick.AddListener(OnCloseButtonClicked);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        if (CloseButton != null)
        {
            CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        }
    }

    public override void PrepareToOpenWindow(object context)
    {
        Display.UpdateShownLeaderBoard();
    }

    public override void OnWindowOpened()
    {
        Scroller.enabled = true;

    }

    public override void OnWindowClosed(bool onPreload)
    {
        Scroller.enabled = false;
        
        // Rows go back to the pool on close and are rebuilt by the next PrepareToOpenWindow.
        Display.RemoveItems();
    }

    private void OnCloseButtonClicked()
    {
        CloseWindow();
    }
}
