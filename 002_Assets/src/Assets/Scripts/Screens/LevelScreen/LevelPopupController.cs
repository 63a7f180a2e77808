/*
 * Plays a one-shot match announcement popup (victory, defeat, draw, get ready, overtime,
 * elimination or goal score) and reports when it finishes. Each Animate method follows the same
 * order: deactivate the object if it is showing, store the callback, disable the Animator,
 * activate the object, configure text and animator flags through SetDisplay, then enable the
 * Animator so it starts with the new parameters. OnAnimationComplete must be triggered from
 * outside this class; it hides the popup and runs the stored callback.
 */
using System;
using Assets.Scripts.Objects.Player;
using I2.Loc;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelPopupController : MonoBehaviour
    {
        public Animator Animator;

        [Header("Objects")]
        public GameObject BaseTextObject;
        public GameObject GoalTextObject;
        public MatchTeamSlotsController MatchTeamSlots;
        [Header("Text")]
        public TextMeshProUGUI BaseText;
        /// <summary>
        /// Filled only by AnimateGoalText. Other displays leave the last scores in place, hidden
        /// along with GoalTextObject.
        /// </summary>
        public TextMeshProUGUI Player1ScoreText;
        public TextMeshProUGUI Player2ScoreText;

        [Header("Terms")]
        public Localize Localize;
        public I2ColoredTermSelector VictoryTerm;
        public I2ColoredTermSelector DefeatTerm;
        public I2ColoredTermSelector DrawTerm;
        public I2ColoredTermSelector GetReadyTerm;
        public I2ColoredTermSelector OvertimeTerm;
        public I2ColoredTermSelector EliminationTerm;

        /// <summary>
        /// Only one callback is held. A new Animate call made before the current popup finishes
        /// replaces it, so the earlier caller is never notified.
        /// </summary>
        private Action _onCompleteCallback;
        public string AnimateBaseTextParam = "isBase";
        /// <summary>
        /// Hashed once, while the base-text parameter stays a name string that can be edited in the
        /// Inspector.
        /// </summary>
        private readonly int AnimateEliminationParam = Animator.StringToHash("isElimination");
        /// <summary>
        /// Delay passed to the team slots smoke animation in AnimateElimination.
        /// </summary>
        public float EliminationAnimDelay = 0.5f;

        /// <summary>
        /// Selects which text object, animator flags and localized term SetDisplay applies.
        /// </summary>
        public enum DisplayType
        {
            Victory,
            Defeat,
            Draw,
            GetReady,
            Goals,
            Overtime,
            Elimination
        }

        /// <summary>
        /// Called when animation end
        /// </summary>
        public void OnAnimationComplete()
        {
            // Hiding before the callback lets the callback open another popup right away without
            // that popup being switched off afterwards.
            gameObject.SetActive(false);

            if (_onCompleteCallback != null)
                _onCompleteCallback();
        }

        public void AnimateVictory(Action onCompleteCallback)
        {
            // Switching off first makes the activation below a fresh one, even while an earlier
            // popup is still on screen.
            if(gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;
            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.Victory);
            Animator.enabled = true;
        }

        public void AnimateDefeat(Action onCompleteCallback)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;
            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.Defeat);
            Animator.enabled = true;
        }

        public void AnimateOvertime()
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            // Overtime takes no callback and clears any pending one, so OnAnimationComplete only
            // hides the popup.
            _onCompleteCallback = null;
            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.Overtime);
            Animator.enabled = true;
        }

        public void AnimateDraw(Action onCompleteCallback)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;
            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.Draw);
            Animator.enabled = true;
        }

        public void AnimateGetReady(Action onCompleteCallback)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;
            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.GetReady);
            Animator.enabled = true;
        }

        public void AnimateElimination(Action onCompleteCallback, PlayerController playerLeft, PlayerController playerRight, MatchPlayer eliminatedPlayer)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;
            Animator.enabled = false;
            gameObject.SetActive(true);
            // Slots are filled and the smoke is scheduled before SetDisplay, which keeps the slots
            // object active only for Elimination.
            if (MatchTeamSlots != null)
            {
                    MatchTeamSlots.InitializeFromPlayerControllers(playerLeft, playerRight);
                    MatchTeamSlots.AnimateEliminationSmoke(eliminatedPlayer, EliminationAnimDelay);
            }

            SetDisplay(DisplayType.Elimination);
            Animator.enabled = true;
        }

        public void AnimateGoalText(int player1Score, int player2Score, Action onCompleteCallback)
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);

            _onCompleteCallback = onCompleteCallback;

            // Missing score texts are skipped, and the scores are written before the popup is
            // activated.
            if (Player1ScoreText != null)
            {
                Player1ScoreText.text = player1Score.ToString();
            }

            if (Player2ScoreText != null)
            {
                Player2ScoreText.text = player2Score.ToString();
            }

            Animator.enabled = false;
            gameObject.SetActive(true);
            SetDisplay(DisplayType.Goals);
            Animator.enabled = true;
        }

        /// <summary>
        /// MatchTeamSlots is toggled first for every type. Goals shows the goal text and clears
        /// both animator flags. Every other type shows the base text: Elimination sets only the
        /// elimination flag and leaves the base-text flag untouched, while the rest set base-text
        /// and clear elimination.
        /// </summary>
        private void SetDisplay(DisplayType display)
        {
            if (MatchTeamSlots != null)
            {
                MatchTeamSlots.gameObject.SetActive(display == DisplayType.Elimination);
            }

            if (display == DisplayType.Goals)
            {
                if (BaseTextObject != null)
                    BaseTextObject.SetActive(false);

                if (GoalTextObject != null)
                    GoalTextObject.SetActive(true);

                if (Animator != null)
                {
                    Animator.SetBool(AnimateBaseTextParam, false);
                    Animator.SetBool(AnimateEliminationParam, false);
                }
            }
            else
            {
                if (BaseTextObject != null)
                    BaseTextObject.SetActive(true);

                if (GoalTextObject != null)
                    GoalTextObject.SetActive(false);

                if (Animator != null)
                {
                    if (display == DisplayType.Elimination)
                    {
                        Animator.SetBool(AnimateEliminationParam, true);
                    }
                    else
                    {
                        Animator.SetBool(AnimateBaseTextParam, true);
                        Animator.SetBool(AnimateEliminationParam, false);
                    }
                }

                // Goals never reaches this switch. Each case assigns its term to Localize and
                // tints BaseText. Localize itself is not null-checked, so it must be set whenever
                // BaseText is.
                if (BaseText != null)
                {
                    switch (display)
                    {
                        case DisplayType.Victory:
                            Localize.Term = VictoryTerm.Term;
                            BaseText.color = VictoryTerm.Color;
                            break;
                        case DisplayType.Defeat:
                            Localize.Term = DefeatTerm.Term;
                            BaseText.color = DefeatTerm.Color;
                            break;
                        case DisplayType.Draw:
                            Localize.Term = DrawTerm.Term;
                            BaseText.color = DrawTerm.Color;
                            break;
                        case DisplayType.GetReady:
                            Localize.Term = GetReadyTerm.Term;
                            BaseText.color = GetReadyTerm.Color;
                            break;
                        case DisplayType.Overtime:
                            Localize.Term = OvertimeTerm.Term;
                            BaseText.color = OvertimeTerm.Color;
                            break;
                        case DisplayType.Elimination:
                            Localize.Term = EliminationTerm.Term;
                            BaseText.color = EliminationTerm.Color;
                            break;
                    }
                }
            }
        }
    }
}
