using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;

namespace Assets.Scripts.Screens.CampaignScreen
{
    /// <summary>
    /// Pointer shown above the current unfinished campaign match. It shows the selected player's
    /// avatar, and clicking it dispatches that match as selected.
    /// </summary>
    public class LastLevelPointerController : MonoBehaviour
    {
        public CampaignScrollController ScrollController;
        public PlayerAvatarController PlayerAvatarController;

        private Display.SeasonMatchView _lastLevelView;
        private Button _attachedButton;
        private bool _updateRequested;

        /// <summary>
        /// Awake runs before OnEnable, so _attachedButton is already found here. Every listener
        /// added here is removed in OnDisable, so re-enabling doesn't stack duplicates.
        /// </summary>
        void OnEnable()
        {
            if (_attachedButton != null)
                _attachedButton.onClick.AddListener(OnButtonClick);

            CardController.SignalOnCardAction.AddListener(UpdateSelectedPlayerAvatar);
			
			Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignDataChanged;
        }

        void OnDisable()
        {
            if (_attachedButton != null)
                _attachedButton.onClick.RemoveListener(OnButtonClick);

            CardController.SignalOnCardAction.RemoveListener(UpdateSelectedPlayerAvatar);
			
			if (SoccerCampaignsManager.Instance != null)
				SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignDataChanged;
        }

        void Awake()
        {
            _attachedButton = GetComponentInChildren<Button>();
        }

        /// <summary>
        /// A zero card ID skips the update and leaves the current avatar in place.
        /// </summary>
        void SetSelectedPlayer()
        {
            CardID cardID = GlobalData.CampaignGlobalData.CurrentLeveledCardID;

            if (PlayerAvatarController != null && cardID != 0)
            {
                PlayerAvatarController.SetPlayer(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID).AvatarDefinition);
            }
        }

        /// <summary>
        /// Sets _lastLevelView to null when the current match already has 3 or more stars. If no
        /// season and match controller carry these IDs, _lastLevelView keeps its previous value.
        /// Without a ScrollController the pointer hides itself.
        /// </summary>
        void GetLastCampaignLevel()
        {
            // get current and unfinished campaign match
            string seasonID, matchID;
            SoccerCampaignsManager.Instance.GetCurrentMatch(out seasonID, out matchID);
            var currSelectedSoccerMatch = SoccerCampaignsManager.Instance.GetSoccerSeasonMatch(seasonID, matchID);

            // if the unfinished match has at least 3 unlocked stars (meaning this match was already completed)
            // then we do nothing, since no match should be marked as 'last played'
            if (currSelectedSoccerMatch.GetNumberOfUnlockedStarsAtCurrentDifficulty() >= 3)
            {
                _lastLevelView = null;
                return;
            }

            if (ScrollController != null)
            {
                // get and set reference to the view of the last campaign match
                for (int i = 0; i < ScrollController.SeasonControllers.Length; i++)
                {
                    if (seasonID == ScrollController.SeasonControllers[i].UniqueID.Value)
                    {
                        for (int j = 0; j < ScrollController.SeasonControllers[i].MatchControllers.Length; j++)
                        {
                            if (matchID == ScrollController.SeasonControllers[i].MatchControllers[j].UniqueID.Value)
                            {
                                _lastLevelView = ScrollController.SeasonControllers[i].MatchControllers[j].View;
                                break;
                            }
                        }
                        // Stops after the first season with this ID, whether or not a match in it
                        // matched.
                        break;
                    }
                }
            }
            else
                gameObject.SetActive(false);
        }

        public void MoveToLastLevelPosition()
        {
            // attempt to retrieve the last match (as per campaign progress) and display
            // the pointer above it
            GetLastCampaignLevel();

            // if there is no reference to the last match that we need to display the pointer
            // above, the campaign probably hasn't started and the pointer should be invisible.
            // Otherwise we set its position and make it visible (if it was previously invisible)
            gameObject.SetActive(_lastLevelView != null);
            // The position is set before reparenting, and SetParent keeps world position by
            // default. So the pointer stays 0.1 world units above the match view and then moves
            // with it.
            if (_lastLevelView != null)
            {
                transform.position = _lastLevelView.transform.position.WithY(_lastLevelView.transform.position.y + 0.1f);
                transform.SetParent(_lastLevelView.transform);
            }
        }

        /// <summary>
        /// Queries the current match again at click time rather than using the cached view.
        /// </summary>
        void OnButtonClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // send out a signal
            string seasonID, matchID;
			SoccerCampaignsManager.Instance.GetCurrentMatch(out seasonID, out matchID);
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.Dispatch(seasonID, matchID);
        }

        private void UpdateSelectedPlayerAvatar(CardController selectedCard, CardController.CardAction action)
        {
            if (action == CardController.CardAction.SelectForGame)
            {
                SetSelectedPlayer();
            }
        }

        /// <summary>
        /// Only match unlocks queue a move. The move is deferred to LateUpdate, so several unlocks
        /// in one frame cause a single move.
        /// </summary>
        private void OnCampaignDataChanged(CampaignGlobalChangeType changeType)
        {
            if (changeType == CampaignGlobalChangeType.MatchUnlock)
            {
                _updateRequested = true;
            }
        }

        // during LateUpdate we handle any postponed operations
        void LateUpdate()
        {
            // The flag is cleared before moving, because the move may deactivate this object and
            // stop LateUpdate from running.
            if (_updateRequested)
            {
                _updateRequested = false;
                MoveToLastLevelPosition();
            }
        }
    }
}
