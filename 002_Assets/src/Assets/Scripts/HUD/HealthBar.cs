using System.Collections;
using Assets.Scripts.Objects.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.HUD
{
    /// <summary>
    /// Drives the player's health HUD from `PlayerController` events: a main fill bar, a trailing
    /// bar that drains after damage, an addition bar for the missing portion, one cell per 125 max
    /// HP, a level label and a dead animation flag. Listeners are subscribed in both OnEnable and
    /// Start, guarded by a flag so they attach once, and removed in OnDisable. Both trailing bars
    /// animate in coroutines using unscaled time, so they keep moving when the time scale changes.
    /// </summary>
    public class HealthBar : MonoBehaviour
    {
        public PlayerController Player;
        [SerializeField] private Animator _animator;
        /// <summary>
        /// Hit points represented by one cell in the cell row; see `SetCellsForMaxHealth`.
        /// </summary>
        private const float cellHpValue = 125f;

        public GameObject CellPrefab;
        public Transform CellsParent;
        public AbilityEffectPopUp AbilityEffectPopUp;
        public float verticalOffset = 125f;

        public Image HealthDisplay;
        public Image DelayedHealthDisplay;
        public Image DelayedHealthDisplayAddition;
        public TextMeshProUGUI LevelDisplay;

        public DamageDisplaysManager DamageDisplaysManager;

        /// <summary>
        /// Guards against double subscription, since OnEnable and Start both call
        /// `RegisterListeners`.
        /// </summary>
        private bool _bListenerRegistered = false;
        private readonly int _animatorHashDead = Animator.StringToHash("Dead");

        public float DelayDuration = 1.5f;
        private Coroutine coroutine;
        private Coroutine coroutineAddition;

        /// <summary>
        /// Bars start full with no missing portion; `UpdatePlayer` is only called if a player is
        /// already selected, otherwise the `OnPlayerSelected` event does it later.
        /// </summary>
        void Start()
        {
            HealthDisplay.fillAmount = 1f;
            DelayedHealthDisplay.fillAmount = 1f;
            DelayedHealthDisplayAddition.fillAmount = 0f;

            RegisterListeners();

            // Hands the pop-up reference to the player controller so it can show ability effects
            // through this HUD.
            Player.AbilityEffectPopUp = this.AbilityEffectPopUp;
            if (Player.CurrentPlayer != null)
                UpdatePlayer(Player.CurrentPlayer,null);
        }

        private void RegisterListeners()
        {
            // If `Player` was unassigned at OnEnable, nothing registers then, and the call from
            // Start retries it.
            if (Player != null && !_bListenerRegistered)
            {
                Player.OnHealthChanged += UpdateHealth;
                Player.OnEliminated += OnCurrentPlayerEliminated;
                Player.OnPlayerSelected += UpdatePlayer;
                _bListenerRegistered = true;
            }
        }

        private void UnregisterListeners()
        {
            if (_bListenerRegistered)
            {
                Player.OnHealthChanged -= UpdateHealth;
                Player.OnEliminated -= OnCurrentPlayerEliminated;
                Player.OnPlayerSelected -= UpdatePlayer;
                _bListenerRegistered = false;
            }
        }

        void UpdatePlayer(MatchPlayer player, MatchPlayer previousPlayer)
        {
            SetCellsForMaxHealth(player.HealthMax);
            LevelDisplay.text = player.CardSetup.Level.ToString();

            _animator.SetBool(_animatorHashDead, false);

            // Syncs the addition bar to the current missing portion at once, so a player switch
            // shows no animation.
            DelayedHealthDisplayAddition.fillAmount = 1-HealthDisplay.fillAmount;
        }

        public void OnCurrentPlayerEliminated()
        {
            _animator.SetBool(_animatorHashDead, true);
        }

        void OnEnable()
        {
            RegisterListeners();
        }

        void OnDisable()
        {
            UnregisterListeners();
        }

        void UpdateHealth(float newValue, float maxHealth, float difference)
        {
            // The main bar jumps straight to the new value; only the two trailing bars animate.
            // Both running coroutines are stopped first, so each bar has at most one animation,
            // restarting from its current partial fill.
            float healthPercent = (newValue / maxHealth);
            HealthDisplay.fillAmount = healthPercent;


            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            if(coroutineAddition != null)
            {
                StopCoroutine(coroutineAddition);
            }

            // Healing or no change snaps the trailing bar up; damage makes it drain, for example
            // from 0.8 to 0.5 over `DelayDuration`.
            if (HealthDisplay.fillAmount >= DelayedHealthDisplay.fillAmount)
            {
                DelayedHealthDisplay.fillAmount = HealthDisplay.fillAmount;
            }
            else
            {
                coroutine = StartCoroutine(UpdateDelayedHealth(healthPercent));
            }

           // This bar holds 1 minus health: after damage (0.8 to 0.5) it snaps from 0.2 to 0.5,
           // and after healing (0.5 to 0.7) it animates from 0.5 down to 0.3.
           if(HealthDisplay.fillAmount < 1 - DelayedHealthDisplayAddition.fillAmount)
           {
                DelayedHealthDisplayAddition.fillAmount = 1 - HealthDisplay.fillAmount;
           }
           else
           {
                coroutineAddition = StartCoroutine(UpdateDelayedHealthAddition(1- healthPercent));
            }

            // Only losses produce a damage number, rounded to the nearest whole value, so a
            // difference of -37.6 shows 38.
            if (difference < 0)
            {
                DamageDisplaysManager.ShowDamage(Mathf.RoundToInt(-difference));
            }
        }

        private IEnumerator UpdateDelayedHealth(float targetPercentage)
        {
            float difference = Mathf.Abs(DelayedHealthDisplay.fillAmount - targetPercentage);
            // Speed is fixed from the gap at start, so each restart takes a full `DelayDuration`
            // however small the remaining gap.
            float changePerSecond = difference / DelayDuration;

            // The loop stops within 0.01 of the target and then snaps exactly onto it. With no gap
            // the loop never runs.
            while (System.Math.Abs(DelayedHealthDisplay.fillAmount - targetPercentage) > 0.01f)
            {
                DelayedHealthDisplay.fillAmount = Mathf.MoveTowards(DelayedHealthDisplay.fillAmount, targetPercentage, changePerSecond * Time.unscaledDeltaTime);
                yield return null;
            }

            DelayedHealthDisplay.fillAmount = targetPercentage;
        }

        private IEnumerator UpdateDelayedHealthAddition(float targetPercentage)
        {
            float difference = Mathf.Abs(DelayedHealthDisplayAddition.fillAmount - targetPercentage);
            float changePerSecond = difference / DelayDuration;

            while (Mathf.Abs(DelayedHealthDisplayAddition.fillAmount - targetPercentage) > 0.01f)
            {
                DelayedHealthDisplayAddition.fillAmount = Mathf.MoveTowards(DelayedHealthDisplayAddition.fillAmount, targetPercentage, changePerSecond * Time.unscaledDeltaTime);
                yield return null;
            }

            DelayedHealthDisplayAddition.fillAmount = targetPercentage;
        }

        private void SetCellsForMaxHealth(float maxHealth)
        {
            // Cell count is max HP divided by 125 and rounded, so 500 HP gives 4 cells and 1000
            // gives 8.
            int totalCells = Mathf.RoundToInt(maxHealth / cellHpValue);
            int childCount = CellsParent.childCount;

            // Extra children are destroyed from the end. With 5 cells and a target of 3, indices 4
            // and 3 go.
            for (int i = childCount - 1; i >= totalCells; i--)
            {
                Destroy(CellsParent.GetChild(i).gameObject);
            }

            // Uses the child count taken before destruction, so a shrink gives a negative count
            // and nothing is added; growing from 5 to 8 adds 3.
            int cellsToAdd = totalCells - childCount;

            for (int i = 0; i < cellsToAdd; i++)
            {
                Instantiate(CellPrefab, CellsParent, false);
            }
        }
    }
}
