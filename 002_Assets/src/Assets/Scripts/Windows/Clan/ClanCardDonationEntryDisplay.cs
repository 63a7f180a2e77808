/*
 * Shows one clan card-donation request as a list row: the requester's name and flag, the card's
 * art and rarity, progress toward the request, and donate buttons. SetData stores the parent
 * controller and the requester's profile, then calls UpdateDonation, which can be called again on
 * its own to refresh the row. UpdateDonation recomputes _leftNumToAll from the request and the
 * local player's copies of the card. Button clicks go to the parent controller's Donate with the
 * request's UserID and an amount of one or _leftNumToAll, so SetData must run before any click.
 */
using PlayFab.ClientModels;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;
using DorlaVia;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Playfab;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanCardDonationEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TextPlayerName;
        public TextMeshProUGUI OwningCard;
        public TextMeshProUGUI DonateAllNum;
        public TextMeshProUGUI CardCounter;
        public TextMeshProUGUI DonateText;
        public TextMeshProUGUI DonateNumText;
        public Localize CardRarity;
        public Image ProgressBar;
        public Image Avatar;
        public Image Frame;
        public FlagDisplayMember FlagDisplay;
        public GameObject OwnDonationGO;
        public GameObject OtherDonationGO;
        public Button Donate;
        public Button DonateAll;
        public Color readyDonateColor;
        public Color notReadyDonateColor;

        // Cached members for displaying this entry
        internal ClanCardDonation Data;
        /// <summary>
        /// Requester's profile, only used for the name and flag in SetData.
        /// </summary>
        private PlayerProfileModel _user;
        private ClanDonationsWindowController _parentController;

        private int _leftNumToAll;
        private CardID _card;
        private bool _timerListenerRegistered;

        /// <summary>
        /// True only when a request is loaded and its requester's id equals the local PlayFab id;
        /// this decides which of the two donation layouts is shown.
        /// </summary>
        public bool IsLocalDonation => Data != null && Data.UserID == PlayfabManager.Instance.PlayfabId;

        /// <summary>
        /// Listeners are added on enable and removed on disable, so a pooled row never stacks
        /// duplicate click handlers.
        /// </summary>
        public void OnEnable()
        {
            if (Donate)
                Donate.onClick.AddListener(DonationEnter);
            if (DonateAll)
                DonateAll.onClick.AddListener(DonationAllEnter);
        }

        public void OnDisable()
        {
            if (Donate)
                Donate.onClick.RemoveListener(DonationEnter);
            if (DonateAll)
                DonateAll.onClick.RemoveListener(DonationAllEnter);
        }

        public void SetData(ClanCardDonation donation, PlayerProfileModel user, ClanDonationsWindowController parentController)
        {
            _parentController = parentController;

            _user = user;

            if (user != null)
            {
                if (TextPlayerName)
                    TextPlayerName.text = user.DisplayName;

                // The flag comes from the profile's first location, and only when it has at least
                // one.
                if (FlagDisplay && _user.Locations.Count >= 1)
                    FlagDisplay.SetFlag(_user.Locations[0].CountryCode.ToString());
            }

            UpdateDonation(donation);
        }

        public void UpdateDonation(ClanCardDonation donation)
        {
            // A null donation is still stored, but the displayed fields keep their previous
            // values.
            Data = donation;

            if (donation != null)
            {
                _card = CardIDUtils.ToEnum(donation.CardID);

                var card = Card.GetCachedCard(_card);

                // Most the player can give right now: what is still needed, capped by copies
                // owned, never below zero. Example: Requested 10, Donated 7, owned 5 gives min(3,
                // 5) = 3; Donated 12 gives -2, clamped to 0.
                _leftNumToAll = Mathf.Max(0, Mathf.Min(donation.Requested - donation.Donated, card.Data.NumOfCardsOwned));

                if (OwningCard)
                {
                    string countText = "0";

                    // With no copies the text is just "0"; otherwise owned over the count needed
                    // for the next level, e.g. 12 owned at level 3 shows 12 over the level-4
                    // requirement.
                    if (card.Data.NumOfCardsOwned > 0)
                        countText = string.Format("{0}/{1}", card.Data.NumOfCardsOwned,
                            CardUpgradeConstants.GetNeededCardsForLevelUpgrade(card.Data.Level + 1));

                    OwningCard.text = countText;
                }

                if (CardCounter)
                    CardCounter.text = string.Format("{0}/{1}", donation.Donated, donation.Requested);

                if (ProgressBar)
                    ProgressBar.fillAmount = (float)donation.Donated / donation.Requested;

                if (CardRarity)
                {
                    CardRarity.Term = LeveledCardPresets.Instance.GetPlayerRarityTerm(card.Definition.Rarity).Term;
                    CardRarity.GetComponent<TextMeshProUGUI>().color = LeveledCardPresets.Instance.GetBackgroundColor(card.Definition.Rarity);
                }

                if (Avatar)
                {
                    Avatar.sprite = LeveledCardPresets.Instance.AvatarsDefinition.AvatarsForPlayers
                        .Find(x => x.CardId == _card).AvatarDefinition.GetSprite(0);
                }

                if (Frame)
                {
                    Frame.sprite = LeveledCardPresets.Instance.GetBackgroundSprite(card.Definition.Rarity, card.Definition.IsTaunt());
                }

                if (OwnDonationGO)
                    OwnDonationGO.SetActive(IsLocalDonation);

                if (OtherDonationGO)
                    OtherDonationGO.SetActive(!IsLocalDonation);

                if (Donate)
                {
                    // Single donation needs the card owned and at least one still useful; the
                    // labels show 1 and the ready colour, or 0 and the not-ready colour.
                    Donate.interactable = card.Data.Owned && _leftNumToAll > 0;

                    if (DonateText)
                    {
                        DonateText.color = Donate.interactable ? readyDonateColor : notReadyDonateColor;
                    }

                    if (DonateNumText)
                    {
                        DonateNumText.color = Donate.interactable ? readyDonateColor : notReadyDonateColor;
                        DonateNumText.text = (Donate.interactable ? 1 : 0).ToString();
                    }
                }

                if (DonateAll)
                {
                    // Donate-all only appears when more than one card can be given, since a single
                    // card is covered by the Donate button.
                    DonateAll.gameObject.SetActive(card.Data.Owned && _leftNumToAll > 1);
                }

                if (DonateAllNum)
                {
                    DonateAllNum.text = _leftNumToAll.ToString();
                }
            }
        }

        public void DonationEnter()
        {
            _parentController.Donate(Data.UserID, 1);
        }

        public void DonationAllEnter()
        {
            _parentController.Donate(Data.UserID, _leftNumToAll);
        }
    }
}
