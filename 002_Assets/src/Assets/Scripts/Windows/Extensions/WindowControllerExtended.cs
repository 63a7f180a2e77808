/*
 * Base class for windows that set the shared overlay. Each time the window's state changes to OPEN
 * while it has focus, it pushes its own overlay currencies and piggy-bank visibility. So the
 * focused window decides what the overlay shows.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows.Extensions
{
    public abstract class WindowControllerExtended : BaseWindowController
    {
        [Header("Currency Overlay")]
        public CurrencyID[] OverlayCurrencies;
        public bool ShowPiggy;
        
        public override void OnWindowStateChange()
        {
            base.OnWindowStateChange();

            if(HasFocus && State==WindowDetail.WindowState.OPEN)
            {
                WindowExt.SetWindowCurrencies(OverlayCurrencies);
                WindowExt.SetPiggyShowState(ShowPiggy);

            }
        }

    }
}
