using System;
using System.Collections.Generic;
using Assets.Scripts.Data;
using DorlaVia.Saving;
using DorlaVia.Saving.Dirty;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A save object as the game's data classes are: public fields, defaults for a fresh save.</summary>
    [Serializable]
    public class SavingProbe : ASaveObject
    {
        public int Coins;
        public string Nick;
        public List<string> Log = new List<string>();
        /// <summary>
        /// NonSerialized keeps the count out of the save, so it starts at 0 on every load and
        /// OnInitialized brings it to 1.
        /// </summary>
        [NonSerialized] public int Initialized;

        public override void WriteDefaults()
        {
            Coins = 100;
            Nick = "rookie";
            Log = new List<string>();
        }

        public override void OnInitialized() { Initialized++; }
    }

    /// <summary>A save object that marks itself dirty and is saved by the SavingManager.</summary>
    public class SavingDirtyProbe : AJsonNetSaveObjectDirty
    {
        /// <summary>
        /// JsonProperty makes the Json.NET save write the field, as the stored {"Coins":1} shows.
        /// </summary>
        [JsonProperty] public int Coins;

        public override void WriteDefaults() { Coins = 5; }
    }

    public class SavingTests : EngineTest
    {
        private JsonNetDataStorageDirty<SavingDirtyProbe> _dirty;

        public override void Dispose()
        {
            // The SavingManager is static: it lets its game object go with its last storage.
            if (_dirty != null) _dirty.Dispose();
            base.Dispose();
        }

        [Fact]
        public void KeyedStorageSavesEncryptedAndTheNextRunLoadsItBack()
        {
            // With a key, the stored text is encrypted, so neither field names nor values show in
            // it.
            var storage = new JSDataStorage<SavingProbe>("_probe", "kluc");
            storage.Data.Coins = 4321;
            storage.Data.Nick = "Žofia";
            // The 3000 entries make the save large, so a long payload has to round-trip whole.
            for (var i = 0; i < 3000; i++) storage.Data.Log.Add("entry " + i);
            Assert.True(storage.Data.Save());

            var stored = PlayerPrefs.GetString("_probe");
            Assert.NotEqual(JsonUtility.ToJson(storage.Data), stored);
            Assert.DoesNotContain("Nick", stored);
            Assert.DoesNotContain("entry", stored);

            // From here the storage is read back as a new run would read it.
            StandIn.Reset(Application.persistentDataPath);
            var reloaded = new JSDataStorage<SavingProbe>("_probe", "kluc");
            Assert.Equal(4321, reloaded.Data.Coins);
            Assert.Equal("Žofia", reloaded.Data.Nick);
            Assert.Equal(3000, reloaded.Data.Log.Count);
            Assert.Equal("entry 2999", reloaded.Data.Log[2999]);
            // A loaded save is initialized once, as a fresh one is.
            Assert.Equal(1, reloaded.Data.Initialized);
        }

        [Fact]
        public void DefaultsAreWrittenWhenNothingReadableIsStored()
        {
            var fresh = new JSDataStorage<SavingProbe>("_probe", "kluc");
            Assert.Equal(100, fresh.Data.Coins);
            Assert.Equal("rookie", fresh.Data.Nick);
            Assert.Equal(1, fresh.Data.Initialized);
            // Defaults are not written to PlayerPrefs until a Save.
            Assert.False(PlayerPrefs.HasKey("_probe"));

            fresh.Data.Coins = 7;
            fresh.Data.Save();
            // A different key cannot read the save, so the defaults come back.
            Assert.Equal(100, new JSDataStorage<SavingProbe>("_probe", "another").Data.Coins);

            var plain = new JSDataStorage<SavingProbe>("_plain", null);
            plain.Data.Coins = 9;
            plain.Data.Save();
            // With a null key the stored text is plain JSON, the same as JsonUtility writes.
            Assert.Equal(JsonUtility.ToJson(plain.Data), PlayerPrefs.GetString("_plain"));
            Assert.Equal(9, new JSDataStorage<SavingProbe>("_plain", null).Data.Coins);

            // A plain save cut in half (the hints) is unreadable too: the next start gets the defaults.
            GlobalData.HintsData.AlbumTutorial3Played = true;
            GlobalData.HintsDS.Save();
            var hints = PlayerPrefs.GetString("_hints");
            PlayerPrefs.SetString("_hints", hints.Substring(0, hints.Length / 2));
            NewProcess();
            Assert.False(GlobalData.HintsData.AlbumTutorial3Played);
        }

        [Fact]
        public void DirtySaveWaitsOneSecondOrTheEndOfFrameOrThePause()
        {
            _dirty = new JsonNetDataStorageDirty<SavingDirtyProbe>("_dirty", null);
            var data = _dirty.Data;

            data.Coins = 1;
            data.SetDirty(DirtyFlag.WithinOneSecond);
            // At 0.9 s nothing is saved yet; by 1.1 s the save has been written.
            StandIn.RunFor(0.9f);
            Assert.False(PlayerPrefs.HasKey("_dirty"));
            StandIn.RunFor(0.2f);
            Assert.Equal("{\"Coins\":1}", PlayerPrefs.GetString("_dirty"));
            // Saving clears the dirty flag.
            Assert.False(data.IsDirty());

            data.Coins = 2;
            data.SetDirty(DirtyFlag.OnEndOfFrame);
            StandIn.RunFrame();
            Assert.Equal("{\"Coins\":2}", PlayerPrefs.GetString("_dirty"));

            data.Coins = 3;
            // With no flag the change is not saved on a timer, even after 3 s, but it is saved
            // when the game pauses.
            data.SetDirty();
            StandIn.RunFor(3f);
            Assert.Equal("{\"Coins\":2}", PlayerPrefs.GetString("_dirty"));
            StandIn.ApplicationPause(true);
            Assert.Equal("{\"Coins\":3}", PlayerPrefs.GetString("_dirty"));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
