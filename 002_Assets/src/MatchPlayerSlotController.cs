/*
 * Drives one HUD slot for a match player: head icon, shadow background, active highlight,
 * elimination cross, attack and defense boost icons and a health bar. InitializeFromMatchPlayer
 * binds a player or clears the slot, sets the icon, boosts, cross and highlight from the player's
 * current state, and then subscribes to the player's events. From then on, the event handlers keep
 * the slot in step. Subscriptions also follow OnEnable and OnDisable, and one flag stops the
 * handlers from being attached twice.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using DG.Tweening;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class MatchPlayerSlotController : MonoBehaviour {
   [SerializeField] private Image _headImage;
   [SerializeField] private GameObject _shadowBg;
   [SerializeField] private GameObject _activePlayerHighlight;
   [SerializeField] private GameObject _cross;
   
   // Elimination animation
   [Header("Elimination PopUp")]
   [SerializeField] private Animator _animator;
   /// <summary>
   /// Trigger id of the elimination animation, hashed once when the component is created.
   /// </summary>
   readonly int _animatorHashEliminationSmoke = Animator.StringToHash("Elimination");

   // Boosts
   [Space(10)]
   [SerializeField] private Image _attackBoost;
   [SerializeField] private Image _defenseBoost;

   /// <summary>
   /// Boost icon tints: green when a stat is above its starting value, red when it is below.
   /// </summary>
   [SerializeField] private Color green;
   [SerializeField] private Color red;

   // Health bar
   [SerializeField] private GameObject _healthBarGO;
   [SerializeField] private Image _healthBarImage;

   private MatchPlayer _associatedPlayer;
   /// <summary>
   /// True only while the handlers are attached to _associatedPlayer. OnEnable and
   /// InitializeFromMatchPlayer both call Subscribe, and this flag keeps the second call from
   /// adding the handlers again.
   /// </summary>
   private bool _listenersRegistered;

   public MatchPlayer AssociatedPlayer {
      get { return _associatedPlayer; }
   }

   public void SetActiveHighlight( bool isActivePlayer ) {
      if ( _activePlayerHighlight != null ) {
         _activePlayerHighlight.SetActive( isActivePlayer );
      }
   }

   public void SetCross( bool isCrossEnabled ) {
      if ( _cross != null ) {
         _cross.SetActive( isCrossEnabled );
      }

      // The head is toggled only when a player is bound, so an empty slot keeps the hidden head
      // that SetOccupied gave it.
      if ( _headImage != null && _associatedPlayer != null ) {
         _headImage.gameObject.SetActive( !isCrossEnabled );
      }
   }

   private void AnimateEliminationSmoke() {
      if ( _animator != null ) {
         _animator.SetTrigger( _animatorHashEliminationSmoke );
      }
   }

   /// <summary>
   /// Hides the cross right away, which also shows the head of a bound player. The smoke trigger
   /// fires after the delay through Invoke, and nameof keeps the method name in step with any
   /// rename.
   /// </summary>
   public void AnimateEliminationSmokeDelayed( float delayInSeconds ) {
      SetCross( false );
      Invoke( nameof( AnimateEliminationSmoke ), delayInSeconds );
   }

   /// <summary>
   /// Unlike the other elements, _shadowBg and _headImage have no null check, so both must be
   /// assigned. An empty slot also drops its highlight and cross.
   /// </summary>
   public void SetOccupied( bool isSlotOccupied ) {
      _shadowBg.SetActive( isSlotOccupied );
      _headImage.gameObject.SetActive( isSlotOccupied );

      if ( !isSlotOccupied ) {
         SetActiveHighlight( false );
         SetCross( false );
      }
   }

   /// <summary>
   /// Uses sprite index 0 of the avatar entry whose CardId matches. The card must have an entry in
   /// AvatarsForPlayers.
   /// </summary>
   public void SetPlayerIcon(CardID cardID) {
      _headImage.sprite = Singleton<LeveledCardPresets>.Instance.AvatarsDefinition.AvatarsForPlayers.Find(card => card.CardId == cardID).AvatarDefinition
          .GetSprite(0);
   }
   
   /// <summary>
   /// Subscribe does nothing until a player is bound. Boost icons are hidden on every enable, even
   /// for a boosted player, until the next damage or armor change. With no player, the call (0, 1,
   /// 0) hides the health bar and empties its fill.
   /// </summary>
   private void OnEnable() {
      Subscribe();

      if ( _attackBoost != null ) {
         _attackBoost.gameObject.SetActive( false );
      }

      if ( _defenseBoost != null ) {
         _defenseBoost.gameObject.SetActive( false );
      }

      if ( _associatedPlayer != null ) {
         OnHealthChanged( _associatedPlayer.Health, _associatedPlayer.HealthMax, 0 );
      }
      else {
         OnHealthChanged( 0, 1, 0 );
      }
   }

   private void OnDisable() {
      Unsubscribe();
   }
   
   private void Subscribe() {
      if ( _associatedPlayer != null && !_listenersRegistered ) {
         _associatedPlayer.OnSelected += OnPlayerSelected;
         _associatedPlayer.OnDeselected += OnPlayerDeselected;
         _associatedPlayer.OnHealthChanged += OnHealthChanged;
         _associatedPlayer.OnEliminated += OnPlayerEliminated;
         _associatedPlayer.OnRevived += OnPlayerRevived;
         _associatedPlayer.OnDamageChanged += OnDamageChanged;
         _associatedPlayer.OnArmorChanged += OnArmorChanged;

         _listenersRegistered = true;
      }
   }

   private void Unsubscribe() {
      if ( _associatedPlayer != null && _listenersRegistered ) {
         _associatedPlayer.OnSelected -= OnPlayerSelected;
         _associatedPlayer.OnDeselected -= OnPlayerDeselected;
         _associatedPlayer.OnHealthChanged -= OnHealthChanged;
         _associatedPlayer.OnEliminated -= OnPlayerEliminated;
         _associatedPlayer.OnRevived -= OnPlayerRevived;
         _associatedPlayer.OnDamageChanged -= OnDamageChanged;
         _associatedPlayer.OnArmorChanged -= OnArmorChanged;

         _listenersRegistered = false;
      }
   }

   /// <summary>
   /// If the player reports IsEliminated here, both bonus updates pass (0, 0), which hides the
   /// boost icons. Revival then shows the real values again.
   /// </summary>
   private void OnPlayerEliminated() {
      SetCross( true );
      UpdateArmorBonus();
      UpdateDamageBonus();
   }

   private void OnPlayerRevived() {
      SetCross( false );
      UpdateArmorBonus();
      UpdateDamageBonus();
   }

   private void OnPlayerSelected() {
      SetActiveHighlight( true );
   }

   private void OnPlayerDeselected() {
      SetActiveHighlight( false );
   }

   /// <summary>
   /// The bar is visible only while the player is damaged but alive. For example, 30 of 100 shows
   /// the bar with a fill of 0.3, while 100 of 100 or 0 of 100 hides it. A max of 0 gives a fill of
   /// 0 instead of dividing by zero.
   /// </summary>
   private void OnHealthChanged( float newValue, float maxHealth, float difference ) {
      if ( _healthBarGO != null ) {
         _healthBarGO.SetActive( newValue > 0 && newValue < maxHealth );
      }

      if ( _healthBarImage != null ) {
         _healthBarImage.fillAmount = maxHealth == 0 ? 0 : newValue / maxHealth;
      }
   }

   /// <summary>
   /// The icon shows only when the new value differs from the starting value, so (0, 0) acts as the
   /// hide call. For example, 12 against 10 is green and 8 against 10 is red.
   /// </summary>
   private void OnDamageChanged( float newValue, float startingValue ) {
      if ( _attackBoost != null ) {
         _attackBoost.gameObject.SetActive( newValue != startingValue );
         _attackBoost.color = newValue > startingValue ? green : red;
      }
   }

   private void OnArmorChanged( float newValue, float startingValue ) {
      if ( _defenseBoost != null ) {
         _defenseBoost.gameObject.SetActive( newValue != startingValue );
         _defenseBoost.color = newValue > startingValue ? green : red;
      }
   }

   private void UpdateDamageBonus() {
      if ( _associatedPlayer != null && !_associatedPlayer.IsEliminated ) {
         OnDamageChanged( _associatedPlayer.Damage, _associatedPlayer.StartingDamage );
      }
      else {
         OnDamageChanged( 0, 0 );
      }
   }

   private void UpdateArmorBonus() {
      if ( _associatedPlayer != null && !_associatedPlayer.IsEliminated ) {
         OnArmorChanged( _associatedPlayer.Armor, _associatedPlayer.StartingArmor );
      }
      else {
         OnArmorChanged( 0, 0 );
      }
   }
   
   public void InitializeFromMatchPlayer( MatchPlayer player ) {
      // The player is bound before the null check, so an empty slot drops any earlier player
      // reference; handlers on that player are removed first.
      Unsubscribe();
      _associatedPlayer = player;

      // A player with CardID.Undefined is shown as an empty slot. It stays bound as
      // _associatedPlayer, but no handlers are attached here.
      if ( player == null || player.CardID == CardID.Undefined ) {
         SetOccupied( false );
         return;
      }
      
      SetOccupied( true );
      SetPlayerIcon(player.CardID);
      UpdateArmorBonus();
      UpdateDamageBonus();
      SetCross( player.IsEliminated );
      SetActiveHighlight( player.IsCurrentPlayer );

      // Subscribed last, so the state above comes from current values and events cover only later
      // changes. This runs even while the component is disabled; the flag then makes the next
      // OnEnable skip Subscribe.
      Subscribe();
   }
}
