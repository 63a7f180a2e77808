/*
 * Keeps one team position of the album screen in step with the team stored in campaign global
 * data. InitializeSlot reads the stored card ID for Position, and CheckInitValue makes sure a card
 * object exists. It then empties the position while the player's level is below the slot's unlock
 * level, or fills an unlocked empty one with an owned card not already in the team.
 * EnableForChange and DisableForChange add and remove the same click listeners, so they are meant
 * to be called in pairs. Both SetNewCard and RemoveCardFromSlot write local data and the server
 * positions before refreshing the album's card stacks.
 */
using System.Collections;

using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;


using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumTeamSlot : TeamSlot
    {
        [Space(5)]
        public int SlotIndex;
        public QualityAdditionController QualityAddition;
        public Button SlotButton;
        public Image Selector;
        public GameObject HintText;

        public GameObject ShineObject;

        public GameObject LockedSlot;
        public TMPro.TextMeshProUGUI UnlockText;
        public RectMask2D RectMask;

        /// <summary>
        /// Computed on every read. For example, an unlock level of 5 with a player at level 4 is
        /// locked, and at level 5 it is unlocked.
        /// </summary>
        private bool _locked
        {
            get
            {
                return CardUpgradeConstants.GetLevelToUnlockSlot(SlotIndex) > global::DorlaVia.Utils.Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.Player.Level;
            }
        }

        private AlbumTeamController _teamController;
        private Animator _shineAnimator;

        private void Awake()
        {
            // SpawnSlotCard needs the parent controller's Config, and SlotCardChanged needs its
            // signal.
            _teamController = GetComponentInParent<AlbumTeamController>();
            if (_teamController == null)
            {
                Debug.LogError("Album Team Controller cannot be found!");
            }

            if (ShineObject != null)
            {
                // Passing true also finds inactive objects. The search covers this object and all
                // its children, not only ShineObject.
                _shineAnimator = GetComponentInChildren<Animator>(true);
                if (_shineAnimator == null)
                {
                    Debug.LogError("Card shine animator cannot be found!");
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        private CardID CheckInitValue(CardID gloabalySeted)
        {
            // Spawning comes first because RemoveCardFromSlot below calls methods on AttachedCard.
            if (AttachedCard == null)
            {
                SpawnSlotCard();
            }

            // A locked slot with a card is cleared, and an unlocked empty slot is auto-filled. The
            // other two combinations keep the stored value.
            if (_locked && gloabalySeted != CardID.Undefined)
            {
                RemoveCardFromSlot();
                gloabalySeted = CardID.Undefined;
            }
            else if (!_locked && gloabalySeted == CardID.Undefined)
            {
                gloabalySeted = AddRandomCardToSlot();
            }
            return gloabalySeted;
        }

        private void SpawnSlotCard()
        {
            var spawn = global::DorlaVia.Utils.Singleton<LeveledCardPresets>.Instance.SpawnCardBase<BaseCardController>(_teamController.Config, transform);
            spawn.transform.localPosition = new Vector3(0, 0, 0);
            spawn.config = _teamController.Config;
            AttachedCard = spawn;
        }

        /// <summary>
        /// Nothing here is random. The method takes the first owned card not already in the team,
        /// searching Common, then Rare, Epic and Legendary. It returns Undefined and changes
        /// nothing if every owned card is already placed.
        /// </summary>
        private CardID AddRandomCardToSlot()
        {
            CardID randomCardID = CardID.Undefined;

            PlayerRarityTag[] tags = new PlayerRarityTag[] { PlayerRarityTag.Common, PlayerRarityTag.Rare, PlayerRarityTag.Epic, PlayerRarityTag.Legendary };
            for (int tagIndex = 0; tagIndex < tags.Length; tagIndex++)
            {
                CardID[] allCardsRarity = CardUtils.GetCardOwnedWithRarity(tags[tagIndex]);

                // The loop stops as soon as a candidate is found, so the earliest card in the
                // owned order wins.
                for (int cardsRarityIndex = 0; cardsRarityIndex < allCardsRarity.Length && randomCardID == CardID.Undefined; cardsRarityIndex++)
                {
                    if (!IsInTeam(allCardsRarity[cardsRarityIndex]))
                    {
                        randomCardID = allCardsRarity[cardsRarityIndex];
                    }
                }

                if (randomCardID != CardID.Undefined)
                {
                    SetNewCard(randomCardID);
                    UpdateStacks();
                    return randomCardID;
                }
            }

            return randomCardID;
        }

        private void UpdateStacks()
        {
            // Runs only while the album screen is the active scene. The bool test is also false
            // for a destroyed controller.
            AlbumScreenController acs = Game.ScreenMgr.ActiveSceneController as AlbumScreenController;
            if (acs)
            {
                for (int i = 0; i < acs.CardStacks.Count; i++)
                {
                    acs.CardStacks[i].UpdateCardsState();
                }
            }
        }

        private bool IsInTeam(CardID LinkedCardID)
        {
            // Checks every position of the stored team, so a card is never offered twice.
            return GlobalData.CampaignGlobalData.PlayerTeamContains(LinkedCardID);
        }

        public override void InitializeSlot()
        {
            CardID gloabalySeted = GlobalData.CampaignGlobalData.GetPlayerTeamCardID(Position);
            gloabalySeted = CheckInitValue(gloabalySeted);
            SetCard(gloabalySeted);
        }

        /// <summary>
        /// Re-running InitializeSlot lets a newly unlocked slot fill itself and a newly locked slot
        /// release its card.
        /// </summary>
        public void UpdateLockedSlot(int level)
        {
            int requiredLevel = CardUpgradeConstants.GetLevelToUnlockSlot(SlotIndex);
            if (UnlockText)
            {
                UnlockText.text = requiredLevel.ToString();
            }
            if (LockedSlot)
            {
                LockedSlot.SetActive(_locked);
            }
            InitializeSlot();

            if (!_locked && RectMask != null)
            {
                // Once the slot is unlocked, clipping is forced and the mask is moved last among
                // its siblings, so it draws above them.
                RectMask.PerformClipping();
                RectMask.transform.SetAsLastSibling();
            }
        }

        public void RemoveCardFromSlot()
        {
            // The stored team is changed and saved before the visuals. AttachedCard must already
            // exist, which InitializeSlot guarantees.
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(Position, CardID.Undefined);
            GlobalData.CampaignGlobalDS.Save();
            Playfab.InventoryServer.Instance.SavePositions();

            AttachedCard.DeselectCard();
            AttachedCard.InTeam = false;
            SetCard(CardID.Undefined);
            UpdateStacks();
        }

        public void EnableForChange(int qualityDifference)
        {
            // A locked slot never takes part in a team change.
            if (_locked)
            {
                return;
            }
            if (Occupied)
            {
                // The card's normal click handler is swapped for SlotCardChanged, so a tap selects
                // this position instead of opening the card.
                if (AttachedCard.View != null)
                {
                    AttachedCard.View.OnClickEvent += SlotCardChanged;
                    AttachedCard.DeattachClickEvent();
                    AttachedCard.View.SelectCard();
                }
            }
            else if (SlotButton != null)
            {
                // An empty slot takes its clicks through the button and shows the selector.
                SlotButton.interactable = true;
                SlotButton.onClick.AddListener(SlotCardChanged);

                Selector.gameObject.SetActive(true);
            }
            if (QualityAddition != null)
            {
                QualityAddition.gameObject.SetActive(true);
                QualityAddition.SetAddition(qualityDifference);
            }
        }

        public void DisableForChange()
        {
            // Undoes EnableForChange regardless of lock state. It expects AttachedCard to be set.
            if (AttachedCard.View != null)
            {
                AttachedCard.View.OnClickEvent -= SlotCardChanged;
                AttachedCard.AttachClickEvent();
                AttachedCard.DeselectCard();
            }
            if (SlotButton != null)
            {
                SlotButton.interactable = false;
                SlotButton.onClick.RemoveListener(SlotCardChanged);

                Selector.gameObject.SetActive(false);
            }
            if (QualityAddition != null)
            {
                QualityAddition.gameObject.SetActive(false);
            }
            if (HintText != null && HintText.activeSelf)
            {
                HintText.SetActive(false);
            }
        }

        public void EmptyTeamSlot()
        {
            if (AttachedCard)
            {
                // The canvas is hidden before the card is unlinked and returned to the preset
                // pool.
                AttachedCard.View.canvas.enabled = false;
                AttachedCard.UnLinkCard();
                global::DorlaVia.Utils.Singleton<LeveledCardPresets>.Instance.DespawnCardBase(AttachedCard.transform);
            }
        }

        public void SetNewCard(CardID newID)
        {
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(Position, newID);
            GlobalData.CampaignGlobalDS.Save();
            SetCard(newID);
            if(ShineObject != null)
            {
                ShineObject.SetActive(true);
                // The shine stays on for the length of the animator's current state on layer 0.
                StartCoroutine(DeactivateAfterTime(_shineAnimator.GetCurrentAnimatorStateInfo(0).length));
            }
            Playfab.InventoryServer.Instance.SavePositions();
        }

        public void ShowHintText()
        {
            if (HintText)
            {
                HintText.SetActive(true);
            }
        }

        private void SlotCardChanged()
        {
            if (_teamController)
            {
                // Passes this position and the attached card's ID, and the parent controller
                // decides the swap.
                _teamController.SignalOnTeamChanged.Dispatch(Position, AttachedCard.LinkedCardID);
            }
        }

        private IEnumerator DeactivateAfterTime(float time)
        {
            // WaitForSeconds uses scaled time.
            yield return new WaitForSeconds(time);
            ShineObject.SetActive(false);
        }
    }
}
