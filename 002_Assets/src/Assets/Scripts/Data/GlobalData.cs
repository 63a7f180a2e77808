/*
 * A static access point for saved and runtime game data. Each set is created on first access and
 * then kept in a static field for the session. Saved sets are wrapped in JSDataStorage under their
 * own key, and runtime sets are plain new objects. Each *Data property returns the Data of its
 * storage, so reading it creates the storage if needed.
 */
using System.Reflection;
using Assets.Scripts.Data.AppData;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.Hints;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Managers;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class GlobalData : MonoBehaviour
    {
        /// <summary>
        /// Each backing field stays null until its property is first read.
        /// </summary>
        private static JSDataStorage<Data.Cards.CardsSO> _leveledCardsDS;
        private static JSDataStorage<CampaignGlobalSO> _campaignGlobalDS;
        private static JSDataStorage<AppDataSO> _applicationDS;
        private static JSDataStorage<StatsDataSO> _statsDS;
        private static JSDataStorage<HintsSO> _hintsDS;
        private static TruhlaSO _truhlyData;
        private static AppDataTemp _applicationDataTemporary;
        private static AppDataLoaded _applicationDataLoaded;
        private static ClanDefinitionAndData _clanDefinitions;
        private static JSDataStorage<GroupFileSO> _clanFilesDS;

        public static JSDataStorage<Data.Cards.CardsSO> LeveledCardsDS
        {
            get
            {
                if (_leveledCardsDS == null)
                {
                    _leveledCardsDS = new JSDataStorage<Data.Cards.CardsSO>("_lcdt", "karty", false);
                    // The card dictionary is built right after creation, so GetSO finds cards that
                    // were already saved.
                    _leveledCardsDS.Data.InitializeAfterLoad();
                }

                return _leveledCardsDS;
            }
        }

        public static Data.Cards.CardsSO LeveledCardsData
        {
            get { return LeveledCardsDS.Data; }
        }

        public static JSDataStorage<CampaignGlobalSO> CampaignGlobalDS
        {
            get
            {
                if (_campaignGlobalDS == null)
                {
                    _campaignGlobalDS = new JSDataStorage<CampaignGlobalSO>("_cmpdt", "kampan", false);
                }

                return _campaignGlobalDS;
            }
        }

        public static CampaignGlobalSO CampaignGlobalData
        {
            get { return CampaignGlobalDS.Data; }
        }

        public static JSDataStorage<AppDataSO> ApplicationDS
        {
            get
            {
                if (_applicationDS == null)
                {
                    _applicationDS = new JSDataStorage<AppDataSO>("_adt", "hra", false);
                }

                return _applicationDS;
            }
        }

        public static AppDataSO ApplicationData
        {
            get { return ApplicationDS.Data; }
        }
        
        public static JSDataStorage<StatsDataSO> StatsDS
        {
            get
            {
                if (_statsDS == null)
                {
                    _statsDS = new JSDataStorage<StatsDataSO>("_comdt", "hra", false);
                }

                return _statsDS;
            }
        }

        public static StatsDataSO StatsData
        {
            get { return StatsDS.Data; }
        }
        
        public static JSDataStorage<HintsSO> HintsDS
        {
            get
            {
                if (_hintsDS == null)
                {
                    _hintsDS = new JSDataStorage<HintsSO>("_hints", null, false);
                }

                return _hintsDS;
            }
        }

        public static HintsSO HintsData
        {
            get { return HintsDS.Data; }
        }

        public static TruhlaSO TruhlyData
        {
            get
            {
                if (_truhlyData == null)
                {
                    _truhlyData = new TruhlaSO();
                }
                return _truhlyData;
            }
        }

        /// <summary>
        /// A null source is replaced by a fresh defaults object, which resets the flags.
        /// </summary>
        public static void OverwriteHints(HintsSO hints)
        {
            if (hints == null)
            {
                hints = new HintsSO();
                hints.WriteDefaults();
            }
            var type = hints.GetType();
            // Only public bool properties are copied, and each goes through its setter.
            // CardUpgradeBought and the similar flags can therefore dispatch their signals, and
            // SoftCheckAllTutorialsPlayed ignores the assignment.
            var propertyInfos = type.GetProperties();

            foreach (var property in propertyInfos)
            {
                if (property.PropertyType != typeof(bool))
                {
                    continue;
                }
                var value = (bool)property.GetValue(hints, null);
                property.SetValue(HintsDS.Data, value, null);
            }
        }
        
        public static AppDataTemp ApplicationDataTemporary
        {
            get
            {
                if (_applicationDataTemporary == null)
                {
                    _applicationDataTemporary = new AppDataTemp();
                }
                return _applicationDataTemporary;
            }
        }
        
        public static AppDataLoaded ApplicationDataLoaded
        {
            get
            {
                if (_applicationDataLoaded == null)
                {
                    _applicationDataLoaded = new AppDataLoaded();
                }
                return _applicationDataLoaded;
            }
        }
        public  static ClanDefinitionAndData ClanDefinition{
            get
            {
                if (_clanDefinitions == null)
                {
                    _clanDefinitions = new ClanDefinitionAndData();
                }

                return _clanDefinitions;
            }
            // The setter copies configuration into the existing instance rather than replacing it.
            // References already held keep working and keep their Donated count and caches.
            set
            {
                if (_clanDefinitions == null)
                {
                    _clanDefinitions = new ClanDefinitionAndData();
                }
                _clanDefinitions.CopyFrom(value);
            }
        }
        
        public static JSDataStorage<GroupFileSO> ClanFilesDS
        {
            get
            {
                if (_clanFilesDS == null)
                {
                    _clanFilesDS = new JSDataStorage<GroupFileSO>("_cff", "clan", false);
                }

                return _clanFilesDS;
            }
        }

        public static GroupFileSO ClanFilesData
        {
            get { return ClanFilesDS.Data; }
        }

        /// <summary>
        /// A plain static flag for the session, not part of any saved storage.
        /// </summary>
        public static bool DailyRewardsAutoOpened = false;
    }
}
