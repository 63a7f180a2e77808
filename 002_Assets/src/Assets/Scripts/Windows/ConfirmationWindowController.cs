/*
 * Fills a two-button confirmation dialog, either from a ConfirmationWindowSetup passed as the open
 * context or from a plain string shown as the main text. PrepareToOpenWindow caches text, outline
 * and background components, applies terms and colours, and keeps the setup in _currentSetup. That
 * stored setup later decides which side means "yes" for clicks and for the back key. ShowWindow
 * and HideWindow attach and detach the click listeners, so the buttons react only while the window
 * is shown. Every click or back-key press plays a click sound and closes the window with true for
 * the Yes side and false otherwise.
 */
using UnityEngine.UI;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Data;

namespace Assets.Scripts.Windows
{
    public class ConfirmationWindowController : WindowControllerExtended
    {
        [Space(10)]
        public I2.Loc.Localize TitleLocalize;
        public Image IconImage;
        public I2.Loc.Localize MainTextLocalize;
        [Header("Buttons")]
        public Button LeftButton;
        public I2.Loc.Localize LeftLocalize;
        [Space(5)]
        public Button RightButton;
        public I2.Loc.Localize RightLocalize;

        private TextMeshProUGUI _titleText;
        private Outline _titleTextOutline;

        private TextMeshProUGUI _mainText;
        private Outline _mainTextOutline;

        private TextMeshProUGUI _leftText;
        private Image _leftBkg;
        private Outline _leftTextOutline;

        private TextMeshProUGUI _rightText;
        private Image _rightBkg;
        private Outline _rightTextOutline;

        [SerializeField]
        private ConfirmationWindowSetup _currentSetup;

        public override void PrepareToOpenWindow(object context)
        {
            if (TitleLocalize != null)
            {
                // Components are looked up again on every open from the Localize objects. The
                // button backgrounds come from the Button objects, and only when the matching
                // Localize field is set.
                _titleText = TitleLocalize.GetComponent<TextMeshProUGUI>();
                _titleTextOutline = TitleLocalize.GetComponent<UnityEngine.UI.Outline>();
            }
            if (MainTextLocalize != null)
            {
                _mainText = MainTextLocalize.GetComponent<TextMeshProUGUI>();
                _mainTextOutline = MainTextLocalize.GetComponent<UnityEngine.UI.Outline>();
            }

            if (LeftLocalize != null)
            {
                _leftText = LeftLocalize.GetComponent<TextMeshProUGUI>();
                _leftBkg = LeftButton.GetComponent<UnityEngine.UI.Image>();
                _leftTextOutline = LeftLocalize.GetComponent<UnityEngine.UI.Outline>();
            }
            if (RightLocalize != null)
            {
                _rightText = RightLocalize.GetComponent<TextMeshProUGUI>();
                _rightBkg = RightButton.GetComponent<UnityEngine.UI.Image>();
                _rightTextOutline = RightLocalize.GetComponent<UnityEngine.UI.Outline>();
            }

            if (context != null)
            {
                // The `as` cast yields null for any other context type, which sends control to the
                // string branch below.
                ConfirmationWindowSetup windowSetup = context as ConfirmationWindowSetup;
                if (windowSetup != null)
                {
                    _currentSetup = windowSetup;
                    ConfirmationWindowSetup wndSetup = windowSetup;

                    // The icon is disabled rather than left empty when the setup has no sprite, so
                    // a sprite from an earlier setup is not shown.
                    if (IconImage != null)
                    {
                        if (windowSetup.IconSprite != null)
                        {
                            IconImage.enabled = true;
                            IconImage.sprite = windowSetup.IconSprite;
                        }
                        else
                        {
                            IconImage.enabled = false;
                        }
                    }

                    I2ColoredTermSelector termSel = wndSetup.TitleTerm;
                    //Title Texts
                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = termSel.Term;
                    }
                    if (_titleText != null)
                    {
                        // Colours are written only when the selector's flags ask for them.
                        // Otherwise the text keeps the colour from the prefab or from a previous
                        // open.
                        if (termSel.UseColor) _titleText.color = termSel.Color;
                    }
                    if (_titleTextOutline != null)
                    {
                        if (termSel.UseSecondaryColor) _titleTextOutline.effectColor = termSel.SecondaryColor;
                    }

                    termSel = wndSetup.MainTextTerm;
                    //Main Texts
                    if (MainTextLocalize != null)
                    {
                        MainTextLocalize.Term = termSel.Term;
                        // Re-enabled here because the string branch disables it, and a later
                        // setup-based open must show its localized term again.
                        MainTextLocalize.enabled = true;
                    }
                    if (_mainText != null)
                    {
                        if (termSel.UseColor) _mainText.color = termSel.Color;
                    }
                    if (_mainTextOutline != null)
                    {
                        if (termSel.UseSecondaryColor) _mainTextOutline.effectColor = termSel.SecondaryColor;
                    }

                    //Buttons
                    SetupButtons(wndSetup);
                }
                else
                {
                    //If the context arrives a single string, we take as the main text
                    string termStr = context as string;
                    if (termStr != null)
                    {
                        if (MainTextLocalize != null)
                        {
                            // The Localize component is switched off so it does not replace the
                            // raw string with its term text.
                            MainTextLocalize.enabled = false;
                        }
                        if (_mainText != null)
                        {
                            _mainText.text = termStr;
                        }
                    }
                }
            }
        }

