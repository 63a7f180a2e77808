/*
 * Runs one side's card team in a match: a row of active slots that fight, and a stack of waiting
 * slots that refill it. InitializeTeam must run first, because it sets Manager, the card pile and
 * the base slot height that every later call uses. Cards flow from stack to active through player
 * clicks, AI or turn start; each move retargets both teams, applies teammate or race bonuses and
 * re-lays the slots. Targeting helpers rank enemy cards by DefensePriority: 1 marks taunt, -1
 * stealth, anything else a normal card. MatchManager is notified about readiness, elimination,
 * finished resorts and faction bonuses.
 */
namespace Assets.Scripts.Screens.LevelScreen {
	using Assets.Scripts.AI;
	using Assets.Scripts.Graphic.LeveledCards;
	using Assets.Scripts.Graphic.Team;
	using Assets.Scripts.Objects.LeveledCards;
	using Assets.Scripts.Objects.LeveledCards.Presets;
	using Assets.Scripts.SoccerMatchManager;
	using global::DorlaVia.EditorUtils;
	using global::DorlaVia.Server.Playfab;
	using global::DorlaVia.Utils;
	using strange.extensions.signal.impl;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class LevelTeamController : MonoBehaviour {
		/// <summary>
		/// Combat row. A slot's array index becomes its SlotIndex, which drives the range limits
		/// and the neighbour lookups below.
		/// </summary>
		public LevelTeamSlot[] ActiveCardsSlots;
		/// <summary>
		/// Waiting cards. In the unlock-level table, their indices come after the active slots.
		/// </summary>
		public LevelTeamSlot[] StackCardsSlots;
		public FactionBonusLable FactionBonus;
		/// <summary>
		/// Overwritten in InitializeTeam with the player's level, then compared against the unlock
		/// table to lock slots.
		/// </summary>
		public int Level;
		/// <summary>
		/// When set, the team is AI-driven: CardSelected opens the upgrade window instead of moving
		/// cards, and AITurn delegates to it.
		/// </summary>
		public BaseCardsAI AIBrain;
		public bool SwitchCard = false;
		/// <summary>
		/// Reset from application data on each InitializeTeam.
		/// </summary>
		public int SwitchLeft;
		public MatchManager Manager;
		/// <summary>
		/// Occupied-slot count taken at the end of InitializeTeam. NumLostCards measures losses
		/// against it.
		/// </summary>
		public int numOfTeamCards;
		public bool ReadyActiveEmptySlot = false;
		//if using draw card
		private LevelCardSetup[] _cardPile;
		/// <summary>
		/// Index of the next card in _cardPile to deal in draw-card mode. It equals the number of
		/// cards dealt so far.
		/// </summary>
		private int _lastCardOnPile;
		private bool _showedSelected = true;
		private bool _ready;
		private int _activeNumActiveSlots;
		/// <summary>
		/// float.MinValue is a "not captured yet" sentinel. The first active slot's y is read once,
		/// so repeated inits don't start from an already offset position.
		/// </summary>
		private float _defaultSlotPosY = float.MinValue;
		/// <summary>
		/// Vertical span for layouts. Defense uses half of it (30 units per priority step);
		/// initiative spreads slots across the whole span.
		/// </summary>
		private float Different = 60.0f;
		/// <summary>
		/// Dispatched after every change to who is on the team: init, moves and deaths.
		/// </summary>
		private Signal _updateActiveTeam = new Signal();

		/// <summary>
		/// Setting true tells Manager at once that this team is ready. Setting false only stores
		/// the flag.
		/// </summary>
		public bool ReadyForNextTurn {
			get {
				return _ready;
			}

			set {
				_ready = value;
				if(value) {
					Manager.NextTurnReady();
				}
			}
		}

		public Signal UpdateActiveTeam {
			get {
				return _updateActiveTeam;
			}
		}

		/// <summary>
		/// Removes the turn-control listener added in InitializeTeam. The check is needed because
		/// Manager is unset before the first init.
		/// </summary>
		private void OnDisable() {
			if(Manager) {
				Manager.OnShowTurnControl.RemoveListener(ShowChooseNewCard);
			}
		}

		/// <summary>
		/// Only player1 (matched by reference) gets level-locked slots; the other side's slots are
		/// always unlocked. In normal mode, cards fill the active slots first and the rest go to
		/// the stack: 4 active slots and 6 cards put cards 0–3 in play and 4–5 in stack slots 0–1.
		/// In draw mode, the active row starts empty and cards are dealt from index 0 into the
		/// stack.
		/// </summary>
		public void InitializeTeam(LevelCardSetup[] cards, MatchManager manager) {
			Manager = manager;
			this.ReadyActiveEmptySlot = false;
			// Added on every init and removed in OnDisable.
			Manager.OnShowTurnControl.AddListener(ShowChooseNewCard);

			bool isPlayer = Manager.player1 == this;
			Level = Singleton<PlayfabManager>.Instance.Player.Level;
			// One unlock level per slot: active slots first, then stack slots. The table needs at
			// least Active+Stack entries or the loops below go out of range.
			int[] cardUnlockLevels = Assets.Scripts.Objects.LeveledCards.CardUpgradeConstants.ActiveCardLevelUnlock;

			if(_defaultSlotPosY == float.MinValue) {
				_defaultSlotPosY = ActiveCardsSlots[0].transform.localPosition.y;
			}

			_cardPile = cards;
			if(!PrototypeManager.Instance.DrawCard) {
				for(int i = 0; i < ActiveCardsSlots.Length; i++) {
					ActiveCardsSlots[i].controller = this;
					ActiveCardsSlots[i].SlotIndex = i;
					// A locked slot is still filled by SetSlot below, so its card data is kept.
					if(isPlayer && cardUnlockLevels[i] > Level) {
						ActiveCardsSlots[i].SetLocked(cardUnlockLevels[i]);
					}
					else {
						ActiveCardsSlots[i].Lock(false);
					}

					if(cards.Length > i) {
						// Active slots report deaths through CardKilled.
						ActiveCardsSlots[i].SetSlot(cards[i].CardID, cards[i].Level,
							new System.Action<int, object>(CardKilled), cards[i].AltName, cards[i].AbilityIndex, false);
					}
					else {
						ActiveCardsSlots[i].SetSlot(CardID.Undefined, 0, new System.Action<int, object>(CardKilled), string.Empty, 0, false);
					}
				}

				// Turns off target arrows for the new active row before any targets are chosen.
				HideArrows();

				for(int i = 0; i < StackCardsSlots.Length; i++) {
					int activeSlotsCount = ActiveCardsSlots.Length;
					StackCardsSlots[i].controller = this;

					// Stack slot i looks up unlock entry activeSlotsCount + i, e.g. stack 0 with 4
					// active slots uses entry 4.
					if(isPlayer && cardUnlockLevels[activeSlotsCount + i] > Level) {
						StackCardsSlots[i].SetLocked(cardUnlockLevels[activeSlotsCount + i]);
					}
					else {
						StackCardsSlots[i].Lock(false);
					}

					if((activeSlotsCount + i) < cards.Length) {
						// Stack slots report clicks through CardSelected, which either plays the
						// card or opens its upgrade window.
						StackCardsSlots[i].SetSlot(cards[activeSlotsCount + i].CardID, cards[activeSlotsCount + i].Level,
							new System.Action<int, object>(CardSelected), cards[activeSlotsCount + i].AltName, cards[activeSlotsCount + i].AbilityIndex, true);
					}
					else {
						StackCardsSlots[i].SetSlot(CardID.Undefined, 0, new System.Action<int, object>(CardSelected), string.Empty, 0, false);
					}
				}
			}
			else {
				// Restarts the deal position so a re-init redeals the new pile from its first
				// card.
				_lastCardOnPile = 0;
				for(int i = 0; i < ActiveCardsSlots.Length; i++) {
					ActiveCardsSlots[i].controller = this;
					ActiveCardsSlots[i].SlotIndex = i;
					if(isPlayer && cardUnlockLevels[i] > Level) {
						ActiveCardsSlots[i].SetLocked(cardUnlockLevels[i]);
					}
					else {
						ActiveCardsSlots[i].Lock(false);
					}

					// In draw mode nothing starts in play; cards reach the row only through
					// MoveFromStackToActive.
					ActiveCardsSlots[i].SetSlot(CardID.Undefined, 0, new System.Action<int, object>(CardKilled), string.Empty, 0, false);

				}

				for(int i = 0; i < StackCardsSlots.Length; i++) {
					int ind = i;
					StackCardsSlots[i].controller = this;

					if(isPlayer && cardUnlockLevels[ActiveCardsSlots.Length + ind] > Level) {
						StackCardsSlots[i].SetLocked(cardUnlockLevels[ActiveCardsSlots.Length + ind]);
					}
					else {
						StackCardsSlots[i].Lock(false);
					}

					// Deals one card per stack slot while cards last. With 3 stack slots and 5
					// cards, cards 0–2 are dealt and _lastCardOnPile ends at 3, leaving 3 and 4
					// for later refills.
					if((ind) < cards.Length) {
						StackCardsSlots[i].SetSlot(cards[ind].CardID, cards[ind].Level,
							new System.Action<int, object>(CardSelected), cards[ind].AltName, cards[ind].AbilityIndex, true);
						_lastCardOnPile++;
					}
					else {
						StackCardsSlots[i].SetSlot(CardID.Undefined, 0, new System.Action<int, object>(CardSelected), string.Empty, 0, false);
					}
				}
			}

			// Counted from occupied slots after filling, not from cards.Length.
			numOfTeamCards = NumActiveCards() + NumStackCards();
			SwitchLeft = Assets.Scripts.Data.GlobalData.ApplicationDataLoaded.BaseSwitchesCount;
			// Listeners hear about the new team before the slots are re-laid to the base height.
			UpdateActiveTeam.Dispatch();
			StandartPosCards();
		}

		/// <summary>
		/// Returns every attached card object to the preset pool. First it resets canvas sorting,
		/// dragging, linkage and scale, so a reused object starts at default scale and sorting.
		/// </summary>
		public void ClearDeck() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard) {
					ActiveCardsSlots[i].AttachedCard.View.canvas.overrideSorting = false;
					ActiveCardsSlots[i].AttachedCard.View.canvas.enabled = false;
					ActiveCardsSlots[i].AttachedCard.RemoveDrag();
					ActiveCardsSlots[i].AttachedCard.UnLinkCard();
					ActiveCardsSlots[i].AttachedCard.transform.localScale = new Vector3(1, 1, 1);
					Singleton<LeveledCardPresets>.Instance.DespawnCardBase(ActiveCardsSlots[i].AttachedCard.transform,
						Singleton<LeveledCardPresets>.Instance.objectPool.transform);
				}
			}

			for(int i = 0; i < StackCardsSlots.Length; i++) {
				if(StackCardsSlots[i].AttachedCard) {
					StackCardsSlots[i].AttachedCard.View.canvas.overrideSorting = false;
					StackCardsSlots[i].AttachedCard.View.canvas.enabled = false;
					StackCardsSlots[i].AttachedCard.RemoveDrag();
					StackCardsSlots[i].AttachedCard.UnLinkCard();
					StackCardsSlots[i].AttachedCard.transform.localScale = new Vector3(1, 1, 1);
					Singleton<LeveledCardPresets>.Instance.DespawnCardBase(StackCardsSlots[i].AttachedCard.transform,
						Singleton<LeveledCardPresets>.Instance.objectPool.transform);
				}
			}
		}

		/// <summary>
		/// Arrows stay on their objects but are switched off for cards with a view. Locked slots
		/// without a viewed card have the arrow object deactivated entirely.
		/// </summary>
		public void HideArrows() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.View != null) {
					if(ActiveCardsSlots[i].AttachedCard.View) {
						ActiveCardsSlots[i].Arrow?.TurnOffArrow(true);
					}
				}
				else if(ActiveCardsSlots[i].Locked) {
					ActiveCardsSlots[i].Arrow?.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Re-enables arrows for viewed active cards and points each one at the card's current
		/// SelectedTargetCard, if it has one.
		/// </summary>
		public void ShowArrows() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard != null) {
					if(ActiveCardsSlots[i].AttachedCard.View) {
						ActiveCardsSlots[i].Arrow?.TurnOffArrow(false);

						if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
							if(ActiveCardsSlots[i].AttachedCard.MatchCard.SelectedTargetCard != null) {
								if(ActiveCardsSlots[i].AttachedCard.View) {
									MatchCardController TargetCardController = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
									if(TargetCardController) {
										TargetCardController.UpdateArrow(ActiveCardsSlots[i].AttachedCard.MatchCard.SelectedTargetCard);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Packs stack cards toward slot 0, skipping locked slots. Each empty slot pulls the
		/// nearest later card. If MoveCardTo empties its source, [A,-,B,C] becomes [A,B,C,-]. The
		/// scan stops early once no later card exists.
		/// </summary>
		public void SortStackTeam() {
			for(int i = 0; i < StackCardsSlots.Length; i++) {
				if(StackCardsSlots[i].AttachedCard == null && !StackCardsSlots[i].Locked) {
					LevelTeamSlot next = null;
					for(int j = i + 1; j < StackCardsSlots.Length; j++) {
						if(StackCardsSlots[j].AttachedCard != null && StackCardsSlots[j].AttachedCard.LinkedCardID != CardID.Undefined && !StackCardsSlots[j].Locked) {
							next = StackCardsSlots[j];
							break;
						}
					}

					if(next == null) {
						break;
					}

					next.MoveCardTo(StackCardsSlots[i]);
				}
			}
		}

		/// <summary>
		/// Same packing for the active row, except an active slot counts as empty when its card
		/// object has LinkedCardID Undefined. Slots are re-laid afterwards because positions depend
		/// on which card sits where.
		/// </summary>
		public void SortActiveTeam() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard.LinkedCardID == CardID.Undefined && !ActiveCardsSlots[i].Locked) {
					LevelTeamSlot next = null;
					for(int j = i + 1; j < ActiveCardsSlots.Length; j++) {
						if(ActiveCardsSlots[j].AttachedCard.LinkedCardID != CardID.Undefined && !ActiveCardsSlots[j].Locked) {
							next = ActiveCardsSlots[j];
							break;
						}
					}

					if(next == null) {
						break;
					}

					next.MoveCardTo(ActiveCardsSlots[i]);
				}
			}
			RedrawSlots();
		}

		/// <summary>
		/// Swaps the stats cards of two active slots; out-of-range indices do nothing. Under either
		/// switch prototype, a swap where slot A has a card needs A, and any card in B, to have at
		/// least one switch left; both are then decremented. Example: A has 1 and B has 0, so the
		/// method returns and nothing changes.
		/// </summary>
		public void SwitchActiveCards(int indexA, int indexB, bool animated = false,
			bool isAI = false
			) {
			if(ActiveCardsSlots.Length > indexA && ActiveCardsSlots.Length > indexB && indexA > -1 && indexB > -1) {
				MatchStatsCard statsCardA = null;
				MatchStatsCard statsCardB = null;
				if(ActiveCardsSlots[indexA].AttachedCard) {
					statsCardA = ActiveCardsSlots[indexA].AttachedCard.MatchCard;
				}
				if(ActiveCardsSlots[indexB].AttachedCard) {
					statsCardB = ActiveCardsSlots[indexB].AttachedCard.MatchCard;
				}

				if(PrototypeManager.Instance.SwitchProperityPrototype || PrototypeManager.Instance.SwitchPremisionPrototype) {
					if(statsCardA == null || (statsCardA.SwitchLeft >= 1 && (statsCardB == null || statsCardB.SwitchLeft >= 1))) {
						if(statsCardA != null) {
							statsCardA.SwitchLeft--;
						}

						if(statsCardB != null) {
							statsCardB.SwitchLeft--;
						}
					}
					else {
						return;
					}
				}


				// Only the stats move between slots; the slot objects stay where they are, and the
				// optional animation makes the exchange visible.
				ActiveCardsSlots[indexA].SetSlot(statsCardB, null, false);
				ActiveCardsSlots[indexB].SetSlot(statsCardA, null, false);

				if(animated) {
					StartCoroutine(SwitchCardAnimated(ActiveCardsSlots[indexA], ActiveCardsSlots[indexB], isAI));
				}
			}
		}

		/// <summary>
		/// Filter used by the targeting and area helpers; a card is considered only when it returns
		/// true.
		/// </summary>
		public delegate bool SelectCondition(MatchCardController card);

		/// <summary>
		/// Sends a stack card to the first unoccupied active slot. Nothing happens when every
		/// active slot is occupied.
		/// </summary>
		public void MoveFromStackToActive(int index) {
			int emptySlotIndex = -1;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(!ActiveCardsSlots[i].Occupied) {
					emptySlotIndex = i;
					break;
				}
			}

			if(emptySlotIndex != -1) {
				MoveFromStackToActive(StackCardsSlots[index], ActiveCardsSlots[emptySlotIndex]);
			}
		}

		/// <summary>
		/// Moves the card, then packs the stack and, in draw mode, refills empty stack slots from
		/// the pile. Then it notifies listeners, re-offers stack choices, retargets both teams,
		/// applies teammate and race bonuses for the moved card, and re-lays the slots.
		/// </summary>
		public void MoveFromStackToActive(LevelTeamSlot Stack, LevelTeamSlot Active) {
			MatchStatsCard oldCard = null;
			if(Active != null) {
				// Read before MoveCardTo, while the stack slot still holds the card being played.
				oldCard = Stack.AttachedCard.MatchCard;
				Stack.MoveCardTo(Active);
				SortStackTeam();

				if(PrototypeManager.Instance.DrawCard) {
					if(_cardPile.Length > _lastCardOnPile) {
						// Deals the next pile cards into free stack slots in order. With a 6-card
						// pile, _lastCardOnPile 3 and two free slots, cards 3 and 4 are dealt and
						// the counter ends at 5.
						for(int i = 0; i < StackCardsSlots.Length; i++) {
							if(!StackCardsSlots[i].Occupied) {
								if(_cardPile.Length > _lastCardOnPile) {
									StackCardsSlots[i].SetSlot(_cardPile[_lastCardOnPile].CardID, _cardPile[_lastCardOnPile].Level,
										new System.Action<int, object>(CardSelected), _cardPile[_lastCardOnPile].AltName, _cardPile[_lastCardOnPile].AbilityIndex, false);
									_lastCardOnPile++;
								}
							}
						}

					}

				}
			}

			UpdateActiveTeam.Dispatch();

			ShowChooseNewCard(true);

			// Both teams retarget because the new card can now attack and be attacked.
			Manager.player1.SelectAttackTargets(Manager.player2);
			Manager.player2.SelectAttackTargets(Manager.player1);

			if(PrototypeManager.Instance.TeammatePrototype) {
				CheckNewTeammates(oldCard);
			}

			if(PrototypeManager.Instance.RacePrototype) {
				CheckNewCardRace(oldCard);
			}

			RedrawSlots();
		}

		/// <summary>
		/// Death callback from an active slot. data is cast with as, so anything other than a
		/// MatchStatsCard becomes null, which RemoveRaceBonus ignores. With no active and no stack
		/// cards left, the team is reported eliminated and its AI stopped.
		/// </summary>
		public void CardKilled(int slot, object data) {
			MatchStatsCard card = data as MatchStatsCard;

			if(PrototypeManager.Instance.TeammatePrototype) {
				CheckTeammates();
			}

			if(PrototypeManager.Instance.RacePrototype) {
				RemoveRaceBonus(card);
			}

			if(NumActiveCards() == 0 && NumStackCards() == 0) {
				Manager.TeamEliminated(this);
				DeactivateAI();
			}

			UpdateActiveTeam.Dispatch();

			// Whichever player is not this team retargets against it, since the dead card can no
			// longer be hit.
			if(Manager.player1 != this) {
				Manager.player1.SelectAttackTargets(this);
			}
			else if(Manager.player2 != this) {
				Manager.player2.SelectAttackTargets(this);
			}

			RedrawSlots();
		}

		public void DealedCard(int index) {
		}

		public void DealedAllCards() {
			if(PrototypeManager.Instance.RacePrototype) {
				// Under the race prototype, Manager learns that this team may now receive faction
				// bonuses.
				Manager.AddFactionBonusReady(this);
			}
		}

		/// <summary>
		/// Turns off this object's Animator once the slide-in has finished.
		/// </summary>
		public void SlideInCardsEnd() {
			Animator anim = GetComponent<Animator>();
			if(anim) {
				anim.enabled = false;
			}
		}

		/// <summary>
		/// A human team that isn't ready, with fewer than 4 active cards, plays the clicked stack
		/// card. In every other case, clicking a stack card that exists opens its upgrade window
		/// instead.
		/// </summary>
		public void CardSelected(int slot, object data) {
			if(!ReadyForNextTurn && AIBrain == null && NumActiveCards() < 4) {
				MoveFromStackToActive(slot);
			}
			else {
				if(StackCardsSlots[slot] && ( StackCardsSlots[slot].AttachedCard != null )) {
					StackCardsSlots[slot].AttachedCard.OpenUpgradeWindow();
					return;
				}
			}

		}

		/// <summary>
		/// A brain is created only if none exists; an existing one is kept even when the other kind
		/// is requested. The AI acts right away unless the team is already ready.
		/// </summary>
		public void ActivateAI(bool baseAI) {
			if(AIBrain == null) {
				if(baseAI) {
					AIBrain = new BaseCardsAI(this);
				}
				else {
					AIBrain = new AdvanceCardAI(this);
				}
			}

			if(!ReadyForNextTurn) {
				AITurn();
			}
		}

		/// <summary>
		/// Goes through the ReadyForNextTurn setter with false, which stores the flag without
		/// telling Manager.
		/// </summary>
		public void DeactivateAI() {
			AIBrain = null;
			ReadyForNextTurn = false;
		}

		/// <summary>
		/// Only slots holding a MatchCardController retarget; ignor is passed on unchanged. With
		/// highLightChange, a card whose target actually changed flashes its arrow for 0.75 s.
		/// </summary>
		public void SelectAttackTargets(LevelTeamController enemyTeam, uint ignor = 0, bool highLightChange = false) {
			foreach(LevelTeamSlot item in ActiveCardsSlots) {
				MatchCardController cardView = item.AttachedCard as MatchCardController;
				if(cardView != null) {
					MatchStatsCard oldCard = cardView.MatchCard?.SelectedTargetCard;
					cardView.SelectAttackTarget(enemyTeam, ignor);
					MatchStatsCard newCard = cardView.MatchCard?.SelectedTargetCard;
					if(highLightChange && newCard != null && newCard != oldCard) {
						cardView.owner.Arrow.SetActiveForTime(0.75f);
					}
				}
			}
		}

		/// <summary>
		/// Called on the defending team to highlight what attacker may hit. In limited range mode
		/// only slots attackerIndex-1 to attackerIndex+1 count, e.g. attacker 0 with 4 slots checks
		/// 0–1. Taunts are always lit. Normal cards are lit only when there are no taunts or the
		/// attacker ignores taunt. Stealth cards are lit for stealth hunters, or when nothing else
		/// is targetable.
		/// </summary>
		public void ShowCardReadyToBeAttacked(int attackerIndex, MatchStatsCard attacker, SelectCondition selector = null) {
			List<MatchCardController> attackable = new List<MatchCardController>();
			List<MatchCardController> taunts = new List<MatchCardController>();
			List<MatchCardController> stealths = new List<MatchCardController>();
			if(attacker == null) {
				Debug.LogError("card die before attack");
				return;
			}
			bool isAttakerIgnoreTauntAndStealth = attacker.IgnoreTaunt;
			bool isAttakerStealthHunter = attacker.StealthHunter;

			int startSlotIndex = 0;
			int endSlotIndex = 0;
			if(PrototypeManager.Instance.LimitedRangeMode) {
				startSlotIndex = Mathf.Max(attackerIndex - 1, 0);
				// The end is exclusive, hence +2, and it is capped at the row length.
				endSlotIndex = Mathf.Min(attackerIndex + 2, ActiveCardsSlots.Length);
			}
			else {
				startSlotIndex = 0;
				endSlotIndex = ActiveCardsSlots.Length;
			}
			for(int i = startSlotIndex; i < endSlotIndex; i++) {
				if(ActiveCardsSlots[i] != null) {
					if(ActiveCardsSlots[i].Occupied) {
						MatchCardController victim = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();

						if(selector != null && !selector(victim)) {
							continue;
						}

						switch(victim.MatchCard.DefensePriority) {
							case 1:
							taunts.Add(victim);
							break;

							case -1:
							stealths.Add(victim);
							break;

							default:
							attackable.Add(victim);
							break;

						}
					}
				}
			}

			if(stealths.Count > 0) {
				if(isAttakerStealthHunter || (taunts.Count == 0 && attackable.Count == 0)) {
					foreach(var item in stealths) {
						item.HighlightCard(true);
					}
				}
			}

			foreach(var item in taunts) {
				item.HighlightCard(true);
			}

			if(isAttakerIgnoreTauntAndStealth || taunts.Count == 0) {
				foreach(var item in attackable) {
					item.HighlightCard(true);
				}
			}

		}

		public void HideCardReadyToBeAttacked() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard) {
					MatchCardController cardView = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					cardView.HighlightCard(false);
				}
			}
		}

		/// <summary>
		/// Skips slots with no card object at all. Because an empty active slot keeps a placeholder
		/// card, lighting an unoccupied, unlocked slot means lighting that placeholder's view.
		/// </summary>
		public void HighLightEmptyActiveSlots(bool hightLight) {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i] == null || ActiveCardsSlots[i].AttachedCard == null) {
					continue;
				}

				MatchCardController cardView = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();

				if(hightLight) {
					if(!ActiveCardsSlots[i].Occupied && !ActiveCardsSlots[i].Locked) {
						cardView = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
						if(cardView) {
							cardView.HighlightCard(true);
						}
					}
				}
				else {
					if(cardView) {
						cardView.HighlightCard(false);
					}
				}
			}
		}

		public void SwitchStart() {
			Manager.StartSwitch(this);
		}

		/// <summary>
		/// Fills the first unoccupied active slot with no death callback. It returns true whether
		/// or not a free slot was found.
		/// </summary>
		public bool AddNewCardToActive(LevelCardSetup card) {
			int emptySlotIndex = -1;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(!ActiveCardsSlots[i].Occupied) {
					emptySlotIndex = i;
					break;
				}
			}
			if(emptySlotIndex != -1) {
				ActiveCardsSlots[emptySlotIndex].SetSlot(card.CardID, card.Level, null, card.AltName, card.AbilityIndex, false);
			}

			return true;
		}

		/// <summary>
		/// forceUnlockSlot unlocks the first unoccupied stack slot before it is filled. Like the
		/// active version, it always returns true.
		/// </summary>
		public bool AddNewCardToStack(LevelCardSetup card, bool forceUnlockSlot) {
			int emptySlotIndex = -1;
			for(int i = 0; i < StackCardsSlots.Length; i++) {
				if(!StackCardsSlots[i].Occupied) {
					if(forceUnlockSlot) {
						StackCardsSlots[i].Lock(false);
					}
					emptySlotIndex = i;
					break;
				}
			}
			if(emptySlotIndex != -1) {
				StackCardsSlots[emptySlotIndex].SetSlot(card.CardID, card.Level, null, card.AltName, card.AbilityIndex, true);
			}

			return true;
		}

		/// <summary>
		/// True only for an unlocked slot that is one of this team's active slots, compared by
		/// reference.
		/// </summary>
		public bool IsSlotActive(LevelTeamSlot slot) {
			if(slot != null && !slot.Locked) {
				for(int i = 0; i < ActiveCardsSlots.Length; i++) {
					if(ActiveCardsSlots[i] == slot) {
						return true;
					}
				}
			}
			return false;
		}

		public int NumActiveCards() {
			int count = 0;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					count++;
				}
			}
			return count;
		}

		public int NumStackCards() {
			int count = 0;
			for(int i = 0; i < StackCardsSlots.Length; i++) {
				if(StackCardsSlots[i].Occupied) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Cards that left the team since init: e.g. 6 at init with 2 active and 1 in stack gives
		/// 3.
		/// </summary>
		public int NumLostCards() {
			return numOfTeamCards - ( NumActiveCards() + NumStackCards() );
		}

		/// <summary>
		/// Returns null when the index is past the row or the slot is unoccupied.
		/// </summary>
		public MatchCardController GetActiveCardController(int index) {
			if(ActiveCardsSlots.Length > index && ActiveCardsSlots[index].Occupied) {
				return ActiveCardsSlots[index].AttachedCard.GetComponent<MatchCardController>();
			}

			return null;
		}

		/// <summary>
		/// Collects occupied slots directly right and left of the middle card's own slot, right
		/// first, up to two cards. The middle card is never included.
		/// </summary>
		public MatchCardController[] GetSplashAffected(MatchCardController middle) {
			int middleIndex = middle.owner.SlotIndex;
			List<MatchCardController> neighbours = new List<MatchCardController>();

			if(( middleIndex + 1 ) < ActiveCardsSlots.Length && ActiveCardsSlots[middleIndex + 1].Occupied) {
				neighbours.Add(ActiveCardsSlots[middleIndex + 1].AttachedCard.GetComponent<MatchCardController>());
			}

			if(( middleIndex - 1 ) > -1 && ActiveCardsSlots[middleIndex - 1].Occupied) {
				neighbours.Add(ActiveCardsSlots[middleIndex - 1].AttachedCard.GetComponent<MatchCardController>());
			}

			return neighbours.ToArray();
		}

		/// <summary>
		/// ignor is excluded by reference, and selector filters the rest; both may be null.
		/// </summary>
		public MatchCardController[] GetAllAffected(MatchCardController ignor, SelectCondition selector = null) {
			List<MatchCardController> cards = new List<MatchCardController>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					if(ignor == null || card != ignor) {
						if(selector == null || selector(card)) {
							cards.Add(card);
						}
					}
				}
			}

			return cards.ToArray();
		}

		/// <summary>
		/// Random.Range with int bounds excludes the upper bound, so every gathered card can be
		/// picked. Returns null when none qualify.
		/// </summary>
		public MatchCardController GetRandomMatchStatsCard(MatchStatsCard excepted = null, SelectCondition selector = null) {
			List<MatchCardController> cards = new List<MatchCardController>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					if(card != null) {
						if(excepted == null || excepted != card.MatchCard) {
							if(selector == null || selector(card)) {
								cards.Add(card);
							}
						}
					}
				}
			}

			if(cards.Count > 0) {
				int index = Random.Range(0, cards.Count);
				return cards[index];
			}

			return null;
		}

		/// <summary>
		/// Keeps the lowest-Health occupied card. The strict &gt; keeps the earlier slot on ties:
		/// healths 5,3,3 pick slot 1.
		/// </summary>
		public MatchCardController GetWeaknessCard(MatchStatsCard excepted = null) {
			BaseCardController lowHP = null;

			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					if(lowHP == null) {
						lowHP = ActiveCardsSlots[i].AttachedCard;
					}
					else {
						BaseCardController temp = ActiveCardsSlots[i].AttachedCard;
						if(temp != null) {
							lowHP = lowHP.MatchCard.Health > temp.MatchCard.Health ? temp : lowHP;
						}
					}
				}
			}
			return lowHP.GetComponent<MatchCardController>();
		}

		public MatchCardController GetMatchCardControllerByMatchStatsCard(MatchStatsCard matchCard) {
			MatchCardController cardController = null;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied && ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard == matchCard) {
					cardController = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					break;
				}
			}

			return cardController;
		}

		/// <summary>
		/// Searches outward from index. Bit 1 of ignor ignores taunts; bit 2 treats stealth cards
		/// as normal. It records the nearest taunt, nearest stealth and nearest non-stealth card,
		/// then returns stealth for hunters, else taunt unless ignored, else the nearest card, else
		/// stealth.
		/// </summary>
		public MatchCardController GetCardNearOccupiedController(int index, MatchStatsCard attacker, SelectCondition selector = null, uint ignor = 0) {
			MatchCardController card = null;
			MatchCardController taunt = null;
			MatchCardController stealth = null;
			if(ActiveCardsSlots.Length <= index) {
				Debug.LogError("card index is out of acctive slots");
				return null;
			}
			if(attacker == null) {
				Debug.LogError("card die before attack");
				return null;
			}
			// Taunt can be skipped either by the card's own IgnoreTaunt or by bit 1 of the
			// caller's ignor mask.
			bool isAttakerIgnoreTauntAndStealth = attacker.IgnoreTaunt || (ignor & 1) != 0;
			bool isAttakerStealthHunter = attacker.StealthHunter;


			int leftBoarder = 0;
			int rightBoarder = 0;
			if(PrototypeManager.Instance.LimitedRangeMode) {
				leftBoarder = Mathf.Max(index - 1, 0);
				rightBoarder = Mathf.Min(index + 2, ActiveCardsSlots.Length);
			}
			else {
				leftBoarder = 0;
				rightBoarder = ActiveCardsSlots.Length;
			}

			//center(1) -> left/right(0) -> -right/left(0)
			int step = 0;
			bool reachedCard = false;
			// Starting reachedTaunt as true stops the search from ever recording a taunt when
			// taunts are ignored.
			bool reachedTaunt = isAttakerIgnoreTauntAndStealth;
			bool reachedStealth = false;
			bool reachAll = reachedCard && reachedTaunt && reachedStealth;
			// The step goes 0, 1, -1, 2, -2, … so index 2 visits 2, 3, 1, 4, 0. The loop runs
			// while either border is still in reach and not all three kinds have been found.
			while(( (leftBoarder <= ( index - Mathf.Abs(step)) ) || ( rightBoarder >= ( index + Mathf.Abs(step)) ) ) && !reachAll) {
				int currentIndex = index + step;
				// Clamp leaves currentIndex unchanged only inside [left, right-1], so probes past
				// a border are skipped without ending the loop.
				bool inAvableRange = Mathf.Clamp(currentIndex, leftBoarder, rightBoarder - 1) == currentIndex;
				if(inAvableRange) {
					if(ActiveCardsSlots[currentIndex] != null && ActiveCardsSlots[currentIndex].Occupied) {
						MatchCardController output = ActiveCardsSlots[currentIndex].AttachedCard.GetComponent<MatchCardController>();
						if(selector == null || selector(output)) {
							if(!reachedTaunt && output.MatchCard.DefensePriority > 0) {

								taunt = output;
								reachedTaunt = true;
							}

							// A taunt card lands in the else branch too, so it can also be the
							// nearest normal card.
							if(( output.MatchCard.DefensePriority < 0 ) && ( ( ignor & 2 ) == 0 )) {
								if(!reachedStealth) {
									stealth = output;
									reachedStealth = true;
								}
							}
							else {
								if(!reachedCard) {

									reachedCard = true;
									card = output;
									if(!isAttakerStealthHunter) {
										// Once a normal card is found, a non-hunter has no use for
										// stealth cards, so that search is marked done.
										reachedStealth = true;
									}
								}
							}
						}
					}
				}
				reachAll = reachedCard && reachedTaunt && reachedStealth;
				// A positive step is mirrored to the left; a zero or negative one is mirrored and
				// then grows by one.
				if(step > 0) { step *= -1; }

				else {
					step *= -1;
					step++;
				}

			}

			if(isAttakerStealthHunter && stealth != null) {
				return stealth;
			}

			if(( !isAttakerIgnoreTauntAndStealth ) && taunt != null) {
				return taunt;
			}

			if(card != null) {
				return card;
			}

			return stealth;
		}

		/// <summary>
		/// Active cards below MaxHealth.
		/// </summary>
		public MatchCardController[] GetAllHarmedCard() {
			List<MatchCardController> cards = new List<MatchCardController>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					if(card.MatchCard.Health < card.MatchCard.MaxHealth) {
						cards.Add(card);
					}
				}
			}

			return cards.ToArray();
		}

		/// <summary>
		/// Active cards with positive Poison.
		/// </summary>
		public MatchCardController[] GetAllPoisonedCard() {
			List<MatchCardController> cards = new List<MatchCardController>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
					if(card.MatchCard.Poison > 0) {
						cards.Add(card);
					}
				}
			}

			return cards.ToArray();
		}

		/// <summary>
		/// First active slot whose card object has the given LinkedCardID; index is -1 and the
		/// result null when none matches.
		/// </summary>
		public BaseCardController GetCardByCardID(CardID cardID, out int index) {
			index = -1;
			BaseCardController result = null;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.LinkedCardID == cardID) {
					index = i;
					result = ActiveCardsSlots[i].AttachedCard;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// The instant layout puts each card at base + sign(base)·30·DefensePriority, and empty
		/// slots back at the base. With base -200, a taunt goes to -230 and a stealth card to -170.
		/// Unity's Mathf.Sign(0) is 1. Manager is told once the layout is done; in the animated
		/// path the coroutine does that at its end.
		/// </summary>
		public void RedrawSlotByDefensePriority(bool anim = false) {
			if(anim) {
				StartCoroutine(RedrawSlotByDefensePriorityAnim());
			}
			else {
				float defenceStep = Different / 2;
				for(int i = 0; i < ActiveCardsSlots.Length; i++) {
					if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.LinkedCardID != CardID.Undefined && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
						int DefensePriority = ActiveCardsSlots[i].AttachedCard.MatchCard.DefensePriority;
						float slotPosY = _defaultSlotPosY + Mathf.Sign(_defaultSlotPosY) * defenceStep * DefensePriority;
						Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
						slotPos.y = slotPosY;
						ActiveCardsSlots[i].transform.localPosition = slotPos;
					}
					else {
						Vector3 pos = ActiveCardsSlots[i].transform.localPosition;
						pos.y = _defaultSlotPosY;
						ActiveCardsSlots[i].transform.localPosition = pos;
					}
				}

				Manager.ResortComplete(this);
			}
		}

		/// <summary>
		/// Sums Teammate.Value per class over active cards. Two cards of one class with values 2
		/// and 3 give a total of 5. If their stats differ, an error is logged and the first card's
		/// stat is kept. The totals are then applied over time.
		/// </summary>
		public void GiveAllCardsRaceBonus() {
			Dictionary<PlayerClassTag, TeammateInfo> RaceBonus = new Dictionary<PlayerClassTag, TeammateInfo>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
					MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
					if(card != null && card.Class != PlayerClassTag.None) {
						if(RaceBonus.ContainsKey(card.Class)) {
							RaceBonus[card.Class].Value += card.Teammate.Value;
							if(RaceBonus[card.Class].Stat != card.Teammate.Stat) {
								Debug.LogError("Not same stats on race bonus");
							}
						}
						else {
							// A fresh TeammateInfo holds the running total, so += doesn't change
							// the first card's own Teammate.
							TeammateInfo t = new TeammateInfo(card.Teammate.ID, card.Teammate.Value, card.Teammate.Stat);
							RaceBonus.Add(card.Class, t);
						}
					}
				}
			}

			StartCoroutine(GiveAllCardsRaceBonusAnim(RaceBonus));
		}

		/// <summary>
		/// Each class member is raised to the class total: values 2 and 3 with total 5 gain 3 and
		/// 2. Without SkipIntro, the faction label is shown first and each stat gain gets a pause.
		/// With it, no label is shown and the timings shrink. Manager is told after every class is
		/// done.
		/// </summary>
		private System.Collections.IEnumerator GiveAllCardsRaceBonusAnim(Dictionary<PlayerClassTag, TeammateInfo> RaceBonus) {
			List<MatchStatsCard> cardsToAddAbility = new List<MatchStatsCard>();
			foreach(var item in RaceBonus) {
				int addedValue = 0;
				for(int i = 0; i < ActiveCardsSlots.Length; i++) {
					if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
						MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
						if(card != null && card.Class == item.Key) {
							int toAdd = item.Value.Value - card.Teammate.Value;

							if(toAdd > 0) {
								cardsToAddAbility.Add(card);
								addedValue += toAdd;
							}
						}
					}
				}

				if(addedValue > 0) {
					float ShowLabelBeforeAdd = 0;
					float ShowTime = 0.25f;
					float AbilityShowTime = 0.5f;
					if(!Manager.SkipIntro) {
						ShowTime = 1;
						AbilityShowTime = 0.2f;
						if(FactionBonus && !Manager.SkipIntro) {
							FactionBonus.ShowFactionBonus(item.Key);
							ShowLabelBeforeAdd = FactionBonus.ShowLabelBeforeAdd;
							ShowTime = FactionBonus.ShowTime;
						}
						// Waits for the label's own lead-in before the first stat gain.
						yield return new WaitForSeconds(ShowLabelBeforeAdd);
					}
					for(int i = 0; i < cardsToAddAbility.Count; i++) {
						int toAdd = item.Value.Value - cardsToAddAbility[i].Teammate.Value;

						cardsToAddAbility[i].Controller.AddStats(item.Value.Stat, toAdd, true);
						yield return new WaitForSeconds(AbilityShowTime);
					}
					// Pads the class's showing to ShowTime in total: with ShowTime 1 and 3 cards
					// at 0.2 s, 0.4 s more is waited.
					yield return new WaitForSeconds(ShowTime - cardsToAddAbility.Count * AbilityShowTime);
				}

				// The list is reused for the next class.
				cardsToAddAbility.Clear();
			}

			Manager.FactionBonusAdded(this);
		}

		/// <summary>
		/// Animates groups of distinct DefensePriority values in descending order, e.g. 1, 0, -1,
		/// so taunts settle before stealth cards. Priority 0 groups are skipped. Each group eases
		/// from base to its offset, then snaps and shows its taunt or stealth effect. Manager is
		/// told when all groups are done.
		/// </summary>
		private IEnumerator RedrawSlotByDefensePriorityAnim() {
			List<int> values = new List<int>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				BaseCardController card = ActiveCardsSlots[i].AttachedCard;
				if(ActiveCardsSlots[i].Occupied) {
					int value = card.MatchCard.DefensePriority;
					if(!values.Contains(value)) {
						values.Add(value);
					}
				}
			}
			values.Sort(( a, b ) => b.CompareTo(a));

			float step = Different / 2;
			float slotPosStandart = _defaultSlotPosY;

			for(int it = 0; it < values.Count; it++) {
				float time = 0;

				float slotPosY = _defaultSlotPosY + Mathf.Sign(_defaultSlotPosY) * step * values[it];
				while(time < 1 && values[it] != 0) {
					// Rate 2.5 per second takes about 0.4 s per group; 10 under SkipIntro takes
					// about 0.1 s.
					time += Time.deltaTime * ( Manager.SkipIntro ? 10 : 2.5f );
					for(int i = 0; i < ActiveCardsSlots.Length; i++) {
						bool haveCardOnSlot = ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.LinkedCardID != CardID.Undefined && ActiveCardsSlots[i].AttachedCard.MatchCard != null;
						if(haveCardOnSlot) {
							int value = ActiveCardsSlots[i].AttachedCard.MatchCard.DefensePriority;
							if(value == values[it]) {
								Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
								slotPos.y = Mathf.SmoothStep(slotPosStandart, slotPosY, time);
								ActiveCardsSlots[i].transform.localPosition = slotPos;
							}
						}
					}
					// Arrows follow the moving slots each frame.
					Manager.RedrawArrows();
					yield return null;
				}

				if(values[it] != 0) {
					for(int i = 0; i < ActiveCardsSlots.Length; i++) {
						bool haveCardOnSlot = ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.LinkedCardID != CardID.Undefined && ActiveCardsSlots[i].AttachedCard.MatchCard != null;
						if(haveCardOnSlot) {
							int value = ActiveCardsSlots[i].AttachedCard.MatchCard.DefensePriority;
							if(value == values[it]) {
								if(value == 1 || value == -1) {
									MatchCardController cardControllerSelectedCard = ActiveCardsSlots[i].AttachedCard as MatchCardController;
									if(cardControllerSelectedCard) {
										if(value == 1) {
											cardControllerSelectedCard.ShowTauntActivated();
										}
										else {
											cardControllerSelectedCard.ShowStealthActivateted();
										}
									}

								}
								Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
								slotPos.y = slotPosY;
								ActiveCardsSlots[i].transform.localPosition = slotPos;
							}
						}
					}

					// When player2's row changes, player1 retargets with highlights so the new
					// taunts or stealth cards are shown. After taunts it passes ignor 2, which
					// counts stealth cards as normal; after stealth it passes 0.
					if(this == Manager.player2 && values[it] != 0) {
						yield return new WaitForSeconds(Manager.SkipIntro ? 0 : 0.75f);
						switch(values[it]) {
							case 1:
							Manager.player1.SelectAttackTargets(Manager.player2, 2, true);
							break;

							case -1:
							Manager.player1.SelectAttackTargets(Manager.player2, 0, true);
							break;

							default:
							break;
						}
						yield return new WaitForSeconds(Manager.SkipIntro ? 0 : 0.25f);
					}
				}
			}

			Manager.ResortComplete(this);
		}

		internal void RedrawArrows() {
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				// Only MatchCardController cards have arrows to refresh.
				if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard is MatchCardController) {
					( (MatchCardController)ActiveCardsSlots[i].AttachedCard ).UpdateArrow();
				}
			}
		}

		/// <summary>
		/// A team with no active card pulls in stack slot 0 if it has stack cards; otherwise it is
		/// eliminated. Every active slot's switch state is reset for the new turn either way.
		/// </summary>
		internal void BeforeStartTurn() {
			if(NumActiveCards() <= 0) {
				if(NumStackCards() > 0) {
					// Slot 0 works because SortStackTeam, run after each move, packs stack cards
					// toward the front.
					this.MoveFromStackToActive(0);
				}
				else {
					this.Manager.TeamEliminated(this);
					this.DeactivateAI();
				}
			}
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				ActiveCardsSlots[i].ResetSwitch();
			}
		}

		internal void EndTurn() {
			// Clearing through the setter doesn't notify Manager.
			ReadyForNextTurn = false;

			if(NumActiveCards() <= 0 && NumStackCards() == 0) {
				Manager.TeamEliminated(this);
				DeactivateAI();
			}

		}

		internal void AITurn() {
			if(AIBrain != null) {
				// The brain plays this team's turn.
				AIBrain.EndTurn();
			}
			else {
				// Logs whether the brainless team is player1.
				Debug.LogError("AI turn not have AI brain, it is player AI: " + ( Manager.player1 == this ));
			}
		}

		internal void SwitchEnd() {
			Manager.EndSwitch(this);
		}

		/// <summary>
		/// Both layouts set every active slot's y. When both are enabled, the defense layout runs
		/// last and overrides the initiative one.
		/// </summary>
		private void RedrawSlots() {
			if(PrototypeManager.Instance.InitiativePriority && PrototypeManager.Instance.InitiativeVisualization) {
				RedrawSlotByInitiative();
				Manager.RedrawArrows();
			}

			if(PrototypeManager.Instance.DefensePriorityVisualization) {
				RedrawSlotByDefensePriority();
				Manager.RedrawArrows();
			}
		}

		/// <summary>
		/// Listener for Manager.OnShowTurnControl. true marks every occupied stack card as
		/// selectable, false deselects them. With 4 active cards, true is forced to false because
		/// no more cards may be played.
		/// </summary>
		private void ShowChooseNewCard(bool obj) {
			if(obj && NumActiveCards() == 4) {
				obj = false;
			}

			for(int i = 0; i < StackCardsSlots.Length; i++) {
				if(StackCardsSlots[i].AttachedCard != null && StackCardsSlots[i].AttachedCard.View != null) {
					if(StackCardsSlots[i].Occupied) {
						if(obj) {
							StackCardsSlots[i].AttachedCard.View.SelectCard();
						}
						else {
							if(StackCardsSlots[i].AttachedCard != null) {
								StackCardsSlots[i].AttachedCard.View.DeselectCard();
							}
						}
					}
					else {
						if(StackCardsSlots[i].AttachedCard != null) {
							StackCardsSlots[i].AttachedCard.View.DeselectCard();
						}
					}
				}
			}
		}

		/// <summary>
		/// Teammate bonuses go both ways for a card entering play. Each active card whose
		/// Teammate.ID equals the new card gets its bonus, and the new card gets its own when any
		/// active card matches its Teammate.ID. UsedTeammateBonus stops a second grant.
		/// </summary>
		private void CheckNewTeammates(MatchStatsCard newCard) {
			CardID newTeammate = newCard.Teammate != null ? newCard.Teammate.ID : CardID.Undefined;
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
					if(card.Teammate != null && !card.UsedTeammateBonus && card.Teammate.ID == newCard.card) {
						card.Controller.AddTeamateBonus();
					}

					if(newCard.Teammate != null && !newCard.UsedTeammateBonus && newCard.Teammate.ID == card.card) {
						newCard.Controller.AddTeamateBonus();
					}
				}
			}
		}

		/// <summary>
		/// Recomputes teammate bonuses after a death. An active card with its teammate still in the
		/// row gains the bonus if it hasn't got it. One that has the bonus but no teammate left
		/// loses it.
		/// </summary>
		private void CheckTeammates() {
			List<CardID> nonTeammates = new List<CardID>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				bool haveTeammate = false;
				if(ActiveCardsSlots[i].Occupied) {
					MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
					for(int j = 0; j < ActiveCardsSlots.Length; j++) {
						if(i != j && ActiveCardsSlots[j].Occupied) {
							if(card.Teammate != null && card.Teammate.ID == ActiveCardsSlots[j].AttachedCard.LinkedCardID) {
								haveTeammate = true;
								if(!card.UsedTeammateBonus) {
									card.Controller.AddTeamateBonus();
								}
								break;
							}
						}
					}

					if(card.UsedTeammateBonus && !haveTeammate) {
						card.Controller.RemoveTeamateBonus();
					}
				}
			}
		}

		/// <summary>
		/// Undoes the dead card's race contribution: each surviving active card of the same class
		/// loses the dead card's Teammate value, e.g. +2 Attack becomes -2. Returns early for null
		/// or classless cards.
		/// </summary>
		private void RemoveRaceBonus(MatchStatsCard oldCard) {
			if(oldCard == null || oldCard.Class == PlayerClassTag.None) {
				return;
			}

			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
					if(card != oldCard && card.Class == oldCard.Class && oldCard.Teammate != null) {
						card.Controller.AddStats(oldCard.Teammate.Stat, oldCard.Teammate.Value * -1, true);
					}
				}
			}
		}

		/// <summary>
		/// Pairs the new card with each same-class active card. The new card gains each partner's
		/// Teammate stat and each partner gains the new card's. checkToIndex limits the scan to
		/// slots 0..checkToIndex, so 1 checks slots 0 and 1; -1 checks all. The faction label shows
		/// only if some bonus was applied.
		/// </summary>
		private void CheckNewCardRace(MatchStatsCard newCard, int checkToIndex = -1) {
			if(newCard.Class == PlayerClassTag.None) {
				return;
			}

			bool havePair = false;
			int endIndex = checkToIndex < 0 ? ActiveCardsSlots.Length : Mathf.Min(ActiveCardsSlots.Length, checkToIndex + 1);
			for(int i = 0; i < endIndex; i++) {
				if(ActiveCardsSlots[i].Occupied) {
					MatchStatsCard card = ActiveCardsSlots[i].AttachedCard.MatchCard;
					if(card != newCard && card.Class == newCard.Class) {
						if(card.Teammate != null) {
							newCard.Controller.AddStats(card.Teammate.Stat, card.Teammate.Value, true);
							havePair = true;
						}
						if(newCard.Teammate != null) {
							card.Controller.AddStats(newCard.Teammate.Stat, newCard.Teammate.Value, true);
							havePair = true;
						}
					}
				}
			}

			if(havePair && FactionBonus) {
				FactionBonus.ShowFactionBonus(newCard.Class);
			}
		}

		/// <summary>
		/// Puts every active slot back at the base height. Stealth cards get ignoreStealth set and
		/// their stealth visual turned off at this starting layout.
		/// </summary>
		private void StandartPosCards() {
			float defenceStep = Different / 2;
			float slotPosStandart = _defaultSlotPosY;

			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
				slotPos.y = slotPosStandart;
				ActiveCardsSlots[i].transform.localPosition = slotPos;
				if(ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
					int value = ActiveCardsSlots[i].AttachedCard.MatchCard.DefensePriority;
					if(value == -1) {
						MatchCardController cardController = ActiveCardsSlots[i].AttachedCard as MatchCardController;
						cardController.ignoreStealth = true;
						cardController.View.SetActiveStealth(false);
					}
				}
			}
		}

		/// <summary>
		/// Spreads cards by distinct Initiative values in ascending order across the full span.
		/// With values [2,5,9], step is 30: the lowest goes to base-30·sign, 5 stays at base, 9
		/// goes to base+30·sign. With one distinct value or none, every slot stays at base.
		/// </summary>
		private void RedrawSlotByInitiative() {
			List<int> values = new List<int>();
			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				BaseCardController card = ActiveCardsSlots[i].AttachedCard;
				if(ActiveCardsSlots[i].Occupied) {
					int value = card.MatchCard.Initiative;
					if(!values.Contains(value)) {
						values.Add(value);
					}
				}
			}

			values.Sort((a, b) => a.CompareTo(b));
			// Max keeps the divisor at least 1 when there are zero or one distinct values.
			float step = Different / Mathf.Max(values.Count - 1, 1);

			for(int i = 0; i < ActiveCardsSlots.Length; i++) {
				if(values.Count > 1 && ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.LinkedCardID != CardID.Undefined && ActiveCardsSlots[i].AttachedCard.MatchCard != null) {
					int Initiative = ActiveCardsSlots[i].AttachedCard.MatchCard.Initiative;
					int index = values.FindIndex(x => x == Initiative);
					float slotPosY = _defaultSlotPosY - Mathf.Sign(_defaultSlotPosY) * Different / 2 + Mathf.Sign(_defaultSlotPosY) * step * index;
					Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
					slotPos.y = slotPosY;
					ActiveCardsSlots[i].transform.localPosition = slotPos;
				}
				else {
					Vector3 slotPos = ActiveCardsSlots[i].transform.localPosition;
					slotPos.y = _defaultSlotPosY;
					ActiveCardsSlots[i].transform.localPosition = slotPos;
				}
			}
		}

		/// <summary>
		/// The slots already hold swapped stats. Each slot with a card jumps to the other's spot
		/// and slides back to its own in about 0.2 s (rate 5), then both teams retarget. Turn
		/// controls are hidden during a human swap and shown again afterwards.
		/// </summary>
		private IEnumerator SwitchCardAnimated(LevelTeamSlot levelTeamSlot1, LevelTeamSlot levelTeamSlot2, bool isAI) {
			if(!isAI) {
				Manager.OnShowTurnControl.Dispatch(false);
			}
			RedrawSlots();
			Vector3 posCard1 = levelTeamSlot1.transform.position;
			Vector3 posCard2 = levelTeamSlot2.transform.position;

			if(levelTeamSlot1.AttachedCard) {
				levelTeamSlot1.transform.position = posCard2;
			}

			if(levelTeamSlot2.AttachedCard) {
				levelTeamSlot2.transform.position = posCard1;
			}
			float time = 0;
			while(time < 1) {
				if(levelTeamSlot1.AttachedCard) {
					levelTeamSlot1.transform.position = Vector3.Lerp(posCard2, posCard1, time);
				}
				if(levelTeamSlot2.AttachedCard) {
					levelTeamSlot2.transform.position = Vector3.Lerp(posCard1, posCard2, time);
				}
				time += Time.deltaTime * 5;
				yield return null;
			}

			// Snaps to the exact end positions, because the last lerp step stops short of time 1.
			levelTeamSlot1.transform.position = posCard1;
			levelTeamSlot2.transform.position = posCard2;

			Manager.player1.SelectAttackTargets(Manager.player2);
			Manager.player2.SelectAttackTargets(Manager.player1);

			if(!isAI) {
				Manager.OnShowTurnControl.Dispatch(true);
			}
		}
	}
}
