/*
 * Tests that the settings sound button cycles the muting of music and sound effects, and that the
 * choice is restored after a restart. SoundScene builds the SoundModel and the button as the
 * scenes hold them. The test clicks the button and reads SoundManager, the button's icon and its
 * labels.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MetaSoundTests : EngineTest
    {
        private static Sprite NewSprite()
        {
            return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }

        /// <summary>
        /// The sound settings model and the settings window's sound button (its icon and its two
        /// labels), as the scenes hold them, started.
        /// </summary>
        private static SoundButtonController SoundScene()
        {
            var model = new GameObject("SoundModel");
            // Inactive while the component is added, so its start-up runs only on activation.
            model.SetActive(false);
            model.AddComponent<SoundModel>();
            model.SetActive(true);

            var go = new GameObject("SoundButton", typeof(RectTransform), typeof(Button));
            go.SetActive(false);
            // The children named "icon", "TextSound" and "TextMusic" are found by these names.
            new GameObject("icon", typeof(RectTransform)).AddComponent<Image>().transform.SetParent(go.transform);
            new GameObject("TextSound", typeof(RectTransform)).AddComponent<Localize>().transform.SetParent(go.transform);
            new GameObject("TextMusic", typeof(RectTransform)).AddComponent<Localize>().transform.SetParent(go.transform);
            var button = go.AddComponent<SoundButtonController>();
            button.MusicSoundOnSprite = NewSprite();
            button.MusicSoundOffSprite = NewSprite();
            button.SoundOnSprite = NewSprite();
            button.MusicOnTerm.Term = "MusicOn";
            button.MusicOffTerm.Term = "MusicOff";
            button.SoundOnTerm.Term = "SoundOn";
            button.SoundOffTerm.Term = "SoundOff";
            go.SetActive(true);
            // One frame so that Start has run.
            StandIn.RunFrame();
            return button;
        }

        private static Sprite Icon(SoundButtonController button)
        {
            return button.transform.Find("icon").GetComponent<Image>().sprite;
        }

        [Fact]
        public void TheSoundButtonsSettingsAreKeptOverARestart()
        {
            var button = SoundScene();
            Assert.Same(button.MusicSoundOnSprite, Icon(button));
            Assert.False(SoundManager.IsMusicMuted());

            // Clicks cycle from all on, to music muted, to both muted, then back to all on.
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(SoundManager.IsMusicMuted());
            Assert.False(SoundManager.IsSFXMuted());
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(SoundManager.IsSFXMuted());

            Restart();
            // Before the model is built again the setting reads unmuted; the saved state comes
            // back only when SoundScene recreates the model.
            Assert.False(SoundManager.IsSFXMuted());
            button = SoundScene();
            Assert.True(SoundManager.IsSFXMuted());
            Assert.True(SoundManager.IsMusicMuted());
            // With both muted, the icon is MusicSoundOffSprite and the sound label uses the
            // SoundOff term.
            Assert.Same(button.MusicSoundOffSprite, Icon(button));
            Assert.Equal("SoundOff", button.transform.Find("TextSound").GetComponent<Localize>().Term);

            button.GetComponent<Button>().onClick.Invoke();
            Assert.False(SoundManager.IsSFXMuted());
            Assert.False(SoundManager.IsMusicMuted());
            Assert.Same(button.MusicSoundOnSprite, Icon(button));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
