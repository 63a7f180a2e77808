/*
 * Keeps the player's daily questboard in the static Qboard and sends quest actions to PlayFab
 * cloud script functions. The board is read from the "DQuests" read-only user data key. Awake
 * subscribes to three PlayfabManager signals: one fills the combined-info request keys, one
 * fetches the board directly, and one parses data that has already been returned. When the
 * returned data has no "DQuests" key, a direct GetUserReadOnlyData call is made, and its success
 * handler is the path that dispatches SignalOnQuestboardLoaded. Claim results update the matching
 * quest locally and dispatch SignalOnQuestboardChanged, and the board is fetched again when a
 * result lacks the expected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public class QuestboardPlayfab : PlayfabController
    {
        /// <summary>
        /// Set in Awake. If several instances wake, the last one to run is kept.
        /// </summary>
        public static QuestboardPlayfab instance;
        
        private static readonly String[] _playerIds =
        {
            "DQuests"
        };
        private static readonly String[] _titleIds =
        {
            "DailyQuestsDefinition"
        };

        /// <summary>
        /// Null until ParseQuestData runs. Each parse replaces the whole board.
        /// </summary>
        public static QuestboardPlayfab.Questboard Qboard { get; private set; }

        public static Signal SignalOnQuestboardLoaded { get { return _signalOnQuestboardLoaded; } }
        private static readonly Signal _signalOnQuestboardLoaded = new Signal();
        /// <summary>
        /// Carries the claim result's Flag value and the quest id.
        /// </summary>
        public static Signal<bool, string> SignalOnQuestboardChanged { get { return _signalOnQuestboardChanged; } }
        private static readonly Signal<bool, String> _signalOnQuestboardChanged =  new Signal<bool, String>();

        /// <summary>
        /// Shape of the JSON stored under "DQuests".
        /// </summary>
        [Serializable]
        public class Questboard
        {
            public Quest[] QuestsData { get; set; }
        }

        [Serializable]
        public class Quest
        {
            public string id { get; set; }
            public int value { get; set; }
            public int threshold_value { get; set; }
            public int reward { get; set; }
            public bool claimed { get; set; }
        }

        void Awake()
        {
            instance = this;
            Singleton<PlayfabManager>.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
            Singleton<PlayfabManager>.Instance.SignalGetQuestboard.AddListener(GetQuestboard);
            Singleton<PlayfabManager>.Instance.SignalParseData.AddListener(FillROData);
            
        }

        /// <summary>
        /// Sets the keys the combined request asks for: title data keys taken from _playerIds and
        /// read-only user data keys taken from _titleIds.
        /// </summary>
        void FillCombinedData()
        {
            Singleton<PlayfabManager>.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams
            {
                UserDataKeys = new List<string>(),
                TitleDataKeys = new List<string>(_playerIds),
                UserReadOnlyDataKeys = new List<string>(_titleIds),
                PlayerStatisticNames = new List<string>()
            };
        }
        void FillROData(Dictionary<string, UserDataRecord> data)
        {
            // When the combined data lacks the board, it falls back to a direct fetch, whose
            // success handler parses the data and signals that it loaded.
            if (!data.ContainsKey("DQuests"))
            {
                GetQuestboard();
                return;
            }

            var rawData = data["DQuests"].Value;

            ParseQuestData(rawData);
            
        }

        public void GetQuestboard()
        {
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest
            {
                Keys = new List<string> { "DQuests" }
            },
            OnGetQuestboardSuccess, Singleton<PlayfabManager>.Instance.OnApiError, null);
        }

        void OnGetQuestboardSuccess(GetUserDataResult result)
        {
            // If the result check fails, nothing is parsed and no loaded signal is sent.
            if (!ReturnedDataTest(typeof(GetUserDataResult), result, _playerIds))
                return;

            ParseQuestData(result.Data["DQuests"].Value);

            SignalOnQuestboardLoaded.Dispatch();
        }
        public void ParseQuestData(string rawData)
        {
            QuestboardPlayfab.Qboard = JsonWrapper.DeserializeObject<QuestboardPlayfab.Questboard>(rawData);
        }

        /// <summary>
        /// Calls the "InitializeDailyQuests" cloud function. Its response goes through
        /// CloudScriptOkResponseTest.
        /// </summary>
        void InitializeDailyQ()
        {
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "InitializeDailyQuests",
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision, // Optional - query an explicit script revision by number
                GeneratePlayStreamEvent = true // Optional - Shows this event in PlayStream
            }, CloudScriptOkResponseTest, Singleton<PlayfabManager>.Instance.OnApiError);
        }

        /// <summary>
        /// Gets this object's QuestboardPlayfab component, adding one if none exists, and passes it
        /// to the base handler instead of the checker it was given.
        /// </summary>
        public override void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
        {
            QuestboardPlayfab test = GetComponent<QuestboardPlayfab>() ?? gameObject.AddComponent<QuestboardPlayfab>();
            base.HandleResult(test, result);
        }

        /// <summary>
        /// Expects a JsonObject with "Id" and "Flag". A null result is ignored, while a result of
        /// another type, or one missing either key, triggers a fresh fetch of the board.
        /// </summary>
        public void ClaimDailyQuest(object result)
        {
            if (result == null)
                return;
            var resultPod = result as JsonObject;
            if (resultPod is null)
            {
                instance.GetQuestboard();
                return;
            }
            if (resultPod.TryGetValue("Id", out var IdObj) && resultPod.TryGetValue("Flag", out var flagObj))
            {
                Quest changedQ = Qboard.QuestsData.FirstOrDefault(q => q.id == Convert.ToString(IdObj));
                if (changedQ != null)
                {
                    // The claimed state is the inverse of Flag, and progress is reset to 0. A Flag
                    // of false therefore marks the quest as claimed.
                    changedQ.claimed = !Convert.ToBoolean(flagObj);
                    changedQ.value = 0;
                }
                // Dispatched whenever both keys are present, even when no quest matched the id.
                SignalOnQuestboardChanged.Dispatch(Convert.ToBoolean(flagObj), Convert.ToString(IdObj));
            }
            else
            {
                instance.GetQuestboard();
            }
        }

        public void ClaimQuest(string id, int reward, bool video)
        {
            // Sends the quest id, the reward amount and the video flag to the "ClaimDailyQuest"
            // cloud function.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimDailyQuest",
                FunctionParameter = new { Id = id, Reward = reward, Video = video }, // The parameter provided to the function
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision, // Optional - query an explicit script revision by number
                GeneratePlayStreamEvent = true // Optional - Shows this event in PlayStream
            }, CloudScriptOkResponseTest, Singleton<PlayfabManager>.Instance.OnApiError);
        }

        public void ResetDailyQ()
        {
            // Sends the running app version to the "ResetDailyQuests" cloud function.
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ResetDailyQuests",
                FunctionParameter = new { Version = Application.version }, // The parameter provided to the function
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision, // Optional - query an explicit script revision by number
                GeneratePlayStreamEvent = true // Optional - Shows this event in PlayStream
            };
            // Errors here go to this controller's OnApiError, whereas the other calls route them
            // to the manager's handler.
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }
        public void ResetDailyQuests(object result)
        { }
        public void InitializeDailyQuests(object result)
        { }
    }
}
