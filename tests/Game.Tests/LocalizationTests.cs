/*
 * Tests that localized texts follow the current I2 language. MessageDisplay texts change when a
 * language button in the language window is clicked, and the chosen language is read back after a
 * restart. A card name falls back to its ID when its term is missing. MessageText builds a text
 * through a MessageDisplay, and OpenLanguageWindow loads the window through the game's
 * WindowManager, wiring each button's SetLanguage before opening it.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using DorlaVia.I2Utils;
using DorlaVia.View.Window;
using Host;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : EngineTest
    {
        /// <summary>
        /// Binds a new TextMeshProUGUI's Localize to a display whose only message maps key to the
        /// "Offers/HealPotion" term, then sets that message up; the returned text is what the
        /// asserts read.
        /// </summary>
        private static TextMeshProUGUI MessageText(MessageDisplay display, string key)
        {
            var text = new GameObject("Message", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            display.MessageText = text.gameObject.AddComponent<Localize>();
            display.Messages = new List<MessageData> { new MessageData { Key = key, Term = new I2TermSelector { Term = "Offers/HealPotion" } } };
            display.SetUpMessage(key);
            return text;
        }

        /// <summary>
        /// The game's managers with the language window in their definitions; the window is loaded,
        /// its buttons get SetLanguage.ApplyLanguage (the prefab's own click listener) and it opens.
        /// </summary>
        private static LanguageWindowController OpenLanguageWindow()
        {
            var windows = GameWindows();
            // Each language button gets a Button, a SetLanguage naming its language and its own
            // height (100, then 200), so Selection's position tells which button is marked.
            Window<LanguageWindowController>(WindowID.Languages, controller =>
            {
                controller.Selection = Scenes.Child<RectTransform>(controller, "Selection");
                controller.LanguageButtonGameObjects = new GameObject[2];
                var languages = new[] { "English", "German" };
                for (var i = 0; i < languages.Length; i++)
                {
                    var button = Scenes.Child<RectTransform>(controller, languages[i]);
                    button.position = new Vector3(0f, 100f * (i + 1), 0f);
                    button.gameObject.AddComponent<Button>();
                    button.gameObject.AddComponent<SetLanguage>()._Language = languages[i];
                    controller.LanguageButtonGameObjects[i] = button.gameObject;
                }
            });
            var definition = windows.GetWindowDefinitionFromID(WindowID.Languages);

            // Preloading first gives the controller instance, whose buttons then get their
            // listeners before the window opens.
            var window = (LanguageWindowController)windows.PreloadWindowOnce(definition).WindowController;
            foreach (var button in window.LanguageButtonGameObjects)
            {
                button.GetComponent<Button>().onClick.AddListener(button.GetComponent<SetLanguage>().ApplyLanguage);
            }
            Assert.NotNull(windows.OpenWindowOnRoot(WindowID.Languages));
            // Frames for the window to open and place its selection.
            StandIn.RunFrames(2);
            return window;
        }

        [Fact]
        public void LanguageWindowSwitchesEveryTextAndTheChoiceSurvivesARestart()
        {
            Scenes.RegisterLanguages();
            var title = MessageText(Make<MessageDisplay>(), "play");
            var button = MessageText(Make<MessageDisplay>(), "play");
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Assert.Equal("Heal Potion", title.text);

            var window = OpenLanguageWindow();
            var german = window.LanguageButtonGameObjects[1];
            // Before any click, the selection sits on the English button, matching the current
            // language.
            Assert.Equal(window.LanguageButtonGameObjects[0].transform.position, window.Selection.position);
            german.GetComponent<Button>().onClick.Invoke();

            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            Assert.Equal("de", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("Heiltrank", title.text);
            // Both displays switch, not only the first one made.
            Assert.Equal("Heiltrank", button.text);
            Assert.Equal(german.transform.position, window.Selection.position);
            Assert.Empty(StandIn.Exceptions);

            // A new start on the same device: the saved language is taken again.
            StandIn.Reset(Application.persistentDataPath);
            Scenes.RegisterLanguages();
            title = MessageText(Make<MessageDisplay>(), "play");
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            Assert.Equal("Heiltrank", title.text);
        }

        [Fact]
        public void AMissingTermLeavesTheTextAndFallsBackWhereTheCallerSaysSo()
        {
            Scenes.RegisterLanguages();
            var card = ScriptableObject.CreateInstance<CardDefinition>();
            card.ID = CardID.Troll_0;
            card.NameTerm = new I2TermSelector { Term = "Cards/Missing" };
            // "Cards/Missing" has no translation, so the name falls back to the card's ID,
            // Troll_0.
            Assert.Equal("Troll_0", card.GetLocalizedName());
            card.NameTerm.Term = "Offers/HealPotion";
            Assert.Equal("Heal Potion", card.GetLocalizedName());
        }
    }
}
