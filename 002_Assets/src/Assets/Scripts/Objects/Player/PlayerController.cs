/*
 * Holds one side's team of MatchPlayer entries and exposes the one at _currentPlayerIndex as the
 * active player. InitializePlayers builds the list from card setups and selects index 0 through
 * SetPlayer. SetPlayer swaps the avatar and scale and clears the dead state, then raises the
 * health and selection events. MatchPlayer reports back through OnCurrentPlayerHealthChanged and
 * OnCurrentPlayerEliminated, which re-raise the change as this controller's events so that
 * listeners only need to subscribe here. Control flags combine per-action switches with the master
 * ControlsEnabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorlaVia.EditorUtils.EditorAttributes;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.HUD;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.SpecialAbility;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Screens.LevelScreen;
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Window;
using strange.extensions.signal.impl;
using Assets.Scripts.Core.View;
using DorlaVia.ExtensionMethods;

namespace Assets.Scripts.Objects.Player
{
	public class PlayerController : Phys2DObjectController
	{
		public LayerMask GroundLayer;

		public float FartMaxHeight = -0.6f;

		public float FartForce = 100;

		[Header("Jumping gravity")]
		public float GravityRising = 1.25f;
		public float GravityFalling = 2.25f;


		public SpriteRenderer EffectSpriteRenderer;
		public SpriteRenderer OverlayEffectSpriteRenderer;

		public PlayerAvatarController AvatarController;
		public PlayerAnimationController PlayerAnimationController;
		public LookAt2DController LookController;
		public AbilityButton AbilityButton;

		public Animator PlayerKickAnimationController;
		public Animator PlayerHitAnimationController;
		public ParticleSystem FartParticlesPrefab;
		public GameObject StunStarsPrefab;

		public AbilityEffectPopUp AbilityEffectPopUp;

		public Players Player;

		public float Health 
		{ 
			get
			{
				// Reads and writes go straight to the active MatchPlayer, so they need a selected
				// player.
				return CurrentPlayer.Health;
			}
			set
			{
				float healthDif = value - CurrentPlayer.Health;

				CurrentPlayer.Health = value;
			}
		}

		#region Currency components
		public IPlayerStatsHolder PlayerStatsHolder { get; set; }
		[HideInInspector]
		public bool EffectExpirationPaused;

		private Vector3 _initialScale;

		[SerializeField, DisableInInspector]
		private bool _controlsEnabled;
		[DisableInInspector]
		public bool OnlyKickEnabled = false;

		[SerializeField]
		private float _healthMax = 100;
		#endregion

		private List<MatchPlayer> _players;
		public MatchPlayer CurrentPlayer
		{
			get
			{
				// Yields null instead of throwing when the list is unset or too short; with Count
				// 2 and index 1, 2 < 2 is false and entry 1 is returned.
				if (_players == null || _players.Count < _currentPlayerIndex + 1)
					return null;

				return _players[_currentPlayerIndex];
			}
		}
		/// <summary>
		/// Falls back to CardID.Undefined when no players are loaded.
		/// </summary>
		public CardID CardID => _players != null && _players.Count >= 1 ? _players[_currentPlayerIndex].CardID : CardID.Undefined;

		public bool AllPlayersEliminated => _players.All(p => p.IsEliminated);

		public float HealthMax { get => CurrentPlayer.HealthMax; }
		public float Damage { get => CurrentPlayer.Damage; }
		/// <summary>
		/// Sums the health of every team member, eliminated ones included, and reports 1 when there
		/// is no list or it is empty.
		/// </summary>
		public float TeamHealth { get => _players != null && _players.Count >= 1 ? _players.Sum(p =>p.Health) : 1; }

		#region events and delegates
		public delegate void OnBallInteractionAction(PlayerController plController);
		public event OnBallInteractionAction OnBallInteraction;

		public delegate void OnBallKickedAction(PlayerController plController);
		public event OnBallKickedAction OnBallKicked;

		public delegate void OnBallCollisionAction(Vector2 reflectNormal, Vector2 ballVelocity, Vector2 contactPoint);
		public event OnBallCollisionAction OnBallCollision;

		public delegate void OnHealthChangedAction(float newValue, float maxHealth, float difference);
		public event OnHealthChangedAction OnHealthChanged;

		public delegate void OnPlayerSelectedAction(MatchPlayer player, MatchPlayer previousPlayer);
		public event OnPlayerSelectedAction OnPlayerSelected;

		public delegate void OnEliminatedAction();
		public event OnEliminatedAction OnEliminated;

		public delegate void OnGoalScoredAction();
		public event OnGoalScoredAction OnGoalScored;

		public delegate void OnDamagedByHitAction();
		public event OnDamagedByHitAction OnCurrentPlayerDamagedByHit;
		#endregion

		#region Control Enablers

		public bool ControlsEnabled
		{
			get { return _controlsEnabled; }
			set { _controlsEnabled = value; }
		}

		[SerializeField, DisableInInspector]
		private bool _jumpEnabled = true;
		/// <summary>
		/// True only when both this switch and the master ControlsEnabled are on.
		/// </summary>
		public bool JumpEnabled => _jumpEnabled && ControlsEnabled;

		[SerializeField, DisableInInspector]
		private bool _kickEnabled = true;
		/// <summary>
		/// Same combination as JumpEnabled, for kicking.
		/// </summary>
		public bool KickEnabled => _kickEnabled && ControlsEnabled;
		#endregion

		private int _currentPlayerIndex;

		public Effect ActiveEffect
		{
			get;
			private set;
		}
		private float _effectRemainingTime;

		public Ability.Ability ActiveAbility
		{
			get;
			private set;
		}
		private float _abilityRemainingTime;

		public GameObject Shadow;
		public AbilityCharger abilityTimer;

		protected override void Awake()
		{
			base.Awake();
		}

		private IEnumerator _abilityCoroutine;

		#region Input properties
		public bool LeftAction { get; private set; }
		public bool RightAction { get; private set; }
		public bool KickAction { get; private set; }
		public bool JumpAction { get; private set; }
		public bool JumpReleaseAction { get; private set; }
		public bool AbilityAction { get; private set; }
		#endregion

		public Vector3 Position { get { return Vector3.zero; } }

		private int _inputChannel = 1;

		public Card[] GetTeam()
		{
			// Builds a new array in list order, with each card looked up from the card cache by
			// ID.
			Card[] team = new Card[_players.Count];

			for (int playerIndex = 0; playerIndex < _players.Count; playerIndex++)
				team[playerIndex] = Card.GetCachedCard(_players[playerIndex].CardID);

			return team;
		}
		public void SetPlayer(int index)
		{
			// The three guards log and return without changing the current player.
			if (_players == null)
			{
				Debug.LogError("Players not initialized");
				return;
			}

			if (_players.Count == 0)
			{
				Debug.LogError("Players not loaded");
				return;
			}

			if (index < 0 || index >= _players.Count)
			{
				Debug.LogError("Invalid player index " + index);
				return;
			}

			// Captured before the index changes so that OnPlayerSelected receives both the old and
			// the new player.
			var previousPlayer = CurrentPlayer;
			_currentPlayerIndex = index;
			AvatarController.SetPlayer(CurrentPlayer.Avatar, 0);

			if (OnHealthChanged != null)
				OnHealthChanged(CurrentPlayer.Health, CurrentPlayer.HealthMax, 0);

			// The timer is finished only when the outgoing state was dead; the flag is then
			// cleared for the incoming player.
			if(this.PlayerAnimationController.IsDead && abilityTimer)
				abilityTimer.Finish(2);

			this.PlayerAnimationController.IsDead = false;

			// Applies the player's scale to the stored base scale, with z kept at 1; Scale 1.2 on
			// a base of (2, 2) gives (2.4, 2.4, 1).
			transform.localScale = new Vector3(CurrentPlayer.Scale * _initialScale.x, CurrentPlayer.Scale * _initialScale.y, 1f);

			if (OnPlayerSelected != null)
				OnPlayerSelected(CurrentPlayer, previousPlayer);

			// Shows the shadow again after OnCurrentPlayerEliminated hid it.
			if (Shadow)
				Shadow.SetActive(true);
		}

		public void OnCurrentPlayerHealthChanged(float newValue, float maxHealth, float difference)
		{
			if (OnHealthChanged != null)
				OnHealthChanged(newValue, maxHealth, difference);
		}

		public void OnCurrentPlayerEliminated()
		{
			if (OnEliminated != null)
				OnEliminated();

			this.PlayerAnimationController.IsDead = true;

			if (Shadow)
				Shadow.SetActive(false);
		}

		public void InitializePlayers(PlayerController opponentTeam, params LevelCardSetup[] cards)
		{
			// Rejects a null or empty card set and any set longer than 8 by throwing before the
			// list is touched.
			if (cards == null || cards.Length < 1)
				throw new Exception("No players assigned");

			if (cards.Length > 8)
				throw new Exception("Attempting to assign more than 4 players.");

			_players = new List<MatchPlayer>();

			// Null entries and entries with CardID.Undefined are skipped, so the team can be
			// smaller than the card set; if every entry is skipped, SetPlayer logs "Players not
			// loaded".
			foreach (LevelCardSetup card in cards)
			{
				if (card != null && card.CardID != CardID.Undefined)
				{
					// Each player is given this controller and the opposing controller.
					_players.Add(new MatchPlayer(this, card, opponentTeam));
				}
			}

			// Selects the first player, which also raises the initial health and selection events.
			SetPlayer(0);
		}

		public int GetNumOfPlayersRemaining()
		{
			// Counts the players not yet eliminated; the players list must have been built by
			// InitializePlayers first.
			return this.Players.Count(p => !p.IsEliminated);
		}

		public int GetNumOfPlayersEliminated()
		{
			return this.Players.Count(p => p.IsEliminated);
		}

		public List<MatchPlayer> Players => _players;
	}
}
