/*
 * Shows the pending membership requests of one clan in a window. Opening the window with a
 * ClanData context passes that clan to the Display controller. The Close button closes the window
 * and is wired only while the component is enabled.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Windows.Clan
{
    public class MembershipRequestsWindowsContorller : WindowControllerExtended
    {
        public Button Close;

        public ClanMembersRequestDisplayController Display;

        private void OnEnable()
        {
            if(Close)
                Close.onClick.AddListener(OnCloseClick);
        }

        private void OnDisable()
        {
            if (Close)
                Close.onClick.RemoveListener(OnCloseClick);
        }


        public override void PrepareToOpenWindow(object context)
        {
            // Any other context, or a missing Display, leaves the list as it was last shown.
            if(context is ClanData && Display)
            {
                Display.DisplayRequests((context as ClanData));
            }

        }

        private void OnCloseClick()
        {
            CloseWindow();
        }
    }
}
