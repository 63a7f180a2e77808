/*
 * Shows an animated label whose localized term depends on the player: 1 gets SwitchTime's term,
 * any other value SwitchOpponent's. Each call updates the text, but the object is only activated
 * and its animation reset when not already showing. TurnOff only fires the exit trigger;
 * Deactivate hides the object and clears the flag so the next call shows it again.
 */
using DorlaVia.I2Utils;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class SwitchLable : MonoBehaviour
    {
        public Animator animControl;
        public I2TermSelector SwitchTime;
        public I2TermSelector SwitchOpponent;
		public I2.Loc.Localize SwitchLabelText;

		private bool _showed;
        private int _player;

        public float ShowTime = 2;

        public float ShowLabelBeforeAdd = 0.5f;

		public void ShowSwitchLable(int player)
        {
            _player = player;
            Setup();
        }

        private void Setup()
        {
            if (SwitchLabelText)
            {
                if (_player == 1)
                {
                 SwitchLabelText.SetTerm(SwitchTime.Term); 
                }
                else
                {
                    SwitchLabelText.SetTerm(SwitchOpponent.Term); 
                }
            }

            if (!_showed) TurnOn();
        }

		private void TurnOn()
		{
            animControl.SetTrigger("Reset");
            gameObject.SetActive(true);
			_showed = true;
		}
        

		public void TurnOff()
		{
            animControl.SetTrigger("Deactivate");
        }

        public void Deactivate()
        {
			gameObject.SetActive(false);
			_showed = false;
		}
    }
}
