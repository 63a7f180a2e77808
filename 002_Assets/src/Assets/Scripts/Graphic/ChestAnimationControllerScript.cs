using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Sits beside the chest animator and reports the moment the opening animation shows the chest
    /// open.
    /// </summary>
    public class ChestAnimationControllerScript : MonoBehaviour
    {
        private readonly Signal _onChestOpened = new Signal();

        public Signal OnChestOpened
        {
            get { return _onChestOpened; }
        }

        /// <summary>
        /// Called by name from the animation event of the opening animation.
        /// </summary>
        public void ChestOpened()
        {
            _onChestOpened.Dispatch();
        }
    }
}
