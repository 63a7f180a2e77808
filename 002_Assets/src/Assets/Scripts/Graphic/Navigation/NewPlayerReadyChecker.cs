/*
 * Shows TargetObject as a new-player badge while the collection holds an unseen player, and hides
 * it whenever the album screen is current. The flag is cached on enable and then kept current by
 * the hints signal; each screen change picks between that cached flag and hidden. The screen
 * listener lives from Start to OnDestroy, so it keeps firing while the component is disabled,
 * while the hints listener lives only between OnEnable and OnDisable.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class NewPlayerReadyChecker : MonoBehaviour
    {
        public GameObject TargetObject;

        private bool _newPlayerInCollection;

        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
        }

        private void OnEnable()
        {
            // Reading the flag here catches changes made while the component was disabled and not
            // listening to the signal.
            _newPlayerInCollection = GlobalData.HintsData.NewPlayerInCollection;
            
            GlobalData.HintsData.OnNewPlayerSignal.AddListener(SetNewPlayerInCollection);
            
        }
        private void OnDisable()
        {
            GlobalData.HintsData.OnNewPlayerSignal.RemoveListener(SetNewPlayerInCollection);
        }
        
        private void OnDestroy()
        {
            if (ScreenMgr != null)
            {
                ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
        }

        private void OnScreenChanged(string screenID)
        {
            if (screenID != ScreenIDs.ALBUM_SCREEN)
            {
                if (TargetObject != null)
                {
                    TargetObject.SetActive(_newPlayerInCollection);
                }
            }
            else
            {
                if (TargetObject != null)
                {
                    TargetObject.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Applies the new value at once without checking the current screen, so a signal that
        /// arrives while the album is open can show the badge there.
        /// </summary>
        private void SetNewPlayerInCollection(bool value)
        {
            _newPlayerInCollection = value;
            if (TargetObject != null)
            {
                TargetObject.SetActive(_newPlayerInCollection);
            }
        }
    }
}
