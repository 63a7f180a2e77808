/*
 * Base view for a clickable card. DisplayCard stores the card ID and then calls the overridable
 * UpdateGraphic hook, so subclasses redraw from CurrentCardID. A click on the assigned Button is
 * forwarded through a Signal that carries this display. The listener is added in OnEnable and
 * removed in OnDisable, so a disabled card does not dispatch, and re-enabling it does not stack a
 * second listener.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDisplay : MonoBehaviour {

        #region Unity Inspector Fields

        public PlayerAvatarController AvatarController;
        public I2.Loc.Localize NameLocalize;
        public TextMeshProUGUI QualityText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI MaxShieldsText;
        public Button Button;
        #endregion Unity Inspector Fields

        #region Private Fields

        /// <summary>
        /// Starts at -1. Assigning through ForceValueOverride also runs UpdateQualityValue.
        /// </summary>
        private int _forceValueOverride = -1;
        #endregion Private Fields

        #region Properties

        public int ForceValueOverride {
            get { return _forceValueOverride; }
            set {
                _forceValueOverride = value;
                UpdateQualityValue();
            }
        }

        /// <summary>
        /// Uses the Button component's enabled flag, not its interactable flag. It reads false when
        /// no Button is assigned, and setting it then has no effect.
        /// </summary>
        public bool Interactable {
            get { return Button != null && Button.enabled; }
            set {
                if (Button != null) Button.enabled = value;
            }
        }

        public Signal<CardDisplay> SignalOnCardClick {
            get { return _signalOnCardClick; }
        }

        #endregion Properties

        #region Unity lifecycle

        private void OnEnable() {
            if(Button != null)
                Button.onClick.AddListener(OnCardClicked);
        }

        private void OnDisable() {
            if(Button != null)
                Button.onClick.RemoveListener(OnCardClicked);
        }

        #endregion Unity lifecycle

        #region Public and protected methods

        /// <summary>
        /// The order matters: the ID is set first so that UpdateGraphic overrides read the new
        /// CurrentCardID.
        /// </summary>
        public void DisplayCard(CardID cardID) {
            SetCardID(cardID);
            UpdateGraphic();
        }

        protected virtual void SetCardID(CardID cardID) {
            CurrentCardID = cardID;
        }

        private void UpdateQualityValue() {
        }

        protected virtual void UpdateGraphic() {
            
        }
        #endregion Public and protected methods

        #region Private and internal methods

        /// <summary>
        /// Dispatches this display itself, so one listener shared by many cards can tell which card
        /// was clicked.
        /// </summary>
        private void OnCardClicked() {
            _signalOnCardClick.Dispatch(this);
        }
        #endregion Private and internal methods
        protected CardID CurrentCardID { get; set; }
        /// <summary>
        /// It is created once per instance and is readonly, so subscribers added through
        /// SignalOnCardClick stay attached across disable and enable cycles.
        /// </summary>
        private readonly Signal<CardDisplay> _signalOnCardClick = new Signal<CardDisplay>();
    }
}
