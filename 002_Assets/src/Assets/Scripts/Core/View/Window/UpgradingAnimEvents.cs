/*
 * Turns calls to four parameterless public methods into strange Signal dispatches, one signal per
 * method, so other code can react by adding listeners to the matching property. Each signal is
 * created lazily on first read of its property, so a listener added before the first dispatch and
 * the dispatch itself use the same instance.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.View.Window
{
    public class UpgradingAnimEvents : MonoBehaviour
    {
        /// <summary>
        /// Stays null until the property is first read, either by a listener subscribing or by
        /// ShowedBonusHealth dispatching.
        /// </summary>
        private Signal _signalOnShowedBonusHealth;
        public Signal SignalOnShowedBonusHealth 
        { 
            get
            {
                if (_signalOnShowedBonusHealth == null)
                {
                    _signalOnShowedBonusHealth = new Signal();
                }
                return _signalOnShowedBonusHealth;
            }
        }
        private Signal _signalOnBonusStrenght;
        public Signal SignalOnBonusStrenght
        {
            get
            {
                if (_signalOnBonusStrenght == null)
                {
                    _signalOnBonusStrenght = new Signal();
                }
                return _signalOnBonusStrenght;
            }
        }
        private Signal _signalOnCardNum;
        public Signal SignalOnCardNum
        {
            get
            {
                if (_signalOnCardNum == null)
                {
                    _signalOnCardNum = new Signal();
                }
                return _signalOnCardNum;
            }
        }
        private Signal _signalOnContinueButton;
        public Signal SignalOnContinueButton
        {
            get
            {
                if (_signalOnContinueButton == null)
                {
                    _signalOnContinueButton = new Signal();
                }
                return _signalOnContinueButton;
            }
        }

        public void ShowedBonusHealth()
        {
            SignalOnShowedBonusHealth.Dispatch();
        }

        /// <summary>
        /// Dispatches SignalOnBonusStrenght; the method and property names differ, so match them by
        /// this body.
        /// </summary>
        public void ShowedBonusStrenght()
        {
            SignalOnBonusStrenght.Dispatch();
        }

        /// <summary>
        /// Dispatches SignalOnCardNum, not a signal named after card stats.
        /// </summary>
        public void ShowedCardStats()
        {
            SignalOnCardNum.Dispatch();
        }

        public void ShowedContinueButton()
        {
            SignalOnContinueButton.Dispatch();
        }
    }
}
