/*
 * Holds the game's audio clips as public fields, offers random pickers for card flips and attacks,
 * and saves the sound and music toggles. On Awake, each clip whose field name is listed in
 * m_AudioPropertyName is replaced by a one-sample silent placeholder mapped to a resource path.
 * Inicialize later loads the real clip from Resources and writes it back into the field by
 * reflection. Clips in the ignore list keep their assigned values.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class SoundModel : MonoBehaviour {
        /// <summary>
        /// Assigned in Awake, so with several instances the last one to wake wins.
        /// </summary>
        public static SoundModel Instance;

        //Objects that will be removed on build, if not set
        public List<AudioClip> _IgnoreListOnBuild;
        public bool Release;
        [SerializeField, HideInInspector] private bool _release;

        //----------Actual Values----------

        [Header("Music")]
        public AudioClip MenuMusic1;
        public AudioClip MenuMusic2;
        public AudioClip BattleMusic1;
        public AudioClip BattleMusic2;

        [Header("UI")]
        public AudioClip ButtonClick;
        public AudioClip UpgradeBought;
        public AudioClip Evolve;
        public AudioClip PlayerUpgradeComplete;
        public AudioClip PlayerLevelUp;
        public AudioClip InsufficientFunds;

        public AudioClip CoinOneTime;
        public AudioClip CoinThreeTimes;
        public AudioClip CurrencyPop;
        public AudioClip PiggyBankBreak;
        public AudioClip PiggyShaking;
        public AudioClip Coins;
        public AudioClip Reward;
        public AudioClip CoinsBag;

        [Header("Effects")]
        public AudioClip EffectChestOpened;
        public AudioClip EffectCardFlip1;
        public AudioClip EffectCardFlip2;
        public AudioClip EffectCardFlip3;

        public AudioClip RandomCardFlip
        {
            get
            {
                // Random.Range with int arguments excludes the maximum, so each of the three flips
                // (index 0 to 2) is equally likely.
                var flips = new[] { EffectCardFlip1, EffectCardFlip2, EffectCardFlip3 };
                var random = UnityEngine.Random.Range(0, flips.Length);
                return flips[random];
            }
        }

        [Header("Level")]
        public AudioClip MatchStart;
        public AudioClip MatchWon;
        public AudioClip MatchLost;
        public AudioClip Attack1;
        public AudioClip Attack2;
        public AudioClip Attack3;
        public AudioClip Attack4;
        public AudioClip Attack5;
        public AudioClip AttackSplash;
        public AudioClip AttackAll;
        public AudioClip Die;
        public AudioClip UseAbility;

        public AudioClip RandomAttack
        {
            get
            {
                var attacks = new[] { Attack1, Attack2, Attack3, Attack4, Attack5 };
                // Picks index 0 to 4, one of the five attack clips with equal chance.
                var random = UnityEngine.Random.Range(0, attacks.Length);
                return attacks[random];
            }
        }

        //-------------

        public List<string> m_AudioPropertyName = new List<string>();
        /// <summary>
        /// Parallel to m_AudioPropertyName: entry i is the resource path for the field named at
        /// index i.
        /// </summary>
        public List<string> m_AudioUrl = new List<string>();
        /// <summary>
        /// Keys are the placeholder clips made in Awake, so only a placeholder can be looked up
        /// here.
        /// </summary>
        Dictionary<AudioClip, string> m_EmptyAudioAndUrl = new Dictionary<AudioClip, string>();

    #region PublicFunctions
    public void SetIsSoundEnabled(bool isSoundEnabled) {
            // Mute takes the negated flag, and the setting is saved right away.
            SoundManager.MuteSFX(!isSoundEnabled);
            GlobalData.ApplicationData.SoundEnabled = isSoundEnabled;
            GlobalData.ApplicationDS.Save();
        }

        public void SetIsMusicEnabled(bool isMusicEnabled) {
            SoundManager.MuteMusic(!isMusicEnabled);
            GlobalData.ApplicationData.MusicEnabled = isMusicEnabled;
            GlobalData.ApplicationDS.Save();
        }

        void Awake()
        {
            Instance = this;
            var type = GetType();
            // GetFields() returns public instance fields only, so only public clip fields can be
            // swapped.
            var fields = type.GetFields();
            foreach (var field in fields)
            {
                // The as cast yields null for fields that are not clips, and the type check on the
                // next line filters those out.
                var clip = (field.GetValue(this) as AudioClip);
                if (field.FieldType == typeof(AudioClip) && !_IgnoreListOnBuild.Contains(clip)) {
                    var index = m_AudioPropertyName.IndexOf(field.Name);
                    if (index != -1) { 
                        // Arguments are length 1 sample, 1 channel and frequency 1, not streamed,
                        // and SetData writes a single zero, making a silent clip.
                        var clone = AudioClip.Create("empty", 1, 1, 1, false);
                        var func = new float[1];
                        clone.SetData(func, 0);
                        m_EmptyAudioAndUrl[clone] = m_AudioUrl[index];
                        field.SetValue(this, clone);
                    }
                }
            }
        }

        void Start()
        {
            //let them match their internal sound settings! 
            SoundManager.MuteSFX(!GlobalData.ApplicationData.SoundEnabled);
            SoundManager.MuteMusic(!GlobalData.ApplicationData.MusicEnabled);            
        }


        public AudioClip Inicialize(AudioClip audio) { //Create Audio clip based in empty clip and resource path
            // The argument must be a placeholder from Awake; any other clip makes the dictionary
            // lookup throw KeyNotFoundException.
            var url = m_EmptyAudioAndUrl[audio];
            // The field is found by the path's index; if two names share a path, IndexOf returns
            // the first.
            var index = m_AudioUrl.IndexOf(url);
            var type = GetType();
            var field = type.GetField(m_AudioPropertyName[index]);
            audio = Resources.Load<AudioClip>(url);
            field.SetValue(this, audio);
            return audio;
        }
#endregion
    }

}
