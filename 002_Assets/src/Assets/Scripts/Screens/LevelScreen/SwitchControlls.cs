/*
 * Drives the in-match card-switch controls: three buttons swap adjacent active card slots (0-1,
 * 1-2, 2-3) on the LevelTeamController, and labels, shadows and timers show how many switches
 * remain. UpdateVisible is the central refresh. It runs on the controller's UpdateActiveTeam
 * event, on match-manager events and after local actions, and it subscribes to the controller's
 * MatchManager once the controller has one. PrototypeManager flags choose the mode: a shared
 * switch counter that the switch offer window can top up, per-card switch counts, or an ask/submit
 * flow with a timer. Match phases arrive as MatchManager events that show the ask button, recolour
 * and fill the timer, and relabel the control for the player who starts switching.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using DorlaVia.I2Utils;
using I2.Loc;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Server.Playfab;
using Assets.Scripts.Windows;
using DorlaVia.EditorUtils;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using static Assets.Scripts.Windows.SwitchOfferWindowController;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class SwitchControlls : MonoBehaviour
    {
        public LevelTeamController playerController;

        public Button Switch12;
        public Button Switch23;
        public Button Switch34;

        public Button AskSwitch;
        public Button ControlSwitch;

        public TextMeshProUGUI AskNum;
        public TextMeshProUGUI Switch12Num;
        public TextMeshProUGUI Switch23Num;
        public TextMeshProUGUI Switch34Num;

        public Localize SwitchControlInfo;
        public Localize SwitchControlButtonLabel;
        public SwitchLable label;

        public GameObject Shadow12;
        public GameObject Shadow23;
        public GameObject Shadow34;

        public Image Timer;
        public Image TimerToSwitch;

        public I2TermSelector Join;
        public I2TermSelector Submit;

        public I2TermSelector JoinInfo;
        public I2TermSelector SwitchInfo;

        /// <summary>
        /// Whether the controls should currently be visible. It is set through the manager's
        /// OnShowTurnControl event and starts true, so refreshes before that event treat the
        /// controls as shown.
        /// </summary>
        private bool _showed = true;

        private MatchManager _manager;
        private int _currPlayer;

        /// <summary>
        /// Offer state passed to and returned by the switch offer window, so the result of one
        /// opening is handed to the next. Init resets it to zeros when a battle starts.
        /// </summary>
        private SwitchOfferInfo _info = new SwitchOfferInfo
        {
            CoinsAhead = 0,
            WarMasteryAhead = 0,
            BoughtSwitches = 0
        };

        /// <summary>
        /// Button listeners are added here and removed in OnDisable, which keeps enable/disable
        /// cycles balanced. Manager events are subscribed later, by RegistManager during
        /// UpdateVisible.
        /// </summary>
        private void OnEnable()
        {
            {
                if (Switch12)
                    Switch12.onClick.AddListener(Switch12Clicked);
                if (Switch23)
                    Switch23.onClick.AddListener(Switch23Clicked);
                if (Switch34)
                    Switch34.onClick.AddListener(Switch34Clicked);
                if (AskSwitch)
                    AskSwitch.onClick.AddListener(AskClicked);
                // The control button shares the ask handler, so both buttons toggle switch card
                // mode.
                if (ControlSwitch)
                    ControlSwitch.onClick.AddListener(AskClicked);
            }

            if (playerController)
                playerController.UpdateActiveTeam.AddListener(UpdateVisible);
            else
                Debug.LogError("Not set playerController");
        }

        private void OnDisable()
        {
            {
                if (Switch12)
                    Switch12.onClick.RemoveListener(Switch12Clicked);
                if (Switch23)
                    Switch23.onClick.RemoveListener(Switch23Clicked);
                if (Switch34)
                    Switch34.onClick.RemoveListener(Switch34Clicked);
                if (AskSwitch)
                    AskSwitch.onClick.RemoveListener(AskClicked);
                if (ControlSwitch)
                    ControlSwitch.onClick.RemoveListener(AskClicked);
            }

            if (playerController)
                playerController.UpdateActiveTeam.RemoveListener(UpdateVisible);

            // Clearing _manager lets RegistManager subscribe again after the object is re-enabled.
            if (_manager)
            {
                _manager.OnShowTurnControl.RemoveListener(ShowControls);
                _manager.OnStartBattle.RemoveListener(Init);
                _manager.OnStartPrepareState.RemoveListener(PreparetStateStart);
                _manager.OnStartSwitchState.RemoveListener(SwitchStateStart);
                _manager.OnSwitchWaitEnd.RemoveListener(WaitEnd);
                _manager.OnPlayerSetSwitching.RemoveListener(PlayerSet);
                _manager = null;
            }
        }

        public void Init()
        {
            _info = new SwitchOfferInfo
            {
                CoinsAhead = 0,
                WarMasteryAhead = 0,
                BoughtSwitches = 0
            };
        }

        /// <summary>
        /// The flag is stored before refreshing because UpdateVisible reads _showed to decide
        /// front-most placement and whether any switch button may appear.
        /// </summary>
        void ShowControls(bool show)
        {
            _showed = show;
            UpdateVisible();
        }

        /// <summary>
        /// The null check on _manager keeps repeated UpdateVisible calls from adding duplicate
        /// listeners. Nothing is subscribed while the controller has no manager yet.
        /// </summary>
        private void RegistManager()
        {
            bool isAssigned = _manager != null;
            if (!isAssigned && playerController.Manager)
            {
                _manager = playerController.Manager;
                _manager.OnShowTurnControl.AddListener(ShowControls);
                _manager.OnStartBattle.AddListener(Init);
                _manager.OnStartPrepareState.AddListener(PreparetStateStart);
                _manager.OnStartSwitchState.AddListener(SwitchStateStart);
                _manager.OnSwitchTickTimer.AddListener(SwitchTick);
                _manager.OnSwitchWaitEnd.AddListener(WaitEnd);
                _manager.OnPlayerSetSwitching.AddListener(PlayerSet);
            }
        }

        public void UpdateVisible()
        {
            RegistManager();


            // Moving to the last sibling draws the controls above the other UI under the same
            // parent.
            if (_showed)
                gameObject.transform.SetAsLastSibling();

            if (_manager == null && playerController.Manager)
            {
                _manager = playerController.Manager;

                if (_manager)
                    _manager.OnShowTurnControl.AddListener(ShowControls);
            }

            // Without the ask/submit prototype the ask button is hidden. With it, AskNum shows X
            // while switch card mode is on and the remaining switch count otherwise.
            if (!PrototypeManager.Instance.SwitchPremisionPrototype)
            {
                if (AskSwitch)
                    AskSwitch.gameObject.SetActive(false);
            }
            else
            {
                if (AskNum)
                {
                    if (playerController.SwitchCard)
                        AskNum.text = "X";
                    else
                        AskNum.text = playerController.SwitchLeft.ToString();
                }
            }

            // One flag per adjacent slot pair: index 0 is slots 0-1, 1 is slots 1-2 and 2 is slots
            // 2-3.
            bool[] cards = new bool[3];

            // Pair buttons can appear only when slots exist, the controls are shown and the ask
            // prototype is off. Otherwise all three are hidden.
            if (playerController.ActiveCardsSlots != null && _showed && !PrototypeManager.Instance.SwitchPremisionPrototype)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    // Stops at the first pair with a missing slot and leaves the later flags at
                    // their default false. With three slots, pairs 0-1 and 1-2 are checked, and i
                    // = 2 breaks because slot 3 does not exist.
                    if (playerController.ActiveCardsSlots.Length <= i ||
                        playerController.ActiveCardsSlots.Length <= i + 1 ||
                        playerController.ActiveCardsSlots[i] == null ||
                        playerController.ActiveCardsSlots[i + 1] == null)
                    {
                        cards[i] = false;
                        break;
                    }
                    bool a = playerController.ActiveCardsSlots[i].Occupied;
                    bool b = playerController.ActiveCardsSlots[i + 1].Occupied;

                    // The outer check requires the ask prototype to be off, so here a pair
                    // qualifies when both of its slots are occupied.
                    if (PrototypeManager.Instance.SwitchPremisionPrototype && a ^ b)
                        cards[i] = !(playerController.ActiveCardsSlots[i].Locked ||
                            playerController.ActiveCardsSlots[i + 1].Locked);
                    else
                        cards[i] = a && b;
                }

                if (Switch12)
                    Switch12.gameObject.SetActive(cards[0]);
                if (Switch23)
                    Switch23.gameObject.SetActive(cards[1]);
                if (Switch34)
                    Switch34.gameObject.SetActive(cards[2]);
            }
            else
            {
                if (Switch12)
                    Switch12.gameObject.SetActive(false);
                if (Switch23)
                    Switch23.gameObject.SetActive(false);
                if (Switch34)
                    Switch34.gameObject.SetActive(false);
            }

            if (_showed)
            {
                // In per-card mode, or in ask mode with switch card mode on, UpdateProperitySwitch
                // sets each pair's count text, shadow and button visibility, overriding the
                // visibility set above. The length checks skip pairs whose second slot does not
                // exist.
                if (PrototypeManager.Instance.SwitchProperityPrototype ||
                    (PrototypeManager.Instance.SwitchPremisionPrototype && playerController.SwitchCard))
                {
                    if (Switch12 && playerController.ActiveCardsSlots.Length >= 2)
                    {
                        UpdateProperitySwitch(Switch12Num, Shadow12, Switch12, playerController.ActiveCardsSlots[0],
                            playerController.ActiveCardsSlots[1]);
                    }

                    if (Switch23 && playerController.ActiveCardsSlots.Length >= 3)
                    {
                        UpdateProperitySwitch(Switch23Num, Shadow23, Switch23, playerController.ActiveCardsSlots[1],
                            playerController.ActiveCardsSlots[2]);
                    }

                    if (Switch34 && playerController.ActiveCardsSlots.Length >= 4)
                    {
                        UpdateProperitySwitch(Switch34Num, Shadow34, Switch34, playerController.ActiveCardsSlots[2],
                            playerController.ActiveCardsSlots[3]);
                    }
                }
                else
                {
                    // Shared-counter mode: every pair shows the same remaining count, or "+" with
                    // the shadows on when none are left, because a click then opens the offer
                    // window instead of switching.
                    bool noSwitch = playerController.SwitchLeft <= 0;
                    string text = !noSwitch ? playerController.SwitchLeft.ToString() : "+";

                    if (Switch12Num)
                        Switch12Num.text = text;
                    if (Switch23Num)
                        Switch23Num.text = text;
                    if (Switch34Num)
                        Switch34Num.text = text;

                    if (Shadow12)
                        Shadow12.SetActive(noSwitch);
                    if (Shadow23)
                        Shadow23.SetActive(noSwitch);
                    if (Shadow34)
                        Shadow34.SetActive(noSwitch);
                }
            }
        }

        #region Switch Code

        /// <summary>
        /// Public entry to the same 0-1 swap as the first button, whose handler is private.
        /// </summary>
        public void Switch12TutClick()
        {
            Switch12Clicked();
        }

        private void Switch12Clicked()
        {
            Switch(0, 1);
        }

        private void Switch23Clicked()
        {
            Switch(1, 2);
        }

        private void Switch34Clicked()
        {
            Switch(2, 3);
        }

        /// <summary>
        /// The shared counter loses one switch only when neither prototype flag is set. Per-card
        /// mode swaps without checking the counter, and with no switches left otherwise the offer
        /// window opens. For example, with SwitchLeft = 2 and no flags, a click drops the count to
        /// 1 and swaps; at 0 it opens the offer window.
        /// </summary>
        private void Switch(int index1, int index2)
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            if (playerController.SwitchLeft > 0 || PrototypeManager.Instance.SwitchProperityPrototype)
            {
                if (!PrototypeManager.Instance.SwitchProperityPrototype && !PrototypeManager.Instance.SwitchPremisionPrototype)
                {
                    playerController.SwitchLeft--;
                }

                if (playerController)
                {
                    playerController.SwitchActiveCards(index1, index2, true);
                }
            }
            else
            {
                BuySwitches();
            }
        }

        /// <summary>
        /// Toggles switch card mode on the controller, then refreshes so AskNum and the pair
        /// buttons match the new mode.
        /// </summary>
        private void AskClicked()
        {
            if (!playerController.SwitchCard)
            {
                playerController.SwitchStart();
            }
            else
            {
                playerController.SwitchEnd();
            }

            UpdateVisible();
        }

        /// <summary>
        /// Opens the offer window with the current _info, and OnCloseShop receives its result.
        /// </summary>
        private void BuySwitches()
        {
            WindowManager.Instance.OpenWindowOnRoot(WindowID.SwitchOffer, _info, OnCloseShop);
        }
        
        /// <summary>
        /// A close whose result is not a SwitchOfferInfo is ignored. Otherwise the result is kept
        /// as the state for the next opening, and only a positive BoughtSwitches count is added to
        /// the controller's remaining switches before refreshing.
        /// </summary>
        private void OnCloseShop(WindowReturnData windowReturnData)
        {
            if (windowReturnData.Result is SwitchOfferInfo)
            {
                _info = (SwitchOfferInfo)windowReturnData.Result;
                if (_info.BoughtSwitches > 0)
                {
                    playerController.SwitchLeft += _info.BoughtSwitches;
                    UpdateVisible();
                }
            }
        }

        #endregion Switch Code

        /// <summary>
        /// The ask button appears at the prepare state only for players who have unlocked
        /// switching.
        /// </summary>
        private void PreparetStateStart()
        {
            if (PlayfabManager.Instance.Player.IsUnlockedSwitch())
            {
                ShowWaitToAsk();
            }
        }

        private void WaitEnd()
        {
            HideWaitToAsk();
        }

        private void SwitchStateStart(bool start)
        {
            if (start)
            {
                ShowTimerForSwitch();
            }
            else
            {
                HideTimerForSwitch();
            }
        }

        /// <summary>
        /// The same time value fills both timer images, and Unity clamps fillAmount to the range 0
        /// to 1.
        /// </summary>
        private void SwitchTick(float time)
        {
            if (Timer)
                Timer.fillAmount = time;
            if (TimerToSwitch)
                TimerToSwitch.fillAmount = time;
        }

        /// <summary>
        /// int.MinValue marks a side without a linked card, and a locked slot counts as 0. The
        /// button shows when at least one side has a card and no side with a card has 0 or fewer
        /// switches left. For example, 2 and empty gives "2-X" with the button shown, locked and
        /// empty gives "0-X" hidden, and both empty gives "X-X" hidden.
        /// </summary>
        private void UpdateProperitySwitch(TextMeshProUGUI numText, GameObject shadow, Button button,
            LevelTeamSlot aCard, LevelTeamSlot bCard)
        {
            int aNum = int.MinValue;
            int bNum = int.MinValue;

            if (!(aCard == null || aCard.AttachedCard == null || aCard.AttachedCard.LinkedCardID == 0))
                aNum = aCard.GetSwitchsLeft();

            if (!(bCard == null || bCard.AttachedCard == null || bCard.AttachedCard.LinkedCardID == 0))
                bNum = bCard.GetSwitchsLeft();

            if (aCard != null && aCard.Locked)
                aNum = 0;
            if (bCard != null && bCard.Locked)
                bNum = 0;

            if (button)
                button.gameObject.SetActive(
                    (aNum != int.MinValue || bNum != int.MinValue) &&
                    (aNum > 0 || aNum == int.MinValue) &&
                    (bNum > 0 || bNum == int.MinValue));

            if (numText)
                numText.text =
                    $"{(aNum != int.MinValue ? aNum.ToString() : "X")}-{(bNum != int.MinValue ? bNum.ToString() : "X")}";
        }

        /// <summary>
        /// Resets _currPlayer so the next PlayerSet call relabels the controls. On the first round
        /// with the DrawCard flag set, the ask button is hidden and the method returns before
        /// refreshing. Otherwise the button is shown and the timer turns half-transparent green.
        /// </summary>
        public void ShowWaitToAsk()
        {
            _currPlayer = 0;
            if (_manager.FirstRound && PrototypeManager.Instance.DrawCard)
            {
                if (AskSwitch)
                    AskSwitch.gameObject.SetActive(false);
                return;
            }
            else
            {
                if (AskSwitch)
                    AskSwitch.gameObject.SetActive(true);
                if (Timer)
                    Timer.color = new Color(0, 1, 0, 0.5f);
            }

            UpdateVisible();
        }

        public void HideWaitToAsk()
        {
            if (AskSwitch)
                AskSwitch.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switch phase: the ask button hides and the timer turns half-transparent red before the
        /// refresh.
        /// </summary>
        public void ShowTimerForSwitch()
        {
            if (AskSwitch)
                AskSwitch.gameObject.SetActive(false);
            if (Timer)
                Timer.color = new Color(1, 0, 0, 0.5f);

            UpdateVisible();
        }

        /// <summary>
        /// Refreshes first, then hides the ask button and turns off the switch label.
        /// </summary>
        public void HideTimerForSwitch()
        {
            UpdateVisible();

            if (AskSwitch)
                AskSwitch.gameObject.SetActive(false);
            if (label)
                label.TurnOff();
        }

        /// <summary>
        /// Once player 1 has been set, the labels stay until ShowWaitToAsk resets _currPlayer. A
        /// call for another player sets 2, which a later player 1 call can still replace. Player 1
        /// gets the switch info and submit terms, and any other player gets the join terms.
        /// </summary>
        private void PlayerSet(int player)
        {
            if (_currPlayer == 1)
            {
                return;
            }

			if (player == 1)
			{
                if(SwitchControlInfo) SwitchControlInfo.SetTerm(SwitchInfo.Term);
                if (SwitchControlButtonLabel) SwitchControlButtonLabel.SetTerm(Submit.Term);
                _currPlayer = 1;
            }
            else
            {
                _currPlayer = 2;
                if (SwitchControlInfo) SwitchControlInfo.SetTerm(JoinInfo.Term);
                if (SwitchControlButtonLabel) SwitchControlButtonLabel.SetTerm(Join.Term);
            }
            
            if(label) label.ShowSwitchLable(player);
        }
    }
}
