/*
 * Tests the logged-in player's name change window and promo code window against PlayFabServer.
 * Each test logs in, builds the window's parts through Window and opens it on the root of
 * WindowManager. It then fills the input, clicks the button and runs frames so that the server
 * call and its answer complete before asserting.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MetaProfileTests : EngineTest
    {
        [Fact]
        public void ANameChangeIsRefusedWhenEmptyOrTakenAndAcceptedOtherwise()
        {
            // The manager returned is the one whose PlayfabId and PlayerName the asserts read.
            var manager = LogIn(null);
            // Makes "Rival" a name already in use on the server.
            PlayFabServer.CreatePlayer("Rival");
            GameWindows();
            Window<ChangeNameWindowController>(WindowID.ChangeName, c =>
            {
                c.ButtonSubmit = Scenes.Child<Button>(c, "Submit");
                c.ButtonSkip = Scenes.Child<Button>(c, "Skip");
                c.nameText = Scenes.Child<TextMeshProUGUI>(c, "Name");
                c.ErrorNameTaken = Part(c, "Taken");
                c.ErrorNameTooShort = Part(c, "TooShort");
            });
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ChangeName);
            StandIn.RunFrames(5);
            var window = Opened<ChangeNameWindowController>(WindowID.ChangeName);

            window.nameText.text = "";
            window.ButtonSubmit.onClick.Invoke();
            StandIn.RunFrames(5);
            // An empty name is refused with the too-short error.
            Assert.True(window.ErrorNameTooShort.activeSelf);
            window.nameText.text = "Rival";
            window.ButtonSubmit.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.ErrorNameTaken.activeSelf);
            // A taken name shows its own error and clears the too-short one, and the window stays
            // open for another try.
            Assert.False(window.ErrorNameTooShort.activeSelf);
            Assert.NotNull(Opened<ChangeNameWindowController>(WindowID.ChangeName));

            window.nameText.text = "Striker";
            window.ButtonSubmit.onClick.Invoke();
            // More frames so the server update and the window's closing finish.
            StandIn.RunFrames(30);
            Assert.Equal("Striker", PlayFabServer.GetDisplayName(manager.PlayfabId));
            Assert.Equal("Striker", manager.PlayerName);
            Assert.Null(Opened<ChangeNameWindowController>(WindowID.ChangeName));
            Assert.Empty(StandIn.Exceptions);
        }
            [Fact]
        public void APromoCodesRewardFromTheServerReachesTheWalletAndARefusedCodeSaysSo()
        {
            LogIn(null);
            // The cloud script answers "GOAL" with result 0 and a reward of 500 "CN"; any other
            // code gets result -1.
            PlayFabServer.RegisterCloudScript("RequestPromoCodeReward", args => (string)args["Code"] == "GOAL"
                ? (object)new { result = 0, reward = new { ID = "CN", Amount = 500 } }
                : new { result = -1 });
            GameWindows();
            Window<CodeChestWindowController>(WindowID.PromoCodeOffer, c =>
            {
                c.OpenChestButton = Scenes.Child<Button>(c, "Open");
                c.InputField = Scenes.Child<TMP_InputField>(c, "Code");
                c.CodeInvalidText = Scenes.Child<TextMeshProUGUI>(c, "Invalid");
                c.CodeTakenText = Scenes.Child<TextMeshProUGUI>(c, "Taken");
                c.WindowContent = Part(c, "Content");
                c.LoadingPopup = Part(c, "Loading");
                c.ChestReward = Part(c, "Reward");
                c.Confets = Part(c, "Confetti");
                c.RewardedCurrency = Scenes.Child<CurrencyRewardCard>(c, "Currency");
                c.RewardedCurrency.gameObject.AddComponent<CurrencyDisplay>().TextField = c.RewardedCurrency.gameObject.AddComponent<TextMeshProUGUI>();
            });
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PromoCodeOffer);
            StandIn.RunFrames(5);
            var window = Opened<CodeChestWindowController>(WindowID.PromoCodeOffer);
            // Coins are read before any code is tried, to compare the wallet after each answer.
            var coins = Currency.Instance.Coins;

            window.InputField.text = "NOPE";
            window.OpenChestButton.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.CodeInvalidText.gameObject.activeSelf);
            Assert.True(window.WindowContent.activeSelf);
            // A refused code shows the invalid text, keeps the window's content and leaves the
            // wallet as it was.
            Assert.Equal(coins, Currency.Instance.Coins);

            window.InputField.text = "GOAL";
            window.OpenChestButton.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.ChestReward.activeSelf);
            Assert.False(window.LoadingPopup.activeSelf);
            Assert.Equal("500", window.RewardedCurrency.GetComponent<CurrencyDisplay>().TextField.text);
            Assert.Equal(coins + 500, Currency.Instance.Coins);
            // The reward is shown with its amount, the loading pop-up is gone, the wallet grows by
            // exactly 500 and the inserted-code flag is set.
            Assert.True(GlobalData.ApplicationData.PromoCodeInserted);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
