/*
 * Runs one card in a match battle: its turn, attack animation, damage and healing, stat changes,
 * death and target arrow. StartTurn starts the Turn coroutine. Turn applies poison and stun, may
 * fire the active ability, picks a target and sets the Animator "Attack" trigger. Animation events
 * then come back through MatchViewAnimatorBehaviour into AttackAnimation, which deals the damage,
 * and EndAttack, which repeats the attack or ends the turn. While Target is non-zero, Update moves
 * the card between its slot and the target. RunningTurn is shared state: TakeDamage does not kill
 * the card while it is set, so a death during the turn is resolved by EndAttack or Turn.
 */
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.EditorUtils;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Passes animation events from the Animator's object to the linked card controller. SetupAnimator
/// fills in controller. Until then both events are ignored.
/// </summary>
[RequireComponent(typeof (Animator))]
public class MatchViewAnimatorBehaviour : ViewAnimatorBehaviour
{
    public Assets.Scripts.Graphic.LeveledCards.MatchCardController controller;

    /// <summary>
    /// Leads to AttackAnimation, which is where the hit damage is actually applied.
    /// </summary>
    public void AttackAnimationEvent()
    {
        if (controller) controller.AttackAnimation();
    }

    /// <summary>
    /// Leads to EndAttack, which either starts the next attack or ends the turn.
    /// </summary>
    public void EndAttackAnimationEvent()
    {
        if (controller) controller.EndAttack();
    }
}

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class MatchCardController : BaseCardController
    {
        public LevelTeamSlot owner;
        /// <summary>
        /// Vector3.zero means no attack is in progress. Any other value makes Update pull the card
        /// toward it. NextAttack and Turn set it 10 units lower in z than the victim.
        /// </summary>
        public Vector3 Target = Vector3.zero;
        /// <summary>
        /// Not written by this class. Update reads it every frame: 0 keeps the card on its slot and
        /// 1 puts it at Target.
        /// </summary>
        public float LerpAttack;

        public Animator cardAnim;
        public CardEffectDisplay Effect;

        /// <summary>
        /// True while this card's turn is running. TakeDamage skips Die while it is set, leaving
        /// the death check to EndAttack or Turn.
        /// </summary>
        public bool RunningTurn;

        /// <summary>
        /// Current victim. Turn chooses it, and EndAttack may replace it between repeated attacks
        /// when the old victim's slot has emptied.
        /// </summary>
        private MatchCardController _toAttack;
        private MatchCardController[] areaAttack;
        /// <summary>
        /// Attacks left this turn. Turn loads it from AttacksNum and EndAttack decrements it once
        /// per finished swing.
        /// </summary>
        private int _numOfAttack = 1;
        /// <summary>
        /// One-shot flag read and reset by Die.
        /// </summary>
        private bool _stopDying;
        private bool _useAbility = true;
        public bool HighlightedCard = false;
        internal bool ignoreStealth;

        /// <summary>
        /// Removing before adding keeps a single SwitchAbility listener, even though OnEnable
        /// registers the same one.
        /// </summary>
        private void Start()
        {
            name = "CardBase";
            if (View)
            {
                var btn = View.GetAbilityButton();
                if (btn == null) return;
                btn.onClick.RemoveListener(SwitchAbility);
                btn.onClick.AddListener(SwitchAbility);
            }
        }

        /// <summary>
        /// Links the parent MatchViewAnimatorBehaviour back to this card so animation events reach
        /// it. It also turns on the Canvas's own sorting and rebinds the Animator one frame later.
        /// </summary>
        public void SetupAnimator()
        {
            cardAnim = transform.GetComponentInParent<Animator>();
            var controller = transform.GetComponentInParent<MatchViewAnimatorBehaviour>();
            if (controller)
            {
                controller.controller = this;
            }
           
            GetComponent<Canvas>().overrideSorting = true;
            StartCoroutine(RebindAnimator(cardAnim));
        }

        /// <summary>
        /// Rebind is delayed by one frame with yield return null.
        /// </summary>
        private IEnumerator RebindAnimator(Animator cardAnimation)
        {
            yield return null;
            cardAnim.Rebind();

        }

        /// <summary>
        /// Decides whether Turn fires the active ability on its own. The setter also mirrors the
        /// value on the view.
        /// </summary>
        public bool UseAbility
        {
            get { return _useAbility; }
            set
            {
                _useAbility = value;
                if (View)
                    View.SetActiveAbility(value);
            }
        }

        /// <summary>
        /// One-shot: Turn waits 2 s after the start-turn signal when this is set, then clears it.
        /// </summary>
        public bool DelayStartTurn { get; set; }

        /// <summary>
        /// When true, the next Die call cancels the death, restores the view and resets the flag to
        /// false.
        /// </summary>
        public bool StopDying
        {
            get { return _stopDying; }
            set { _stopDying = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (View)
            {
                var btn = View.GetAbilityButton();
                if (btn != null)
                {
                    btn.onClick.RemoveListener(SwitchAbility);
                    btn.onClick.AddListener(SwitchAbility);
                }
            }
        }

        /// <summary>
        /// Removes the listener so the button does nothing for a disabled card.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (View)
            {
                var btn = View.GetAbilityButton();
                if (btn == null) return;
                btn.onClick.RemoveListener(SwitchAbility);
            }
        }

        /// <summary>
        /// Interpolates from the slot position each frame rather than from the current position, so
        /// where the card sits depends only on LerpAttack.
        /// </summary>
        private void Update()
        {
            if (Target != Vector3.zero)
            {
                transform.position = Vector3.Lerp(owner.transform.position, Target, LerpAttack);
            }
        }

        /// <summary>
        /// Example: AttacksNum 2 gives _numOfAttack 2. The first call leaves 1, so if the card is
        /// alive it repeats the attack, re-picking the victim when its slot is empty. The second
        /// call leaves 0 and finishes the turn.
        /// </summary>
        public void EndAttack()
        {
            _numOfAttack--;
            if (_numOfAttack > 0 && MatchCard.Health > 0)
            {
                if (_toAttack != null && _toAttack.LinkedCardID == CardID.Undefined)
                {
                    // Asks the victim's own team controller for the nearest occupied card, so the
                    // replacement stays on the same side.
                    _toAttack = _toAttack.owner.controller.GetCardNearOccupiedController(owner.SlotIndex, MatchCard, null);
                }
                if (_toAttack != null && _toAttack.LinkedCardID != CardID.Undefined)
                {
                    NextAttack();
                    return;
                }
            }
            // Clearing Target stops Update from moving the card, and the card then snaps back to
            // its slot.
            Target = Vector3.zero;
            if (owner)
            {
                transform.position = owner.transform.position;
            }
            RunningTurn = false;

            // The end-turn signal fires before the health check, so its listeners run even when
            // the card dies below.
            if (MatchCard != null)
            {
                MatchCard.SignalOnEndTurn.Dispatch();
            }
            // Handles a death that TakeDamage held back during the turn, such as spike damage
            // taken while attacking.
            if (MatchCard != null && MatchCard.Health <= 0)
            {
                Die();
            }
            else
            {
                if (MatchCard != null)
                {
                    MatchCard.SignalAfterAttack.Dispatch();
                }
                if (MatchCard.ActiveAbility != null)
                {
                    UpdateAbility();
                }
            }          
        }

        /// <summary>
        /// The main victim always takes the hit. Splash and All also hit every card the enemy
        /// controller returns, each for the full Attack value. Every hit goes through TakeAttack,
        /// so armor, shield and spike apply to each one separately.
        /// </summary>
        public void AttackAnimation()
        {
            _toAttack.TakeAttack(MatchCard.Attack, this);

            LevelTeamController enemyController = _toAttack.owner.controller;
            MatchCardController[] afected = null;
            switch (MatchCard.AttackType)
            {
                case PlayerAttackType.Splash:
                    SoundManager.PlaySFX(SoundModel.Instance.AttackSplash);
                    afected = enemyController.GetSplashAffected(_toAttack);
                    break;
                case PlayerAttackType.All:
                    SoundManager.PlaySFX(SoundModel.Instance.AttackAll);
                    afected = enemyController.GetAllAffected(_toAttack);
                    break;
                default:
                    SoundManager.PlaySFX(SoundModel.Instance.RandomAttack);
                    break;
            }

            if (afected != null)
            {
                for (int i = 0; i < afected.Length; i++)
                {
                    afected[i].TakeAttack(MatchCard.Attack, this);
                }
            }
        }

        /// <summary>
        /// Repeats the swing on _toAttack without target selection or the before-attack signal.
        /// </summary>
        public void NextAttack()
        {
            if (_toAttack != null)
            {
                Target = new Vector3(_toAttack.transform.position.x, _toAttack.transform.position.y, _toAttack.transform.position.z - 10);
                cardAnim.SetTrigger("Attack");
                RunningTurn = true;
            }
        }

        /// <summary>
        /// Returns at once; the turn goes on across frames, waits and animation events.
        /// </summary>
        public void StartTurn(LevelTeamController enemy)
        {
            StartCoroutine(Turn(enemy));
        }

        /// <summary>
        /// Steps run in this order: poison, stun, start-turn signal, optional delay, attack count,
        /// ability, target choice, then either the attack or an immediate EndAttack.
        /// </summary>
        private IEnumerator Turn(LevelTeamController enemy)
        {
            if (LinkedCardID == CardID.Undefined)
                yield break;

            if (MatchCard == null)
                yield break;

            RunningTurn = true;
            if (MatchCard.Poison > 0)
            {
                // Pure poison damage skips armor and shield. RunningTurn is already true, so
                // TakeDamage does not kill; death is checked here after the 1 s pause.
                TakeDamage(MatchCard.Poison, null, true);
                yield return new WaitForSeconds(1f);
                if (MatchCard != null && MatchCard.Health <= 0)
                {
                    Die();
                    yield break;
                }
            }
            if (MatchCard.Stun > 0)
            {
                // Each skipped turn uses up one stun point, so Stun 2 skips two turns. RunningTurn
                // is reset here because EndAttack is never reached.
                MatchCard.Stun--;
                cardAnim.SetTrigger("Stuned");
                yield return new WaitForSeconds(0.2f);
                UpdateView();
                RunningTurn = false;
                yield break;
            }


            MatchCard.SignalOnStartTurn.Dispatch();
            if (DelayStartTurn)
            {
                DelayStartTurn = false;
                yield return new WaitForSeconds(2f);
            }
            // Read after the start-turn signal, so its listeners can change this turn's count. An
            // ability applied just below no longer affects it.
            _numOfAttack = MatchCard.AttacksNum;
            
            if (MatchCard.ActiveAbility != null && UseAbility)
            {
                // The 2 s pause happens only when the ability was actually applied.
                if (UseActiveAbility())
                {
                    UpdateAbility();
                    yield return new WaitForSeconds(2f);
                }
            }
            SelectAttackTarget(enemy);
            if (MatchCard.SelectedTargetCard != null)
            {
                _toAttack = MatchCard.SelectedTargetCard.Controller;
            }
            else
            {
                _toAttack = null;
            }

            // With no target or no attacks, EndAttack runs directly. It finds no attack left and
            // finishes the turn, still sending the end-turn signals.
            if (_toAttack != null && _toAttack.LinkedCardID != CardID.Undefined && _numOfAttack > 0)
            {
                MatchCard.SignalBeforeAttack.Dispatch();
                Target = new Vector3(_toAttack.transform.position.x, _toAttack.transform.position.y, _toAttack.transform.position.z - 10);

                if (MatchCard.TauntBreak > 0 && _toAttack.MatchCard.DefensePriority > 0)
                {
                    // Random.Range with ints returns 0 to 99. TauntBreak 30 therefore succeeds on
                    // 31 of the 100 values, and 99 or more always succeeds.
                    var dice = Random.Range(0, 100);
                    if (dice <= MatchCard.TauntBreak)
                    {
                        View.ShowUseAbility();
                        _toAttack.BreakTaunt();
                    }
                }

                cardAnim.SetTrigger("Attack");
            }
            else
            {
                EndAttack();
            }
        }

        /// <summary>
        /// Spike is sent back to the author first as non-pure damage with no author. That means the
        /// author's armor and shield apply, and no life drain follows from it.
        /// </summary>
        public void TakeAttack(int damage, MatchCardController author)
        {
            if (MatchCard.Spike > 0)
            {
                author.TakeDamage(MatchCard.Spike);
            }
            TakeDamage(damage, author);
        }

        /// <summary>
        /// Example: damage 10, Armor 3, minimal attack value 1 gives 7. Shield 5 then caps it at 5,
        /// and Health 4 clamps it to 4, so Health ends at 0. A pure hit skips armor and shield.
        /// </summary>
        public void TakeDamage(int damage, MatchCardController author = null, bool pure = false)
        {
            if (!pure)
            {
                damage = Mathf.Max(damage - MatchCard.Armor, MatchCard.GetMminimalAttackValue());
                if (MatchCard.Shield > 0 && damage > MatchCard.Shield)
                {
                    damage = MatchCard.Shield;
                }
            }

            if (damage <= 0)
            {
                return;
            }

            // The clamp keeps the shown damage and the life drain from exceeding the health the
            // card had left.
            damage = Mathf.Min(damage, MatchCard.Health);

            MatchCard.Health -= damage;

            View.ShowDamage(damage);

            if (author != null && author != null)
                author.DealedDamage(damage);

            // Death during the card's own turn is held back; EndAttack or Turn later calls Die.
            if (MatchCard.Health <= 0 && !RunningTurn)
            {
                Die();
            }
            else
            {
                MatchCard.SignalAfterTakeDamage.Dispatch(damage);
                UpdateMatchCardData(MatchCard);
            }
        }

        /// <summary>
        /// BeforeDie is sent before StopDying is checked, so its listeners can still set that flag
        /// and keep the card alive.
        /// </summary>
        private void Die()
        {
            MatchCard.SignalBeforeDie.Dispatch();
            if (_stopDying)
            {
                RunningTurn = false;
                _stopDying = false;
                UpdateView();
                return;
            }
            // Drops every listener on the card's six signals before the slot is freed.
            MatchCard.SignalOnEndTurn.RemoveListenerAll();
            MatchCard.SignalBeforeDie.RemoveListenerAll();
            MatchCard.SignalBeforeAttack.RemoveListenerAll();
            MatchCard.SignalAfterAttack.RemoveListenerAll();
            MatchCard.SignalAfterTakeDamage.RemoveListenerAll();
            MatchCard.SignalOnStartTurn.RemoveListenerAll();

            var card = MatchCard;
            owner.Occupied = false;
            owner.AnimDestroy();

            SoundManager.PlaySFX(SoundModel.Instance.Die);

            if (RunningTurn)
                RunningTurn = false;
            // The killed signal is sent before SetSlot clears the slot and the item goes back to
            // the pool.
            owner.SignalOnCardKilled.Dispatch(owner.SlotIndex, card);
            owner.SetSlot(CardID.Undefined, 0);

            owner.DespawnItemToPool();
        }

        public override void SetupDrag(bool stack)
        {
            View.SetupDragComponent(stack);
        }

        public override void RemoveDrag()
        {
            View.RemoveDragComponent();
        }

        /// <summary>
        /// Resets any scale left on the object to one before linking the new card.
        /// </summary>
        public override void LinkCard(CardID cardID, CardPlace place)
        {
            if (transform.localScale != Vector3.one)
            {
                transform.localScale = Vector3.one;
            }
            base.LinkCard(cardID, place);
        }

        public override void UnlinkPlayer()
        {
            base.UnlinkPlayer();
        }

        public override void UnLinkCard()
        {
            base.UnLinkCard();
        }

        /// <summary>
        /// Heals by the smaller of LifeDrain and the damage dealt. LifeDrain 5 with 3 damage dealt
        /// heals 3.
        /// </summary>
        public void DealedDamage(int dealed)
        {
            if (MatchCard.LifeDrain > 0)
            {
                TakeHeal(Mathf.Min(MatchCard.LifeDrain, dealed));
            }
        }

        /// <summary>
        /// Only a card with DefensePriority above 0 is changed; it drops to 0.
        /// </summary>
        public void BreakTaunt()
        {
            if (MatchCard.DefensePriority > 0)
            {
                MatchCard.DefensePriority = 0;
                View.ShowTauntBreak();
                UpdateView();
            }
        }

        /// <summary>
        /// Health is capped at MaxHealth: Max 20, Health 18, heal 5 gives changedHeal 2 and Health
        /// 20. The view is still given the requested 5.
        /// </summary>
        public void TakeHeal(int heal)
        {
            var changedHeal = Mathf.Min(MatchCard.MaxHealth, MatchCard.Health + heal) - MatchCard.Health;
            if (changedHeal > 0)
            {
                MatchCard.Health += changedHeal;
                View.ShowHeal(heal);
                View.UpdateStats(MatchCard, true);
                UpdateView();
            }
        }

        public override void UpdateView(CardID id = CardID.Undefined)
        {
            base.UpdateView();
            UpdateArrow();
        }

        /// <summary>
        /// Returns null for stats without a case here, such as AttackType or Stun.
        /// </summary>
        public int? GetStatValue(StatsType stats)
        {
            int? res = null;

            switch (stats)
            {
                case StatsType.Damage:
                    res = MatchCard.Attack;
                    break;
                case StatsType.Armor:
                    res = MatchCard.Armor;
                    break;
                case StatsType.Shield:
                    res = MatchCard.Shield;
                    break;
                case StatsType.LifeDrain:
                    res = MatchCard.LifeDrain;
                    break;
                case StatsType.Spike:
                    res = MatchCard.Spike;
                    break;
                case StatsType.Initiative:
                    res = MatchCard.Initiative;
                    break;
                case StatsType.AttacksNum:
                    res = MatchCard.AttacksNum;
                    break;
                case StatsType.Poison:
                    res = MatchCard.Poison;
                    break;
                default:
                    break;
            }

            return res;
        }

        public void UpdateAbility()
        {
            View.UpdateAbility(MatchCard);
        }

        /// <summary>
        /// For numeric stats, changes holds the amount actually applied after the floor. Example:
        /// Armor 2 and value -5 gives max(-3, 0) - 2 = -2, so Armor ends at 0 and -2 is shown.
        /// AttackType, DefensePriority, the two flags, Stun and Poison leave changes at 0, so they
        /// show no stat change.
        /// </summary>
        public void AddStats(StatsType stats, int value, bool playAnim = true)
        {
            int changes = 0;
            switch (stats)
            {
                case StatsType.Damage:
                    // Attack is floored at GetMminimalAttackValue rather than at 0.
                    changes = Mathf.Max(MatchCard.Attack + value, MatchCard.GetMminimalAttackValue()) - MatchCard.Attack;
                    MatchCard.Attack += changes;
                    break;

                case StatsType.Armor:
                    changes = Mathf.Max(MatchCard.Armor + value, 0) - MatchCard.Armor;
                    MatchCard.Armor += changes;
                    break;
                case StatsType.Shield:
                    changes = Mathf.Max(MatchCard.Shield + value, 0) - MatchCard.Shield;
                    MatchCard.Shield += changes;
                    break;
                case StatsType.LifeDrain:
                    changes = Mathf.Max(MatchCard.LifeDrain + value, 0) - MatchCard.LifeDrain;
                    MatchCard.LifeDrain += changes;
                    break;
                case StatsType.Spike:
                    changes = Mathf.Max(MatchCard.Spike + value, 0) - MatchCard.Spike;
                    MatchCard.Spike += changes;
                    break;
                case StatsType.Initiative:
                    changes = Mathf.Max(MatchCard.Initiative + value, 0) - MatchCard.Initiative;
                    MatchCard.Initiative += changes;
                    break;
                case StatsType.AttackType:
                    // Steps through the enum's integer values, clamped to the range 0 to 2.
                    MatchCard.AttackType = (PlayerAttackType)Mathf.Clamp(System.Convert.ToInt32(MatchCard.AttackType) + value, 0, 2);
                    break;
                case StatsType.DefensePriority:
                    MatchCard.DefensePriority += value;
                    break;
                case StatsType.AttacksNum:
                    changes = Mathf.Max(MatchCard.AttacksNum + value, 0) - MatchCard.AttacksNum;
                    MatchCard.AttacksNum += changes;
                    break;
                case StatsType.TauntBreak:
                    changes = Mathf.Max(MatchCard.TauntBreak + value, 0) - MatchCard.TauntBreak;
                    MatchCard.TauntBreak += changes;
                    break;
                case StatsType.IgnoreTaunt:
                    // Any positive value turns the flag on; zero or negative turns it off.
                    MatchCard.IgnoreTaunt = value > 0 ? true : false;
                    break;             
                case StatsType.StealthHunter:
                    MatchCard.StealthHunter = value > 0 ? true : false;
                    break;
                case StatsType.Stun:
                    // Stun does not stack; the larger of the current and new values is kept.
                    MatchCard.Stun = Mathf.Max(MatchCard.Stun, value);
                    break;
                case StatsType.Poison:
                    if (MatchCard.IgnorePoison)
                    {
                        if (playAnim)
                        {
                            View.ShowPoisonIgnore();
                        }
                    }
                    else
                    {
                        var oldv = MatchCard.Poison;
                        // Poison is floored at 0. A cure shows the amount actually removed: Poison
                        // 3 with value -5 shows 3.
                        MatchCard.Poison = Mathf.Max(MatchCard.Poison + value, 0);
                        if(playAnim) {
                            playAnim = false; //no need to additional anim
                            if(value >= 0)
                                View.ShowPoison(value);
                            else
                                View.ShowPoisonCure(oldv-MatchCard.Poison);
                        }
                    }
                    break;                
                default:
                    break;
            }

            if (playAnim && changes != 0)
            {
                View.ShowChangeStat(stats, changes);
            }
            //update data because of satus changing
            UpdateMatchCardData(MatchCard);
        }

        internal void AddTeamateBonus()
        {
            // UsedTeammateBonus keeps the bonus from being applied twice. RemoveTeamateBonus
            // undoes it by applying the negated value.
            if (MatchCard.Teammate != null && !MatchCard.UsedTeammateBonus)
            {
                AddStats(MatchCard.Teammate.Stat, MatchCard.Teammate.Value);
                MatchCard.UsedTeammateBonus = true;
            }
            else if(MatchCard.Teammate == null)
            {
                Debug.LogError("Try add teammate bonus, but not have teammate");
            }
        }

        internal void RemoveTeamateBonus()
        {
            if (MatchCard.Teammate != null && MatchCard.UsedTeammateBonus)
            {
                AddStats(MatchCard.Teammate.Stat, -1 * MatchCard.Teammate.Value);
                MatchCard.UsedTeammateBonus = false;
            }
            else if (MatchCard.Teammate == null)
            {
                Debug.LogError("Try remove teammate bonus, but not have teammate");
            }
        }

        /// <summary>
        /// Sends the same selection signal as StackClicked.
        /// </summary>
        protected override void StackUse()
        {
            owner.SignalOnCardSelected.Dispatch(owner.SlotIndex, MatchCard);
        }

        public void StackClicked()
        {
            owner.SignalOnCardSelected.Dispatch(owner.SlotIndex, MatchCard);
        }

        /// <summary>
        /// Chooses MatchCard.SelectedTargetCard. In limited range mode, a target more than one slot
        /// index away is dropped, and a non-forced target may be swapped for a nearby card. If
        /// nothing is left, the nearest occupied enemy card is picked. ignor is passed on to
        /// GetCardNearOccupiedController.
        /// </summary>
        public void SelectAttackTarget(LevelTeamController enemy, uint ignor = 0)
        {
            if (MatchCard != null)
            {               
                if (PrototypeManager.Instance.LimitedRangeMode && MatchCard.SelectedTargetCard != null
                    && MatchCard.SelectedTargetCard.Controller != null)
                {
                    // Example: a card in slot 2 targeting slot 4 gives distance 2, so the target
                    // is cleared and a new one is picked below.
                    if (Mathf.Abs(MatchCard.SelectedTargetCard.Controller.owner.SlotIndex - owner.SlotIndex) > 1)
                    {
                        MatchCard.SelectedTargetCard = null;
                    }
                    else if ((MatchCard.SelectedTargetCard.DefensePriority != 1 && !MatchCard.IgnoreTaunt)
                        || MatchCard.SelectedTargetCard.DefensePriority == -1)
                    {
                        var card = enemy.GetCardNearOccupiedController(owner.SlotIndex, MatchCard, null, ignor);
                        if (card != null)
                        {
                            // Switches when the nearby card has DefensePriority 1, or when the
                            // current target has -1 and the nearby one does not, unless
                            // StealthHunter is set.
                            if (card.MatchCard.DefensePriority == 1
                                || (MatchCard.SelectedTargetCard.DefensePriority == -1 && card.MatchCard.DefensePriority != -1 && !MatchCard.StealthHunter))
                            {
                                MatchCard.SelectedTargetCard = card.MatchCard;
                            }
                        }
                    }
                }

                if (MatchCard.SelectedTargetCard == null || MatchCard.SelectedTargetCard.Controller == null)
                {
                    MatchCardController card = null;
                    if (owner != null)
                    {
                        card = enemy.GetCardNearOccupiedController(owner.SlotIndex, MatchCard, null, ignor);
                    }
                    else
                    {
                        Debug.LogError(" Not set owner " + LinkedCardID);
                    }

                    if (card)
                    {
                        MatchCard.SelectedTargetCard = card.MatchCard;
                    }
                }
            }            

            // Runs even when MatchCard is null, so any stale arrow gets hidden.
            UpdateArrow();
        }

        #region Abilities

        /// <summary>
        /// Only cards on player1's team respond to the button.
        /// </summary>
        public void SwitchAbility()
        {
            if (owner.controller.Manager.player1 == owner.controller)
                UseAbility = !UseAbility;
        }

        /// <summary>
        /// Returns false with no ability, a locked one or one still on cooldown; otherwise returns
        /// what Apply reports.
        /// </summary>
        public bool UseActiveAbility()
        {
            if (MatchCard.ActiveAbility == null || !MatchCard.ActiveAbility.IsUnlocked() || MatchCard.ActiveAbility.Cooldown > 0)
                return false;

            return MatchCard.ActiveAbility.Apply();
        }

        /// <summary>
        /// Also switches UseAbility back on.
        /// </summary>
        public void PlayUseAbility()
        {
            View.ShowUseAbility();
            SoundManager.PlaySFX(SoundModel.Instance.UseAbility);
            UseAbility = true;
            UpdateView();
        }

        #endregion

        #region Arrow

        /// <summary>
        /// A target whose controller is gone, or a slot that is no longer occupied, clears the
        /// selection and hides the arrow.
        /// </summary>
        public void UpdateArrow()
        {
            if (MatchCard != null && owner != null && owner.Occupied
                && MatchCard.SelectedTargetCard != null && MatchCard.SelectedTargetCard.Controller)
            {
                UpdateArrow(MatchCard.SelectedTargetCard);
            }
            else {
                if (MatchCard != null && MatchCard.SelectedTargetCard != null)
                {
                    MatchCard.SelectedTargetCard = null;
                }
                if (owner) owner.Arrow?.HideArrow();
            }
        }

        public void UpdateArrow(MatchStatsCard cardToArrow)
        {
            UpdateArrow(cardToArrow, Color.clear);
        }

        /// <summary>
        /// Uses the target slot's AttackArrow and AttackArrowEnd children when both exist;
        /// otherwise it points at the target card's position. Color.clear comes from the
        /// single-argument overload.
        /// </summary>
        public void UpdateArrow(MatchStatsCard cardToArrow, Color color)
        {
            if (cardToArrow == null || cardToArrow.Controller == null || cardToArrow.Controller.owner == null)
                return;

            Transform arrowStart = cardToArrow.Controller.owner.gameObject.transform.Find("AttackArrow");
            Transform arrowEnd = cardToArrow.Controller.owner.gameObject.transform.Find("AttackArrowEnd");

            if (arrowStart != null && arrowEnd != null)
            {
                owner.Arrow?.SetAttackArrow(arrowStart.position, arrowEnd.position, color);
            }
            else
            {
                owner.Arrow?.SetAttackArrow(cardToArrow.Controller.transform.position, color, 0);
            }
        }
        #endregion

        /// <summary>
        /// Stores the state even when there is no view to update.
        /// </summary>
        public void HighlightCard(bool hightLight)
        {
            HighlightedCard = hightLight;
            if (View)
            {
                if (hightLight)
                    View.SelectCard();
                else
                    View.DeselectCard();               
            }
        }

        /// <summary>
        /// Selection works only once GlobalData reports all tutorials played.
        /// </summary>
        public override void SelectCard()
        {
            if (GlobalData.HintsData.AllGameTutorialPlayed)
            {
                base.SelectCard();
            }
        }
        internal void ShowTauntActivated()
        {
            View.ShowTauntSlideIn();
        }

        internal void ShowStealthActivateted()
        {
            StartCoroutine(ActivateStealthCor());
        }

        /// <summary>
        /// The stealth state is set on the view 1.1 s after the slide-in starts, and ignoreStealth
        /// is then cleared.
        /// </summary>
        private IEnumerator ActivateStealthCor()
        {
            View.ShowStealthSlideIn();
            yield return new WaitForSeconds(1.1f);
            View.SetActiveStealth(true);
            ignoreStealth = false;
        }
    }
}
