/*
 * Moves one cast visual from a start point to an end point, placing it at the interpolation factor
 * Lerp. EffectManager.Cast creates the object and calls Setup, which copies the CastStruct, tints
 * the image and particles, resets Lerp to 0 and places the object at once. After that, Update
 * re-applies the current Lerp every frame, so whatever changes Lerp moves the object, in the
 * editor as well because of ExecuteInEditMode. EndAnim runs the action's after-cast step when
 * CallEnd is set, then destroys the object.
 */
using Assets.Scripts.Objects.SpecialAbility.Actions;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Player
{
    [ExecuteInEditMode]
    public class CastEffect : MonoBehaviour
    {
        /// <summary>
        /// Progress from 0 (at StartPos) to 1 (at EndPos).
        /// </summary>
        public float Lerp;
        public Vector3 StartPos;
        public Vector3 EndPos;

        public Image Image;
        public ParticleSystem Particle;

        internal AAction Action;

        internal bool Friendly;
        internal bool CallEnd;

        void Start()
        {
       
        }

        void Update()
        {
            Move();
        }

        void StartAnim()
        {
        }

        /// <summary>
        /// ApplyAfterCast runs before Destroy and only when an action exists and CallEnd was set.
        /// </summary>
        void EndAnim()
        {
            if (Action != null && CallEnd)
            {
                Action.ApplyAfterCast();
            }

            Destroy(gameObject);
        }

        internal void Setup(CastStruct cast)
        {
            StartPos = cast.Start;
            EndPos = cast.End;
            Action = cast.Action;
            Friendly = cast.FriendlyTarrget;
            CallEnd = cast.CallEnd;
         

            SetColor(cast.AbilityEffectType);
            Lerp = 0;
            Move();
        }

        /// <summary>
        /// Only the four listed effect types change colours, so any other type keeps the prefab's
        /// colours. Writing through the copy of Particle.main still changes the particle system,
        /// because Unity module structs act as handles to it.
        /// </summary>
        void SetColor(AbilityEffectType effect)
        {
            var main = Particle.main;
            switch (effect)
            {
                case AbilityEffectType.StatIncrease:
                case AbilityEffectType.Heal:
                    Image.color = Singleton<EffectManager>.Instance.PositiveColor;
                    main.startColor = Singleton<EffectManager>.Instance.PositiveParticleColor;
                    break;
                case AbilityEffectType.StatDecrease:
                case AbilityEffectType.Poison:
                    Image.color = Singleton<EffectManager>.Instance.NegativeColor;
                    main.startColor = Singleton<EffectManager>.Instance.NegativeParticleColor;
                    break;
            }
        }

        /// <summary>
        /// Friendly casts arc through the vertical: y follows StartPos.y times ((|Lerp-0.5|*2)^2),
        /// ignoring EndPos.y. At Lerp 0 or 1 the factor is 1, at 0.5 it is 0, so y reaches 0 at the
        /// midpoint. At 0.25 the factor is 0.25. The transform must be a RectTransform or the cast
        /// throws.
        /// </summary>
        private void Move()
        {
            if (Friendly)
            {
                Vector3 position = Vector3.Lerp(StartPos, EndPos, Lerp);
                position.y = Mathf.Lerp(0, StartPos.y, Mathf.Pow(Mathf.Abs(Lerp - 0.5f) * 2, 2));
                ((RectTransform) transform).position = position;
            }
            else
                ((RectTransform) transform).position = Vector3.Lerp(StartPos, EndPos, Lerp);
        }
    }
}
