using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Window;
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
            var manager = MetaScene.LogIn(null);
            PlayFabServer.CreatePlayer("Rival");
            MetaScene.Windows();
            MetaScene.Window<ChangeNameWindowController>(WindowID.ChangeName, (c, child) =>
            {
                c.ButtonSubmit = child("Submit").AddComponent<Button>();
                c.ButtonSkip = child("Skip").AddComponent<Button>();
                c.nameText = child("Name").AddComponent<TextMeshProUGUI>();
                c.ErrorNameTaken = child("Taken");
                c.ErrorNameTooShort = child("TooShort");
            });
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ChangeName);
            StandIn.RunFrames(5);
            var window = MetaScene.Opened<ChangeNameWindowController>(WindowID.ChangeName);

            window.nameText.text = "";
            window.ButtonSubmit.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.ErrorNameTooShort.activeSelf);
            window.nameText.text = "Rival";
            window.ButtonSubmit.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.ErrorNameTaken.activeSelf);
            Assert.False(window.ErrorNameTooShort.activeSelf);
            Assert.NotNull(MetaScene.Opened<ChangeNameWindowController>(WindowID.ChangeName));

            window.nameText.text = "Striker";
            window.ButtonSubmit.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal("Striker", PlayFabServer.GetDisplayName(manager.PlayfabId));
            Assert.Equal("Striker", manager.PlayerName);
            Assert.Null(MetaScene.Opened<ChangeNameWindowController>(WindowID.ChangeName));
            Assert.Empty(StandIn.Exceptions);
        }
            [Fact]
        public void APromoCodesRewardFromTheServerReachesTheWalletAndARefusedCodeSaysSo()
        {
            MetaScene.LogIn(null);
            PlayFabServer.RegisterCloudScript("RequestPromoCodeReward", args => (string)args["Code"] == "GOAL"
                ? (object)new { result = 0, reward = new { ID = "CN", Amount = 500 } }
                : new { result = -1 });
            MetaScene.Windows();
            MetaScene.Window<CodeChestWindowController>(WindowID.PromoCodeOffer, (c, child) =>
            {
                c.OpenChestButton = child("Open").AddComponent<Button>();
                c.InputField = child("Code").AddComponent<TMP_InputField>();
                c.CodeInvalidText = child("Invalid").AddComponent<TextMeshProUGUI>();
                c.CodeTakenText = child("Taken").AddComponent<TextMeshProUGUI>();
                c.WindowContent = child("Content");
                c.LoadingPopup = child("Loading");
                c.ChestReward = child("Reward");
                c.Confets = child("Confetti");
                c.RewardedCurrency = child("Currency").AddComponent<CurrencyRewardCard>();
                c.RewardedCurrency.gameObject.AddComponent<CurrencyDisplay>().TextField = c.RewardedCurrency.gameObject.AddComponent<TextMeshProUGUI>();
            });
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PromoCodeOffer);
            StandIn.RunFrames(5);
            var window = MetaScene.Opened<CodeChestWindowController>(WindowID.PromoCodeOffer);
            var coins = Currency.Instance.Coins;

            window.InputField.text = "NOPE";
            window.OpenChestButton.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.CodeInvalidText.gameObject.activeSelf);
            Assert.True(window.WindowContent.activeSelf);
            Assert.Equal(coins, Currency.Instance.Coins);

            window.InputField.text = "GOAL";
            window.OpenChestButton.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(window.ChestReward.activeSelf);
            Assert.False(window.LoadingPopup.activeSelf);
            Assert.Equal("500", window.RewardedCurrency.GetComponent<CurrencyDisplay>().TextField.text);
            Assert.Equal(coins + 500, Currency.Instance.Coins);
            Assert.True(GlobalData.ApplicationData.PromoCodeInserted);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
