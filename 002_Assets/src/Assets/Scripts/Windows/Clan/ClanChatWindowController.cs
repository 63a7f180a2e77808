/*
 * Runs the clan chat window. Opening shows a loading popup, asks ClanPlayFab for the chat file,
 * and starts a coroutine that asks again every UpdateRate seconds while no transfer is running.
 * Each OnFileLoaded event reads the "Chat" file, parses it as a JSON array and maps it onto a
 * reusable list of entry rows, hiding leftover rows. Sending waits until ClanPlayFab is idle,
 * uploads a "name/:/text" line, and refreshes the same way once OnFileUploaded fires. The static
 * AddLineToChatFile keeps a chat file at its newest twenty lines.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using DorlaVia;
using DorlaVia.Server.Playfab;
using PlayFab;
using PlayFab.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
    public class ClanChatWindowController : WindowControllerExtended
    {

        [Space(10)]
        public GameObject EntryPrefab;
        public GameObject LoadingPopup;
        public Transform ChatRoot;
        public Button ButtonClose;
        public Button ButtonSend;
        public TextMeshProUGUI Text;
        public TMP_InputField Input;
        public ScrollRect Scroll;

        public float UpdateRate = 20f;

        /// <summary>
        /// Last raw "Chat" file text fetched from ClanPlayFab; empty means no messages.
        /// </summary>
        private string _rawString = string.Empty;

        private JsonArray _data;
        /// <summary>
        /// Pool of row components indexed by message position, reused across refreshes.
        /// </summary>
        private List<ClanChatEntryDisplay> _entries = new List<ClanChatEntryDisplay>();
        private string _tempString = string.Empty;



        public override void PrepareToOpenWindow(object context)
        {
            ShowLoadingPopup();

            ClanPlayFab.Instance.GetChat();

            StartCoroutine(UpdateChat(UpdateRate));

            // Send stays disabled until MessageChange sees non-empty input.
            ButtonSend.interactable = false;
        }

        private void OnEnable()
        {
            if (ButtonSend)
                ButtonSend.onClick.AddListener(SendMessage);
            if (ButtonClose)
                ButtonClose.onClick.AddListener(OnCloseButtonClicked);

            // The load listener is only attached if ClanPlayFab exists when this window is
            // enabled.
            if(ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnFileLoaded.AddListener(LoadedFiles);

            if (Input)
                Input.onValueChanged.AddListener(MessageChange);
        }
        private void OnDisable()
        {
            if (ButtonSend)
                ButtonSend.onClick.RemoveListener(SendMessage);
            if (ButtonClose)
                ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);

            if (ClanPlayFab.Instance)
                ClanPlayFab.Instance.OnFileLoaded.RemoveListener(LoadedFiles);

            if (Input)
                Input.onValueChanged.RemoveListener(MessageChange);
        }



        void MessageChange(string message)
        {
            if (ButtonSend)
            {
                if(message == null || message == string.Empty)
                    ButtonSend.interactable = false;
                else
                    ButtonSend.interactable = true;
            }
        }

        void ShowLoadingPopup()
        {
            if (LoadingPopup)
                LoadingPopup.SetActive(true);
        }

        void HideLoadingPopup()
        {
            if (LoadingPopup)
                LoadingPopup.SetActive(false);
        }

        private void OnCloseButtonClicked()
        {
            CloseWindow();
        }

        /// <summary>
        /// Called on each file load, including polls, so every refresh hides the popup and rebuilds
        /// the rows.
        /// </summary>
        private void LoadedFiles()
        {
            HideLoadingPopup();
            _rawString = ClanPlayFab.Instance.GetFiles("Chat");
            UpdateMessages();
        }

        private void UpdateMessages()
        {
            // An empty file yields an empty array, which hides every existing row.
            if(_rawString != string.Empty)
                _data = JsonWrapper.DeserializeObject<JsonArray>(_rawString);
            else
                _data = new JsonArray();

            for (int i = 0; i < _data.Count; i++)
            {
                if (_entries.Count > i)
                {
                    // A pooled row whose object was destroyed is replaced in place at the same
                    // index.
                    if (_entries[i] == null || _entries[i].gameObject == null)
                    {
                        var cEntry = Instantiate(EntryPrefab, ChatRoot);
                        var entry = cEntry.GetComponent<ClanChatEntryDisplay>();
                        if (entry != null)
                        {
                            _entries[i] = entry;

                            entry.SetData(_data[i].ToString());
                        }
                        else
                        {
                            Destroy(cEntry);
                        }
                    }
                    else
                    {
                        _entries[i].SetData(_data[i].ToString());
                        _entries[i].gameObject.SetActive(true);
                    }

                }
                else
                {
                    var cEntry = Instantiate(EntryPrefab, ChatRoot);
                    var entry = cEntry.GetComponent<ClanChatEntryDisplay>();
                    if (entry != null)
                    {
                        _entries.Add(entry);
                        entry.SetData(_data[i].ToString());
                    }
                    else
                    {
                        // If the prefab lacks the row component, later messages could not be shown
                        // either, so adding stops here.
                        Destroy(cEntry);
                        break;
                    }
                }
            }

            if (_data.Count < _entries.Count)
            {
                // Extra rows are hidden rather than destroyed so a later, longer chat can reuse
                // them.
                for (int i = _data.Count; i < _entries.Count; i++)
                {
                    _entries[i].gameObject.SetActive(false);
                }
            }

            // Rebuilds the layout now so the content size includes the new rows before the scroll
            // position is checked.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)ChatRoot);

            // A position of 0 is the bottom; only a view already within 0.05 of it is moved down
            // to follow new messages. The move is delayed by 0.1 seconds.
            if (Scroll && Mathf.Abs(Scroll.verticalNormalizedPosition) < 0.05f)
            {
                // Invoke finds the method by its name string, so renaming Scrolling silently stops
                // this.
                Invoke("Scrolling", 0.1f);
            }
        }

        void Scrolling()
        {
            if (Scroll)
                Scroll.verticalNormalizedPosition = 0;
        }

        void SendMessage()
        {
            ShowLoadingPopup();
            StartCoroutine(SendMessageOnPosible());

        }

        IEnumerator SendMessageOnPosible()
        {
            // Waits until no ClanPlayFab transfer is running before uploading.
            while (ClanPlayFab.Instance.IsUploadingOrDownloading)
            {
                yield return null;
            }

            // Uses the same "/:/" separator that ClanChatEntryDisplay splits on.
            _tempString = PlayfabManager.Instance.PlayerName + "/:/" + Input.text;
            Input.text = string.Empty;

            ClanPlayFab.Instance.UpdateChatFile("Chat", _tempString);
            // Uploaded is subscribed after the upload call.
            ClanPlayFab.Instance.OnFileUploaded.AddListener(Uploaded);
        }

        private void Uploaded()
        {
            HideLoadingPopup();
            _rawString = ClanPlayFab.Instance.GetFiles("Chat");
            UpdateMessages();
        }

        /// <summary>
        /// Appends a line to a JSON array of chat lines and trims the oldest ones. Example: 20
        /// stored lines plus one new line makes 21, so RemoveRange(0, 1) drops the oldest and
        /// leaves the newest 20.
        /// </summary>
        public static string AddLineToChatFile(string rawFileData, string newLine)
        {
            JsonArray data;

            if (rawFileData != string.Empty)
                data = JsonWrapper.DeserializeObject<JsonArray>(rawFileData);
            else
                data = new JsonArray();

            data.Add(newLine);
            if (data.Count > 20)
                data.RemoveRange(0, data.Count - 20);

            return data.ToString();
        }


        /// <summary>
        /// Loops until the coroutine is stopped. The first pass runs right away, and any pass is
        /// skipped while an upload or download is in progress.
        /// </summary>
        IEnumerator UpdateChat(float rate)
        {
            for (;;)
            {
                if (!ClanPlayFab.Instance.IsUploadingOrDownloading)
                    ClanPlayFab.Instance.GetChat();

                yield return new WaitForSeconds(rate);
            }
        }

    }
}
