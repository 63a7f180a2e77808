/*
 * Shows a live-ops info window with a close button and an event button. The event button saves a
 * shown-count value, flags the click and closes the window. When the close finishes after that
 * button, the game switches to the competition selection screen unless that screen is already
 * current. Listeners are added on show and removed on hide, and the flag is reset on each show.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Windows.Extensions;
using UnityEngine.UI;

public class LiveOpsInfoWindowController : WindowControllerExtended
{
    public Button Close;
    public Button Event;

    private bool _clicked;

    protected override void OnShow()
    {
        base.OnShow();

        Close.onClick.AddListener(OnCloseClick);
        Event.onClick.AddListener(OnEventClick);

        _clicked = false;
    }

    protected override void OnHide()
    {
        base.OnHide();

        Close.onClick.RemoveListener(OnCloseClick);
        Event.onClick.RemoveListener(OnEventClick);
    }

    void OnCloseClick()
    {
        CloseWindow();
    }

    public override void OnWindowClosed(bool onPreload)
    {
        base.OnWindowClosed(onPreload);

        if (ScreenMgr.CurrentScreenID != ScreenIDs.COMPETITION_CHOOSE_SCREEN && _clicked)
            ScreenMgr.ChangeScreen(ScreenIDs.COMPETITION_CHOOSE_SCREEN);
    }
    
    void OnEventClick()
    {
        ApplicationData.LiveOpsEventNumShown = 2;
        ApplicationData.Save();
        // Set before CloseWindow so the later OnWindowClosed callback can tell this exit from a
        // close-button exit.
        _clicked = true;

        CloseWindow();
    }
}
