/*
 * Stores, as an asset, the layout of the five level control buttons and their icons, and applies
 * it to the given RectTransforms. LoadControls handles each button the same way. It applies the
 * button preset, then finds a child by ChildIconName and applies the icon preset to that child.
 */
using Assets.Scripts.Core.Graphic;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Controls
{
    [System.Serializable]
    public class ControlButtonPreset : RectTransformPreset
    {
        public RectTransformPreset IconPreset;
    }

    [CreateAssetMenu(fileName = "ControlsPreset", menuName = "DorlaVia/Presets/Level Controls")]
    public class ControlsPreset : ScriptableObject
    {
        public string ID;

        public ControlButtonPreset LeftButton;
        public ControlButtonPreset RightButton;
        public ControlButtonPreset JumpButton;
        public ControlButtonPreset KickButton;
        public ControlButtonPreset AbilityButton;

        /// <summary>
        /// The name looked up under each button; Transform.Find matches a direct child's name or a
        /// slash-separated path.
        /// </summary>
        public string ChildIconName = "Icon";

        /// <summary>
        /// Each preset slot is optional, and a null slot leaves its button untouched. A button
        /// without a child named ChildIconName still gets its own layout; only the icon step is
        /// skipped.
        /// </summary>
        public void LoadControls(RectTransform leftButton, RectTransform rightButton, RectTransform jumpButton, RectTransform kickButton, RectTransform abilityButton)
        {
            RectTransform rect;
            if (this.LeftButton != null)
            {
                this.LeftButton.LoadTo(leftButton);
                // The Transform that Find returns is cast to RectTransform, so the icon child must
                // carry one.
                rect = (RectTransform)leftButton.Find(ChildIconName);
                if (rect != null)
                {
                    this.LeftButton.IconPreset.LoadTo(rect);
                }
            }

            if (this.RightButton != null)
            {
                this.RightButton.LoadTo(rightButton);
                rect = (RectTransform)rightButton.Find(ChildIconName);
                if (rect != null)
                {
                    this.RightButton.IconPreset.LoadTo(rect);
                }
            }

            if (this.JumpButton != null)
            {
                this.JumpButton.LoadTo(jumpButton);
                rect = (RectTransform)jumpButton.Find(ChildIconName);
                if (rect != null)
                {
                    this.JumpButton.IconPreset.LoadTo(rect);
                }
            }

            if (this.KickButton != null)
            {
                this.KickButton.LoadTo(kickButton);
                rect = (RectTransform)kickButton.Find(ChildIconName);
                if (rect != null)
                {
                    this.KickButton.IconPreset.LoadTo(rect);
                }
            }

            if (this.AbilityButton != null)
            {
                this.AbilityButton.LoadTo(abilityButton);
                rect = (RectTransform)abilityButton.Find(ChildIconName);
                if (rect != null)
                {
                    this.AbilityButton.IconPreset.LoadTo(rect);
                }
            }
        }
    }
}
