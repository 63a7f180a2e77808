/*
 * One row of the match history. Initialize fills in the names, the crown count in green or red,
 * both flags, a victory or defeat marker, and the revenge button with its coin cost. It also
 * stores the opponent's id, name and country and the match id for the two click handlers. Clicking
 * the row opens the opponent's profile. Revenge spends the coins, asks PlayfabManager for the
 * opponent's team, marks the match as revenged, logs to Firebase, closes all windows, moves to the
 * main screen and starts a match.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;

namespace Assets.Scripts.Windows.Historyboard
{
    public class HistoryboardEntryDisplay : MonoBehaviour
    {
        public Image PositionBg;
        public TextMeshProUGUI FirstNameText;
        public TextMeshProUGUI SecondNameText;
        public Image Background;
        public Button ClickButton;
        public Button RevengeButton;
        public ValueDisplay Victory;
        public ValueDisplay Defeat;
        public TextMeshProUGUI CrownsNumber;
        public TextMeshProUGUI RevengeNumber;
        public Image FirstFlag;
        public TextMeshProUGUI FirstFlagText;
        public Image SecondFlag;
        public TextMeshProUGUI SecondFlagText;

        /// <summary>
        /// Cost of a revenge match. It is set in Initialize and spent in OnRevClicked.
        /// </summary>
        private CurrencyAmount revcoins;
        private string _opponentName;
        private string _playfabID;
        private int _id;
        private string _country;
        private const int RevengeMULT = 1;

        public void Initialize(string firstname, string secondname,string score, int crowns, string opponentID, string opponentname, bool revenge, int id, string country, bool initiator, Sprite positionBg = null, int UpdatePosition = 0)
        {
            bool victory = false;
            // Any positive crown count counts as a win. Zero or fewer shows as a defeat, and the
            // crown number turns red.
            if (crowns>0)
            {
                victory = true;
            }
            FirstNameText.text = firstname.ToString();
            SecondNameText.text = secondname.ToString();
            CrownsNumber.text = crowns.ToString();
            CrownsNumber.color = victory ? Color.green : Color.red;
            _playfabID = opponentID;
            _opponentName = opponentname.ToString();
            _id = id;
            _country = country;
            // A sprite is looked up under Resources/Flags by country value. A country X loads
            // "Flags/Flag_X" for the opponent, and the player's own country is loaded the same
            // way.
            Sprite OpponentFlag = Resources.Load<Sprite>("Flags/Flag_"+country);
            Sprite PlayerFlag = Resources.Load<Sprite>("Flags/Flag_"+MultiplayerData.PlayerCountry);
            // The initiator sits on the first side, matching the name order chosen by
            // HistoryboardDisplayController. If a sprite is missing, the country string goes into
            // that side's flag text instead.
            if(OpponentFlag != null)
            {
                if (initiator) 
                {
                    SecondFlag.sprite = OpponentFlag;
                }
                else
                {
                    FirstFlag.sprite = OpponentFlag;
                }
            }
            else
            {
                if (initiator) 
                {
                    SecondFlagText.text = country;
                }
                else
                {
                    FirstFlagText.text = country;
                }
            }
            if(PlayerFlag != null)
            {
                if (initiator) 
                {
                    FirstFlag.sprite = PlayerFlag;
                }
                else
                {
                    SecondFlag.sprite = PlayerFlag;
                }
            }
            else
            {
                if (initiator) 
                {
                    FirstFlagText.text = MultiplayerData.PlayerCountry;
                }
                else
                {
                    SecondFlagText.text = MultiplayerData.PlayerCountry;
                }
            }
            // Markers are only ever switched on here, because each row is newly instantiated on
            // every rebuild. After a loss, revenge is offered only if it has not already been
            // taken for this match.
            if (victory) {
                Victory.gameObject.SetActive(true);
                RevengeButton.gameObject.SetActive(false);
            } else {
                Defeat.gameObject.SetActive(true);
                if (revenge) {
                    RevengeButton.gameObject.SetActive(false);
                } else {
                    RevengeButton.gameObject.SetActive(true);
                }
            }
            string _, idSeason;
            // The current season id comes from SoccerCampaignsManager. The match id it returns is
            // discarded.
            SoccerCampaignsManager.Instance.GetCurrentMatch(out idSeason, out _);
            // The revenge cost in coins equals the index SeasonIDs.getIndex returns for the
            // current season. For example, index 3 costs 3 coins.
            revcoins = new CurrencyAmount(CurrencyID.Coins, ExternalAssets.DorlaVia.CampaignSystem.IDs.SeasonIDs.getIndex(idSeason));
            RevengeNumber.text = revcoins.Value.ToString();
        }

        private void OnEnable()
        {
            if (ClickButton != null)
            {
                ClickButton.onClick.AddListener(OnClicked);
            }
            if (RevengeButton != null)
            {
                RevengeButton.onClick.AddListener(OnRevClicked);
            }
        }
            
        private void OnDisable()
        {
            if (ClickButton != null)
            {
                ClickButton.onClick.RemoveListener(OnClicked);
            }
            if (RevengeButton != null)
            {
                RevengeButton.onClick.RemoveListener(OnRevClicked);
            }
        }

        private void OnClicked()
        {
            // The profile window receives the opponent through the keys ID, Name and Country.
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(
            WindowID.PlayerProfile,
            new Dictionary<string, string> 
            {
                { "ID", _playfabID},
                { "Name", _opponentName},
                { "Country", _country}
            },
            null);
        }

        private void OnRevClicked()
        {
            // Coins are spent locally first. The opponent's team is then requested, and the
            // revenge flag is sent for this match id and opponent.
            Currency.Instance.SpendCurrencyLocal(revcoins);
            Singleton<PlayfabManager>.Instance.GetOpponentTeam(_playfabID);
            Singleton<PlayfabManager>.Instance.updateRevenge(_id,_playfabID);
            FirebaseManager.LogRevengeClick(revcoins.Value);
            FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopVC, "revenge", revcoins.ID, revcoins.Value);
            // All windows close before the screen switch, so the match starts with no window on
            // top.
            WindowMgr.CloseAllWindows();
            // The screen changes only if the main screen is not already current. The match starts
            // only if the active controller is a MainScreenController right after that; otherwise
            // an error is logged and no match starts.
            if (ScreenMgr.CurrentScreenID != ScreenIDs.MAIN_SCREEN.ToString())
            {
                ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            }
            if (ScreenMgr.ActiveSceneController is MainScreenController) {
                 MainScreenController scr = ScreenMgr.ActiveSceneController as MainScreenController ;
                 scr.OnStartMatchClicked();
             } else {
                 Debug.LogError("MainScreenController not found!");
             }
        }
    }
}