        protected override void ShowWindow()
        {
            // The base behaviour runs first, then the listeners are added. HideWindow removes
            // exactly these delegates, so repeated show/hide cycles do not stack handlers.
            base.ShowWindow();

            if (LeftButton != null)
            {
                LeftButton.onClick.AddListener(OnLeftClicked);
            }
            if (RightButton != null)
            {
                RightButton.onClick.AddListener(OnRightClicked);
            }
        }

        protected override void HideWindow()
        {
            base.HideWindow();

            if (LeftButton != null)
            {
                LeftButton.onClick.RemoveListener(OnLeftClicked);
            }
            if (RightButton != null)
            {
                RightButton.onClick.RemoveListener(OnRightClicked);
            }
        }

        public override void HandleBackKeyPress()
        {
            base.HandleBackKeyPress();
            // BackPressCall names a side, not an answer. For example, BackPressCall Left with
            // YesButtonPosition Right runs OnLeftClicked, which closes with false. A value outside
            // both cases only runs the base handler.
            switch (_currentSetup.BackPressCall)
            {
                case ConfirmationWindowSetup.Position.Left:
                    OnLeftClicked();
                    break;
                case ConfirmationWindowSetup.Position.Right:
                    OnRightClicked();
                    break;
            }
        }

        /// <summary>
        /// Maps the Yes/No settings onto the physical left and right buttons. In spite of their
        /// names, termYes always styles the left button and termNo the right one. For example, with
        /// YesButtonPosition Right the left button gets NoTerm, NoButtonColor and NoEnabled, and
        /// the right button gets the Yes values.
        /// </summary>
        private void SetupButtons(ConfirmationWindowSetup wndSetup)
        {
            I2ColoredTermSelector termYes;
            I2ColoredTermSelector termNo;

            if (wndSetup.YesButtonPosition == ConfirmationWindowSetup.Position.Left)
            {
                termYes = wndSetup.YesTerm;
                termNo = wndSetup.NoTerm;

                if (_leftBkg != null)
                {
                    _leftBkg.color = wndSetup.YesButtonColor;
                }
                if (_rightBkg != null)
                {
                    _rightBkg.color = wndSetup.NoButtonColor;
                }

                LeftButton.gameObject.SetActive(wndSetup.YesEnabled);
                RightButton.gameObject.SetActive(wndSetup.NoEnabled);
            }
            else
            {
                // Any position other than Left is treated as Yes-on-the-right, so the No term is
                // placed in termYes, which feeds the left button.
                termYes = wndSetup.NoTerm;
                termNo = wndSetup.YesTerm;

                if (_leftBkg != null)
                {
                    _leftBkg.color = wndSetup.NoButtonColor;
                }
                if (_rightBkg != null)
                {
                    _rightBkg.color = wndSetup.YesButtonColor;
                }

                LeftButton.gameObject.SetActive(wndSetup.NoEnabled);
                RightButton.gameObject.SetActive(wndSetup.YesEnabled);
            }

            //Left texts
            if (LeftLocalize != null)
            {
                LeftLocalize.Term = termYes.Term;
            }
            if (_leftText != null)
            {
                if (termYes.UseColor) _leftText.color = termYes.Color;
            }
            if (_leftTextOutline != null)
            {
                if (termYes.UseSecondaryColor) _leftTextOutline.effectColor = termYes.SecondaryColor;
            }

            //Right texts
            if (RightLocalize != null)
            {
                RightLocalize.Term = termNo.Term;
            }
            if (_rightText != null)
            {
                if (termNo.UseColor) _rightText.color = termNo.Color;
            }
            if (_rightTextOutline != null)
            {
                if (termNo.UseSecondaryColor) _rightTextOutline.effectColor = termNo.SecondaryColor;
            }
        }

        /// <summary>
        /// The dialog result depends on which side Yes occupies: true when Yes is on the left,
        /// false otherwise. OnRightClicked mirrors this.
        /// </summary>
        private void OnLeftClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_currentSetup.YesButtonPosition == ConfirmationWindowSetup.Position.Left)
            {
                CloseWindow(true);
            }
            else
            {
                CloseWindow(false);
            }
        }

        private void OnRightClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_currentSetup.YesButtonPosition == ConfirmationWindowSetup.Position.Left)
            {
                CloseWindow(false);
            }
            else
            {
                CloseWindow(true);
            }
        }
    }
}
