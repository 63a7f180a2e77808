/*
 * Holds two TutorialTask assets for a shop screen, and InitializeTutorial keeps the parent
 * controller it is given in a private field.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialShopWindowController : MonoBehaviour
    {
        private Object _parentController;
        public TutorialTask Tutorial12;
        public TutorialTask Tutorial13;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void InitializeTutorial(Object parentController)
        {
            _parentController = parentController;
        }

        public void CallTutorialList()
        {            

        }
    }
}
