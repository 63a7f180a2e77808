/*
 * Holds the inspector references for a full card view built on SingleButtonViewBehaviour. These
 * cover the avatar, the name, level and quality texts, the rarity and lock visuals, the action
 * buttons, a display for each card stat and a progress bar. It declares no methods, so whatever
 * drives the view fills in these fields.
 */
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Graphic.Team;
using DorlaVia.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardView : SingleButtonViewBehaviour {

        #region Public Fields
        public RectTransform RootTransform;
        public GameObject Selector;
        public Image CardBackground;
        public Vector3 offset = Vector3.zero;

        public PlayerAvatarController AvatarController;
        public TextMeshProUGUI QualityText;
        public GameObject LevelTextGO;
        public TextMeshProUGUI LevelNumText, LevelLabelText;
        public TextMeshProUGUI Name;
        public GameObject RibbonNew;

        public Image ClassImage, ShadowImage;

        public Image InTeamImage;

        public GameObject LockGO, NotFoundGO;
        public TextMeshProUGUI OpenFromCmp;

        public Animator RarityAnimator;
        public GameObject Shining;
        public GameObject LegendaryShine;
        public AttackArrow AttackArrow;

        /// <summary>
        /// Adds a five-pixel gap in the inspector above the button group.
        /// </summary>
        [Space(5)]
        public GameObject ButtonsRoot;
        public Button InfoButton, UpgradeButton, UseButton, RemoveButton;

        /// <summary>
        /// Each of these fields shows one card stat. Unity lists them under a "Cards stats" header
        /// in the inspector.
        /// </summary>
        [Header("Cards stats")]
        public CardDetailInfoDisplay Health, Armor, Shield, Spike,
            LifeDrain, TauntBreak, IgnorTaunt, StealthHunter, Initiative,
            Poison, Stun, AttackBuff, Cleave, AllAttack, Attack, Stealth;

        //advanced stats
        public CardDetailInfoDisplaySwitchObject AttacksNum, DefensPriority;
        public CardAbilityInfoDisplay ActiveAbility;

        public CardProgressBar ProgressBar;
        #endregion
    }
}
