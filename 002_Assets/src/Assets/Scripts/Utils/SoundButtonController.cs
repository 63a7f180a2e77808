/*
 * Drives one button that cycles audio through three states: music and sound on, sound only, and
 * both off. Awake looks up the child objects icon, TextSound and TextMusic, which must exist under
 * the button. OnEnable and OnDisable add and remove the click listener, and Start picks the first
 * state from the saved ApplicationData flags. Each click goes through SwitchSoundStatus, which
 * writes the new settings to SoundModel, and then SetNewStatus, which stores the state and
 * refreshes the icon and both localized labels.
 */
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    [RequireComponent(typeof(Button))]
    public class SoundButtonController : MonoBehaviour
    {
        public Sprite MusicSoundOnSprite;
        public Sprite MusicSoundOffSprite;
        public Sprite SoundOnSprite;

        public I2TermSelector MusicOnTerm;
        public I2TermSelector MusicOffTerm;
        public I2TermSelector SoundOnTerm;
        public I2TermSelector SoundOffTerm;

        private Button _soundButton;
        private Image _soundButtonIcon;
        private Localize _soundLocalize;
        private Localize _musicLocalize;

        /// <summary>
        /// This is the only input SwitchSoundStatus uses to choose the next state, so it must be
        /// updated through SetNewStatus.
        /// </summary>
        private SoundStatus _buttonStatus;

        private void Awake()
        {
            _soundButton = GetComponent<Button>();
            _soundButtonIcon = _soundButton.transform.Find("icon").GetComponent<Image>();
            _soundLocalize = _soundButton.transform.Find("TextSound").GetComponent<Localize>();
            _musicLocalize = _soundButton.transform.Find("TextMusic").GetComponent<Localize>();
        }

        private void OnEnable()
        {
            _soundButton.onClick.AddListener(SwitchSoundStatus);
        }

        private void OnDisable()
        {
            _soundButton.onClick.RemoveListener(SwitchSoundStatus);
        }

        private void Start()
        {
            // Music on with sound off has no state of its own and falls through to MusicSoundOff.
            if (ApplicationData.MusicEnabled && ApplicationData.SoundEnabled)
            {
                SetNewStatus(SoundStatus.MusicSoundOn);
            }
            else if (ApplicationData.SoundEnabled)
            {
                SetNewStatus(SoundStatus.SoundOn);
            }
            else
            {
                SetNewStatus(_buttonStatus = SoundStatus.MusicSoundOff);
            }
        }
        
        /// <summary>
        /// The cycle is MusicSoundOn to SoundOn to MusicSoundOff and back, and each step changes
        /// just one or both flags in SoundModel.
        /// </summary>
        private void SwitchSoundStatus()
        {
            switch (_buttonStatus)
            {
                case SoundStatus.MusicSoundOn:
                    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                    
                    SoundModel.Instance.SetIsMusicEnabled(false);
                    SetNewStatus(SoundStatus.SoundOn);
                    break;

                case SoundStatus.SoundOn:
                    // Unlike the other two cases, no click sound is played on this step.
                    SoundModel.Instance.SetIsSoundEnabled(false);

                    SetNewStatus(SoundStatus.MusicSoundOff);
                    break;

                case SoundStatus.MusicSoundOff:
                    SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                    
                    SoundModel.Instance.SetIsMusicEnabled(true);
                    SoundModel.Instance.SetIsSoundEnabled(true);

                    SetNewStatus(SoundStatus.MusicSoundOn);
                    break;
            }
        }

        /// <summary>
        /// Each state sets the icon sprite and both label terms together, so the visuals always
        /// match the stored state.
        /// </summary>
        private void SetNewStatus(SoundStatus newStatus)
        {
            _buttonStatus = newStatus;

            if (newStatus == SoundStatus.SoundOn)
            {
                _soundButtonIcon.sprite = SoundOnSprite;
                _soundLocalize.Term = SoundOnTerm.Term;
                _musicLocalize.Term = MusicOffTerm.Term;
            }
            else if(newStatus == SoundStatus.MusicSoundOff)
            {
                _soundButtonIcon.sprite = MusicSoundOffSprite;
                _soundLocalize.Term = SoundOffTerm.Term;
                _musicLocalize.Term = MusicOffTerm.Term;
            }
            else
            {
                // This branch handles MusicSoundOn, the only state left.
                _soundButtonIcon.sprite = MusicSoundOnSprite;
                _soundLocalize.Term = SoundOnTerm.Term;
                _musicLocalize.Term = MusicOnTerm.Term;
            }
        }

        private enum SoundStatus
        {
            MusicSoundOn,
            SoundOn,
            MusicSoundOff
        }
    }
}
