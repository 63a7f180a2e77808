/*
 * Builds a leaderboard view split into reward tiers. It takes the leaderboard of the chosen type.
 * If that data is not loaded and recent, it shows a loading overlay, asks the server, and redraws
 * when the leaderboard's loaded signal fires. With fresh data it moves the player's own entry to
 * its reported position. A coroutine then spawns one pooled tier row for each reward tier the
 * entry count reaches, and fills a bar with the player's tier, place and rewards. Tier rows share
 * one click signal, which scrolls to an opening tier and closes rows before RemoveItems despawns
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.Windows.Infos;
using DG.Tweening;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LiveOpsLeaderboardDisplayController : MonoBehaviour
{
    public Localize LeaderboardTitle;
    
    public TextMeshProUGUI BarTier;
    public GameObject BarGO;
    public TextMeshProUGUI BarPosition;
    public LiveOpsRewardDisplay BarRewards;
    
    public ScrollRect Scroller;
    
    /// <summary>
    /// Guards only the loaded-signal listener; the tier click listener is added and removed outside
    /// this guard.
    /// </summary>
    private bool _leaderboardListenersRegistered;

    [SerializeField]
    private LeaderboardType _shownLeaderboard = LeaderboardType.YourPos;
    private bool _barIsSet;

    private List<Transform> _items = new List<Transform>();
    public Coroutine handler;

    /// <summary>
    /// Handed to every spawned tier row through Initialize. A row dispatches itself on it when
    /// opening, and a dispatch of null closes all rows.
    /// </summary>
    private strange.extensions.signal.impl.Signal<LiveOpsLeaderboardTierEntryDisplay> onTierClicked = new strange.extensions.signal.impl.Signal<LiveOpsLeaderboardTierEntryDisplay>();

    public LeaderboardType ShownLeaderboard
    {
        get { return _shownLeaderboard; }
        // Listeners are removed before the type changes so the removal targets the old
        // leaderboard, then the view is redrawn and listeners are added for the new one.
        set { UnregisterLeaderboardListeners(); _shownLeaderboard = value; UpdateShownLeaderBoard(); RegisterLeaderboardListeners(); }
    }

    private void RegisterLeaderboardListeners()
    {
        if (!_leaderboardListenersRegistered)
        {
            Leaderboard lb = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);

            // With no leaderboard of this type, no load listener is added but the flag is still
            // set, so later calls skip this block until unregistered.
            if(lb != null)
                lb.SignalOnLoaded.AddListener(OnLeaderboardLoaded);

            _leaderboardListenersRegistered = true;
        }

        onTierClicked.AddListener(ClickedOnTier);
    }

    private void UnregisterLeaderboardListeners()
    {
        if (_leaderboardListenersRegistered)
        {
            Leaderboard lb = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
            if (lb != null)
                lb.SignalOnLoaded.RemoveListener(OnLeaderboardLoaded);

            _leaderboardListenersRegistered = false;
        }

        onTierClicked.RemoveListener(ClickedOnTier);
    }
    
    private void RefreshPlayerEntry()
    {
        Leaderboard leaderboard = Leaderboards.Instance.GetLeaderboard(_shownLeaderboard);
        
        if (leaderboard != null && ShownLeaderboard == LeaderboardType.Global && PlayfabManager.Instance.LastPlayerPosition != -1)
        {
            int position = PlayfabManager.Instance.PlayerPosition;
            int lastPosition = PlayfabManager.Instance.LastPlayerPosition;
        }
    }

    // callback
    private void OnLeaderboardLoaded()
    {
        // Fired by the leaderboard's loaded signal after UpdateFromServer; redraws with the new
        // data, then hides the overlay shown by InitializeFromLeaderboard.
        UpdateShownLeaderBoard();
        this.HideLoadingOverlay();
    }
    void Start()
    {
    }

    private void Awake()
    {
        RegisterLeaderboardListeners();
    }

    private void OnDestroy()
    {
        UnregisterLeaderboardListeners();
    }

    public void UpdateShownLeaderBoard()
    {
        InitializeFromLeaderboard(Leaderboards.Instance.GetLeaderboard(_shownLeaderboard));
    }

    private void InitializeFromLeaderboard(Leaderboard leaderboard)
    {
        if (leaderboard == null)
            return;
        
        // Stale or unloaded data shows the overlay and requests a refresh instead of drawing;
        // drawing resumes in OnLeaderboardLoaded.
        if (!leaderboard.IsLoadedAndRecent)
            this.ShowLoadingOverlay();

        if (!leaderboard.IsLoadedAndRecent)
        {
            leaderboard.UpdateFromServer(); 
            return;
        }

        // Runs before setData, which reads OwnEntry.Position against the entry list.
        ReorderTiedEntries(leaderboard);

        // Only one coroutine runs through handler at a time, so a new draw stops any running draw
        // or a RemoveTiers run started by RemoveItems.
        if (handler != null)
        {
            StopCoroutine(handler);
        }
        handler = StartCoroutine(setData(leaderboard));
    }

    private void SetupBar(LiveOpsRewardEntry reward, int tier, int playerPosition)
    {
        _barIsSet = true;

        // Tier 0 means no reward tier contains the player, shown as a dash.
        if(tier != 0)
            BarTier.text = tier.ToString();
        else
            BarTier.text = "-";
        
        BarPosition.text = "#" + playerPosition.ToString();
        
        // reward is null when no tier matched; the second argument is true only for first place.
        BarRewards.SetupRewards(reward?.Rewards, playerPosition == 1);
    }

    private IEnumerator setData(Leaderboard leaderboard)
    {
        yield return new WaitForEndOfFrame();

        _barIsSet = false;

        // Each reward's Points is used as the last place of its tier, and the previous reward's
        // Points as the place just before it starts. With Points 1, 3, 10 and a zero-based own
        // Position of 4, place 5 satisfies 3 < 5 <= 10, so the bar shows tier 3 and #5.
        for (int i = 0; i < LiveOpsManager.Instance.LiveOpsRewards.FinalRewards.Count; i++)
        {
            LiveOpsRewardEntry rank = LiveOpsManager.Instance.LiveOpsRewards.FinalRewards[i];

            int prevPoints = 0;

            if (i > 0)
            {
                prevPoints = LiveOpsManager.Instance.LiveOpsRewards.FinalRewards[i-1].Points;
            }

            // A tier row is spawned only when there are more entries than the previous tier's last
            // place. With 5 entries, a tier starting after place 3 is shown and one starting after
            // place 10 is not.
            if (leaderboard.Entries.Count >= prevPoints + 1)
            {
                // add own position bar
                if (prevPoints < leaderboard.OwnEntry.Position+1 && rank.Points >= leaderboard.OwnEntry.Position+1)
                {
                    SetupBar(rank, i+1, leaderboard.OwnEntry.Position+1);
                }

                Transform item = SpawnLeaderboardTier();
                _items.Add(item);
                // For the first tier i - 1 is -1, which the row treats as having no previous tier.
                item.GetComponent<LiveOpsLeaderboardTierEntryDisplay>().Initialize(leaderboard, rank, onTierClicked, i, i-1);
            }
        }

        // no tiers, only set own position
        if (!_barIsSet)
        {
            // Also reached when tiers exist but none contains the player's place; the bar then
            // shows a dash and no rewards.
            SetupBar(null, 0, leaderboard.OwnEntry.Position + 1);
        }
        
        yield return null;
    }

    public void RemoveItems()
    {
        if (handler != null)
        {
            StopCoroutine(handler);
        }
        // Removal shares handler with drawing, so clearing cancels a pending draw and a later draw
        // cancels a pending clear.
        handler = StartCoroutine(RemoveTiers());
    }

    private void ClickedOnTier(LiveOpsLeaderboardTierEntryDisplay obj)
    {
        // Ignores the null sent by RemoveTiers and only scrolls when a row is opening, because an
        // opening row dispatches before it sets itself activated.
        if(obj != null)
            if (Scroller && !obj.IsActivated)
                StartCoroutine(UpdatePos(obj.TierNum));
    }

    private IEnumerator UpdatePos(int pos)
    {
        yield return null;
        
        // pos is the tier's last place, not its index: a tier ending at place 10 scrolls to the
        // top, one ending at 25 to the middle, and from 30 on to the bottom.
        if (pos < 11)
        {
            Scroller.verticalNormalizedPosition = 1;
        }
        else if (pos < 30)
        {
            Scroller.verticalNormalizedPosition = 0.5f;
        }
        else
        {
            Scroller.verticalNormalizedPosition = 0;
        }
    }
    
    private IEnumerator RemoveTiers()
    {
        // Null makes every open tier row close and despawn its player rows before the tier rows
        // themselves go back to the pool.
        onTierClicked.Dispatch(null);
        foreach (Transform t in _items)
        {
            DespawnLeaderboardTier(t);
        }

        yield return null;

        _items.Clear();
    }

    private Transform SpawnLeaderboardTier()
    {
        // Tier rows come from the shared leaderboard pool by prefab name and are parented to this
        // object.
        return Singleton<SpawnPoolManager>.Instance.LeaderboardPool.
            Spawn(Singleton<SpawnPoolManager>.Instance.LeaderboardPool.prefabs["LiveOpsLeaderboardTierEntry"], transform);
    }

    private void DespawnLeaderboardTier(Transform item)
    {
        Singleton<SpawnPoolManager>.Instance.LeaderboardPool.Despawn(item,
            Singleton<SpawnPoolManager>.Instance.LeaderboardPool.transform);
    }

    /// <summary>
    /// Swaps the entry whose PlayFabId matches the local player into index OwnEntry.Position and
    /// renumbers both entries. If the player's entry sits at index 2 with Position 2 and
    /// OwnEntry.Position is 0, the entry at index 0 moves to index 2 with Position 2, and the
    /// player's entry goes to index 0 with Position 0.
    /// </summary>
    private void ReorderTiedEntries(Leaderboard leaderboard)
    {
        // OwnEntry.Position is used as an index below, so the method returns when there is no own
        // entry or the position is outside the list.
        if (leaderboard.OwnEntry == null || leaderboard.OwnEntry.Position < 0 ||
            leaderboard.OwnEntry.Position >= leaderboard.Entries.Count)
        {
            return;
        }

        for (int i = 0; i < leaderboard.Entries.Count; i++)
        {
            PlayerLeaderboardEntry entry = leaderboard.Entries[i];

            if (entry.PlayFabId == Singleton<PlayfabManager>.Instance.PlayfabId)
            {
                var ownPosition = leaderboard.OwnEntry.Position;
                if (leaderboard.OwnEntry != null && entry.Position != ownPosition)
                {
                    PlayerLeaderboardEntry tempPosEntry = leaderboard.Entries[i];

                    leaderboard.Entries[i] = leaderboard.Entries[ownPosition];
                    leaderboard.Entries[i].Position = i;

                    tempPosEntry.Position = ownPosition;
                    leaderboard.Entries[ownPosition] = tempPosEntry;
                    return;
                }
            }
        }
    }
}
