/*
 * Keeps a player profile panel in sync with player data from PlayfabManager and ClanPlayFab: name,
 * level, XP progress bar, clan badge and clan name. On enable it refreshes every part and
 * subscribes to the name, level and XP signals, and on disable it unsubscribes. AddXP applies
 * experience to the player at once and spawns a flying XP effect when one is set up. A coroutine
 * then fills the bar once per level gained, waiting on each level-up window, and finally eases it
 * to the current progress. While that runs, _xpAnimationRunning makes the signal handlers skip
 * their updates, so the animated bar and level label are not overwritten.
 */
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



    public class ProfileDisplay : MonoBehaviour
    {
        [Space(10)]
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI LevelNumber;

        public Image ProgressFill;
        public Image ProgressFillAdditional;
        public GameObject XPFly;
        public BadgeShow Badge;

        public TextMeshProUGUI ClanName;

        /// <summary>
        /// Set in AddXP before XP is added and cleared at the end of AddinProgressAnimation.
        /// </summary>
        private bool _xpAnimationRunning = false;

        /// <summary>
        /// Prevents adding the listeners twice and removing listeners that were never added.
        /// </summary>
        private bool _bListenerRegistered = false;
        /// <summary>
        /// Recorded before XP is added so the coroutine can subtract it from the new level to count
        /// levels gained.
        /// </summary>
        private int _levelBeforeAnim;
        private float _progressBeforeAnim;

        /// <summary>
        /// True while a PlayerLevelUp window is open; the coroutine yields every frame until
        /// OnCloseLevelUp clears it.
        /// </summary>
        private bool _openedLevelUp = false;

        private void OnEnable()
        {
            UpdateAll();
            Subscribe();
        }

        private void OnDisable()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            if (!_bListenerRegistered)
            {
                _bListenerRegistered = true;
                PlayfabManager.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
                PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(UpdateLevel);
                PlayfabManager.Instance.Player.SignalOnXPChanged.AddListener(UpdateProgress);
            }
        }

        private void Unsubscribe()
        {
            if (_bListenerRegistered)
            {
                _bListenerRegistered = false;
                // When the instance is null, listener removal is skipped, but the flag is still
                // cleared so a later enable subscribes again.
                if (PlayfabManager.Instance != null)
                {
                    PlayfabManager.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
                    PlayfabManager.Instance.Player.SignalOnLevelChanged.RemoveListener(UpdateLevel);
                    PlayfabManager.Instance.Player.SignalOnXPChanged.RemoveListener(UpdateProgress);
                }
            }

        }

        private void UpdateAll()
        {
            UpdateName();
            UpdateProgress();
            UpdateLevel();
            UpdateClan();
        }

        private void UpdateClan()
        {
            // These defaults apply when there is no clan or its ID is empty: the badge is set up
            // from -1 and the clan label is hidden.
            int flagData = -1;
            string clanName = string.Empty;
            if (Assets.Scripts.Playfab.ClanPlayFab.Instance.Clan != null && Assets.Scripts.Playfab.ClanPlayFab.Instance.Clan.ClanID != string.Empty)
            {
                flagData = Assets.Scripts.Playfab.ClanPlayFab.Instance.Clan.FlagData;
                clanName = Assets.Scripts.Playfab.ClanPlayFab.Instance.Clan.ClanName;
            }
            if (Badge)
            {
                Badge.SetupFlagFromHash(flagData);
            }
            if (ClanName)
            {
                if (clanName != string.Empty)
                {
                    ClanName.gameObject.SetActive(true);
                    ClanName.text = clanName;
                }
                else
                {
                    ClanName.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The int parameter is ignored; it lets the method serve as the XP signal listener and
        /// still be called without an argument.
        /// </summary>
        private void UpdateProgress(int obj = -1)
        {
            if (ProgressFill && !_xpAnimationRunning)
                ProgressFill.fillAmount = PlayfabManager.Instance.Player.GetProgressInLevel();
        }

        private void UpdateLevel()
        {
            if (_xpAnimationRunning)
                return;
            if (LevelNumber)
            {
                LevelNumber.text = PlayfabManager.Instance.Player.Level.ToString();
            }
        }

        private void CheckLevelUp()
        {
            int FirstUnsubscribeLevel = PlayfabManager.Instance.Player.FirstUnsubscribeLevel();
            // Only a result other than -1 opens the level-up window, with that result passed to
            // it.
            if (FirstUnsubscribeLevel != -1)
            {
                WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerLevelUp, FirstUnsubscribeLevel, OnCloseLevelUp);
                _openedLevelUp = true;
            }
        }

        private void OnCloseLevelUp(WindowReturnData windowReturnData)
        {
            _openedLevelUp = false;
        }

        /// <summary>
        /// Overload with the int signature the level signal needs; it forwards to the parameterless
        /// version.
        /// </summary>
        private void UpdateLevel(int obj)
        {
            UpdateLevel();
        }

        private void UpdateName()
        {
            if (NameText)
            {
                NameText.text = PlayfabManager.Instance.PlayerName;
            }
        }

        public void AddXP(int amount, Vector3 startPosition)
        {
            if (XPFly)
            {

                var fly = Instantiate(XPFly, WindowManager.Instance.TopUI); // spawn it top ui canvas instead of level up text
                XPFlyAnimation anim = fly.GetComponent<XPFlyAnimation>();

                if (anim)
                {
                    // Set before XP is added, so level or XP signals raised by the change do not
                    // touch the bar or label.
                    _xpAnimationRunning = true;
                    // When the fly animation completes, it calls FinishedAnimationXP, which starts
                    // the bar animation.
                    anim.Initialize(amount, startPosition, LevelNumber.GetComponent<RectTransform>().position, FinishedAnimationXP);

                    // preparation for level up animation
                    _levelBeforeAnim = PlayfabManager.Instance.Player.Level;
                    PlayfabManager.Instance.Player.XP += amount; // this will increase levels

                    anim.transform.SetAsLastSibling();  //move on top
                    anim.transform.localPosition = Vector3.zero;

                    _progressBeforeAnim = ProgressFill.fillAmount;
                }
                else
                {
                    // Without an XPFlyAnimation component, the clone is destroyed and XP is
                    // applied as usual, going straight to the bar animation.
                    Destroy(fly.gameObject);
                    _xpAnimationRunning = true;
                    _levelBeforeAnim = PlayfabManager.Instance.Player.Level;
                    PlayfabManager.Instance.Player.XP += amount; // this will increase levels
                    FinishedAnimationXP();
                }
            }
            else
            {
                _xpAnimationRunning = true;
                _levelBeforeAnim = PlayfabManager.Instance.Player.Level;
                PlayfabManager.Instance.Player.XP += amount; // this will increase levels
                FinishedAnimationXP();
            }


        }

        private void FinishedAnimationXP()
        {
            StartCoroutine(AddinProgressAnimation());
        }

        private IEnumerator AddinProgressAnimation()
        {
            // For example, level 4 before and 6 now gives two full-bar cycles before easing to the
            // current progress.
            int levelsGained = PlayfabManager.Instance.Player.Level - _levelBeforeAnim;
            float actualprogress = PlayfabManager.Instance.Player.GetProgressInLevel();

            float helpTime = 0f;

            // The additional fill shows the target ahead of the main bar: full during each level
            // cycle, then the final progress.
            if (ProgressFillAdditional)
                ProgressFillAdditional.gameObject.SetActive(true);

            while (levelsGained > 0)
            {

                if (ProgressFillAdditional)
                    ProgressFillAdditional.fillAmount = 1f;

                float beforeFill = ProgressFill.fillAmount;
                helpTime = 0f;
                // Each fill takes about one second, since helpTime adds up frame time until it
                // passes 1.
                while (helpTime <= 1f)
                {
                    helpTime += Time.deltaTime;
                    ProgressFill.fillAmount = Mathf.Lerp(beforeFill, 1, helpTime);
                    yield return null;
                }
                CheckLevelUp();
                while (_openedLevelUp)
                {
                    yield return null;
                }

                ProgressFill.fillAmount = 0f;
                //level a progress se videli responzivne uz driv
                levelsGained--;
                // The label counts up one level per cycle: with Level 6 and two levels gained, it
                // shows 5 after the first cycle and 6 after the second.
                LevelNumber.text = (PlayfabManager.Instance.Player.Level - levelsGained).ToString();
            }
            if (ProgressFillAdditional)
                ProgressFillAdditional.fillAmount = actualprogress;

            float beforeProgress = ProgressFill.fillAmount;
            helpTime = 0f;
            while (helpTime <= 1f)
            {
                helpTime += Time.deltaTime;
                ProgressFill.fillAmount = Mathf.Lerp(beforeProgress, actualprogress, helpTime);
                yield return null;
            }

            if (ProgressFillAdditional)
                ProgressFillAdditional.gameObject.SetActive(false);

            // Clearing the flag and then refreshing picks up any change whose signal was skipped
            // during the animation. The final CheckLevelUp also covers the case where no level was
            // gained.
            _xpAnimationRunning = false;
            UpdateProgress();
            UpdateLevel();
            CheckLevelUp();
        }
    }
