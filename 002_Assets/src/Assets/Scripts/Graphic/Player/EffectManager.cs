/*
 * Spawns the cast effects that fly between two points during a battle. It also holds the shared
 * colours, gradients, materials and sprites that other code reads through the singleton, such as
 * CastEffect.SetColor. CastStruct carries everything one cast needs and is passed by value to
 * Cast, which hands it straight to CastEffect.Setup.
 */
using System;
using Assets.Scripts.Objects.SpecialAbility.Actions;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    public struct CastStruct
    {
        public Vector3 Start;
        public Vector3 End;
        public AAction Action;
        public bool FriendlyTarrget;
        public bool CallEnd;
        public AbilityEffectType AbilityEffectType;

        /// <summary>
        /// Copies each argument into the field of the same role. The friendly flag is stored in
        /// FriendlyTarrget, which CastEffect uses to choose the arcing path.
        /// </summary>
        public CastStruct(Vector3 start, Vector3 end, AAction action, bool friendly, bool callEnd, AbilityEffectType abilityEffect)
        {
            Start = start;
            End = end;
            Action = action;
            FriendlyTarrget = friendly;
            CallEnd = callEnd;
            AbilityEffectType = abilityEffect;
        }

    }
    public class EffectManager : Singleton<EffectManager>
    {
        public GameObject CastEffectPrefab;
        public Color PositiveColor;
        public Color NegativeColor;
        public Gradient PositiveParticleColor;
        public Gradient NegativeParticleColor;


        public Color ArrowPositiveColor;
        public Color ArrowNegativeColor;
        public Color NonActiveColor;
        public Material MaterialGreen;
        public Material MaterialRed;
        public Material MaterialTrans;
        /// <summary>
        /// Cached "BattleDeck" object that becomes the parent of spawned effects. It is looked up
        /// again whenever it compares equal to null, which includes after it has been destroyed.
        /// </summary>
        private GameObject _root;
        public Sprite ActiveSprite;
        public Sprite NonActiveSprite;

        /// <summary>
        /// Without a BattleDeck object in the scene, the cast is dropped silently, so its
        /// ApplyAfterCast never runs. The prefab must have both a Canvas and a CastEffect
        /// component, or the calls after Instantiate throw. overrideSorting lets the effect's
        /// canvas use its own sort order instead of the parent's.
        /// </summary>
        public void Cast(CastStruct cast)
        {
            
            if (_root == null)
            {
                _root = GameObject.Find("BattleDeck");
            }

            if (_root == null)
            {
                return;
            }
            var t = _root.transform;
            var gameObject = Instantiate(CastEffectPrefab,t);
            gameObject.GetComponent<Canvas>().overrideSorting = true;
            var cEff = gameObject.GetComponent<CastEffect>();
            cEff.Setup(cast);
        }
    }

}
