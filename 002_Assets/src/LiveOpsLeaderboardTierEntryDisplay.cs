/*
 * One expandable tier row of the live-ops leaderboard, showing the tier number, its place range
 * and its rewards. When opened, it lists the pooled player rows whose place falls in the range.
 * Initialize reads the tier bounds from the final rewards, stores the shared click signal, and
 * opens the row at once if the local player's place is inside it. Opening dispatches this row on
 * the shared signal so other open rows close. A coroutine then spawns player rows and grows the
 * layout height up to a cap. Clicking again, or a null dispatch, closes the row and despawns its
 * player rows.
 */
using System.Collections;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LiveOpsLeaderboardTierEntryDisplay : MonoBehaviour
{
    public LiveOpsRewardDisplay RewardDisplay;
    public TextMeshProUGUI TierNumber;
    public TextMeshProUGUI TierPositions;
    public Button ClickButton;
    
    public RectTransform Content;
    public LayoutElement Layout;
    public RectTransform LbContent;
    public ContentSizeFitter Fitter;

    public Image TierBg;
    public Color normalTier;
    public Color playerTier;

    public Image TierNumberBg;
    public Sprite normalTierNumber;
    public Sprite goldTierNumber;
    public Sprite silverTierNumber;
    public Sprite bronzeTierNumber;
    
    /// <summary>
    /// Set through OnTierClicked, whose setter also subscribes TierClicked.
    /// </summary>
    private strange.extensions.signal.impl.Signal<LiveOpsLeaderboardTierEntryDisplay> _onTierClicked;
    

    private  List<Transform> _items = new List<Transform>();
    
    private bool _activated = false;

    /// <summary>
    /// _curPts is the last place of this tier and _prevPts the last place of the previous one, or
    /// -1 for the first tier.
    /// </summary>
    private int _curPts = -1; 
    private int _prevPts = -1; 

    [SerializeField]
    private float _spacing = 4;
    [SerializeField]
    private float _maxScrollHeight = 400;
    [SerializeField]
    private float _itemsOffset = -10;
    /// <summary>
    /// Height used as the starting minimum when expanding; collapsing restores it minus
    /// _itemsOffset.
    /// </summary>
    private float _LayoutDefHeight;

    private Coroutine _handler;

    private Leaderboard _lb;

    public bool IsActivated
    {
        get => _activated;
    }

    public int TierNum
    {
        get { return _curPts; }
    }

    public strange.extensions.signal.impl.Signal<LiveOpsLeaderboardTierEntryDisplay> OnTierClicked
    {
        get
        {
            return  _onTierClicked;
        }
        set
        {
            _onTierClicked = value;
            // Each assignment subscribes TierClicked; OnDisable removes it.
            _onTierClicked.AddListener(TierClicked);
        }
    }
    
    public void OnEnable()
    {
        if (ClickButton != null)
        {
            ClickButton.onClick.AddListener(OnClicked);
        }
    }

    public void OnDisable()
    {
        if (ClickButton != null)
        {
            ClickButton.onClick.RemoveListener(OnClicked);
        }

        if(OnTierClicked != null)
            OnTierClicked.RemoveListener(TierClicked);
    }

    private void OnClicked()
    {
        SetupItems();
    }

    /// <summary>
    /// Null closes this row if open, another row's dispatch closes this one if open, and this row's
    /// own dispatch is ignored.
    /// </summary>
    public void TierClicked(LiveOpsLeaderboardTierEntryDisplay item)
    {
        if (item == null)
        {
            if (_activated)
            {
                SetupItems();
            }
        }
        else
        {
            if (item != this)
            {
                if (_activated)
                    SetupItems();
            }
        }
    }
    
    public void Initialize(Leaderboard lb, LiveOpsRewardEntry entry, strange.extensions.signal.impl.Signal<LiveOpsLeaderboardTierEntryDisplay> SignalOnTierClicked, int curTierNum, int prevTierNum, Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0)
    {
        _lb = lb;
        OnTierClicked = SignalOnTierClicked;
        
        // Tier numbers are zero-based indexes into FinalRewards, whose Points become the place
        // bounds.
        _curPts = LiveOpsManager.Instance.LiveOpsRewards.FinalRewards[curTierNum].Points;
        
        _prevPts = -1;
        if(prevTierNum >= 0)
            _prevPts = LiveOpsManager.Instance.LiveOpsRewards.FinalRewards[prevTierNum].Points;

        // With minHeight 100 and _itemsOffset -10 this is 90; SetTierItems starts from 90 and
        // collapsing restores 100.
        _LayoutDefHeight = Layout.minHeight + _itemsOffset;
        TierNumber.text = (curTierNum+1).ToString();
        
        SetupTierPositions(_curPts, _prevPts);
        // entry.Points == 1 holds only for a tier ending at first place.
        RewardDisplay.SetupRewards(entry.Rewards, entry.Points == 1);
        SetupTier((curTierNum+1), IsMyTier(_curPts, _prevPts));

        if (IsMyTier(_curPts, _prevPts))
            SetupItems();
    }

    private void SetupTier(int tier, bool isPlayerTier)
    {
        // Tiers 1 to 3 get the gold, silver and bronze number sprites; every other tier gets the
        // normal one.
        switch (tier)
        {
            case 1: 
                TierNumberBg.sprite = goldTierNumber;
                break;
            case 2:
                TierNumberBg.sprite = silverTierNumber;
                break;
            case 3:
                TierNumberBg.sprite = bronzeTierNumber;
                break;
            default:
                TierNumberBg.sprite = normalTierNumber;
                break;
        }
        
        TierBg.color = isPlayerTier ? playerTier : normalTier;
    }

    private void SetupItems()
    {
        if (!_activated)
        {
            // Dispatched while _activated is still false, so other open rows close and the display
            // controller scrolls to this tier.
            _onTierClicked.Dispatch(this);
            
            if (_handler != null)
                StopCoroutine(_handler);
            _handler = StartCoroutine(SetTierItems());
        }
        else
        {
            // Collapsing sets the list height to zero and the row back to its original minimum
            // height before the items are despawned.
            LbContent.sizeDelta = new Vector2(LbContent.rect.width, 0);
            Layout.minHeight = _LayoutDefHeight - _itemsOffset;

            _activated = false;
            if (_handler != null)
                StopCoroutine(_handler);
            _handler = StartCoroutine(RemoveTierItems());
        }
    }

    private bool IsMyTier(int curPts, int prevPts)
    {
        // The player's one-based place must be above the previous bound and at most the current
        // one; with bounds 3 and 10, places 4 to 10 match.
        return _lb != null && _lb.OwnEntry != null && _lb.OwnEntry.Position+1 > prevPts && _lb.OwnEntry.Position+1 <= curPts;
    }

    private void SetupTierPositions( int curPts, int prevPts)
    {
        string setupString = "#";
        // A range prefix is added only when the tier spans more than one place and has a previous
        // tier. Bounds 1 and 3 give "#2-3", and bounds 3 and 4 give "#4".
        setupString += ((curPts - (prevPts) != 1) && prevPts != -1 ) ? (prevPts+1).ToString() + "-" : "";
        setupString += curPts.ToString();
        
        TierPositions.text = setupString;
    }

    public IEnumerator RemoveTierItems()
    {
        foreach (Transform t in _items)
        {
            DespawnLeaderboardItem(t);
        }

        yield return null;

        _items.Clear();
    }

    public IEnumerator SetTierItems()
    {
        Layout.minHeight = _LayoutDefHeight;

        float height = 0;
        
        int prevPoints;
        
        // Lower place bound of the listed range: a first tier or a single-place tier lists only
        // its last place, and otherwise listing starts one past the previous bound (bounds 3 and
        // 10 list places 4 to 10).
        if(_prevPts == -1 || _curPts - _prevPts == 1)
            prevPoints = _curPts;
        else
            prevPoints = _prevPts + 1;

        // add leaderboard entries
        for (int i = 0; i < _lb.Entries.Count; i++)
        {
            // Set inside the loop, so the row only counts as open when the leaderboard has at
            // least one entry.
            _activated = true;
            
            PlayerLeaderboardEntry entry = _lb.Entries[i];

            if (entry.Position + 1 >= prevPoints && entry.Position + 1 <= _curPts)
            {
                Transform item = SpawnLeaderboardItem();
                _items.Add(item);
                item.GetComponent<LeaderboardEntryDisplay>().Initialize(entry);

                // Height grows only while it is at or below _maxScrollHeight, and later items are
                // still spawned. With 40-high items, spacing 4 and a cap of 400, the tenth item
                // brings the height to 440 and growth stops there.
                if (height <= _maxScrollHeight)
                {
                    height += ((RectTransform)item).rect.height + _spacing;
                    LbContent.sizeDelta = new Vector2(LbContent.rect.width, height);
                    Layout.minHeight += ((RectTransform)item).rect.height + _spacing;
                }
            }
        }

        yield return null;
    }
    
    private Transform SpawnLeaderboardItem()
    {
        // Player rows are parented under Content, unlike tier rows.
        return Singleton<SpawnPoolManager>.Instance.LeaderboardPool.
            Spawn(Singleton<SpawnPoolManager>.Instance.LeaderboardPool.prefabs["LiveOpsLeaderboardPlayerEntry"], Content.transform);
    }

    private void DespawnLeaderboardItem(Transform item)
    {
        Singleton<SpawnPoolManager>.Instance.LeaderboardPool.Despawn(item,
            Singleton<SpawnPoolManager>.Instance.LeaderboardPool.transform);
    }
}
