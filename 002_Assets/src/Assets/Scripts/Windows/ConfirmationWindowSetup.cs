/*
 * Stores a reusable confirmation dialog description as an asset. It holds the icon, title and
 * main-text terms, which side Yes occupies, which side the back key triggers, per-button enabled
 * flags, text colours and background colours. Defaults put Yes on the right with both buttons
 * enabled.
 */
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Windows
{
    [CreateAssetMenu(fileName = "ConfirmationWindowSetup", menuName = "DorlaVia/Window/Confirmation Window Setup")]
    public class ConfirmationWindowSetup : ScriptableObject
    {
        /// <summary>
        /// Names a physical button side. ConfirmationWindowController uses it to map Yes/No and the
        /// back key to left or right.
        /// </summary>
        public enum Position
        {
            Left,
            Right
        }

        public Sprite IconSprite;
        [Header("Buttons")]
        public Position BackPressCall;

        /// <summary>
        /// The boolean flags decide whether the controller applies each colour at all. Title and
        /// main text default to not applying them.
        /// </summary>
        public I2ColoredTermSelector TitleTerm = new I2ColoredTermSelector(false, Color.white, false, Color.black);
        public I2ColoredTermSelector MainTextTerm = new I2ColoredTermSelector(false, Color.black, false, ColorHelper.ConvertStringToColor("CACACAFF"));

        [Header("Buttons")]
        public Position YesButtonPosition = Position.Right;
        [Space(5)]
        public bool YesEnabled = true;
        /// <summary>
        /// The button terms apply both text and outline colours by default. The hex strings go
        /// through ColorHelper.ConvertStringToColor.
        /// </summary>
        public I2ColoredTermSelector YesTerm = new I2ColoredTermSelector(true, ColorHelper.ConvertStringToColor("325800FF"), true, ColorHelper.ConvertStringToColor("D7FF7CDA"));
        public Color YesButtonColor = ColorHelper.ConvertStringToColor("98E800FF");
        [Space(5)]
        public bool NoEnabled = true;
        public I2ColoredTermSelector NoTerm = new I2ColoredTermSelector(true, ColorHelper.ConvertStringToColor("4F1500FF"), true, ColorHelper.ConvertStringToColor("FFAA7CDA"));
        public Color NoButtonColor = ColorHelper.ConvertStringToColor("FF6400FF");
    }
}
