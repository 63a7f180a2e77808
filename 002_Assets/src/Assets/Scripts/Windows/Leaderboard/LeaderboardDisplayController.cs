/*
 * Drives a leaderboard list UI. Tab buttons pick a LeaderboardType through ShownLeaderboard, which
 * moves the load and own-position listeners to the chosen leaderboard and calls
 * UpdateShownLeaderBoard. That method restyles the tabs and calls InitializeFromLeaderboard.
 * InitializeFromLeaderboard either asks the server for fresh data, showing a loading popup until
 * OnLeaderboardLoaded rebuilds, or starts the setData coroutine, which instantiates one
 * EntryPrefab row per entry over several frames. The player's own row is coloured, gets a
 * rank-change value, and its index decides where the scroll view lands. A separate
 * PlayerEntryDisplay, when assigned, shows the player's own entry through RefreshPlayerEntry.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Random;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class LeaderboardDisplayController : MonoBehaviour
    {
        public Localize LeaderboardTitle;

        /// <summary>
        /// Inspector pairing of a leaderboard type with its localized title and stat icon; the
        /// first pairing whose type matches the shown leaderboard is the one used.
        /// </summary>
        [System.Serializable]
        private class LeaderboardCustomAssignment
        {
            public LeaderboardType Leaderboard;
            public I2ColoredTermSelector Title;
            public Sprite Icon;
        }

        [SerializeField]
        private List<LeaderboardCustomAssignment> LeaderboardCustomization = new List<LeaderboardCustomAssignment>();
        /// <summary>
        /// Customization last found for the shown leaderboard by InitializeFromLeaderboard;
        /// RefreshPlayerEntry reads its icon, so it stays null until that search has run.
        /// </summary>
        private LeaderboardCustomAssignment CurrentCustomization;

        [Space(15.0f), SerializeField]
        private LeaderboardType _shownLeaderboard = LeaderboardType.YourPos;
        /// <summary>
        /// Setting this, even to the current value, moves the listeners and rebuilds the whole
        /// list.
        /// </summary>
        public LeaderboardType ShownLeaderboard
        {
            get { return _shownLeaderboard; }
            set
            {
                // Unregistering must run before the field changes, because it looks the
                // leaderboard up by _shownLeaderboard; in the other order the old leaderboard
                // would keep calling back into this display.
                UnregisterLeaderboardListeners();
                _shownLeaderboard = value;
                UpdateShownLeaderBoard();
                RegisterLeaderboardListeners();
            }
        }

        public UnityEngine.UI.ScrollRect scroll;

        /// <summary>
        /// Normalized scroll position of the player's row, set by PosInSroll during setData; -1
        /// means the player's row was not reached, and setData then falls back to the top.
        /// </summary>
        private float _posInScrollInLeaderboard = -1.0f;

        public Color ColorOdd;
        public Color ColorEven;
        public Color ColorOwn;

        public Sprite MedalGold;
        public Sprite MedalSilver;
        public Sprite MedalBronze;

        public GameObject EntryPrefab;
        /// <summary>
        /// Row components created by setData; ClearDisplayedEntries destroys them before each
        /// rebuild.
        /// </summary>
        public List<LeaderboardEntryDisplay> _displayedEntries;

        public GameObject LoadingPopUp;
        /// <summary>
        /// The running setData coroutine, kept so a newer rebuild or a server request can stop it
        /// before it adds more rows.
        /// </summary>
        public Coroutine handler;

        // -- Leaderboard --

        [Header("Main Leaderboard")]
        public Button GlobalButton;
        public GameObject GlobalActive;
        public GameObject GlobalNonActive;

        public Button YourPosButton;
        public GameObject YourPosActive;
        public GameObject YourPosNonActive;

        public Button CountryButton;
        public GameObject CountryActive;
        public GameObject CountryNonActive;

        // -- Tournament --

        [Header("Tournament Leaderboard")]
        public Button DailyButton;
        public GameObject DailyInactiveShadow;

        public Button WeeklyButton;
        public GameObject WeeklyInactiveShadow;

        public Button MonthlyButton;
        public GameObject MonthlyInactiveShadow;

        public LeaderboardEntryDisplay PlayerEntryDisplay;
        /// <summary>
        /// Set on each enable so the next setScrollPosition waits 0.2 real-time seconds instead of
        /// one frame.
        /// </summary>
        private bool _firstTime = false;

        private int _numInLeaderBoard;

        /// <summary>
        /// Awake and OnEnable both register; this flag keeps the listeners from being added twice,
        /// and Unregister only removes them while it is set.
        /// </summary>
        private bool _leaderboardListenersRegistered = false;

        /// <summary>
        /// Subscribes to the shown leaderboard's load signal and, only when a player row exists, to
        /// its own-position signal. The flag is set even when GetLeaderboard returns null, so later
        /// calls do nothing until Unregister clears it.
        /// </summary>
        private void RegisterLeaderboardListeners()
        {
            if (!_leaderboardListenersRegistered)
            {
                Assets.Scripts.Playfab.Data.Leaderboard leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
                if (leaderboard != null)
                {
                    leaderboard.SignalOnLoaded.AddListener(OnLeaderboardLoaded);

                    if (PlayerEntryDisplay != null)
                    {
                        leaderboard.SignalOnOwnPositionRefreshed.AddListener(RefreshPlayerEntry);
                    }
                }
                _leaderboardListenersRegistered = true;
            }
        }

        private void UnregisterLeaderboardListeners()
        {
            if (_leaderboardListenersRegistered)
            {
                Assets.Scripts.Playfab.Data.Leaderboard leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
                if (leaderboard != null)
                {
                    leaderboard.SignalOnLoaded.RemoveListener(OnLeaderboardLoaded);

                    if (PlayerEntryDisplay != null)
                    {
                        leaderboard.SignalOnOwnPositionRefreshed.RemoveListener(RefreshPlayerEntry);
                    }
                }
                _leaderboardListenersRegistered = false;
            }
        }

        void Awake()
        {
            RegisterLeaderboardListeners();
        }

        /// <summary>
        /// Tab listeners are added here and removed in OnDisable, so disabling and enabling again
        /// does not stack click handlers; unassigned buttons are skipped.
        /// </summary>
        void OnEnable()
        {
            if (GlobalButton)
            {
                GlobalButton.onClick.AddListener(switchGlobal);
            }

            if (YourPosButton)
            {
                YourPosButton.onClick.AddListener(switchYourPos);
            }

            if (CountryButton)
            {
                CountryButton.onClick.AddListener(switchCountry);
            }


            // -- Tournament --

            if (DailyButton)
            {
                DailyButton.onClick.AddListener(switchTournamentDaily);
            }

            if (WeeklyButton)
            {
                WeeklyButton.onClick.AddListener(switchTournamentWeekly);
            }

            if (MonthlyButton)
            {
                MonthlyButton.onClick.AddListener(switchTournamentMonthly);
            }


            // Marks the next scroll as the first after enabling, so setScrollPosition waits longer
            // before applying it.
            _firstTime = true;
            RegisterLeaderboardListeners();
        }

        void OnDisable()
        {
            if (GlobalButton)
            {
                GlobalButton.onClick.RemoveListener(switchGlobal);
            }

            if (YourPosButton)
            {
                YourPosButton.onClick.RemoveListener(switchYourPos);
            }

            if (CountryButton)
            {
                CountryButton.onClick.RemoveListener(switchCountry);
            }

            // -- Tournament --

            if (DailyButton)
            {
                DailyButton.onClick.RemoveListener(switchTournamentDaily);
            }

            if (WeeklyButton)
            {
                WeeklyButton.onClick.RemoveListener(switchTournamentWeekly);
            }

            if (MonthlyButton)
            {
                MonthlyButton.onClick.RemoveListener(switchTournamentMonthly);
            }

            // Dropping the leaderboard listeners keeps load signals from rebuilding the list while
            // this component is disabled.
            UnregisterLeaderboardListeners();
        }
        
        void switchYourPos()
        {
            ShownLeaderboard = LeaderboardType.YourPos;
        }

        void switchCountry()
        {
            ShownLeaderboard = LeaderboardType.Country;
        }

        void switchGlobal()
		{
            ShownLeaderboard = LeaderboardType.Global;
        }

        void switchTournamentDaily()
        {
            ShownLeaderboard = LeaderboardType.TournamentDaily;
        }

        void switchTournamentWeekly()
        {
            ShownLeaderboard = LeaderboardType.TournamentWeekly;
        }

        void switchTournamentMonthly()
        {
            ShownLeaderboard = LeaderboardType.TournamentMonthly;
        }

        // -- Functions --

        public void UpdateShownLeaderBoard()
        {
            // Restyles every tab for the current type, then rebuilds the rows and refreshes the
            // player row. The selected main tab's button is made non-interactable and its Active
            // object shown; the other tabs stay clickable with their NonActive object shown.
            if (GlobalButton) // -- Main Leaderboard --
            {
                bool _active = ShownLeaderboard == LeaderboardType.Global;

                GlobalButton.interactable = !_active;
                GlobalActive.SetActive(_active);
                GlobalNonActive.SetActive(!_active);
            }

            if (YourPosButton) // -- Main Leaderboard --
            {
                bool _active = ShownLeaderboard == LeaderboardType.YourPos;

                YourPosButton.interactable = !_active;
                YourPosActive.SetActive(_active);
                YourPosNonActive.SetActive(!_active);
            }

            if (CountryButton) // -- Main Leaderboard --
            {
                bool _active = ShownLeaderboard == LeaderboardType.Country;

                CountryButton.interactable = !_active;
                CountryActive.SetActive(_active);
                CountryNonActive.SetActive(!_active);
            }

            // -- Tournament --
            if (DailyButton)
            {
                // Tournament tabs have a single shadow object, shown on every tab that is not
                // selected.
                DailyButton.interactable = ShownLeaderboard != LeaderboardType.TournamentDaily;
                DailyInactiveShadow.SetActive(ShownLeaderboard != LeaderboardType.TournamentDaily);
            }
            if (WeeklyButton)
            {
                WeeklyButton.interactable = ShownLeaderboard != LeaderboardType.TournamentWeekly;
                WeeklyInactiveShadow.SetActive(ShownLeaderboard != LeaderboardType.TournamentWeekly);
            }
            if (MonthlyButton)
            {
                MonthlyButton.interactable = ShownLeaderboard != LeaderboardType.TournamentMonthly;
                MonthlyInactiveShadow.SetActive(ShownLeaderboard != LeaderboardType.TournamentMonthly);
            }

            // This may only start a server request; in that case OnLeaderboardLoaded calls this
            // method again once the data arrives.
            InitializeFromLeaderboard(Leaderboards.Instance.GetLeaderboard(_shownLeaderboard));

            // On YourPos, setData scrolls to the own row once all rows are built.
            if (ShownLeaderboard != LeaderboardType.YourPos)
			{
                // A ScrollRect's vertical normalized position of 1 is the top, so the other
                // leaderboards open at their first rank.
                StartCoroutine(setScrollPosition(1f));
			}
            if (PlayerEntryDisplay != null)
            {
                RefreshPlayerEntry();
            }
        }

        /// <summary>
        /// Applies a normalized vertical position after a delay: 0.2 real-time seconds on the first
        /// scroll after enabling, otherwise one frame. WaitForSecondsRealtime is not affected by
        /// Time.timeScale.
        /// </summary>
        IEnumerator setScrollPosition(float pos)
		{
            if (_firstTime)
			{
                _firstTime = false;
                yield return new WaitForSecondsRealtime(0.2f);
			}
			else
			{
                yield return null;
			}

            scroll.verticalNormalizedPosition = pos;
        }

        /// <summary>
        /// Called by the leaderboard's load signal; rebuilds from the loaded data, then hides the
        /// loading popup.
        /// </summary>
        void OnLeaderboardLoaded()
        {
            UpdateShownLeaderBoard();
            LoadingPopUp.SetActive(false);
        }

        /// <summary>
        /// Fills the separate player row from the leaderboard's OwnEntry. Only on Global, and only
        /// when a previous position is known (LastPlayerPosition not -1), is a rank change passed:
        /// PlayerPosition 7 after LastPlayerPosition 10 gives -3, which the row shows as an up
        /// arrow with 3.
        /// </summary>
        void RefreshPlayerEntry()
        {
            Assets.Scripts.Playfab.Data.Leaderboard data = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
            if (data != null)
            {
                int overridePosition = 0;
                if (_shownLeaderboard == LeaderboardType.Global && global::DorlaVia.Utils.Singleton<PlayfabManager>.Instance.LastPlayerPosition != -1)
                {
                    overridePosition = global::DorlaVia.Utils.Singleton<PlayfabManager>.Instance.PlayerPosition - global::DorlaVia.Utils.Singleton<PlayfabManager>.Instance.LastPlayerPosition;
                }
                PlayerEntryDisplay.Initialize(data.OwnEntry, overridePosition: overridePosition);
            }
            else
            {
                // With no leaderboard, Initialize gets null and returns at once, so the row keeps
                // what it showed before; the icon is still applied below.
                PlayerEntryDisplay.Initialize(null);
            }
            PlayerEntryDisplay.SetIcon(CurrentCustomization?.Icon);
        }

        /// <summary>
        /// Moves the player's row to the index given by OwnEntry.Position when the list holds it
        /// elsewhere. Example: the player's row is at index 4 with Position 4 while
        /// OwnEntry.Position is 2; the row from index 2 moves to index 4 with Position 4, and the
        /// player's row goes to index 2 with Position 2. Nothing happens when OwnEntry is missing
        /// or its position lies outside the list.
        /// </summary>
        void ReorderTiedEntries(Assets.Scripts.Playfab.Data.Leaderboard leaderboard)
        {
            if (leaderboard.OwnEntry is null || leaderboard.OwnEntry.Position < 0 || leaderboard.OwnEntry.Position >= leaderboard.Entries.Count)
            {
                return;
            }

            for (int i = 0; i < leaderboard.Entries.Count; i++)
            {
                var entry = leaderboard.Entries[i];
                if (entry.PlayFabId == PlayfabManager.Instance.PlayfabId)
                {
                    int ownPos = leaderboard.OwnEntry.Position;
                    if (leaderboard.OwnEntry != null && entry.Position != ownPos)
                    {
                        var tmp = leaderboard.Entries[i];
                        // Each moved row's Position is rewritten to its new index, so the rank
                        // that setData derives from Position follows the swap.
                        leaderboard.Entries[i] = leaderboard.Entries[ownPos];
                        leaderboard.Entries[i].Position = i;
                        tmp.Position = ownPos;
                        leaderboard.Entries[ownPos] = tmp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the old rows, then either requests fresh data or starts building rows. A null
        /// leaderboard returns before clearing, leaving the previous rows on screen.
        /// </summary>
        void InitializeFromLeaderboard(Assets.Scripts.Playfab.Data.Leaderboard leaderboard)
        {
            if (leaderboard is null)
            {
                return;
            }

            // ----

            ClearDisplayedEntries();

            if (LoadingPopUp != null)
            {
                // The popup stays up until OnLeaderboardLoaded hides it.
                LoadingPopUp.SetActive(!leaderboard.IsLoadedAndRecent);
            }

            if (!leaderboard.IsLoadedAndRecent)
            {
                // Data not loaded in cache, request update from server
                if (handler != null)
                {
                    // Stops a half-finished build from an earlier call; ClearDisplayedEntries has
                    // already destroyed the rows it made.
                    StopCoroutine(handler);
                }
                leaderboard.UpdateFromServer();
                return;
            }

            // Check for tied positions, otherwise position would be picked by alphabetical order
            ReorderTiedEntries(leaderboard);

            // ----

            Sprite statisticIcon = null;
            // Only search for the customization if we actually need it
            if (LeaderboardTitle != null || (PlayerEntryDisplay != null && PlayerEntryDisplay.CrownsImage != null))
            {
                // Find returns the first matching assignment, or null when none matches the shown
                // type.
                CurrentCustomization = LeaderboardCustomization.Find((a) => a.Leaderboard == _shownLeaderboard);
                statisticIcon = CurrentCustomization?.Icon;
                if (LeaderboardTitle != null)
                {
                    // Without a customization or a title, the term is cleared.
                    LeaderboardTitle.Term = CurrentCustomization != null && CurrentCustomization.Title != null ? CurrentCustomization.Title.Term : "";
                }
            }

            if (handler != null)
            {
                StopCoroutine(handler);
            }
            // Stopping the previous build first keeps two coroutines from adding rows to the same
            // list.
            handler = StartCoroutine(setData(leaderboard));
        }

        /// <summary>
        /// Builds one row per entry in list order. The rank comes from entry.Position + 1, so
        /// Position 0 shows rank 1 with the gold medal, 1 silver and 2 bronze. Backgrounds
        /// alternate by index, with ColorOdd at even indexes, starting with the first row. The
        /// player's row instead gets ColorOwn, a rank-change value on Global and YourPos, and sets
        /// the scroll target.
        /// </summary>
        IEnumerator setData(Assets.Scripts.Playfab.Data.Leaderboard leaderboard)
        {
            _posInScrollInLeaderboard = -1.0f;
            for (int i = 0; i < leaderboard.Entries.Count; i++)
            {
                var entry = leaderboard.Entries[i];
                int position = leaderboard.Entries[i].Position + 1;
                int overridePosition = 0;

                GameObject go = Instantiate(EntryPrefab, transform, false);
                LeaderboardEntryDisplay entryDisplay = go.GetComponent<LeaderboardEntryDisplay>();
                _displayedEntries.Add(entryDisplay);

                Color bgColor = i % 2 == 0 ? ColorOdd : ColorEven;

                if (entry.PlayFabId == PlayfabManager.Instance.PlayfabId)
                {
                    bgColor = ColorOwn;

                    if (_shownLeaderboard == LeaderboardType.Global || _shownLeaderboard == LeaderboardType.YourPos)
                    {
                        // Example: LastPlayerPosition 10 and PlayerPosition 12 give 2, which the
                        // entry shows as a down arrow.
                        overridePosition = PlayfabManager.Instance.LastPlayerPosition != -1 ? PlayfabManager.Instance.PlayerPosition - PlayfabManager.Instance.LastPlayerPosition : 0;
                    }

                    // The player's index, with a margin of five rows, decides where the view
                    // lands; see PosInSroll.
                    PosInSroll(i, leaderboard.Entries.Count, 5);
                }

                Sprite medal = null;
                switch (position)
                {
                    case 1:
                        medal = MedalGold;
                        break;
                    case 2:
                        medal = MedalSilver;
                        break;
                    case 3:
                        medal = MedalBronze;
                        break;
                }

                // Looked up again for every row; this local hides the field of the same name and
                // does not update it.
                LeaderboardCustomAssignment CurrentCustomization = LeaderboardCustomization.Find((a) => a.Leaderboard == _shownLeaderboard);
                Sprite statisticIcon = CurrentCustomization?.Icon;

                if (entryDisplay)
                {
                    entryDisplay.Initialize(entry, backgroundColor: bgColor, positionBg: medal, overridePosition: overridePosition);
                    entryDisplay.SetIcon(statisticIcon);
                }
                // Yields after every even index (0, 2, 4, ...), so rows are created about two per
                // frame rather than all in one frame.
                if (i % 2 == 0)
                {
                    yield return null;
                }
            }

            // The YourPos scroll can only run after the loop, because the player's position is
            // known only once their row is reached.
            if (_shownLeaderboard == LeaderboardType.YourPos)
            {
                StartCoroutine(setScrollPosition(_posInScrollInLeaderboard >= 0f ? _posInScrollInLeaderboard : 1f));
            }
        }

        /// <summary>
        /// Creates the list if it is missing, destroys every row object still alive, then empties
        /// the list. Unity's overloaded != treats destroyed objects as null, so rows already
        /// destroyed elsewhere are skipped.
        /// </summary>
        void ClearDisplayedEntries()
        {
            if (_displayedEntries == null)
            {
                _displayedEntries = new List<LeaderboardEntryDisplay>();
            }
            for (int i = 0; i < _displayedEntries.Count; i++)
            {
                if (_displayedEntries[i] != null)
                {
                    Destroy(_displayedEntries[i].gameObject);
                }
            }
            _displayedEntries.Clear();
        }

        /// <summary>
        /// Maps a row index to a normalized scroll position, where 1 is the top and 0 the bottom.
        /// Rows within offset of either end snap to that end; other rows use 1 - pos/max. With max
        /// 50 and offset 5: index 2 gives 1, index 46 gives 0 (46 + 5 ≥ 49), and index 20 gives 1 -
        /// 20/50 = 0.6.
        /// </summary>
        void PosInSroll(int pos, int max, int offset)
		{
			if (pos + offset >= max - 1)
			{
                _posInScrollInLeaderboard = 0f;
            }
			else if (pos - offset <= 0)
			{
                _posInScrollInLeaderboard = 1f;
            }
			else
			{
                _posInScrollInLeaderboard = Mathf.Clamp(1f - ((float)pos / (float)max), 0f, 1f);
			}
		}

        /// <summary>
        /// Editor context-menu action that pre-creates 100 inactive rows named with zero-padded
        /// indexes, so index 7 becomes Entry0007 and index 42 becomes Entry0042. An instance whose
        /// prefab has no LeaderboardEntryDisplay is destroyed at once.
        /// </summary>
        [ContextMenu("Generate")]
        public void GenerateEntrys()
        {
            if (_displayedEntries == null)
            {
                _displayedEntries = new List<LeaderboardEntryDisplay>();
            }
            else if (_displayedEntries.Count > 0)
            {
                for (int i = 0; i < _displayedEntries.Count; i++)
                {
                    Destroy(_displayedEntries[i].gameObject);
                }
            }
            for (int i = 0; i < 100; i++)
            {
                GameObject go = Instantiate(EntryPrefab, transform, false);

                LeaderboardEntryDisplay entryDisplay = go.GetComponent<LeaderboardEntryDisplay>();
                if (entryDisplay)
                {
                    entryDisplay.gameObject.SetActive(false);
                    string num = i.ToString();
                    entryDisplay.gameObject.name = "Entry" + (i < 10? "000" : i < 100? "00" : i < 1000 ? "0" : "")+ num;
                    _displayedEntries.Add(entryDisplay);
                }
                else
                {
                    Destroy(go);
                }
            }
        }
    }
}
