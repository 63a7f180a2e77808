/*
 * Holds inspector-assigned references to the UI pieces of one card: root transform, background,
 * avatar, progress bar, name, level and three stat displays. It has no logic of its own.
 */
using Assets.Scripts;
using Assets.Scripts.Graphic.LeveledCards.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class SimpleCardView : MonoBehaviour
    {
        public RectTransform RootTransform;
        public Image CardBackground;
        public PlayerAvatarController AvatarController;
        public CardProgressBar ProgressBar;
        public TextMeshProUGUI CardName;
        public CardDetailInfoDisplay HP;
        public CardDetailInfoDisplay Attack;
        public CardDetailInfoDisplay Initiative;
        public TextMeshProUGUI Level;
    }
}
